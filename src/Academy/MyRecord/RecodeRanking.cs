/*
 * Shows the period ranking as a scrolling list of rows and pages more rows from the server when
 * the list is dragged past either end. InitList sets up the list and the default request size, and
 * MyRecordState fills the first page through CreateRecodeList. The top and own-rank buttons reload
 * a fresh page through LoadRecodeList. Update watches the list offset each frame and starts
 * LoadHitRankList or LoadLowRankList, which prepend or append rows. is_load_ blocks further
 * requests until the running one finishes, and begin_rank and rank_count feed both MyRecordState's
 * request and the reloads here.
 */
using System.Collections;
using System.Collections.Generic;
using API;
using UnityEngine;
using Academy.UI;

namespace Academy.MyRecord
{
	public class RecodeRanking : MonoBehaviour
	{
		#region serializeField

		//! リストオブジェクト
		[SerializeField]
		private RecodeRankingList ranking_list_ = null;

		//! リスト用アイテム
		[SerializeField]
		private RecodeRankingItem ranking_item_prefab_ = null;

		//! 1位表示
		[SerializeField]
		private DecisionButton firest_button_ = null;

		//! 自分表示
		[SerializeField]
		private DecisionButton my_button_ = null;

		//! 集計表示時刻表示ラベル
		[SerializeField]
		private UILabel summary_time_label_ = null;

		//! リストのオフセット
		[SerializeField]
		private Transform list_offset_ = null;

		//! 読み込み開始のリスト数目安
		[SerializeField]
		private int load_list_item_max_ = 20;

		//! スライダー
		[SerializeField]
		private UISlider ui_slider_ = null;

		//! 矢印下
		[SerializeField]
		private GameObject arrow_down_ = null;

		//! 矢印上
		[SerializeField]
		private GameObject arrow_up_ = null;

		//! 警告文
		[SerializeField]
		private UILabel warning_label_ = null;

		//! リスト管理
		[SerializeField]
		private MyRecordManager recode_manager_ = null;

		#endregion

		//! 自分のデータ
		private MyRecodeData my_recode_data_ = null;

		//! ロード中か
		private bool is_load_ = false;

		//! ロード終了時処理
		private System.Action load_end_ = null;

		#region property

		/// <summary>
		/// 自分のデータ
		/// </summary>
		public MyRecodeData my_recode_data
		{
			get { return my_recode_data_; }
			set { my_recode_data_ = value; }
		}

		/// <summary>
		/// 取得開始順
		/// </summary>
		public int begin_rank { get; set; }
		/// <summary>
		/// 取得数
		/// </summary>
		public int rank_count { get; set; }

		//! ユーザーID
		public int user_id { get; set; }

		//! ロード中か
		public bool is_load
		{
			// Write-only. MyRecordState clears it after the first page so Update may start paging.
			set{ is_load_ = value; }
		}

		public MyRecordManager recode_manager
		{
			get { return recode_manager_; }
		}

		#endregion

		/// <summary>
		/// リスト初期化
		/// </summary>
		public void InitList()
		{
			// The list builds rows from ranking_item_prefab_ and gets a back reference for row
			// presses. begin_rank 1 and rank_count 50 are the defaults before any request.
			ranking_list_.Init<RecodeRankingItem>(ranking_item_prefab_);
			ranking_list_.recode_ranking = this;
			// 初期値
			begin_rank = 1;
			rank_count = 50;
			warning_label_.text = GameTextBank.GameTextList.GetTable("MyRecord", "MY_RECORD_TEXT_10" ).text;
			// The empty-list warning text is loaded once and stays hidden until CreateRecodeList
			// finds no rows.
			warning_label_.gameObject.SetActive( false );
		}

