/*
 * Fetches the daily print from the server, keeps it in print_api_data_ with a per-challenge
 * cleared list, and drives the print view, clear reports and header stamps from it. Every fetch
 * goes through SetData, which reduces the response to one error_code_: 0 on success, -1 when
 * neither data nor error data came back, otherwise the server's code. Server codes get their popup
 * inside SetData; callers only handle -1, each offering a retry popup that restarts the same
 * coroutine. is_end_ is a shared completion flag set by coroutines and popup callbacks and polled
 * by PrintSetData, and print_end_action_ is cleared here after each call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using API;
using Academy.UI;
using Academy.Common;





namespace Academy
{
	namespace DailyPrint
	{
		public class DailyPrint : MonoBehaviour
		{
			/// <summary>
			/// クリアステータス
			/// </summary>
			public enum ClearStatus
			{
				None,
				NewClear,
				Clear,
			}

			/// <summary>
			/// One entry per challenge from the last successful fetch; PrintClearApi reads clear to
			/// skip reporting challenges already achieved.
			/// </summary>
			[System.Serializable]
			public class ChallengeListData
			{
				public int id;
				public bool clear;
			}

			/// <summary>
			/// テーマ画面
			/// </summary>
			[SerializeField] Transform print_prefab_;

			/// <summary>
			/// プリント
			/// </summary>
			DailyPrintObject print_obj_;

			/// <summary>
			/// 終了フラグ
			/// </summary>
			bool is_end_;
			/// <summary>
			/// タイトルからの呼び出し
			/// </summary>
			bool is_title_;
			/// <summary>
			/// バトルからの呼び出し
			/// </summary>
			bool is_battle_;
			/// <summary>
			/// 開くフラグ
			/// </summary>
			bool open_flag_;
			/// <summary>
			/// api通信のエラーコード
			/// </summary>
			int error_code_;
			/// <summary>
			/// クリア情報のid
			/// </summary>
			int clear_id_;
			/// <summary>
			/// クリア報告でのエラーフラグ
			/// </summary>
			bool clear_error_;
			/// <summary>
			/// クリア報告でのエラーコード
			/// </summary>
			int clear_api_code_;

			/// <summary>
			/// プリント終了時のデリゲート
			/// </summary>
			Action print_end_action_;

			/// <summary>
			/// データ
			/// </summary>
			List<DailyPrintData> datas_ = new List<DailyPrintData>();
			/// <summary>
			/// Replaced on each successful fetch and set to null after a server error, which is why
			/// StampAllCrear and SetHeaderStamps check for null.
			/// </summary>
			API.DailyPrintDataList print_api_data_ = new API.DailyPrintDataList();

			/// <summary>
			/// チャレンジのデータのリスト
			/// </summary>
			List<ChallengeListData> challenge_data_list_ = new List<ChallengeListData>();

			/// <summary>
			/// Remembers OpenPrint's enabled_recovery so a retry reopens with the same setting.
			/// </summary>
			bool save_enabled_recovery_;

			/// <summary>
			/// データ
			/// </summary>
			public List<DailyPrintData> print_datas
			{
				get
				{
					return datas_;
				}
			}

			/// <summary>
			/// ダイアリーのAPIデータ
			/// </summary>
			/// <value>The API print data.</value>
			public API.DailyPrintDataList api_print_data
			{
				get { return print_api_data_; }
			}

			/// <summary>
			/// 終了しているか
			/// </summary>
			public bool is_end
			{
				get
				{
					return is_end_;
				}
				set
				{
					is_end_ = value;
				}
			}

			/// <summary>
			/// タイトルから呼ばれているか
			/// </summary>
			public bool is_title
			{
				get
				{
					return is_title_;
				}
				set
				{
					is_title_ = value;
				}
			}

			/// <summary>
			/// バトルから呼ばれているか
			/// </summary>
			public bool is_battle
			{
				get { return is_battle_; }
				set { is_battle_ = value; }
			}

			/// <summary>
			/// クリア報告のエラーコード
			/// </summary>
			/// <value>The clear api error code.</value>
			public int clear_api_code
			{
				get { return clear_api_code_; }
			}

			/// <summary>
			/// 表示するデータを作成するのに必要なデータのセット
			/// </summary>
			/// <returns>The set data.</returns>
			public IEnumerator PrintSetData()
			{
				// Repeats the fetch until the code is 0, then sets is_end_ and returns.
				while( true )
				{
					is_end_ = false;

					yield return StartCoroutine( SetData() );

					// データが問題なかったらループから抜ける
					if( error_code_ == 0 )
					{
						is_end_ = true;
						break;
					}

					// A -1 gets a popup whose callback sets is_end_; server codes already got
					// SetData's popup, where PushErrorEnd sets it.
					if( error_code_ == -1 )
					{
						// エラーポップ
						ErrorCodeList.ErrorCodePopup( error_code_, 100, null, PushErrorRetryPrintSetData );
					}

					// Holds here until a popup callback sets is_end_, then the loop requests
					// again.
					while( !is_end_ )
					{
						yield return 0;
					}
				}
			}

			void PushErrorRetryPrintSetData( int flag )
			{
				is_end_ = true;
			}

			/// <summary>
			/// シーンにin
			/// </summary>
			public void InScene( Action print_end = null )
			{
				// Resets open_flag_ so PrintSceneOneTimeOpenFlag stays false until OpenPrint
				// succeeds, and starts ClearTheme without waiting for it.
				print_end_action_ = print_end;
				open_flag_ = false;
				is_end_ = false;
				StartCoroutine( ClearTheme() );
			}

			/// <summary>
			/// プリントapi情報のクリア報告
			/// </summary>
			/// <returns>The clear API.</returns>
			/// <param name="id">Identifier.</param>
			public IEnumerator PrintClearApi( int id )
			{
				clear_id_ = id;
				// No request is sent when no entry with this id is still uncleared, which covers
				// both an unknown id and an achieved one; the result then reads as success.
				if( challenge_data_list_.Where( ( d ) => d.id == id ).Where( ( d ) => d.clear == false ).ToList().Count == 0 )
				{
					clear_api_code_ = 0;
					yield break;
				}

				// APIのクリア報告
				API.DailyPrintClear clear_api = new API.DailyPrintClear( this );
				API.DailyPrintClear.PostParam param = new API.DailyPrintClear.PostParam();
				param.challengeId = id;
				clear_api.SetPostParam( param );
				yield return StartCoroutine( clear_api.RequestToPost() );

				// Same reduction as SetData: response code, else error-data code, else -1 for no
				// reply.
				int error_code = 0;
				if( clear_api.data != null )
				{
					error_code = clear_api.data.code;
				}
				else if( clear_api.error_data != null )
				{
					error_code = clear_api.error_data.code;
				}
				else
				{
					error_code = -1;
				}
				clear_api_code_ = error_code;

				if( error_code == 0 ) // 正常終了
				{
					clear_error_ = false;
				}
				else if( error_code == -1 )
				{
					// This run waits while the flag is set; the retry callback starts a fresh
					// PrintClearApi, and when that run gets any result other than -1 it clears the
					// flag and releases this one, while another -1 sets it again.
					clear_error_ = true;

					// 通信エラー
					ErrorCodeList.ErrorCodePopup( error_code, 100, PrintClearApiRetry, null );
					while( clear_error_ )
					{
						yield return null;
					}
				}
				// 50001は通信エラーポップ開かない
				else if( error_code == 50001 )
				{
					// Code 50001 is kept in clear_api_code_ but shows no popup.
					clear_error_ = false;
				}
				else
				{
					clear_error_ = false;

					// エラーコードポップ
					ErrorCodeList.ErrorCodePopup( error_code, 100, null, null );
					// Waits until the server-code popup has closed before returning.
					while( GameSystem.popup_manager.PopupIsActive() )
					{
						yield return null;
					}
				}
			}

			void PrintClearApiRetry( int flag )
			{
				StartCoroutine( PrintClearApi( clear_id_ ) );
			}

			/// <summary>
			/// プリント表示のみ
			/// </summary>
			IEnumerator ClearTheme()
			{
				yield return StartCoroutine( SetData() );

                if (error_code_ == 0)
                {
                    bool is_clear = false;

					// After a successful fetch, waits for any running fade to end before deciding
					// what to show.
					while ( GameSystem.fade_controller.IsFade() )
					{
						yield return true;
					}

					// テーマ一つでもクリアしていたらページオープンの処理に行く
					for( int i=0; i<print_api_data_.print.Count; ++i )
					{
						// The page opens only when some theme is achieved with its reward not yet
						// taken, e.g. achieved 1 and getRewardFlag 0; otherwise the flow ends and
						// the end action runs once.
						if( print_api_data_.print[i].achieved == 1 && print_api_data_.print[i].getRewardFlag == 0 )
						{
							is_clear = true;
						}
					}

					if( is_clear )
					{
						// Pushes a button layer, then opens the print with recovery enabled and
						// hands it the end action.
						GameSystem.button_controller.NextLayer();
						CreatePrintObject();
						print_obj_.SetData( this, true );
						print_obj_.OpenStart ( print_end_action_ );
					}
					else
					{
						is_end_ = true;

						if( print_end_action_ != null )
						{
							print_end_action_();
							print_end_action_ = null;
						}
					}

					// The clear animation starts only after the open animation ends, and uses the
					// list just fetched.
					if( print_obj_ != null )
					{
						while( print_obj_.is_animation )
						{
							yield return true;
						}

						print_obj_.ClearTheme( print_api_data_.print );
					}

					// Stamps are refreshed on every successful fetch, whether or not the page
					// opened.
					SetHeaderStamps();
                }
                else if (error_code_ == -1)
                {
					// エラーポップ
					ErrorCodeList.ErrorCodePopup( error_code_, 100, null, PushErrorRetryClearTheme );
                }
			}

			void PushErrorRetryClearTheme( int flag )
			{
				StartCoroutine( ClearTheme() );
			}

			/// <summary>
			/// プリント画面が終了してくれない場合の処理
			/// </summary>
			public void PrintEndDelegateClear()
			{
				print_end_action_ = null;
			}

			/// <summary>
			/// プリントのオープン
			/// </summary>
			/// <returns>The print.</returns>
			public IEnumerator OpenPrint( bool enabled_recovery = true,bool retry = false )
			{
				// Stores the recovery setting for PushErrorRetryOpenPrint.
				is_end_ = false;
				save_enabled_recovery_ = enabled_recovery;
				yield return StartCoroutine( SetData() );

                if (error_code_ == 0)
                {
					CreatePrintObject();
					print_obj_.SetData( this, enabled_recovery );
					print_obj_.OpenStart( print_end_action_ );

					open_flag_ = true;
                }
                else if (error_code_ == -1)
                {
					// A call with retry false only offers ending, which sets is_end_ and pops the
					// layer; with retry true the popup retries and passes retry true again.
					if( retry == true )
					{
						// エラーポップ
						ErrorCodeList.ErrorCodePopup( error_code_, 100, null, PushErrorRetryOpenPrint );
					}
					else
					{
						ErrorCodeList.ErrorCodePopup( error_code_, 100, null, PushErrorEndPrint );
					}
                }
			}

			void PushErrorRetryOpenPrint( int flag )
			{
				StartCoroutine( OpenPrint( save_enabled_recovery_, true ) );
			}

			void PushErrorEndPrint( int flag )
			{
				is_end_ = true;
				GameSystem.button_controller.BackLayer();
			}

			/// <summary>
			/// 全て達成しているかどうか
			/// </summary>
			public bool StampAllCrear()
			{
				// False for missing or empty data; otherwise true only if every entry has achieved
				// 1, e.g. [1, 1, 0] gives false.
				if( print_api_data_ == null || print_api_data_.print.Count == 0 )
				{
					return false;
				}

				for( int i = 0; i < print_api_data_.print.Count; ++i )
				{
					if( print_api_data_.print[ i ].achieved != 1 )
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// プリントの情報だけを再度送る
			/// </summary>
			public IEnumerator ResetPrintAgain()
			{
				yield return StartCoroutine( SetData() );

                if (error_code_ == 0)
                {
					SetHeaderStamps();
                }
                else if (error_code_ == -1)
                {
					// エラーポップ
					ErrorCodeList.ErrorCodePopup( error_code_, 100, null, PushErrorRetryResetPrintAgain );
                }
			}

			void PushErrorRetryResetPrintAgain( int flag )
			{
				StartCoroutine( ResetPrintAgain() );
			}

			/// <summary>
			/// 一度だけ呼ばれたか
			/// </summary>
			/// <returns><c>true</c>, if scene one time open flag was printed, <c>false</c> otherwise.</returns>
			public bool PrintSceneOneTimeOpenFlag()
			{
				return open_flag_;
			}

			/// <summary>
			/// 必要なデータのセット
			/// </summary>
			/// <returns>The data.</returns>
			IEnumerator SetData()
			{
				API.DailyPrintAPI api = new API.DailyPrintAPI( this );
				yield return StartCoroutine( api.RequestToPost() );

				// error_code_ ends as 0 on success, the server's code from data or error data, or
				// -1 when the request returned neither.
				error_code_ = 0;
				if( api == null )
				{
					error_code_ = -1;
				}
				else if( api.data != null )
				{
					error_code_ = api.data.code;
				}
				else if( api.error_data != null )
				{
					error_code_ = api.error_data.code;
				}
				else
				{
					error_code_ = -1;
				}

				// 正常終了
				if( error_code_ == 0 )
				{
					print_api_data_ = api.data;
					// Rebuilt from scratch on each success: one entry per print item, marked clear
					// when achieved is nonzero.
					challenge_data_list_.Clear();

					for( int i = 0; i < print_api_data_.print.Count; ++i )
					{
						ChallengeListData add_data = new ChallengeListData();
						add_data.id = print_api_data_.print[i].challengeId;
						if( print_api_data_.print[ i ].achieved == 0 )
						{
							add_data.clear = false;
						}
						else
						{
							add_data.clear = true;
						}
						challenge_data_list_.Add( add_data );
					}
				}
				else if( error_code_ != -1 )
				{
					// Server errors get their popup here, so callers only handle -1; the data
					// becomes null, which SetHeaderStamps and StampAllCrear treat as absent.
					ErrorCodeList.ErrorCodePopup( error_code_, 100, PushErrorEnd, PushErrorClose );

					print_api_data_ = null;
				}
			}

			void PushErrorEnd( int flag )
			{
				is_end_ = true;
				GameSystem.button_controller.BackLayer();
			}

			void PushErrorClose( int flag )
			{
				// Runs the end action and clears it, so no later path calls it again.
				if( print_end_action_ != null )
				{
					print_end_action_();
					print_end_action_ = null;
				}
			}

			/// <summary>
			/// ヘッダーのスタンプ情報を更新する
			/// </summary>
			public void SetHeaderStamps()
			{
				List<bool> is_stamped = new List<bool>();
				if( print_api_data_ != null )
				{
					for( int i = 0; i < print_api_data_.print.Count; ++i )
					{
						bool check_crear = false;
						// One stamp per entry, set when the reward is taken or the theme is
						// achieved; with no data the header is left unchanged.
						if( print_api_data_.print[i].getRewardFlag > 0 || print_api_data_.print[i].achieved > 0 )
						{
							check_crear = true;
						}
						is_stamped.Add( check_crear );
					}

					GameSystem.header.SetActivePrintStamps( is_stamped );
				}
			}

			void CreatePrintObject()
			{
				// Takes the view from the pool and places it under the center anchor at (0, 40, 0)
				// with unit scale.
				Transform print = GameSystem.system_pool_manager.PoolObjectCreate( print_prefab_ );
				print.parent = GameSystem.center_anchor;
				print.localPosition = new Vector3( 0, 40, 0 );
				print.localScale = Vector3.one;

				print_obj_ = print.GetComponent<DailyPrintObject>();
			}
		}
	}
}
