/*
 * Runs the friend support ("relief") flow in an arcana battle: offer support, play the cut-in,
 * show friend info, and record the choice. status_ is mirrored as an int into
 * battle_environment.support_status, so a resumed battle can restore it by casting back.
 * Preparation wires the buttons and sets the starting status. Hide(Display) starts the cut-in, and
 * Update waits for the effect object to turn off before showing the confirmation and loading the
 * friend icon. Button handlers move status_ between Noce, Await and Called and raise the matching
 * push_ delegate, which the owner must set first.
 */
using UnityEngine;
using CRI;
using Academy.GameData;

namespace Academy
{
	namespace ArcanaBattle
	{
		/// <summary> 救援についての挙動をかく </summary>
		[AddComponentMenu("ArcanaBattle/BattleSupportObject")]
		public class BattleSupportObject : BattleObjectBase
		{
			/// <summary> 救援オブジェクト </summary>
			[System.Serializable]	class ReliefObject
			{
				public Academy.Arcana.ResultArcana				relief_arcana;				//	・　救援アルカナ

				public UI.ButtonTemplate							arcana_select_cancel;		//	・　アルカナ選択界面でのキャンセル用

				public GameObject										support_obj;				//	・　支援確認オブジェクト
																
				public GameObject										support_select_obj;			//	・　支援選択オブジェクト

				public UI.DecisionButton							support_select_ok;			//	・　支援選択用はいボタン
				public UI.DecisionButton							support_select_cancel;		//	・　支援選択用いいえボタン

				public GameObject										support_effect;				//	・　支援演出オブジェクト

				/// <summary> すべてのデリゲートをクリアする </summary>
				public void DelegateClear()
				{
					arcana_select_cancel.DelegateClear();
					support_select_ok.DelegateClear();
					support_select_cancel.DelegateClear();
				}
			}

			/// <summary> 友人キャラオブジェクト </summary>
			[System.Serializable]	class FriendObject
			{
				public UILabel					name;
				public Academy.Common.SpriteNumber level;
				public UILabel					degree;
				public UISprite					message;

			}

			/// <summary> 支援状態の列挙型、数値で記録するからintで受けることも計算できる </summary>
			public enum ReliefStatus
			{
				/// <summary>
				/// Stored as 0, 1 and 2, so a saved support_status of 2 resumes as Called.
				/// </summary>
				Noce = 0	,	Await	,	Called	,
			}

			[SerializeField]	ReliefObject					relief_;				//	・　救援オブジェクト
			
			[SerializeField]	UIPanel							support_ui_panel_;		//	・　支援ボタンレイヤ

			/// <summary> 友人キャラクター情報 </summary>
			[SerializeField]	FriendObject					friend_ui_;				//	・　友人キャラUI表示用

			/// <summary> UIテクスチャアイコン画像 </summary>
			[SerializeField]	CharacterIconBindLoad			icon_bind_;				//	・　写真を突っ込む箱


			/// <summary> レリーフステータス </summary>
			ReliefStatus				status_;					//	・　現在のレリーフ状態

			/// <summary>
			/// After Preparation, true only while Update has seen the cut-in effect active; it is
			/// used to detect the effect finishing.
			/// </summary>
			bool						play_effect_ = true;		//	・　初回起動かどうか

			/// <summary>
			/// Update does nothing unless this is set; PlayEffect sets it and Update clears it when
			/// the cut-in ends.
			/// </summary>
			bool						is_update_;					//	・　アップデートさせるかどうか

		
			/// <summary> 救援請求がすでにされているかどうか </summary>
			public bool					is_called_support
			{	get	{	return status_ == ReliefStatus.Called;	}	}
			
			/// <summary> 救援依頼を呼び出した時に実行するイベント </summary>
			public PushDelegate				push_support_select{ get; set; }

			/// <summary> 救援依頼をキャンセルした時のイベント </summary>
			public PushDelegate				push_support_cansel{ get; set; }

			/// <summary> 救援依頼を拒絶した時に実行するイベント </summary>
			public PushDelegate				push_support_back{ get; set; }

			public PushDelegate push_effect_end
			{ get; set; }

			[SerializeField]
			Common.SetBinderTexture				binder_texture_;

			[SerializeField]	UITexture		icon_texture_;

			[SerializeField]	AndroidBackKey	android_back_key_;

