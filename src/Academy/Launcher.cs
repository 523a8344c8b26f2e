/*
 * Drives the main launcher: a row of scene buttons, their badges, and a scrolling line of
 * information messages. Awake fills the scene id list and wires each button's push_event to
 * PushButton. OnEnable starts a coroutine that polls the user info API every 600 seconds and
 * refreshes the badges from the result. A button press either opens the tutorial prompt for that
 * scene or changes scene at once. Every scene change stops the polling coroutine first. The
 * information map is built from API data and filtered by page before being shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Academy.Common;
using Academy.UI;
using Academy.Tutorial;
using PathologicalGames;
using Academy.Story;


namespace Academy {
	namespace Launcher {
		public class Launcher : MonoBehaviour {

			private enum ButtonSize {
				x = 108,
				y = 108,
			}
				
			/// <summary>
			/// The order of these values is the index into button_list_ and launcher_scene_id_, so
			/// all three must stay in the same order. MaxSize is used as the button count.
			/// </summary>
			public enum LauncherScene {
				MyRoom,
				ClassRoom,
				Gacha,
				Shop,
				Other,
				ProphecyTest,
				MaxSize,
			}

			/// <summary>
			/// Œfq‚·‚éî•ñƒy[ƒW‚Ì‹æ•ª
			/// </summary>
			public enum InfomationPage {
				/// <summary>
				/// The numbers match the page values in LauncherInfoData, which are cast straight
				/// to this enum.
				/// </summary>
				MyRoom = 1,
				Story = 2,
				Battle = 3,
				ArcanaBook = 4,
				CausativeArcana = 5,
				ProtectionArcana = 6,
				BigArcana = 7,
				BigVariationArcana = 8,
				Friend = 9,
				MyRecord = 10,
				PeriodProphecyRecord = 11,
				ClassRoom = 12,
				Profile = 13,
				ClassMate = 14,
				RankingEvent = 15,
				ClassRanking = 16,
				PrivateRanking = 17,
				Summons = 18,
				Purchase = 19,
				PurchaseAmethyst = 20,
				ClothesBuy = 21,
				HairArrange = 22,
				PrintBuy = 23,
				Other = 24,
				Notice = 25,
				Option = 26,
				TodayFortune = 27,
				ProphecyTest = 28,
				PredictionSelection = 29,
				CheckAnswerList = 30,
				CheckAnswerDetail = 31,
				OldQuestionList = 32,
				OldQuestionDetail = 33,
				SeasonEvents = 34,
				SkillItem = 35,
			}

			[System.Serializable]
			public class ButtonData {
				//! ƒ{ƒ^ƒ“ƒNƒ‰ƒX
				public LauncherButton button_;
				//! ƒTƒuƒ^ƒu–¼
				public string name_;
				//! ŽæŒêCSV–¼
				public Sprite sprite_;
			}

			[SerializeField]
			//! ƒ{ƒ^ƒ“‚Ì–¼–pƒŠƒXƒg
			private List<string> button_name_list_ = new List<string>();
			/// <summary>
			/// This list is indexed by button id and gives the SceneName id that the button opens.
			/// </summary>
			public List<int> launcher_scene_id{
				get{ return launcher_scene_id_;}
			}
			[SerializeField]
			private TimeLineScroll time_line_;
			public TimeLineScroll time_line{
				get{ return time_line_;}
			}
			[SerializeField]
			//! ƒ{ƒ^ƒ“ƒŠƒXƒg
			private List<LauncherButton> button_list_ = new List<LauncherButton>();
			public List<LauncherButton> button_list {
				get { return button_list_; }
			}
			[SerializeField]
			private GameObject fade_object_;
			[SerializeField]
			private UIPanel info_panel_;
			[SerializeField]
			private UIPanel info_text_panel_;
			[SerializeField]
			private SummonLauncherButton summon_launcher_;
			[SerializeField]
			private BadgeNum prophect_num_badge_;
			//! Œfq”hi‘j—p
			private List<KeyValuePair<InfomationPage, API.LauncherInfoData>> launcher_information_map_list_ = new List<KeyValuePair<InfomationPage, API.LauncherInfoData>>();

			private IEnumerator api_update_;

			/// <summary>
			/// Turning the launcher off also stops the polling coroutine; OnEnable starts it again
			/// when the launcher is shown.
			/// </summary>
			public void LauncherActive(bool active) {
				gameObject.SetActive(active);
				if(!active) {
					if (api_update_ != null) {
						StopCoroutine(api_update_);
						api_update_ = null;
					}
				}
			}

			/// <summary>
			/// The launcher is hidden by moving it far off screen instead of deactivating it, so
			/// OnEnable is not triggered and polling keeps running.
			/// </summary>
			public void LauncherActiveNonDisable(bool active) {
				if (active) {
					gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				} else {
					gameObject.transform.localPosition = new Vector3(0.0f, 10000.0f, 0.0f);
				}
			}

			//! ƒ{ƒ^ƒ“ƒŠƒXƒgƒZƒbƒg
			public void SetButtonList(List<string> button_name_list) {
				// button_list_ must hold at least as many buttons as there are names, or indexing
				// throws.
				for (int i = 0; i < button_name_list.Count; ++i) {
					CreateButton(button_name_list[i],i);
					button_list_[i].button_id = i;
				}
			}

			//! ƒ{ƒ^ƒ“ƒŠƒXƒgƒZƒbƒg
			public void ActiveButton() {
				// Only the first MaxSize buttons are reset, so button_list_ needs at least that
				// many entries.
				for (int i = 0; i < (int)LauncherScene.MaxSize; ++i) {
					button_list_[i].ResetLayer();
				}
			}

			//! ƒ{ƒ^ƒ“ƒŠƒXƒgƒZƒbƒg
			public void ActiveLauncher(bool in_active) {
				foreach(var button in button_list_) {
					if (in_active) {
						button.ResetLayer();
					}
					else {
						button.OutLayer();
					}
				}
			}

			public void LauncherBlackActive(bool active) {
				fade_object_.SetActive(active);
			}

			public void SetTimeLineDepth(int depth) {
				info_panel_.depth = depth;
				info_text_panel_.depth = depth + 1;
			}

			public void LauncherBadge(LauncherScene in_launcher_scene, bool in_active) {
				// The badge is looked up by the enum value used as a list index.
				button_list_[(int)in_launcher_scene].badg.BadgeActiveSet(in_active);
			}

			void Awake() {
				//V‹K‚ÅŒˆ‚ß‚½sceneID‚ð‚¢‚ê‚é
				InitializeSceneList();
				SetButtonList(button_name_list_);
			}

			private void OnDestroy() {
				if (api_update_ != null) {
					StopCoroutine(api_update_);
					api_update_ = null;
				}
			}

			void OnEnable(){
				Setup();
			}

			public void Setup() {
				// Any running poll is stopped first, so calling Setup again never leaves two
				// polling loops running.
				if (api_update_ != null) {
					StopCoroutine(api_update_);
					api_update_ = null;
				}
				for(int i = 0; i < button_list_.Count; i++) {
					// Buttons start in their out layer; ResetLayer or ActiveLauncher brings them
					// back.
					button_list_[i].OutLayer();
				}
				api_update_ = _UpdateUserInfo();
				StartCoroutine(api_update_);
			}

			/// <summary>
			/// Each data entry is added once for every page it lists, so one message can appear
			/// under several pages.
			/// </summary>
			public void CreateLauncherInformationMap(List<API.LauncherInfoData> in_launcher_info_data_list) {
				time_line.ResetAll();
				launcher_information_map_list_.Clear();
				List<KeyValuePair<InfomationPage, API.LauncherInfoData>> create_new_list = new List<KeyValuePair<InfomationPage, API.LauncherInfoData>>();
				foreach(var launcher_info_data in in_launcher_info_data_list) {
					foreach(var page in launcher_info_data.page) {
						create_new_list.Add(new KeyValuePair<InfomationPage, API.LauncherInfoData>((InfomationPage)page, launcher_info_data));
					}
				}
				launcher_information_map_list_ = create_new_list;
			}

			public void ChangeLauncherInformation(InfomationPage in_page, List<string> in_add_message_list = null) {
				time_line_.SetTextList(GetLauncherInformationList(in_page, in_add_message_list));
			}

			/// <summary>
			/// Keeps the entries for the page, skips entries flagged for the big arcana while the
			/// user has none, sorts them and appends any extra messages after the API messages.
			/// </summary>
			private List<string> GetLauncherInformationList(InfomationPage in_page, List<string> in_add_message_list = null ) {		
				time_line.ResetAll();
				List<API.LauncherInfoData> other_launcher_info_data_list = new List<API.LauncherInfoData>();
				foreach (var launcher_info_data in launcher_information_map_list_) {
					if (launcher_info_data.Key == in_page) {
						//“Á•”‰€•¨ŽÀ‘ ƒtƒ‰ƒOON‚‚‚Ì
						if (launcher_info_data.Value.bigarcanaFlag) {
							//“Á•”‰€•¨ŽÀ‘ŒŽŽæ“¾‚ðŽæ“¾‚µ‚Ä‚¢‚È‚¢‚Æ‚«
							if (GameSystem.user.user_info.bigArcana == null) {
								continue;
							}
						}
						other_launcher_info_data_list.Add(launcher_info_data.Value);
					}
				}
				// The sort is by priority in descending order, so priority 10 is placed before
				// priority 5.
				other_launcher_info_data_list.Sort((API.LauncherInfoData a, API.LauncherInfoData b) => b.priority - a.priority);

				List<string> message_list = new List<string>();
				foreach (var launcher_info_data in other_launcher_info_data_list) {
					message_list.Add(launcher_info_data.message);
				}

				if(in_add_message_list != null) {
					foreach(var message in in_add_message_list) {
						message_list.Add(message);
					}
				}

				return message_list;
			}

			public System.Collections.IEnumerator UpdateUserInfo() {
				Debug.Log("UpdateUserInfo API");
				var user_info_api = new API.UserInfoAPI(GameSystem.instance);
				yield return StartCoroutine(user_info_api.RequestToPost());
				// A code of 0 means the request succeeded; on any other code the badges keep their
				// old state.
				if(user_info_api.data.code == 0) {
					
					button_list_[(int)LauncherScene.ProphecyTest].badg.BadgeNumSet(GameSystem.user.user_info.newPredictionBadge);
					button_list_[(int)LauncherScene.ProphecyTest].badg.BadgeActiveSet(GameSystem.user.user_info.newPredictionBadge <= 0 ? false : true);
					button_list_[(int)LauncherScene.ClassRoom].badg.BadgeActiveSet(GameSystem.user.user_info.classBadge);
					button_list_[(int)LauncherScene.Shop].badg.BadgeActiveSet(user_info_api.data.shopBadge);
					summon_launcher_.SummonBadgeSet(user_info_api.data);
					if (GameSystem.user.user_info.answerWaitBadge > 0) {
						// Counts over 99 are shown as 99, for example 150 shows 99.
						prophect_num_badge_.BadgeNumSet(GameSystem.user.user_info.answerWaitBadge > 99 ? 99 : GameSystem.user.user_info.answerWaitBadge);
						prophect_num_badge_.BadgeActiveSet(true);
					} else {
						prophect_num_badge_.BadgeActiveSet(false);
					}
				}

			}

			/// <summary>
			/// This loop never ends by itself; it runs until StopCoroutine is called from
			/// LauncherActive, Setup, NextScene or OnDestroy.
			/// </summary>
			private IEnumerator _UpdateUserInfo() {
				while (true) {
					Debug.Log("UpdateUserInfo API");
					yield return StartCoroutine(UpdateUserInfo());
					yield return new WaitForSeconds(600.0f);
				}
			}

			private List<int> launcher_scene_id_ = new List<int>();
			//! 沐゚‚ÆID‚Ì‘Š‚«
			private void InitializeSceneList() {
				launcher_scene_id_.Add((int)SceneName.MyRoom);
				launcher_scene_id_.Add((int)SceneName.ClassRoom);
				launcher_scene_id_.Add((int)SceneName.Gacha);
				launcher_scene_id_.Add((int)SceneName.Shop);
				launcher_scene_id_.Add((int)SceneName.Other);
				launcher_scene_id_.Add((int)SceneName.ProphecyList);

			}



			//! nƒ{ƒ^ƒ“‚ðŽæ“¾‚µ‚Ä‚Ì‰Ÿ‚µ‚½Žž‚Ì‘JˆÚæ‚ðŒˆ‚ß‚é
			private void CreateButton(string name, int id) {

				// The name is not used; each button only gets PushButton as its push handler.
				button_list_[id].push_event = new LauncherButton.PushEvent(PushButton);
			}

			//! ‚È‚ñ‚¿‚áƒIƒiƒjƒCƒBƒbƒNƒXƒ‹ƒg
			private void PushButton(int id) {

				// The tutorial sequence is kept in a field, because the Yes and No callbacks read
				// it later; scenes with no tutorial map to kNone.
				tutorial_sequence_ = TutorialContrller.TutorialSequence.kNone;
				switch ((SceneName)id) {
					case SceneName.Gacha:
						tutorial_sequence_ = TutorialContrller.TutorialSequence.kSummon;
						break;
					case SceneName.Shop:
						tutorial_sequence_ = TutorialContrller.TutorialSequence.kShop;
						break;
					case SceneName.ProphecyList:
						tutorial_sequence_ = TutorialContrller.TutorialSequence.kProphecy;
						break;
					case SceneName.ClassRoom:
						tutorial_sequence_ = TutorialContrller.TutorialSequence.kClassRoom;
						break;
					default:
						break;
				}
				//@ ƒ`ƒ…[ƒgƒŠƒAƒ‹
				if (GameSystem.tutorial_contrller.IsTutorial(tutorial_sequence_)) {
					GameSystem.tutorial_contrller.QuestionTutorialPopup(tutorial_sequence_
						, new ButtonTemplate.DelegateFlag(PushTutorialYes)
						, new ButtonTemplate.DelegateFlag(PushTutorialNo));
				}
				else {
					// When there is no pending tutorial, the button goes straight to its scene.
					NextScene(id);
				}
			}

			void PushTutorialYes(int in_flag) {
				// The tutorial story plays first; SetReturnScene makes it come back to the chosen
				// scene, which falls back to Title when no sequence matches.
				Academy.Story.StoryManager.SetStoryNumber(0, (int)tutorial_sequence_);
				GameSystem.tutorial_contrller.previous_sequence = tutorial_sequence_;
				SceneName start_scene_ = Academy.Common.SceneName.Title;
				switch (tutorial_sequence_) {
					case TutorialContrller.TutorialSequence.kSummon:
						start_scene_ = Academy.Common.SceneName.Gacha;
						break;
					case TutorialContrller.TutorialSequence.kShop:
						start_scene_ = Academy.Common.SceneName.Shop;
						break;
					case TutorialContrller.TutorialSequence.kProphecy:
						start_scene_ = Academy.Common.SceneName.ProphecyList;
						break;
					case TutorialContrller.TutorialSequence.kClassRoom:
						start_scene_ = Academy.Common.SceneName.ClassRoom;
						break;
					default:
						break;
				}
				StoryManager.SetReturnScene(start_scene_, start_scene_);
				NextScene((int)Academy.Common.SceneName.Story);
			}

			void PushTutorialNo(int in_flag) {
				// This method passes itself as the retry callback, so a failed finish request can
				// be tried again with the same callback.
				StartCoroutine(TutorialFinish(PushTutorialNo));
			}

			private IEnumerator TutorialFinish(ButtonTemplate.DelegateFlag in_retry_method) {
				yield return StartCoroutine(GameSystem.tutorial_contrller.TutorialFinishConnection(CloseRePlayOrientation, in_retry_method, tutorial_sequence_));
			}
			private TutorialContrller.TutorialSequence tutorial_sequence_;
			void CloseRePlayOrientation(int in_flag) {
				GameSystem.fade_controller.FadeOff();
				// MaxSize stays as the target when the sequence matches none of the cases.
				var next_scene_id = SceneName.MaxSize;
				switch (tutorial_sequence_) {
					case TutorialContrller.TutorialSequence.kProphecy:
						next_scene_id = SceneName.ProphecyList;
						break;
					case TutorialContrller.TutorialSequence.kShop:
						next_scene_id = SceneName.Shop;
						break;
					case TutorialContrller.TutorialSequence.kSummon:
						next_scene_id = SceneName.Gacha;
						break;
					case TutorialContrller.TutorialSequence.kClassRoom:
						next_scene_id = SceneName.ClassRoom;
						break;
				}
				NextScene((int)next_scene_id);
			}

			//! ‰æ–Ê‘JˆÚ
			private void NextScene(int scene_id) {
				// Polling is stopped before leaving the scene so the coroutine does not keep
				// running.
				if (api_update_ != null) {
					StopCoroutine(api_update_);
					api_update_ = null;
				}
				GameSystem.scene_manager.NextScene(scene_id);
			}

			/// <summary>
			/// Only ProphecyTest is handled; other scenes do nothing. The count is taken from the
			/// stored user value plus calcNum and clamped to 0 to 99, for example 98 + 5 gives 99
			/// and 2 - 5 gives 0. The stored user value itself does not change.
			/// </summary>
			public void CalcBadgeNum(LauncherScene launcher_scene, int calcNum) {
				int badgeNum = 0;
				switch (launcher_scene) {
					case LauncherScene.ProphecyTest:
						badgeNum = GameSystem.user.user_info.newPredictionBadge;
						badgeNum = Mathf.Clamp(badgeNum + calcNum, 0, 99);
						button_list_[(int)LauncherScene.ProphecyTest].badg.BadgeNumSet(badgeNum);
						button_list_[(int)LauncherScene.ProphecyTest].badg.BadgeActiveSet(badgeNum <= 0 ? false : true);
						break;
				}
			}
		}
	}
}
