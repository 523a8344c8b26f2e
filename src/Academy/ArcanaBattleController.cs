/*
 * Runs the arcana battle scene. Initialize builds every battle UI object from serialized prefabs
 * and registers them in object_container and the shared
 * AppGameData.temporary.arcana_battle_container; LoadStartAtlasTexture and InitFileDownLoad then
 * load the atlases, player skills and three Lua scripts. Turns replay from precomputed stacks:
 * ArcanaAction and EndArcanaAction play each skill through skill_manager and call
 * CheckArcanaBattleFinish, which may pause for a support pick and sets battle_finish when the
 * enemy or the whole party reaches zero HP. ProphecyAction previews enemy turns, support callbacks
 * may request a new prophecy, and ChangeScene tears everything down through Final.
 */
using Academy.GameData;
using Academy.Skill;
using Academy.UI;
using API;
using NLua;
using NLua.Exceptions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using CRI;

namespace Academy
{
	namespace ArcanaBattle
	{
		// The battle plays the game-side stacks (AppGameData.temporary.arcana_battle_container),
		// not the API response classes of the same names.
		using BattleTurnStack = Academy.GameData.BattleTurnStack;
		using BattleTurnActionStack = Academy.GameData.BattleTurnActionStack;
		using BattleReactionStack = Academy.GameData.BattleReactionStack;
		using BattleEndStack = Academy.GameData.BattleEndStack;
		using SkillData = Academy.Skill.SkillData;

		/// <summary>
		/// Scene controller for one arcana battle. Its public component properties are the hub the
		/// battle objects reach through Preparation(this) and SetControllerInstance(this), and most
		/// battle state lives in AppGameData.temporary.arcana_battle_container rather than in
		/// fields here.
		/// </summary>
		[AddComponentMenu("ArcanaBattle/ArcanaBattleController")]
		public class ArcanaBattleController : Academy.Common.SceneControllerBase
		{
			// アニメーターの BattleStatus (-1 lose, 0 none, 1 the battle is over, 2 escape):
			// SUMMON leaves the simulation for the actions, RESULT goes to the result with the
			// event result already received, END to the result of a battle resumed after its end.
			public const int STATUS_SUMMON = 1;
			public const int STATUS_RESULT = 3;
			public const int STATUS_END = 4;

			/// <summary>
			/// 編成の位置: the support (friend) arcana follows the four of the party.
			/// </summary>
			public enum BattleMemberPositonType : int
			{
				BATTLE_ARCANA_FRIEND = 4,
			}


			/// <summary>
			/// Simulator created with the controller field. LuaPreCompileExecute points its
			/// Controller_ back here before the Lua scripts run, LuaFileLoad sets its is_Lua flag,
			/// RollBackRepairSkill reads its saved player state, and Final calls its Destroy.
			/// </summary>
			public BattleSimulate simulater {
				get {
					return simulater_;
				}
				set {
					simulater_ = value;
				}
			}
			/// <summary>
			/// Filled only at the end of Initialize from GameSystem.binder, so it reads null until
			/// Initialize has run.
			/// </summary>
			public CRI.BindModule binder {
				get {
					return binder_;
				}
			}

			/// <summary>
			/// Image effects read from the main camera in Initialize. Each one is null when the
			/// camera lacks that component, so callers have to check before use.
			/// </summary>
			public Blur blur { get; private set; }
			public Vortex vortex { get; private set; }
			public MotionBlur motion_bulur { get; private set; }
			public Academy.CustomShader.MonoToneEffect mono_tone { get; private set; }

			/// <summary>
			/// Battle UI objects instantiated in Initialize through CreateObjcet. They are set once
			/// there and nulled in OnDestroy, and Final calls Close on each one that is still
			/// present.
			/// </summary>
			public PlayerCommand player_command { get; private set; }
			public SelectCharaPopup chara_popup { get; private set; }
			public BattleMeter meter { get; private set; }
			public BattleSelectObject battle_select { get; private set; }
			public BattleArcanaSelect arcana_select { get; private set; }
			public ProductionObject production_meter { get; private set; }
			public BattleStartProduction production_battleStart { get; private set; }
			public BattleProphecyObject battle_Prophecy { get; private set; }
			public BattleParty player_party { get; private set; }
			public EnemyArcana enemy_arcana { get; private set; }
			public DamagePopManager damage_pop { get; private set; }
			public ArcanaBattleSkill skill_manager { get; private set; }
			public ArcanaBattleSkillEffect effect_manager { get; private set; }
			public BattleInfomation battle_info { get; private set; }
			public EnemyInfomation enemy_info { get; private set; }
			public BattleContinue battle_continue { get; private set; }
			public BattleCutin battle_cutin { get; private set; }
			public BattleSupportObject battle_support { get; private set; }
			public ResultObject result { get; private set; }
			public BattleReserveList reserve_list { get; private set; }
			/// <summary>
			/// Created only when battle_type is 2 (major battle), so both stay null in every other
			/// battle type.
			/// </summary>
			public MajorInfomation major_info { get; private set; }
			public BattleMajorResult major_result { get; private set; }
			/// <summary>
			/// Two instances of the same movie prefab. The effect player carries the major attack
			/// movie in ProphecyAction and ArcanaAction, and prophecy_skip stops it.
			/// </summary>
			public MoviePlayer movie_player_back{ get; private set; }
			public MoviePlayer movie_player_effect{ get; private set; }
			public DecisionButton screen_button { get; private set; }
			
			/// <summary>
			/// False after Initialize and set true by AutoBattle. While it is true, ArcanaAction
			/// skips the dead check and the rollback repair, and CheckArcanaBattleFinish offers no
			/// support pick.
			/// </summary>
			public bool auto_battle { get; private set; }
			public bool arcana_battle { get; private set; }
            
			/// <summary>
			/// Set by CreateLoseEff and cleared by DeleteLoseEff, which Final also calls.
			/// </summary>
			public GameObject lose_eff{get; private set;}

			/// <summary>
			/// Both are set in CreateTextureLastShot from the ScreenMask object. The round label
			/// methods refresh the panel after they change the text.
			/// </summary>
			private UIRoot _uiroot;
			private UIPanel _uiroot_panel;

			/// <summary>
			/// Looping jingle handle set by CreateWinEff or CreateLoseEff and stopped in Final.
			/// </summary>
			public CriAtomExPlayback loop_se { get; set; }

			public EventBattleSpotLight spot_light {
				get {
					return spot_light_;
				}
			}
			//---------------------------------------------------------------------


			//---------------------------------------------------------------------
			public override void Initialize()
			{
                // Forces normal speed on entry, because AutoBattle raises the scene time scale to
                // 2 and nothing else in this class lowers it.
                GameSystem.scene_manager.SetTimeScale(1.0f);

                // Everything below reads battle_environment from this shared container, so a
                // container that already exists is kept as it is and only a missing one is
                // created.
                if ( AppGameData.temporary.arcana_battle_container == null ) {
					AppGameData.temporary.arcana_battle_container = new ArcanaBattleContainer();
				}

				// The base initialization runs before the pool and the battle objects are built.
				base.Initialize();
				// オブジェクトプールの生成.
				PoolCreate( "ArcanaBattle", gameObject, true );

				// 戦闘系の共通オブジェクトの生成.

				enemy_arcana = CreateObjcet<EnemyArcana>( enemy_arcana_prefab_, GameSystem.ui_root );

				// Creation order matters. CreateObjcet appends to object_container, and the
				// preparation loop further down hands out panel depths in that same order.
				player_command = CreateObjcet<PlayerCommand>( player_command_prefab_, GameSystem.ui_root );

				meter = CreateObjcet<BattleMeter>( meter_prefab_, GameSystem.ui_root );

				battle_select = CreateObjcet<BattleSelectObject>( battle_select_prefab_, GameSystem.ui_root );
				
				arcana_select = CreateObjcet<BattleArcanaSelect>( arcana_select_prefab_, GameSystem.ui_root );

				enemy_info = CreateObjcet<EnemyInfomation>( enemy_info_prefab_, GameSystem.ui_root );

				player_party = CreateObjcet<BattleParty>( battle_party_prefab_, GameSystem.ui_root );

				production_meter = CreateObjcet<ProductionObject>( production_meter_prefab_, GameSystem.ui_root );

				production_battleStart = CreateObjcet<BattleStartProduction>( production_battleStart_prefab_, GameSystem.ui_root );

				battle_Prophecy = CreateObjcet<BattleProphecyObject>( battle_Prophecy_prefab_, GameSystem.ui_root );

				damage_pop = CreateObjcet<DamagePopManager>( damage_pop_prefab_, GameSystem.ui_root );

				skill_manager = CreateObjcet<ArcanaBattleSkill>( skill_manager_prefab_, GameSystem.ui_root );

				effect_manager = CreateObjcet<ArcanaBattleSkillEffect>( effect_manager_prefab_, GameSystem.ui_root );

				battle_info = CreateObjcet<BattleInfomation>( battle_info_prefab_, GameSystem.ui_root );

				battle_continue = CreateObjcet<BattleContinue>( battle_continue_prefab_, GameSystem.ui_root );

				battle_cutin = CreateObjcet<BattleCutin>( battle_cutin_prefab_, GameSystem.ui_root );

				battle_support = CreateObjcet<BattleSupportObject>( battle_support_prefab_, GameSystem.ui_root );

				reserve_list = CreateObjcet<BattleReserveList>( reserve_list_prefab_, GameSystem.ui_root );

				result = CreateObjcet<ResultObject>( result_prefab_, GameSystem.ui_root );

				chara_popup = CreateObjcet<SelectCharaPopup>( chara_popup_prefab_, GameSystem.ui_root );

				// Objects for major battles only (battle_type 2). The info panel is placed at y
				// -37 under the UI root.
				if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 ) {
					major_info = CreateObjcet<MajorInfomation>( major_info_prefab_, GameSystem.ui_root );
					major_info.transform.localPosition = new Vector3( 0, -37.0f, 0.0f );

					major_result = CreateObjcet<BattleMajorResult>( major_result_prefab_, GameSystem.ui_root );
				}

				// The screen button comes from the pool rather than CreateObjcet. It is not in
				// object_container, so it gets no Preparation, no depth and no destroy in Final,
				// and it starts hidden.
				screen_button = PoolObjectCreate( screen_button_prefab_.transform ).GetComponent<DecisionButton>();
				screen_button.transform.parent = GameSystem.ui_root;
				screen_button.gameObject.SetActive( false );

				// The movie players are also outside object_container. Final destroys their game
				// objects separately.
				movie_player_back = (MoviePlayer)Instantiate( movie_player_prefab_ );
				movie_player_back.transform.parent = GameSystem.ui_root;
				movie_player_back.transform.localScale = Vector3.one;

				movie_player_effect = (MoviePlayer)Instantiate( movie_player_prefab_ );
				movie_player_effect.transform.parent = GameSystem.ui_root;
				movie_player_effect.transform.localScale = Vector3.one;


				// Assumes a camera tagged MainCamera exists in the scene. The image effects below
				// are read from that camera.
				camera_ = GameObject.FindWithTag( "MainCamera" ).GetComponent<Camera>();

				blur = camera_.GetComponent<Blur>();
				vortex = camera_.GetComponent<Vortex>();
				motion_bulur = camera_.GetComponent<MotionBlur>();
				mono_tone = camera_.GetComponent<Academy.CustomShader.MonoToneEffect>();

				auto_battle = false;

				// relief_select marks that a support pick is still allowed.
				// CheckArcanaBattleFinish offers support only while it is true and waits until a
				// support callback clears it.
				relief_select = true;
				battle_finish = false;


				// luaの初期化.
				env.LoadCLRPackage();
				
				// 最後の一撃用　ラストアタックマスク作成
				CreateTextureLastShot();

				// Hands the controller to the damage pop manager before the objects are prepared
				// below.
				damage_pop.SetControllerInstance( this );

				// エネミーアルカナにコントローラを登録
				enemy_arcana.SetControllerInstance( this );
				
				// 途中再開
				int resume_state = ArcanaBattleResume.GetState();
				// Any resume state of 1 or more restores the saved battle before the objects are
				// prepared below.
				if ( 1 <= resume_state ) {
					ArcanaBattleResume.BattleLoad();
				}

				// Depths start at 3 and follow creation order. enemy_arcana gets 3, player_command
				// 4, meter 5, and so on. Every registered object is prepared and hidden first.
				int order = 3;
				// ここで座標やオブジェクトのパラメータをセットしている(つまり最初の初期化.
				foreach ( var ob in object_container ) {
					ob.Preparation( this );
					ob.Hide( BattleObjectBase.HideStates.Hide );
					ob.SetPanelDepth( order );
					++order;
				}

				// The enemy is the only object shown right away, after the loop above hid it along
				// with the rest.
				enemy_arcana.SetReverse( AppGameData.temporary.arcana_battle_container.battle_environment.reverse );
				enemy_arcana.SetArcana( AppGameData.temporary.arcana_battle_container.battle_enemy );
				enemy_arcana.Hide( BattleObjectBase.HideStates.Display );

				// Victory is reset for every battle scene, including resumed ones.
				AppGameData.temporary.arcana_battle_container.is_victory = false;

				// Each party card is registered with the container and mirrored when the layout is
				// reversed. The enemy is registered right after.
				foreach ( var arcana in player_party.card_list ) {
					AppGameData.temporary.arcana_battle_container.SetArcanaObject( arcana );
					arcana.SetReverse( AppGameData.temporary.arcana_battle_container.battle_environment.reverse );
				}
				
				AppGameData.temporary.arcana_battle_container.SetArcanaObject( enemy_arcana );

				meter.SetCaptureMeter( AppGameData.temporary.arcana_battle_container.battle_environment.capture );

				// 互換性クラス.
				binder_ = GameSystem.binder;
			}

		    //---------------------------------------------------------------------
			// ロード処理画像
			public IEnumerator LoadStartAtlasTexture()
			{

				// 戦闘系のエフェクト
				Texture2D tex = new Texture2D( 1, 1, TextureFormat.ARGB32, false );

				// Each atlas goes through the same steps. A 1x1 placeholder texture is created,
				// the binder coroutine loads the file bytes into load_files, LoadImage decodes
				// them and resizes the texture to the image, RemoveFile drops the cached bytes,
				// and the texture is assigned to its material. The files load one after another.
				string file_name = TextureList.GetFileName( "BATTLE_EFF" );
				yield return StartCoroutine( GameSystem.binder.LoadFile( this, file_name ) );

				tex.LoadImage( GameSystem.binder.load_files[file_name] );
				GameSystem.binder.RemoveFile( file_name );

				texture_eff = tex;
				material_eff.mainTexture = texture_eff;
				// The effect atlas feeds both the normal material and the gray material.
				material_eff_gray.mainTexture = texture_eff;

				// atlas
				tex = new Texture2D( 1, 1, TextureFormat.ARGB32, false );

				file_name = TextureList.GetFileName( "BATTLE_MAIN" );
				yield return StartCoroutine( GameSystem.binder.LoadFile( this, file_name ) );

				tex.LoadImage( GameSystem.binder.load_files[file_name] );
				GameSystem.binder.RemoveFile( file_name );

				texture_main= tex;
				material_main.mainTexture = texture_main;

				// フェイスカットイン画像
				tex = new Texture2D( 1, 1, TextureFormat.ARGB32, false );

				file_name = TextureList.GetFileName( "BATTLE_START" );
				yield return StartCoroutine( GameSystem.binder.LoadFile( this, file_name ) );

				tex.LoadImage( GameSystem.binder.load_files[file_name] );
				GameSystem.binder.RemoveFile( file_name );

				texture_start = tex;
				material_start.mainTexture = texture_start;

				// 戦闘終了画像
				tex = new Texture2D( 1, 1, TextureFormat.ARGB32, false );

				file_name = TextureList.GetFileName( "BATTLE_END" );
				yield return StartCoroutine( GameSystem.binder.LoadFile( this, file_name ) );

				tex.LoadImage( GameSystem.binder.load_files[file_name] );
				GameSystem.binder.RemoveFile( file_name );

				texture_end = tex;
				material_end.mainTexture = texture_end;

				// 戦闘共通画像
				tex = new Texture2D( 1, 1, TextureFormat.ARGB32, false );

				file_name = TextureList.GetFileName( "BATTLE_COMMON" );
				yield return StartCoroutine( GameSystem.binder.LoadFile( this, file_name ) );

				tex.LoadImage( GameSystem.binder.load_files[file_name] );
				GameSystem.binder.RemoveFile( file_name );

				texture_common = tex;
				material_common.mainTexture = texture_common;

				// アルカナ戦専用の本アトラス画像
				tex = new Texture2D( 1, 1, TextureFormat.ARGB32, false );

				file_name = TextureList.GetFileName( "ARCANA_BOOK" );
				yield return StartCoroutine( GameSystem.binder.LoadFile( this, file_name ) );

				tex.LoadImage( GameSystem.binder.load_files[file_name] );
				GameSystem.binder.RemoveFile( file_name );

				texture_arcana_book = tex;
				material_arcana_book.mainTexture = texture_arcana_book;
				
				// major専用
				if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 ) {
					// The major atlas is loaded only for battle_type 2, so texture_major stays
					// null in other battles. Final and OnDestroy both accept the null.
					tex = new Texture2D( 1, 1, TextureFormat.ARGB32, false );

					file_name = TextureList.GetFileName( "BATTLE_MAJOR" );
					yield return StartCoroutine( GameSystem.binder.LoadFile( this, file_name ) );

					tex.LoadImage( GameSystem.binder.load_files[file_name] );
					GameSystem.binder.RemoveFile( file_name );

					texture_major = tex;
					material_major.mainTexture = texture_major;
				}
				
