/*
 * Routes every MyRoom button press through one dispatcher, PushButton, which uses the button's
 * array index as its flag. Depending on the button, a press starts a scene change, opens the
 * battle menu (or first a tutorial prompt), or opens the arcana book inside this scene. Initialize
 * must run first: it attaches the delegates, hides all badges and stores the manager that the menu
 * and arcana handlers reach through. The arcana path changes the header title, the background, the
 * scene id and the back-button delegate, and ArcanaBookActiveBack undoes each of those steps.
 * OnDestroy clears the delegates that Initialize attached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy;
using Academy.Common;
using Academy.Header;
using Academy.UI;
using Academy.Launcher;
using Academy.Tutorial;
using API;
using Academy.Story;
using GameTextBank;


namespace Academy.MyRoom
{
	public class MyRoomButton : MonoBehaviour
	{
		#region 変数

		#region SerializeField変数
		[SerializeField]
		private Academy.UI.ButtonTemplate[] button_push_;

		[SerializeField]
		private BadgeNum[] badge_list_;
		#endregion

		#region privateメンバ変数
		private MyRoomManager manager_;

		#endregion

		/// <summary>
		/// The values 0 to 4 line up with button_push_ indices; for example, the element at index 2
		/// sends flag 2, which is read as kArcana.
		/// </summary>
		private enum ButtonType
		{
			kStory,

			kBattleMenu,

			kArcana,

			kFriend,

			kResult,
		}

		#endregion

		#region メソッド

		#region publicメソッド

		/// <summary>
		/// Must run before any press or RefreshBadge call, because both rely on the delegates and
		/// on manager_ set here.
		/// </summary>
		public void Initialize(MyRoomManager manager)
		{
			for (int i = 0; i < button_push_.Length; i++)
			{
				button_push_[i].SetDelegate(PushButton);
				button_push_[i].return_flag = i;
			}

			for (int i = 0; i < badge_list_.Length; i++)
			{
				// All badges start hidden and stay hidden until RefreshBadge shows the ones that
				// have a count.
				badge_list_[i].BadgeActiveSet(false);
			}

			manager_ = manager;
		}

		/// <summary>
		/// Reads both counts from the user info, so it only reflects what that info held at call
		/// time; for example, storyBadge 3 sets the number and shows slot 0, while 0 hides it.
		/// </summary>
		public void RefreshBadge()
		{
			// storyBadgeはuserInfoから取ってくることに決めました
			int badge = GameSystem.user.user_info.storyBadge;
			UnityEngine.Debug.Log("storyBadge : " + badge);
			badge_list_[0].BadgeNumSet(badge);// ストーリーへのバッジはここにセット
			badge_list_[0].BadgeActiveSet(badge > 0);// バッジ数が0より大きければバッジを表示し、そうでなければ非表示

			badge = GameSystem.user.user_info.friendBadge;
			UnityEngine.Debug.Log("friendBadge : " + badge);
			badge_list_[3].BadgeNumSet(badge);// フレンドへのバッジはここにセット
			badge_list_[3].BadgeActiveSet(badge > 0);
		}

		public void PushButton(int flag)
		{
			// There is no range check on the cast; a flag outside 0 to 4 reaches default and does
			// nothing.
			ButtonType type = (ButtonType)flag;

			switch (type)
			{
				case ButtonType.kStory:
					ButtonStoryPush();
					break;

				case ButtonType.kBattleMenu:
					// While the battle tutorial is pending, a popup asks the player first; Yes
					// plays a story, and No finishes the tutorial through a connection and then
					// opens the menu.
					if (GameSystem.tutorial_contrller.IsTutorial(Academy.Tutorial.TutorialContrller.TutorialSequence.kBattle) == true)
					{
						GameSystem.tutorial_contrller.QuestionTutorialPopup(Academy.Tutorial.TutorialContrller.TutorialSequence.kBattle,
							new Academy.UI.ButtonTemplate.DelegateFlag(PushTutorialQuestionYes),
							new Academy.UI.ButtonTemplate.DelegateFlag(PushTutorialQuestionNo));	
					}
					else
					{
						ButtonMenuPush();
					}
					break;

				case ButtonType.kArcana:
					// The launcher information page is switched to the arcana book before the book
					// itself is opened.
					GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.ArcanaBook, null);
					ButtonArcanaPush();
					break;

				case ButtonType.kFriend:
					ButtonFriendPush();
					break;

				case ButtonType.kResult:
					ButtonResultPush();
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Toggles both the component and its collider on every button, so the whole row turns on
		/// or off together.
		/// </summary>
		public void ButtonEnableActive(bool active)
		{
			for (int i = 0; i < button_push_.Length; i++)
			{
				button_push_[i].enabled = active;
				button_push_[i].collider.enabled = active;
			}
		}

		public void MyRoomButtonActive(bool active)
		{
			gameObject.SetActive(active);
		}
		#endregion

		#region イベントメソッド
		private void PushTutorialQuestionYes(int in_flag)
		{	
			// Yes marks the battle sequence as previous, sets MyRoom as both return scenes for the
			// story, picks story number (0, 2) and loads the Story scene.
			GameSystem.tutorial_contrller.previous_sequence = TutorialContrller.TutorialSequence.kBattle;
			StoryManager.SetReturnScene(SceneName.MyRoom, SceneName.MyRoom);
			StoryManager.SetStoryNumber(0, 2);
			GameSystem.scene_manager.NextScene((int)SceneName.Story);
		}

		private void PushTutorialQuestionNo(int in_flag)
		{
			// Passes itself as the retry method, so a failed finish connection can run this No
			// path again.
			StartCoroutine(TutorialFinish(PushTutorialQuestionNo));
		}

		private IEnumerator TutorialFinish(Academy.UI.ButtonTemplate.DelegateFlag in_retry_method)
		{
			// Waits for the tutorial finish connection, which calls CloseRePlayOrientation when it
			// succeeds.
			yield return StartCoroutine(GameSystem.tutorial_contrller.TutorialFinishConnection(CloseRePlayOrientation, 
				in_retry_method, TutorialContrller.TutorialSequence.kBattle));
		}

		private void CloseRePlayOrientation(int in_flag)
		{
			// ButtonMenuPush already calls NextLayer, so this path calls NextLayer twice before
			// fading off.
			ButtonMenuPush();
			GameSystem.button_controller.NextLayer();
			GameSystem.fade_controller.FadeOff();
		}

		private void ButtonStoryPush()
		{
			// 新シーン遷移を行った場合は、
			// header、launcherのボタンを非表示にしません！
			// 次のシーンのStart実行時に表示を開始します！
			GameSystem.scene_manager.NextScene((int)SceneName.BookShelf);	// ストーリー選択画面へ	
		}

		/// <summary>
		/// Public, so other code can open the battle menu: it advances the button layer, resets the
		/// menu position, shows the menu and puts up a black back.
		/// </summary>
		public void ButtonMenuPush()
		{
			GameSystem.button_controller.NextLayer();
			manager_.myroom_menu_.ResetBattlePosition();
			manager_.myroom_menu_.myroom_battle_menu.MyRoomBattleMenuActive(true);
			GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 299, 0.7f, 0);
		}

		private void ButtonArcanaPush()
		{
			GameSystem.button_controller.NextLayer();
			GameSystem.launcher.ActiveButton();

			// 魔法内かどうかの判定
			bool major = false;
			bool sp_major = false;
			bool skip_arcana_type = false;

			// Reset on every open so that a skip from an earlier visit does not carry over.
			manager_.arcana_book_.list_select.select_skip_flag = false;

			// major becomes true if any entry has an arcanaId other than -1; sp_major does the
			// same for the special list.
			for (int i = 0; i < AppGameData.temporary.major_arcana_list.Count; i++)
			{
				if (AppGameData.temporary.major_arcana_list[i].arcanaId != -1)
				{
					major = true;
				}
			}

			for (int i = 0; i < AppGameData.temporary.sp_major_arcana_list.Count; i++)
			{
				if (AppGameData.temporary.sp_major_arcana_list[i] != -1)
				{
					sp_major = true;
				}
			}

			// 加護持ってない かつ 仮の大アルカナ持ってない かつ 特別なカード持ってなかったらタイプ選択スキップ
			if (GameSystem.arcana_manager.IsPossessProtectionArcana() == false && 
				major == false && 
				sp_major == false)
			{
				// For example, with no protection arcana and every entry in both lists at -1, type
				// selection is skipped and the minor arcana list opens directly.
				skip_arcana_type = true;
				manager_.arcana_book_.list_select.select_skip_flag = true;
			}

			// 魔法陣からきたよ
			manager_.ArcanaBookActive(true);

			if (skip_arcana_type)
			{
				manager_.arcana_book_.list_select.BackButtonDelegate(ArcanaSkipBackButton);
				manager_.arcana_book_.arcana_card_list.minor_arcana_list.select_skip_flag = true;

				manager_.arcana_book_.list_select.SkipArcanaType();
				manager_.scene_controller_.arcana_book_bg.SetActive(true);
				GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.MinorArcana);
				// The scene id stays -1 while the book is open; ArcanaBookActiveBack sets it back
				// to MyRoom.
				GameSystem.scene_manager.current_scene_id = -1;
			}
			else
			{
				manager_.arcana_book_.arcana_card_list.minor_arcana_list.select_skip_flag = false;
				manager_.arcana_book_.list_select.BackButtonDelegate(ArcanaBookActiveBack);
				GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.ArcanaBook);
				manager_.scene_controller_.arcana_book_bg.SetActive(true);
				GameSystem.scene_manager.current_scene_id = -1;
				manager_.arcana_book_.list_select.ButtonListActive(true);
			}
		}
		/// <summary>
		/// The skip path first runs the minor list's own back step and then shares the normal
		/// close.
		/// </summary>
		private void ArcanaSkipBackButton(int flag)
		{
			GameSystem.header.BackButtonAnimation(false);
			manager_.arcana_book_.arcana_card_list.minor_arcana_list.SkipBackButton();
			ArcanaBookActiveBack(0);
		}

		private void ArcanaBookActiveBack(int flag)
		{
			// BackButtonAnimationEnd resets the header back button once this animation finishes.
			GameSystem.header.BackButtonAnimation(false, BackButtonAnimationEnd);
			GameSystem.scene_manager.current_scene_id = (int)SceneName.MyRoom;
			GameSystem.button_controller.BackLayer();
			GameSystem.launcher.ActiveButton();
			manager_.ArcanaBookActive(false);
			GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.MyRoom);
			manager_.scene_controller_.arcana_book_bg.SetActive(false);
		}
		
		private void BackButtonAnimationEnd()
		{
			GameSystem.header.ResetBackButton();
		}

		private void ButtonFriendPush()
		{
			// 新シーン遷移を行った場合は、
			// header、launcherのボタンを非表示にしません！
			// 次のシーンのStart実行時に表示を開始します！
			GameSystem.scene_manager.NextScene((int)SceneName.Friend);		// フレンド画面へ
		}

		private void ButtonResultPush()
		{
			// 新シーン遷移を行った場合は、
			// header、launcherのボタンを非表示にしません！
			// 次のシーンのStart実行時に表示を開始します！
			GameSystem.scene_manager.NextScene((int)SceneName.MyRecord);		// リザルト画面へ
		}

		#endregion

		/// <summary>
		/// Removes the delegates attached in Initialize.
		/// </summary>
		void OnDestroy()
		{
			for (int i = 0; i < button_push_.Length; i++)
			{
				button_push_[i].DelegateClear();
			}
		}
		#endregion
	}
}