		/// <summary>
		/// リストの作成
		/// </summary>
		/// <remarks>
		/// アイテムの自動作成
		/// </remarks>
		/// <param name="in_data_list">リスト用データ</param>
		public void CreateRecodeList(List<RecodeRankingData.RecodeData> in_data_list)
		{
			// Shows the warning when in_data_list is null or empty. The list is then reset to
			// position zero and clip offset (0, -50), the same baseline CloseRecodeList uses.
			warning_label_.gameObject.SetActive( in_data_list == null || in_data_list.Count <= 0 );
			firest_button_.SetDelegate(PushFirestButton);
			my_button_.SetDelegate(PushMyButton);
			ranking_list_.CreateList(in_data_list);
			ranking_list_.transform.localPosition = Vector2.zero;
			ranking_list_.ui_panel.clipOffset = new Vector2(0, -50f);
		}

		/// <summary>
		/// リストの挿入
		/// </summary>
		/// <param name="in_data_list"></param>
		public void CreateInsertRecodeList(List<RecodeRankingData.RecodeData> in_data_list)
		{
			if( in_data_list == null || in_data_list.Count <= 0 )
			{
				return;
			}

			// Existing row objects are despawned before InsertList puts the new rows at index 0.
			// The offset rises and the clip offset falls by 150 per new entry, so 20 entries move
			// list_offset_ y up by 3000 and clip offset y down by 3000.
			ranking_list_.AllDespown();
			Vector3 offset = list_offset_.localPosition;
			list_offset_.localPosition = new Vector3( offset.x, offset.y + ( 150 * in_data_list.Count ), offset.z );
			ranking_list_.ui_panel.clipOffset = new Vector2(0, ranking_list_.ui_panel.clipOffset.y - ( 150 * in_data_list.Count ) );
			ranking_list_.InsertList(0,in_data_list);
			is_load_ = false;
		}

		/// <summary>
		/// リストの追加
		/// </summary>
		/// <param name="in_data_list"></param>
		public void CreateAddRecodeList(List<RecodeRankingData.RecodeData> in_data_list)
		{
			if( in_data_list == null || in_data_list.Count <= 0 )
			{
				return;
			}

			// Unlike insertion, appending leaves the offset and clip offset unchanged.
			ranking_list_.AddList(in_data_list);
			is_load_ = false;
		}


		/// <summary>
		/// リストを閉じる
		/// </summary>
		public void CloseRecodeList()
		{
			ranking_list_.AllDespown();
			ranking_list_.transform.localPosition = Vector2.zero;
			ranking_list_.ui_panel.clipOffset = new Vector2(0, -50f);
		}

		/// <summary>
		/// リストロード
		/// </summary>
		public IEnumerator LoadRecodeList( System.Action in_end )
		{
			// load_end_ is kept in a field because the failure path calls it later from
			// CloseErrorPopup, after the popup closes.
			load_end_ = in_end;

			GameSystem.scene_manager.ActiveLoadingIcon( true );
			GameSystem.button_controller.NextLayer();
			recode_manager_.ActiveScrollArrow( false );
			GetRecordRankingAPI api = new GetRecordRankingAPI( this );
			GetRecordRankingAPI.PostParam postParam = new GetRecordRankingAPI.PostParam();
			postParam.beginRank = begin_rank;
			postParam.rankingCount = rank_count;

			api.SetPostParam( postParam );
			yield return StartCoroutine( api.RequestToPost() );

			GameSystem.button_controller.BackLayer();
			GameSystem.scene_manager.ActiveLoadingIcon( false );
			// Success needs a response with code 0; anything else shows an error popup for the
			// error code.
			if( api.data != null && api.data.code == 0 )
			{
				// The BackLayer above matched this coroutine's own NextLayer. This second one
				// matches the NextLayer that PushFirestButton or PushMyButton took before starting
				// the coroutine.
				GameSystem.button_controller.BackLayer();
				recode_manager_.ActiveScrollArrow( false );
				CloseRecodeList();

				if( api.data != null )
				{
					SetSummaryTime( api.data.summaryTime );
					// With no rows, CreateRecodeList is skipped, so the list stays closed and the
					// warning label keeps its previous state.
					if( api.data.ranks != null && api.data.ranks.Count > 0 )
					{
						CreateRecodeList( api.data.ranks );
					}
				}

				is_load_ = false;
				load_end_();
			}
			else
			{
				// A layer is opened for the popup. CloseErrorPopup then resets all button flags
				// and still calls load_end_.
				GameSystem.button_controller.NextLayer();
				GameSystem.fade_controller.FadeOn( 0, 0.5f, default(Color) );
				ErrorCodeList.ErrorCodePopup(api.error_data.code, 100, null, CloseErrorPopup, 100, null);
			}
		}