				/*
				 * マテリアルの参照を外す.
				 */
				material_main = null;
				// After this point the material fields are null, so this coroutine works only once
				// per controller.
				material_eff = null;
				material_eff_gray = null;
				material_start = null;
				material_major = null;
				material_end = null;
				material_common = null;
				material_arcana_book = null;

			}


            //---------------------------------------------------------------------
			// ロード処理画像の破棄

			public void UnLoadStartAtlasTexture()
			{
                // Destroys only the main atlas. Final destroys the other loaded textures.
                if(texture_main != null)
                {
                    UnityEngine.Object.Destroy(texture_main);
                }

			}

			//---------------------------------------------------------------------
			// ロード処理画像
			public IEnumerator LoadEndAtlasTexture()
			{
				// アトラスの切り替えはないので、何もしない
				yield return true;
			}


			//---------------------------------------------------------------------
#region バトルラウンド処理

            public void RoundLabelSet(int cnt)
            {
                // Looks up both objects by name across the whole scene. An existing RoundLabel is
                // destroyed so a fresh label is built under headerAnchor. No label is built when
                // headerAnchor is missing.
                GameObject headerAnchor = GameObject.Find("headerAnchor");
                GameObject RoundLabel = GameObject.Find("RoundLabel");
                if(RoundLabel){
                    Destroy(RoundLabel);
                }
                
                // Example: a count of 0 is shown as 1, and a count of 1200 is shown as 999.
                cnt = Mathf.Clamp( cnt, 1, 999 );
                
                if( headerAnchor ){
                    GameObject clone = new GameObject();
                    clone.name = "RoundLabel";
                    clone.transform.SetParent(headerAnchor.transform);
                    clone.transform.localPosition = new Vector3( 0.0f, -14.0f, 0.0f );
                    clone.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );

                    // A new empty GameObject carries only a Transform, so the label component is
                    // added just below.
                    ui_label_round = clone.GetComponent<UILabel>();
                    if(ui_label_round == null){
                        ui_label_round = clone.AddComponent<UILabel>();
                    }

                    // Major battles with a positive battleActiveCount get a second part. With
                    // round 3 and count 12, the text reads the round text, 3, " / ", the active
                    // text and 12.
                    string add_str_major = string.Empty;
                    if ( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 && AppGameData.temporary.arcana_battle_container.battleActiveCount > 0 ) {
                        add_str_major = " / " +  GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_66" ).text + " " + AppGameData.temporary.arcana_battle_container.battleActiveCount;
                    }

                    ui_label_round.fontSize = 26;
                    ui_label_round.text = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_65" ).text + " " + cnt + add_str_major;
                    ui_label_round.width = 300;
                    ui_label_round.color = Color.white;
                    ui_label_round.fontStyle = FontStyle.BoldAndItalic;
                    ui_label_round.effectStyle = UILabel.Effect.Outline;

                    //---ラベルが画面内に出ない原因がわからない為追加.
                    if( _uiroot_panel ){
                        _uiroot_panel.Refresh();
                    }
                }
            }

            /// <summary>
            /// Advances the round shown on the label. It returns at once when RoundLabelSet has not
            /// built a label yet. Passing false hides the label, which CheckDeadOrAlive does when a
            /// battle ends.
            /// </summary>
            public void RoundLabelUpdate( bool active = true )
            {
                if( ui_label_round == null ) {
                    return;
                }

                ui_label_round.transform.gameObject.SetActive( active );

                // During prophecy playback the round numbers and the text stay frozen. Otherwise
                // battle_round always advances, and battle_round_counter_ advances only for a
                // visible label. Both are held to 1..999, so 999 stays 999.
                if ( false == AppGameData.temporary.arcana_battle_container.prophecy_play ) {
                    AppGameData.temporary.arcana_battle_container.battle_environment.battle_round++;
                    AppGameData.temporary.arcana_battle_container.battle_environment.battle_round = Mathf.Clamp( AppGameData.temporary.arcana_battle_container.battle_environment.battle_round, 1, 999 );
                    if ( active ) {
                        AppGameData.temporary.arcana_battle_container.battle_environment.battle_round_counter_++;
                        AppGameData.temporary.arcana_battle_container.battle_environment.battle_round_counter_ = Mathf.Clamp( AppGameData.temporary.arcana_battle_container.battle_environment.battle_round_counter_, 1, 999 );
                    }

                    string add_str_major = string.Empty;
                    if ( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 && AppGameData.temporary.arcana_battle_container.battleActiveCount > 0 ) {
                        add_str_major = " / " +  GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_66" ).text + " " + AppGameData.temporary.arcana_battle_container.battleActiveCount;
                    }

                    // The text is rebuilt from battle_round, not from the count first given to
                    // RoundLabelSet.
                    ui_label_round.text = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_65" ).text + " " + AppGameData.temporary.arcana_battle_container.battle_environment.battle_round + add_str_major;

                    //---ラベルが画面内に出ない原因がわからない為追加.
                    if( _uiroot_panel ){
                        _uiroot_panel.Refresh();
                    }
                }

            }
