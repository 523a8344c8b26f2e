/*
 * Purchase-history panel: shows paid and free stone counts with a unit suffix, builds the history
 * list from server deposit data, and slides in and out with a curve animation. Initialization must
 * run before the list is created, because it sets up the list with the item template in default
 * view mode. It also starts the tarot campaign request, which switches the list to the shorter
 * campaign layout only when its callback reports true.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.UI;
using System;
using Academy.Common;

using Academy.GameData;
using API;
using Academy;

namespace Academy.Other
{
	public class BuyHistoryObject : MonoBehaviour 
	{
		/// <summary>
		/// 有料魔石の数
		/// </summary>
		[SerializeField]
		UILabel	toll_number_label_;
		public string toll_number
		{
			set{
				// Write-only; the given text gets the common unit suffix appended.
				toll_number_label_.text	= value + GameTextBank.GameTextList.GetTable( "Common", "COMMON_TEXT_001" ).text;
			}
		}
		/// <summary>
		/// 無料魔石の数
		/// </summary>
		[SerializeField]
		UILabel	free_number_label_;
		public string free_number
		{
			set{
				free_number_label_.text	= value + GameTextBank.GameTextList.GetTable( "Common", "COMMON_TEXT_001" ).text;
			}
		}

		/// <summary>
		/// アニメーション
		/// </summary>
		[SerializeField]
		private MoveCurveAnimation animation_;

		/// <summary>
		/// リスト
		/// </summary>
		[SerializeField]
		private BuyHistoryList buy_history_list_;
		
		/// <summary>
		/// アイテム雛形
		/// </summary>
		[SerializeField]
		private BuyHistoryItem buy_history_item_master_;

		/// <summary>
		/// サーバーから渡された情報をストック
		/// </summary>
		public List<API.GetAmethystData.DepositData> deposit_data_list { get ; set; }

		/// <summary>
		/// テクスチャ管理
		/// </summary>
		[SerializeField]
		private SetBinderTexture binder_texture_;

		public SetBinderTexture binder_texture {
			get {
				return binder_texture_;
			}
		}
		
		#region 制御関数
		
		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialization()
		{
			// リストの初期化
			buy_history_list_.Init<BuyHistoryItem>(buy_history_item_master_);

			//モードの変更
			buy_history_list_.SwitchViewMode( BuyHistoryList.DefaultMode );

			tarot_campaign_.Init();
			// The default layout stays unless the campaign request reports true, in which case the
			// list shrinks to make room.
			StartCoroutine( tarot_campaign_.Request( delegate( bool p ) {
				if( p == true ){
					buy_history_list_.SwitchViewMode( BuyHistoryList.TarotCampaignMode );
				}
			}));
        }

		/// <summary>
		/// オープン
		/// </summary>
		public void OpenBuyHistory(Action in_end) {
			gameObject.SetActive( true );

			// Animation 1 opens the panel; when it completes, the caller's callback runs first and
			// then the campaign buttons are reset.
			animation_.StartAnimation(1, delegate {
				in_end();
                tarot_campaign_.ButtonActiveReset();
            });
		}
		
		/// <summary>
		/// クローズ
		/// </summary>
		public void CloseBuyHistory(Action in_end) {
			// List items are despawned before the closing animation; the caller's callback runs
			// before the object is deactivated.
			buy_history_list_.AllDespown();
			
			animation_.StartAnimation(0, delegate {
				in_end();
				gameObject.SetActive( false );
			});
		}
		#endregion

		/// <summary>
		/// リストの作成
		/// </summary>
		/// <param name="in_deposit_data_list">In deposit_data_list.</param>
		public void CreateBuyHistoryList(List<API.GetAmethystData.DepositData> in_deposit_data_list){
			buy_history_list_.CreateList( in_deposit_data_list );
		}

		/// <summary>
		/// ガチャキャンペーン管理
		/// </summary>
		[SerializeField]
        TarotCampaign tarot_campaign_;
	}
}
