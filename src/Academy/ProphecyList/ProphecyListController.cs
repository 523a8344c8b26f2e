/*
 * Loads and shows the prophecy list screen: it loads textures and an atlas, fetches three server
 * lists (open predictions, predictions waiting for an answer, and past predictions), and passes
 * them to a pooled ProphecyListManager. GetProphecyApiData runs the sequence. It sets up the pool
 * and manager only on its first pass, then sends the main list request, then the wait request,
 * then the old request. A non-zero error code is kept in api_error_code_, and the first one
 * recorded wins. Any error shows a popup instead of calling the completion callback. Open
 * predictions go into the shared AppGameData.temporary lists through GetApiPridictionData. The
 * three Sort methods reorder their lists in place, always placing type-9 entries first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.Common;
using static Academy.Common.GameData;
using Academy.CsLog;
using Academy.GameData;
using Academy.ProphecyList;
using Academy.Header;
using Academy.UI;
using PathologicalGames;

namespace Academy.ProphecyList
{
	// 画面コントローラー.

	public class ProphecyListController : SceneControllerBase
	{
		/// <summary>
		/// Predictions whose type equals this value are split off in each of the three sort
		/// methods, sorted on their own, and put back at the front of the list.
		/// </summary>
		private const int SpecialPredictionType = 9;

		/// <summary>
		/// None is sorted like ReleaseDateDesc inside the sort methods. WaitCreateList and
		/// OldCreateList skip sorting on None, but CreateList always sorts.
		/// </summary>
		public enum SortType
		{
			None = 0,					// なし.
			ReleaseDateDesc = 1,		// 募集開始降順.
			ReleaseDateAsc = 2,			// 募集開始昇順.
			TimeLimitDesc = 3,			// 募集〆降順.
			TimeLimitAsc = 4,			// 募集〆昇順.

		};

		/// <summary>
		/// Pairs a texture tag with the binder that shows it; Initialize resolves the tag to a file
		/// name through TextureList.
		/// </summary>
		[System.Serializable]
		private struct BinderFile
		{
			public string tag_;
			public SetBinderTexture binder_;
		}

		/// <summary>
		/// Keeps the completion callback from GetProphecyApiData so a retry from the error popup
		/// can pass it on; it is cleared only after a successful run invokes it.
		/// </summary>
		private System.Action prophecy_api_data_end_ = null;

		[SerializeField]
		private Transform prophecy_list_manager_prefab_;

		[SerializeField]
		private UILabel load_font_label_ = null;//ロードで使う仮

		[SerializeField]
		private List<BinderFile> binders_ = null;
		[SerializeField]
		private Material material_prophecy_list = null;

		[SerializeField]
		private CsLogController cs_log_controller_; // ログ管理.

		/// <summary>
		/// Spawned from the pool on the first, non-retry load and returned to the pool in
		/// OnDisable.
		/// </summary>
		private ProphecyListManager prophecy_list_manager_;

		/// <summary>
		/// Every title converted in GetApiPridictionData is appended here, and the result is copied
		/// to load_font_label_.
		/// </summary>
		private string load_font_text_ = string.Empty;//ロードで使う仮

		/// <summary>
		/// Set to LoadEnd when the main list loads, is empty, or returns code 20008.
		/// </summary>
		private ProphecyListState.EventFlag next_state_ = ProphecyListState.EventFlag.Default;

		private API.PredictionListAPI prediction_api_ = null;
		/// <summary>
		/// Working copy of the open predictions; the sort methods reorder it in place and
		/// GetApiPridictionData rebuilds the shared lists from it in this order.
		/// </summary>
		private List<API.PredictionData> prediction_api_data_ = null;

		/// <summary>
		/// Both are taken straight from their responses, so they are null when a request returned
		/// no data.
		/// </summary>
		private API.AnswerWaitData wait_api_data_ = null;
		private API.OldAnswerData old_api_data_ = null;

		/// <summary>
		/// First error seen across the three requests in one load. 0 means none, and -1 means a
		/// request came back with neither data nor error data.
		/// </summary>
		private int api_error_code_ = 0;

		// 外部プロパティ.
		public ProphecyListState.EventFlag next_state
		{
			get { return next_state_; }
			set { next_state_ = value; }
		}
		public CsLogController cs_log_controller { get { return cs_log_controller_; } }//ログ管理.

		private Texture2D texture_prophecy_list;


		public override void Initialize()
		{
			// Starts one texture load per binder entry without waiting; each binder applies its
			// texture when its own load finishes.
			foreach (BinderFile in_file in binders_)
			{
				string file_name = TextureList.GetFileName(in_file.tag_);
				
				StartCoroutine(in_file.binder_.LoadTexture(file_name, delegate (SetBinderTexture p)
				{
					p.Apply();
				}));
			}

            GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.PropecyList);
        }

		// 予言リストとの接続.
		public IEnumerator ProphecyListConnection(System.Action in_end)
		{
			// Finishes only after the main, wait and old lists are all requested; in_end runs only
			// if none of them produced an error.
			yield return StartCoroutine(GetProphecyApiData(false, in_end));
		}

		// 予言リストの作成.
		public void CreateList()
		{
			// 言ソートデータ.
			SortPredictionData(AppGameData.temporary.prophecy_list_sort_type, false);

			//ボタンのフラグを下す
			prophecy_list_manager_.CreateList(
									AppGameData.temporary.current_prediction_prophecy_data_list,
									AppGameData.temporary.current_prophecy_friend_data_list);
            // The sort above has already rebuilt both shared lists, because StartCoroutine runs
            // the body of GetApiPridictionData up to its first yield before returning.
            GameSystem.button_controller.OutButtonFlagAll();
        }

		/// <summary>
		/// Needs wait_api_data_ with a non-null list; PredictionWaitApi calls it only after a
		/// successful response. With None, the server order is kept.
		/// </summary>
		public void WaitCreateList()
		{
			// 言ソートデータ.
			if (AppGameData.temporary.prophecy_list_sort_type != SortType.None)
			{
				SortWaitPredictionData(AppGameData.temporary.prophecy_list_sort_type, false);
			}
			prophecy_list_manager_.WaitCreateList(wait_api_data_.prediction);
		}

		/// <summary>
		/// Like WaitCreateList, but for old_api_data_; it is called from PredictionOldApi under the
		/// same conditions.
		/// </summary>
		public void OldCreateList()
		{
			// 言ソートデータ.
			if (AppGameData.temporary.prophecy_list_sort_type != SortType.None)
			{
				SortOldPredictionData(AppGameData.temporary.prophecy_list_sort_type, false);
			}
			prophecy_list_manager_.OldCreateList(old_api_data_.prediction);
		}

		// 予言リスト破棄.
		public override void OnDestroy()
		{
			base.OnDestroy();

			// Removes the panel that GetProphecyApiData turned on with BackOn(kNonePanel).
			GameSystem.fade_controller.BackOff(FadeController.BackType.kNonePanel);

			if (texture_prophecy_list != null)
			{
				// The atlas texture was created at runtime in LoadAtlas, so it is destroyed here
				// with the screen.
				Destroy(texture_prophecy_list);
			}
		}

		// 予言ソートデータ.
		public void SortPredictionData(SortType sort_type, bool is_reload = true)
		{
			// 特殊予言データ(タイプ9)は別枠対応.
			List<API.PredictionData> type9PredictionData = new List<API.PredictionData>();
			// FindAll copies the type-9 entries and RemoveAll drops them from the main list, so
			// each group is sorted apart from the other.
			type9PredictionData = prediction_api_data_.FindAll(d => d.type == SpecialPredictionType);
			prediction_api_data_.RemoveAll(d => d.type == SpecialPredictionType);

			switch (sort_type)
			{

				case SortType.None:
				case SortType.ReleaseDateDesc:		// 募集開始降順.
				// The comparator returns b minus a, so later dates come first: for a=300 and b=100
				// it returns -200 and a stays ahead.
				prediction_api_data_.Sort((a, b) => ((int)b.releaseDate - (int)a.releaseDate));
				type9PredictionData.Sort((a, b) => ((int)b.releaseDate - (int)a.releaseDate));
					break;

				case SortType.ReleaseDateAsc:		// 募集開始昇順.
				prediction_api_data_.Sort((a, b) => ((int)a.releaseDate - (int)b.releaseDate));
				type9PredictionData.Sort((a, b) => ((int)a.releaseDate - (int)b.releaseDate));
					break;

				case SortType.TimeLimitDesc:		// 募集〆降順.
				// Subtracts first and then casts the difference to int. With a.time 100 and b.time
				// 40 the result is -60, so the larger time comes first.
				prediction_api_data_.Sort((a, b) => (int)(b.time - a.time));
				type9PredictionData.Sort((a, b) => (int)(b.time - a.time));
					break;

				case SortType.TimeLimitAsc:		// 募集〆昇順.
				prediction_api_data_.Sort((a, b) => (int)(a.time - b.time));
				type9PredictionData.Sort((a, b) => (int)(a.time - b.time));
					break;

			}

			// For types [3, 9, 1, 9], the result is the two type-9 entries first, then the other
			// two, each group in the chosen order.
			prediction_api_data_.InsertRange(0, type9PredictionData);

			// 予言リストの作成.
			StartCoroutine(GetApiPridictionData());

			// CreateList passes false because it builds the view itself right after sorting; a
			// true value re-sorts the view that already exists.
			if (is_reload)
			{
				prophecy_list_manager_.ProphecySortData(
										AppGameData.temporary.current_prediction_prophecy_data_list,
										AppGameData.temporary.current_prophecy_friend_data_list);
			}
		}

		/// <summary>
		/// Same split and reinsertion as SortPredictionData, applied to the wait list. The
		/// time-limit orders compare endDate as text, so they follow the string order.
		/// </summary>
		public void SortWaitPredictionData(SortType sort_type, bool is_reload = true)
		{
			// 特殊予言データ(タイプ9)は別枠対応.
			List<API.AnswerWaitDataList> type9PredictionData = new List<API.AnswerWaitDataList>();
			type9PredictionData = wait_api_data_.prediction.FindAll(d => d.type == SpecialPredictionType);
			wait_api_data_.prediction.RemoveAll(d => d.type == SpecialPredictionType);

			switch (sort_type)
			{
				case SortType.None:
				case SortType.ReleaseDateDesc:          // 募集開始降順.
					wait_api_data_.prediction.Sort((a, b) => ((int)b.releaseDate - (int)a.releaseDate));
					type9PredictionData.Sort((a, b) => ((int)b.releaseDate - (int)a.releaseDate));
					break;

				case SortType.ReleaseDateAsc:       // 募集開始昇順.
					wait_api_data_.prediction.Sort((a, b) => ((int)a.releaseDate - (int)b.releaseDate));
					type9PredictionData.Sort((a, b) => ((int)a.releaseDate - (int)b.releaseDate));
					break;

				case SortType.TimeLimitDesc:        // 募集〆降順.
					wait_api_data_.prediction.Sort((a, b) => string.Compare(b.endDate, a.endDate));
					type9PredictionData.Sort((a, b) => string.Compare(b.endDate, a.endDate));
					break;

				case SortType.TimeLimitAsc:     // 募集〆昇順.
					wait_api_data_.prediction.Sort((a, b) => string.Compare(a.endDate, b.endDate));
					type9PredictionData.Sort((a, b) => string.Compare(a.endDate, b.endDate));
					break;
			}

			// Type-9 wait entries go back in at the front, ahead of the sorted rest.
			wait_api_data_.prediction.InsertRange(0, type9PredictionData);

			if (is_reload)
			{
				// The manager re-sorts its wait view using the reordered list.
				prophecy_list_manager_.WaitProphecySortData(wait_api_data_.prediction);
			}
		}

		/// <summary>
		/// Old-list counterpart, where the time-limit orders compare openAnswerDate as text.
		/// </summary>
		public void SortOldPredictionData(SortType sort_type, bool is_reload = true)
		{
			// 特殊予言データ(タイプ9)は別枠対応.
			List<API.OldAnswerDataList> type9PredictionData = new List<API.OldAnswerDataList>();
			type9PredictionData = old_api_data_.prediction.FindAll(d => d.type == SpecialPredictionType);
			old_api_data_.prediction.RemoveAll(d => d.type == SpecialPredictionType);

			switch (sort_type)
			{
				case SortType.None:
				case SortType.ReleaseDateDesc:          // 募集開始降順.
					old_api_data_.prediction.Sort((a, b) => ((int)b.releaseDate - (int)a.releaseDate));
					type9PredictionData.Sort((a, b) => ((int)b.releaseDate - (int)a.releaseDate));
					break;

				case SortType.ReleaseDateAsc:       // 募集開始昇順.
					old_api_data_.prediction.Sort((a, b) => ((int)a.releaseDate - (int)b.releaseDate));
					type9PredictionData.Sort((a, b) => ((int)a.releaseDate - (int)b.releaseDate));
					break;

				case SortType.TimeLimitDesc:        // 募集〆降順.
					old_api_data_.prediction.Sort((a, b) => string.Compare(b.openAnswerDate, a.openAnswerDate));
					type9PredictionData.Sort((a, b) => string.Compare(b.openAnswerDate, a.openAnswerDate));
					break;

				case SortType.TimeLimitAsc:     // 募集〆昇順.
					old_api_data_.prediction.Sort((a, b) => string.Compare(a.openAnswerDate, b.openAnswerDate));
					type9PredictionData.Sort((a, b) => string.Compare(a.openAnswerDate, b.openAnswerDate));
					break;
			}

			// Type-9 old entries go back in at the front, ahead of the sorted rest.
			old_api_data_.prediction.InsertRange(0, type9PredictionData);

			if (is_reload)
			{
				// The manager re-sorts its old view using the reordered list.
				prophecy_list_manager_.OldProphecySortData(old_api_data_.prediction);
			}
		}

		private IEnumerator GetApiPridictionData()
		{
			// Both shared lists are cleared together and refilled one entry per prediction, so
			// index i refers to the same prediction in both.
			AppGameData.temporary.current_prediction_prophecy_data_list.Clear();
			AppGameData.temporary.current_prophecy_friend_data_list.Clear();

			//全部のリソース読み込みが終わったら予言データを参照する
			for (int i = 0; i < prediction_api_data_.Count; ++i)
			{
				Academy.GameData.ProphecyData in_data = new Academy.GameData.ProphecyData();

				ProphecyDetailData prophecy_detail_data = new Academy.GameData.ProphecyDetailData();
				prophecy_detail_data.prophecy_answer_data_list = new List<Academy.GameData.ProphecyAnswerData>();
				in_data.detail_data = prophecy_detail_data;	//各種ID

				//予言データ
				in_data.index = prediction_api_data_[i].id;
				//テスト用にここで改行処理を行います
				in_data.test_title = prediction_api_data_[i].detail.Replace("\\n", "\n");
				// Titles accumulate here with the literal two-character sequence \n already turned
				// into a real newline.
				load_font_text_ += in_data.test_title;
				in_data.odds_fixing_time = prediction_api_data_[i].odsFixingTime;
				in_data.release_date = prediction_api_data_[i].releaseDate;//予言公開日表示
				in_data.prediction_possible_cnt = prediction_api_data_[i].predictionPossibleCnt;
				in_data.tweetId = prediction_api_data_[i].tweetId;
				// Only 0 and 1 set the stamp flag; any other value leaves the default of the new
				// ProphecyData.
				if (prediction_api_data_[i].predictFlag == 0)
				{
					in_data.already_stamp = false;
				}
				else if (prediction_api_data_[i].predictFlag == 1)
				{
					in_data.already_stamp = true;
				}
				//予言カテゴリー
				in_data.category = prediction_api_data_[i].type;
				//予言結果発表の日時を秒数に変換
				in_data.time_limit_second = (int)prediction_api_data_[i].time;
				//新規予言フラグ
				if (prediction_api_data_[i].newFlag == 1)
				{
					in_data.new_prohecy = true;
				}
				else
				{
					in_data.new_prohecy = false;
				}
				//1つ回答可能かどうか
				in_data.onceAnswerFlag = prediction_api_data_[i].onceAnswerFlag;
				//汎用敵ID
				in_data.hit_enemy_id = GameSystem.arcana_manager.GetID(prediction_api_data_[i].enemy.suit - 1, prediction_api_data_[i].enemy.number - 1, prediction_api_data_[i].enemy.rank - 1);
				//リストに追加
				AppGameData.temporary.current_prediction_prophecy_data_list.Add(in_data);

				//回答の個数を取得
				for (int j = 0; j < prediction_api_data_[i].answerlist.Count; ++j)
				{
					ProphecyAnswerData in_answer_data = new ProphecyAnswerData();
					// Answers with null text are skipped, so the answer list can be shorter than
					// answerlist and its indices can differ.
					if (prediction_api_data_[i].answerlist[j].text != null)
					{
						// 回答データ.
						//テスト用にここで改行処理を行います
						in_answer_data.answer_word = prediction_api_data_[i].answerlist[j].text.Replace("\\n", "\n");
						in_answer_data.already_answer_word = false;
						in_answer_data.bet_price = prediction_api_data_[i].answerlist[j].amount;
						in_answer_data.bet_odds_rate = prediction_api_data_[i].answerlist[j].amountOds;
						in_answer_data.confidence_flag = prediction_api_data_[i].answerlist[j].confidenceFlag;
						in_answer_data.free_ride_id = prediction_api_data_[i].answerlist[j].freeRideTo;
						//リストに追加
						AppGameData.temporary.current_prediction_prophecy_data_list[i].detail_data.prophecy_answer_data_list.Add(in_answer_data);
					}
				}

				// フレンド予言リスト.
				API.PredictionData prediction_data = prediction_api_data_[i];
				FriendProphecyDataList friend_data_list = new FriendProphecyDataList();
				// The friend entry is added before the null check, so a prediction without friends
				// still takes its slot and index i stays aligned.
				AppGameData.temporary.current_prophecy_friend_data_list.Add(friend_data_list);
				//フレンド情報から取得してくる
				if (prediction_data.friend != null)
				{
					for (int j = 0; j < prediction_data.friend.Count; ++j)
					{
						// フレンド予言リスト.
						FriendProphecyData friend_in_data = new FriendProphecyData();
						friend_in_data.friend_answer_data = new List<Academy.GameData.FriendAnswerData>();

						// フレンド回答データ.
						friend_in_data.all_percent = (float)prediction_data.friend[j].friendAllPercent;
						// 現在は、正解不正解の情報はなし.
						friend_in_data.genre_percent = (float)prediction_data.friend[j].friendJanePercent;
						friend_in_data.friend_id = prediction_data.friend[j].friendId;
						friend_in_data.name = prediction_data.friend[j].friendName;
						friend_in_data.level = prediction_data.friend[j].friendLevel;
						friend_in_data.iconSrc = prediction_data.friend[j].iconSrc;

						for (int k = 0; k < prediction_data.friend[j].friendAnswers.Count; ++k)
						{
							FriendAnswerData friend_answer_data = new FriendAnswerData();
							friend_answer_data.friend_amount = prediction_data.friend[j].friendAnswers[k].friendAmount;
							friend_answer_data.friend_anser_id = prediction_data.friend[j].friendAnswers[k].friendAnserId;
							friend_answer_data.friend_confident_flg = prediction_data.friend[j].friendAnswers[k].friendConfidentFlg;
							friend_answer_data.friend_free_ridden = prediction_data.friend[j].friendAnswers[k].friendFreeRidden;
							friend_answer_data.free_ride_to = prediction_data.friend[j].friendAnswers[k].freeRideTo;

							friend_in_data.friend_answer_data.Add(friend_answer_data);
						}

						// リストに追加.
						AppGameData.temporary.current_prophecy_friend_data_list[i].friend_prophecy_list.Add(friend_in_data);
					}
				}
			}

			// Set after the loop, so the label holds every title converted so far.
			load_font_label_.text = load_font_text_;
			// The only yield comes after all the work, which is why callers see the lists filled
			// as soon as StartCoroutine returns.
			yield return new WaitForSeconds(0);
			yield break;
		}

		// 予言リストAPIを取得.
		private IEnumerator GetProphecyApiData(bool retry, System.Action in_end)
		{
			//ローディング進行中に表示するローディング
			GameSystem.scene_manager.ActiveLoadingIcon(true);
			prophecy_api_data_end_ = in_end;
			// Blocks button input while loading; ResetButtonFlagAll re-enables it only on success.
			GameSystem.button_controller.OutButtonFlagAll();	//戻るボタン対策
			// A retry skips atlas loading and pool setup, because the manager from the first pass
			// is reused.
			if (!retry)
			{
				yield return StartCoroutine(LoadAtlas());

				// Runs after the atlas has loaded, and before the pool is created.
				base.Initialize();

				PoolCreate(GetType().Name, gameObject);

				PrefabPool prefab_pool = new PrefabPool(prophecy_list_manager_prefab_);
				PrefabPoolCreate(prefab_pool);

				prophecy_list_manager_ = PoolObjectCreate(prophecy_list_manager_prefab_).GetComponent<ProphecyListManager>();
				prophecy_list_manager_.Initialize(this);
			}
			
			// A new request object is created on every pass, including retries.
			prediction_api_ = new API.PredictionListAPI(this);
			yield return StartCoroutine(prediction_api_.RequestToPost());

			// The code comes from the response data, then from error data, and is -1 when both are
			// missing.
			int error_code = 0;
			if (prediction_api_.data != null)
			{
				error_code = prediction_api_.data.code;
			}
			else if (prediction_api_.error_data != null)
			{
				error_code = prediction_api_.error_data.code;
			}
			else
			{
				error_code = -1;
			}

			// Cleared here so that an error from an earlier attempt does not block a retry.
			api_error_code_ = 0;
			// Code 20008 is handled like an empty list: the data is cleared and the empty-list
			// text is shown.
			if (error_code == 20008)
			{
				PredictionListApiError();
				//予言リストがからの場合は
				prophecy_list_manager_.NonProphecyTextActive(ProphecyListType.Normal,true);
				next_state_ = ProphecyListState.EventFlag.LoadEnd;
            }
			else if (error_code == -1)
			{
				api_error_code_ = -1;
			}
			else if (error_code != 0)
			{
				// Other non-zero codes are kept for the error popup after the wait and old
				// requests.
				api_error_code_ = error_code;
			}
			else
			{ 
				// A success code with a null list is treated the same way as code 20008.
				if (prediction_api_.data.prediction == null)
				{
					PredictionListApiError();
					//予言リストがからの場合は
					prophecy_list_manager_.NonProphecyTextActive(ProphecyListType.Normal, true);
					next_state_ = ProphecyListState.EventFlag.LoadEnd;
                }
				else if (error_code == 0)
				{
					prediction_api_data_ = prediction_api_.GetPredictionData();
					// Converts right away without sorting; CreateList sorts later.
					StartCoroutine(GetApiPridictionData());
					next_state_ = ProphecyListState.EventFlag.LoadEnd;
					prophecy_list_manager_.NonProphecyTextActive(ProphecyListType.Normal, false);
				}
			}

			GameSystem.fade_controller.BackOn(FadeController.BackType.kNonePanel, 0, 1, 0.7f, 0);

			GameSystem.header.ResetBackButton();

			CRI.AtomAudioPlayer.PlayBGM("BGM_PROPHECY_LIST", true);

			// The wait and old requests run even after a main-list error; their own errors are
			// recorded only if api_error_code_ is still 0.
			yield return StartCoroutine(PredictionWaitApi());

			yield return StartCoroutine(PredictionOldApi());

			GameSystem.scene_manager.ActiveLoadingIcon(false);

			// エラー時の場合はリターン.
			if (api_error_code_ != 0)
			{
				// -1 gets a popup whose button retries the load; any other code goes to a popup
				// whose button leaves for MyRoom.
				if (api_error_code_ == -1)
				{
					// インターネット圏外.
					API.ErrorCodeList.ErrorCodePopup(api_error_code_, 550, CodeErrorPopButton);
				}
				else
				{
					API.ErrorCodeList.ErrorCodePopup(api_error_code_, 550, ErrorPopButton);
				}
				// Returns without calling the callback, which stays in prophecy_api_data_end_ so
				// that CodeErrorPopButton can pass it to the retry.
				yield break;
			}

			// Cleared right after use, so a later error no longer holds a callback from this load.
			prophecy_api_data_end_();
			prophecy_api_data_end_ = null;

			GameSystem.button_controller.ResetButtonFlagAll();
		}

		private void ErrorPopButton(int flag)
		{
			// Leaves the screen for MyRoom; flag is not read.
			GameSystem.scene_manager.NextScene((int)SceneName.MyRoom);
		}

		private void CodeErrorPopButton(int flag)
		{
			//画面を暗く
			GameSystem.fade_controller.FadeOut(0, 1, 0.3f);
			
			// Retries the whole load, skipping setup, with the callback kept from the failed
			// attempt.
			StartCoroutine(GetProphecyApiData(true, prophecy_api_data_end_));
		}

		/// <summary>
		/// 予言リストの回答待ち取得
		/// </summary>
		private IEnumerator PredictionWaitApi()
		{
			//予言リスト・回答待ち リクエスト送信
			API.PredictionWaitList prediction_wait_api = new API.PredictionWaitList(this);
			yield return StartCoroutine(prediction_wait_api.RequestToPost());

			// Stored before any checks, so it is null when the response had no data.
			wait_api_data_ = prediction_wait_api.data;
			int error_code = 0;
			// Same error-code rule as the main request: response data, then error data, otherwise
			// -1.
			if (prediction_wait_api.data != null)
			{
				error_code = prediction_wait_api.data.code;
			}
			else if (prediction_wait_api.error_data != null)
			{
				error_code = prediction_wait_api.error_data.code;
			}
			else
			{
				error_code = -1;
			}

			//15分間のフェイルセーフ
			if (error_code == 0 && prediction_wait_api.data.prediction != null)
			{
				WaitCreateList();
				prophecy_list_manager_.NonProphecyTextActive(ProphecyListType.Wait, false);
			}
			else if (error_code == 20008)
			{
				prophecy_list_manager_.NonProphecyTextActive(ProphecyListType.Wait, true);
			}
			else if (prediction_wait_api.data == null)
			{
				prophecy_list_manager_.NonProphecyTextActive(ProphecyListType.Wait, true);
			}
			else if (prediction_wait_api.data.prediction == null)
			{
				//予言リストが空の場合は、カルテが出来ていないので、エラーにしない.
				prophecy_list_manager_.NonProphecyTextActive(ProphecyListType.Wait, true);
			}
			else if (api_error_code_ == 0)
			{
				// Tracing the branches above, this is reached only when data and its list are
				// non-null and the code is neither 0 nor 20008; codes from error data or -1 never
				// get here.
				api_error_code_ = error_code;
			}

			if (prediction_wait_api.data != null)
			{
				if (prediction_wait_api.data.prediction == null)
				{
					// A null list is replaced with an empty one, so later sorting and list
					// building never meet a null wait list.
					prediction_wait_api.data.prediction = new List<API.AnswerWaitDataList>();
				}
			}
		}

		/// <summary>
		/// 予言過去保管分
		/// </summary>
		private IEnumerator PredictionOldApi()
		{
			// Mirrors PredictionWaitApi for past predictions, including the empty-list and
			// error-recording rules.
			API.OldProphecyListAPI prophecy_old_api = new API.OldProphecyListAPI(this);
			yield return StartCoroutine(prophecy_old_api.RequestToPost());

			// Stored before any checks, so it is null when the response had no data.
			old_api_data_ = prophecy_old_api.data;

			int error_code = 0;
			if (prophecy_old_api.data != null)
			{
				error_code = prophecy_old_api.data.code;
			}
			else if (prophecy_old_api.error_data != null)
			{
				error_code = prophecy_old_api.error_data.code;
			}
			else
			{
				error_code = -1;
			}

			// Only a zero code with a non-null list builds the old view; code 20008 and missing
			// data show the empty-list text instead.
			if (error_code == 0 && prophecy_old_api.data.prediction != null)
			{ 
				OldCreateList();
				prophecy_list_manager_.NonProphecyTextActive(ProphecyListType.Old, false);
			}
			else if (error_code == 20008)
			{
				prophecy_list_manager_.NonProphecyTextActive(ProphecyListType.Old, true);
			}
			else if (prophecy_old_api.data == null)
			{
				prophecy_list_manager_.NonProphecyTextActive(ProphecyListType.Old, true);
			}
			else if (prophecy_old_api.data.prediction == null)
			{
				//予言リストが空の場合は、カルテが出来ていないので、エラーにしない.
				prophecy_list_manager_.NonProphecyTextActive(ProphecyListType.Old, true);
			}
			else if (api_error_code_ == 0)
			{
				// As in the wait request, only a response that has data and a list, with a code
				// other than 0 or 20008, sets the shared error.
				api_error_code_ = error_code;
			}

			if (prophecy_old_api.data != null)
			{
				if (prophecy_old_api.data.prediction == null)
				{
					// A null list is replaced with an empty one, so a later SortOldPredictionData
					// finds a list.
					prophecy_old_api.data.prediction = new List<API.OldAnswerDataList>();
				}
			}
		}

		/// <summary>
		/// 大アルカナの的中時にポップアップの演出
		/// </summary>
		public void MajorArcanaWinPopCheck(System.Action in_end)
		{
			//MajorArcanaポップアップの演出を行ったことのあるデータを取得
			GameSystem.MajorPopView in_pop = GameSystem.instance.LoadMajorArcanaPop();
			//もしMajorArcanaが空(nullだったら)の場合は新たに生成する
			if(in_pop == null){ in_pop = new GameSystem.MajorPopView(); }

			//大アルカナが的中している場合
			if (IsBigArcanaWin(in_pop.active_pop_))
			{
				// The popup is marked as shown before the enemy lookup, so it is not repeated even
				// if that lookup returns null.
				GameSystem.button_controller.OutButtonFlagAll();
				//大アルカナPOPを演出済みにする
				GameSystem.instance.SaveMajorArcanaPop(0, 1);

				//敵のデータを取得
				Academy.Arcana.ArcanaData enemy_data = GameSystem.arcana_manager.GetMajorArcanaData(GameSystem.user.user_info.bigArcanaId);

				if (enemy_data == null)
				{
					// in_end is invoked on every path: here, when the popup closes, or in the else
					// branch.
					if (in_end != null) in_end();
					return;
				}

				//「◯◯で、◯回目になりました」
				string in_str = string.Format(GameTextBank.GameTextList.GetTable("MyRoom", "MAJOR_POP_TEXT_01").text,
											GameSystem.arcana_manager.GetSuitData(enemy_data.suit).name,
											enemy_data.degree,
											enemy_data.name);

				//黒い壁・ポップアップの生成
				GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 299, 0.7f, 0);
				// The black backing and the button block opened here are both undone in the close
				// callback, before in_end runs.
				GameSystem.popup_manager.SetPopup((int)Academy.Popup.PopupManager.PopupID.Default, new Vector2(600, 300), true, false, in_str,
																	null,
																	null,
																	null,
																	true,
																	500,
					(int in_flag) =>
					{
						GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
						GameSystem.button_controller.ResetButtonFlagAll();

						if (in_end != null) in_end();
					});
			}
			else
			{
				//大アルカナPOPが演出されていない場合、もしくは的中していない場合は何もしない
				if (in_end != null) in_end();
			}
		}



		/// <summary>
		/// 十分条件はHPが0、かつ上の条件を満たしたいる場合
		/// </summary>
		private bool IsBigArcanaWin(int in_major_pop_)
		{
			// Both are required: a major arcana HP of exactly 0 and a stored pop flag of 1.
			return (GameSystem.user.user_info.bigArcanaHp == 0 && in_major_pop_ == 1);
		}

		private void OnDisable()
		{
			// インスタンスを返却.
            prophecy_list_manager_.DespownProphecyListPrefab();
			// The manager's prefabs are returned first, and then the manager itself goes back to
			// the pool.
			PoolDespown(prophecy_list_manager_.transform);

		}

		/// <summary>
		/// Runs only on the first, non-retry pass of GetProphecyApiData.
		/// </summary>
		private IEnumerator LoadAtlas()
		{
			// テクスチャ(アトラス)を作成.
			texture_prophecy_list = new Texture2D
			(
				1, 1, TextureFormat.ARGB32, false
			);

			string file_name = TextureList.GetFileName("PROPHECY_LIST");

			yield return StartCoroutine(GameSystem.binder.LoadFile
				(this, file_name));

			// Decodes the loaded bytes into the texture, and the binder's copy is then removed.
			texture_prophecy_list.LoadImage(
				GameSystem.binder.load_files[file_name]);

			GameSystem.binder.RemoveFile(file_name);

			material_prophecy_list.mainTexture = texture_prophecy_list;

			// Clears the serialized reference once the texture is assigned; the texture itself
			// stays in texture_prophecy_list until OnDestroy destroys it.
			material_prophecy_list = null;
		}

		/// <summary>
		/// 予言リスト取得APIエラー
		/// </summary>
		private void PredictionListApiError()
		{
			// Resets to an empty list, so later sorts and rebuilds work on an empty list and the
			// shared lists stay empty.
			prediction_api_data_ = new List<API.PredictionData>();
			AppGameData.temporary.current_prediction_prophecy_data_list.Clear();
			AppGameData.temporary.current_prophecy_friend_data_list.Clear();
		}
	}
}
