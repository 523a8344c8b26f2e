/*
 * Tracks which tutorial steps are done and runs the prompt and the server calls for them.
 * IsTutorial checks tutorial_end_sequence_list_ to see whether a step is still pending.
 * QuestionTutorialPopup fades the screen and opens a yes/no popup with the step's text.
 * TutorialFinishConnection posts the finished step id and, on success, chains into
 * TutorialFinishedConnection, which calls the stored completion callback. Both coroutines share
 * the callback fields, so an error popup's retry can reach retry_method_.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.UI;

namespace Academy.Tutorial
{

public class TutorialContrller : MonoBehaviour {

    /// <summary>
    /// These numbers are sent as tutorialId and stored in the done list. kEnd is 6, the count of
    /// the values before it.
    /// </summary>
    public enum TutorialSequence
    {
        kNone = 0,      //初期化
		kProphecy,      //未来視神托ガチャ
		kBattle,        //編成（バトル開始）
		kSummon,        //召喚ガチャ
        kShop,          //カードショップ（メルカトル）
        kClassRoom,     //教室
        kEnd
    }

    /// <summary>
    /// Holds the int values of the finished steps.
    /// </summary>
    List<int> tutorial_end_sequence_list_ = new List<int>();
    public System.Collections.Generic.List<int> tutorial_end_sequence_list
    {
        get
        {
            return tutorial_end_sequence_list_;
        }
        set
        {
            tutorial_end_sequence_list_ = value;
        }
    }

    TutorialSequence previous_sequence_ = TutorialSequence.kNone;
    public TutorialSequence previous_sequence
    {
        get
        {
            return previous_sequence_;
        }
        set
        {
            previous_sequence_ = value;
        }
    }

    Academy.UI.ButtonTemplate.DelegateFlag retry_method_ = null;
    Academy.UI.ButtonTemplate.DelegateFlag complete_ = null;

	Vector2 tutorial_window_size_ = new Vector2(580f, 330f);
	Transform popup_ = null;

    /// <summary>
    /// Once true, QuestionTutorialPopup returns without showing anything.
    /// </summary>
    bool is_tutorial_lock_ = false;
	public bool is_tutorial_lock
	{
		set
		{
			is_tutorial_lock_ = value;
		}
	} 

    static Academy.UI.ButtonTemplate.DelegateFlag cfn;

    /// <summary>
    /// kNone and kEnd are never pending. With 6 or more recorded entries, every step counts as
    /// done. Otherwise a step is pending unless its value is listed: after 1 is recorded, kProphecy
    /// returns false and kBattle returns true.
    /// </summary>
    public bool IsTutorial(TutorialSequence in_sequence)
    {
        if (in_sequence == TutorialSequence.kNone ||
            in_sequence == TutorialSequence.kEnd)
        {
            return false;
        }

        if (tutorial_end_sequence_list_.Count >= (int)TutorialSequence.kEnd)
        {
            return false;
        }

        foreach(var sequence in tutorial_end_sequence_list_)
        {
            if(sequence == (int)in_sequence)
            {
                return false;
            }
        }

        return true;
    }

    public void QuestionTutorialPopup(TutorialSequence in_sequence, Academy.UI.ButtonTemplate.DelegateFlag in_push_yes, Academy.UI.ButtonTemplate.DelegateFlag in_push_no)
	{
		if(is_tutorial_lock_)
		{
			return;
		}
		string l_message = GetQuestionTutorialMessage(in_sequence);

		GameSystem.fade_controller.FadeOn(0, 0.5f);

		// popup_ is kept so that CloseTutorialPopup can close this popup later. The final callback
		// advances the button controller a layer, which TutorialFinishedConnection steps back on
		// success.
		popup_ = GameSystem.popup_manager.SetPopup(
			0,
			tutorial_window_size_,
			true,
			true,
			l_message,
			in_push_yes,
			in_push_no,
			null,
			false,
			100,
			(int in_flag) => { GameSystem.button_controller.NextLayer(); }
		);
	}

    public IEnumerator TutorialFinishConnection(Academy.UI.ButtonTemplate.DelegateFlag in_complete, Academy.UI.ButtonTemplate.DelegateFlag in_retry_method, TutorialSequence in_tutorial_sequence_id)
    {
        // The callbacks are stored before the request, so the error-popup lambdas can still reach
        // them after this coroutine ends.
        retry_method_ = in_retry_method;
        complete_ = in_complete;

        GameSystem.scene_manager.ActiveLoadingIcon(true);

        API.TutorialFinishAPI l_api = new API.TutorialFinishAPI(this);
        API.TutorialFinishAPI.PostParam l_post = new API.TutorialFinishAPI.PostParam();

        l_post.tutorialId = (int)in_tutorial_sequence_id;

        l_api.SetPostParam(l_post);

        yield return StartCoroutine(l_api.RequestToPost());

        GameSystem.scene_manager.ActiveLoadingIcon(false);

        // Success requires a response whose code equals code0.
        if (l_api.data != null && l_api.data.code == API.ErrorCodeList.code0)
        {
            yield return StartCoroutine(TutorialFinishedConnection());
        }
        else
        {
            // The error code comes from the response, then from error_data, and is -1 when neither
            // exists. Choosing retry calls retry_method_ with the YES flag.
            API.ErrorCodeList.ErrorCodePopup(l_api.data == null ? (l_api.error_data == null ? -1 : l_api.error_data.code) : l_api.data.code, 100, null, 
                (int in_flag) =>
                {
                    if(retry_method_ != null)
                    {
                        retry_method_((int)ButtonController.DecideFlag.YES);
                    }
                },
                100, null);
        }
        yield return 0;
    }

	public void CloseTutorialPopup()
	{
		// The lock is set even when no popup is open, which blocks later prompts.
		is_tutorial_lock_ = true;
		if(popup_ != null)
		{
			Academy.Popup.Popup l_popup = popup_.GetComponent<Academy.Popup.Popup>();
			l_popup.Close();
		}
	}

    IEnumerator TutorialFinishedConnection()
    {
        GameSystem.scene_manager.ActiveLoadingIcon(true);

        API.TutorialFinishedAPI l_api = new API.TutorialFinishedAPI(this);

        yield return StartCoroutine(l_api.RequestToPost());

        GameSystem.scene_manager.ActiveLoadingIcon(false);
        if (l_api.data != null && l_api.data.code == API.ErrorCodeList.code0)
        {
            // complete_ must be non-null here. It is called once with YES and then cleared, along
            // with retry_method_.
            retry_method_ = null;
            complete_((int)ButtonController.DecideFlag.YES);
            complete_ = null;
			
			GameSystem.button_controller.BackLayer();
			
			yield return true;
        }
        else
        {
            API.ErrorCodeList.ErrorCodePopup(l_api.data == null ? (l_api.error_data == null ? -1 : l_api.error_data.code) : l_api.data.code, 100, null, 
						(int in_flag) => 
						{
							if(retry_method_ != null)
							{
								retry_method_((int)ButtonController.DecideFlag.YES);
							}
						}, 
						100, null);
        }
        yield return 0;
    }

	/// <summary>
	/// Steps with no case here, kNone and kEnd, return an empty message.
	/// </summary>
	string GetQuestionTutorialMessage(TutorialSequence in_sequence)
	{
		string l_message = string.Empty;

		switch(in_sequence)
		{
			case TutorialSequence.kSummon:
			{
				GameTextBank.TextTable l_table = GameTextBank.GameTextList.GetTable("Tutorial", "TUTORIAL_TEXT_01");
				l_message = l_table.text;
			}
			break;

			case TutorialSequence.kShop:
			{
				GameTextBank.TextTable l_table = GameTextBank.GameTextList.GetTable("Tutorial", "TUTORIAL_TEXT_02");
				l_message = l_table.text;
			}
			break;

			case TutorialSequence.kProphecy:
			{
				GameTextBank.TextTable l_table = GameTextBank.GameTextList.GetTable("Tutorial", "TUTORIAL_TEXT_03");
				l_message = l_table.text;
			}
			break;

			case TutorialSequence.kBattle:
			{
				GameTextBank.TextTable l_table = GameTextBank.GameTextList.GetTable("Tutorial", "TUTORIAL_TEXT_04");
				l_message = l_table.text;
			}
			break;

            case TutorialSequence.kClassRoom:
                {
                    GameTextBank.TextTable l_table = GameTextBank.GameTextList.GetTable("Tutorial", "TUTORIAL_TEXT_05");
                    l_message = l_table.text;
                }
                break;
        }
		return l_message;
	}
}
}
