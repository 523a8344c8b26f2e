/*
 * Drives the my-room battle menu. Opening it refreshes user info through UserInfoAPI and waits for
 * the special-event controller to load. It then picks the guide text, BGM and alarm effect from
 * whether the user is in a major arcana, which is when bigArcana is non-empty. The three indexed
 * buttons lead to Back, BattleLoad or the reserve-battle list, and BattleLoad branches on
 * arcana_manager.error_code into the battle scene, a PP recovery popup, or an error popup that
 * retries. SetMajorInfo, MajorArcanaWinPopup and PushOkButton run the major arcana notices: they
 * clear major_info_finish and major_win_finish when a notice starts and set them again when it is
 * dismissed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Academy.Popup;

namespace Academy
{
	namespace MyRoom
	{
		public class MyRoomBattleMenu : MonoBehaviour
		{
			private const int Arcana_Search_PP_ = 8;

			public enum BattleButtonType
			{
				kBack,
				kBattle,
				kReserveBattle
			};

			[SerializeField] UIPanel						panel_;
			[SerializeField] Academy.UI.ButtonTemplate[]	battle_button_push_;
			[SerializeField] UILabel						jack_label_;
			[SerializeField] Academy.UI.ButtonTemplate		ok_button_;
			[SerializeField] AndroidBackKey					android_back_key_;
			[SerializeField] Transform						major_arcana_alarm_trans_;
			[SerializeField] Academy.Common.MoveCurveAnimation			jack_move_;
			[SerializeField] Academy.Common.MoveCurveAnimation			button_list_move_;
			[SerializeField] MyRoomSpecialEventController	spev_Ctrl_;
			private MyRoomManager							manager_;
			private Transform								alarm_trans_;

			public bool	major_info_finish { get; set; }
			public bool	major_win_finish { get; set; }
			public UILabel jack_label { get { return jack_label_; } }

			public void Initialize(MyRoomManager manager)
			{
				major_info_finish = false;
				major_win_finish = false;

				for (int i = 0; i < battle_button_push_.Length; ++i)
				{
					battle_button_push_[i].SetDelegate(PushButton);
					// return_flag is the array index, and PushButton casts it to BattleButtonType,
					// so the inspector order must be back, battle, reserve.
					battle_button_push_[i].return_flag = i;
				}
				manager_ = manager;
				jack_label_.text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "MYROOM_JACK_TEXT_01").text;
			}

			void OnDestroy()
			{
				if (battle_button_push_ != null)
				{
					for (int i = 0; i < battle_button_push_.Length; ++i)
					{
						battle_button_push_[i].DelegateClear();
					}
				}
				battle_button_push_ = null;
				jack_label_ = null;
				manager_ = null;
				GameSystem.fade_controller.BackOff(UI.FadeController.BackType.kBlack);
				panel_ = null;
				ok_button_.DelegateClear();

				ok_button_ = null;
				battle_button_push_ = null;
				android_back_key_ = null;
			}

			public void SetBattleButtonDelegate(UI.ButtonTemplate.DelegateFlag in_action, BattleButtonType in_button_type)
			{
				// Replaces that button's delegate, so presses on it no longer go through
				// PushButton.
				battle_button_push_[((int)in_button_type)].SetDelegate(in_action);
			}

			public void PushButton(int flag)
			{
				switch (flag)
				{
					case (int)BattleButtonType.kBack:
						Back();
						break;
					case (int)BattleButtonType.kBattle:
						BattleStart(false);
						break;
					case (int)BattleButtonType.kReserveBattle:
						ReserveBattle();
						break;
				}
			}

			public void MyRoomBattleMenuActive(bool active)
			{
				if (active == true)
				{
					// The coroutine runs on scene_manager rather than on this component, so it can
					// start while this object is inactive. MyRoomBattleMenuActionOn activates the
					// object only after the user info call succeeds.
					GameSystem.scene_manager.StartCoroutine(MyRoomBattleMenuActionOn(false));
				}
				else
				{
					android_back_key_.SetSendMessageObject(null, "OnClick");
					spev_Ctrl_.Hide();
					// Restores the soft clip that MyRoomBattleMenuActionOn turns off when the menu
					// opens.
					panel_.clipping = UIDrawCall.Clipping.SoftClip;
					gameObject.SetActive(false);
				}
			}

			void StartMyRoomBattleMenuActionOn()
			{
				GameSystem.launcher.ActiveLauncher(true);
			}

			void EndMyRoomBattleMenuActionOn()
			{
				GameSystem.launcher.ActiveLauncher(false);
			}

			IEnumerator MyRoomBattleMenuActionOn(bool is_retry = false)
			{
				if (is_retry == true)
				{
					// Retries come from UserInfoAPIErrorEnd, and the one-second wait spaces them
					// apart.
					yield return new WaitForSeconds(1f);
				}

				GameSystem.scene_manager.ActiveLoadingIcon(true);

				// ユーザー情報取得API
				API.UserInfoAPI user_info_api = new API.UserInfoAPI(GameSystem.scene_manager);
				yield return GameSystem.scene_manager.StartCoroutine(user_info_api.RequestToPost());

				int error_code = 0;
				// The code comes from data when it is present, otherwise from error_data. With
				// neither, -1 is used so the failure still opens an error popup.
				if (user_info_api != null)
				{
					if (user_info_api.data != null) error_code = user_info_api.data.code;
					else if (user_info_api.error_data != null) error_code = user_info_api.error_data.code;
					else error_code = -1;
				}

				if (error_code != 0)
				{
					// Closing the popup calls UserInfoAPIErrorEnd, which restarts this coroutine
					// with is_retry set, so it repeats until the request returns code 0.
					API.ErrorCodeList.ErrorCodePopup(error_code, 100, UserInfoAPIErrorEnd);
					EndMyRoomBattleMenuActionOn();
					yield break;
				}

				gameObject.SetActive(true);
				spev_Ctrl_.gameObject.SetActive(true);

				StartCoroutine(spev_Ctrl_.startEvent());

				// The menu waits behind the loading icon until the event controller clears
				// is_load.
				while (spev_Ctrl_.is_load == true)
				{
					yield return null;
				}

				GameSystem.scene_manager.ActiveLoadingIcon(false);
				panel_.clipping = UIDrawCall.Clipping.None;
				RedisplayBattleMenuInfo();
				// The Android back key then sends OnClick to button 0, which is the back button.
				android_back_key_.SetSendMessageObject(battle_button_push_[0].gameObject, "OnClick");
				panel_.sortingOrder = 1;
				jack_move_.StartAnimation((int)Common.MoveCurveAnimation.DisplayMode.show);
				button_list_move_.StartAnimation((int)Common.MoveCurveAnimation.DisplayMode.show);
			}

			void UserInfoAPIErrorEnd(int flag)
			{
				GameSystem.scene_manager.StartCoroutine(MyRoomBattleMenuActionOn(true));
			}

			void RedisplayBattleMenuInfo()
			{
				//メジャーアルカナにいるかどうか
				bool major = !string.IsNullOrEmpty(GameSystem.user.user_info.bigArcana);

				if (!major)
				{
					// Leaving a major arcana resets opend_major_info, so the first-time text
					// (TEXT_03) shows again when the user next enters one.
					GameSystem.user.user_info.opend_major_info = false;
				}

				// Inside a major arcana, TEXT_03 is shown while the notice is still unopened and
				// TEXT_04 once it has been opened. Outside one, TEXT_01 is shown.
				if (!GameSystem.user.user_info.opend_major_info && major != false)
				{
					jack_label_.text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "MYROOM_JACK_TEXT_03").text;
				}
				else if (major != false)
				{
					jack_label_.text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "MYROOM_JACK_TEXT_04").text;
				}
				else
				{
					jack_label_.text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "MYROOM_JACK_TEXT_01").text;

				}

				if (major == true)
				{
					CRI.AtomAudioPlayer.PlayBGM("BGM_BATTLE_ENEMY_VIEW");

					// alarm_trans_ is created once and reused for as long as the user stays in the
					// major arcana.
					if (alarm_trans_ == null)
					{
						alarm_trans_ = manager_.scene_controller_.PoolObjectCreate(major_arcana_alarm_trans_);
						alarm_trans_.GetComponent<Academy.Common.EffectDepthSet>().ReSetSortingOrder(21);
						alarm_trans_.parent = gameObject.transform;
					}
				}
				else
				{
					CRI.AtomAudioPlayer.PlayBGM("BGM_MYROOM");
					if (alarm_trans_ != null)
					{
						if (alarm_trans_.gameObject != null)
						{
							Destroy(alarm_trans_.gameObject);
						}
					}
				}
			}

			public IEnumerator OpenBattleList()
			{
				// Yielding once delays ReserveBattle by a frame after the caller starts the
				// coroutine.
				yield return true;
				ReserveBattle();
			}

			public void BattleStart(bool is_recovery)
			{
				// The recovery path shows the PP shortage popup instead of loading. Its OK leads
				// to PopupPpRecoveryEnd, which runs BattleLoad again, and cancel leads to
				// PopupCancel.
				if (is_recovery == true)
				{			
					GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0, 3, 0.7f);
					GameSystem.header.PpRecoverPopupStart(Header.Header.PpPopupType.ShortagePp, PopupPpRecoveryEnd, PopupCancel);
					return;
				}
				StartCoroutine(BattleLoad());
			}

			// アルカナポップアップ表示に伴うPopupフラグの保存
			public void SetMajorInfo(bool is_major)
			{
				if (string.IsNullOrEmpty(GameSystem.user.user_info.bigArcana))
				{
					GameSystem.user.user_info.opend_major_info = false;
				}

				// The notice opens only once per major arcana: opend_major_info is set true below,
				// so a later call falls through to the else branch.
				if ((is_major == true) && (!GameSystem.user.user_info.opend_major_info) && (!string.IsNullOrEmpty(GameSystem.user.user_info.bigArcana)))
				{
					alarm_trans_ = manager_.scene_controller_.PoolObjectCreate(major_arcana_alarm_trans_);
					major_info_finish = false;
					GameSystem.user.user_info.opend_major_info = true;
					ok_button_.SetDelegate(PushOkButton);
					ok_button_.gameObject.SetActive(true);
					ok_button_.ResetLayer();
					gameObject.SetActive(true);
					ActiveBattleButton(false);
					jack_label_.text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "MYROOM_JACK_TEXT_03").text;
					panel_.sortingOrder = 20;
					// The fade sits one sorting order under the panel (19 under 20) and the alarm
					// one above it (21), so the dimmed background lies between the scene and the
					// menu.
					GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0, 0, 0.7f, panel_.sortingOrder - 1);
					// clipOffset is read before the alarm is attached and written back afterwards,
					// so the panel keeps the offset it had.
					Vector2 pos = panel_.clipOffset;

					alarm_trans_.GetComponent<Academy.Common.EffectDepthSet>().ReSetSortingOrder(panel_.sortingOrder + 1);
					alarm_trans_.parent = gameObject.transform;
					panel_.clipOffset = pos;

					jack_move_.StartAnimation((int)Common.MoveCurveAnimation.DisplayMode.show);
					button_list_move_.StartAnimation((int)Common.MoveCurveAnimation.DisplayMode.show);
				}
				else
				{
					major_info_finish = true;
					ok_button_.DelegateClear();
					gameObject.SetActive(false);
					ok_button_.gameObject.SetActive(false);
					ActiveBattleButton(true);

					if (!string.IsNullOrEmpty(GameSystem.user.user_info.bigArcana))
					{
						if (alarm_trans_ == null)
						{
							alarm_trans_ = manager_.scene_controller_.PoolObjectCreate(major_arcana_alarm_trans_);
							alarm_trans_.GetComponent<Academy.Common.EffectDepthSet>().ReSetSortingOrder(21);
							alarm_trans_.parent = gameObject.transform;
						}
						jack_label_.text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "MYROOM_JACK_TEXT_04").text;
					}
					else
					{
						jack_label_.text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "MYROOM_JACK_TEXT_01").text;
					}

					panel_.sortingOrder = 0;
					GameSystem.fade_controller.BackOff(UI.FadeController.BackType.kBlack);
					Vector2 pos = panel_.clipOffset;
					// Setting y to 0 undoes the -200 offset that MajorArcanaPopButton applies.
					pos.y = 0;
					panel_.clipOffset = pos;
				}
			}

			// メジャーアルカナ討伐時のポップアップ表示
			public void MajorArcanaWinPopup(bool active)
			{
				// Passing false only marks the win notice as finished and shows nothing.
				if (active == true)
				{
					major_win_finish = false;
				}
				else
				{
					major_win_finish = true;
					return;
				}

				// メジャーアルカナ表示フラグの保存
				GameSystem.instance.SaveMajorArcanaPop(0, 1);

				Arcana.ArcanaData track_data = GameSystem.arcana_manager.GetMajorArcanaData(GameSystem.user.user_info.bigArcanaId);
				// When no arcana data is found, the method returns with major_win_finish still
				// false.
				if (track_data == null)
				{
					Debug.LogWarning("arcana data is null.");
					return;
				}

				string text = string.Format(GameTextBank.GameTextList.GetTable("MyRoom", "MAJOR_POP_TEXT_01").text
											, GameSystem.arcana_manager.GetSuitData(track_data.suit).name, track_data.degree, track_data.name);

				// The fade at 499 and the popup at 500 keep the popup directly above its dimmed
				// background.
				GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0, 499, 0.7f);
				GameSystem.popup_manager.SetPopup((int)Academy.Popup.PopupManager.PopupID.Default, new Vector2(600f, 300f), true, false, text
										   , null, null, null, true, 500, MajorArcanaPopButton);
			}

			// メジャーアルカナ 勝利時OKボタン
			public void MajorArcanaPopButton(int flag)
			{
				// 他 Popup フラグの保存
				GameSystem.instance.SaveMajorArcanaPop(0, 0);

				// Closing the win popup leads into the same OK-button layout as the first-time
				// notice, but with TEXT_05 and the panel's clip offset y set to -200.
				ok_button_.SetDelegate(PushOkButton);
				ok_button_.gameObject.SetActive(true);
				gameObject.SetActive(true);
				ActiveBattleButton(false);
				jack_label_.text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "MYROOM_JACK_TEXT_05").text;

				panel_.sortingOrder = 20;
				GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0, 0, 0.7f, panel_.sortingOrder - 1);
				Vector2 panel_pos = panel_.clipOffset;
				panel_pos.y = -200;
				panel_.clipOffset = panel_pos;
				jack_move_.StartAnimation((int)Common.MoveCurveAnimation.DisplayMode.show);
				button_list_move_.StartAnimation((int)Common.MoveCurveAnimation.DisplayMode.show);
			}

			void PushOkButton(int flag)
			{
				jack_move_.StartAnimation((int)Common.MoveCurveAnimation.DisplayMode.hide);
				// The flags are set, and SetMajorInfo(false) restores the menu, only when the
				// button-list hide animation completes.
				button_list_move_.StartAnimation((int)Common.MoveCurveAnimation.DisplayMode.hide, delegate () 
				{
					major_info_finish = true;
					major_win_finish = true;
					SetMajorInfo(false);
				});
			}

			void Back()
			{
				button_list_move_.StartAnimation((int)Common.MoveCurveAnimation.DisplayMode.hide);
				// The menu is deactivated only in the jack hide animation's completion callback.
				jack_move_.StartAnimation((int)Common.MoveCurveAnimation.DisplayMode.hide, delegate ()
				{
					GameSystem.button_controller.ResetButtonFlagAll();
					MyRoomBattleMenuActive(false);
					GameSystem.fade_controller.BackOff(UI.FadeController.BackType.kBlack);
				});
			}

			IEnumerator BattleLoad()
			{
				// The error branch undoes NextLayer with BackLayer. The 30014 branch leaves the
				// layer in place for the PP popup's handlers.
				GameSystem.button_controller.NextLayer();

				// 敵データロード
				yield return StartCoroutine(GameSystem.arcana_manager.LoadEnemyData(true));
				// Code 30014 sends the user to the PP shortage popup through BattleStart(true).
				// Code 0 moves on to the arcana battle scene.
				if (GameSystem.arcana_manager.error_code == 30014)
				{
					BattleStart(true);
				}
				else if (GameSystem.arcana_manager.error_code == 0)
				{
					android_back_key_.SetSendMessageObject(null, "OnClick");
					GameSystem.button_controller.OutButtonFlagAll();
					GameSystem.launcher.Setup();
					GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.ArcanaBattle);
				}
				else if (GameSystem.arcana_manager.error_code != 0)
				{
					// Code -2 is shown as -1 in the error popup, whose callback runs BattleLoad
					// again.
					if (GameSystem.arcana_manager.error_code == -2)
					{
						GameSystem.arcana_manager.error_code = -1;
					}
					GameSystem.button_controller.BackLayer();
					API.ErrorCodeList.ErrorCodePopup(GameSystem.arcana_manager.error_code, 500, null, delegate (int in_flag) { StartCoroutine(BattleLoad()); }, 100);
					yield break;
				}
			}

			void PopupPpRecoveryEnd(int flag)
			{
				GameSystem.button_controller.NextLayer();
				GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0, 201, 0.7f);
				StartCoroutine(BattleLoad());
			}

			void PopupCancel(int flag)
			{
				GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0, 299, 0.7f);
				// Cancelling undoes the layer pushed by BattleLoad and keeps the black fade on.
				GameSystem.button_controller.BackLayer();
			}

			/// <summary> 予約戦一覧を開く。 </summary>
			void ReserveBattle()
			{
				GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0, 299, 0.7f);
				manager_.ReserveBattleButtonCreate();
				manager_.reserve_battle_.OpenList();
				jack_label_.text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "MYROOM_JACK_TEXT_02").text;
			}

			// 戦闘ボタン ActiveSet
			private void ActiveBattleButton(bool in_active)
			{
				foreach (UI.ButtonTemplate button in battle_button_push_)
				{
					button.gameObject.SetActive(in_active);
				}
			}
		}
	}
}
