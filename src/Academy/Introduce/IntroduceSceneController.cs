/*
 * Runs the character introduction scene on the shared story scene base, with an IntroduceManager
 * supplying the character list, unlock checks and color fades. SetupCoroutine shows the loading
 * animation, loads the background when a category is set, posts the story-read-complete request,
 * centres the view on the middle active character, fades in and only then shows the scroll. A
 * click on the scroll picks a touched, unlocked character: SetupIntroduceLua logs the click,
 * raises that character, dims the other unlocked ones and starts its Lua script, and OnEndThread
 * reverses those steps. Both request coroutines share api_finish_, which the waiting loops poll.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Academy.UI;
using Academy.Story;
using Academy.Story.BaseClass;
using CRI;

namespace Academy.Introduce
{
	public class IntroduceSceneController : StorySceneControllerBase
	{
		/// <summary>
		/// Duration handed to SetColorCoroutine both when the other characters are dimmed and when
		/// they are restored.
		/// </summary>
		[SerializeField]
		private float color_change_elapse_time_;

		private IntroduceManager introduce_manager_ = null;
		public IntroduceManager introduce_manager { get { return introduce_manager_; } }

		/// <summary>
		/// Character whose script is playing; SetupIntroduceLua sets it, and OnEndThread reads it,
		/// needs it non-null, and then clears it.
		/// </summary>
		private AdvCharacter target_character_ = null;
		private int last_character_prioryty_   = 0;

		/// <summary>
		/// Kept in a field so a retry through RetryCSLogAPI resends the same character id.
		/// </summary>
		private int cs_log_chara_id_;

		/// <summary>
		/// Each request coroutine sets this false when it starts, and the success callback given to
		/// CheckAPIRequested sets it true. Callers wait on the flag rather than on the coroutine,
		/// because a retry runs as a new coroutine.
		/// </summary>
		private bool api_finish_ = false;

		public override void Initialize()
		{
			//マネージャー生成
			introduce_manager_ = GetDerivedManager< IntroduceManager >();
			target_character_ = null;
			last_character_prioryty_ = 0;
			base.Initialize();
			introduce_manager_.Initialize( this );
			// The scroll carries the DecisionButton that calls OnScrollClick, so hiding it blocks
			// clicks until the end of SetupCoroutine.
			scroll.gameObject.SetActive(false);
		}
		public override IEnumerator SetupCoroutine()
		{
			GameSystem.scene_manager.ActiveLoadingIcon(false);
			loading_animation.Visible( this, true );
			loading_animation.visible_progress_icon = true;
			loading_animation.progress_value = 0.0f;
			scroll.gameObject.SetActive(false);

			yield return StartCoroutine( base.SetupCoroutine() );

			return_button.enabled_button = false;

			DecisionButton decision = scroll.GetComponent< DecisionButton >();
			decision.SetDelegate( OnScrollClick );

			//テキストUIが消えきるまで待つ
			lua_controller_.text_window.HideTextWindow();
			while( lua_controller_.text_window.visible ){ yield return 0; }

			//読み込み
            if ( IntroduceManager.category_id > 0 )
            {
                string back_filename = introduce_manager_.back_ground_name;

                Debug.Log( back_filename );

                // For example story/background/story_bg_12.png becomes 12, which LoadTexture
                // receives; the remaining text must be digits only for int.Parse to succeed.
                string back_num = back_filename.Replace( "story/background/story_bg_", string.Empty ).Replace( ".png", string.Empty );

                background.LoadTexture( int.Parse( back_num ) );
                while ( background.is_loading ) { yield return 0;  }
            }

            //API
            yield return StartCoroutine( StoreReadCompleteAPI() );
            while (api_finish_ == false) { yield return 0; }

            loading_animation.Visible( this, false );

            //集合写真風にセットする
            {
                // With 7 active characters, 7 / 2 gives 3, and the view is moved to the x position
                // of character_list[3].
                int col_index = introduce_manager_.character_list.FindAll( p => p.gameObject.activeSelf ).Count / 2;
                float pos_x = introduce_manager_.character_list[ col_index ].transform.localPosition.x;
                ScrollTo( pos_x, 0.0f, true, 0 );
            }

			GameSystem.fade_controller.FadeIn( 0 );

            while( GameSystem.fade_controller.IsFade() || loading_animation.busy ){ yield return 0; }

			return_button.enabled_button = true;
	        AtomAudioPlayer.PlayBGM( "BGM_BOOKSHELF" );

			scroll.gameObject.SetActive(true);
		}

		public override void Final()
		{
 			base.Final();
			introduce_manager_ = null;
	        target_character_ = null;
        }

		/// <summary>
		/// Reverses SetupIntroduceLua: scrolls back to the target, restores its saved priority and
		/// fades the same set of characters back to color_active.
		/// </summary>
		public override void OnEndThread()
		{
			//紹介花壇を戻す
			lua_controller_.ScrollToCharacter( target_character_.id, characters_distance_rate_, true, 0.0f );
			//優先度を戻す
			target_character_.SetPriority( last_character_prioryty_ );

			//キャラクターの色を元に戻す
            {
		        Color to_col = introduce_manager_.color_active;

		        // The skips match the dimming loop in SetupIntroduceLua, so only the characters
		        // that were dimmed are restored.
		        foreach( AdvCharacter chara in introduce_manager_.character_list )
		        {
                    //アクティブでない
                    if ( chara.gameObject.activeSelf == false ){ continue; }
                    //今話しているキャラ
                    if ( chara == target_character_ ){ continue; }
                    //解放状況
                    bool unlock = introduce_manager_.IsUnlockCharacter( chara.character_id );
                    //解放されていないキャラはスキップ
                    if ( unlock == false ){ continue; }

                    //カラー操作
                    StartCoroutine( introduce_manager_.SetColorCoroutine( chara, color_change_elapse_time_, to_col ) );
                }
            }
			target_character_ = null;
			last_character_prioryty_ = 0;

			// The scroll reappears only after the scroll movement started above has finished.
			StartCoroutine( OnEndThreadCoroutine() );
		}

		private IEnumerator OnEndThreadCoroutine()
		{
			while(scrolling == true){ yield return 0; }

			scroll.gameObject.SetActive(true);
		}

        public override void ReturnScene() { StartCoroutine( ReturnSceneCoroutine() ); }

        /// <summary>
        /// Stops the BGM and waits for the daily print clear request before moving on to the book
        /// shelf scene.
        /// </summary>
        private IEnumerator ReturnSceneCoroutine()
        {
            AtomAudioPlayer.StopBGM();

            yield return StartCoroutine( GameSystem.daily_print.PrintClearApi( 33 ) );

            GotoNextScene();
        }

        ///<summary> 次のシーンへ遷移 </summary>
        public override void GotoNextScene() { GameSystem.scene_manager.NextScene( (int)Academy.Common.SceneName.BookShelf ); }

		/// <summary>
		/// Chapter id 1 is taken from the cached chapter list and the story id is category_id plus
		/// 10, so category 2 posts story 12; that chapter and story must be in the list.
		/// </summary>
		private IEnumerator StoreReadCompleteAPI()
		{
			api_finish_ = false;
            GameSystem.scene_manager.ActiveLoadingIcon(true);

			API.StoreReadCompleteAPI api = new API.StoreReadCompleteAPI( this );

			API.StoreReadCompleteAPI.PostData data = new API.StoreReadCompleteAPI.PostData();

			List<API.Chapter> list = AppGameData.temporary.story_chapter_info_list_;

			API.Chapter chapter = list.Find( p => p.id == 1 );

			data.chapter = chapter.id;
			data.story   = chapter.storys.Find( p => p.id == IntroduceManager.category_id + 10 ).id; //ストーリーIDはOfIDで10引いて参照できる

			api.SetPostParam( data );

			yield return StartCoroutine( api.RequestToPost() );

			int code = -1;

			if ( api.data != null )
			{
				code = api.data.code;
			}
			else if ( api.error_data != null )
			{
				code = api.error_data.code;
			}

			// The retry callback starts a fresh coroutine, which sets api_finish_ false again
			// before the new request.
			CheckAPIRequested( code, ()=>{ api_finish_ = true; }, RetryStoreReadCompleteAPI );
		}

		private void RetryStoreReadCompleteAPI( int f )
		{
			StartCoroutine( StoreReadCompleteAPI() );
		}

		/// <summary>
		/// Has no yield, so it is not an iterator itself: the id is stored at call time and the
		/// CSLogAPI enumerator is returned for the caller to run.
		/// </summary>
		private IEnumerator StartCSLogAPI( int chara_id )
		{
			cs_log_chara_id_ = chara_id;

			return CSLogAPI();
		}

		private IEnumerator CSLogAPI()
		{
			api_finish_ = false;
		    GameSystem.scene_manager.ActiveLoadingIcon(true);

			API.CSLogAPI api = new API.CSLogAPI( this );

			API.CSLogPostData data = new API.CSLogPostData();

			data.csLogType = API.csLogType.intoroduceCharaClick;
			data.param = cs_log_chara_id_;

			api.SetPostParam( data );

			yield return StartCoroutine( api.RequestToPost() );

			int code = -1;

			if ( api.data != null )
			{
				code = api.data.code;
			}
			else if ( api.error_data != null )
			{
				code = api.error_data.code;
			}

			CheckAPIRequested( code, ()=>{ api_finish_ = true; }, RetryCSLogAPI );
		}

		private void RetryCSLogAPI( int f )
		{
			StartCoroutine( CSLogAPI() );
		}

        private void OnScrollClick( int flag )
        {
            Vector3 mouse = main_camera.ScreenToWorldPoint( Input.mousePosition );
            // Divides the world point by the controller's horizontal world scale; with a
            // lossyScale.x of 2, a touch at x 4 is tested at x 2.
            float scale = 1.0f / transform.lossyScale.x;

            // Touches count only when the Lua controller reports completion and no script path is
            // playing.
            if ( lua_controller_.is_completed && lua_controller_.playing_lua_path == string.Empty )
            {
                AdvCharacter select_chara = GetTouchCharacter( mouse * scale );

                if ( select_chara != null )
                {
                    if ( GetDerivedManager<IntroduceManager>().IsUnlockCharacter( select_chara.character_id ) == true )
                    {
                        StartCoroutine( SetupIntroduceLua( select_chara ) );
                    }
                    else
                    {
                        Debug.Log( "locked!" );
                    }
                }
            }
        }

        private IEnumerator SetupIntroduceLua( AdvCharacter character )
        {
			scroll.gameObject.SetActive(false);

			// The return button comes back once the click log finishes, but the scroll stays
			// hidden until OnEndThread.
			return_button.enabled_button = false;

			//通信
			StartCoroutine( StartCSLogAPI( character.character_id ) );
			while(api_finish_ == false){ yield return 0; }

            //同じフレームでスクロールしないようにしておく(スクロールサイズを取れないことがある)
            yield return 0;

			return_button.enabled_button = true;

			//先頭にもってくる
			target_character_ = character;
		    last_character_prioryty_ = target_character_.GetPriority();
            // Raises the target to one more than the list size, for example priority 9 with 8
            // characters.
            target_character_.SetPriority( introduce_manager_.character_list.Count + 1 );

		    //紹介花壇の中央に来るように調整する
		    lua_controller_.ScrollToCharacter( target_character_.id, characters_distance_rate_, true, 0.0f );

			//解放キャラはSILLOUETTE状態の色に変える
			{
		        Color to_col = introduce_manager_.color_silhouette;

		        foreach( AdvCharacter chara in introduce_manager_.character_list )
		        {
                    //アクティブでない
                    if ( chara.gameObject.activeSelf == false ){ continue; }
                    //今話しているキャラ
                    if ( chara == target_character_ ){ continue; }
                    //解放状況
                    bool unlock = introduce_manager_.IsUnlockCharacter( chara.character_id );
                    //解放されていないキャラはスキップ
                    if ( unlock == false ){ continue; }

                    //カラー操作
                    StartCoroutine( introduce_manager_.SetColorCoroutine( chara, color_change_elapse_time_, to_col ) );
                }
            }

	        //パスの組み立て
	        string in_directory_path  = BindModule.installTargetPath;
	        string in_root_path       = "story/introduce";
	        string lua_path           = Path.Combine( in_root_path, target_character_.name + ".lua" );
	        // Turns any backslash into a slash, so a character named chara01 plays
	        // story/introduce/chara01.lua.
	        lua_path                  = lua_path.Replace( "\\", "/" );
	        bool   unlock_target      = introduce_manager_.IsUnlockCharacter( target_character_.character_id );
	        NLuaHelper.CSharp.AdvCharacter helper_chara = new NLuaHelper.CSharp.AdvCharacter( target_character_ );

	        lua_controller_.PlayLua( in_directory_path, lua_path, target_character_.name, target_character_.id, helper_chara, unlock_target );

	        // Returns only after the controller reports this path as playing, plus one frame.
	        while( lua_path != lua_controller_.playing_lua_path ){ yield return 0; }
	        yield return 0;
        }
	}
}
