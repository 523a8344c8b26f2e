/*
 * Drives a scrollable ranking list for either classes or individual players. It fetches pages from
 * one of two ranking APIs and turns each response into PersonRankingData rows for ranking_list_.
 * Preparation must run first: it initialises the list with the item prefab, starts the texture
 * loads and turns Update off. Once CreateRankingList turns the component back on, Update polls the
 * scroll position each frame, asking for earlier ranks when the list is pulled past the top and
 * later ranks when pulled past the bottom. is_ranking_data_load_ is shared between Update and the
 * add and insert helpers, so Update starts no new page request until the previous page has been
 * placed in the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Academy
{
	namespace ClassRoom
	{
		[AddComponentMenu("ClassRoom/ClassRoomRanking")]
		public class ClassRoomRanking
			: ClassRoomObjectBase
		{
			#region define

			/// <summary>データ読み込みを行う位置。</summary>
			private const float UPDATE_LIST_SCROLL_POS = 50f;

			/// <summary>
			/// クラス、個人どちらのランキングのリストか。
			/// </summary>
			public enum ListType
			{
				/// <summary>
				/// Chooses which API the load coroutines call and which conversion builds the rows.
				/// </summary>
				ClassRanking,
				PrivateRanking,
			}

			[System.Serializable]
			private class CreateObj
			{
				public Transform rank_pbj;
			};

			[System.Serializable]
			public class BinderTextureData
			{
				public Common.SetBinderTexture binder_ = null;
				public string tag_name_ = string.Empty;
			}

			#endregion // define

			#region SerializeField

			/// <summary>
			/// During Preparation, each entry's tag_name_ is looked up through TextureList to get a
			/// file name, and that file is loaded into its binder_.
			/// </summary>
			[SerializeField]
			private List<BinderTextureData> binder_list_ = new List<BinderTextureData>();

			/// <summary>上位順位移動ボタン。</summary>
			[SerializeField]
			private Academy.UI.ButtonTemplate one_button_ = null;

			/// <summary>自分の位置移動ボタン。</summary>
			[SerializeField]
			private Academy.UI.ButtonTemplate my_button_ = null;

			/// <summary>"1位"表記。</summary>
			[SerializeField]
			private UILabel top_label_ = null;

			/// <summary>上矢印オブジェクト。</summary>
			[SerializeField]
			private GameObject arrow_up_ = null;

			/// <summary>下矢印オブジェクト。</summary>
			[SerializeField]
			private GameObject arrow_down_ = null;

			/// <summary>ランキングリスト。</summary>
			[SerializeField]
			private ClassRankingList ranking_list_ = null;

			/// <summary>クラスランキングの個人表示オブジェクト。</summary>
			[SerializeField]
			private ClassRankingItem class_ranking_item_prefab_ = null;

			/// <summary>
			/// ArrowChangeActive reads its value, treating 0 and 1 as the two scroll ends.
			/// </summary>
			[SerializeField]
			private UISlider ui_slider_;

			/// <summary>
			/// Update reads its local y as the scroll position, and CreateInsertRecodeList shifts
			/// it when rows are inserted above.
			/// </summary>
			[SerializeField]
			private Transform list_root_;

			/// <summary>
			/// Shown only when a non-null but empty list is created; Preparation fills its text
			/// from the text table.
			/// </summary>
			[SerializeField]
			private UILabel warning_label_ = null;

			#endregion // SerializeField

			#region Member

			/// <summary>
			/// ランキングリストの種類。
			/// </summary>
			private ListType list_type_ = ListType.ClassRanking;

			/// <summary>ランキングデータの取得済みフラグ。</summary>
			private bool is_ranking_data_load_ = false;

			private bool is_friend_info_state_ = false;

			/// <summary>データ取得開始順位。</summary>
			private int begin_rank_ = 1;
			/// <summary>データ取得数。</summary>
			private int request_rank_count_ = 100;

			#endregion // Member

			#region property

			//==========================================================================
			// プロパティ.

			/// <summary>
			/// 自分位置移動ボタンを取得する.
			/// </summary>
			/// <returns>自分位置移動ボタン.</returns>
			public Academy.UI.ButtonTemplate my_button
			{
				get { return my_button_; }
			}
			/// <summary>
			/// 上位順位ボタンを取得する
			/// </summary>
			/// <returns>上位順位ボタン.</returns>
			public Academy.UI.ButtonTemplate firest_button
			{
				get { return one_button_; }
			}

			/// <summary>
			/// Reads and writes the label directly; both conversion methods also overwrite it
			/// whenever a response with a rank array arrives.
			/// </summary>
			public string top_label
			{
				get { return top_label_.text; }
				set { top_label_.text = value; }
			}

			/// <summary>
			/// データ取得開始順位を取得、設定する。
			/// </summary>
			public int begin_rank
			{
				get { return begin_rank_; }
				set { begin_rank_ = value; }
			}
			/// <summary>
			/// データ取得数を取得、設定する。
			/// </summary>
			public int request_rank_count
			{
				get { return request_rank_count_; }
				set { request_rank_count_ = value; }
			}

			public bool is_friend_info_state
			{
				get { return is_friend_info_state_; }
				set { is_friend_info_state_ = value; }
			}


			#endregion // property

			#region Method

			// 初期化.

			/// <summary>
			/// 準備処理.
			/// </summary>
			/// <param name="in_controller">ClassRoom制御を行う.</param>
			public override void Preparation( ClassRoomController in_controller )
			{
				// 基底 準備処理.
				base.Preparation(in_controller);

				// ランキングリストの準備処理.
				ranking_list_.Init<ClassRankingItem>(class_ranking_item_prefab_);

				// クラスルーム関係のテクスチャの取得の開始.
				foreach (var data in binder_list_)
				{
					// Each binder gets its own coroutine, and the callback calls Apply on what the
					// load hands back. These coroutines are not awaited, so Preparation returns
					// before the textures finish loading.
					StartCoroutine(data.binder_.LoadTexture(TextureList.GetFileName(data.tag_name_), (p) => p.Apply(),
					                                        null));
				}

				// インスペクタで設定したテキストの反映.
				warning_label_.text = GameTextBank.GameTextList.GetTable( "ClassRoom", "CLASS_ROOM_TEXT_16" ).text;

				// update無効化.
				enabled = false;
			}

			/// <summary>
			/// ランキングリストをクリアする。
			/// </summary>
			public void ClearRankingList()
			{
				// Despawns the rows but, unlike Close, does not call ItemListClear. It then puts
				// the list and clip window back at the (0, 20) origin that CreateRankingList and
				// Close also use.
				ranking_list_.AllDespown();
				ranking_list_.transform.localPosition = Vector2.zero;
				ranking_list_.ui_panel.clipOffset = new Vector2(0f, 20f);
			}

			/// <summary>
			/// リストの種類を設定する.
			/// </summary>
			/// <param name="type">リストの種類</param>
			public void SetListType(ListType type)
			{
				//リストの種類の更新.
				list_type_ = type;
				// Both list types show the same two buttons. A cast value outside the enum only
				// logs an error and leaves the buttons as they were, while list_type_ still takes
				// that value.
				switch (type)
				{
				case ListType.ClassRanking:
					my_button_.gameObject.SetActive(true);
					one_button_.gameObject.SetActive(true);
					break;
				case ListType.PrivateRanking:
					my_button_.gameObject.SetActive(true);
					one_button_.gameObject.SetActive(true);
					break;
				default:
					Debug.LogError("type mismatch error");
					break;
				}
			}

			/// <summary>
			/// ランキングリストの作成.
			/// </summary>
			/// <param name="in_data_list">ランキングデータリスト.</param>
			public void CreateRankingList(List<Academy.GameData.PersonRankingData> in_data_list)
			{
				// Both types pass the rows to the same CreateList; a list_type_ outside the enum
				// creates nothing, but the rest of the method still runs.
				switch (list_type_)
				{
				// クラスランキング.
				case ListType.ClassRanking:
					ranking_list_.CreateList(in_data_list);
					break;

				// 個人ランキング.
				case ListType.PrivateRanking:
					ranking_list_.CreateList(in_data_list);
					break;
				}

				// Example: an empty list shows the warning, five rows hide it, and null also hides
				// it because of the null check.
				warning_label_.gameObject.SetActive(in_data_list != null && !(in_data_list.Count > 0));

				// 位置オフセットを設定する.
				ranking_list_.transform.localPosition = Vector2.zero;
				// Resets to the same origin as Close. The enabled = true that follows turns Update
				// back on after Preparation turned it off, so scroll polling begins only after the
				// first list is built.
				ranking_list_.ui_panel.clipOffset = new Vector2(0f, 20f);

				// update有効化.
				enabled = true;
			}

			/// <summary>
			/// Despawns the rows, clears the item list and resets the scroll origin; it does not
			/// call base.Close and does not turn Update off.
			/// </summary>
			public override void Close()
			{
				ranking_list_.AllDespown();
				ranking_list_.ItemListClear();
				ranking_list_.transform.localPosition = Vector2.zero;
				ranking_list_.ui_panel.clipOffset = new Vector2(0f, 20f);
			}

			/// <summary>
			/// Fetches the first page (from rank 1, 30 entries) for the current list type and
			/// appends it through CreateAddRecodeList, with the loading icon shown while the
			/// request runs. Rows are appended, so any rows already in ranking_list_ remain.
			/// </summary>
			public IEnumerator LoadRankingData()
			{
				GameSystem.scene_manager.ActiveLoadingIcon(true);

				// Ranking情報の取得開始.
				switch (list_type_)
				{
				// クラスランキング.
				case ListType.ClassRanking:
				{
					var l_clsss_api = ClassRankingConnection(1, 30);
					// Waits for the POST to finish; the response in data is then turned into rows
					// by the class conversion.
					yield return StartCoroutine(l_clsss_api.RequestToPost());
					CreateAddRecodeList(ConversionRankingData(l_clsss_api.data));
					break;
				}

				// 個人ランキング.
				case ListType.PrivateRanking:
				{
					var l_private_api = PrivateRankingConnection(1, 30);
					yield return StartCoroutine(l_private_api.RequestToPost());
					// The private conversion also takes the player's own id from class_room_ so
					// that it can flag that player's row as is_self.
					CreateAddRecodeList(ConversionRankingData(class_room_.user_id, l_private_api.data));
					break;
				}
				}

				GameSystem.scene_manager.ActiveLoadingIcon(false);
			}

			/// <summary>
			/// 現在のリストより上位のランキング情報の取得を行う。
			/// </summary>
			/// <returns>取得状態。</returns>
			private IEnumerator LoadUpperRankList()
			{
				GameSystem.scene_manager.ActiveLoadingIcon(true);

				// Ranking情報の取得開始.
				switch (list_type_)
				{
				// クラスランキング.
				case ListType.ClassRanking:
				{
					// Example: if the first row is rank 41, this requests 10 entries starting at
					// rank 31, i.e. ranks 31 to 40, which are inserted above. Update starts this
					// only when the first rank is not 1.
					var l_clsss_api = ClassRankingConnection(ranking_list_.item_list[0].rank - 10, 10);
					yield return StartCoroutine(l_clsss_api.RequestToPost());
					CreateInsertRecodeList(ConversionRankingData(l_clsss_api.data));
					break;
				}

				// 個人ランキング.
				case ListType.PrivateRanking:
				{
					var l_private_api = PrivateRankingConnection(ranking_list_.item_list[0].rank - 10, 10);
					yield return StartCoroutine(l_private_api.RequestToPost());
					CreateInsertRecodeList(ConversionRankingData(class_room_.user_id, l_private_api.data));
					break;
				}
				}

				GameSystem.scene_manager.ActiveLoadingIcon(false);
			}

			/// <summary>
			/// 現在のリストより下位のランキング情報の取得を行う。
			/// </summary>
			/// <returns>取得状態。</returns>
			private IEnumerator LoadLowerRankList()
			{
				GameSystem.scene_manager.ActiveLoadingIcon(true);

				// Ranking情報の取得開始.
				switch (list_type_)
				{
				// クラスランキング.
				case ListType.ClassRanking:
				{
					// Example: if the last row is rank 130, this requests 30 entries starting at
					// rank 131 and appends them.
					var l_class_api = ClassRankingConnection(ranking_list_.item_list[ranking_list_.item_list.Count-1].rank + 1, 30);
					yield return StartCoroutine(l_class_api.RequestToPost());
					CreateAddRecodeList(ConversionRankingData(l_class_api.data));
					break;
				}

				// 個人ランキング.
				case ListType.PrivateRanking:
				{
					var l_private_api = PrivateRankingConnection(ranking_list_.item_list[ranking_list_.item_list.Count-1].rank + 1, 30);
					yield return StartCoroutine(l_private_api.RequestToPost());
					CreateAddRecodeList(ConversionRankingData(class_room_.user_id, l_private_api.data));
					break;
				}
				}

				GameSystem.scene_manager.ActiveLoadingIcon(false);
			}

			/// <summary>
			/// Builds the request but does not send it; the caller sends it with RequestToPost
			/// inside a coroutine. in_begin is the first rank wanted and in_count the number of
			/// entries.
			/// </summary>
			private API.ClassPrivateRankingAPI PrivateRankingConnection( int in_begin, int in_count )
			{
				// APIのコネクションを取得.
				API.ClassPrivateRankingAPI api = new API.ClassPrivateRankingAPI(this);

				// Postパラメータの設定.
				API.ClassPrivateRankingAPI.PostParam l_post = new API.ClassPrivateRankingAPI.PostParam();
				l_post.beginRanking = in_begin;
				l_post.rankingCount = in_count;
				api.SetPostParam(l_post);

				return api;
			}

			/// <summary>
			/// Same shape as PrivateRankingConnection, but for the class ranking API.
			/// </summary>
			private API.ClassClassRankingAPI ClassRankingConnection( int in_begin, int in_count )
			{
				// APIのコネクションを取得.
				API.ClassClassRankingAPI api = new API.ClassClassRankingAPI(this);

				// Postパラメータの設定.
				API.ClassClassRankingAPI.PostParam l_post = new API.ClassClassRankingAPI.PostParam();
				l_post.beginRanking = in_begin;
				l_post.rankingCount = in_count;
				api.SetPostParam(l_post);

				return api;
			}

			/// <summary>
			/// クラスランキング情報をランキングデータに変換し、データリスト化を行う。
			/// </summary>
			/// <param name="in_ranking_data">クラスランキングデータ。</param>
			/// <returns>ランキングデータリスト。</returns>
			public List<Academy.GameData.PersonRankingData> ConversionRankingData( API.ClassClassRnakingData in_ranking_data)
			{
				// A null response or null rank array gives an empty list and leaves top_label_ as
				// it was. Otherwise one row is built per rank entry, each carrying the
				// response-wide maxRank.
				List<Academy.GameData.PersonRankingData> l_data = new List<Academy.GameData.PersonRankingData>();

				if (in_ranking_data == null || in_ranking_data.ranks == null)
					return l_data;

				foreach (var data in in_ranking_data.ranks)
				{
					Academy.GameData.PersonRankingData l_ranking_data = new Academy.GameData.PersonRankingData();
					l_ranking_data.rank = data.rank;
					// applicable marks the player's own class; class rows get no name, level or
					// user id.
					l_ranking_data.applicable = data.isMyClass;
					l_ranking_data.classId = data.classId;
					l_ranking_data.class_rank = data.classRankId;
					l_ranking_data.point = data.bigArcanaPoint;
					l_ranking_data.class_color = data.colorId;
					l_ranking_data.maxRank = in_ranking_data.maxRank;
					l_ranking_data.dispRank = data.dispRank;
					l_ranking_data.list_type = ListType.ClassRanking;

					l_data.Add(l_ranking_data);
				}

				// Reached whenever the response and its rank array exist, even if the array is
				// empty.
				this.top_label_.text = GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_14").text;

				return l_data;
			}

			/// <summary>
			/// 個人ランキング情報をランキングデータに変換し、データリスト化を行う。
			/// </summary>
			/// <param name="in_user_id">自分のユーザID。</param>
			/// <param name="in_ranking_data">個人ランキングデータ。</param>
			/// <returns>ランキングデータリスト。</returns>
			public List<Academy.GameData.PersonRankingData> ConversionRankingData( int in_user_id, API.ClassPrivateRankingData in_ranking_data)
			{
				List<Academy.GameData.PersonRankingData> l_data = new List<Academy.GameData.PersonRankingData>();

				if (in_ranking_data == null || in_ranking_data.ranks == null)
					return l_data;

				foreach (var data in in_ranking_data.ranks)
				{
					Academy.GameData.PersonRankingData l_ranking_data = new Academy.GameData.PersonRankingData();
					l_ranking_data.rank = data.rank;
					l_ranking_data.name = data.userName;
					l_ranking_data.level = data.level;
					l_ranking_data.applicable = data.isMySelf;
					l_ranking_data.classId = data.classId;
					l_ranking_data.class_rank = data.classRankId;
					// Individual rows use contribution as their point value, where class rows use
					// bigArcanaPoint.
					l_ranking_data.point = data.contribution;
					l_ranking_data.class_color = data.colorId;
					l_ranking_data.list_type = ListType.PrivateRanking;
					l_ranking_data.userId = data.userId;
					l_ranking_data.maxRank = in_ranking_data.maxRank;
					// is_self comes from comparing ids here, while applicable comes from the
					// server's isMySelf flag; both are kept on the row.
					l_ranking_data.is_self = in_user_id == data.userId;
					l_ranking_data.dispRank = data.dispRank;
					l_ranking_data.isFriend = data.isFriend;
					l_data.Add(l_ranking_data);
				}

				this.top_label_.text = GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_14").text;

				return l_data;
			}

			/// <summary>
			/// リストの表示作成を行う。
			/// </summary>
			/// <param name="in_data_list">ランキングデータリスト。</param>
			private void CreateInsertRecodeList(List<Academy.GameData.PersonRankingData> in_data_list)
			{
				// Before rows are inserted at the top, list_root_ moves up and the clip offset
				// moves down by 150 for each new row. Example: 10 rows add +1500 to list_root_ y
				// and -1500 to the clip offset y. The rows are then despawned and the new data is
				// inserted at index 0.
				var position = list_root_.localPosition;
				list_root_.localPosition = new Vector3(position.x, position.y + (150 * in_data_list.Count),position.z);
				ranking_list_.ui_panel.clipOffset = new Vector2(0f, ranking_list_.ui_panel.clipOffset.y - (150 * in_data_list.Count));

				ranking_list_.AllDespown();
				ranking_list_.InsertList(0, in_data_list);

				// Clearing the flag lets Update start another page request.
				is_ranking_data_load_ = false;
			}

			/// <summary>
			/// リストの表示作成を行う。
			/// </summary>
			/// <param name="in_data_list">ランキングデータリスト。</param>
			private void CreateAddRecodeList(List<Academy.GameData.PersonRankingData> in_data_list)
			{
				// Appends the rows after the existing ones; the flag is then cleared so Update may
				// request again.
				ranking_list_.AddList(in_data_list);
				is_ranking_data_load_ = false;
			}

			/// <summary>
			/// Picks the arrows from the slider. When the list cannot scroll, neither arrow shows;
			/// at 1 or more, only the up arrow; at 0 or less, only the down arrow; in between,
			/// both. Example: a value of 0.5 shows both.
			/// </summary>
			private void ArrowChangeActive()
			{
				if(ranking_list_.is_possible_to_scrolling == false)
				{
					UpArrowActive(false);
					DownArrowActive(false);
				}
				else if(ui_slider_.value >= 1)
				{
					UpArrowActive(true);
					DownArrowActive(false);
				}
				else if(ui_slider_.value <= 0)
				{
					UpArrowActive(false);
					DownArrowActive(true);
				}
				else
				{
					UpArrowActive(true);
					DownArrowActive(true);
				}
			}

			private void UpArrowActive(bool in_active)
			{
				// Skips SetActive when the arrow already has the wanted state, since this runs
				// every frame.
				if(arrow_up_.activeSelf == in_active)
				{
					return;
				}
				arrow_up_.SetActive(in_active);
			}

			private void DownArrowActive(bool in_active)
			{
				if(arrow_down_.activeSelf == in_active)
				{
					return;
				}
				arrow_down_.SetActive(in_active);
			}

			/// <summary>
			/// Runs only while the component is enabled, i.e. after CreateRankingList. The arrows
			/// update every frame, even while a page is loading; the page checks are skipped while
			/// a load is pending or scroll_max is negative.
			/// </summary>
			private void Update()
			{
				ArrowChangeActive();
				if(is_ranking_data_load_ || ranking_list_.scroll_max < 0)
				{
					return;
				}
				var scroll_pos = list_root_.localPosition.y;

				if(scroll_pos <= -UPDATE_LIST_SCROLL_POS)
				{
					// At rank 1 there is nothing above, so no request is made and the flag stays
					// false; the check repeats each frame while the list stays pulled past the
					// top.
					if(ranking_list_.item_list[0].rank != 1 )
					{
						is_ranking_data_load_ = true;
						StartCoroutine(LoadUpperRankList());
					}
				}
				else if(scroll_pos >= ranking_list_.scroll_max + UPDATE_LIST_SCROLL_POS)
				{
					// The flag is set before the coroutine starts, so later frames do not start a
					// second request; CreateAddRecodeList clears it once the rows are added.
					is_ranking_data_load_ = true;
					StartCoroutine(LoadLowerRankList());
				}
				else
				{
					is_ranking_data_load_ = false;
				}
			}

            #endregion // Method
        }
	}
}
