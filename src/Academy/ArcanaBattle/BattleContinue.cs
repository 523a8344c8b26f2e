/*
 * Runs the continue popup shown when a battle is lost, where the player can pay amethyst to
 * continue, decline, or pay a larger cost to resave the battle. Preparation wires the three
 * buttons and fills the cost and balance numbers, and ReSaveModeSet and ContinueStart then adjust
 * the popup for the current battle. The Yes path runs ContinueSync, which sends a continue request
 * and fires continue_complete on success. The resave path runs ResaveBattleSync and then
 * ResaveBattle on the battle controller. Both paths compare battle_environment.after_amethyst with
 * the user's balance and, when it is short, offer the amethyst purchase menu, whose end callback
 * resyncs after_amethyst and re-enables the buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.UI;
using Academy.Popup;
using Academy.GameData;
using API;

namespace Academy.ArcanaBattle
{
	public class BattleContinue : BattleObjectBase
	{
		/// <summary>
		/// Inspector-assigned references to the popup panel, its message label, the Yes, No and
		/// resave buttons, and the three sprite-number displays for balance, continue cost and
		/// resave cost.
		/// </summary>
		[System.Serializable]
		private class PopupParam
		{
			public GameObject continue_obj_;
			public UILabel popup_label_;
			public ButtonTemplate yse_button_;
			public ButtonTemplate no_button_;
			public ButtonTemplate resave_button_;
			public Academy.Common.SpriteNumber total_amethyst_num_;
			public Academy.Common.SpriteNumber cost_amethyst_num_;
			public Academy.Common.SpriteNumber resave_cost_amethyst_num_;
		}

		/// <summary>
		/// Callbacks set by the owner. push_cancel runs on No, for a Special battle at
		/// ContinueStart, and when the resave-success message closes. continue_complete runs after
		/// a paid continue succeeds, or when ContinueSync finds after_amethyst above the current
		/// balance.
		/// </summary>
		public BattleObjectBase.PushDelegate push_continue;
		public BattleObjectBase.PushDelegate push_cancel;
		public BattleObjectBase.PushDelegate continue_complete;

		/// <summary>
		/// Purchase menu instance created from amethyst_menu_prefab_ in BuyAmethyst and parented
		/// under this object.
		/// </summary>
		private AmethystBuyMenuPop amethyst_menu;

		[SerializeField]
		private AmethystBuyMenuPop	amethyst_menu_prefab_;

		[SerializeField]
		private AndroidBackKey	android_back_key_;

		[SerializeField]
		private PopupParam		popup_param_ = new PopupParam();

		/// <summary>
		/// Amethyst price of a resave, shown on the resave button and compared with after_amethyst
		/// in ResaveBattleSync; it stays 300 until Preparation reads the BATTLE_TEXT_64 entry.
		/// </summary>
		private int BattleEndResaveCost = 300;
		
		/// <summary>
		/// 初期化
		/// </summary>
		public override void Preparation( ArcanaBattleController in_controller )
		{
			base.Preparation( in_controller );

			// PopupTextSet runs before the cost is parsed, and runs again once the BATTLE_TEXT_64
			// value is known.
			PopupTextSet();

			popup_param_.no_button_.SetDelegate( ContinueNoButton );
			popup_param_.yse_button_.SetDelegate( ContinueYesButton );

			try
			{
				// Table text that is not an integer throws FormatException and leaves the cost at
				// 300; text "500" gives a cost of 500.
				BattleEndResaveCost = int.Parse( GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_64").text);
			}
			catch( System.FormatException )
			{
				BattleEndResaveCost = 300;
			}

			PopupTextSet();

			popup_param_.resave_button_.SetDelegate( ResaveBattleButton );

			popup_param_.resave_cost_amethyst_num_.SetNum( BattleEndResaveCost );

			popup_param_.total_amethyst_num_.SetNum( GameSystem.user.item_data.amethyst );
			popup_param_.total_amethyst_num_.SetDepth(8);

			// The continue price is fixed at 100 here, matching the 100 passed into the popup
			// texts and the purchase menu.
			popup_param_.cost_amethyst_num_.SetNum( 100 );
		}

		public override void AllDelegateClear()
		{
			base.AllDelegateClear();

			push_continue = null;
			push_cancel = null;
			continue_complete = null;
		}


		/// <summary>
		/// 再セーブ不可か
		/// </summary>
		private bool CheckReSaveNotAvalable( int arcanaID )
		{
			// Returns true when resave must be hidden, with checks in this order. Event battles
			// and the Major, Trans and Story types return true, while a Special battle returns
			// false before any ID check. Otherwise the arcana ID is matched against fixed ranges,
			// so ID 590 gives true and ID 602 or 615 falls through to false.
			BattleType battleType = (BattleType)AppGameData.temporary.arcana_battle_container.battle_environment.battle_type;

			if( AppGameData.temporary.arcana_battle_container.is_event_battle )
			{
				return true;
			}

			//白夜降臨
			if( battleType == BattleType.Major )
			{
				return true;
			}

			//トランス
			if( battleType == BattleType.Trans )
			{
				return true;
			}

			//ストラテジー
			if( battleType == BattleType.Story )
			{
				return true;
			}

			//スペシャル
			if( battleType == BattleType.Special )
			{
				return false;
			}

			//経験値通常下位
			if( arcanaID >= 581 && arcanaID <= 601 )
			{
				return true;
			}

			//経験値レア
			if( arcanaID == 614 )
			{
				return true;
			}
			
			//神殿
			if( arcanaID >= 616 && arcanaID <= 618 )
			{
				return true;
			}

			//強化祭通常下位
			if( arcanaID >= 619 && arcanaID <= 627 )
			{
				return true;
			}

			return false;
		}

		public void ReSaveModeSet( int arcanaID )
		{
			// Only acts when resave is unavailable. It hides the resave button and its cost
			// display, centres the Yes button at x 0 and moves the continue-cost display to x 80.
			// It then swaps the message to BATTLE_TEXT_48, formatted with the continue cost of 100
			// and the resave cost. When resave is available, the Preparation layout is kept.
			if(CheckReSaveNotAvalable(arcanaID) == true)
			{
				popup_param_.resave_button_.gameObject.SetActive(false);
				popup_param_.resave_cost_amethyst_num_.transform.parent.gameObject.SetActive(false);

				Vector3 vec = popup_param_.yse_button_.transform.localPosition;
				vec.x = 0.0f;
				popup_param_.yse_button_.transform.localPosition = vec;

				vec = popup_param_.cost_amethyst_num_.transform.parent.localPosition;
				vec.x = 80.0f;
				popup_param_.cost_amethyst_num_.transform.parent.localPosition = vec;
				
				string buf = string.Format( GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_48").text, 100, BattleEndResaveCost );
				popup_param_.popup_label_.text = buf;
			}
		}


		public void ContinueStart()
		{
			// Special battles skip the popup by invoking push_cancel at once, so the back key is
			// not rerouted for them.
			if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Special)
			{
				push_cancel();
				return;
			}

			// Routes the Android back key to the No button's OnClick, so pressing back acts as
			// declining.
			android_back_key_.SetSendMessageObject( popup_param_.no_button_.gameObject, "OnClick" );
		}

		private void PopupTextSet()
		{
			// Formats the text with the continue cost 100 as argument 0 and the current resave
			// cost as argument 1.
			string buf = string.Format( GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_04").text, 100, BattleEndResaveCost );
			popup_param_.popup_label_.text = buf;
		}

		/// <summary>
		/// 続行用アメジスト足りるかねえ
		/// </summary>
		private void ContinueYesButton( int flag )
		{
			AmethystCheck();
		}

		private void ContinueNoButton( int flag )
		{
			push_cancel();
		}

		private void ResaveBattleButton( int flag )
		{
			// Resave goes through ResaveBattleSync, which checks the resave count and the balance
			// before any request is sent.
			StartCoroutine( ResaveBattleSync() );
		}

		/// <summary>
		/// Sends the resave request for the current battle_id, with skill items filled by
		/// APIrequestSkillItem, behind the loading icon, then branches on the result code. Both
		/// ResaveBattleSync and ResaveRetry start it on battle_ rather than on this component.
		/// </summary>
		private IEnumerator ResaveBattle()
		{
			//ローディング
			GameSystem.scene_manager.ActiveLoadingIcon(true);

			API.SavedBattleAllDeadAPI api = new API.SavedBattleAllDeadAPI( battle_ );

			API.BattleSaveAllDeadPost post_data = new API.BattleSaveAllDeadPost();
			post_data.id = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;

			APIrequestSkillItem toSkillItemData = new APIrequestSkillItem();
			post_data.skillItemData.Clear();
			post_data.skillItemData = toSkillItemData.SetPostSkillItem( post_data.skillItemData);

			api.SetPostParam( post_data );
			yield return battle_.StartCoroutine( api.RequestToPost() );

			//ローディング終了
			GameSystem.scene_manager.ActiveLoadingIcon(false);


			// The code comes from api.data when present, otherwise from api.error_data, and is -1
			// when neither is set; ContinueSync derives its code the same way.
			int error_code = 0;
			if( api == null )
			{
				error_code = -1;
			}
			else if( api.data != null )
			{
				error_code = api.data.code;
			}
			else if( api.error_data != null )
			{
				error_code = api.error_data.code;
			}
			else
			{
				error_code = -1;
			}

			switch( error_code )
			{
			//正常終了
			case 0:
				// On success the saved resume data is deleted. A returned amethyst count that is
				// not negative becomes both the user's balance and after_amethyst, so later
				// shortage checks start from the charged total.
				ArcanaBattleResume.DeleteSave();

				if( api.data.battleSaveAllDeadResponse.amethyst >= 0 )
				{
					GameSystem.user.item_data.amethyst = api.data.battleSaveAllDeadResponse.amethyst;
					AppGameData.temporary.arcana_battle_container.battle_environment.after_amethyst = api.data.battleSaveAllDeadResponse.amethyst;
				}
				JackManPopUp();
				break;
				
				//バトル終了しとるやん
			case 30016:
				// This result code shows the same already-resaved message as ResaveBattleSync
				// shows when resave_battle_num is above 0.
				ResavedBattleOver();
				break;
				
			default:
				// Any other code shows the error popup, whose callback ResaveRetry sends the
				// request again.
				API.ErrorCodeList.ErrorCodePopup(error_code, 100, ResaveRetry);
				break;
			}
		}

		/// <summary>
		/// Hides the continue panel, darkens the background and pushes a button layer before
		/// showing the character popup; closing that popup invokes push_cancel, which ends the
		/// continue flow.
		/// </summary>
		private void JackManPopUp()
		{
			popup_param_.continue_obj_.SetActive(false);
			
			GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 20, 0.7f, 3);
			GameSystem.button_controller.NextLayer();

			string message = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_44").text;
			battle_.chara_popup.SetData( message, true, null, null, push_cancel );
			
			battle_.chara_popup.Hide( BattleObjectBase.HideStates.Display );
		}


		private void ResaveRetry( int flag )
		{
			GameSystem.button_controller.BackLayer();
			// Retries on battle_, the same host that ResaveBattleSync uses for the first attempt.
			battle_.StartCoroutine( ResaveBattle() );
		}
		
		private IEnumerator ResaveBattleSync()
		{
			// A battle already resaved once (resave_battle_num above 0) only shows the message and
			// sends nothing.
			if(AppGameData.temporary.arcana_battle_container.battle_environment.resave_battle_num > 0)
			{
				ResavedBattleOver();
				yield break;
			}

			// 購入時にチェックするので、そいつで確認
			if( AppGameData.temporary.arcana_battle_container.battle_environment.after_amethyst >
			    GameSystem.user.item_data.amethyst )
			{
				// after_amethyst is lowered to the current balance when it is higher, never
				// raised, so the shortage check below uses the smaller of the two.
				popup_param_.total_amethyst_num_.SetNum( GameSystem.user.item_data.amethyst );
				AppGameData.temporary.arcana_battle_container.battle_environment.after_amethyst = GameSystem.user.item_data.amethyst;
			}

			// With a resave cost of 300 and after_amethyst of 250, the shortage popup opens with
			// buy and cancel choices; at 300 or more the request is sent.
			if( AppGameData.temporary.arcana_battle_container.battle_environment.after_amethyst < BattleEndResaveCost )
			{
				GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 20, 0.7f, 3);

				string popup_message = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_36" ).text;
				GameSystem.popup_manager.SetPopup( (int)Academy.Popup.PopupManager.PopupID.Default,
				                                  				new Vector2(600,300),
				                                  				true,
				                                  				true,
				                                  				popup_message,
				                                  				PushBuyAmethyst,
				                                  				PushCancel );
			}
			else
			{
				battle_.StartCoroutine( ResaveBattle() );
			}
		}

		private void ResavedBattleOver()
		{
			// Shows the already-resaved message over a darkened background; closing it runs
			// PushResaveBattleOver, which undoes each of these steps and shows the continue panel
			// again.
			popup_param_.continue_obj_.SetActive(false);
			
			GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 20, 0.7f, 3);
			GameSystem.button_controller.NextLayer();

			string chara_text = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_60").text;
			
			battle_.chara_popup.SetData( chara_text, true, null, null, PushResaveBattleOver );
			
			battle_.chara_popup.Hide( BattleObjectBase.HideStates.Display );
		}

		private void PushResaveBattleOver()
		{
			GameSystem.fade_controller.BackOff( Academy.UI.FadeController.BackType.kBlack );
			battle_.chara_popup.Hide( BattleObjectBase.HideStates.Hide );
			
			GameSystem.button_controller.BackLayer();
			
			popup_param_.continue_obj_.SetActive(true);
		}

		private void AmethystCheck()
		{
			StartCoroutine( ContinueSync() );
		}

		public override void ActiveAllButton( bool active )
		{
			base.ActiveAllButton( active );
			// Each call also refreshes the balance display, so re-enabling the buttons after a
			// purchase shows the new total.
			popup_param_.total_amethyst_num_.SetNum( GameSystem.user.item_data.amethyst );
		}

		/// <summary>
		/// Pays for a continue. When after_amethyst is higher than the balance, it is synced down
		/// and continue_complete fires without any request. Otherwise the continue request for the
		/// enemy arcana id is sent between a NextLayer and BackLayer pair.
		/// </summary>
		private IEnumerator ContinueSync()
		{
			// 購入時に所持数チェックしてるから、もう一回しなくて良さげ
			if( AppGameData.temporary.arcana_battle_container.battle_environment.after_amethyst >
				GameSystem.user.item_data.amethyst )
			{
				popup_param_.total_amethyst_num_.SetNum( GameSystem.user.item_data.amethyst );
				continue_complete();	//とりあえず続けるボタンのdelegateだけは
				AppGameData.temporary.arcana_battle_container.battle_environment.after_amethyst = GameSystem.user.item_data.amethyst;
				yield break;
			}
			//APIおねがいします

			GameSystem.button_controller.NextLayer();

			API.BattleContinueAPI api = new API.BattleContinueAPI( this );
			API.BattleContinuePost post = new API.BattleContinuePost();

			post.arkanaId = AppGameData.temporary.arcana_battle_container.battle_enemy.id;
			api.SetPostParam( post );

			yield return StartCoroutine( api.RequestToPost() );

			GameSystem.button_controller.BackLayer();

			int error_code = 0;
			if( api == null )
			{
				error_code = -1;
			}
			else if( api.data != null )
			{
				error_code = api.data.code;
			}
			else if( api.error_data != null )
			{
				error_code = api.error_data.code;
			}
			else
			{
				error_code = -1;
			}
			
			//通信上手くいってない
			if( error_code != 0 )
			{
				// Code 30000 opens the same shortage popup as the resave path; any other failure
				// shows the error popup, whose callback PushErrorEnd reruns this coroutine from
				// the start.
				if( error_code == 30000 )
				{
					GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 20, 0.7f, 3);
					
					string popup_message = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_36" ).text;
					GameSystem.popup_manager.SetPopup( (int)Academy.Popup.PopupManager.PopupID.Default,
					                                  				new Vector2(600,300),
					                                  				true,
					                                  				true,
					                                  				popup_message,
					                                  				PushBuyAmethyst,
					                                  				PushCancel );
					

				}
				else
				{
					API.ErrorCodeList.ErrorCodePopup( error_code, 100, PushErrorEnd, close_delegate:null );
				}
			}
			//正常に買えた
			else
			{
				// The balance returned in the response replaces the local one before
				// continue_complete fires.
				GameSystem.user.item_data.amethyst = api.data.battleResponse.amethyst;
				popup_param_.total_amethyst_num_.SetNum( GameSystem.user.item_data.amethyst );
				continue_complete();
			}
		}

		private void PushBuyAmethyst( int flag )
		{
			// Clears the fade and pushes a button layer, then opens the menu 0.2 seconds later
			// through Invoke, which calls BuyAmethyst by name; BuyAmethyst pops that layer first.
			GameSystem.fade_controller.BackOff( Academy.UI.FadeController.BackType.kBlack );
			GameSystem.button_controller.NextLayer();
			Invoke( "BuyAmethyst", 0.2f );
		}

		private void PushCancel( int flag )
		{
			// Cancel only clears the fade and leaves the continue popup open for another choice.
			GameSystem.fade_controller.BackOff( Academy.UI.FadeController.BackType.kBlack );
		}

		private void BuyAmethyst()
		{
			GameSystem.button_controller.BackLayer();
			
			// Buttons stay disabled while the menu is open; PushAmethystBuyEnd, passed as the
			// menu's end callback, re-enables them.
			ActiveAllButton( false );
			
			amethyst_menu = Instantiate( amethyst_menu_prefab_ );
			
			amethyst_menu.transform.parent = this.transform;
			amethyst_menu.transform.localScale = Vector3.one;
			
			amethyst_menu.AmethystMenuActive( 100,
			                                 PushAmethystBuyEnd,
			                                 4 );

			// Points the store's end hook at BuyError so a store result reaches this popup;
			// BuyError clears the hook again.
			GameSystem.store_manager.end_product_ = BuyError;
		}

		private void BuyError( string error )
		{
			GameSystem.store_manager.end_product_ = null;
			
			// A null or empty error string does nothing more. Otherwise an error popup appears,
			// and its callback ends the purchase through BuyErrorEnd.
			if( !string.IsNullOrEmpty( error ) )
			{
				API.ErrorCodeList.ErrorCodePopup( -1, 100, BuyErrorEnd );
			}
		}

		private void BuyErrorEnd( int flag )
		{
			StartCoroutine( WaitBuyErrorEnd() );
		}

		private IEnumerator WaitBuyErrorEnd()
		{
			// Waits one frame before running the purchase-end handling, after the error popup's
			// callback has returned.
			yield return true;
			PushAmethystBuyEnd( 0 );
		}

		private void PushErrorEnd( int flag )
		{
			StartCoroutine( ContinueSync() );
		}

		/// <summary>
		/// アメジスト増やしたよ
		/// </summary>
		private void PushAmethystBuyEnd( int flag )
		{
			// Resetting after_amethyst to the balance lets the next shortage check see the added
			// amethyst. For example, after_amethyst 50 and a new balance of 550 lets a resave
			// costing 300 go ahead.
			AppGameData.temporary.arcana_battle_container.battle_environment.after_amethyst = GameSystem.user.item_data.amethyst;
			ActiveAllButton( true );
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Button delegates and the back-key target are cleared before the references are
			// dropped.
			popup_param_.no_button_.DelegateClear();
			popup_param_.yse_button_.DelegateClear();
			popup_param_.resave_button_.DelegateClear();

			amethyst_menu = null;
			popup_param_ = null;
			amethyst_menu_prefab_ = null;

			android_back_key_.SetSendMessageObject( null, "OnClick" );
			android_back_key_ = null;
		}
	}
}
