/*
 * Runs the prophecy answer scene. Initialize pools and spawns the AnswerManager, then hands it
 * this controller. LoadResource loads the binder textures, the three answer-screen textures and
 * the effect bundles once. MyRoomAnswerDataSet turns the saved prediction in AppGameData.temporary
 * into question data and one answer entry per choice, where a bet_price of -1 marks an unbet
 * choice and zero or more marks a bet. The hit and miss queries and IsAnswerBattle read the list
 * and flags that MyRoomAnswerDataSet fills, so it must run before them. Scene progress is
 * signalled through next_state, which the answer popup callback sets to NEXT.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using PathologicalGames;

namespace Academy
{
	namespace Answer
	{
		public class AnswerController : Common.SceneControllerBase
		{
			/// <summary>
			/// Prefab used to build the PrefabPool; the single AnswerManager instance is spawned
			/// from this pool on the first Initialize.
			/// </summary>
			[SerializeField] private Transform	answer_manager_trans_;		//	answer_manager生成親
			[SerializeField] private GameObject prophecy_effect_object_;	//  背景のエフェクト
			
			/// <summary>
			/// Pairs a tag, resolved to a file name through TextureList.GetFileName, with the
			/// binder that loads that file in LoadResource.
			/// </summary>
			[System.Serializable]
			private struct BinderFile
			{
				public string tag_;
				public Common.SetBinderTexture	binder_;
			}
			[SerializeField] private List<BinderFile> binders_;
			[SerializeField] private Material material_answeron;
			[SerializeField] private Material material_prophecy_list;
			[SerializeField] private Material material_prophecy;
			[SerializeField] private AnswerEffectManager effect_manager_;

			private AnswerManager answer_manager_;						//	管理
			public AnswerManager answer_manager { get { return answer_manager_; } }
			
			public GameObject prophecy_effect_object { get{ return prophecy_effect_object_; } }	//  背景のエフェクト

			//  遷移フラグ
			private AnswerState.EventFlag next_state_ = AnswerState.EventFlag.WAIT;
			/// <summary>
			/// Starts at WAIT; ResultAnswerCheck sets it to NEXT once the answer popup is closed.
			/// </summary>
			public AnswerState.EventFlag next_state
			{
				get
				{
					return next_state_;
				}
				set
				{
					next_state_ = value;
				}
			}
			
			//  預言データ
			private List<Academy.GameData.ProphecyAnswerData> answer_data_ = new List<Academy.GameData.ProphecyAnswerData>();
			private Academy.GameData.ProphecyData question_data_ = new Academy.GameData.ProphecyData();
			/// <summary>
			/// Stays -1 until MyRoomAnswerDataSet copies prediction.id into it.
			/// </summary>
			private int prophecy_id_ = -1;

			private bool answer_check_flag_ = false;

			/// <summary>
			/// Filled from prediction.user_info.exp in MyRoomAnswerDataSet and handed out unchanged
			/// by GetAnswerExp.
			/// </summary>
			private int get_exp_ = 0;   //  ロード用に獲得経験値の取得

			/// <summary>
			/// Set by MyRoomAnswerDataSet: true only when a non-free-ride bet exists and no bet
			/// choice is correct.
			/// </summary>
			private bool trans_clan_flag_ = false;
			private Texture2D trans_enemy_tex_;

			/// <summary>
			/// Handle for the looping light sound; each LightingSePlay replaces it, so
			/// LightingSeStop stops only the most recent playback.
			/// </summary>
			private CriAtomExPlayback loop_se_ = new CriAtomExPlayback();

			private API.JanText jan_text_data_;

			//	関数のまとめ
			public AnswerEffectManager effect_manager { get { return effect_manager_; } }
			public API.JanText jan_text_data {
				get { return jan_text_data_; }
				set { jan_text_data_ = value; }
			}

			public override void Initialize()
			{
				base.Initialize();
				prophecy_effect_object_.SetActive (false);
				// The pool and manager are built only on the first call; later calls reuse the
				// same manager but still re-run its Initialize with this controller.
				if ( answer_manager_ == null ) {
					PoolCreate( "AnswerManager", gameObject, false );
					
					PrefabPool in_pool = new PrefabPool( answer_manager_trans_ );
					PrefabPoolCreate( in_pool );
					answer_manager_ = PoolObjectCreate( answer_manager_trans_ ).GetComponent<AnswerManager>();
					answer_manager_.gameObject.transform.localScale = Vector3.one;
				}

				answer_manager_.Initialize( this );
			}

            private bool load_atlas_flag_ = false;   //  答えOn、予言リスト、予言の画像読み込みされているか
            private bool battle_api_flag_ = false;   //  バトルのAPI通信したかどうか

            /*
             *  アンサーの画像の読み込みです
             */
            public IEnumerator LoadResource(System.Action in_end)
            {
                // The loads run only once per controller; on later calls in_end is invoked at once
                // without any yield.
                if( !load_atlas_flag_ )
                {
                    foreach( BinderFile file in binders_ )
                    {
                        string filename = TextureList.GetFileName( file.tag_ );
                        yield return StartCoroutine( file.binder_.LoadTexture( filename, (p) =>
                        {
                            // Apply uploads the loaded pixels to the GPU so the binder's texture
                            // can be drawn.
                            p.Apply();
                        }));
                    }
                    // Runs in order: binder textures, then the three screen textures, then the
                    // effect bundles. The flag is set only after all three finish, so an
                    // interrupted load is repeated in full next time.
                    yield return StartCoroutine(LoadAtlas());
                    yield return StartCoroutine(effect_manager_.LoadEffectCri());

                    load_atlas_flag_ = true;
                }

                in_end.Invoke();
            }

			//	預言の質問データ
			public Academy.GameData.ProphecyData GetQuestionData()
			{
				return question_data_;
			}

			//	預言の回答データ
			public List<Academy.GameData.ProphecyAnswerData> GetAnswerData()
			{
				return answer_data_;
			}

			//	答えのフラグ
			public bool AnswerOnCheck()
			{
				return answer_check_flag_;
			}

			//	奇跡の相手の画像データ
			public Texture2D GetTransEnemyTexture()
			{	return trans_enemy_tex_;	}

            //  正解のあるなしの情報
            private bool answer_hit_ = false;

			//	予言が当たっているかどうか
			public bool AnswerHitCheck()
			{
                // True when at least one choice is both correct and bet. For example, choices
                // [correct, unbet] and [wrong, bet 100] give false. It scans the list itself and
                // does not read answer_hit_.
                bool bet_flag = false;

				for( int i = 0; i < answer_data_.Count; i++){
					if( answer_data_[i].answer_correct && 
						answer_data_[i].bet_price >= 0){
                        bet_flag = true;
					}
				}
				return bet_flag;
			}

            //  答えが正解になっているデータと一致しているかの場合の確認処理
            public bool AnswerConfidenceHitCheck()
            {
                // Same scan as AnswerHitCheck, but the correct bet choice must also have
                // confidence_flag == 1.
                bool bet_flag = false;

                for (int i = 0; i < answer_data_.Count; i++)
                {
                    if (answer_data_[i].answer_correct &&
                        answer_data_[i].bet_price >= 0 &&
                        answer_data_[i].confidence_flag == 1)
                    {
                        bet_flag = true;
                    }
                }
                return bet_flag;
            }

            //  預言の中から当たっているものの番号を返す
            public List<int> AnswerHitNumber()
            {
                // Returns zero-based indices of correct choices whether or not they were bet,
                // unlike the other hit and miss queries.
                List<int> hit = new List<int>();

                for (int i = 0; i < answer_data_.Count; i++)
                {
                    if (answer_data_[i].answer_correct)
                    {
                        hit.Add( i );
                    }
                }

                return hit;
            }

            //  預言の中から外れている番号を返す
            public List<int> AnswerMissNumber()
            {
                // Only bet choices count as misses; unbet wrong choices are left out.
                List<int> miss = new List<int>();

                for (int i = 0; i < answer_data_.Count; i++)
                {
                    if ( !answer_data_[i].answer_correct && 
                         answer_data_[i].bet_price >= 0)
                    {
                        miss.Add(i);
                    }
                }

                return miss;
            }

            //  当たっている答え群のデータを返す
            public List<Academy.GameData.ProphecyAnswerData> AnswerHitData()
            {
                List<Academy.GameData.ProphecyAnswerData> local_data = new List<Academy.GameData.ProphecyAnswerData>();

                for (int i = 0; i < answer_data_.Count; i++)
                {
                    if (answer_data_[i].answer_correct &&
                        answer_data_[i].bet_price >= 0)
                    {
                        local_data.Add(answer_data_[i]);
                    }
                }

                return local_data;
            }

            //  外れている答え群のデータを返す
            public List<Academy.GameData.ProphecyAnswerData> AnswerMissData()
            {
                List<Academy.GameData.ProphecyAnswerData> local_data = new List<Academy.GameData.ProphecyAnswerData>();

                for (int i = 0; i < answer_data_.Count; i++)
                {
                    if (!answer_data_[i].answer_correct &&
                         answer_data_[i].bet_price >= 0)
                    {
                        local_data.Add(answer_data_[i]);
                    }
                }

                return local_data;
            }

            //  セットしていた経験値を渡す、ロード中に結果は出されているのでロード前に渡さないといけない
			public int GetAnswerExp(){
				return get_exp_;
			}
			//	答え解説のポップアップを出す
            public void AnswerCommentPopup()
            {
                // jan_text_data_ must be set before this call; closing the popup runs
                // ResultAnswerCheck.
                answer_manager.JyanPopView(jan_text_data_.janAnswerUrl, ResultAnswerCheck);
            }

			public bool TransClanCheck(){
				return trans_clan_flag_;
			}

			public void BattleLightEffectSet(){
				// Keeps the background effect object alive across the next scene load.
				DontDestroyOnLoad(prophecy_effect_object_);
			}

			//	答え選択後バトルまでに、何かかけたら1度データを削除したいときに使う
			public void TemporaryResetData(){
				// Resets the flash and level-up effects, drops the saved prediction and empties
				// the answer list. question_data_ and the flags stay as they are, so the hit and
				// miss queries return empty or false afterwards.
				answer_manager_.answer_production.AnswerFlashReset();
				answer_manager_.player_result.LevelUpEffectReset();

                AppGameData.temporary.prediction_answer_data = null; 
                answer_data_.Clear();
			}

			//	矢印が進むまでの間、光っているエフェクトのｓｅをここで再生する
			public void LightingSePlay(){
				loop_se_ = CRI.AtomAudioPlayer.Play("ANSWER_BATTLE_LIGHT", true);
			}

			public void LightingSeStop(){
				loop_se_.Stop ();
			}

			private bool cancel_flag_ = false;
			public bool GetAnswerCancelFlag(){
				return cancel_flag_;
			}

			/// <summary>
			/// The flag argument is ignored; any close advances the scene state.
			/// </summary>
			private void ResultAnswerCheck(int flag){
				answer_manager.JyanPopClose();
				next_state_ = AnswerState.EventFlag.NEXT;
			}

			//	ArcanaUpSprite = 奇跡の相手のエンブレム
			public IEnumerator TransClanLoad(){

				// Looks up the emblem sprite name from the current arcana battle enemy's id.
				string sprite_name = GameSystem.arcana_manager.GetArcanaUpSpriteName(
					AppGameData.temporary.arcana_battle_container.battle_enemy.id);

				yield return StartCoroutine(GameSystem.binder.LoadFile(this, sprite_name));
				// Created at 0x0; LoadImage resizes the texture to the decoded image.
				trans_enemy_tex_ = new Texture2D(0,0, TextureFormat.ARGB32, false);
				trans_enemy_tex_.LoadImage(GameSystem.binder.load_files[sprite_name]);
			}

			/// <summary>
			/// Returns false only when no bet choice hit and a clan change is not pending, and it
			/// sets battle_api_flag_ on that path. Example: answer_hit_ false, trans_clan_flag_
			/// false gives false and sets the flag. With answer_hit_ false, trans_clan_flag_ true,
			/// cancel_flag_ false and battle_api_flag_ false, it returns true and leaves the flag
			/// unset.
			/// </summary>
			public bool IsAnswerBattle()
			{
				if (!answer_hit_ && 
                    !(trans_clan_flag_ == true && cancel_flag_ == false && battle_api_flag_ == false))
				{
					battle_api_flag_ = true;
					return false;
				}
				return true;
			}

			//	答えonに使用する素材の取得
			private IEnumerator LoadAtlas()
			{
                // Each texture starts at 1x1 and is resized by LoadImage. Each file is removed
                // from the binder once it is decoded, and the texture is then set as its
                // material's main texture.
                texture_answeron = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                string file_name = TextureList.GetFileName("ANSWER_ON");
                yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
                texture_answeron.LoadImage(GameSystem.binder.load_files[file_name]);
				GameSystem.binder.RemoveFile( file_name );
				
				material_answeron.mainTexture = texture_answeron;
                
                texture_prophecy_list = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                file_name = TextureList.GetFileName("PROPHECY_LIST");
                yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
                texture_prophecy_list.LoadImage(GameSystem.binder.load_files[file_name]);
				GameSystem.binder.RemoveFile( file_name );

                material_prophecy_list.mainTexture = texture_prophecy_list;

                texture_prophecy = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                file_name = TextureList.GetFileName("PROPHECY");
                yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
                texture_prophecy.LoadImage(GameSystem.binder.load_files[file_name]);
                GameSystem.binder.RemoveFile(file_name);

                material_prophecy.mainTexture = texture_prophecy;

				//	取得したマテリアルの破棄
				material_answeron = null;
				material_prophecy_list = null;
				material_prophecy = null;
			}

			private Texture2D texture_answeron;
            private Texture2D texture_prophecy_list;
            private Texture2D texture_prophecy;

			//	エラーポップがホームに飛ばすようにする
			private void ErrorPopButton(int flag)
			{
				// The flag is ignored; any button press sends the player to the MyRoom scene.
				GameSystem.scene_manager.NextScene( (int)Academy.Common.SceneName.MyRoom );
			}

			//	セーブデータからの読み込み
			public void MyRoomAnswerDataSet()
			{
				// Needs AppGameData.temporary.prediction_answer_data to be non-null, which
				// TemporaryResetData undoes, so this must run before any reset.
				API.AnswerData prediction = AppGameData.temporary.prediction_answer_data.prediction;
				cancel_flag_ = prediction.cancelFlag;
                //  ジャンフェスの経験値のみ生き残った
                get_exp_ = prediction.user_info.exp;

				prophecy_id_ = prediction.id;

				GameData.ProphecyData test_data = new GameData.ProphecyData();
				test_data.index = prediction.id;
				test_data.test_title = prediction.detail;
				test_data.category = prediction.type;
				test_data.totalAmount = prediction.totalAmount;
				test_data.giveawayAmount = prediction.giveawayAmount;
                test_data.friendBonus = prediction.friendBonus;

				Academy.GameData.ProphecyDetailData detail_data = new GameData.ProphecyDetailData();
				detail_data.answer_commentary = prediction.janAnswer;
				detail_data.test_detail = prediction.detail;
				
				List<GameData.ProphecyAnswerData> answer_list = new List<GameData.ProphecyAnswerData>();
				
				//	多分黄金郷のべットの取得用
				trans_clan_flag_ = false;
				int gold_station_bet = 0;

				// Builds one entry per answerList item. Choice i is matched as number i + 1 in
				// userAnsList. Each mismatch writes -1 and 0, and a match overwrites them and
				// breaks. For example, with i = 1 and user numbers [1, 2], a = 0 writes -1, then a
				// = 1 sets the real bet.
				for( int i = 0; i < prediction.answerList.Count; i++ )
				{
					GameData.ProphecyAnswerData answer_data = new GameData.ProphecyAnswerData();
					answer_data.answer_word = prediction.answerList[i].text;
					for( int a = 0; a < prediction.userAnsList.Count; a++ ){
						//	数字が一緒になっていたら情報取得
						if( ( i + 1 ) == prediction.userAnsList[a].number ){
							answer_data.bet_price = prediction.userAnsList[a].bet;
							answer_data.bet_odds_rate = prediction.userAnsList[a].ods;
                            answer_data.confidence_flag = prediction.userAnsList[a].confidenceFlag;
                            answer_data.cnt_free_ridden = prediction.userAnsList[a].cntFreeRidden;

							// Only bets with freeRideTo of zero or less are added to the total
							// that decides trans_clan_flag_.
							if( prediction.userAnsList[a].freeRideTo <= 0 )
							{
								gold_station_bet += answer_data.bet_price;
							}

							break;
						}
						else{
							answer_data.bet_price = -1;
							answer_data.bet_odds_rate = 0.0f;
						}
					}
					// When correctList is null, no choice is marked correct here.
					if( prediction.correctList != null ){
						for( int a = 0; a < prediction.correctList.Count; a++ ){
							if( ( i + 1 ) == prediction.correctList[a].number ){
								answer_data.answer_correct = true;
							}
						}
					}
					answer_list.Add(answer_data);
				}

                // answer_hit_ becomes true when any bet choice is correct. trans_clan_flag_ is
                // true only when gold_station_bet > 0 and no bet choice is correct. Example: a 100
                // bet on choice 2 with freeRideTo 0 and choice 3 correct gives a total of 100 and
                // no hit, so trans_clan_flag_ is true.
                answer_hit_ = false;


                //  正解数が減ったので黄金郷→奇跡の相手を変換するフラグがたったかどうか初期化
                if (gold_station_bet > 0)
                {
                    trans_clan_flag_ = true;
                    //  当たっている時には変更しないように
                    for (int i = 0; i < answer_list.Count; i++)
                    {
                        if (answer_list[i].answer_correct &&
                            answer_list[i].bet_price >= 0)
                        {
                            trans_clan_flag_ = false;
                            answer_hit_ = true;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < answer_list.Count; i++)
                    {
                        if (answer_list[i].answer_correct &&
                            answer_list[i].bet_price >= 0)
                        {
                            answer_hit_ = true;
                        }
                    }
                }

				test_data.detail_data = detail_data;

				question_data_ = test_data;
				// Replaces the list instead of refilling it, so lists returned earlier by
				// GetAnswerData keep the old entries.
				answer_data_ = answer_list;
			}

			/// <summary>
			/// Destroys the three textures created in LoadAtlas, since the materials that used them
			/// only held references.
			/// </summary>
			public override void OnDestroy()
			{
				base.OnDestroy();

                if( texture_answeron != null )
                {
                    Destroy( texture_answeron );
                }

                if (texture_prophecy_list != null)
                {
                    Destroy( texture_prophecy_list );
                }

                if (texture_prophecy != null)
                {
                    Destroy( texture_prophecy );
                }
			}
		}
	}
}