			/// <summary>
			/// Both decision buttons call ReliefSelect and are told apart only by return_flag: 1
			/// for ok, 0 for cancel.
			/// </summary>
			public override void Preparation(ArcanaBattleController in_controller)
			{
				//	基底の関数で、イベントを呼び出す
				base.Preparation(in_controller);

				//	支援ボタン決定時のイベント等
				relief_.support_select_ok.				SetDelegate( ReliefSelect );
				relief_.support_select_cancel.			SetDelegate( ReliefSelect );
				
				//	戻り値フラグを設定
				relief_.support_select_ok.return_flag = 1;
				relief_.support_select_cancel.return_flag = 0;
				
				support_ui_panel_.sortingOrder = 10;

				//	支援の有無を確認
				ReliefSelection();

				//	アルカナ選択画面でのいいえボタンのイベント
				ReliefArcanaSelect();


				play_effect_ = false;

				//	表示上エフェクトは表示しているだけなのでオフにしておく
				relief_.support_effect.SetActive( false );
				
				//---------------------支援情報の取得処理ここから-------------------------
				StartCoroutine( icon_bind_.SetCRI( ()=>{} )  );
				//---------------------支援情報の取得処理ここまで-------------------------

				//	ステータス変化は支援の有無確認の後に入れる
				if( AppGameData.temporary.arcana_battle_container.resume_state >= ArcanaBattleContainer.ResumeState.Production1 )
				{
					status_ = (ReliefStatus)AppGameData.temporary.arcana_battle_container.battle_environment.support_status;
				}
			}
			

			public override void Hide( HideStates hide_status )
			{
				base.Hide( hide_status );
				
				switch( hide_status )
				{
				case HideStates.Display:
					// While shown, the Android back key sends OnClick to the support cancel
					// button, so back acts as declining.
					android_back_key_.SetSendMessageObject(relief_.support_select_cancel.gameObject, "OnClick");
					// Places the black backdrop one depth below the first UI panel so it covers
					// the battle but not this UI.
					GameSystem.fade_controller.BackOn(  UI.FadeController.BackType.kBlack,  0,  ui_panels_[0].depth-1,   0.7f,   0  );

					//	開始 effectは支援を受けるか否かを選択するものでは必ず必要な演出なので、演出描画には必ず呼ぶ
					PlayEffect();

					break;
				case HideStates.Hide:
					android_back_key_.SetSendMessageObject(null, "OnClick");
					GameSystem.fade_controller.BackOff(  UI.FadeController.BackType.kBlack  );

					break;
				}

			}
			
			/// <summary>	救援のキャラ情報を設定する	</summary>
			public void SetFriendData()
			{
				//	表示用のデータ算出
				friend_ui_.name.text	 =	AppGameData.temporary.arcana_battle_container.friend_data.name;
				friend_ui_.level.SetDepth( 13 );
				friend_ui_.level.SetNum(		AppGameData.temporary.arcana_battle_container.friend_data.level);
				friend_ui_.degree.text =	AppGameData.temporary.arcana_battle_container.friend_data.degree;


				string	imposition_string = null;
				
				// Chooses the message sprite from friend connection 0, 1 or 2; any other value,
				// such as 5, uses the same sprite as 2.
				switch( AppGameData.temporary.arcana_battle_container.friend_data.connection )
				{
				case 0:		imposition_string = "btl_hlp_00";		break;	//	知人
				case 1:		imposition_string = "btl_hlp_01";		break;	//	朋友
				case 2:		imposition_string = "btl_hlp_02";		break;	//	親友
				default:	imposition_string = "btl_hlp_02";		break;	//	親友
				}

				friend_ui_.message.spriteName = imposition_string;
			}
			
			/// <summary> 救援を呼んでいま演出中かどうかを返します </summary>
			public bool	CallSupport()
			{	//	状態が	Const.待機	でないとき、サポートアルカナがいない場合は帰って呼ばなかったことを返す
				// Support is used only while status is Await and the support arcana, friend data
				// and is_support flag are all present. Otherwise is_support is cleared so later
				// checks also see no support.
				if(		status_ != ReliefStatus.Await
					||	AppGameData.temporary.arcana_battle_container.battle_support == null
					||	AppGameData.temporary.arcana_battle_container.friend_data == null
					||	AppGameData.temporary.arcana_battle_container.battle_environment.is_support == false  )
				{
					AppGameData.temporary.arcana_battle_container.battle_environment.is_support = false;
					return false;
				}

				//	表示するものを演出だけにするので、確認オブジェクトを消す
				relief_.support_obj.SetActive( false );
				
				status_ = ReliefStatus.Called;
				AppGameData.temporary.arcana_battle_container.battle_environment.support_status = (int)status_;
				return true;
			}


			/// <summary> 演出の再生 </summary>
			public void PlayEffect()
			{
				AtomAudioPlayer.Play("BATTLE_SUPPORT_CUTIN",false,false);	//	SE再生する
				relief_.support_effect.SetActive(true);		//	エフェクトをオンにして始める
				
				// Lets Update watch the effect; nothing here ends it.
				is_update_ = true;
			}
			
			/// <summary> 救援のアルカナ選択終わり </summary>
			public void ArcanaSelectEnd()
			{
				relief_.support_obj.SetActive( false );
				relief_.support_select_obj.SetActive( false );
			}

