/*
 * Lua-facing wrapper around an Academy.Story.TextWindow. Its methods forward text, tap-wait, map
 * name and alpha calls, set three of its flags, and read back its visibility, touch, drawing,
 * tap-wait and auto-enter state. It keeps no state besides the wrapped instance.
 */
using UnityEngine;
using NLuaBinder;
namespace NLuaHelper.CSharp {
[Class("CSharp.TextWindow")]
public class TextWindow {

private Academy.Story.TextWindow instance_;

public TextWindow(Academy.Story.TextWindow instance) {
  instance_ = instance;
}

public void AddText(string text, bool last_swipe) {
  instance_.AddText(text, last_swipe);
}

public void HideTextWindow() {
  instance_.HideTextWindow();
}

public void SetupTapWait() {
  instance_.SetupTapWait();
}

public void SetMapName(string map_name, Color color) {
  instance_.SetMapName(map_name, color);
}

public void SetAlpha(float alpha) {
  instance_.SetAlpha(alpha);
}

public void SetVisibleStoryRate(bool visible) {
  instance_.SetVisibleStoryRate(visible);
}

/// <summary>
/// This only turns lump_draw_text on; nothing in this wrapper turns it off again.
/// </summary>
public void SetLumpDrawText() {
  instance_.lump_draw_text = true;
}

public void SetSealViewMode(bool seal) {
  instance_.seal_view_mode = seal;
}

public void SetSealStoryRate(bool seal) {
  instance_.seal_story_rate = seal;
}

public bool IsVisible() {
  return instance_.visible;
}

public bool IsTouchTextWindow() {
  return instance_.is_touch;
}

public bool IsDrawingText() {
  return instance_.is_drawing;
}

public bool IsEnableTapWait() {
  return instance_.enabled_tap_wait;
}

public int GetAutoEnterLevel() {
  return instance_.auto_enter_level;
}

}

}