#endregion

			//--------------------------------------------------------------------
			// skillファイルプリコンパイル
			private IEnumerator LuaPreCompileExecute() {

				// Gathers the player's skills, prepares their data, wires the controller into the
				// static classes the scripts use, and then runs the three Lua scripts, in that
				// order.
				in_directory_path = CRI.BindModule.installTargetPath;
                
				// Below resume state 2 the skill list is rebuilt from user data plus the
				// environment's skills. From state 2 up, the pcskills list already held is reused.
				if ( AppGameData.temporary.arcana_battle_container.resume_state < 2 ) {
					// プレーヤー技追加
					pcskills = UserDataManager.GetSkills();
					pcskills.AddRange( AppGameData.temporary.arcana_battle_container.battle_environment.player_skills );
				}

				// List<int>.Remove drops the first entry whose value is 1, not the element at
				// index 1.
				pcskills.Remove( 1 );
				
				// Item skills are appended to pcskills here, so they also get SetSkillData below.
				PlayerItemInitSet();
				
				// 技の詳細情報設定
				for ( int i = 0; i < pcskills.Count; i++ ) {
					// Skill data loads one skill at a time. Each SetSkillData coroutine finishes
					// before the next one starts.
					yield return StartCoroutine( skill_manager.SetSkillData( pcskills[i] ) );
				}

				player_command.SetPlayerSkillData( pcskills );
				// The static controller references must be set before the scripts below run.
				ArcanaProperty.Controller_ = this;
				Academy.Skill.SkillManager.Controller_ = this;
				simulater_.Controller_ = this;

				// ArcanaProperty's script runs first and also calls ArcanaProperty.Initialize. The
				// skill manager script runs next, then the simulation script.
				yield return StartCoroutine( ArcanaPropertyLuaPreCompile() );
				yield return StartCoroutine( SkillManagerLuaPreCompile() );
				yield return StartCoroutine( SimulateLuaPreCompile() );
			}

	        /// <summary>
	        /// Prepares player item skills. Every skill_data entry with id 10001 or above is first
	        /// marked as a player item with count 0, and the items held in the container then
	        /// supply the real counts.
	        /// </summary>
	        private void PlayerItemInitSet() {
	            // skill_dataのplayerItem初期設定
	            for ( int i = 0; i < AppGameData.temporary.skill_data.Count; i++ ) {
	                if ( 10001 <= AppGameData.temporary.skill_data[i].id ) {
	                    AppGameData.temporary.skill_data[i].playerItem = true;
	                    AppGameData.temporary.skill_data[i].playerItemCount = 0;
	                }
	            }


				// arcana_battle_container.skillItem の設定
				// アルカナ戦　アイテム使用　個数　設定
				// arcana_battle_container.skillItem が セットされていない時のみ実行

				if ( AppGameData.temporary.arcana_battle_container.skillItem.Count <= 0 && AppGameData.temporary.skillItem.Count > ( 0 ) ) {
					// The temporary item list is copied only while the container list is still
					// empty. A list already in the container is kept and is not duplicated on a
					// second call.
					for ( int i = 0; i < AppGameData.temporary.skillItem.Count; i++ ) {
						ArcanaBattleContainer.SkillItem si = new ArcanaBattleContainer.SkillItem();
						si.itemId = AppGameData.temporary.skillItem[i].itemId;
						si.quantity = AppGameData.temporary.skillItem[i].quantity;
						si.skillId = AppGameData.temporary.skillItem[i].skillId;
						si.use = AppGameData.temporary.skillItem[i].use;
						AppGameData.temporary.arcana_battle_container.skillItem.Add( si );
					}
				}

	            Debug.Log( "==========> コントローラ skillItem Count:" + AppGameData.temporary.arcana_battle_container.skillItem.Count );

	            // アルカナ戦　アイテム使用
	            if ( AppGameData.temporary.arcana_battle_container.skillItem != null && 0 < AppGameData.temporary.arcana_battle_container.skillItem.Count ) {
	                int skillid = 0;
	                int index = 0;
	                // Handles each container item whose skill id is 10001 or above and exists in
	                // skill_data. The id is added to pcskills once, and the skill_data entry takes
	                // the item quantity. For example, an item with skillId 10005 and quantity 3
	                // sets playerItemCount 3 on entry 10005.
	                for ( int i = 0; i < AppGameData.temporary.arcana_battle_container.skillItem.Count; i++ ) {
	                    // skillid < 10001 の技は、無視する
	                    skillid = AppGameData.temporary.arcana_battle_container.skillItem[i].skillId;
	                    if ( 10001 > skillid ) {
	                        continue;
	                    }

	                    if ( AppGameData.temporary.skill_data.Exists( s => s.id == skillid ) ) {
	                        // Takes the first skill_data entry with this id.
	                        SkillData si = AppGameData.temporary.skill_data.Where( s => s.id == skillid ).ToArray()[0];
	                        index = AppGameData.temporary.skill_data.IndexOf( si );
	                        if ( AppGameData.temporary.skill_data.Count > index ) {
	                            if ( pcskills.Exists( a => a == skillid ) == false ) {
	                                pcskills.Add( skillid );
	                            }

	                            AppGameData.temporary.skill_data[index].playerItem = true;
	                            AppGameData.temporary.skill_data[index].playerItemCount = AppGameData.temporary.arcana_battle_container.skillItem[i].quantity;
	                        }
	                    }

	                }
	            }
	        }

			/// <summary>
			/// Tears down the battle objects. ChangeScene calls it after stopping audio and closing
			/// the container, and base.Final runs first.
			/// </summary>
			public override void Final()
			{
				base.Final();

				loop_se.Stop();

				// フレームによってはnullの可能性があるので削除処理する.
				object_container = object_container.Where( ob => ob != null ).ToList();

				// Each remaining object gets DestroyStanby before its component is destroyed.
				foreach( var ob in object_container ) {
					ob.DestroyStanby();
					Destroy( ob );
				}
				object_container.Clear();

				if ( movie_player_back != null ) {
					Destroy( movie_player_back.gameObject );
				}
				if ( movie_player_effect != null ) {
					Destroy( movie_player_effect.gameObject );
				}

				// The Lua state is disposed here, and OnDestroy then drops the reference.
				if( env != null ) {
					env.Dispose();
				}
				object_container.Clear();
				pcskills.Clear();

				// The simulation is torn down before the UI objects are closed.
				if( simulater_ != null ) {
					simulater_.Destroy();
				}

				// オブジェクトのDestroyを呼んで親子関係、参照を削除
				if( enemy_arcana != null ) {
					// Close is called through the properties even though object_container was
					// already cleared. Each property stays set until OnDestroy.
					enemy_arcana.Close();
				}
				if( player_command != null ) {
					player_command.Close();
				}
				if( meter != null ) {
					meter.Close();
				}
				if( battle_select != null ) {
					battle_select.Close();
				}
				if( arcana_select != null ) {
					arcana_select.Close();
				}
				if( enemy_info != null ) {
					enemy_info.Close();
				}
				if( player_party != null ) {
					player_party.Close();
				}
				if( production_meter != null ) {
					production_meter.Close();	
				}
				if( production_battleStart != null ) {
					production_battleStart.Close();
				}
				if( battle_Prophecy != null ) {
					battle_Prophecy.Close();
				}
				if( damage_pop != null ) {
					damage_pop.Close();
				}
				if( skill_manager != null ) {
					skill_manager.Close();
				}
				if( effect_manager != null ) {
					effect_manager.Close();
				}
				if( battle_info != null ) {
					battle_info.Close();
				}
				if( battle_continue != null ) {
					battle_continue.Close();
				}
				if( battle_cutin != null ) {
					battle_cutin.Close();
				}
				if( battle_support != null ) {
					battle_support.Close();
				}
				if( reserve_list != null ) {
					reserve_list.Close();
				}
				if( result != null ) {
					result.Close();
				}
				if( chara_popup != null ) {
					chara_popup.Close();
				}

                // Removes the lose effect and restores the enemy panel's alpha if a loss was
                // shown.
                DeleteLoseEff();

                // アルカナ戦のアトラスを削除する.
                // @ 戦闘から戻ってもプールは消えていないので.
                if( texture_main != null ) {
                    UnityEngine.Object.Destroy( texture_main );
                }

                // エフェクトのアトラスを削除する.
                // @ プールオブジェクトは存在しているので.
                if( texture_eff != null ) {
                    UnityEngine.Object.Destroy( texture_eff );
                }
		
				// texture_major is loaded only in major battles, so it may be null here.
				if ( texture_major != null ) {
					UnityEngine.Object.Destroy( texture_major );
				}

				// 演出系の破棄.
				if ( texture_start != null ) {
					UnityEngine.Object.Destroy( texture_start );
				}
				if ( texture_end != null ) {
					UnityEngine.Object.Destroy( texture_end );
				}
				if ( texture_common != null ) {
					UnityEngine.Object.Destroy( texture_common );
				}
				if ( texture_arcana_book != null ) {
					UnityEngine.Object.Destroy( texture_arcana_book );
				}
			}


			//--------------------------------------------------------------------
			public IEnumerator ProphecyAction( BattleTurnActionStack turn_action_stack, bool nope = false ) {
				// Plays back a prophecy preview of one enemy action. A null stack means there is
				// nothing to predict: the dead-prophecy info for id 4 is shown and the coroutine
				// waits up to one second, then ends. Stacks for any id other than 4 are ignored.
				if( turn_action_stack == null && AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 && AppGameData.temporary.arcana_battle_container.battle_environment.is_win == true) {
					battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
					battle_info.Hide(BattleObjectBase.HideStates.MoveDisplay);
					battle_info.SetProphecySkillInfomationOfDead(4);

					if( false == AppGameData.temporary.arcana_battle_container.prophecy_skip ) {
						// Waits in five steps of 0.2 s, one second in all. prophecy_skip is
						// checked before each step, so a skip ends the wait early.
						for( int i = 0 ; i < 5 ; i++ ) {
							if( true == AppGameData.temporary.arcana_battle_container.prophecy_skip ) {
								break;
							}
							yield return new WaitForSeconds( 0.2f );
						}
					}
					yield break;
				}
				else if( turn_action_stack == null ) {
					battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
					battle_info.Hide(BattleObjectBase.HideStates.MoveDisplay);
					battle_info.SetProphecySkillInfomationOfDead(4);

					if( false == AppGameData.temporary.arcana_battle_container.prophecy_skip ) {
						for( int i = 0 ; i < 5 ; i++ ) {
							if( true == AppGameData.temporary.arcana_battle_container.prophecy_skip ) {
								break;
							}
							yield return new WaitForSeconds( 0.2f );
						}
					}
					yield break;
				}
				else if( turn_action_stack.id != 4 ) {
					//予言の巻以外は表示しない.
					yield break;
				}

				// Holds the ids that were already given a status message during this call.
				List<int> is_messages_ctrl = new List<int>();

				//毒、状態異常表示.
				if( turn_action_stack.receive_skill_type.Exists( s => s == 5 ) ||
				    turn_action_stack.receive_skill_type.Exists( s => s == 7 ) ||
				    turn_action_stack.receive_skill_type.Exists( s => s == 6 ) ||
				    turn_action_stack.receive_skill_type.Exists( s => s == 44 ) ||
				    turn_action_stack.receive_skill_type.Exists( s => s == 45 ) ) {

					//すでに情報表示している対象の場合は、ここでは表示しない.
					if( is_messages_ctrl.ToList().Where( s => s == turn_action_stack.id ).ToList().Count > 0 ) {
						//すでに情報表示している対象
						yield break;
					}

					//状態異常の情報表示
					battle_info.Hide( BattleObjectBase.HideStates.MoveHide );
					// Shows the enemy's ailment message, redraws the enemy and waits up to one
					// second, the same way as above.
					battle_info.Hide( BattleObjectBase.HideStates.MoveDisplay );
					battle_info.SetAbnormalStatusInfomation( turn_action_stack.receive_skill_type, turn_action_stack.id );
					AppGameData.temporary.arcana_battle_container.arcana_objects[turn_action_stack.id].RefreshDisplay();
					is_messages_ctrl.Add( turn_action_stack.id );

					if( false == AppGameData.temporary.arcana_battle_container.prophecy_skip ) {
						for( int i = 0 ; i < 5 ; i++ ) {
							if( true == AppGameData.temporary.arcana_battle_container.prophecy_skip ) {
								break;
							}
							yield return new WaitForSeconds( 0.2f );
						}
					}
				}
				//敵や自分が攻撃されて技が発動しない場合用.
				else if( turn_action_stack.skills.Count == 0 && turn_action_stack.receive_skill_type.Count > 0 ) {

					// When the enemy has no skills but did receive effects, only type 8 gets a
					// status message.
					if( turn_action_stack.receive_skill_type.Exists( s => s == 8 ) ) {
						//状態異常の情報表示
						battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
						battle_info.Hide(BattleObjectBase.HideStates.MoveDisplay);
						battle_info.SetAbnormalStatusInfomation(turn_action_stack.receive_skill_type, turn_action_stack.id);
						AppGameData.temporary.arcana_battle_container.arcana_objects[turn_action_stack.id].RefreshDisplay();
						is_messages_ctrl.Add(turn_action_stack.id);

						if( false == AppGameData.temporary.arcana_battle_container.prophecy_skip ) {
							for( int i = 0 ; i < 5 ; i++ ) {
								if( true == AppGameData.temporary.arcana_battle_container.prophecy_skip ) {
									break;
								}
								yield return new WaitForSeconds( 0.2f );
							}
						}
					}
				}

				//特殊(アルカナ)技発動表示.
				if ( 0 < turn_action_stack.skills.Count &&
				    turn_action_stack.skills[0].use_special_skill == true ) {

					// If the first skill is flagged use_special_skill, the special-skill banner is
					// shown before any skill replays.
					battle_info.Hide( BattleObjectBase.HideStates.MoveHide );
					battle_info.Hide( BattleObjectBase.HideStates.MoveDisplay );
					battle_info.SetArcanaSpecialSkillInfomation( turn_action_stack.id );

					if( false == AppGameData.temporary.arcana_battle_container.prophecy_skip ) {
						for( int i = 0 ; i < 5 ; i++ ) {
							if( true == AppGameData.temporary.arcana_battle_container.prophecy_skip ) {
								break;
							}
							yield return new WaitForSeconds( 0.2f );
						}
					}
				}

				// Reused for each reaction's list of display types.
				List<int> skills = new List<int>();
				foreach ( var skill_stack in turn_action_stack.skills ) {

					if( AppGameData.temporary.arcana_battle_container.prophecy_skip ) {
						prophecy_skip();
						yield break;
					}

					if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 &&
					   turn_action_stack.id == 4 &&
					   SkillManager.GetSkillData( skill_stack.actions[0].skill_id ).type != 1 ) {

						// Major battles only. For each enemy skill whose first action is not type
						// 1, the enemy's effect movie plays one depth below the enemy panel. When
						// SetFile returns false, the movie and its wait are skipped.
						string major_attack_movie = AppGameData.temporary.arcana_battle_container.battle_enemy.effect_movie;
						if ( movie_player_effect.SetFile( null, Path.Combine( CRI.BindModule.installTargetPath, major_attack_movie ), CriManaPlayer.SetMode.New ) ) {
							movie_player_effect.SetPanelDepth( enemy_arcana.main_panel_depth - 1 );
							movie_player_effect.Prepare( false );
							movie_player_effect.Play();
							movie_player_effect.SetReverse( false, false );

							// 再生開始まで待機.
							while( movie_player_effect.status != CriManaPlayer.Status.Playing ) {
								// Polls every frame until playback starts. Only then is the player
								// made visible and the configured major_attack_wait applied.
								yield return new WaitForEndOfFrame();
							}
							movie_player_effect.Hide( false );

							// 演出ウェイト.
							yield return new WaitForSeconds( AppGameData.temporary.arcana_battle_container.battle_environment.major_attack_wait );

						}
					}//映像が存在しない名前だった場合は何もしない.


					foreach ( var action in skill_stack.actions ) {

						// Skip is checked before and after each action. prophecy_skip stops any
						// running movie before the coroutine ends.
						if( AppGameData.temporary.arcana_battle_container.prophecy_skip ) {
							prophecy_skip();
							yield break;
						}

						// A type 46 action is replayed only when it has exactly one reaction and
						// that target has temp HP 0 or below. The target then becomes the acting
						// id. Any other type 46 action is skipped.
						int action_id = turn_action_stack.id;
						if( action_id == 4 && SkillManager.GetSkillData( action.skill_id ).type == 46 ) {

							if( action.reactions.Count == 1 ) {
								if( AppGameData.temporary.arcana_battle_container.arcana_objects[action.reactions[0].id].parameter != null && AppGameData.temporary.arcana_battle_container.arcana_objects[action.reactions[0].id].parameter.GetTempHp() <= 0 ) {
									action_id = action.reactions[0].id;
								}
								else {
									continue;
								}
							}
							else {
								continue;
							}

						}

						// Each action replays fully before the next one starts.
						yield return StartCoroutine( skill_manager.PlaySkill( action.skill_id, action_id, action.reactions.ToArray(), turn_action_stack.receive_skill_type ) );

						if( AppGameData.temporary.arcana_battle_container.prophecy_skip ) {
							prophecy_skip();
							yield break;
						}


						// Only reactions with ids below 5 (party and enemy) update their display.
						foreach ( var reaction in action.reactions ) {
							//味方は予言の巻にはいない.
							if( reaction.id >= 5 ) {
							}
							else {
								//状態表示系の付与.

								skills = new List<int>();
								// Display types start from the reaction's receive types. With nope
								// set, the target's current t_receive_skills types are appended,
								// so reaction {5} and current {7} give {5, 7}.
								for( int i = 0 ; i < reaction.receive_skill_type.Count ; i++ ) {
									skills.Add( reaction.receive_skill_type[i] );
								}

								if( nope == true ) {
									for( int i = 0 ; i < AppGameData.temporary.arcana_battle_container.arcana_params[reaction.id].t_receive_skills.Count ; i++ ) {
										skills.Add( AppGameData.temporary.arcana_battle_container.arcana_params[reaction.id].t_receive_skills[i].type );
									}
								}

								//技発動後の状態のみ書き換え(HPとかは現在を表示させるため).
								if( reaction.id == 4 ) {
									// The enemy uses the prophecy-specific status change, and
									// party members use SetDisplayOnlyStatus.
									AppGameData.temporary.arcana_battle_container.arcana_objects[reaction.id].ChangeDisplayStatusProphecy( skills );
								}
								else {
									AppGameData.temporary.arcana_battle_container.arcana_objects[reaction.id].SetDisplayOnlyStatus( skills );
								}
							}
						}

					}

					// In major battles the next skill waits for the effect movie to finish. A skip
					// still ends the wait.
					while ( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 && movie_player_effect.status == CriManaPlayer.Status.Playing ) {
						if( AppGameData.temporary.arcana_battle_container.prophecy_skip ) {
							prophecy_skip();
							yield break;
						}

						yield return true;
					}

				}
			}
			/// <summary>
			/// Stops and hides the effect movie only while it is playing. Any other state is left
			/// untouched.
			/// </summary>
			private void prophecy_skip() {
				if( movie_player_effect.status == CriManaPlayer.Status.Playing ) {
					movie_player_effect.Stop();
					movie_player_effect.Hide( true );
				}
			}

			/// <summary>
			/// Revives every party card after a continue. The resuscitation effect plays for 2.0 s
			/// on each card whose object is active, and arcana.Continue runs for every card.
			/// battle_finish is cleared so turn replay can go on.
			/// </summary>
			public void Continue()
			{
                foreach(var arcana in player_party.card_list)
                {
                    // 復活時のエフェクトは瀕死の時にだけ出したい
                    if (arcana.gameObject.activeSelf) effect_manager.BattleEffectPlay("ef_battle_resuscitation_00", arcana.parameter.battle_id, true, 2.0f, false);
                    arcana.Continue();
                }

				battle_finish = false;
			}

			/// <summary>
			/// id is an index into player_party.card_list. Like Continue, this clears
			/// battle_finish.
			/// </summary>
			public void Survival( int id)
			{
				player_party.card_list[id].Survival();
				battle_finish = false;
			}

			/// <summary>
			/// Replays a list of precomputed turns at double speed: each turn's actions, then its
			/// end-of-turn stack. It stops after whichever step sets battle_finish, so later turns
			/// never play. In this class only Initialize resets the time scale.
			/// </summary>
			public IEnumerator AutoBattle( List<BattleTurnStack> battle_stack )
			{
                GameSystem.scene_manager.SetTimeScale(2.0f);           
				auto_battle = true;
				
				foreach ( var turn_data in battle_stack ) {
					// 自分の行動

					yield return StartCoroutine( ArcanaAction( turn_data.action_stack ) );

					if ( battle_finish ) {
						yield break;
					}

					// ターンの終了処理

					yield return StartCoroutine( EndArcanaAction( turn_data.end_stack, turn_data ) );

					if ( battle_finish ) {
						yield break;
					}
				}

			}

			/// <summary>
			/// Runs after each action and each end-of-turn entry, and does nothing while
			/// is_survival is set or the action is not a skill's last. Otherwise, if support is
			/// still allowed, the battle is not automatic and some card with an arcana has temp HP
			/// 0 or below, the support pick is offered and awaited before the defeat check.
			/// </summary>
			public IEnumerator CheckArcanaBattleFinish( List<BattleTurnActionStack> action_stack, bool skill_last = true )
			{
				// モーション中,技の最後の発動でなければ何もしない
				if ( is_survival || !skill_last ) {
					yield return true;
				} else {

					if( relief_select && !auto_battle ) {
						if ( player_party.card_list.Where( arcana => arcana.arcana != null ).Where( p => p.parameter.GetTempHp() <= 0 ).Count() > 0 ) {
						
							// When support cannot be called, or this is a rollback turn, no
							// selection is shown and the death check runs at once. It runs again
							// below, where it returns early if battle_finish is already set.
							if( !battle_support.CallSupport() || is_rollback ) {
								yield return StartCoroutine( CheckDeadOrAlive() );
							}
							else {
						     	if ( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 ) {
									// Clears the cancel flag from any earlier offer.
									// PushSupportCansel sets it again if the player declines.
									AppGameData.temporary.arcana_battle_container.BigArcanaBattleSupportCancel = false;
								}

						     	// A 2 s pause comes before the selection appears.
						     	yield return new WaitForSeconds(2.0f);

						     	battle_info.Hide( BattleObjectBase.HideStates.MoveDisplay );
						     	battle_info.Hide( BattleObjectBase.HideStates.MoveHide );
						     	// These callbacks decide how the wait ends. PushArcanaSelectEnd
						     	// and PushSupportCansel clear relief_select. PushSupportBack only
						     	// removes the card icons, so the wait goes on.
						     	battle_support.push_support_select = PushSupportSelect;
						     	battle_support.push_effect_end = PushArcanaSelectEnd;
						     	battle_support.push_support_cansel = PushSupportCansel;
						     	battle_support.push_support_back = PushSupportBack;
						     	battle_support.Hide( BattleObjectBase.HideStates.Display );
						     	// Polls once per frame with no timeout, so one of the callbacks
						     	// has to clear relief_select.
						     	while( relief_select ) {
						     		yield return null;
						     	}
						     	battle_support.Hide( BattleObjectBase.HideStates.Hide );
							}
						}
					}

					yield return StartCoroutine( CheckDeadOrAlive() );

				}

			}

			/// <summary>
			/// Sets battle_finish when either side is defeated, and checks the enemy first, so when
			/// both the enemy and the whole party are at 0 the enemy branch runs. The winning
			/// side's temp HP is copied into its current_hp.
			/// </summary>
			IEnumerator CheckDeadOrAlive()
			{

				if ( battle_finish ) {
					yield break;
				}

				if ( enemy_arcana.parameter.GetTempHp() <= 0 ) {
					for ( int i = 0; i < player_party.card_list.Count; ++i ) {
						if ( player_party.card_list[i] == null ) {
							continue;
						}
						player_party.card_list[i].parameter.current_hp = player_party.card_list[i].parameter.GetTempHp();
					}
					enemy_arcana.ActiveSkillMaxIcon( false );

					// ラストショット発動時は、余韻を持たせる
					float wait_time = 0.0f;
					// During a last shot, waits up to lastshot_waittime of scaled time. At the
					// default 1.25 and time scale 2, that is about 0.625 s of real time.
					while ( is_lastshot && wait_time < lastshot_waittime ) {
						wait_time += Time.deltaTime;
						yield return true;
					}

					// Hides the label. battle_round still advances outside prophecy playback, but
					// battle_round_counter_ does not.
					RoundLabelUpdate( false );

					battle_finish = true;
					yield break;
				}

				// Holds how many cards still have temp HP above 0. Zero means the party lost.
				int player_arcana_die_cnt = player_party.card_list.Where( p => p.parameter.GetTempHp() > 0 ).Count();
				if ( player_arcana_die_cnt <= 0 ) {
					enemy_arcana.parameter.current_hp = enemy_arcana.parameter.GetTempHp();
					RoundLabelUpdate( false );
					battle_finish = true;
					yield break;
				}

				yield break;
			}

			/// <summary>
			/// Convenience overload that replays the actions with a new empty BattleTurnStack, so
			/// is_rollback takes that object's default.
			/// </summary>
			public IEnumerator ArcanaAction( List<BattleTurnActionStack> action_stack)
			{

				BattleTurnStack turn_stack = new BattleTurnStack();

				yield return StartCoroutine( ArcanaAction( action_stack, turn_stack ) );
			}

			/// <summary>
			/// Replays one turn's actions in order for ids 0-3 (party), 4 (enemy) and 5 (player).
			/// It may show status or special messages, handle player item skills, play the major
			/// attack movie, replay each action through skill_manager, apply rollback and barrier
			/// updates, and check for the end after every action. It stops once battle_finish is
			/// set.
			/// </summary>
			public IEnumerator ArcanaAction( List<BattleTurnActionStack> action_stack, BattleTurnStack turn_stack )
			{
				// Holds the ids that already showed a status message this turn. Each id gets at
				// most one.
				List<int> is_messages_ctrl = new List<int>();

				// The rollback state comes from the turn. use_rollback lets the rollback repair
				// run at most once per call.
				is_rollback = turn_stack.is_rollback;
				bool use_rollback = false;

				// Reset at the start of every turn, so a last strike from an earlier turn does not
				// hold back this turn's finish checks.
				is_survival = false;
				foreach ( var action_data in action_stack ) {

					bool is_die = false;

					// The dead check is skipped in auto battle, where is_die stays false for every
					// id.
					if ( action_data.id < 5 && auto_battle == false ) {

						is_die = AppGameData.temporary.arcana_battle_container.arcana_params[action_data.id].IsDie();

						if ( is_die ) {
							// Receiving type 46 keeps a dead actor in play, so its actions still
							// replay.
							if ( action_data.receive_skill_type.Exists( x => x == 46 ) ) {
								is_die = false;
							}
						}
					}

					// Resume state 4 replays nothing. It goes straight to the finish check and
					// ends the coroutine.
					if ( AppGameData.temporary.arcana_battle_container.resume_state == 4 ) {
						yield return StartCoroutine( CheckArcanaBattleFinish( action_stack ) );	
						yield break;
					}

					//毒、状態異常表示.
					if( false == is_die ) {
						// Actors with ids below 5 that carry any of these receive types (the same
						// ailment set ProphecyAction uses) show one ailment message and update
						// their statuses. Their skills are then skipped for this turn.
						if( action_data.receive_skill_type.Exists( s => s == 5 ) ||
						    action_data.receive_skill_type.Exists( s => s == 7 ) ||
						    action_data.receive_skill_type.Exists( s => s == 6 ) ||
						    action_data.receive_skill_type.Exists( s => s == 44 ) ||
						    action_data.receive_skill_type.Exists( s => s == 45 ) ) {
							
							if( action_data.id < 5 ) {
								
								//すでに情報表示している対象の場合は、ここでは表示しない.
								if( is_messages_ctrl.ToList().Where( s => s == action_data.id ).ToList().Count > 0 ) {
									//すでに情報表示している対象
								}
								else {
									//状態異常の情報表示
									battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
									battle_info.Hide(BattleObjectBase.HideStates.MoveDisplay);
									battle_info.SetAbnormalStatusInfomation( action_data.receive_skill_type, action_data.id );
									AppGameData.temporary.arcana_battle_container.arcana_objects[action_data.id].RefreshDisplay();
									is_messages_ctrl.Add( action_data.id );
									yield return new WaitForSeconds(1.0f);
								}

								//状態表示系の付与.
								TurnUpdateReceiveSkills( action_data );

								continue;
							}
						}
					}

					//行動は存在しないが、敵から攻撃を受けているため確認する
					if ( action_data.id < 5 && !is_die ) {
						// An actor with no skill, no action in its first skill, or no reaction in
						// its first action does nothing this turn. A received type 8 gets one
						// message, then the statuses update and the actor is skipped.
						if ( action_data.skills.Count == 0 || action_data.skills[0].actions.Count == 0 || action_data.skills[0].actions[0].reactions.Count == 0 ) {
							if ( action_data.receive_skill_type.Count > 0 ) {
								if ( action_data.receive_skill_type.Exists( s => s == 8 ) ) {

									//すでに情報表示している対象の場合は、ここでは表示しない.
									if( is_messages_ctrl.ToList().Where( s => s == action_data.id ).ToList().Count > 0 ) {
										//すでに情報表示している対象
									} else {
										battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
										battle_info.Hide(BattleObjectBase.HideStates.MoveDisplay);
										battle_info.SetAbnormalStatusInfomation(action_data.receive_skill_type, action_data.id);
										AppGameData.temporary.arcana_battle_container.arcana_objects[action_data.id].RefreshDisplay();
										is_messages_ctrl.Add(action_data.id);
										yield return new WaitForSeconds(1.0f);
									}

								}
							}
							TurnUpdateReceiveSkills( action_data );
							continue;
						}
					}

					// プレイヤーのMP回復表示
					if ( action_data.id == 5 ) {
						// Player entry with type 32. Pending MP recovery is added with a message
						// only while no rollback item id is set; otherwise only the statuses
						// update. In both cases the player's skills are not replayed.
						if ( action_data.receive_skill_type.Exists( s => s == 32 ) ) {
							if ( AppGameData.temporary.arcana_battle_container.player_mp_recovery > 0 && AppGameData.temporary.arcana_battle_container.playerItemRollBackSkillID == 0 ) {
								battle_info.Hide( BattleObjectBase.HideStates.MoveHide );
								battle_info.Hide( BattleObjectBase.HideStates.MoveDisplay );
								battle_info.SetPlayerWatchMessage();
								player_command.AddMp( AppGameData.temporary.arcana_battle_container.player_mp_recovery );
								AppGameData.temporary.arcana_battle_container.player_mp_recovery = 0;
								yield return new WaitForSeconds( 1.0f );
								continue;
							}
							TurnUpdateReceiveSkills( action_data );
							continue;
						}
					}

					// 敵の秘技発動表示
					if ( action_data.id == 4 && action_data.skills.Count > 0 ) {
						// The enemy's special banner shows when any skill is flagged
						// use_special_skill or any action has skill_num 6. After a one-second
						// wait, UseSkill is called on the enemy.
						bool is_special = false;
						foreach ( var skill in action_data.skills ) {
							if ( skill.use_special_skill ) {
								is_special = true;
								break;
							}
							foreach ( var action in skill.actions ) {
								if ( action.skill_num == 6 ) {
									is_special = true;
									break;
								}
							}

							if ( is_special ) break;
						}

						if ( is_special ) {
							battle_info.Hide( BattleObjectBase.HideStates.MoveHide );
							battle_info.Hide( BattleObjectBase.HideStates.MoveDisplay );

							battle_info.SetArcanaSpecialSkillInfomation( action_data.id );
							yield return new WaitForSeconds( 1.0f );

							AppGameData.temporary.arcana_battle_container.arcana_objects[action_data.id].UseSkill();
						}
					}

					//特殊.
					if ( action_data.id < 4 && action_data.skills.Count > 0 ) {
						// Party special moves are decided by the first action with skill_num 6.
						// Skill 190 is the rollback skill, which is handled further down.
						bool is_special = false;
						int used_special_skill_id = -1;
						bool check_rollback_skill = false;
						foreach ( var skill in action_data.skills ) {
							foreach ( var action in skill.actions ) {
								if ( action.skill_num == 6 ) {
									if( action.skill_id == 190 ) {
										check_rollback_skill = true;
									}

									used_special_skill_id = action.skill_id;        //skill_idを取得しておく.
									is_special = true;
									break;
								}
							}

							if ( is_special ) break;
						}

						if ( is_special ) {

							// UseSkill is skipped only for the rollback skill, and only once its
							// repair has already run in this call.
							if( !check_rollback_skill ||
							    ( check_rollback_skill && !use_rollback ) ) {
								AppGameData.temporary.arcana_battle_container.arcana_objects[action_data.id].UseSkill();
							}

							AppGameData.temporary.arcana_battle_container.arcana_params[action_data.id].use_skill = false;

							battle_info.Hide( BattleObjectBase.HideStates.MoveHide );
							battle_info.Hide( BattleObjectBase.HideStates.MoveDisplay );

							battle_info.SetArcanaSpecialSkillInfomation( action_data.id );

							// Counts uses per special skill id in used_skill_id_list. The first
							// use of an id adds an entry, so an id used twice ends with count 2.
							if ( -1 < used_special_skill_id ) {
								//作動した回数の記録.
								List<ArcanaBattleContainer.UseSkillCounter> list = AppGameData.temporary.arcana_battle_container.used_skill_id_list;
								ArcanaBattleContainer.UseSkillCounter cnt = list.Find( p => p.id == used_special_skill_id );
								if ( cnt == null ) {
									cnt = new ArcanaBattleContainer.UseSkillCounter();
									cnt.id = used_special_skill_id;
									cnt.count = 0;
									list.Add( cnt );
								}

								cnt.count++;
							}


							yield return new WaitForSeconds( 0.3f );
							List<BattleReactionStack> reaction_list = new List<BattleReactionStack>();
							BattleReactionStack reaction_data = new BattleReactionStack();
							reaction_data.id = action_data.id;
							reaction_list.Add( reaction_data );

							List<int> empty_skill_type = new List<int>();

							// Plays skill id -5 with the actor as its only reaction and an empty
							// receive-type list, after the 0.3 s pause above.
							yield return StartCoroutine( skill_manager.PlaySkill( -5, action_data.id, reaction_list.ToArray(), empty_skill_type ) );
						}

					}


					foreach ( var skill in action_data.skills ) {

						// Player (id 5) skills are checked before replay. Several branches clear
						// skill.actions and continue, so nothing plays for that skill.
						if ( action_data.id == 5 ) {
							if ( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 ) {
								// Major battles take the skill from use_player_skill instead of
								// the action list, and only item skills (10001 and up) are
								// checked.
								int skill_id = AppGameData.temporary.arcana_battle_container.use_player_skill;
								SkillData sd = SkillManager.GetSkillData(skill_id);
								if(10001 <= skill_id) {
									// Type 47: when player_isUseSkill is false, the item is
									// refused with a message and pending MP recovery is dropped.
									// Otherwise the recovery is added after a one-second message.
									// Both cases skip the movie and the actions.
									if ( sd.type == 47 ) {
										if( !AppGameData.temporary.arcana_battle_container.battle_environment.player_isUseSkill ) {
											skill.actions.Clear();
											battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
											battle_info.Hide(BattleObjectBase.HideStates.MoveDisplay);
											battle_info.SetPlayerSkillItemNotAvalableMessage(action_data.id, skill_id);
											AppGameData.temporary.arcana_battle_container.player_mp_recovery = 0;
											yield return new WaitForSeconds(1.5f);
										}
										else {
											battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
											battle_info.Hide(BattleObjectBase.HideStates.MoveDisplay);
											battle_info.SetPlayerWatchMessage();

											yield return new WaitForSeconds(1.0f);
											player_command.AddMp( AppGameData.temporary.arcana_battle_container.player_mp_recovery );
											AppGameData.temporary.arcana_battle_container.player_mp_recovery = 0;
										}
										continue;
									}
									else if (sd.type == 32 || sd.type == 26) {
										// Types 32 and 26 are refused when player_isUseSkill is
										// false. The skill info shows first and then the
										// not-available message, 1.5 s each. When the skill is
										// allowed, replay goes on as normal.
										if (!AppGameData.temporary.arcana_battle_container.battle_environment.player_isUseSkill) {
											skill.actions.Clear();
											battle_info.Hide( BattleObjectBase.HideStates.MoveHide );
											battle_info.Hide( BattleObjectBase.HideStates.MoveDisplay );
											SetArcanaSkillInfomation( action_data.id, skill_id );
											yield return new WaitForSeconds( 1.5f );
											battle_info.Hide( BattleObjectBase.HideStates.MoveHide );
											battle_info.Hide( BattleObjectBase.HideStates.MoveDisplay );
											battle_info.SetPlayerSkillItemNotAvalableMessage( action_data.id, skill_id );
											yield return new WaitForSeconds( 1.5f );
											continue;
										}
									}
								}
							}
							else if ( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != 2 ) {
								//戦闘の種類が通常戦闘や予言戦闘だったら
								int skill_id = 0;
								// Other battle types read the skill id from the first action.
								// skill_id stays 0 when actions is null, and GetSkillData is still
								// called with it.
								if(null != skill.actions )
								{
									skill_id = skill.actions[0].skill_id;
								}
								
								SkillData sd = SkillManager.GetSkillData(skill_id);
								// Type 47 stores the skill value as pending MP recovery. If
								// CheckMp fails, the item is refused and the recovery dropped.
								// Otherwise the MP is added after a one-second message, and an
								// item skill's quantity drops by 1 while its use rises by 1, so 3
								// and 0 become 2 and 1. A value of zero falls through to the
								// checks below.
								if(sd.type == 47) {
									AppGameData.temporary.arcana_battle_container.player_mp_recovery = sd.value;
									if( AppGameData.temporary.arcana_battle_container.player_mp_recovery > 0 ) {
										if( !player_command.CheckMp( skill_id ) ) {
											skill.actions.Clear();
											battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
											battle_info.Hide(BattleObjectBase.HideStates.MoveDisplay);
											battle_info.SetPlayerSkillItemNotAvalableMessage(action_data.id, skill_id);
											AppGameData.temporary.arcana_battle_container.player_mp_recovery = 0;
											yield return new WaitForSeconds(1.5f);
											continue;
										}
										battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
										battle_info.Hide(BattleObjectBase.HideStates.MoveDisplay);
										battle_info.SetPlayerWatchMessage();

										yield return new WaitForSeconds(1.0f);
										player_command.AddMp( AppGameData.temporary.arcana_battle_container.player_mp_recovery );
										AppGameData.temporary.arcana_battle_container.player_mp_recovery = 0;

										if( 0 < skill_id && 10001 <= skill_id ) {
											SkillData playerskill = SkillManager.GetSkillData( skill_id );
											if( playerskill.playerItem ) {
												addPlayerSkillItemQuantity( skill_id, -1, 1 );
											}
										}
										continue;
									}
								}
								// An item whose skill matches playerItemRollBackSkillID is refused
								// with the two 1.5 s messages, and its actions are cleared.
								if( 0 != skill_id && skill_id == AppGameData.temporary.arcana_battle_container.playerItemRollBackSkillID ) {
									skill.actions.Clear();
									battle_info.Hide( BattleObjectBase.HideStates.MoveHide );
									battle_info.Hide( BattleObjectBase.HideStates.MoveDisplay );
									SetArcanaSkillInfomation( action_data.id, skill_id );
									yield return new WaitForSeconds( 1.5f );
									battle_info.Hide( BattleObjectBase.HideStates.MoveHide );
									battle_info.Hide( BattleObjectBase.HideStates.MoveDisplay );
									battle_info.SetPlayerSkillItemNotAvalableMessage( action_data.id, skill_id );
									yield return new WaitForSeconds( 1.5f );
									continue;
								}
								// Any other item skill that reaches replay is charged here:
								// quantity goes down by 1 and use goes up by 1.
								if( 0 < skill_id && 10001 <= skill_id ) {
									SkillData playerskill = SkillManager.GetSkillData( skill_id );
									if( playerskill.playerItem ) {
										addPlayerSkillItemQuantity( skill_id, -1, 1 );
									}
								}
							}
						}
						
						
						// 大アルカナ戦の攻撃演出
						if ( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 &&
							action_data.id == 4 &&
						    SkillManager.GetSkillData( skill.actions[0].skill_id ).type != 1
						) {

							// 映像が設定できないなら何もしない.
							string major_attack_movie = AppGameData.temporary.arcana_battle_container.battle_enemy.effect_movie;
							// The same effect movie as in ProphecyAction, but drawn at screen
							// depth 100.
							if ( movie_player_effect.SetFile( null, Path.Combine( CRI.BindModule.installTargetPath, major_attack_movie ), CriManaPlayer.SetMode.New ) ) {
								movie_player_effect.SetPanelDepth( enemy_arcana.main_panel_depth - 1 );
								movie_player_effect.Prepare( false );
								movie_player_effect.Play();
								movie_player_effect.SetReverse( false, false );
								movie_player_effect.SetScreenDepth( 100 );

								// 再生開始まで待機.
								while( movie_player_effect.status != CriManaPlayer.Status.Playing ) {
									yield return new WaitForEndOfFrame();
								}
								movie_player_effect.Hide( false );

								// 演出ウェイト.
								yield return new WaitForSeconds( AppGameData.temporary.arcana_battle_container.battle_environment.major_attack_wait );
							}
						}

						foreach ( var action in skill.actions ) {

							if ( !is_die ) {
								// Type 10 lets each id act only once per turn. The first action
								// registers the id, and later actions from the same id are
								// skipped.
								if ( action_data.receive_skill_type.Exists( s => s == 10 ) ) {

									//すでに情報表示している対象の場合は、ここでは表示しない.
									if( is_messages_ctrl.ToList().Where( s => s == action_data.id ).ToList().Count > 0 ) {
										//すでに情報表示している対象
										continue;
									}
									is_messages_ctrl.Add( action_data.id );
								}
							}

							// The type 46 last strike is replayed only with one reaction whose
							// target has temp HP 1 or below. The target becomes the acting id, and
							// is_survival is set so finish checks hold off until it is cleared.
							// Every other type 46 action is skipped.
							int action_id = action_data.id;
							// 最後の一撃の場合は、敵のHPが最後の一撃を喰らう前の数値になっている
							// 敵のHPを参照して、反撃対象を変える
							if ( action_id == 4 && SkillManager.GetSkillData( action.skill_id ).type == 46 ) {
								if ( action.reactions.Count == 1 ) {
									if ( AppGameData.temporary.arcana_battle_container.arcana_objects[action.reactions[0].id].parameter != null && AppGameData.temporary.arcana_battle_container.arcana_objects[action.reactions[0].id].parameter.GetTempHp() <= 1 ) {
										action_id = action.reactions[0].id;
										is_survival = true;
									}
									else {
										continue;
									}
								}
								else {
									continue;
								}

							}

							yield return StartCoroutine( skill_manager.PlaySkill( action.skill_id, action_id, action.reactions.ToArray(), action_data.receive_skill_type ) );
						
							if ( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 ) {
								// Major battles hold here, polling each frame, while
								// major_barrier_message_wait is set.
								while ( major_barrier_message_wait ) {
									yield return new WaitForEndOfFrame();
								}
							}

							// With more than one barrier, after an enemy action leaves the first
							// one at 0 temp HP, that barrier is refilled from the reactions. If
							// several reactions carry barrier HP, the last positive value wins.
							if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 &&
							    action_id == 4 &&
							    AppGameData.temporary.arcana_battle_container.barrier_params != null &&
							    AppGameData.temporary.arcana_battle_container.barrier_params.Count > 1 &&
							    AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp == 0 ) {

								foreach( var _reaction in action.reactions ) {
									if( _reaction.barriar_hp > 0 ) {
										AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp = _reaction.barriar_hp;
										AppGameData.temporary.arcana_battle_container.barrier_params[0].current_hp = _reaction.barriar_hp;
									}
								}
							}


							//-------------------------------------------------
							//技ロールバック専用：ここから.
							//-------------------------------------------------
							if( false == auto_battle && action.skill_id == 190 && !use_rollback ) {
								//ロールバックの為の状態、HP、MP値の書き換え.
								RollBackRepairSkill( action_data.id, turn_stack );

								// Marks the rollback repair as done. A second skill 190 action in
								// the same call then neither repairs again nor triggers UseSkill.
								use_rollback = true;
							}
							//-------------------------------------------------
							//技ロールバック専用：ここまで.
							//-------------------------------------------------


							// 動いてないキャラの死亡が反映されなかった為追加.
							if ( action_data.id < 5 ) {
								// Syncs the status changes of the reaction targets before the
								// finish check.
								yield return StartCoroutine( ReactionUpdateReceiveSkills( action.reactions, action_data.id ) );
							}

							// Only a skill's last action lets CheckArcanaBattleFinish act. With
							// three actions, indexes 0 and 1 pass false.
							bool is_skill_last = ( skill.actions.IndexOf( action ) == skill.actions.Count - 1 );

							yield return StartCoroutine( CheckArcanaBattleFinish( action_stack, is_skill_last ) );

							if ( action_data.id < 5 ) {
								AppGameData.temporary.arcana_battle_container.arcana_objects[action_data.id].RefreshDisplay();
							}

							// Ends the whole turn at once. The remaining actions and
							// TurnUpdateReceiveSkills do not run.
							if ( battle_finish ) {
								yield break;
							}
						}

						// Waits for the major attack movie to end before the next skill, unless
						// the battle is already over.
						while( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 && movie_player_effect.status == CriManaPlayer.Status.Playing && !battle_finish ) {
							yield return true;
						}
					}

					//状態表示系の付与.
					TurnUpdateReceiveSkills( action_data );
				}
				// Reached only when the turn runs to its end. The simulator's ProphecyResult and
				// the rollback item id are reset for the next turn.
				simulater_.ProphecyResult = false;

				AppGameData.temporary.arcana_battle_container.playerItemRollBackSkillID = 0;
			}

			// skill_data の playerItem, playerItemCount を 使用
			public int PLAYERSKILL_getQuantity( int skill_id ) {
					// Returns the quantity of the first container item with this skill id, or -1
					// when there is none. addPlayerSkillItemQuantity uses the -1 to skip its
					// update.
					int quantity = -1;
					if ( AppGameData.temporary.arcana_battle_container.skillItem.Exists( s => s.skillId == skill_id ) ) {
						ArcanaBattleContainer.SkillItem si = AppGameData.temporary.arcana_battle_container.skillItem.Where( s => s.skillId == skill_id ).ToArray()[0];
						int index = AppGameData.temporary.arcana_battle_container.skillItem.IndexOf( si );
						if ( AppGameData.temporary.arcana_battle_container.skillItem.Count > index ) {
							quantity = AppGameData.temporary.arcana_battle_container.skillItem[index].quantity;
						}
					}
				return quantity;
			}
			
			// skill_data の playerItem, playerItemCount を 使用
			public void PLAYERSKILL_setQuantity( int skill_id, int q ) {
					// Writes the quantity of the first matching item. Nothing happens when no item
					// has this skill id.
					if ( AppGameData.temporary.arcana_battle_container.skillItem.Exists( s => s.skillId == skill_id ) ) {
						ArcanaBattleContainer.SkillItem si = AppGameData.temporary.arcana_battle_container.skillItem.Where( s => s.skillId == skill_id ).ToArray()[0];
						int index = AppGameData.temporary.arcana_battle_container.skillItem.IndexOf( si );
						if ( AppGameData.temporary.arcana_battle_container.skillItem.Count > index ) {
							AppGameData.temporary.arcana_battle_container.skillItem[index].quantity = q;
						}
					}
			}
			
			// skill_data の playerItem, playerItemCount を 使用
			public int PLAYERSKILL_getUse( int skill_id ) {
					// Same lookup as PLAYERSKILL_getQuantity, but for the use count. -1 means
					// there is no item.
					int use = -1;
					if ( AppGameData.temporary.arcana_battle_container.skillItem.Exists( s => s.skillId == skill_id ) ) {
						ArcanaBattleContainer.SkillItem si = AppGameData.temporary.arcana_battle_container.skillItem.Where( s => s.skillId == skill_id ).ToArray()[0];
						int index = AppGameData.temporary.arcana_battle_container.skillItem.IndexOf( si );
						if ( AppGameData.temporary.arcana_battle_container.skillItem.Count > index ) {
							use = AppGameData.temporary.arcana_battle_container.skillItem[index].use;
						}
					}
				return use;
			}
			
			// skill_data の playerItem, playerItemCount を 使用
			public void PLAYERSKILL_setUse( int skill_id, int use ) {
					// Writes the use count of the first matching item, or nothing when no item
					// matches.
					if ( AppGameData.temporary.arcana_battle_container.skillItem.Exists( s => s.skillId == skill_id ) ) {
						ArcanaBattleContainer.SkillItem si = AppGameData.temporary.arcana_battle_container.skillItem.Where( s => s.skillId == skill_id ).ToArray()[0];
						int index = AppGameData.temporary.arcana_battle_container.skillItem.IndexOf( si );
						if ( AppGameData.temporary.arcana_battle_container.skillItem.Count > index ) {
							AppGameData.temporary.arcana_battle_container.skillItem[index].use = use;
						}
					}
			}

			/// <summary>
			/// Adds the deltas to the item's quantity and use, each only when its current value is
			/// 0 or more. Quantity 2 and use 1 with (-1, 1) become 1 and 2. An unknown skill id
			/// changes nothing, and the results have no lower bound.
			/// </summary>
			private void addPlayerSkillItemQuantity( int skill_id, int quantity, int use ) {
				//quantity の更新
				int q = PLAYERSKILL_getQuantity( skill_id );
				if ( 0 <= q ) {
					q += quantity;
					PLAYERSKILL_setQuantity( skill_id, q );
				}

				//use の更新
				int u = PLAYERSKILL_getUse( skill_id );
				if ( 0 <= u ) {
					u += use;
					PLAYERSKILL_setUse( skill_id, u );
				}
			}

			/// <summary>
			/// Overwrites held quantities from a server item list and ignores ids below 10001. Use
			/// counts are left as they are, and unknown ids change nothing.
			/// </summary>
			public void updatePlayerSkillQuantity( List<SkillItem> list ) {
				if ( list != null ) {
					foreach ( var s in list ) { 
						int skillid = s.skillId;
						if ( 10001 > skillid ) {
							continue;
						}

						//quantity の更新
						PLAYERSKILL_setQuantity( skillid, s.quantity );
					}
				}
			}

			//ロールバックの為の状態、HP、MP値の書き換え.
			void RollBackRepairSkill( int id, BattleTurnStack turn_stack ) {

				// Restores the state saved in turn_stack.param_stack after the rollback skill
				// plays. That covers temp and current HP and skill points for each arcana, the
				// major battle barrier, player item quantities and use counts, and player MP.
				int param_battle_id = 0;

				// Major battles walk param_stack by each entry's battle_id. Other battles read
				// slots 0 to 4 by index and skip null entries.
				if ( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 ) {
					foreach ( var _param in turn_stack.param_stack ) {
						param_battle_id = _param.battle_id;
						if ( param_battle_id < 4 ) {

							//状態異常とかで瀕死だった場合に強制的に死亡させる.

							bool is_call_die = false;
							// If the arcana now shows 0 temp HP but the saved state has HP above
							// 0, the values are restored first. Die(false) is then called and the
							// current skill point is set again.
							if ( AppGameData.temporary.arcana_battle_container.arcana_objects[param_battle_id].parameter.GetTempHp() == 0 && _param.current_hp > 0 ) {
								is_call_die = true;
							}

							AppGameData.temporary.arcana_battle_container.arcana_objects[param_battle_id].parameter.SetTempHp( _param.current_hp );
							AppGameData.temporary.arcana_battle_container.arcana_objects[param_battle_id].parameter.current_hp = _param.current_hp;
							AppGameData.temporary.arcana_battle_container.arcana_objects[param_battle_id].parameter.SetTempSkillPoint( _param.current_skill_point_ );

							if ( is_call_die ) {
								AppGameData.temporary.arcana_battle_container.arcana_objects[param_battle_id].Die( false );
								AppGameData.temporary.arcana_battle_container.arcana_objects[param_battle_id].parameter.SetCurrentSkillPoint( _param.current_skill_point_ );
							}

							AppGameData.temporary.arcana_battle_container.arcana_objects[param_battle_id].SetDisplayStatus();

						} else {
							AppGameData.temporary.arcana_battle_container.arcana_objects[param_battle_id].parameter.SetTempHp( _param.current_hp );
							AppGameData.temporary.arcana_battle_container.arcana_objects[param_battle_id].parameter.current_hp = _param.current_hp;
							AppGameData.temporary.arcana_battle_container.arcana_objects[param_battle_id].parameter.SetTempSkillPoint( _param.GetCurrentSkillPoint() );

							AppGameData.temporary.arcana_battle_container.arcana_objects[param_battle_id].SetDisplayStatus();

							// Redraws the enemy's skill bar after its skill point changes.
							enemy_arcana.UpdateSkillBarValue(0.2f);
						}
					}
				} else {
					for ( int i = 0; i <= 4; ++i ) {

						if ( AppGameData.temporary.arcana_battle_container.arcana_objects[i] == null ) {
							continue;
						}

						// Indexes 0 to 4 are read directly, so param_stack needs at least five
						// entries here.
						if ( turn_stack.param_stack[i] == null ) {
							continue;
						}

						if ( i < 4 ) {

							//状態異常とかで瀕死だった場合に強制的に死亡させる.

							bool is_call_die = false;
							if ( AppGameData.temporary.arcana_battle_container.arcana_objects[i].parameter.GetTempHp() == 0 && turn_stack.param_stack[i].current_hp > 0 ) {
								is_call_die = true;
							}

							AppGameData.temporary.arcana_battle_container.arcana_objects[i].parameter.SetTempHp( turn_stack.param_stack[i].current_hp );
							AppGameData.temporary.arcana_battle_container.arcana_objects[i].parameter.current_hp = turn_stack.param_stack[i].current_hp;
							AppGameData.temporary.arcana_battle_container.arcana_objects[i].parameter.SetTempSkillPoint( turn_stack.param_stack[i].current_skill_point_ );

							if ( is_call_die ) {
								AppGameData.temporary.arcana_battle_container.arcana_objects[i].Die( false );
								AppGameData.temporary.arcana_battle_container.arcana_objects[i].parameter.SetCurrentSkillPoint( turn_stack.param_stack[i].current_skill_point_ );
							}

							AppGameData.temporary.arcana_battle_container.arcana_objects[i].SetDisplayStatus();

						} else {
							AppGameData.temporary.arcana_battle_container.arcana_objects[i].parameter.SetTempHp( turn_stack.param_stack[i].current_hp );
							AppGameData.temporary.arcana_battle_container.arcana_objects[i].parameter.current_hp = turn_stack.param_stack[i].current_hp;
							AppGameData.temporary.arcana_battle_container.arcana_objects[i].parameter.SetTempSkillPoint( turn_stack.param_stack[i].GetCurrentSkillPoint() );

							AppGameData.temporary.arcana_battle_container.arcana_objects[i].SetDisplayStatus();

							enemy_arcana.UpdateSkillBarValue(0.2f);
						}
					}
				}
				 //アルカナ戦
				if ( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 &&
				     AppGameData.temporary.arcana_battle_container.barrier_params.Count > 0 ) {

					// The barrier's temp HP goes back to its current HP, and the meter shows the
					// rounded-up percent. 350 of 1000 gives 35, and 351 of 1000 gives 36.
					AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp = AppGameData.temporary.arcana_battle_container.barrier_params[0].current_hp;

					int per = Mathf.CeilToInt( 100.0f * AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp / AppGameData.temporary.arcana_battle_container.barrier_params[0].max_hp );

					meter.SetMajorBarrierMeter(per, false, this);
				}


				// Item quantity and use are copied back from the simulator's saved player skills,
				// matched by skill id.
				if ( simulater_.repair_playerskills_ != null ) {
					foreach ( var s in simulater_.repair_playerskills_ ) { 
						foreach ( var item in AppGameData.temporary.arcana_battle_container.skillItem ) {
							if ( item.skillId != s.skillId ) {
								continue;
							}

							item.quantity = s.quantity;
							item.use = s.use;
						}			
					}
				}
				

				// Player MP returns to the simulator's saved value.
				player_command.current_mp = simulater_.repair_player_mp;

			}

			/// <summary>
			/// For each reaction, keeps only the incoming receive skills whose type the target
			/// already has, then syncs and redraws that target, waiting one frame per updated
			/// target. A target holding type 5 that receives types 5 and 7 is synced with only the
			/// type 5 entry.
			/// </summary>
			IEnumerator ReactionUpdateReceiveSkills( List<BattleReactionStack> reactions, int MyID ) {
				if ( reactions == null || reactions.Count <= 0 ) {
					yield return true;
				}

				int skilltype = 0;

				for ( int i = 0; i < reactions.Count; i++ ) {

					List<SkillData> skills = new List<SkillData>();

					if ( reactions[i].r_receive_skills.Count > 0 ) {

						List<SkillData> receive_skills = new List<SkillData>();
						receive_skills = AppGameData.temporary.arcana_battle_container.arcana_objects[reactions[i].id].parameter.receive_skills;

						for ( int j = 0; j < reactions[i].r_receive_skills.Count; j++ ) {
							skilltype = reactions[i].r_receive_skills[j].type;
							if ( receive_skills.Exists( s => s.type == skilltype ) ) {
								skills.Add( reactions[i].r_receive_skills[j] );
							}
						}

						if ( skills.Count > 0 ) {
							AppGameData.temporary.arcana_battle_container.arcana_objects[reactions[i].id].SyncReceiveSkills( skills );
							AppGameData.temporary.arcana_battle_container.arcana_objects[reactions[i].id].SetDisplayStatus();
							yield return new WaitForEndOfFrame();
						}
					}

				}

			}
			
			// 状態表示系の付与.
			void TurnUpdateReceiveSkills( BattleTurnActionStack turn_action ) {

				// Applies the per-slot status lists of one turn action and ignores the player (ids
				// 5 and up). Slot i of t_receive_skills goes to arcana_objects[i], for slots 0 to
				// 4 only. Empty lists are synced too, so cleared statuses disappear.
				if ( turn_action.id >= 5 ) {
					return;
				}

				for ( int i = 0; i < turn_action.t_receive_skills.Count; i++ ) {
					if( i >= 5 )
						break;

					List<SkillData> t_receive_skills = new List<SkillData>();

					foreach ( var skill in turn_action.t_receive_skills[i] ) {
						t_receive_skills.Add( skill );
					}
					
					if ( AppGameData.temporary.arcana_battle_container.arcana_objects[i] == null ) {
						continue;
					}

					//何もなくても更新する(状態系の更新)
					AppGameData.temporary.arcana_battle_container.arcana_objects[i].SyncReceiveSkills( t_receive_skills );
					AppGameData.temporary.arcana_battle_container.arcana_objects[i].SetDisplayStatus();
				}
			}

			// ラウンド前に表示をする.
			public void RoundUpdateReceiveSkills( BattleTurnStack turn_stack ) {

				// Before a round, syncs each arcana to the statuses saved in the turn's
				// param_stack, matched by battle_id. Null entries and missing objects are skipped.
				List<SkillData> skills = new List<SkillData>();
				int battle_id = 0;
				for ( int i = 0; i < turn_stack.param_stack.Count; i++ ) {
					if ( turn_stack.param_stack[i] == null ) {
						continue;
					}

					skills = turn_stack.param_stack[i].receive_skills;
					battle_id = turn_stack.param_stack[i].battle_id;
					
					if ( AppGameData.temporary.arcana_battle_container.arcana_objects[battle_id] == null ) {
						continue;
					}
					AppGameData.temporary.arcana_battle_container.arcana_objects[battle_id].SyncReceiveSkills( skills );
					AppGameData.temporary.arcana_battle_container.arcana_objects[battle_id].SetDisplayStatus();
				}
			}

			/// <summary>
			/// Plays the end-of-turn stack. For each entry, poison damage of type 4 or 3 shows a
			/// status message and a damage pop, then the finish check runs and the entry is
			/// redrawn. A finished battle ends the coroutine before skill points, statuses and the
			/// round label are updated.
			/// </summary>
			public IEnumerator EndArcanaAction( List<BattleEndStack> action_stack, BattleTurnStack turn_stack )
			{
				bool _poison = false;
				foreach ( var action_data in action_stack ) {
					if ( action_data.id < 5 ) {
						if ( action_data.poison_damage > 0 ) {
							List<int> skilltype = new List<int>();
							_poison = true;

							// Only poison types 4 and 3 are shown. Any other type with damage
							// still sets _poison but shows nothing.
							if ( action_data.poison_type == 4 ) {
								battle_info.Hide( BattleObjectBase.HideStates.MoveHide );
								battle_info.Hide( BattleObjectBase.HideStates.MoveDisplay );
								skilltype.Add( 4 );
								battle_info.SetAbnormalStatusInfomation( skilltype, action_data.id );
								yield return new WaitForSeconds(0.1f);
								damage_pop.CreatePop( action_data.id, action_data.poison_damage, false, false, false );
								yield return new WaitForSeconds( 0.3f );
							}
							else if ( action_data.poison_type == 3 ) {
								battle_info.Hide( BattleObjectBase.HideStates.MoveHide );
								battle_info.Hide (BattleObjectBase.HideStates.MoveDisplay);
								skilltype.Add( 3 );
								battle_info.SetAbnormalStatusInfomation( skilltype, action_data.id );
								yield return new WaitForSeconds(0.1f);
								damage_pop.CreatePop( action_data.id, action_data.poison_damage, false, false, false );
								yield return new WaitForSeconds( 0.3f );
							}

						}
						
						// Clears the last-strike hold so the finish check below can act.
						is_survival = false;
					}

					// The finish check runs with an empty action list and skill_last left at its
					// default of true.
					yield return StartCoroutine( CheckArcanaBattleFinish( new List<BattleTurnActionStack>() ) );

					if ( action_data.id < 5 ) {
						AppGameData.temporary.arcana_battle_container.arcana_objects[action_data.id].RefreshDisplay();
					}

					if ( battle_finish ) {
						yield break;
					}
				}

				//毒の更新を2度やるのはアレなので、条件追加.
				if( _poison ) {
					yield return new WaitForSeconds(0.3f);
				}

				// エンド時処理.
				foreach ( var action_data in action_stack ) {
					if ( action_data.id < 5 ) {
						// Each party or enemy entry takes its end-of-turn skill point.
						AppGameData.temporary.arcana_battle_container.arcana_objects[action_data.id].EndSyncSkill( action_data.end_skill_point );
					}
				}

				RoundUpdateReceiveSkills( turn_stack );

				// Advances the round with the label visible, so both battle_round and
				// battle_round_counter_ step.
				RoundLabelUpdate();
			}
			
			
			/// <summary>
			/// Filters the skill id before any info is shown. Below -1 only -4 passes, -3 never
			/// shows, and -1 and every id of 0 or above pass. For example, -2 and -5 return at
			/// once.
			/// </summary>
			public void SetArcanaSkillInfomation( int arcana_id, int skill_id ) {
				// 表示対象外の技IDは何もしない
				if ( skill_id < -1 && skill_id != -3 && skill_id != -4 )
				{
					return;
				}

				// 化け防止対策.
				if ( skill_id == -3 )
				{
					return;
				}

				battle_info.Hide( BattleObjectBase.HideStates.MoveHide );
				battle_info.Hide( BattleObjectBase.HideStates.MoveDisplay );
				// The panel sits at y 0 normally and at y 80 in a reversed layout.
				if ( !AppGameData.temporary.arcana_battle_container.battle_environment.reverse ) {
					battle_info.transform.localPosition = Vector3.up * 0.0f;
				}
				else {
					battle_info.transform.localPosition = Vector3.up * 80.0f;
				}
				
				// Prophecy playback uses the prophecy version of the info.
				if( !AppGameData.temporary.arcana_battle_container.prophecy_play ) {
					battle_info.SetArcanaSkillInfomation( arcana_id, skill_id );
				}
				else {
					battle_info.SetProphecySkillInfomation( arcana_id, skill_id );
				}
			}

			/// <summary>
			/// The effect is drawn at depth 4000 under the controller and destroyed after 1.3 s,
			/// and its sound plays alongside.
			/// </summary>
			public void CreateRinsenEff() {
				GameObject eff = effect_manager.CreateSetDepht("ef_battle_rinsen_00", 4000, 0).gameObject;
				eff.transform.parent = transform;
				eff.transform.localScale = Vector3.one;
				Destroy(eff, 1.3f);

				CRI.AtomAudioPlayer.Play( "BATTLE_RINSEN_EFFECT" );
			}
			
			/// <summary>
			/// Builds the win effect, with a separate one for major battles. It starts two delayed
			/// sounds and the looping win jingle, and returns the effect parented to the controller
			/// at unit scale; the caller owns its lifetime.
			/// </summary>
			public GameObject CreateWinEff() {

				battle_info.Hide(BattleObjectBase.HideStates.MoveHideFast);

				GameObject eff;
				if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 ) {
					eff = effect_manager.CreateSetDepht( "ef_battle_arcana_win", 4000, 0 ).gameObject;
					StartCoroutine( PlayWinSE( true ) );
				}
				else {
					eff = effect_manager.CreateSetDepht( "ef_battle_win", 4000, 0 ).gameObject;
					StartCoroutine( PlayWinSE( false ) );
				}

				loop_se = CRI.AtomAudioPlayer.Play( "BATTLE_WIN", true );

				eff.transform.parent = transform;
				eff.transform.localScale = Vector3.one;

				return eff;
			}
			
			/// <summary>
			/// Builds the lose effect under the UI root one panel depth below the continue screen,
			/// so that screen draws over it. It starts the looping lose jingle held in loop_se, and
			/// sets the enemy's first child panel to sorting order 0.
			/// </summary>
			public void CreateLoseEff()
			{
                battle_info.Hide(BattleObjectBase.HideStates.MoveHideFast);
				lose_eff = effect_manager.CreateSetDepht("ef_battle_lose", 4000, 0).gameObject;
				loop_se = CRI.AtomAudioPlayer.Play( "BATTLE_LOSE", true );

                lose_eff.AddComponent<UIPanel>().depth
					= battle_continue.transform.GetComponent<UIPanel>().depth - 1;
                lose_eff.transform.parent = GameSystem.ui_root;
				lose_eff.transform.localPosition = new Vector3( 0.0f, -80.0f, 0.0f );

				Transform enemy = enemy_arcana.gameObject.transform.GetChild(0);
				if( enemy ){
					UIPanel enemypanel = enemy.GetComponent<UIPanel>();
					if( enemypanel ){
						enemypanel.sortingOrder = 0;
						enemypanel.Refresh();
					}
				}
			}

			/// <summary>
			/// Does nothing unless a lose effect exists. After destroying it, the enemy's first
			/// child panel is set back to full alpha.
			/// </summary>
			public void DeleteLoseEff(){
				if ( lose_eff != null ) {
					Destroy( lose_eff );
					lose_eff = null;

					Transform enemy = enemy_arcana.gameObject.transform.GetChild(0);
					if( enemy ){
						UIPanel enemypanel = enemy.GetComponent<UIPanel>();
						if( enemypanel ){
							enemypanel.alpha = 1.0f;
						}
					}
				}
			}

			/// <summary>
			/// Plays the same sound twice, 0.8 s and 1.1 s after the call. Both branches use the
			/// same timing.
			/// </summary>
			private IEnumerator PlayWinSE( bool is_major ) {
				if( is_major ) {
					yield return new WaitForSeconds( 0.8f );
					CRI.AtomAudioPlayer.Play( "ANSWER_HIT_TEXT" );
					yield return new WaitForSeconds( 0.3f );
					CRI.AtomAudioPlayer.Play( "ANSWER_HIT_TEXT" );
				}
				else {
					yield return new WaitForSeconds( 0.8f );
					CRI.AtomAudioPlayer.Play( "ANSWER_HIT_TEXT" );
					yield return new WaitForSeconds( 0.3f );
					CRI.AtomAudioPlayer.Play( "ANSWER_HIT_TEXT" );
				}
			}

			//--------------------------------------------------------------------
			private delegate void OnLoadEncryptTextDataCallback( string text, int skill_id );
			
			
			/// <summary>
			/// Filled by PreDownLoadLuaFiles from the downloader's list and searched by
			/// GetResourceCode.
			/// </summary>
			private Dictionary<string, ResourceManager.ResourceCode> resource_code_list_ = new Dictionary<string, ResourceManager.ResourceCode>();

			/// <summary>
			/// Starts the support pick. Each party card at 0 temp HP or below shows its select
			/// icon, and a click replaces it with the last arcana in battle_arcana_list. The party
			/// sort order is raised to 5 while picking and returns to 0 after a click.
			/// </summary>
			private void PushSupportSelect()
			{

				foreach ( var arcana in player_party.card_list ) {
					if ( arcana.parameter.GetTempHp() <= 0 ) {
						player_party.SetArcanaSortOder( 5 );
						arcana.ActiveSelectIcon( true, true );

						arcana.push_click = ( index ) =>
						{
							// 選んだアルカナと入れ替える
							int battle_arcana_index = AppGameData.temporary.arcana_battle_container.battle_arcana_list.Count - 1;

							// The support arcana is taken from the end of battle_arcana_list, so
							// that list has to end with it.
							var select_arcana = AppGameData.temporary.arcana_battle_container.battle_arcana_list[battle_arcana_index];
							AppGameData.temporary.arcana_battle_container.CheangeArcana( index, select_arcana );

							player_party.card_list[index].SetArcana( select_arcana );
							// The slot's parameter is rebuilt from the new card's arcana data and
							// then bound back to the card.
							AppGameData.temporary.arcana_battle_container.SetArcanaParameter( index, ( new ArcanaObject.Parameter().SetData( player_party.card_list[index].arcana ) ) );
							player_party.card_list[index].SetArcanaData( index, AppGameData.temporary.arcana_battle_container.arcana_params[index] );

							// When CheckArcanaBattleFinish set things up, push_effect_end is
							// PushArcanaSelectEnd, which ends the wait for the pick.
							if ( battle_support.push_effect_end != null ) {
								battle_support.push_effect_end();
							}

							player_party.SetArcanaSortOder( 0 );

							AppGameData.temporary.arcana_battle_container.battle_environment.support_target = index;

							// In major battles the swapped-in arcana starts at full HP with no
							// statuses and no pending special. The deck position is recorded and a
							// new prophecy is requested at once.
							if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 ) {

								AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos = AppGameData.temporary.arcana_battle_container.battle_environment.support_target;

								AppGameData.temporary.arcana_battle_container.arcana_objects[index].parameter.current_hp = AppGameData.temporary.arcana_battle_container.arcana_params[index].GetMaxHp();
								AppGameData.temporary.arcana_battle_container.arcana_objects[index].parameter.SetMaxHp( AppGameData.temporary.arcana_battle_container.arcana_params[index].GetMaxHp() );
								AppGameData.temporary.arcana_battle_container.arcana_objects[index].parameter.SetTempHp( AppGameData.temporary.arcana_battle_container.arcana_params[index].GetMaxHp() );

								AppGameData.temporary.arcana_battle_container.arcana_objects[index].parameter.receive_skills.Clear();
								AppGameData.temporary.arcana_battle_container.arcana_objects[index].parameter.t_receive_skills.Clear();
								AppGameData.temporary.arcana_battle_container.arcana_objects[index].parameter.use_skill = false;
								AppGameData.temporary.arcana_battle_container.arcana_objects[index].SyncReceiveSkills( new List<SkillData>() );
								AppGameData.temporary.arcana_battle_container.arcana_objects[index].SetDisplayStatus();

								AppGameData.temporary.arcana_battle_container.is_startGetProphecyAPI = true;

								//予言実行
								StartCoroutine( call_getProphecyAPI( index ) );
							}
							return;
						};
					}
				}
			}

			/// <summary>
			/// 切替ボタンを押したら、予めリクエストする.
			/// </summary>
			IEnumerator call_getProphecyAPI( int index ) {
				
				// Sends the major battle turn request for a prophecy after the support swap. While
				// the API reports a retry, it waits. If any retry happened, ResponseCode is set to
				// -1 and a new request coroutine replaces this one. A zero code hands the data to
				// rejectHelp_getData, and any other code shows the error popup.
				int helpArcanaDeckPos = -1;
				if( AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos > -1 ) {
					helpArcanaDeckPos = AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos;
				}

				//------------

				API.BattleGetProphecy api = new API.BattleGetProphecy( this );

				// GetMajorRoundPostV2 also resets useProphecy and rebuilds the deathblow list in
				// the container.
				API.BattleEndRequestV2 post = GetMajorRoundPostV2();
				if( helpArcanaDeckPos > -1 ) {
					post.pv2.helpArcanaDeckPos = helpArcanaDeckPos;
				}
				
				// アルカナ戦支援、プレイヤー秘技、アルカナ秘技使用に送るパラメータ作成
				APIrequestSkillItem toSkillItemData = new APIrequestSkillItem();
				post.skillItemData.Clear();
				// The item list is cleared and then refilled with the current skill items.
				post.skillItemData = toSkillItemData.SetPostSkillItem( post.skillItemData );

				int error_code = 0;
				bool ReConnect = false;
				API.BattleTurn rdata = new API.BattleTurn();
				api.SetPostParam( post );
				yield return StartCoroutine( api.RequestToPost() );
				while( api.ReTryFlg ) {
					yield return new WaitForSeconds( api.RequestWaitTime );
					ReConnect = true;
				}

				if( ReConnect ) {
					AppGameData.temporary.arcana_battle_container.ResponseCode = -1;
					StartCoroutine( call_getProphecyAPI( index ) );			// リクエストエラー後、再度リクエストを試みる
					yield break;
				}
				// The error code comes from the response data's code first, then from the error
				// data's code, and is -1 when neither is present.
				if ( api == null ) {
					error_code = -1;
				}
				else if ( api.data != null ) {
					error_code = api.data.code;
				}
				else if ( api.error_data != null ) {
					error_code = api.error_data.code;
				}
				else {
					error_code = -1;
				}

				if ( error_code == 0 ) {
					StartCoroutine( rejectHelp_getData( api.data ) );
				}
				else {
					// 失敗時、エラーコード処理
					API.ErrorCodeList.ErrorCodePopup( error_code, 100, null, new ButtonTemplate.DelegateFlag( PushErrorEnd ), 100, null );
					yield break;
				}
			}

			/// <summary>
			/// 支援を跳ね除ける際の、予言技取得関数
			/// </summary>
			/// <returns>The help get data.</returns>
			public IEnumerator rejectHelp_getData( API.BattleTurn data ) {


				// Turns the prophecy response into a BattleGetProphecyResponse and stores it on
				// battle_environment.getprophecy_recv. A response without rv2 stores only the
				// token and the raw data.
				ArcanaBattleContainer ABC = AppGameData.temporary.arcana_battle_container;

				// ロジック
				API.BattleTurn rdata = new API.BattleTurn();
				BattleGetProphecyResponse rh = new BattleGetProphecyResponse();

				// API受取
				rdata = data;

				rh.rdata = rdata;

				//---------------------
				//セッション更新.
				if( rdata.token != null && rdata.token.Length > 0 ) {
					rh.token = rdata.token;
				}

				//-------------------------------------------------------------情報取得

				// 初期化スキップ時はrdata.rv2がnullなのでスキップ
				if( rdata.rv2 == null ) {
					ABC.battle_environment.getprophecy_recv = rh;
					yield break;
				}

				rh.player_skillItem = rdata.skillItem;

				if( rdata.newmember != null ) {
					rh.new_members = rdata.newmember;
				}

				// クラスメートの値を記録
				if ( !string.IsNullOrEmpty( rdata.classmate ) && 0 < rdata.classmateDamage ) {
					rh.classmate_name = rdata.classmate;
					rh.classmate_damage = rdata.classmateDamage;
				}

				// 終了結果
				if ( rdata.giveaway != null ) {
					rh.is_get_result = true;
					rh.result_data.total_damage = (int)rdata.giveaway.totalDamage;
					rh.result_data.discovery = (int)rdata.giveaway.discoveryPoint;
					rh.result_data.subjugation = (int)rdata.giveaway.subjugationPoint;
					rh.result_data.time_bonus = rdata.timeBonus;
					rh.result_data.personal_point = rdata.personalPoint;
					rh.result_data.personal_point_total = rdata.personalPointTotal;
					rh.result_data.class_point = rdata.classPoint;
					rh.result_data.class_point_total = rdata.classPointTotal;
					rh.result_data.activebattle_bonus = (int)rdata.giveaway.activebattleBonus;

					// 勝利が確定した場合には、クラスメートのダメージを確定ダメージにする
					if ( ( rdata.arcana.hp == (uint)0 || rdata.winFlag == 1 ) &&
					     rh.classmate_damage < AppGameData.temporary.arcana_battle_container.arcana_params[4].GetTempHp()) {
						// When the enemy HP is 0 or the win flag is 1, classmate damage is raised
						// to at least the enemy's temp HP. Damage of 800 against 1200 HP left
						// becomes 1200.
						rh.classmate_damage = AppGameData.temporary.arcana_battle_container.arcana_params[4].GetTempHp();
					}
					
					if( rdata.battleResult != null &&
					   rdata.battleResult.Count > 0 ) {

						rh.battle_end_data_list_ = rdata.battleResult;
					}

				}

				// 使用したスキル
				rh.player_mp_recovery = 0;
				rh.player_mp_recovery = rdata.rv2.add_mp;

				//自動予言.
				rh.autoProphecy = rdata.rv2.autoProphecy;
				rh.autoProphecyProbability = rdata.rv2.autoProphecyProbability;

				//予言ポイント.
				rh.prophecyCount = rdata.rv2.prophecyCount;

				//予言ポイントが増えていれば、増加エフェクトを演出する.
				if ( rh.current_prophecyCount < rh.prophecyCount ) {
					// A prophecy count higher than current_prophecyCount turns on the increase
					// effect.
					rh.is_add_prophecyCount = true;
				}

				//大アルカナ戦：プレイヤーの人数.
				rh.bigArcanaPlayerCount = rdata.rv2.battlePlayerCount;

				// バトルスタック
				List<BattleTurnStack> battle_stack = new List<BattleTurnStack>();
				// The response stack is split up. The first turn goes to battle_stack, up to two
				// following turns go to prophecy_turn_stack, and any more are dropped. Five turns
				// give 1, then 2, with 2 discarded.
				APIresponseToStack exchange = new APIresponseToStack();
				if ( rdata.rv2.all_stack != null && rdata.rv2.all_stack.Count > 0 ) {
					battle_stack = exchange.ToStack( rdata.rv2 );

					rh.battle_stack = new List<BattleTurnStack>();
					if ( battle_stack != null && battle_stack.Count>0 ) {
						rh.battle_stack.Insert( 0, battle_stack[0] );
						battle_stack.RemoveAt( 0 );
					}

					rh.prophecy_turn_stack = new List<BattleTurnStack>();
					if ( battle_stack != null && battle_stack.Count > 0 ) {
						rh.prophecy_turn_stack.Add( battle_stack[0] );
						battle_stack.RemoveAt( 0 );
						if ( battle_stack != null && battle_stack.Count > 0 ) {
							rh.prophecy_turn_stack.Add( battle_stack[0] );
							battle_stack.RemoveAt( 0 );
						}
					}

				}

				ABC.battle_environment.getprophecy_recv = rh;

			}

			/// <summary>
			/// Error popup callback. The flag is ignored and only the BGM stops.
			/// </summary>
			private void PushErrorEnd( int flag ) { 
				CRI.AtomAudioPlayer.StopBGM();
			}


			// 大アルカナ戦：途中ターン送信用.
			private API.BattleEndRequestV2 GetMajorRoundPostV2() {

				// Builds the major battle turn request from the container, with side effects.
				// useProphecy is sent and reset to 0, current_prophecyCount takes the player's
				// prophecy points, and useDeathblowArcanaIds is rebuilt from every arcana whose
				// use_skill is set.
				API.BattleEndRequestV2 rj = new API.BattleEndRequestV2();

				rj.token = AppGameData.temporary.arcana_battle_container.battle_environment.token;
				rj.bigArcanaBattleId = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;
				rj.type = AppGameData.temporary.arcana_battle_container.battle_environment.battle_type;

				//予言使用.
				if( AppGameData.temporary.arcana_battle_container.useProphecy > 0 ) {
					rj.pv2.useProphecy = AppGameData.temporary.arcana_battle_container.useProphecy;
				}
				AppGameData.temporary.arcana_battle_container.useProphecy = 0;

				AppGameData.temporary.arcana_battle_container.current_prophecyCount = player_command.current_prophecy_point;

				//プレイヤー秘技使用.
				if( AppGameData.temporary.arcana_battle_container.playerSkillId > 0 ) {
					rj.pv2.playerSkillId = AppGameData.temporary.arcana_battle_container.playerSkillId;
					rj.pv2.playerSkillTargertArcanaIds = AppGameData.temporary.arcana_battle_container.playerSkillTargertArcanaIds;
				}else{
					rj.pv2.playerSkillId = 1;			//防衛向け.
				}

				//秘策使用者.
				AppGameData.temporary.arcana_battle_container.useDeathblowArcanaIds.Clear();
				for( int i = 0 ; i < AppGameData.temporary.arcana_battle_container.arcana_objects.Count ; i++ ) {
					if( AppGameData.temporary.arcana_battle_container.arcana_objects[i].parameter.use_skill == true ) {
						AppGameData.temporary.arcana_battle_container.useDeathblowArcanaIds.Add( i );
					}
				}
				rj.pv2.useDeathblowArcanaIds = AppGameData.temporary.arcana_battle_container.useDeathblowArcanaIds;

				if( AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos > -1 ) {
					rj.pv2.helpArcanaDeckPos = AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos;
				}

				return rj;
			}


			/// <summary>
			/// Finishes a support pick. The simulator records the support, card icons and click
			/// handlers are removed, and clearing relief_select ends the wait in
			/// CheckArcanaBattleFinish.
			/// </summary>
			private void PushArcanaSelectEnd() {

				simulater_.SetSupport();

				foreach ( var arcana in player_party.card_list ) {
					arcana.ActiveSelectIcon( false );
					arcana.push_click = null;
				}

				relief_select = false;

				battle_support.ArcanaSelectEnd();
			}

			/// <summary>
			/// Going back from the pick removes the icons and handlers but leaves relief_select
			/// true, so the support screen keeps waiting.
			/// </summary>
			private void PushSupportBack() {
				foreach ( var arcana in player_party.card_list ) {
					arcana.ActiveSelectIcon( false );
					arcana.push_click = null;
				}
			}

			/// <summary>
			/// Declining support hides the panel and ends the wait. In major battles the decline is
			/// recorded in BigArcanaBattleSupportCancel.
			/// </summary>
			private void PushSupportCansel() {
				battle_support.Hide( BattleObjectBase.HideStates.Hide );
				relief_select = false;

				if ( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 ) {
					AppGameData.temporary.arcana_battle_container.BigArcanaBattleSupportCancel = true;
				}
			}
			//--------------------------------------------------------------------
			private T CreateObjcet<T>( T prefab, Transform root ) where T : BattleObjectBase
			{
				// Instantiates a battle object under root at unit scale and registers it in
				// object_container, so Initialize prepares, hides and orders it and Final destroys
				// it.
				T obj = (T)Instantiate( prefab );
				obj.transform.parent = root;
				obj.transform.localScale = Vector3.one;
				object_container.Add( obj );
				return obj;
			}
			
			

			//===================================================================
			// シーン遷移に移るときに呼ばれる
			public override void ChangeScene()
			{
				// Order when leaving the scene: base handling, stop all audio, destroy
				// ArcanaProperty, close the battle container, then Final.
				base.ChangeScene();

                CRI.AtomAudioPlayer.StopAll();

                ArcanaProperty.Destroy();

                AppGameData.temporary.arcana_battle_container.BattleFinal();

				// コントローラの終了化処理
				Final();
			}

			//===================================================================
			// 終了化
			public override void OnDestroy()
			{
				// Drops references after teardown, so that Resources.UnloadUnusedAssets at the end
				// can free assets this component no longer holds.
				base.OnDestroy();

				atlas_list_.Clear();
				atlas_list_ = null;

				texture_main = null;
				texture_eff = null;
				texture_major = null;
				texture_start = null;
				texture_end = null;
				texture_common = null;

				simulater_ = null;
				blur = null;
				vortex = null;
				motion_bulur = null;
				mono_tone = null;

				player_command = null;
				chara_popup = null;
				meter = null;
				battle_select = null;
				arcana_select = null;
				production_meter = null;
				production_battleStart = null;
				battle_Prophecy = null;
				player_party = null;
				enemy_arcana = null;
				damage_pop = null;
				skill_manager = null;
				effect_manager = null;
				battle_info = null;
				enemy_info = null;
				battle_continue = null;
				battle_cutin = null;
				battle_support = null;
				result = null;
				reserve_list = null;
				major_info = null;
				major_result = null;
				movie_player_back = null;
				movie_player_effect = null;
				screen_button = null;

				LastShotMask = null;
				LastShotMaskUI = null;

				ui_label_round = null;

				player_command_prefab_ = null;
				chara_popup_prefab_ = null;
				meter_prefab_ = null;
				battle_select_prefab_ = null;
				arcana_select_prefab_ = null;
				production_meter_prefab_ = null;
				production_battleStart_prefab_ = null;
				battle_Prophecy_prefab_ = null;
				battle_party_prefab_ = null;
				enemy_arcana_prefab_ = null;
				damage_pop_prefab_ = null;
				skill_manager_prefab_ = null;
				effect_manager_prefab_ = null;
				battle_info_prefab_ = null;
				enemy_info_prefab_ = null;
				battle_continue_prefab_ = null;
				battle_cutin_prefab_ = null;
				battle_support_prefab_ = null;
				result_prefab_ = null;
				reserve_list_prefab_ = null;
				major_info_prefab_ = null;
				major_result_prefab_ = null;
				movie_player_prefab_ = null;

				env = null;

				screen_button_prefab_ = null;

				Resources.UnloadUnusedAssets();
			}

			/// <summary>
			/// Each precompile coroutine passes its script path and a category index to
			/// LoadEncryptTextData: 0 for simulation, 1 for the skill manager, 2 for arcana
			/// property. LuaFileLoad maps that index to a chunk name.
			/// </summary>
			public IEnumerator SimulateLuaPreCompile() {

				in_directory_path = CRI.BindModule.installTargetPath;

				string lua_path = SimulateLuaFile;

				IEnumerator load = LoadEncryptTextData( in_directory_path,
				lua_path,
				LuaFileLoad,
				0 );

				yield return StartCoroutine( load );
			}

			IEnumerator SkillManagerLuaPreCompile() {

				in_directory_path = CRI.BindModule.installTargetPath;

				string lua_path = SkillManagerLuaFile;

				IEnumerator load = LoadEncryptTextData( in_directory_path,
				lua_path,
				LuaFileLoad,
				1 );

				yield return StartCoroutine( load );
			}

			private IEnumerator ArcanaPropertyLuaPreCompile() {

				in_directory_path = CRI.BindModule.installTargetPath;

				string lua_path = ArcanaPropertyLuaFile;

				IEnumerator load = LoadEncryptTextData( in_directory_path,
				lua_path,
				LuaFileLoad,
				2 );

				yield return StartCoroutine( load );
				ArcanaProperty.Initialize();			//--------開始時専用関数.
			}

			/// <summary>
			/// Runs one decrypted script in the Lua state under its chunk name, and skips null
			/// text. A LuaException is logged and swallowed, so a failed script leaves is_Lua as
			/// any earlier success set it. Other exception types are not caught.
			/// </summary>
			public void LuaFileLoad( string text, int index )
			{
				string node_name = string.Empty;
				int category = index;
				switch ( category ) {
				case 0: node_name = SimulateLuaName; break;
				case 1: node_name = SkillManagerLuaName; break;
				case 2: node_name = ArcanaPropertyLuaName; break;
				}

				if ( text != null ) {
					try {
						env.DoString( text, node_name );
						simulater_.is_Lua = true;
					}
					catch ( LuaException ) {
						Debug.Log( "Luaプリコンパイルエラー:" + node_name );
					}
				}
			}

			/// <summary>
			/// Saves temp skill points, with party cards by index from 0 and the enemy at index 4.
			/// The five-slot array leaves room for at most four party cards before the enemy slot.
			/// </summary>
			public void CheckSkillPoint() {
				int i = 0;
				for ( i = 0; i < player_party.card_list.Count; ++i ) {
					if ( AppGameData.temporary.arcana_battle_container.arcana_objects[i] == null ) {
						continue;
					}
					param_skill_point[i] = AppGameData.temporary.arcana_battle_container.arcana_objects[i].parameter.GetTempSkillPoint();
				}

				int j = 4;		// enemy
				param_skill_point[j] = AppGameData.temporary.arcana_battle_container.arcana_objects[j].parameter.GetTempSkillPoint();
			}

			/// <summary>
			/// Writes the saved skill points back in the same layout and redraws the enemy's skill
			/// bar.
			/// </summary>
			public void RestoreSkillPoint() {
				int i = 0;
				for ( i = 0; i < player_party.card_list.Count; ++i ) {
					if ( AppGameData.temporary.arcana_battle_container.arcana_objects[i] == null ) {
						continue;
					}
					AppGameData.temporary.arcana_battle_container.arcana_objects[i].parameter.SetTempSkillPoint( param_skill_point[i] );
				}

				int j = 4;		// enemy
				AppGameData.temporary.arcana_battle_container.arcana_objects[j].parameter.SetTempSkillPoint( param_skill_point[j] );

				enemy_arcana.UpdateSkillBarValue(0.2f);
			}

			/// <summary>
			/// Entry point for the skill and Lua setup, run as one coroutine.
			/// </summary>
			public IEnumerator InitFileDownLoad() {
				yield return StartCoroutine( LuaPreCompileExecute() );
			}

			/// <summary>
			/// Builds the Lua file list: one numbered skill script for each index below skill,
			/// three fixed skill scripts and the three simulation scripts. A skill of 3 gives
			/// skill_000 to skill_002 and nine paths in all.
			/// </summary>
			private List<string> InitFileList( int skill ) {
				List<string> list = new List<string>();

				for ( int i = 0; i < skill; i++ ) {
					list.Add(string.Format(SkillLuaFilePath_, i));
				}

				list.Add("ArcanaBattle/skill/AutoSelfRecover");
				list.Add("ArcanaBattle/skill/ClassmateAttack");
				list.Add("ArcanaBattle/skill/StatusAdmire");

				list.Add( SimulateLuaFile );
				list.Add( SkillManagerLuaFile );
				list.Add( ArcanaPropertyLuaFile );
		
				return list;
			}

			/// <summary>
			/// Downloads the Lua resource list with the installer count lowered to 2, and the
			/// completion callback restores the old count. The downloader's list is copied before
			/// the downloader is disposed, then shared with skill_manager after a 0.5 s pause.
			/// </summary>
			private IEnumerator PreDownLoadLuaFiles( List<string> filelist ) {

				GameSystem.scene_manager.ActiveLoadingIcon(false);
				//データダウンロード・進捗状況も表示

				//チャンク数を一時的に変更する.
				CriFsConfig cri_config = binder.cri_ware_initialize.fileSystemConfig;
				int last_num = cri_config.numberOfInstallers;
				cri_config.numberOfInstallers = 2;

				using ( Downloader downloader = new Downloader( this, LuaListName ) ) {

					//一応リストを読みこんでおいて、
					downloader.LoadResourceList();

					//ダウンロード
					yield return StartCoroutine( downloader.DownloadResourceList() );

		            yield return StartCoroutine( downloader.Download( () => { cri_config.numberOfInstallers = last_num; } ) );

					resource_code_list_ = new Dictionary<string, ResourceManager.ResourceCode>( downloader.resource_list );
				}

				yield return new WaitForSeconds(0.5f);

				skill_manager.resource_code_list_ = resource_code_list_;

				GameSystem.scene_manager.ActiveLoadingIcon(true);
			}

			//----------
			//常備でなくDL.
			private IEnumerator LoadEncryptTextData( string in_dir_path, string filename, OnLoadEncryptTextDataCallback callback, int skill_id ) {

				//ここ取り出し処理.
				string fullpath = Path.Combine( in_dir_path, filename );

				// The path is cut down to the part from its last ArcanaBattle segment, so
				// X/ArcanaBattle/simulate/SimulateFunction.lua becomes
				// ArcanaBattle/simulate/SimulateFunction.lua. That string is the key passed to the
				// decryption lookup.
				fullpath = fullpath.Replace( "\\", "/" );
				fullpath = fullpath.Replace( "ArcanaBattle", "\\ArcanaBattle" );
				string[] strs = fullpath.Split( '\\' );
				fullpath = strs[strs.Length - 1];

				//binaryデータ取得.
				string text = ResourceManager.GetDecryptCodeData( fullpath );

				// The callback runs synchronously before the single yield.
				callback( text, skill_id );

				yield return true;
			}

			/// <summary>
			/// Looks up a resource code by exact name first, then by the first key that contains
			/// the name; dictionary order decides among several matches. code is left untouched
			/// when false is returned.
			/// </summary>
			private bool GetResourceCode( string filename, ref ResourceManager.ResourceCode code ) {
				//ファイル名は最後のルート、前の文字列は解凍時にサーバー規約のサブディレクトリを連結している為、のぞいて比較をする.
				if ( resource_code_list_.ContainsKey( filename ) ) {
					code = resource_code_list_[filename];
					return true;
				}
				else {
					Dictionary<string, ResourceManager.ResourceCode>.KeyCollection key_coll = resource_code_list_.Keys;

					foreach ( string key_item in key_coll ) {
						//後方一致だと怖いので、キーに含んでいるかでチェックする.
						if ( key_item.Contains( filename ) ) {
							code = resource_code_list_[key_item];
							return true;
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Builds the last-shot mask under ScreenMask: an inactive object with a disabled
			/// depth-500 panel, holding a white 2x2 texture stretched to the UI root size, plus a
			/// disabled fade from 0.8 to 0 alpha over 1.25 s. Nothing is built when ScreenMask is
			/// missing.
			/// </summary>
			private void CreateTextureLastShot() {
				Texture2D CorosionTex = new Texture2D( 2, 2, TextureFormat.ARGB32, false );
				CorosionTex.SetPixel( 0, 0, Color.white );
				CorosionTex.SetPixel( 1, 0, Color.white );
				CorosionTex.SetPixel( 0, 1, Color.white );
				CorosionTex.SetPixel( 1, 1, Color.white );
				CorosionTex.Apply();

				// ScreenMaskをルートにUIを追加する
				GameObject screenMask = GameObject.Find( "ScreenMask" );
				if ( screenMask ) {
					LastShotMask = new GameObject( "LastShotMask" );
					LastShotMask.transform.SetParent( screenMask.transform );
					LastShotMask.SetActive( false );

					UIPanel LastShotMask_Panel = LastShotMask.AddComponent<UIPanel>();
					LastShotMask_Panel.depth = 500;
					LastShotMask_Panel.enabled = false;

					LastShotMaskUI = new GameObject( "LastShotMaskUI" );
					LastShotMaskUI.gameObject.transform.SetParent( LastShotMask.transform );

					UITexture uiTex = LastShotMaskUI.AddComponent<UITexture>();
					uiTex.mainTexture = CorosionTex;

					_uiroot = screenMask.transform.GetComponent<UIRoot>();

					int width;
					int height;

					if ( _uiroot ) {
						
						_uiroot_panel = screenMask.transform.GetComponent<UIPanel>();

						width = _uiroot.manualWidth;			//1136.
						height = _uiroot.manualHeight;			//640.
						uiTex.SetDimensions( width, height );

						if ( screen_button ) {
							BoxCollider boxColl = screen_button.gameObject.transform.GetComponent<BoxCollider>();
							if ( boxColl ) {
								// The screen button's collider is sized to the full UI root, so it
								// catches taps anywhere on screen.
								boxColl.size = new Vector3( (float)width, (float)height, 0f );
							}
						}
					}

					TweenAlpha tweenColor = LastShotMaskUI.AddComponent<TweenAlpha>();
					tweenColor.duration = 1.25f;
					tweenColor.from = 0.8f;
					tweenColor.to = 0;
					tweenColor.style = UITweener.Style.Once;
					// The fade follows the time scale, so at the doubled auto-battle speed it
					// lasts about 0.625 s.
					tweenColor.ignoreTimeScale = false;
					tweenColor.enabled = false;

				} else {
					Debug.LogWarning( "not found GameObject ScreenMask." );
				}
			}

			//---------------------------------------------------------------------
			// 定数
			private const string SimulateLuaFile = "ArcanaBattle/simulate/SimulateFunction.lua";
			private const string SimulateLuaName = "SimulateFunction";
			private const string SkillManagerLuaFile = "ArcanaBattle/simulate/SkillManagerFunction.lua";
			private const string SkillManagerLuaName = "SkillManagerFunction";
			private const string ArcanaPropertyLuaFile = "ArcanaBattle/simulate/ArcanaPropertyFunction.lua";
			private const string ArcanaPropertyLuaName = "ArcanaPropertyFunction";
			/// <summary>
			/// The index is formatted to three digits, so 7 gives ArcanaBattle/skill/skill_007.lua.
			/// </summary>
			private const string SkillLuaFilePath_ = "ArcanaBattle/skill/skill_{0:000}.lua";
			/// <summary>
			/// Name of the resource list the Lua downloader loads and downloads.
			/// </summary>
			private const string LuaListName = "play_skill";

			//---------------------------------------------------------------------
			// Publicプロパティ
			public int random_seed;					// ランダムのシード値

			/// <summary>
			/// Support-pick gate. Initialize sets it true, and PushArcanaSelectEnd or
			/// PushSupportCansel clear it.
			/// </summary>
			public bool relief_select;
			/// <summary>
			/// Set by CheckDeadOrAlive when either side is defeated, and cleared in Initialize,
			/// Continue and Survival. The replay coroutines stop as soon as they see it.
			/// </summary>
			public bool battle_finish;

			//---------------------------------------------------------------------
			// PrivateUI
			UILabel ui_label_round;

			//---------------------------------------------------------------------
			// Private

			List<BattleObjectBase> object_container = new List<BattleObjectBase>();

			/// <summary>
			/// Created with the controller. Final calls its Destroy, and OnDestroy drops it.
			/// </summary>
			BattleSimulate simulater_ = new BattleSimulate();

			private int BattleRoundCount = 1;

			//------------------------------------------------------------------
			// アルカナ戦に使われるオブジェクト
			[SerializeField]
			private PlayerCommand player_command_prefab_;
			[SerializeField]
			private SelectCharaPopup chara_popup_prefab_;
			[SerializeField]
			private BattleMeter meter_prefab_;
			[SerializeField]
			private BattleSelectObject battle_select_prefab_;
			[SerializeField]
			private BattleArcanaSelect arcana_select_prefab_;
			[SerializeField]
			private ProductionObject production_meter_prefab_;
			[SerializeField]
			private BattleStartProduction production_battleStart_prefab_;
			[SerializeField]
			private BattleProphecyObject battle_Prophecy_prefab_;
			[SerializeField]
			private BattleParty battle_party_prefab_;
			[SerializeField]
			private EnemyArcana enemy_arcana_prefab_;
			[SerializeField]
			private DamagePopManager damage_pop_prefab_;
			[SerializeField]
			private ArcanaBattleSkill skill_manager_prefab_;
			[SerializeField]
			private ArcanaBattleSkillEffect effect_manager_prefab_;
			[SerializeField]
			private BattleInfomation battle_info_prefab_;
			[SerializeField]
			private EnemyInfomation enemy_info_prefab_;
			[SerializeField]
			private BattleContinue battle_continue_prefab_;
			[SerializeField]
			private BattleCutin battle_cutin_prefab_;
			[SerializeField]
			private BattleSupportObject battle_support_prefab_;
			[SerializeField]
			private ResultObject result_prefab_;
			[SerializeField]
			private BattleReserveList reserve_list_prefab_;
			[SerializeField]
			private MajorInfomation major_info_prefab_;
			[SerializeField]
			private BattleMajorResult major_result_prefab_;
			[SerializeField]
			private MoviePlayer movie_player_prefab_;
			[SerializeField]
			private GameObject screen_button_prefab_;

			[SerializeField]
			private List<GameObject> atlas_list_;

			// バトルアトラス関連
			// 独自シェーダーで作られた法
			[SerializeField]
			EventBattleSpotLight spot_light_;
			/// <summary>
			/// Materials that LoadStartAtlasTexture fills with the loaded atlases. They are nulled
			/// once loading finishes.
			/// </summary>
			[SerializeField]
			Material material_main;
			[SerializeField]
			Material material_eff;
			[SerializeField]
			Material material_eff_gray;
			[SerializeField]
			Material material_major;
			[SerializeField]
			Material material_start;
			[SerializeField]
			Material material_end;
			[SerializeField]
			Material material_common;
			[SerializeField]
			Material material_arcana_book;

			/// <summary>
			/// Loaded atlas textures. Final destroys each one that is set.
			/// </summary>
			Texture texture_main;
			Texture texture_eff;
			Texture texture_major;
			Texture texture_start;
			Texture texture_end;
			Texture texture_common;
			Texture texture_arcana_book;

			//---------------------------------------------------

			string in_directory_path;
			private CRI.BindModule binder_;
			/// <summary>
			/// Copied from the current turn stack in ArcanaAction. A rollback turn skips the
			/// support selection in CheckArcanaBattleFinish.
			/// </summary>
			private bool is_rollback = false;

			/// <summary>
			/// Set by a type 46 last strike in ArcanaAction. It is cleared at the start of each
			/// ArcanaAction call and for each party or enemy entry in EndArcanaAction.
			/// </summary>
			private bool is_survival;	//!< 次の行動で、死亡状態を反映させないためのフラグ.

			/// <summary>
			/// Player skill ids handed to the command UI. LuaPreCompileExecute rebuilds them unless
			/// resuming and adds the item skills, and Final clears them.
			/// </summary>
			public List<int> pcskills = new List<int>();

			/// <summary>
			/// Lua state shared by the three battle scripts. CLR access is enabled in Initialize,
			/// and the state is disposed in Final.
			/// </summary>
			public Lua env = new Lua();

			/// <summary>
			/// Five slots, party cards 0-3 and the enemy at 4, written by CheckSkillPoint and read
			/// by RestoreSkillPoint.
			/// </summary>
			private int[] param_skill_point = new int[ 5 ];
		
			//技の番号を入れる(ダウンロード対策).
			//必須 0.lua, 207.lua
			public int _last_skill_id = 256;

			/// <summary>
			/// While set, CheckDeadOrAlive stretches the pause after the enemy's defeat.
			/// </summary>
			public bool is_lastshot;		//!< 最後の一撃フラグ
			public GameObject LastShotMask;		//!< 最後の一撃の画面エフェクトを操作する為のマスク用 UIPanel
			public GameObject LastShotMaskUI;	//!< 最後の一撃の画面エフェクトを操作する為プログラム上で生成した ScreenMask/LastShotMask の子供
			public float lastshot_scaletime = 0.25f;		//!<最後の一撃時のスケールエフェクトの時間
			public float lastshot_waittime = 1.25f;		//!< 発動してから終了するまでキャラの挙動を一時停止する時間
		
			public int major_lvmax = 16;

			//非表示中に使用する.
			public bool major_barrier_message_wait = false;
        }
    }
}