			/// <summary> 救援のアルカナの情報を設定します。 </summary>
			public void SetSupportArcanaData()
			{
				//	キャンセル隠蔽解除
				relief_.relief_arcana.gameObject.SetActive( true );
	
	
				//	支援のを救援に変更
				relief_.support_select_ok.SetDelegate( ReliefSelect );
				// Rewires both decision buttons to ReliefSelect, the same handler Preparation
				// sets.
				relief_.support_select_cancel.SetDelegate( ReliefSelect );
				
				battle_.player_party.SetArcanaSortOder( 0, true );

				Arcana.BattleArcanaData data = AppGameData.temporary.arcana_battle_container.battle_support;

				if( data != null )
				{
					relief_.relief_arcana.SetParameter( data );
					relief_.relief_arcana.SetFriendArcana( data );
			
					// Runs only when support arcana data exists. The relief card is then left
					// visible but disabled.
					relief_.relief_arcana.ChangeDisplay( -1 );
					relief_.relief_arcana.enabled = false;
				}
			}

			/// <summary> 必要な友人キャラ情報をセットするテクスチャ </summary>
			void LoadFriendIconTexture( string in_icon_id )
			{
				// The loaded texture is applied and sized pixel-perfect once the coroutine calls
				// back.
				binder_texture_.ui_tex = icon_texture_;
				
				StartCoroutine( binder_texture_.LoadTexture( in_icon_id + ".png",delegate(Common.SetBinderTexture p)
				                                         {	p.Apply();		p.ui_tex.MakePixelPerfect();	}		)  );
			}



			/// <summary> 支援を呼び出さないとき呼ばれます </summary>
			void ReliefSelectBack(int flag)
			{
				support_ui_panel_.sortingOrder = 10;
				
				//	元に戻す
				battle_.player_party.SetArcanaSortOder( 0, true );
				relief_.support_obj.SetActive(  true  );
				relief_.support_select_obj.SetActive(  false  );
				
				status_ = ReliefStatus.Noce;
				AppGameData.temporary.arcana_battle_container.battle_environment.support_status = (int)status_;
				
				push_support_back();
			}
			
			/// <summary> 支援アルカナ選択時最終確認界面の 戻る ボタンのイベントとして設定されています </summary>
			void ReliefSelect(int flag)
			{
				 relief_.support_select_obj.SetActive(  false  );

				if( flag == 1 )
				{	//	支援呼び出しを行ったとき
					relief_.support_obj.SetActive(  false  );
					relief_.support_select_obj.SetActive(  true  );

					status_ = ReliefStatus.Called;
					
					AppGameData.temporary.arcana_battle_container.battle_environment.support_status = (int)status_;
					
					push_support_select();
				}
				else
				{	//	おことわりボタンを押されたとき
					status_ = ReliefStatus.Noce;
					AppGameData.temporary.arcana_battle_container.battle_environment.support_status = (int)status_;

					push_support_cansel();
				}
			}


			/// <summary> アルカナバトルの初期支援選択を行う関数 </summary>
			void ReliefSelection()
			{
				//	ここで支援状態の有無を決める
				if( AppGameData.temporary.arcana_battle_container.resume_state < ArcanaBattleContainer.ResumeState.Production1 )
				{
					status_ = ReliefStatus.Await;
					AppGameData.temporary.arcana_battle_container.battle_environment.support_status = (int)status_;
				}
				else
				{
					status_ = (ReliefStatus)AppGameData.temporary.arcana_battle_container.battle_environment.support_status;
				}

			}

			/// <summary> 支援アルカナ選択画面でのキャンセルボタンの構築 </summary>
			void ReliefArcanaSelect()
			{
				//	アルカナ選択画面、支援確認画面でのキャンセルのイベント
				//	遊びを持たせて表示しているアルカナを移動させている、下のほうが見やすいと信じてる。
				if( AppGameData.temporary.arcana_battle_container.battle_environment.reverse == false )
					
					relief_.support_select_obj.transform.localPosition =  new Vector3
						(	relief_.support_select_obj.transform.localPosition.x,
						 	200.0f,
						 	relief_.support_select_obj.transform.localPosition.z
						);
					
				relief_.arcana_select_cancel.SetDelegate( ReliefSelectBack );
				
			}

			/// <summary> アップデート </summary>
			void Update () {
			
				// Waits for the cut-in effect to switch itself off: the first active frame sets
				// play_effect_, and the first inactive frame after that shows the confirmation.
				if( is_update_ == false ) return;

				if( play_effect_ == true && relief_.support_effect.activeSelf == false )
				{
					play_effect_ = false;
					is_update_ = false;
					
					//	表示しているのを影に変える
					relief_.support_obj.SetActive(  true  );
					
					//	イメージのロード処理
					
					//	友人キャラ情報を取得
					Academy.GameData.BattleFriendData	data = AppGameData.temporary.arcana_battle_container.friend_data;
					
					// The icon id is the friend's sex followed by iconSrc; for example, sex 1 and
					// iconSrc "23" load "123.png".
					LoadFriendIconTexture(  data.sex.ToString() + data.iconSrc  );

				}
				else if( relief_.support_effect.activeSelf == true )
				{
					play_effect_ = true;
				}
			
			}

			protected override void OnDestroy() {
				base.OnDestroy();
				
				relief_.DelegateClear();
				relief_ = null;

				support_ui_panel_ = null;

				friend_ui_ = null;
			}
		}
	} //namespace ArcanaBattle
} //namespace Academy