		/// <summary>
		/// エラーポップアップを閉じたときの処理
		/// </summary>
		/// <param name="in_code">エラーコード</param>
		private void CloseErrorPopup( int in_code )
		{
			GameSystem.button_controller.ResetButtonFlagAll();
			GameSystem.fade_controller.FadeOff();
			load_end_();
		}

		/// <summary>
		/// 一位から表示するボタンを押したときの処理
		/// </summary>
		/// <param name="in_flag">ボタンフラグ</param>
		private void PushFirestButton(int in_flag)
		{
			GameSystem.button_controller.NextLayer();
			// 初期値
			begin_rank = 1;
			// Reload from rank 1 with 30 rows.
			rank_count = 30;
			StartCoroutine(LoadRecodeList( () => {recode_manager_.ActiveScrollArrow(false);}));
		}

		/// <summary>
		/// 自分から表示するボタンを押したときの処理
		/// </summary>
		/// <param name="in_flag">ボタンフラグ</param>
		private void PushMyButton(int in_flag)
		{
			GameSystem.button_controller.NextLayer();
			// Same two-above adjustment as MyRecordState: id 25 gives begin_rank 23, and id 1
			// gives 0. Then 20 rows are requested.
			begin_rank = my_recode_data_.id;

			// 表示させるため、調整
			if( my_recode_data_.id - 2 < 0 )
			{
				begin_rank = 0;
			}
			else
			{
				begin_rank = my_recode_data_.id - 2;
			}

			rank_count = 20;
			StartCoroutine(LoadRecodeList( () => {recode_manager_.ActiveScrollArrow(false);}));
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		private void Update ()
		{
			// Arrows are refreshed every frame before the paging check, so they update even while
			// a load is running.
			ArrowChangeActive();
			// ロード中もしくはリストのサイズが小さい時は何もしない。
			if (is_load_ || ranking_list_.scroll_max < 0f)
			{
				return;
			}
			// At -10 or below, the rows before the first one are fetched; at scroll_max + 10 or
			// more, the rows after the last one are fetched. is_load_ is set before the coroutine
			// starts so later frames do not start a second request.
			float scroll_pos_ = list_offset_.localPosition.y;
			if ( scroll_pos_ <= -10f )// 内部的な値で設定
			{
				is_load_ = true;
				StartCoroutine(LoadHitRankList());
			}
			else if (scroll_pos_ >= (ranking_list_.scroll_max + 10f))
			{
				is_load_ = true;
				StartCoroutine(LoadLowRankList());
			}
			else
			{
				is_load_ = false;
			}
		}

		/// <summary>
		/// 矢印表示変更
		/// </summary>
		private void ArrowChangeActive()
		{
			// Neither arrow shows when the list cannot scroll. Otherwise, a slider value of 1 or
			// more shows only the up arrow, 0 or less shows only the down arrow, and anything
			// between shows both.
			if (!ranking_list_.is_possible_to_scrolling)
			{
				UpArrowActive(false);
				DownArrowActive(false);
			}
			else
			{
				if(ui_slider_.value >= 1)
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
		}

		/// <summary>
		/// 上矢印のアクティブ切り替え
		/// </summary>
		/// <param name="in_active">アクティブフラグ</param>
		private void UpArrowActive(bool in_active)
		{
			// Skips SetActive when the arrow already has that state, since this runs every frame
			// from Update.
			if (arrow_up_.activeSelf == in_active)
			{
				return;
			}
			arrow_up_.SetActive(in_active);
		}

		/// <summary>
		/// 下矢印のアクティブ切り替え
		/// </summary>
		/// <param name="in_active">アクティブフラグ</param>
		private void DownArrowActive(bool in_active)
		{
			if (arrow_down_.activeSelf == in_active)
			{
				return;
			}
			arrow_down_.SetActive(in_active);
		}

		/// <summary>
		/// 上方向にすすめるためのリストを更新
		/// </summary>
		public IEnumerator LoadHitRankList()
		{
			// 一位なら終了
			if( ranking_list_.item_list[0].id == 1 )
			{
				// When the first row already has id 1 there is nothing before it, so the lock is
				// released and no request is made.
				is_load_ = false;
				yield break;
			}

			GameSystem.scene_manager.ActiveLoadingIcon( true );
			GameSystem.button_controller.NextLayer();
			recode_manager_.ActiveScrollArrow( false );
			GetRecordRankingAPI api = new GetRecordRankingAPI(this);
			GetRecordRankingAPI.PostParam postParam = new GetRecordRankingAPI.PostParam();
			// Asks for load_list_item_max_ rows ending just before the first row. For example,
			// first id 41 with 20 gives beginRank 21 and 20 rows.
			postParam.beginRank = ranking_list_.item_list[0].id - load_list_item_max_;// APIで下限は止まるので、注意
			postParam.rankingCount = load_list_item_max_;

			api.SetPostParam( postParam );
			yield return StartCoroutine( api.RequestToPost() );

			GameSystem.button_controller.BackLayer();
			GameSystem.scene_manager.ActiveLoadingIcon( false );
			if( api.data != null )
			{
				SetSummaryTime( api.data.summaryTime );
				if( api.data.ranks != null && api.data.ranks.Count > 0 )
				{
					// A new list built from ranks is passed to CreateInsertRecodeList.
					CreateInsertRecodeList(new List<RecodeRankingData.RecodeData>( api.data.ranks ));
				}
			}
			// is_load_ is cleared whether or not data arrived, so Update can request again on a
			// later frame.
			recode_manager_.ActiveScrollArrow( false );
			is_load_ = false;
		}

		/// <summary>
		/// 次のリストを足す
		/// </summary>
		public IEnumerator LoadLowRankList()
		{
			GameSystem.scene_manager.ActiveLoadingIcon( true );
			GameSystem.button_controller.NextLayer();
			recode_manager_.ActiveScrollArrow( false );
			GetRecordRankingAPI api = new GetRecordRankingAPI(this);
			GetRecordRankingAPI.PostParam postParam = new GetRecordRankingAPI.PostParam();
			// Starts at the id after the last row; for example, last id 60 gives beginRank 61 for
			// 20 rows.
			postParam.beginRank = ranking_list_.item_list[ranking_list_.item_list.Count - 1].id + 1;// APIで下限で止まるので、注意
			postParam.rankingCount = load_list_item_max_;

			api.SetPostParam( postParam );
			yield return StartCoroutine( api.RequestToPost() );

			GameSystem.button_controller.BackLayer();
			GameSystem.scene_manager.ActiveLoadingIcon( false );
			if( api.data != null )
			{
				SetSummaryTime( api.data.summaryTime );
				if( api.data.ranks != null && api.data.ranks.Count > 0 )
				{
					CreateAddRecodeList(new List<RecodeRankingData.RecodeData>( api.data.ranks ));
				}
			}
			recode_manager_.ActiveScrollArrow( false );
			is_load_ = false;
		}

		/// <summary>
		/// 集計時刻を設定する
		/// </summary>
		public void SetSummaryTime( string in_summary_time )
		{
			summary_time_label_.text = GameTextBank.GameTextList.GetTable("MyRecord", "MY_RECORD_TEXT_08" ).text;
		}

		/// <summary>
		/// 廃棄時の処理
		/// </summary>
		private void OnDestroy()
		{
			// Drops references to scene objects, the stored record and the pending callback on
			// destroy.
			ranking_list_ = null;
			ranking_item_prefab_ = null;
			firest_button_ = null;
			my_button_ = null;
			summary_time_label_ = null;
			list_offset_ = null;
			recode_manager_ = null;
			my_recode_data_ = null;
			load_end_ = null;
		}
	}
}
