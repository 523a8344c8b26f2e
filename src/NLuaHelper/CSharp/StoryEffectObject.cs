/*
 * Lua-facing wrapper that forwards playback, visibility and depth calls to an
 * Academy.Story.StoryEffectObject and sets its transform directly.
 */
using UnityEngine;
using NLuaBinder;
namespace NLuaHelper.CSharp {
[Class("CSharp.StoryEffectObject")]
public class StoryEffectObject {

private Academy.Story.StoryEffectObject instance_;

public StoryEffectObject(Academy.Story.StoryEffectObject instance) {
  instance_ = instance;
}

public bool IsLoading() {
  return instance_.is_loading;
}

public void Play() {
  instance_.Play();
}

public void Pause(bool pause) {
  instance_.Pause(pause);
}

public void Hide() {
  instance_.Hide();
}

public void LoopEnd() {
  instance_.LoopEnd();
}

public void SetDepth(int queue_index) {
  instance_.SetDepth(queue_index);
}

public void SetPosition(Vector2 position) {
  instance_.transform.localPosition = position;
}

public void SetScale(Vector2 scale2) {
  // Converting from Vector2 gives z = 0, so z is set to 1 to leave depth unscaled; for example
  // (2,3) becomes (2,3,1).
  Vector3 scale3 = scale2;
  scale3.z = 1.0f;
  instance_.transform.localScale = scale3;
}

}

}
