/*
 * Drives the modal popup for answering one choice of the selected prophecy, either by betting gold
 * or by copying a friend's answer. ActivePopup decides whether to open at all, StateCheck picks
 * the first state, and StateControl dispatches on state_ to build each screen. The buttons move
 * state_ forward or back by one, so the enum's numeric order is part of the flow. Confirming the
 * answer sends the prediction request, saves the answer into the caller's list and fires events on
 * the scene controller, which then drives the effect and move animations back into this class. The
 * flow can end by sharing and going to the battle scene, or by closing the popup, which also sends
 * a Back event from OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Academy.GameData;
using API;
using Academy.UI;
using Academy.Common;
using Academy.Header;
using Academy.Story;
using Academy.Arcana;
using Academy.Tutorial;
using FriendAnswerData = Academy.GameData.FriendAnswerData;


namespace Academy.Prophecy
{
	public class ProphecyPopup : MonoBehaviour
	{
//***************************************
//Inspecter
		[SerializeField]
		AnswerPopupGold popup_gold_ = null;
		[SerializeField]
		AnswerPopupChoices popup_button_ = null;
		[SerializeField]
		SelectAnswer select_answer_ = null;
		[SerializeField]
		AnswerPopupJyan jyan_popup_ = null;
		[SerializeField]
		ProphecyFriendList prophecy_friend_list_ = null;
		[SerializeField]
		ButtonTemplate back_button_ = null;
		[SerializeField]
		Academy.Common.MoveCurveAnimation back_button_anima_ = null;
		[SerializeField]
		AnimationCurve answer_curve_ = null;
		[SerializeField]
		SNSButton twitter_button_ = null;
		[SerializeField]
		SNSButton line_button_ = null;
		[SerializeField]
		SNSButton face_book_button_ = null;
		[SerializeField]
		UITexture header_title_ = null;
		[SerializeField]
		AndroidBackKey android_back_key_ = null;

		/// <summary>
		/// Inspector references for the confidence checkbox and the friend-ride marker, which are
		/// shown on the DEFINITION screen.
		/// </summary>
		[SerializeField]
		PropStateParam prop_state_param_ = new PropStateParam();
		[System.Serializable]
		class PropStateParam
		{
			public GameObject confident_obj_ = null;
			public GameObject confident_check_obj_ = null;
			public ButtonTemplate confident_button_ = null;
			public GameObject free_ride_obj_ = null;
		}
		/// <summary>
		/// SNS group and next buttons; StateSnsShare moves them down when the push row is visible.
		/// </summary>
		[SerializeField]
		SnsShareParam sns_share_param_ = new SnsShareParam();
		[System.Serializable]
		class SnsShareParam
		{
			public ButtonTemplate next_button_ = null;
			public GameObject line_next_button_ = null;
			public GameObject sns_group_ = null;
		}
		/// <summary>
		/// Push opt-in checkbox row shown inside the SNS screen when the state is PUSH_CHECK.
		/// </summary>
		[SerializeField]
		PushStateParam push_state_param_ = new PushStateParam();
		[System.Serializable]
		class PushStateParam
		{
			public GameObject push_obj_ = null;
			public GameObject push_check_obj_ = null;
			public ButtonTemplate push_button_ = null;
		}

		/// <summary>
		/// Separate OK/No push confirmation panel; StateSnsShare hides it and OnDestroy clears its
		/// delegates.
		/// </summary>
		[SerializeField]
		PushCheckParam push_param_ = null;
		[System.Serializable]
		class PushCheckParam
		{
			public GameObject base_obj_ = null;
			public ButtonTemplate ok_button_ = null;
			public ButtonTemplate no_button_ = null;
		}

		/// <summary>
		/// NextStateButton, BackStateButton and PopupPpRecoveryEnd step this value by ±1, so
		/// BET→DEFINITION→ANSWER_EFFECT and SNS_SELECT→BATTLE_SELECT rely on these exact numbers;
		/// reordering entries changes the flow.
		/// </summary>
		enum ProphecyState : int
		{
			BET = 0,
			DEFINITION = 1,
			ANSWER_EFFECT = 2,
			SNS_SELECT = 3,
			BATTLE_SELECT = 4,
			NON_PP = 5,
			NON_AMETHYST = 6,
			FREE_RIDE = 7,
			PUSH_CHECK = 8,
		}

		/// <summary>
		/// Zero-based index of the chosen answer; it stays -1 until ActivePopup sets it. The server
		/// and the friend data use the 1-based value button_num_ + 1.
		/// </summary>
		int button_num_ = -1;
		public AnswerPopupJyan jyan_popup { get { return jyan_popup_; } }

//***************************************

		ProphecyManager manager_ = null;

		/// <summary>
		/// Current screen; every StateControl call reads it, and both the dispatch and the speech
		/// text depend on it.
		/// </summary>
		ProphecyState state_ = ProphecyState.BET;

		/// <summary>
		/// ActivePopup assigns the caller's list itself, so AnswerDataSave writes the result
		/// straight into the manager's data.
		/// </summary>
		List<ProphecyAnswerData> answer_data_ = new List<ProphecyAnswerData>();
		
		/// <summary>
		/// True when the answer copies a friend's answer: the bet comes from friend_answer_data_[0]
		/// and one free ticket is used instead of gold.
		/// </summary>
		bool use_ride_ticket_ = false;
		/// <summary>
		/// Set once FreeRideNext has run, so the back buttons return to the friend list instead of
		/// closing the popup.
		/// </summary>
		bool free_ride_access_ = false;

		/// <summary>
		/// PP threshold checked by ProphecyPpCheck for normal prophecy categories.
		/// </summary>
		int answer_pp_cost_ = 10;

		PredictionPredictAPI predict_api_ = null;

		bool fade_check_ = false;

		/// <summary>
		/// Friend chosen in the list, and that friend's answers for this choice; FreeRideNext fills
		/// both.
		/// </summary>
		FriendProphecyData select_friend_data_ = new FriendProphecyData();
		List<FriendAnswerData> friend_answer_data_ = new List<FriendAnswerData>();
		/// <summary>
		/// Friends who have an answer matching button_num_ + 1; non-empty means the popup opens on
		/// the friend list.
		/// </summary>
		List<FriendProphecyData> friend_data_list_ = new List<FriendProphecyData>();

		/// <summary>
		/// Confidence value sent with the prediction and saved on the answer; each entry to BET or
		/// FREE_RIDE resets it to No.
		/// </summary>
		int confident_flag_ = (int)Academy.GlobalConstants.ConfidentFlagType.kConfidentNo;
		/// <summary>
		/// True when any answer in the list is already marked confident, which hides the confidence
		/// checkbox.
		/// </summary>
		bool confident_select_flag_ = false;
		/// <summary>
		/// Checkbox state of the push opt-in; BattleOkButton reads it to decide whether to save the
		/// option first.
		/// </summary>
		int push_flag_ = (int)Academy.GlobalConstants.NoticeFlagType.kOFF;

		/// <summary>
		/// Handle of the looping sound started on the SNS screen, kept so each path out to another
		/// scene can stop it.
		/// </summary>
		CriAtomExPlayback loop_se_ = new CriAtomExPlayback();

		/// <summary>
		/// Needs to run before anything can disable this object, because OnDisable reads manager_.
		/// </summary>
		public void Initialize(ProphecyManager manager)
		{
			manager_ = manager;
			gameObject.SetActive(true);
			
			// Keeps the popup out of view while LoadTitle loads the header texture; LoadTitle then
			// hides it and moves it back to the origin.
			gameObject.transform.localPosition = new Vector3(0f, 10000f, 0f);

			StartCoroutine(LoadTitle());
		}

		/// <summary>
		/// Runs on the caller's MonoBehaviour, so the load does not depend on this object being
		/// active; Unity stops coroutines when their host object is deactivated.
		/// </summary>
		public IEnumerator LoadResorce(MonoBehaviour in_mono)
		{
			yield return in_mono.StartCoroutine(jyan_popup_.LoadTexture(in_mono));

			yield break;
		}

		//=================================
		//外からのポップアップ起動
		public void ActivePopup(List<ProphecyAnswerData> data, int button_num)
		{
			button_num_ = button_num;
			answer_data_ = data;
			confident_flag_ = (int)Academy.GlobalConstants.ConfidentFlagType.kConfidentNo;
			push_flag_ = (int)Academy.GlobalConstants.NoticeFlagType.kOFF;

			friend_data_list_.Clear();

			// A friend is added once for every matching answer, so a friend with two answers on
			// this choice shows up twice.
			for (int i = 0; i < AppGameData.temporary.select_prophecy_friend_data.Count; ++i)
			{
				for (int k = 0; k < AppGameData.temporary.select_prophecy_friend_data[i].friend_answer_data.Count; ++k)
				{
					if (button_num + 1 == AppGameData.temporary.select_prophecy_friend_data[i].friend_answer_data[k].friend_anser_id)
					{
						friend_data_list_.Add(AppGameData.temporary.select_prophecy_friend_data[i]);
					}
				}
			}

			// Clear the ride flags left over from an earlier opening of the popup.
			free_ride_access_ = false;
			use_ride_ticket_ = false;

			//今日の予言
			if (AppGameData.temporary.select_prophecy_data.answer_list_type == (int)ProphecyQuestionState.QuestionState.ANSWER_QUESTION &&
				!ProphecyUtil.IsAlreadyAnswer(answer_data_[button_num_]))
			{
				//選択肢がない場合
				if (!ProphecyUtil.HasAnswerChoices(AppGameData.temporary.select_prophecy_data))
				{
					// Today's question has no choices left: show a notice first and open the real
					// popup only from the notice's close callback.
					GameTextBank.TextTable text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "PROPHECY_POP_TEXT_03");
					string message = text.text;
					GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 299, 0.7f);
					GameSystem.popup_manager.SetPopup(0,
						new Vector2(600f, 350f), true, false,
						message, null, null, null, true,
						300,
						(int flag) =>
						{
							ClosePopup(flag);
							ExecuteActivePopup(data);									
						});
					// Returning here means ExecuteActivePopup runs later, from the notice
					// callback, and not at the end of this method.
					return;
				}
				else if (ProphecyUtil.IsShowAlarmPossibleCnt(AppGameData.temporary.select_prophecy_data) == true)
				{
					//残り記録人数が
					string message = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "PROPHECY_POP_TEXT_04").text;
					GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 299, 0.7f);
					GameSystem.popup_manager.SetPopup(0,
						new Vector2(600f, 350f), true, false,
						message, null, null, null, true,
						300,
						(int flag) =>
						{
							ClosePopup(flag);
							ExecuteActivePopup(data);
						});
					return;
				}
			}
			else if (friend_data_list_.Count <= 0)
			{
				//何もない場合
				return;
			}

			// Reached for answerable questions without a notice, and for questions that cannot be
			// answered but have friend answers.
			ExecuteActivePopup(data);
		}


		//======================================
		//回答可能かどうかを返す
		private bool CanAnswer()
		{
			//本日の予言かどうか
			if (AppGameData.temporary.select_prophecy_data.answer_list_type != (int)ProphecyQuestionState.QuestionState.ANSWER_QUESTION)
			{
				return false;
			}

			//回答ならば終わり
			if (ProphecyUtil.IsAlreadyAnswer(answer_data_[button_num_]))
			{
				return false;
			}

			//選択肢がない場合
			if (!ProphecyUtil.HasAnswerChoices(AppGameData.temporary.select_prophecy_data))
			{
				return false;
			}

			return true;
		}


		//======================================
		//表示処理実際のこと
		void ExecuteActivePopup(List<ProphecyAnswerData> data)
		{
			//自信フラグの初期化
			confident_select_flag_ = false;
			// If any answer is already confident, a second confident answer cannot be chosen.
			for (int i = 0; i < data.Count; ++i)
			{
				if (data[i].confidence_flag == (int)Academy.GlobalConstants.ConfidentFlagType.kConfidentYes)
				{
					confident_select_flag_ = true;
				}
			}

			// The state has to be chosen before the check below, because a FREE_RIDE state may
			// open even when the question cannot be answered.
			StateCheck();

			//本日の予言の特定条件ならば回答に行かず、フレンド選択に入る
			if (!CanAnswer() && state_ != ProphecyState.FREE_RIDE)
			{
				// Neither answerable nor a friend list to show, so nothing is displayed.
				return;
			}

			ActivePopupSet();
			// Routes the Android back key to the back button's OnClick, so both follow the same
			// path.
			android_back_key_.SetSendMessageObject(back_button_.gameObject, "OnClick");
			return;
		}

		private void ClosePopup(int flag)
		{
			// The flag argument is ignored; this only removes the dark backdrop that the notice
			// popup put up.
			GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
		}

		//======================================
		// 四角エフェクトの呼び出し
		public void ProphecyEffectStart()
		{
			CRI.AtomAudioPlayer.Play("PROPHECY_SQUARE_EFFECT", false, false);
			manager_.scene_controller_.prophecy_effect_object.SetActive(true);
		}

		//======================================
		// 回答船内を左上部へのアニメーション呼び出し
		public void ProphecyAnswerMoveStart()
		{
			ProphecyAnswerCenterMoveAnima();
		}

		//======================================
		// 右上部に移動後の光のエフェクト
		public void AnswerFlashAnima()
		{
			// Restore full scale after AnswerScaleCurve shrank the panel, then swap in the
			// answered sprite with its confidence look.
			select_answer_.base_object.transform.localScale = Vector3.one;
			select_answer_.AnswerSpriteChange(true, confident_flag_);

			//光エフェクト
			select_answer_.AnswerMoveEndEffect();
		}

		//============================================
		// 回答選択船内の移動完全終了後のポップアップ
		public void AnswerMoveEndPopup()
		{
			//暗転
			GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, -2, 3, 0.7f);

			// Any flag other than neutral skips the push opt-in, and neutral shows the SNS screen
			// with the push checkbox row.
			if (AppGameData.temporary.open_answer_push_notice_flag_ != (int)GlobalConstants.OpenAnswerPushNoticeFlag.kNeutral)
			{
				//SNS選択
				state_ = ProphecyState.SNS_SELECT;
			}
			else
			{
				//Push通知確認
				state_ = ProphecyState.PUSH_CHECK;
			}

			// StateControl also sets the matching speech text through JyanStateTextSet.
			StateControl();
		}

		//無料交換から戻るボタン
		public void FreeRideNext(bool ticket_use, FriendProphecyData friend_data = null)
		{
			// friend_data is null when the user picks gold; friend_answer_data_ is replaced only
			// when a friend is given.
			use_ride_ticket_ = ticket_use;

			//選択フレンドのデータ保存
			if(friend_data != null)
			{
				friend_answer_data_.Clear();

				select_friend_data_ = friend_data;
				// Keeps only the friend's answers for this choice; StateDefinition and
				// PridictApiData read element 0, so a ticket ride needs at least one match.
				friend_answer_data_ = select_friend_data_.friend_answer_data.FindAll(
					(FriendAnswerData data) => { return data.friend_anser_id == (button_num_ + 1); }
				);
			}
			free_ride_access_ = true;

			//掛け金ポップアップへ
			if (!ticket_use)
			{
				state_ = ProphecyState.BET;
			}
			//説明用ポップアップへ
			else
			{
				state_ = ProphecyState.DEFINITION;
			}
			StateControl();
			// Clears any bet drum value left over from an earlier pass through BET.
			popup_gold_.BetGoldReset();

			//ランチャー消
			GameSystem.launcher.LauncherBlackActive(false);

			// From here on, back returns to the friend list through BackFreeRide instead of
			// closing the popup.
			back_button_.SetDelegate(BackFreeRide);
			back_button_.transform.localPosition = new Vector3(-390f, 378f, 0f);
			back_button_anima_.StartAnimation((int)Academy.Common.MoveCurveAnimation.eType.kUp);
			back_button_.ResetLayer();
		}
		

		//======================================
		//回答来てからの中央へのアニメーション処理
		void ProphecyAnswerCenterMoveAnima()
		{
			select_answer_.BaseSpriteAlpha(1f);

			// iTween finds oncomplete and onupdate handlers by method name through SendMessage on
			// the target, so renaming ProphecyAnswerMoveAnima, AnswerMoveEndEvent or
			// AnswerScaleCurve breaks the animation chain without any compile error.
			Hashtable hs = new Hashtable();

			hs.Clear();
			hs.Add("islocal", true);
			hs.Add("position", Vector3.zero);
			hs.Add("time", 0.5f);
			hs.Add("easetype", iTween.EaseType.easeOutQuint);
			hs.Add("oncomplete", "ProphecyAnswerMoveAnima");
			hs.Add("oncompletetarget", gameObject);
			iTween.MoveTo(select_answer_.base_object, hs);
		}

		//右上、右下部分に移動
		void ProphecyAnswerMoveAnima()
		{
			// Answers sit in a grid of four rows per column, e.g. button_num_ 5 gives column 1 and
			// row 1: x = -135 + 280 = 145 and y = 75 - 110 = -35; button 0 goes to (-135, 75).
			Vector3 move_vec = new Vector3(-135f + (280f * (button_num_ / 4)), 75f + (-110f * (button_num_ % 4)), 0f);

			select_answer_.AnswerViewEffect();

			Hashtable hs = new Hashtable();

			hs.Clear();
			hs.Add("islocal", true);
			hs.Add("position", move_vec);
			hs.Add("time", 0.4f);
			// The 1.3 s delay lets AnswerViewEffect play at the centre before the move and shrink
			// start together.
			hs.Add("delay", 1.3f);
			hs.Add("easetype", iTween.EaseType.easeOutQuint);
			hs.Add("oncomplete", "AnswerMoveEndEvent");
			hs.Add("oncompletetarget", gameObject);
			iTween.MoveTo(select_answer_.base_object, hs);

			hs.Clear();
			hs.Add("islocal", true);
			hs.Add("from", 0f);
			hs.Add("to", 1f);
			hs.Add("time", 0.4f);
			hs.Add("delay", 1.3f);
			// Tweens the value 0→1 over the same 0.4 s, and AnswerScaleCurve maps it through
			// answer_curve_ to the panel's scale.
			hs.Add("onupdate", "AnswerScaleCurve");
			hs.Add("onupdatetarget", gameObject);
			iTween.ValueTo(select_answer_.base_object, hs);
		}

		//回答看板の移動先での縮小パーセント
		void AnswerScaleCurve(float value)
		{
			float scale = answer_curve_.Evaluate(value);
			select_answer_.base_object.transform.localScale = new Vector3(scale, scale, scale);
		}
				
		//無料交換の戻るボタン
		private void BackFreeRide(int flag)
		{
			// Waits for the speech balloon to close before switching back to the friend list
			// screen.
			jyan_popup_.CloseBalloonPopAnima(
				() =>
				{
					jyan_popup_.jyan_move.StartAnimation((int)MoveCurveAnimation.eType.kSitStateMoveA, () => { });

					back_button_.transform.localPosition = new Vector3(-268f, 378f, 0f);

					state_ = ProphecyState.FREE_RIDE;
					StateControl();
				});
		}

		//高価交換用の状態
		void StateCheck()
		{
			// Friend answers exist: open on the friend list; otherwise open straight on the gold
			// bet.
			if(friend_data_list_.Count == 0)
			{
				state_ = ProphecyState.BET;
			}
			else
			{
				state_ = ProphecyState.FREE_RIDE;
			}
		}
				
		//======================================
		//回答宣言時の恒常的な設定
		void ActivePopupSet()
		{
			//回答宣言後のエフェクト表示
			manager_.scene_controller_.prophecy_effect_object.SetActive(false);

			// Reactivation is needed because LoadTitle and every close path disable this object.
			gameObject.SetActive(true);

			//テキストの表示
			select_answer_.AnswerTextSpriteActive(true);

			//回答船の座標初期化
			select_answer_.base_object.transform.localPosition = new Vector3(-132f, 233f, 0f);

			//暗転
			GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, -2, 3, 0.7f);

			//回答情報の初期化
			select_answer_.Initialize(answer_data_[button_num_], button_num_, manager_);

			// StateControl has to run before BetGoldReset so the gold popup is already set up for
			// the chosen state.
			StateControl();

			popup_gold_.BetGoldReset();
		}


		//船内の中央への移動完了の送信
		void AnswerMoveEndEvent()
		{
			// Fully qualified because the nested ProphecyState enum hides the namespace-level type
			// that holds EventFlag. This fires when the move to the grid slot ends.
			manager_.scene_controller_.FsmEvent(Academy.Prophecy.ProphecyState.EventFlag.MoveEnd);
		}

		//=========================================
		//状態
		void StateControl()
		{
			// States without a case here are only reached through other paths (NON_PP through
			// StateNonPp); the speech text below is still updated.
			switch (state_)
			{
				//<status> 掛け金
				case ProphecyState.BET:
					StateGoldBet();
					break;
				
				//<status> 回答前
				case ProphecyState.DEFINITION:
					StateDefinition();
					break;

				//<status> 回答後
				case ProphecyState.ANSWER_EFFECT:
					StateAnswerEffect();
					break;

				//<status> SNSシェア
				case ProphecyState.SNS_SELECT:					
					StateSnsShare();
					break;

				//<status> 対戦選択確認
				case ProphecyState.BATTLE_SELECT:
					StateBattleSelect();
					break;

				//<status> 不足
				case ProphecyState.NON_PP:
					StateNonPp();
					break;

				//<status> 交換
				case ProphecyState.FREE_RIDE:
					StateFreeRide();
					break;

				//<status> Push通知確認
				case ProphecyState.PUSH_CHECK:
					StateSnsShare(true);
					break;
			}

			// Runs after every dispatch so the speech line always matches state_.
			JyanStateTextSet();
		}

		//** <status> 掛け金
		void StateGoldBet()
		{
			GameSystem.button_controller.NextLayer();
			//データ設定
			popup_gold_.GoldDataSet();

			// Going back to BET drops any confidence choice made on DEFINITION.
			confident_flag_ = (int)Academy.GlobalConstants.ConfidentFlagType.kConfidentNo;

			//ポップアップ設定
			jyan_popup_.SetBasePanelDepth(4);
			back_button_.gameObject.SetActive(true);

			// After the friend-list path the back button keeps the BackFreeRide delegate set by
			// FreeRideNext; otherwise back closes the whole popup once the balloon and sit
			// animations finish.
			if (!free_ride_access_)
			{
				back_button_.SetDelegate(
					(int in_flag) =>
					{
						GameSystem.button_controller.OutButtonFlagAll();

						back_button_.transform.localPosition = new Vector3(-268f, 378f, 0f);
						jyan_popup_.CloseBalloonPopAnima(
							() =>
							{
								jyan_popup_.jyan_move.StartAnimation((int)MoveCurveAnimation.eType.kSitStateMoveA, () =>
								{
									WaitClosePopup();
								});

								back_button_anima_.StartAnimation((int)MoveCurveAnimation.eType.kDown);
							});
					}
				);

				back_button_.transform.localPosition = new Vector3(-390f, 378f, 0f);
				back_button_anima_.StartAnimation((int)MoveCurveAnimation.eType.kUp);
			}

			// ResetLayer runs on both paths so the back button takes input on the layer opened by
			// NextLayer above.
			back_button_.ResetLayer();

			popup_gold_.SetGoldActive(true);
			popup_button_.SetProphecyEndActive(false);
			popup_button_.SetSnsButtonActive(false);
			jyan_popup_.BookBaseActive(true);
			jyan_popup_.JyanBaseActive(true);
			select_answer_.AnswerTextSpriteActive(true);

			//回答吹き出しの状態
			select_answer_.AnswerActive(true);

			// The balloon appears only after the stand-up animation ends.
			jyan_popup_.jyan_move.StartAnimation((int)MoveCurveAnimation.eType.kUpStateMoveA, 
			 () => { jyan_popup_.BalloonPopAnima(); });
		}

		//** <status> 回答前
		void StateDefinition()
		{
			popup_gold_.SetGoldActive(false);
			popup_button_.SetProphecyEndActive(true);
			popup_button_.SetSnsButtonActive(false);
			jyan_popup_.BookBaseActive(true);
			jyan_popup_.JyanBaseActive(true);
			select_answer_.AnswerTextSpriteActive(true);

			//回答吹き出しの状態
			select_answer_.AnswerActive(true);
			
			// The confident layout is used only when the checkbox can actually be offered: not a
			// ticket ride and no confident answer yet.
			if (!use_ride_ticket_ && !confident_select_flag_)
			{
				popup_button_.SwitchLayoutByConfident(true);
			}
			else
			{
				popup_button_.SwitchLayoutByConfident(false);
			}

			// Gold path shows the drum bet; ticket path shows the friend's amount and hides the
			// confidence option.
			if (!use_ride_ticket_)
			{
				select_answer_.GoldLabelSet(popup_gold_.GetBetDrumNum());
				prop_state_param_.free_ride_obj_.SetActive(false);

				//自信アンケートの回答賭け分があれば出さない
				if (confident_select_flag_)
				{
					prop_state_param_.confident_obj_.SetActive(false);
				}
				else
				{
					prop_state_param_.confident_obj_.SetActive(true);

					//「上級の予言」の場合は強制的に自信フラグをセットする。
					if (ProphecyUtil.IsSpecialProphecyCategory(AppGameData.temporary.select_prophecy_data))
					{
						// Special category forces the flag to 1 and shows the box as ticked; the
						// checkbox can still toggle it.
						confident_flag_ = 1;
						prop_state_param_.confident_check_obj_.SetActive(true);
					}
					else
					{
						confident_flag_ = (int)Academy.GlobalConstants.ConfidentFlagType.kConfidentNo;
						prop_state_param_.confident_check_obj_.SetActive(false);
					}
				}
			}
			else
			{
				select_answer_.GoldLabelSet(friend_answer_data_[0].friend_amount);
				prop_state_param_.confident_obj_.SetActive(false);
				prop_state_param_.free_ride_obj_.SetActive(true);
			}

			// The finish sprite depends on whether the answer is a ticket ride.
			popup_button_.FinishSpriteSet(use_ride_ticket_);

			jyan_popup_.BalloonPopAnima();
		}

		//** <status> 回答後
		void StateAnswerEffect()
		{
			// The request starts at once, while the gold deduction in ProphecyDataSet runs only
			// when the balloon close callback fires, without waiting for the request.
			jyan_popup_.CloseBalloonPopAnima(
				() =>
				{
					//ジャンキャラクターは待機モーションへ
					jyan_popup_.jyan_move.StartAnimation((int)MoveCurveAnimation.eType.kSitStateMoveA, null);

					//データ設定
					ProphecyDataSet();
				});
			
			//APIによる処理
			StartCoroutine(PridictApiData());
		}
				
		//** <status> SNSシェア
		void StateSnsShare(bool push_check_flag = false)
		{
			jyan_popup_.JyanBaseActive(true);
			// The whole SNS screen is built in the sit animation callback, so nothing below is
			// visible until that animation ends.
			jyan_popup_.jyan_move.StartAnimation((int)MoveCurveAnimation.eType.kSitStateMoveA, 
				() =>
				{
					push_param_.base_obj_.SetActive(false);

					//SNSボタンの表示
					popup_button_.SetSnsButtonActive(true);
					jyan_popup_.BookBaseActive(true);

					//回答船の表示リセットいろいろ
					select_answer_.AnswerViewReset();
					select_answer_.AnswerActive(true);
					select_answer_.AnswerTextSpriteActive(true);
					select_answer_.base_object.transform.localPosition = new Vector3(-132f, 233f, 0f);

					//「グル・・・」
					loop_se_ = CRI.AtomAudioPlayer.Play("PROPHECY_BATTLE_LIGHT", true, false);

					//SNSボタンパラメータの設定
					int disp_answer_number = (button_num_ + 1);
					// Share text takes the prophecy index, the 1-based answer number and the
					// answer word, in that order.
					twitter_button_.snsType = SNSButton.SNSType.Twitter;
					twitter_button_.cs_log_param = AppGameData.temporary.select_prophecy_data.index;
					twitter_button_.SetText(string.Format(GameTextBank.GameTextList.GetTable("Twitter", "TW_ANSWER").text, AppGameData.temporary.select_prophecy_data.index, disp_answer_number, answer_data_[button_num_].answer_word));

					line_button_.cs_log_param = AppGameData.temporary.select_prophecy_data.index;
					line_button_.SetText(string.Format(GameTextBank.GameTextList.GetTable("LINE", "LINE_ANSWER").text, AppGameData.temporary.select_prophecy_data.index, disp_answer_number, answer_data_[button_num_].answer_word));

					face_book_button_.cs_log_param = AppGameData.temporary.select_prophecy_data.index;
					face_book_button_.SetText(string.Format(GameTextBank.GameTextList.GetTable("Facebook", "FB_ANSWER").text, AppGameData.temporary.select_prophecy_data.index, disp_answer_number, answer_data_[button_num_].answer_word));

					//Pushフラグの初期化
					push_flag_ = (int)Academy.GlobalConstants.NoticeFlagType.kOFF;
					// The push checkbox always starts unticked each time the screen is shown.
					push_state_param_.push_check_obj_.SetActive(false);

					// PUSH_CHECK layout: shows the opt-in row and pushes the SNS group and both
					// next buttons further down (next button -202 → -244) to make room.
					if (push_check_flag)
					{
						push_state_param_.push_obj_.SetActive(true);

						sns_share_param_.sns_group_.transform.localPosition = new Vector3(0f, -29f, 0f);
						sns_share_param_.next_button_.transform.localPosition = new Vector3(0f, -244f, 0f);
						sns_share_param_.line_next_button_.transform.localPosition = new Vector3(0f, -310f, 0f);
					}
					else
					{
						push_state_param_.push_obj_.SetActive(false);

						sns_share_param_.sns_group_.transform.localPosition = new Vector3(0f, 0f, 0f);
						sns_share_param_.next_button_.transform.localPosition = new Vector3(0f, -202f, 0f);
						sns_share_param_.line_next_button_.transform.localPosition = new Vector3(0f, -280f, 0f);
					}

					jyan_popup_.BalloonPopAnima();
				});
		}

		//** <status> 対戦選択確認
		void StateBattleSelect()
		{
			// Reached from SNS_SELECT through NextStateButton (3 + 1 = 4).
			GameSystem.sound_manager.FadeOut(0.49f);

			//SNSボタンの表示
			popup_button_.SetSnsButtonActive(false);

			jyan_popup_.BalloonPopAnima();
		}

		//** <status> 不足
		void StateNonPp()
		{
			// While the header recovery popup is open, state_ stays DEFINITION; recovery advances
			// it, cancel only restores the backdrop.
			GameSystem.header.PpRecoverPopupStart(Header.Header.PpPopupType.ShortagePp, PopupPpRecoveryEnd, PopupCancel);
		}

		//** <status> 無料交換
		void StateFreeRide()
		{
			// Opens a new button layer so the friend list takes input above the layers underneath.
			GameSystem.button_controller.NextLayer();
			back_button_.gameObject.SetActive(true);
			back_button_.SetDelegate(
				(int in_flag) =>
				{
					GameSystem.button_controller.OutButtonFlagAll();

					back_button_.transform.localPosition = new Vector3(-268f, 378f, 0f);
					prophecy_friend_list_.CloseBalloonPopAnima(
						() =>
						{
							jyan_popup_.jyan_move.StartAnimation((int)MoveCurveAnimation.eType.kSitStateMoveA, () => 
							{ 
								WaitClosePopup(); 
							});

							back_button_anima_.StartAnimation((int)MoveCurveAnimation.eType.kDown);
						});
				}
			);
			
			back_button_.transform.localPosition = new Vector3(-390f, 378f, 0f);
			back_button_anima_.StartAnimation((int)MoveCurveAnimation.eType.kUp);
			back_button_.ResetLayer();

			// A copied answer starts unconfident; the confidence option stays hidden on the ticket
			// path.
			confident_flag_ = (int)Academy.GlobalConstants.ConfidentFlagType.kConfidentNo;

			jyan_popup_.JyanBaseActive(true);
			jyan_popup_.jyan_move.StartAnimation((int)MoveCurveAnimation.eType.kSitStateMoveA, () => { prophecy_friend_list_.BalloonPopAnima(); });
			prophecy_friend_list_.FriendListView(this, button_num_);
			popup_gold_.SetGoldActive(false);
			popup_button_.SetProphecyEndActive(false);
			popup_button_.SetSnsButtonActive(false);
			jyan_popup_.BookBaseActive(false);
			select_answer_.AnswerTextSpriteActive(false);

			//回答吹き出しの状態
			select_answer_.AnswerActive(false);
		}

		//** <status> Push通知確認
		void StatePushCheck()
		{
			// Rebuilds the answer panel at its home position and shows the OK/No push panel with
			// its two handlers.
			jyan_popup_.BookBaseActive(true);
			jyan_popup_.JyanBaseActive(true);

			//回答船の表示リセットいろいろ
			select_answer_.AnswerViewReset();
			select_answer_.AnswerActive(true);
			select_answer_.AnswerTextSpriteActive(true);
			select_answer_.base_object.transform.localPosition = new Vector3(-132f, 233f, 0f);

			jyan_popup_.BalloonPopAnima();

			push_param_.base_obj_.SetActive(true);

			push_param_.ok_button_.SetDelegate(PushCheckOkButton);
			push_param_.no_button_.SetDelegate(PushCheckNoButton);
		}

		void PushCheckOkButton(int flag)
		{

		}

		void PushCheckNoButton(int flag)
		{

		}

		//** <API> Push通知状態の設定
		IEnumerator PushSaveApi(System.Action success_action = null)
		{
			// Blocks other button input until the request returns; BackLayer below reopens it
			// before any popup.
			GameSystem.button_controller.NextLayer();

			OptionSaveAPI api = new OptionSaveAPI(this);
			OptionSaveAPI.PostParam param = new OptionSaveAPI.PostParam();
			param.bigArcanaPushNoticeFlag = AppGameData.temporary.big_arcana_push_notice_flag_;
			// Only a positive opt-in is ever sent here; the big arcana flag is resent unchanged.
			param.openAnswerPushNoticeFlag = (int)Academy.GlobalConstants.OpenAnswerPushNoticeFlag.kPositive;
			api.SetPostParam(param);

			//Api送信
			yield return StartCoroutine(api.RequestToPost());

			// Server code if a response arrived, else the error body's code, else the generic
			// network error.
			int error_code = 0;
			//エラーコードクラスの作成
			if (api.data != null)
			{
				error_code = api.data.code;
			}
			else if (api.error_data != null)
			{
				error_code = api.error_data.code;
			}
			else
			{
				error_code = ErrorCodeList.codeError;
			}

			GameSystem.button_controller.BackLayer();

			//エラーコードチェック
			//取得完了
			if (error_code == ErrorCodeList.code0)
			{
				// Updating the local flag stops BattleOkButton from asking or saving again.
				AppGameData.temporary.open_answer_push_notice_flag_ = (int)Academy.GlobalConstants.OpenAnswerPushNoticeFlag.kPositive;

				if (success_action != null)
				{
					success_action();
				}
			}
			//ネットワーク経由失敗
			else if (error_code == ErrorCodeList.codeError)
			{
				// Network failure: the popup's button calls BattleOkButton, which sees the flag
				// still neutral and retries the save.
				ErrorCodeList.ErrorCodePopup(error_code,
											 550,
										     null,
					                         BattleOkButton,
											 100);
			}
			//通信失敗
			else
			{
				ErrorCodeList.ErrorCodePopup(error_code,
											 550,
				                             null,
				                             null,
											 100);
			}
		}

		


		//================================
		//アメジストの購入確認
		void PopupAmethystBuy(int flag)
		{
			// Removes the backdrop and leaves for the Shop scene.
			GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
			GameSystem.scene_manager.NextScene((int)SceneName.Shop);
		}

		//================================
		//キャンセル処理
		void PopupCancel(int flag)
		{
			// Cancelling PP recovery keeps the DEFINITION screen, so only the backdrop is
			// restored.
			GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, -2, 3, 0.7f);
		}

		//================================
		//ステート収める
		private void PopupPpRecoveryEnd(int flag)
		{
			GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, -2, 3, 0.7f);

			// NextStateButton called StateNonPp while on DEFINITION, so this step goes to
			// ANSWER_EFFECT and sends the prediction.
			state_ = state_ + 1;

			back_button_.SetDelegate(BackStateButton);
			back_button_.transform.localPosition = new Vector3(-390f, 378f, 0f);
			back_button_anima_.StartAnimation((int)MoveCurveAnimation.eType.kUp);
			back_button_.ResetLayer();
			StateControl();
		}

		//================================
		//ジャンキャラクターの口テキストのセット
		void JyanStateTextSet()
		{
			// States without a case get an empty speech line.
			string state_text = string.Empty;
			switch (state_)
			{
				//<status> 掛け金
				case ProphecyState.BET:
					GameTextBank.TextTable time = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "PROPHECY_JAN_TEXT_04");
					state_text = time.text;
					break;

				//<status> 回答前
				case ProphecyState.DEFINITION:
					GameTextBank.TextTable definition = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "PROPHECY_JAN_TEXT_05");
					state_text = definition.text;
					break;

				//<status> SNSシェア
				case ProphecyState.SNS_SELECT:
					GameTextBank.TextTable naya = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "PROPHECY_JAN_TEXT_06");
					state_text = naya.text;
					break;

				//<status> Push通知確認
				case ProphecyState.PUSH_CHECK:
					GameTextBank.TextTable push_check = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "PROPHECY_JAN_TEXT_08");
					state_text = push_check.text;
					break;
			}

			jyan_popup_.SetJyanText(state_text);
		}

		//ボタン共通処理のデリゲートへのセット
		void ButtonDelegateSet()
		{
			// Bound once from Start; the gold popup's next goes to NextStateButton, and cancel
			// buttons on both popups share AnswerCancelButton.
			popup_gold_.ButtonDelegateSet(NextStateButton, AnswerCancelButton);
			popup_button_.CancelButtonDelegate(AnswerCancelButton);
			popup_button_.FinidhButtonDelegate(NextStateButton);
			popup_button_.NextSnsButtonDelegate(BattleOkButton);
			prop_state_param_.confident_button_.SetDelegate(ConfidentCheckButton);
			push_state_param_.push_button_.SetDelegate(PushCheckButton);
		}

		//自信あるボタンのデータ設定
		void ConfidentCheckButton(int flag)
		{
			// Toggles the tick and derives confident_flag_ from the resulting visibility, so the
			// two cannot disagree.
			prop_state_param_.confident_check_obj_.SetActive(!prop_state_param_.confident_check_obj_.activeSelf);

			if (prop_state_param_.confident_check_obj_.activeSelf)
			{
				confident_flag_ = (int)Academy.GlobalConstants.ConfidentFlagType.kConfidentYes;
			}
			else
			{
				confident_flag_ = (int)Academy.GlobalConstants.ConfidentFlagType.kConfidentNo;
			}
		}

		//Push通知 チェックボックスのデータ設定
		void PushCheckButton(int flag)
		{
			// Same toggle pattern as the confidence box, for push_flag_.
			push_state_param_.push_check_obj_.SetActive(!push_state_param_.push_check_obj_.activeSelf);

			if (push_state_param_.push_check_obj_.activeSelf)
			{
				push_flag_ = (int)Academy.GlobalConstants.NoticeFlagType.kON;
			}
			else
			{
				push_flag_ = (int)Academy.GlobalConstants.NoticeFlagType.kOFF;
			}
		}


		//==========================
		//ステート進める
		private void NextStateButton(int flag)
		{
			//回答前のステート
			if (state_ == ProphecyState.DEFINITION)
			{
				//pp交換でないなら進める
				if (use_ride_ticket_)
				{
					// A ticket ride uses no PP, so DEFINITION moves straight to ANSWER_EFFECT
					// without the PP check.
					state_ = state_ + 1;
					
					back_button_.SetDelegate(BackStateButton);
					back_button_.transform.localPosition = new Vector3(-390f, 378f, 0f);
					back_button_anima_.StartAnimation((int)MoveCurveAnimation.eType.kUp);
					back_button_.ResetLayer();
					StateControl();
					return;
				}

				//PPか天翼で宣言できない場合
				if (!ProphecyPpCheck())
				{
					// Not enough PP: open the recovery popup without changing state_;
					// PopupPpRecoveryEnd advances it later.
					StateNonPp();
				}
				//passなら進める
				else
				{
					// On this path the back button is only rebound, not moved or animated.
					state_ = state_ + 1;

					back_button_.SetDelegate(BackStateButton);
					back_button_.ResetLayer();
					StateControl();
				}

			}
			else
			{
				// Covers BET→DEFINITION and SNS_SELECT→BATTLE_SELECT.
				state_ = state_ + 1;

				back_button_.SetDelegate(BackStateButton);
				back_button_.transform.localPosition = new Vector3(-390f, 378f, 0f);
				back_button_anima_.StartAnimation((int)MoveCurveAnimation.eType.kUp);
				back_button_.ResetLayer();
				StateControl();
			}
		}
		
		//===========================
		//ステート戻す
		private void BackStateButton(int flag)
		{
			// x = -268 pairs with the down animation and x = -390 with the up one throughout this
			// class.
			back_button_.transform.localPosition = new Vector3(-268f, 378f, 0f);
			back_button_anima_.StartAnimation((int)MoveCurveAnimation.eType.kDown);
			// Gold path steps back one state, e.g. DEFINITION → BET; a ticket ride goes back to
			// the friend list.
			if (!use_ride_ticket_)
			{
				state_ = state_ - 1;				
			}
			else
			{
				state_ = ProphecyState.FREE_RIDE;
			}
			StateControl();

			//フレンド列表から出ていて
			if (free_ride_access_)
			{
				// Runs after StateControl so it overrides the delegate StateGoldBet or
				// StateFreeRide may have set.
				back_button_.SetDelegate(BackFreeRide);
				back_button_.transform.localPosition = new Vector3(-390f, 378f, 0f);
				back_button_anima_.StartAnimation((int)MoveCurveAnimation.eType.kUp);
				back_button_.ResetLayer();
			}
		}

		//キャンセルボタンの共通処理
		private void AnswerCancelButton(int flag)
		{
			// Blocks all buttons while the close animations play; AnswerPopupClose resets them.
			GameSystem.button_controller.OutButtonFlagAll();

			back_button_.transform.localPosition = new Vector3(-268f, 378f, 0f);
			jyan_popup_.CloseBalloonPopAnima(
				() => 
				{
					jyan_popup_.jyan_move.StartAnimation((int)MoveCurveAnimation.eType.kSitStateMoveA, () =>
					{
						WaitClosePopup();
					});

					back_button_anima_.StartAnimation((int)MoveCurveAnimation.eType.kDown);
				});
		}

		//安定板でのcancelButton
		void WaitClosePopup()
		{
			AnswerPopupClose();
		}
		
		//======================================
		// 対戦に行くボタンイベント
		private void BattleOkButton(int flag)
		{
			//初通知で通知ONの場合はsaveを叩く
			if (AppGameData.temporary.open_answer_push_notice_flag_ ==(int)Academy.GlobalConstants.OpenAnswerPushNoticeFlag.kNeutral
				&& push_flag_ == (int)Academy.GlobalConstants.NoticeFlagType.kON)
			{
				// The first time push is answered and the box is ticked, save the option before
				// leaving; the scene changes only if the save succeeds.
				StartCoroutine(PushSaveApi(() =>
				{
					GotoNextScene();
				}));
			}
			else
			{
				GotoNextScene();
			}
		}

		void GotoNextScene()
		{
			//チュートリアル処理
			if (GameSystem.tutorial_contrller.IsTutorial(TutorialContrller.TutorialSequence.kBattle))
			{
				// During the battle tutorial the user is asked first, and both answers leave the
				// scene through their own handlers.
				GameSystem.tutorial_contrller.QuestionTutorialPopup(TutorialContrller.TutorialSequence.kBattle,
					PushTutorialYesButton, PushTutorialNoButton);
			}
			else
			{
				// Stop the loop sound and keep the effect object alive across the scene load into
				// the battle.
				loop_se_.Stop();
				DontDestroyOnLoad(manager_.scene_controller_.prophecy_effect_object);

				GameSystem.scene_manager.NextScene((int)SceneName.ArcanaBattle);
			}
		}

		IEnumerator ProphecyDataSetApi()
		{
			GameSystem.button_controller.NextLayer();

			// The prediction index is passed so the enemy data for this prophecy is loaded.
			yield return StartCoroutine(GameSystem.arcana_manager.LoadEnemyData(true, -1, AppGameData.temporary.select_prophecy_data.index));

			int error_code = GameSystem.arcana_manager.error_code;

			if (error_code != ErrorCodeList.code0)
			{
				GameSystem.button_controller.BackLayer();

				// The popup's button restarts this whole coroutine as a retry.
				ErrorCodeList.ErrorCodePopup(error_code,
											 499,
											 null,
											 (int in_flag) => { StartCoroutine(ProphecyDataSetApi()); },
											 100);
				yield break;
			}

			yield break;
		}

		private void PushTutorialYesButton(int in_flag)
		{
			StoryManager.SetReturnScene(SceneName.ArcanaBattle,
				SceneName.ArcanaBattle);
			StoryManager.SetStoryNumber(0, 2);
			// Marks the coming battle as the tutorial before moving to the Story scene.
			AppGameData.temporary.arcana_battle_container.battle_environment.is_tutorial = true;

			loop_se_.Stop();

			GameSystem.scene_manager.NextScene((int)SceneName.Story);
		}

		private void PushTutorialNoButton(int in_flag)
		{
			//チュートリアル終了通信
			StartCoroutine(TutorialFinish(PushTutorialNoButton));
		}

		/// <summary>
		/// Passes the retry method on so a failed finish connection can run PushTutorialNoButton
		/// again; success goes to the battle scene.
		/// </summary>
		IEnumerator TutorialFinish(ButtonTemplate.DelegateFlag in_retry_method)
		{
			yield return StartCoroutine(GameSystem.tutorial_contrller.TutorialFinishConnection(
				(int in_flag) =>
				{
					DontDestroyOnLoad(manager_.scene_controller_.prophecy_effect_object);

					loop_se_.Stop();
					GameSystem.scene_manager.NextScene((int)SceneName.ArcanaBattle);
				}, in_retry_method, TutorialContrller.TutorialSequence.kBattle));
		}

		// もどるボタン
		private void BattleNoButton(int flag)
		{
			// Restores the prophecy BGM, saves the answer, refreshes the manager's buttons and
			// hides the popup.
			CRI.AtomAudioPlayer.PlayBGM("BGM_PROPHECY", true);

			AnswerDataSave();

			manager_.AnswerButtonDataReflection();

			GameSystem.button_controller.BackLayer();

			if (manager_.scene_controller_.prophecy_effect_object != null)
			{
				manager_.scene_controller_.prophecy_effect_object.SetActive(false);
			}

			gameObject.SetActive(false);
		}

		//PP消費が回答1つ時の消費対策
		void AnswerDataSave()
		{
			// Marking the answer as done makes CanAnswer return false on the next opening.
			answer_data_[button_num_].already_answer_word = true;
			if (!use_ride_ticket_)
			{
				answer_data_[button_num_].bet_price = popup_gold_.GetBetDrumNum();
			}
			else
			{
				// Ticket ride stores the friend's amount and id and takes one free ticket from the
				// user.
				answer_data_[button_num_].bet_price = friend_answer_data_[0].friend_amount;
				answer_data_[button_num_].free_ride_id = select_friend_data_.friend_id;

				//天翼の個数を減らす
				GameSystem.user.IncreaseFreeTicketNum(-1);
			}

			// Stores the odds in effect at answer time in bet_odds_rate.
			answer_data_[button_num_].bet_odds_rate = answer_data_[button_num_].odds_rate;
			answer_data_[button_num_].confidence_flag = confident_flag_;
			// Saves the whole list together with the index that changed.
			manager_.SaveAnswerData(answer_data_, button_num_);
		}

		//======================================
		//PPを減らすAPIを送る
		IEnumerator PridictApiData()
		{
			GameSystem.button_controller.NextLayer();
			// Kept in a field so a retry through ProdictionCodeErrorPopup builds a fresh request
			// with the current values.
			predict_api_ = new PredictionPredictAPI(this);
			PredictionPredictAPI.PostParam param = new PredictionPredictAPI.PostParam();
			param.predictionId = AppGameData.temporary.select_prophecy_data.index;
			// The server uses a 1-based answer id.
			param.answerId = button_num_ + 1;
			param.confidentFlag = confident_flag_;

			// Investment is the friend's amount for a ticket ride, else the drum bet.
			if (use_ride_ticket_)
			{
				param.investmentAmount = friend_answer_data_[0].friend_amount;
				param.friendId = select_friend_data_.friend_id;
			}
			else
			{
				param.investmentAmount = popup_gold_.GetBetDrumNum();
			}

			predict_api_.SetPostParam(param);

			//Api送信
			yield return StartCoroutine(predict_api_.RequestToPost());

			// Same code resolution as PushSaveApi: response code, error body code, or the generic
			// network error.
			int error_code = 0;

			//エラーコードクラスの作成
			if (predict_api_.data != null)
			{
				error_code = predict_api_.data.code;
			}
			else if (predict_api_.error_data != null)
			{
				error_code = predict_api_.error_data.code;
			}
			else
			{
				error_code = ErrorCodeList.codeError;
			}

			GameSystem.button_controller.BackLayer();

			//エラーコードチェック
			//所持PPの上限到達。
			if (error_code == 20011 ||
					error_code == 20017)
			{
				// These two codes go to ProdictionErrorPopup, which clears the selected prophecy
				// and returns to the list.
				GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 299, 0.7f);

				ErrorCodeList.ErrorCodePopup(
					error_code,
					300, 
					ProdictionErrorPopup, 
					null,
					100);

				yield break;
			}
			//エラーコードチェック
			//ネットワーク失敗
			else if (error_code == ErrorCodeList.codeError)
			{
				// Network failure: the popup's button resends the prediction.
				GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 299, 0.7f);

				ErrorCodeList.ErrorCodePopup(error_code,
				300, 
				null,
					ProdictionCodeErrorPopup,
				100);

				yield break;
			}
			//通信失敗
			else if (error_code != ErrorCodeList.code0)
			{
				// Any other non-zero code closes the popup through AnswerCancelButton.
				GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 299, 0.7f);

				ErrorCodeList.ErrorCodePopup(error_code,
				300,
				null,
				AnswerCancelButton,
				100);

				yield break;
			}

			// The answer is saved locally only after the server accepted it.
			AnswerDataSave();

			// Enemy data is loaded before the popup hides and the Prophecy event starts the effect
			// sequence.
			yield return StartCoroutine(ProphecyDataSetApi());

			//==============
			android_back_key_.SetSendMessageObject(null, "OnClick");
			back_button_.gameObject.SetActive(false);
			popup_button_.SetProphecyEndActive(false);
			jyan_popup_.BookBaseActive(false);
			jyan_popup_.JyanBaseActive(false);
			select_answer_.AnswerTextSpriteActive(false);

			GameSystem.sound_manager.FadeOut(0.49f);
			GameSystem.fade_controller.BackFadeIn(FadeController.BackType.kBlack, -2, 0.7f, 0f, 3, 0.5f, true);
			// Hands control to the scene FSM, which later calls back into ProphecyEffectStart and
			// the move methods.
			manager_.scene_controller_.FsmEvent(Academy.Prophecy.ProphecyState.EventFlag.Prophecy);

			yield break;
		}

		// コードエラー時のリトライ出来るようにする
		void ProdictionCodeErrorPopup(int flag)
		{
			StartCoroutine(PridictApiData());
		}

		//予言deck上限到達時のポップアップ
		void ProdictionErrorPopup(int flag)
		{
			// select_prophecy_data is cleared before the list scene loads, so nothing stays
			// selected there.
			GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);

			AppGameData.temporary.select_prophecy_data = null;
			GameSystem.scene_manager.NextScene((int)SceneName.ProphecyList);
		}
		
		//======================================
		//閉じる処理
		void AnswerPopupClose()
		{
			// Clears the blocking set by OutButtonFlagAll in the cancel and back paths.
			GameSystem.button_controller.ResetButtonFlagAll();

			//暗転処理
			GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
			//ランチャー消
			GameSystem.launcher.LauncherBlackActive(false);


			//フレンド列表に行っているかどうか
			prophecy_friend_list_.FriendListViewReset();
			//boo戻るボタン
			back_button_.gameObject.SetActive(false);

			popup_gold_.SetGoldActive(false);
			popup_button_.SetProphecyEndActive(false);

			// Disabling fires OnDisable, which sends the Back event and releases the back key.
			gameObject.SetActive(false);
		}


		//======================================
		//Pp確認 同問題対策
		bool ProphecyPpCheck()
		{
			// Special category needs no PP, matching the forced confidence in StateDefinition.
			if(ProphecyUtil.IsSpecialProphecyCategory(AppGameData.temporary.select_prophecy_data))
			{
				return true;
			}

			// E.g. pp 9 against a cost of 10 fails, and NextStateButton opens the recovery popup.
			if (GameSystem.user.parameter.pp >= answer_pp_cost_)
			{
				return true;
			}

			return false;
		}

		//アメジスト確認
		bool AmethystNumCheck()
		{
			// True when the user holds at least 100 amethyst.
			if (GameSystem.user.item_data.amethyst >= 100)
			{
				return true;
			}

			return false;
		}


		//======================================
		// 情報の保存作業
		private void ProphecyDataSet()
		{
			// Gold is taken from the header display only on the gold path; the ticket is taken in
			// AnswerDataSave.
			if (!use_ride_ticket_)
			{
				//天翼の差し引きはここの先では行わない。
				// ※備考・金使うとき以外は、GOODS情報からの取得で対策していてそれで良い。
				GameSystem.header.IncreaseMoneyNum(-popup_gold_.GetBetDrumNum());
			}
		}


		//========================================================================
		//タイトルの読み込み
		IEnumerator LoadTitle()
		{
			// Already loaded from an earlier Initialize: nothing to do.
			if (header_title_.mainTexture != null)
			{
				yield break;
			}

			// Format gives "title_05.png".
			string sprite_name = string.Format("title_{0:D2}.png", 5);
			yield return GameSystem.instance.StartCoroutine(GameSystem.binder.LoadFile(GameSystem.instance, sprite_name));

			// LoadImage resizes the texture to the image, so the 0×0 size only serves as a
			// placeholder.
			Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
			texture.LoadImage(GameSystem.binder.load_files[sprite_name]);
			texture.name = sprite_name;
			header_title_.mainTexture = texture;
			header_title_.MakePixelPerfect();

			// The raw bytes are dropped from the binder once decoded; the texture itself is
			// destroyed in OnDestroy.
			GameSystem.binder.RemoveFile(sprite_name);
			// Hidden and moved back to the origin so ActivePopupSet can later show it in place.
			gameObject.SetActive(false);

			gameObject.transform.localPosition = Vector3.zero;
		}


//********************************
//関数系
		private void Start()
		{
			// Delegates are bound once for the object's lifetime; the states only rebind the back
			// button.
			ButtonDelegateSet();
		}

		/// <summary>
		/// Runs on every deactivation, including the one in LoadTitle during start-up, so manager_
		/// must already be set.
		/// </summary>
		void OnDisable()
		{
			//Scene管理を行う物以外の予言変化連絡
			manager_.scene_controller_.FsmEvent(Academy.Prophecy.ProphecyState.EventFlag.Back);

			android_back_key_.SetSendMessageObject(null, "OnClick");
		}

		private void OnDestroy()
		{
			GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);

			// Runtime-created textures are not freed with the object in Unity, so the loaded title
			// is destroyed explicitly.
			Destroy(header_title_.mainTexture);

			android_back_key_.SetSendMessageObject(null, "OnClick");
			header_title_.mainTexture = null;

			// Drops the push panel handlers that point back into this object.
			push_param_.ok_button_.DelegateClear();
			push_param_.no_button_.DelegateClear();
		}
	}
}
