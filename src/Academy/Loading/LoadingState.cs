/*
 * Drives app startup through nested states of a state machine that owns itself: onStart
 * initialises the LoadingController and enters InitState, and onUpdate forwards each frame to the
 * current state's OnProc. InitState clears local files, caps the frame rate and hands over to
 * GetMasterDataState, which loads decrypted master data, sound, textures and atlases one after
 * another before GetBRIDGETokenState runs. That state and LoginState obtain a session and the
 * user's data, or send a user with no stored ID or with certain login codes to NewUserCreateState.
 * Existing users then pass through OptionLoadState, TutorialFinishedConnectionState and
 * CheckTutorialEndState, each re-entering itself from an error popup, and end in MyRoom or, while
 * the first tutorial story is unfinished, in the Story scene in tutorial mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using NCMB;

using FSM;
using CRI;
using Academy.Story;
using Academy.Story.BaseClass;

namespace Academy.Loading {

    public class LoadingState : StateMachine<LoadingState> {
        LoadingController controller;

        protected override void onAwake() {
            SetOwner( this );
			controller = GetComponent<LoadingController>();
        }
        protected override void onStart() {
            // The controller, and with it the loading pool, is set up before the first state is
            // entered.
            controller.Initialize();
            this.SetState<InitState>();
        }
        protected override void onUpdate() {
            mainState.OnProc();
        }
        protected override void onRelease() {
            // The base release runs first and the controller's Final last.
            base.onRelease();
            controller.Final();
        }

        //初期化
        public class InitState : StateMachine<LoadingState>.StateModule {
            public override void OnEnter() {

                // スタンバイ以外のユーザーの手元に存在するファイルを削除
                GameSystem.binder.RemoveFileAll();

                // Application.targetFrameRate is global, so the 30 frames per second cap stays for
                // later scenes too.
                Application.targetFrameRate = 30;

                GameSystem.fade_controller.FadeIn( 0 );

                // Master data is loaded before any of the network states that follow.
                state_machine.SetState<GetMasterDataState>();
            }
            public override void OnProc() { }
            public override void OnExit() {
            }
        }

		public class GetBRIDGETokenState : StateMachine<LoadingState>.StateModule
		{
			public override void OnEnter()
			{
				state_machine.StartCoroutine( LoadSync() );
			}
			public override void OnProc() { }
			public override void OnExit() { }

			private IEnumerator LoadSync()
			{
				// A missing user ID skips the token request and goes straight to new-user
				// creation.
				if(GameConfig.UserID != null)
				{
					API.GetBRIDGETokenAPI api = new API.GetBRIDGETokenAPI(state_machine);
					yield return state_machine.StartCoroutine(api.RequestToPost());

					// Uses the data code when a response arrived, the error_data code when only
					// that exists, and -1 when neither does.
					int code = api.data == null ? (api.error_data == null ? -1 : api.error_data.code) : api.data.code;

					switch(code)
					{
						case 0:
							Debug.Log( "LoginState" );
							// The native token from the response is handed on, and this coroutine
							// waits for the session request to finish.
							yield return state_machine.StartCoroutine(GetNativeSession(api.data.nativeToken));
							break;
						default:
							Debug.Log( "ErrorCodePopup" );
                            // Any non-zero code, including -1, shows a popup whose
                            // CloseBridgErrorPop callback sets this state again, so the token
                            // request starts over.
                            API.ErrorCodeList.ErrorCodePopup(code, 100, null, CloseBridgErrorPop, 100);
							break;
					}
				}
				else
				{
					Debug.Log("NewUserCreateState");
					state_machine.SetState<NewUserCreateState>();
				}
			}
			private IEnumerator GetNativeSession(string in_native_token)
			{
				Debug.Log(in_native_token);

				API.GatewayNativeSessionCreateAPI api = new API.GatewayNativeSessionCreateAPI(state_machine);

				API.NativeSessionCreateData post = new API.NativeSessionCreateData(){ nativeToken = in_native_token };
				
				api.SetPostParam( post );
				
				yield return state_machine.StartCoroutine(api.RequestToPost());
				
				// Only a missing data together with a present error_data shows the popup; every
				// other outcome, including both being null, moves on to LoginState.
				if(api.data == null && api.error_data != null)
				{
                    API.ErrorCodeList.ErrorCodePopup(api.error_data.code, 100, null, CloseBridgErrorPop, 100);
				}
				else
				{
					state_machine.SetState<LoginState>();
				}
			}

			private void CloseBridgErrorPop( int in_code )
			{
				Debug.Log("CloseBridgErrorPop");
				state_machine.SetState<GetBRIDGETokenState>();
			}
		}

        //ログインユーザーデータAPIのリクエスト
        public class LoginState : StateMachine<LoadingState>.StateModule {
            public override void OnEnter() {
                state_machine.StartCoroutine( LoadSync() );
            }
            public override void OnProc() { }
            public override void OnExit() {
            }

            /// <summary>
            /// Registers the stored NCMB object id with the server when one exists; with no id the
            /// request is skipped, and both paths end in OptionLoadState.
            /// </summary>
            private IEnumerator NCMBRegist()
            {
                if ( GameConfig.ObjectId != null)
                {
                    API.NCMBRegistAPI api = new API.NCMBRegistAPI( state_machine );

                    API.NCMBRegistAPI.PostParam post = new API.NCMBRegistAPI.PostParam();
                    post.ncmbId = GameConfig.ObjectId;
                    api.SetPostParam( post );

                    yield return state_machine.StartCoroutine( api.RequestToPost() );
                    // api.data is checked only when a response came back; a transport failure
                    // with no data skips the check. The state then moves to options whatever the result.
                    if ( api.data != null )
                    switch (api.data.code)
                    {
                        case 0:
                            break;
                        default:
                            // A non-zero code only logs the number of messages; the flow continues
                            // as normal.
                            Debug.LogError(api.data.messages.Length);
                            break;
                    }
                }
                state_machine.SetState<OptionLoadState>();
            }

            private IEnumerator LoadSync() {
                //サーバーにリクエストを送る
                API.LoginUserDataAPI api = new API.LoginUserDataAPI( state_machine );
                yield return state_machine.StartCoroutine( api.RequestToPost() );

                int error_code = 0;
                if ( api.data != null ) { error_code = api.data.code; }//正常にサーバーが受け取ったコードが返される
                else if ( api.error_data != null ) { error_code = api.error_data.code; }//通信失敗時は400番代が返される
                else { error_code = -1; }//通信エラー やられた

                switch( error_code ) {
                    case 0: // 正常取得
						// On success NCMBRegist runs next, and it moves the machine on to
						// OptionLoadState.
						state_machine.StartCoroutine(NCMBRegist());
                        break;
                    case 20007: //ユーザーが存在していない = 新規ユーザー
                        state_machine.SetState<NewUserCreateState>();
                        break;
                    // Handled the same way as 20007: the user is treated as new.
                    case 20110:
                        state_machine.SetState<NewUserCreateState>();
                        break;
                    default:
                        // Other codes, -1 included, show a popup whose PushErrorEnd callback
                        // returns to the Title scene instead of retrying.
                        API.ErrorCodeList.ErrorCodePopup(error_code, 100, PushErrorEnd, null, 100);
                        break;
                }
            }

            private void PushErrorEnd( int flag )
            {
                GameSystem.scene_manager.NextScene( (int)Academy.Common.SceneName.Title );
            }

            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess( in_response );
            }

            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure( in_response );
            }
        }

        //オプションデータ取得
        public class OptionLoadState : StateMachine<LoadingState>.StateModule {
            public override void OnEnter()
            {
                // The loading icon stays on from here until the success or failure callback turns
                // it off.
                GameSystem.scene_manager.ActiveLoadingIcon(true);

                API.OptionLoadAPI api = new API.OptionLoadAPI( state_machine );
                state_machine.StartCoroutine( Request<BaseAPIRequest,API.OptionData>( api ) );
            }
            public override void OnProc() { }
            /// <summary>
            /// Leaving the state stops the request, so a late response does not reach this state.
            /// </summary>
            public override void OnExit() { RequestStop(); }

            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess( in_response );

                GameSystem.scene_manager.ActiveLoadingIcon(false);
                state_machine.SetState<TutorialFinishedConnectionState>();
            }
            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure( in_response );

                GameSystem.scene_manager.ActiveLoadingIcon(false);

                // Closing the popup sets OptionLoadState again, so its OnEnter starts a new
                // options request.
                API.ErrorCodeList.ErrorCodePopup( in_response.code, 550, null, (int in_code) => { this.state_machine.SetState<OptionLoadState>(); }, 100 );
            }
        }

        //チュートリアル完了失敗用API
        public class TutorialFinishedConnectionState : StateMachine<LoadingState>.StateModule {
            public override void OnEnter()
            {
                GameSystem.scene_manager.ActiveLoadingIcon(true);

                API.TutorialFinishedAPI api = new API.TutorialFinishedAPI( state_machine );
                // Same pattern as OptionLoadState: icon on, request, then on success move to the
                // tutorial check, on failure a popup that re-enters this state.
                state_machine.StartCoroutine( Request<BaseAPIRequest,API.TutorialFinishList>( api ) );
            }
            public override void OnExit() { RequestStop(); }
            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess( in_response );

                GameSystem.scene_manager.ActiveLoadingIcon(false);

                state_machine.SetState<CheckTutorialEndState>();
            }
            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure( in_response );

                GameSystem.scene_manager.ActiveLoadingIcon(false);

                API.ErrorCodeList.ErrorCodePopup( in_response.code, 550, null, (int in_code) => { this.state_machine.SetState<TutorialFinishedConnectionState>(); }, 100 );
            }
        }

        public class CheckTutorialEndState : StateMachine<LoadingState>.StateModule {
            public override void OnEnter()
            {
                API.StoryInfoAPI api = new API.StoryInfoAPI( state_machine );
                // A successful response must leave AppGameData.temporary.story_chapter_info_list_
                // filled, because the success handler checks it and IsFirstTutorialEnd reads it.
                state_machine.StartCoroutine( Request<BaseAPIRequest,API.StoryList>( api ) );
            }
            public override void OnExit() { RequestStop(); }
            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess( in_response );

                if ( AppGameData.temporary.story_chapter_info_list_ == null )
                {
                    // A success that left the chapter list null is turned into a failure with code
                    // -1, so the popup and retry path runs.
                    in_response.code = -1;
                    RequestFailure( in_response );
                }
                else
                {
                    state_machine.StartCoroutine( NextScene() );
                }
            }
            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure( in_response );

                API.ErrorCodeList.ErrorCodePopup( in_response.code, 550, null, (int in_code) => { this.state_machine.SetState<CheckTutorialEndState>(); }, 100 );
            }

            /// <summary>
            /// Returns true only if some chapter whose chapterDisp is 1 contains a story with id 1
            /// and status 2; an empty list gives false.
            /// </summary>
            private bool IsFirstTutorialEnd()
            {
                //チュートリアルがおわっているかどうか
                foreach( API.Chapter chapter in AppGameData.temporary.story_chapter_info_list_ )
                {
                    if ( chapter.chapterDisp != 1 ){ continue; }

                    foreach( API.Episode story in chapter.storys )
                    {
                        if ( story.id != 1 ){ continue; }

                        if ( story.status == 2 ){ return true; }
                    }
                }

                return false;
            }

            private IEnumerator NextScene()
            {
                // Users who finished that story go to MyRoom; all others are sent back into the
                // tutorial story.
                if ( IsFirstTutorialEnd() == true ){ GameSystem.scene_manager.NextScene( (int)Academy.Common.SceneName.MyRoom ); }
                else
                {
                    List<string> back_ground_list = ResourceManager.tutorial_background;

                    int back_num = int.Parse( back_ground_list[ UnityEngine.Random.Range( 0, back_ground_list.Count ) ].Replace( "story/background/story2_bg_", string.Empty ).Replace( ".png", string.Empty ) );

                    // Avatar textures are deleted and tutorial mode is set before the fade,
                    // matching NewUserCreateState.
                    CharacterCoordinator.DeleteAvatarTex();
                    StoryManager.SetTutorialMode();

                    GameSystem.fade_controller.FadeOut( 0 );
                    // The scene changes only once the fade-out has finished.
                    while( GameSystem.fade_controller.IsFade() ){ yield return 0; }

                    GameSystem.scene_manager.NextScene( (int)Academy.Common.SceneName.Story, false );
                }
            }
        }

        //新UID登録
        public class NewUserCreateState : StateMachine<LoadingState>.StateModule {
            /// <summary>
            /// Runs without contacting the server, after GetBRIDGETokenState found no user ID or
            /// LoginState received code 20007 or 20110.
            /// </summary>
            public override void OnEnter() {

                //アバター画像削除
                CharacterCoordinator.DeleteAvatarTex();

                // チュートリアルのプレイ状況をクリア
                StoryManager.SetTutorialMode();

                state_machine.StartCoroutine( NextScene() );
            }

            /// <summary>
            /// Same ending as the tutorial branch of CheckTutorialEndState: fade out, wait, then
            /// load the Story scene.
            /// </summary>
            private IEnumerator NextScene()
            {
                List<string> back_ground_list = ResourceManager.tutorial_background;

                int back_num = int.Parse( back_ground_list[ UnityEngine.Random.Range( 0, back_ground_list.Count ) ].Replace( "story/background/story2_bg_", string.Empty ).Replace( ".png", string.Empty ) );

                GameSystem.fade_controller.FadeOut( 0 );
                while( GameSystem.fade_controller.IsFade() ){ yield return 0; }

                GameSystem.scene_manager.NextScene( (int)Academy.Common.SceneName.Story, false );
            }

            public override void OnProc() { }
            public override void OnExit() {
            }
        }

        //データ取得
        public class GetMasterDataState : StateMachine<LoadingState>.StateModule {

            /// <summary>
            /// Holds the running LoadSync enumerator started by OnEnter.
            /// </summary>
            private IEnumerator enumerator_;

            public override void OnEnter() {

                // Stops every coroutine still running on the machine before the master data load
                // starts.
                state_machine.StopAllCoroutines();
                enumerator_ = LoadSync();
                state_machine.StartCoroutine( enumerator_ );
                Debug.Log( enumerator_ );
            }
            public override void OnProc() { }
            public override void OnExit() {
            }

            /// <summary>
            /// Each coroutine step is awaited before the next begins, while LoadText and LoadURL
            /// run synchronously in between. The header is set up only after everything, atlas
            /// textures included, has loaded, and only then does the token state start.
            /// </summary>
            private IEnumerator LoadSync()
            {
                LoadText();
                yield return state_machine.StartCoroutine( LoadArcanaData() );
                yield return state_machine.StartCoroutine( LoadSound() );
                yield return state_machine.StartCoroutine( LoadStoryKeyList() );
                LoadURL();
                yield return state_machine.StartCoroutine( LoadTextureList() );

                yield return state_machine.StartCoroutine( LoadEventsReplaceList() );

                yield return state_machine.StartCoroutine( LoadAtlasTexture() );

                GameSystem.header.Initialize();
                GameSystem.header.CreateHeaderEffect();

                state_machine.SetState<GetBRIDGETokenState>();
            }

            /// <summary>
            /// Sets the cue, key and ADX group tables from three decrypted data blocks; the rest of
            /// the method runs only when ADX is in use.
            /// </summary>
            private IEnumerator LoadSound()
            {
                //サウンドリスト(Cue名とシート名、タグとCue名、ADXの連番)の設定
                AtomAudioPlayer.SetSoundData( ResourceManager.GetDecryptCodeData( "sound_list" ), ResourceManager.GetDecryptCodeData( "sound_key_list" ), ResourceManager.GetDecryptCodeData( "adx_file_group_list" ) );

                //ADXの場合のみやってくれ
                if ( AtomAudioPlayer.IsUseADX() == true )
                {
                    List<string> group_name_list = new List<string>();

                    foreach( AtomAudioPlayer.ADXFileGroup group in AtomAudioPlayer.ADXFileGroupList )
                    {
                        group_name_list.Add( group.file_group_name );
                    }

                    //重複するものもあるので削除

                    group_name_list.Sort();

                    // After the sort, equal names sit next to each other. Slot 0 stays 0 and each
                    // later slot records the index of a repeat; for BGM_A, SE_A, SE_A the loop
                    // compares pairs 0-1 and 1-2, stores 2 in slot 1, and the next pass nulls
                    // entry 2.
                    int [] same_index = new int[ group_name_list.Count ];
                    int count = 0;
                    int index = 0;

                    same_index[0] = 0;

                    do
                    {
                        if ( group_name_list[index] == group_name_list[index+1] )
                        {
                            same_index[ ++count ] = ( index + 1 );
                        }
                    }while( ++index + 1 != group_name_list.Count );

                    for ( int i = (same_index.Length - 1); i > 0; --i )
                    {
                        if ( same_index[i] == 0 ){ continue; }

                        group_name_list[ same_index[i] ] = null;
                    }

                    //読む

                    foreach( AtomAudioPlayer.ADXFileGroup group in AtomAudioPlayer.ADXFileGroupList )
                    {
                        // Reads the groups again from ADXFileGroupList, not from
                        // group_name_list, so the nulls set above affect only that local list.
                        if ( group.file_group_name == null ){ continue; }

                        bool is_se = group.file_group_name.StartsWith( "SE" );

                        BindModule.ADXGroup adx_group = ( is_se == true ) ? GameSystem.global_se_group : GameSystem.global_bgm_group;

                        // Each group's global SE or BGM set is cleared, then one frame passes
                        // before its sheets are queued.
                        adx_group.DeleteFiles();
                        yield return 0;

                        // Every used sheet becomes a cue sheet entry for the group; for SE sheets
                        // the cached audio asset is also marked to load as a cue sheet.
                        foreach( AtomAudioPlayer.ADXFileGroup.SheetName sheet in group.used_sheet_list )
                        {
                            CuesheetPostData cue_sheet = new CuesheetPostData( group.acb, null, sheet.file_name );

                            if ( is_se == true )
                            {
                                CacheAudioAsset asset = ResourceManager.GetAudioAsset( group.acb, sheet.real_name );
                                asset.load_type = (int)BindModule.ADXPostData.LoadFileType.CueSheet;

                                adx_group.CashePush( group.file_group_name, cue_sheet, false );
                            }
                            else
                            {
                                adx_group.CashePush( group.file_group_name, cue_sheet );
                            }
                        }
                    }

                    yield return 0;

                    //ロード
                    {
                        // At most 64 packages are loaded per frame.
                        int ext = 64;
                        List<ADXPackageBase> s_list = new List<ADXPackageBase>();
                        List<ADXPackageBase> b_list = new List<ADXPackageBase>();

                        foreach( AtomAudioPlayer.ADXFileGroup group in AtomAudioPlayer.ADXFileGroupList )
                        {
                            if ( group.file_group_name == null ){ continue; }

                            bool is_se = group.file_group_name.StartsWith( "SE" );

                            BindModule.ADXGroup proc_group = ( is_se == true ) ? GameSystem.global_se_group : GameSystem.global_bgm_group;

                            // Groups for which IsExists returns false for their .acb file are left
                            // out of the load.
                            if ( proc_group.IsExists( group.file_group_name, group.acb + ".acb" ) == false )
                            {
                                continue;
                            }

                            // Takes every name in file_name_list of the shared global SE or BGM
                            // group.
                            foreach( string asset in proc_group.file_name_list )
                            {
                                if ( is_se == true )
                                {
                                    s_list.Add( new ADXPackageBase( asset, proc_group.acb_directory ) );
                                }
                                else
                                {
                                    b_list.Add( new ADXPackageBase( asset, proc_group.acb_directory ) );
                                }
                            }
                        }

                        // Every SE package is loaded before any BGM package, and each batch starts
                        // after a one-frame yield; 150 SE packages load as 64, 64 and 22 over
                        // three frames.
                        while( s_list.Count > 0 )
                        {                                
                            yield return 0;

                            for ( int i = 0; i < ext && s_list.Count > 0; ++i )
                            {                                
                                ADXPackageBase s = s_list[0];

                                s_list.RemoveAt(0);
                                s.Load();
                            }
                        }

                        while( b_list.Count > 0 )
                        {                                
                            yield return 0;

                            for ( int i = 0; i < ext && b_list.Count > 0; ++i )
                            {                                
                                ADXPackageBase b = b_list[0];
                                b_list.RemoveAt(0);
                                b.Load();
                            }
                        }
                    }
                }
            }

            private void LoadText() {
                Debug.Log( "LoadText" );
                // みんなのゲームメッセージを取得
                string json = ResourceManager.GetDecryptCodeData("game_message_list");
                Debug.Log( json );
                // GameTextBank receives the decrypted game message list before any other data is
                // loaded.
                GameTextBank.GameTextList.Load(json);
            }

            private IEnumerator LoadArcanaData() {

                //json
                string arcana = ResourceManager.GetDecryptCodeData( "ArcanaData" );
                string skill = ResourceManager.GetDecryptCodeData( "SkillData" );
                string user = ResourceManager.GetDecryptCodeData( "UserParameter" );
                string suit = ResourceManager.GetDecryptCodeData( "SuitData" );
                string exp = ResourceManager.GetDecryptCodeData( "ArcanaExpTable" );
                string rank = ResourceManager.GetDecryptCodeData( "ArcanaRankTable" );
                string grow = ResourceManager.GetDecryptCodeData( "ArcanaGrowthTable" );
                string property = ResourceManager.GetDecryptCodeData( "PropertyData" );

                //set
                AppGameData.SetArcanaData( arcana );
                AppGameData.SetSkillData( skill );
                AppGameData.SetUserData( user );
                AppGameData.SetSuitData( suit );
                AppGameData.SetExpData( exp );
                AppGameData.SetRankData( rank );
                AppGameData.SetGrowData( grow );
                AppGameData.SetPropertyData( property );

                GameSystem.SetUserData();

                yield return true;
            }

            private IEnumerator LoadStoryKeyList() {
                string json = string.Empty;
                // The decrypted story key list goes to StoryManagerBase.
                json = ResourceManager.GetDecryptCodeData("story_key");
                Debug.Log( json );
                StoryManagerBase.SetKeyList(json);
                yield return 0;
            }

            private void LoadURL() {
                string json = ResourceManager.GetDecryptCodeData( "url_list" );
                Debug.Log( json );
                // The decrypted URL list is loaded synchronously, between the story keys and the
                // textures.
                URLList.LoadURLList( json );
            }

            private IEnumerator LoadTextureList() {

                string json = ResourceManager.GetDecryptCodeData("image_url_list");
                Debug.LogWarning( "loadstart : "+System.DateTime.Now );
                // The two warning logs bracket the texture list load with the current time.
                TextureBank.TextureList.Load(json);
                Debug.LogWarning( "loadend : "+System.DateTime.Now );

                List<string> texture_path_list = AppGameData.temporary.download_texture_path_list_;

                //同じパスになっている物が混ざっているので除外する
                List<KeyValuePair<string,int>> path_list = new List<KeyValuePair<string,int>>();

                // Each texture entry becomes a pair of its file key and 0, or SUB_TEX_IDX when its
                // subtype is non-zero.
                foreach ( TextureBank.TextureInfo info in TextureBank.TextureList.list ){ path_list.Add( new KeyValuePair<string, int>( info.filekey, ( info.subtype != 0 ) ? TextureBank.TextureList.SUB_TEX_IDX : 0 ) ); }

                int i = 0;
                // A pair that occurs more than once has every copy removed and a single one
                // appended at the end; A, B, A becomes B, A after the first pass, and the later A
                // is then unique.
                while( i < path_list.Count )
                {
                    KeyValuePair<string, int> temp = path_list[i];

                    if ( path_list.Contains( temp ) == true )
                    {
                        if ( path_list.FindAll( p => p.Key == temp.Key && p.Value == temp.Value ).Count != 1 )
                        {
                            path_list.RemoveAll( p => p.Key == temp.Key && p.Value == temp.Value );
                            path_list.Add( temp );
                        }
                    }

                    ++i;
                }

                //サーバーから落としてきたやつをリストから除外するおかげでAlpha付きのをはじく処理を削らないでよくなった

                //ファイルパスのみしか保存されていないのでパスからそれぞれが属するList番号をおしつける
                foreach( string path in texture_path_list )
                {
                    int index;
                    if ( BackGroundData.IsExistTextureFile( path, out index ) == true )
                    {
                        path_list.Add( new KeyValuePair<string, int>( path, index ) );
                    }

                    if ( CameraData.IsExistTextureFile( path, out index ) == true )
                    {
                        path_list.Add( new KeyValuePair<string, int>( path, index ) );
                    }

                    if ( TextureBank.IsExistTextureFile( path, out index ) == true )
                    {
                        // A texture bank index 0x20 is stored as 0x100020, which the priority
                        // checks below treat as High.
                        path_list.Add( new KeyValuePair<string, int>( path, index + 0x100000 ) );
                    }
                }

                yield return 0;

                {
                    int ext = 128;

                    for ( int less = 0; less < path_list.Count; less += ext )
                    {
                        // With 300 pairs the batches are 128, 128 and 300 % 128 = 44.
                        int count = ( path_list.Count >= less + ext ) ? ext : ( path_list.Count % ext );

                        List<KeyValuePair<string, int>> list = path_list.GetRange( less, count );

                        foreach( KeyValuePair<string, int> pair in list )
                        {
                            // Pairs not matched by any check below load with Low priority; the
                            // checked values do not overlap, so at most one assignment applies.
                            CacheTexture.Priority p = CacheTexture.Priority.Low;

                            if ( pair.Value == 0xFF ){ p = CacheTexture.Priority.High; } //背景
                            if ( pair.Value == 0x0F ){ p = CacheTexture.Priority.Middle; } //カメラ
                            if ( ( pair.Value == 0x100020 ) || ( pair.Value == 0x100041 ) || ( pair.Value == 0x100042 ) ) { p = CacheTexture.Priority.High; } //イラスト ジャケ ミニgif

                            ImagePackage.Load( pair.Key, p );
                        }

                        // One frame passes after each batch of up to 128 image loads.
                        yield return 0;
                    }
                }

                yield return 0;
            }
			
			private IEnumerator LoadEventsReplaceList()
			{
				string json = ResourceManager.GetDecryptCodeData( "event_replace_list" );
				Debug.Log(json);
				EventsReplaceList.LoadReplaceList(json);
				// The decrypted event replace list is loaded, then one frame passes.
				yield return 0;
			}

			private IEnumerator LoadAtlasTexture()
			{
                // The atlas textures load one after another, each awaited before the next.
                yield return state_machine.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.Birthday       ) );
                yield return state_machine.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.DailyPrint     ) );
                yield return state_machine.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.Header         ) );
                yield return state_machine.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.Number         ) );
                yield return state_machine.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.Shop           ) );
                yield return state_machine.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.ArcanaAttr     ) );
                yield return state_machine.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.ArcanaCommon   ) );
                yield return state_machine.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.ArcanaCard     ) );
                yield return state_machine.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.ArcanaCardMono ) );
                yield return state_machine.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.Divination     ) );
                yield return state_machine.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.NoticeInfo     ) );
			}
        }
    }
}
