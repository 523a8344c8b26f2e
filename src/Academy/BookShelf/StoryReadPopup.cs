/*
 * Shows the bookshelf's single-button notices for chapter completion and newly opened characters,
 * building the text from the BookShelf text table. It keeps a flag true from display until OK is
 * pressed, and callers poll is_active_popup to wait for each popup to close.
 */
using UnityEngine;
using GameTextBank;
using Academy.UI;
using static Academy.UI.ButtonTemplate;

namespace Academy.BookShelf
{
  public class StoryReadPopup : MonoBehaviour
  {
    const string TextBankSceneName = "BookShelf";
    const string TextBankCharacterName = "Introduce";
    const string CharacterName = "CHARACTER_NAME_{0:00}";

    bool active_event_popup = false;

    public bool is_active_popup { get { return active_event_popup; } }

    public void ReadPopupActive(BookShelfData data, bool reward_flag)
    {

      string story = null;
      // When true, READ_COMPLETE is formatted with chapter number, title, reward name and an empty
      // fourth argument; when false, READ_RECOMPLETE gets only number and title.
      if (reward_flag)
      {

        TextTable table = GameTextList.GetTable(TextBankSceneName, "READ_COMPLETE");
        story = table.text;
        story = string.Format(story, data.chapterDisp, data.chapterTitle, data.rewardName, string.Empty);
      }
      else
      {
        story = GameTextList.GetTable(TextBankSceneName, "READ_RECOMPLETE").text;
        story = string.Format(story, data.chapterDisp, data.chapterTitle);
      }

      active_event_popup = true;
      GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack);
      GameSystem.popup_manager.SetPopup(0, new Vector2(600.0f, 350.0f), true, false, story, OnOKPopup);
    }

    public void CharacterOpenActive(int open_character_id)
    {
      string story = GameTextList.GetTable(TextBankSceneName, "OPEN_CHARACTER").text;
      string name = GetCharacterName(open_character_id);
      story = string.Format(story, name);

      active_event_popup = true;
      GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack);
      GameSystem.popup_manager.SetPopup(0, new Vector2(600.0f, 350.0f), true, false, story, OnOKPopup);
    }

    string GetCharacterName(int open_character_id)
    {
      // Id 1 returns the player's own name; other ids build a key such as CHARACTER_NAME_07 for id
      // 7 in the Introduce table.
      if (open_character_id == 1) { return GameSystem.user.fix_data.name; }

      string text_key = string.Format(CharacterName, open_character_id);
      return GameTextList.GetTable(TextBankCharacterName, text_key).text;
    }

    void OnOKPopup(int flag)
    {
      // Removes the black backdrop and clears the flag that BookShelfState waits on.
      GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
      active_event_popup = false;
    }
  }
}
