/*
 * Shows the present box: a list of presents fetched from the server, with single and receive-all
 * requests, a popup listing what was gained, and mix animations for received arcana and equipment
 * that merged into ones already owned. OpenList loads a background texture and only then requests
 * the list. CreateList builds pooled PresentObject rows: a row press leads to GetPresent, and the
 * all-get button leads to GetAllPresent. Both feed SetItemData, which updates local user data,
 * fills the mix queues and opens the popup. The popup's OK runs MixStart, which plays the arcana
 * mixes, then the equipment mixes, and recomputes the button and badge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Academy{
    namespace Other{
		public class PresentBox : MonoBehaviour {
			/// <summary>
			/// Callback type for push_end, which PushBack raises when the box closes on the
			/// non-my-room path.
			/// </summary>
			public delegate void PushDelegate();

			/// <summary>
			/// SetItemData casts server item ids to these values: Ticket is 1, SummonTicket 2, Moon
			/// 3, EventBattleTicket 4 and EventVoteTicket 5. Any other id is logged as an error.
			/// </summary>
			public enum ItemType{
				None = 0,
				Ticket,
				SummonTicket,
				Moon,
                EventBattleTicket,
                EventVoteTicket
			}
	
	        [System.Serializable]
	        private class CreatePrefab{
	            public Transform present;
				public Transform arcana_mix;
				public Transform equip_mix;
	        }
	
	        /// <summary>
	        /// Base sprite name; SetAllGetButton appends 0 for the enabled look or 2 for the
	        /// disabled look.
	        /// </summary>
	        const string all_get_sprite_name  = "button_uketoru_0";
			/// <summary>
			/// Placed between a reward's name and its count, with add_text after the count, so each
			/// popup entry reads "name×count" on its own line.
			/// </summary>
			const string item_count_text = "×";
			const string add_text = "\n";
			/// <summary>
			/// Depth handed to both kinds of mix animation.
			/// </summary>
			const int mix_depth = 500;
			
			/// <summary>
			/// Rows currently shown, in display order; AllDespawn returns them to the pool and
			/// empties the list.
			/// </summary>
			List<PresentObject> item_list_ = new List<PresentObject>();
			/// <summary>
			/// Received arcana whose response carries a user_arcana; filled by SetItemData, played
			/// by ArcanaMix, cleared in MixStart.
			/// </summary>
			List<API.GetPresentArcanaData> mix_arcanas_ = new List<API.GetPresentArcanaData>();
			/// <summary>
			/// One instance reused for every arcana mix; CreateArcanaMixObject overwrites its
			/// fields each time.
			/// </summary>
			Academy.Summon.UserSummonArcanaData mix_arcana_data_ = new Academy.Summon.UserSummonArcanaData();
			List<int> mix_arcana_list_ = new List<int>();
			/// <summary>
			/// Received equipment whose response carries a user_equip; played and then cleared by
			/// EquipMix.
			/// </summary>
			List<API.GetPresentEquipData> mix_equips_ = new List<API.GetPresentEquipData>();

	        [SerializeField] CreatePrefab create_prefabs_;
	        [SerializeField] UIGrid list_parent_;
	        [SerializeField] UIPanel panel_;
	        [SerializeField] UI.ButtonTemplate all_get_button_;
	        [SerializeField] UILabel info_label_;
	        [SerializeField] GameObject pop_obj_;
	        [SerializeField] UIPanel pop_scroll_panel_;
	        [SerializeField] UISlider pop_slider_;
	        [SerializeField] UILabel pop_message_;
	        [SerializeField] UILabel pop_get_item_;
	        [SerializeField] UI.ButtonTemplate pop_button_;
            [SerializeField] Common.SetBinderTexture trxture_set_;
			
	        API.PresentList api_data_;
	
			Academy.ArcanaMixed.ArcanaMixedControl arcana_mix_ = null;
	        Academy.Shop.EquipMixid equip_mix_ = null;
			
			/// <summary>
			/// True while a mix animation runs: set when one is spawned, cleared by PushMixEnd,
			/// polled by both mix loops.
			/// </summary>
			bool is_mixing_ = false;
			
			/// <summary>
			/// Pending single receive, kept in fields because GetPresentAPI takes only an int flag
			/// so it can double as the error popup's retry callback.
			/// </summary>
			int temp_id_ = 0;
			PresentObject temp_obj_;
	
	        public Academy.Common.PresentBadge badge { get; set; }
			public PushDelegate push_end{ get; set; }

            /// <summary>
            /// When true, the back button changes to the MyRoom scene instead of despawning this
            /// box.
            /// </summary>
            public bool is_myroom_presents { get; set; }
	
	        /// <summary>
	        /// The panel stays invisible at alpha 0 until LoadTexture finishes. The all-get button
	        /// starts disabled because no rows exist yet.
	        /// </summary>
	        public void OpenList(){
	            panel_.alpha = 0;
				GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.Present );
				all_get_button_.SetDelegate( PushAllGetItem );
				SetAllGetButton( false );
				info_label_.text = "99" + GameTextBank.GameTextList.GetTable( "Other", "OTHER_TEXT_02" ).text;
                StartCoroutine( LoadTexture() );
			}

            IEnumerator LoadTexture()
            {
                // Loads and applies the background texture; the panel is shown and the list
                // requested only after this finishes.
                yield return StartCoroutine(trxture_set_.LoadTexture(TextureList.GetFileName("PARCHMENT_00"), (p)=>
                {
                    p.Apply();
                }));

                panel_.alpha = 1;
                StartGetPresentListDataAPI();
            }
			
		    public void SetPanelDepth( int depth, int sortorder ){
		        panel_.depth = depth;
		        panel_.sortingOrder = sortorder;
		    }
			
			/// <summary>
	        /// 生成
	        /// </summary>	
		    private void CreateList( API.PresentList present_data ){
                // Entries whose received value is neither 0 nor 1 fall into neither group and are
                // not shown.
                List<API.PresentListData> unreceived_data = present_data.present_list.FindAll( ( API.PresentListData p ) => p.received == 0);
		        List<API.PresentListData> received_data = present_data.present_list.FindAll( ( API.PresentListData p ) => p.received == 1);

                // Unreceived entries come before received ones, each group newest first by
                // presentDate. E.g. unreceived entries from day 3 and day 5 and a received one
                // from day 7 show as 5, 3, 7.
                unreceived_data.Sort((a, b) => b.presentDate.CompareTo(a.presentDate));
                received_data.Sort((a, b) => b.presentDate.CompareTo(a.presentDate));

                List<API.PresentListData> sorted_data = new List<API.PresentListData>();
		        sorted_data.AddRange(unreceived_data);
                sorted_data.AddRange(received_data);

                for (int i = 0; i < sorted_data.Count; i++)
                {
                    Transform p_tran = CreateObject();
                    var p_obj = p_tran.GetComponent<PresentObject>();
                    p_obj.SetData( sorted_data[ i ] );
                    p_obj.SetReceived( sorted_data[ i ].received == 1 );
                    p_obj.push_select = PushGetItem;
                    item_list_.Add( p_obj );
                }

                // Enables the grid so it can lay out the rows just added.
                list_parent_.enabled = true;
            }
			
			/// <summary>
			/// プレゼント作成
			/// </summary>
			
			private Transform CreateObject(){
				Transform temp = GameSystem.scene_controller.PoolObjectCreate( create_prefabs_.present );
            	temp.parent = list_parent_.transform;
                temp.localScale = Vector3.one;
				return temp;
			}
			
			private void AllDespawn(){
				foreach( PresentObject item in item_list_ ){
	                item.transform.localPosition = Vector3.one;
	                GameSystem.scene_controller.PoolDespown( item.transform );
	            }
            	item_list_.Clear();
			}
				
			/// <summary>
			/// Each reward becomes one popup line, and the server's new totals are written into
			/// local user data. Arcana and equipment that merged with owned ones are queued for the
			/// mix animations instead of being registered here.
			/// </summary>
			private void SetItemData( API.GetPresentList data ){
				string item_message = string.Empty;

				if( !ReferenceEquals(data.get_amethyst , null)){
	                for (int count = 0; count < data.get_amethyst.Count; count++){
						item_message += String.Format(GameTextBank.GameTextList.GetTable( "ItemType", "ITEMTYPE_001" ).text + " {0}{1}{2}",item_count_text, data.get_amethyst[count].addAmethyst, add_text);
						// The server's running total overwrites the local value, so with several
						// entries the last one decides. Gold below works the same way.
						GameSystem.user.item_data.amethyst = data.get_amethyst[count].amethyst;
                    }
				}
				
				if( !ReferenceEquals(data.get_gold , null)){
	                for (int count = 0; count < data.get_gold.Count; count++){
						item_message += String.Format(GameTextBank.GameTextList.GetTable( "ItemType", "ITEMTYPE_002" ).text + " {0}{1}{2}",item_count_text, data.get_gold[count].addGold, add_text);
						GameSystem.user.item_data.money = data.get_gold[count].gold;
					}
				}
				
				if( !ReferenceEquals(data.get_item , null)){
					for( int count = 0; count < data.get_item.Count; count++ ){
						item_message += String.Format("{0}{1}{2}{3}",data.get_item[count].itemName,item_count_text, data.get_item[count].addQuantity, add_text);
	                	
	                	// totalQuantity, not addQuantity, is stored as the new holding for the
	                	// matched item type.
	                	switch( (PresentBox.ItemType) data.get_item[ count ].itemId ){
	                		case PresentBox.ItemType.Ticket:
	                			GameSystem.user.item_data.ticket = data.get_item[count].totalQuantity;
	                			break;
	                		case PresentBox.ItemType.SummonTicket:
	                			GameSystem.user.item_data.summon_ticket = data.get_item[count].totalQuantity;
	                			break;
                            case PresentBox.ItemType.Moon:
	                			GameSystem.user.item_data.moon_shard = data.get_item[count].totalQuantity;
	                			break;
                            case PresentBox.ItemType.EventBattleTicket:
                                GameSystem.user.item_data.event_battle_ticket = data.get_item[count].totalQuantity;
                                break;
                            case PresentBox.ItemType.EventVoteTicket:
                                GameSystem.user.item_data.event_queen_contest_ticket = data.get_item[count].totalQuantity;
                                break;
	                		default:
	                			Debug.LogError("unknown item id");
	                			break;
				        }
					}
				}
				
				if( !ReferenceEquals(data.get_arcana , null )){
					for( int count = 0; count < data.get_arcana.Count; count++ ){
						string arcana_name = GameSystem.arcana_manager.GetArcanaData( data.get_arcana[ count ].get_arcana.arcanaId ).name;
						// Arcana always count as one each in the popup text.
						item_message += String.Format("{0}{1}{2}{3}",arcana_name,item_count_text, 1, add_text);
						
						// With a user_arcana the card joined one already owned: it is queued for
						// ArcanaMix, and the suit's display rank is updated from the response when
						// that suit's entry exists.
						if( data.get_arcana[ count ].user_arcana != null ){
							mix_arcanas_.Add( data.get_arcana[ count ] );

							int temp_index = GameSystem.arcana_manager.GetSuit( data.get_arcana[ count ].get_arcana.arcanaId );
							if( GameSystem.arcana_manager.arcana_data[ temp_index ] != null )
							{
								GameSystem.arcana_manager.SetArcanaAllDispRank( GameSystem.arcana_manager.arcana_data[ temp_index ].allDispRank, data.get_arcana[ count ].user_arcana.allDispRank );
							}
						}else{
                            // New card: registered as a user arcana with flag 3 when IsSPArcana is
                            // true for rank minus one, otherwise with -1.
                            int sp_flag = -1;
							if( GameSystem.arcana_manager.IsSPArcana( ( data.get_arcana[ count ].get_arcana.rank - 1 ) ) )
                            {
                                sp_flag = 3;
                            }
							GameSystem.arcana_manager.SetUserArcanaData( data.get_arcana[ count ].get_arcana.arcanaId,data.get_arcana[ count ].get_arcana.exp,data.get_arcana[ count ].get_arcana.evp,1,-1,-1,data.get_arcana[ count ].get_arcana.allDispRank, sp_flag);
						}
					}
				}
				
				if( !ReferenceEquals(data.get_equip , null) ){
					for( int count = 0; count < data.get_equip.Count; count++ ){
						item_message += String.Format("{0}{1}{2}{3}",data.get_equip[ count ].get_equip.name,item_count_text, 1, add_text);
						// Equipment follows the same split: owned pieces wait for EquipMix and
						// SetEquipData to copy the new stats, while new pieces join the cached
						// list at once.
						if( data.get_equip[ count ].user_equip != null ){
							mix_equips_.Add( data.get_equip[ count ] );
                        }
                        else
                        {
                            SetNewEquipData( data.get_equip[count].get_equip );
                        }
					}
				}
	            
				GameSystem.header.SetData( false );
				string get_item_text = GameTextBank.GameTextList.GetTable( "Present", "PRESENT_TEXT_03" ).text;;
				pop_obj_.SetActive( true );
				pop_message_.text = get_item_text;
	            pop_get_item_.text = item_message;
	            // OK closes the popup and starts the mix playback.
	            pop_button_.SetDelegate( PushOKButton );
            	
            	// If the reward text's collider is no taller than the scroll panel's clip height,
            	// the text fits, so the collider is turned off and the slider hidden. Otherwise
            	// both are turned on and the slider is reset to 0.
            	BoxCollider box = pop_get_item_.gameObject.GetComponent<BoxCollider>();
            	if( box.size.y <= pop_scroll_panel_.baseClipRegion.w )
            	{
	            	box.enabled = false;
	            	pop_slider_.gameObject.SetActive( false );
            	}
            	else
            	{
	            	box.enabled = true;
	            	pop_slider_.gameObject.SetActive( true );
	            	pop_slider_.value = 0;
            	}
			}
			
			/// <summary>
			/// Row press handler, assigned to each row in CreateList.
			/// </summary>
			private void PushGetItem( int id, PresentObject obj ){
				temp_id_ = id;
				temp_obj_ = obj;
				GetPresentAPI(1);
			}
			
			/// <summary>
			/// The button stays disabled during the request; GetAllPresent re-enables it only on
			/// failure, and otherwise MixStart does after OK.
			/// </summary>
			private void PushAllGetItem( int flag ){
				SetAllGetButton( false );
				GetAllPresentAPI(1);
			}
			
			/// <summary>
			/// Back button handler, registered once the list request returns 0 or 20075.
			/// </summary>
			private void PushBack( int flag  ){
				GameSystem.header.BackButtonAnimation( false );
				GameSystem.header.LaterBackButton();
                if (is_myroom_presents)
                {
                    GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.MyRoom);
                }
                else
                {
				    if( push_end != null ){
	                    push_end();
	                }
	                GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.Othet );
				    AllDespawn();
				    GameSystem.scene_controller.PoolDespown( this.transform );
                }
			}
			
			private void PushOKButton( int flag ){
				pop_obj_.SetActive( false );
				pop_button_.DelegateClear();
				StartCoroutine( MixStart() );
			}
			
			/// <summary>
			/// Runs the coroutine on the scene controller, so it does not depend on this component
			/// staying active.
			/// </summary>
			private void StartGetPresentListDataAPI(){
	            GameSystem.scene_controller.StartCoroutine( this.GetPresentListData() );
			}

	        private IEnumerator GetPresentListData(){
				// NextLayer and BackLayer bracket the request, with the loading icon shown in
				// between.
				GameSystem.button_controller.NextLayer();
	            GameSystem.scene_manager.ActiveLoadingIcon( true );
	            API.PresentListAPI api = new API.PresentListAPI( GameSystem.scene_controller );
	            yield return GameSystem.scene_controller.StartCoroutine( api.RequestToPost() );
				GameSystem.scene_manager.ActiveLoadingIcon( false );
				GameSystem.button_controller.BackLayer();
				
	            // 0 means success. A response with neither data nor error data counts as -1.
	            int error_code = 0;
	            if( api == null ){
	                error_code = -1;
	            }else if( api.data != null ){
	                error_code = api.data.code;
	            }else if( api.error_data != null ){
	                error_code = api.error_data.code;
	            }else{
	                error_code = -1;
	            }
				
	            if( error_code == 0 ){
	                api_data_ = api.data;
	
	                if( api_data_.present_list != null ){
	                    CreateList( api_data_ );
						SetAllGetButton( true );
	                    // The panel is disabled for one frame after the rows are created, then
	                    // re-enabled, and every row is moved up by 0.1 units.
	                    panel_.enabled = false;
						yield return true;
	                    panel_.enabled = true;
						foreach( PresentObject item in item_list_ ){
							item.transform.localPosition = item.transform.localPosition + Vector3.up * 0.1f;
						}
						// Badge equals the number of rows not yet received.
						GameSystem.user.user_info.presentBadge = item_list_.Where( x => !x.is_received ).Count();
	                }

                    GameSystem.header.SetBackButton(PushBack, 0);
					GameSystem.header.BackButtonAnimation( true );
					GameSystem.launcher.ActiveButton();
	            }else  if( error_code == 20075 ){
	                GameSystem.header.SetBackButton(PushBack, 0);
					GameSystem.header.BackButtonAnimation( true );
					GameSystem.launcher.ActiveButton();
				}else{
		            // Any other code shows the error popup, whose callback PushErrorEnd requests
		            // the list again.
		            API.ErrorCodeList.ErrorCodePopup(error_code,100,null,PushErrorEnd,100, null);
	            }
	        }
			
			private void PushErrorEnd(int flag){
				StartGetPresentListDataAPI();
			}
			
	        private void GetPresentAPI(int flag){
	            GameSystem.scene_controller.StartCoroutine( this.GetPresent( temp_id_ ,  temp_obj_ ) );
	        }
	
	        private IEnumerator GetPresent( int id, PresentObject obj ){
				GameSystem.button_controller.NextLayer();
	            GameSystem.scene_manager.ActiveLoadingIcon( true );
	            API.GetPresentAPI api = new API.GetPresentAPI( GameSystem.scene_controller );
	            API.GetPresentPost post = new API.GetPresentPost();
	            // allGetFlag 0 asks for only the present with this id.
	            post.presentId = id;
				post.allGetFlag = 0;
	            api.SetPostParam( post );
	            yield return GameSystem.scene_controller.StartCoroutine( api.RequestToPost() );
				GameSystem.scene_manager.ActiveLoadingIcon( false );
				GameSystem.button_controller.BackLayer();
				
	            int error_code = 0;
	            if( api == null ){
	                error_code = -1;
	            }else if( api.data != null ){
	                error_code = api.data.code;
	            }else if( api.error_data != null ){
	                error_code = api.error_data.code;
	            }else{
	                error_code = -1;
	            }
	
	            if( error_code == 0 ){
					// This extra layer stays pushed through the popup and the mix animations until
					// MixStart calls BackLayer.
					GameSystem.button_controller.NextLayer();
	                SetItemData( api.data );
	                obj.SetReceived( true );
	            }else{
					// Re-stores the pending present so the popup's retry through GetPresentAPI
					// repeats the same request.
					temp_id_ = id;
					temp_obj_ = obj;
		            API.ErrorCodeList.ErrorCodePopup(error_code,100,null,GetPresentAPI,100,null);
	            }
	        }
	
	
	        private void GetAllPresentAPI( int flag ){
	            GameSystem.scene_controller.StartCoroutine( GetAllPresent() );
	        }
	
	        private IEnumerator GetAllPresent(){
				GameSystem.button_controller.NextLayer();
	            GameSystem.scene_manager.ActiveLoadingIcon( true );
	            API.GetPresentAPI api = new API.GetPresentAPI( GameSystem.scene_controller );
	            API.GetPresentPost post = new API.GetPresentPost();
	            // presentId 0 with allGetFlag 1 asks for every present at once.
	            post.presentId = 0;
				post.allGetFlag = 1;
	            api.SetPostParam( post );
	            yield return GameSystem.scene_controller.StartCoroutine( api.RequestToPost() );
				GameSystem.scene_manager.ActiveLoadingIcon( false );
				GameSystem.button_controller.BackLayer();
				
	            int error_code = 0;
	            if( api == null ){
	                error_code = -1;
	            }else if( api.data != null ){
	                error_code = api.data.code;
	            }else if( api.error_data != null ){
	                error_code = api.error_data.code;
	            }else{
	                error_code = -1;
	            }
	
	            if( error_code == 0 ){
					GameSystem.button_controller.NextLayer();
	                SetItemData( api.data );
					// On success every row is marked received, including rows received earlier.
					foreach( PresentObject item in item_list_ ){
	                	item.SetReceived( true );
	            	}
	            }else{
					// On failure the all-get button is re-enabled and the popup's retry repeats
					// the whole request.
					SetAllGetButton( true );
					API.ErrorCodeList.ErrorCodePopup(error_code,100,null,GetAllPresentAPI,100,null);
					
	            }
	        }
	
			/// <summary>
	        /// プレゼントでもらわれたカードのミックス
			/// </summary>
			
	        private IEnumerator MixStart()
	        {
				// Every arcana mix runs to completion before any equipment mix starts.
				yield return StartCoroutine( ArcanaMix() );
				yield return StartCoroutine( EquipMix() );
				// Pops the layer pushed on a successful receive and removes the black backdrop,
				// then recomputes the all-get button and badge from the rows.
				GameSystem.button_controller.BackLayer();
				GameSystem.fade_controller.BackOff( UI.FadeController.BackType.kBlack );
				mix_arcanas_.Clear();
				SetAllGetButton( true );
				GameSystem.user.user_info.presentBadge = item_list_.Where( x => !x.is_received ).Count();
	        }
			
			private IEnumerator ArcanaMix()
	        {
				for(int i = 0; i < mix_arcanas_.Count; i++)
				{
					// Each arcana mix gets a black backdrop before its animation is spawned.
					GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack,0,499,0.7f);
					CreateArcanaMixObject( i );
		            // Waits frame by frame until PushMixEnd clears is_mixing_, then waits one more
		            // frame before the next card.
		            while( is_mixing_ )
					{
						yield return true;
					}
					yield return true;
				}
				mix_arcana_list_.Clear();
	        }
			
			private void CreateArcanaMixObject( int index ){
				is_mixing_ = true;
				
				// Copies the owned card's state from user_arcana into the shared mix data.
				mix_arcana_data_.arcana_id = mix_arcanas_[ index ].user_arcana.arcanaId;
				mix_arcana_data_.rank = mix_arcanas_[ index ].user_arcana.rank;
				mix_arcana_data_.level = mix_arcanas_[ index ].user_arcana.level;
				mix_arcana_data_.suit = mix_arcanas_[ index ].user_arcana.suitId;
				mix_arcana_data_.number = mix_arcanas_[ index ].user_arcana.number;
				mix_arcana_data_.exp = mix_arcanas_[ index ].user_arcana.exp;
				mix_arcana_data_.evp = mix_arcanas_[ index ].user_arcana.evp;
				mix_arcana_data_.evolution_flag = mix_arcanas_[ index ].user_arcana.evolutionFlag;
				
				Transform temp = GameSystem.scene_controller.PoolObjectCreate ( create_prefabs_.arcana_mix );
	            temp.parent = this.transform;
	            temp.localPosition = Vector3.zero;
	            temp.localScale = Vector3.one;
				arcana_mix_ = temp.GetComponent<Academy.ArcanaMixed.ArcanaMixedControl>() ;
				
				// The list holds only the received card's id; it goes to ArcanaMixedStart together
				// with the owned card's data.
				mix_arcana_list_.Clear();
				mix_arcana_list_.Add( mix_arcanas_[ index ].get_arcana.arcanaId );
				arcana_mix_.ArcanaMixedStart( mix_arcana_data_.arcana_id, mix_arcana_list_, mix_arcana_data_, mix_depth, PushMixEnd );				
			}
			
			/// <summary>
			/// Completion callback for both animation types. arcana_mix_ is checked first, and
			/// because only one mix runs at a time only the active one is non-null.
			/// </summary>
			private void PushMixEnd( int flag ){
				is_mixing_ = false;
				if( arcana_mix_ != null ){
					GameSystem.scene_controller.PoolDespown( arcana_mix_.transform );
                    arcana_mix_ = null;
	            }else if( equip_mix_ != null ){
                    GameSystem.scene_controller.PoolDespown( equip_mix_.transform );
                    equip_mix_ = null;
	            }
			}
			
			private IEnumerator EquipMix()
	        {
				for(int i = 0; i < mix_equips_.Count; i++)
				{
					CreateEquipMixObject( i );
		            while( is_mixing_ )
					{
						yield return true;
					}
					// After each equipment animation ends, the cached equipment entry takes its
					// stats from the response.
					SetEquipData( i );
				}
				mix_equips_.Clear();
	        }
			
			private void CreateEquipMixObject( int index ){
				is_mixing_ = true;
				Transform temp = GameSystem.scene_controller.PoolObjectCreate ( create_prefabs_.equip_mix );
	            temp.parent = this.transform;
	            temp.localPosition = Vector3.zero;
	            temp.localScale = Vector3.one;
	            equip_mix_ = temp.GetComponent<Academy.Shop.EquipMixid>() ;
				equip_mix_.EquipMixidStart( mix_equips_[index].old_equip, mix_equips_[index].get_equip, mix_equips_[index].user_equip, mix_depth, PushMixEnd );
			}
			
			private void SetEquipData( int index )
			{
                // Expects the cache to already hold an entry with this equipId; ToList()[0] throws
                // if none matches. Only the six stat fields below are copied.
                Academy.Equipment.EquipmentData set_data = AppGameData.temporary.equipment_data_list.Where(eq => eq.equip_id == mix_equips_[index].get_equip.equipId).ToList()[0];
                set_data.agi = mix_equips_[index].user_equip.agility;
                set_data.protection = mix_equips_[index].user_equip.godPower;
                set_data.growth_type = mix_equips_[index].user_equip.growthType;
                set_data.level = mix_equips_[index].user_equip.level;
                set_data.mp = mix_equips_[index].user_equip.mp;
                set_data.propecy = mix_equips_[index].user_equip.predictionPower;
			}

            private void SetNewEquipData( API.UserEquipData set_data )
            {
                // Builds a cache entry for newly received equipment from the response fields.
                Academy.Equipment.EquipmentData equip_data = new Academy.Equipment.EquipmentData();
                equip_data.equip_id = set_data.equipId;
                equip_data.name = set_data.name;
                equip_data.mp = set_data.mp;
                equip_data.propecy = set_data.predictionPower;
                equip_data.protection = set_data.godPower;
                equip_data.agi = set_data.agility;
                equip_data.level = set_data.level;
                equip_data.growth_type = set_data.growthType;
                equip_data.description = set_data.description;
                // Reads decimal digits of equipId, which needs at least 8 digits: digit 0 is sex,
                // digits 1-2 category, digits 3-5 id, digit 7 color, and digit 6 is not read. E.g.
                // 12345678 gives sex 1, category 23, id 456, color 8.
                equip_data.sex = int.Parse(set_data.equipId.ToString().Substring(0, 1));
                equip_data.id = int.Parse(set_data.equipId.ToString().Substring(3, 3));
                equip_data.category = int.Parse(set_data.equipId.ToString().Substring(1, 2));
                equip_data.color = int.Parse(set_data.equipId.ToString().Substring(7, 1));
                AppGameData.temporary.equipment_data_list.Add(equip_data);
            }
		    
		    /// <summary>
		    /// Shown enabled only when active is true and at least one row is unreceived; otherwise
		    /// it gets the disabled sprite and OutLayer.
		    /// </summary>
		    private void SetAllGetButton( bool active ){
				if( item_list_.Exists(( PresentObject ite ) => !ite.is_received) && active ){
			        all_get_button_.ui_sprite.spriteName = all_get_sprite_name + 0;
					all_get_button_.ResetLayer();
                }
                else{
                    all_get_button_.ui_sprite.spriteName = all_get_sprite_name + 2;
					all_get_button_.OutLayer();
                }
            }

            /// <summary>
            /// Drops delegates and references on destruction; pop_button_ is the only field checked
            /// for null first.
            /// </summary>
            private void OnDestroy()
            {

                all_get_button_.SetDelegate(null);


                push_end = null;
                create_prefabs_.present = null;
                create_prefabs_.arcana_mix = null;
                create_prefabs_.equip_mix = null;
                create_prefabs_ = null;
                create_prefabs_ = null;
                list_parent_ = null;
                panel_ = null;
                all_get_button_ = null;
                info_label_ = null;
                api_data_ = null;
                arcana_mix_ = null;
                mix_arcana_data_ = null;
                equip_mix_ = null;
                pop_obj_ = null;
                pop_message_ = null;
                pop_get_item_ = null;
                trxture_set_ = null;

                mix_arcanas_.Clear();
                mix_arcana_list_.Clear();
                mix_equips_.Clear();
                if (pop_button_ != null)
                {
                    pop_button_.DelegateClear();
                    pop_button_ = null;
                }
            }
        }
	}
}
