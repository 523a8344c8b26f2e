/*
 * Runs startup for the prophecy scene. Initialize starts GetOddsData, which starts the texture
 * binders, waits for the fade, loads the atlas textures into four materials, then requests odds,
 * friend free-answer counts (skipped for past questions) and tweet data, one after another. Only
 * when all three return code 0 does it load effects, copy the odds into the selected prophecy's
 * answers, spawn the pooled ProphecyManager and load its resources. The header title, BGM, fade-in
 * and back button are set in every case; after that, any error shows a popup and ends the
 * coroutine, otherwise the print check runs and buttons are enabled. Other states read and write
 * answer data through GetAnswerData and SaveAnswerData and set next_state through FsmEvent.
 */
using UnityEngine;
using System.Collections;
using Academy;
using System.Collections.Generic;
using Academy.Prophecy;
using Academy.Common;
using Academy.GameData;
using Academy.UI;

using Object = UnityEngine.Object;

namespace Academy.Prophecy {

/// <summary>
/// 
/// 予言シーンのメインコントローラ
/// 
/// </summary>
public class ProphecyController : SceneControllerBase {
	
	//! 予言マネージャー
	[SerializeField]
	private GameObject	prophecy_manager_object_;

	//! エフェクトオブジェクト
	[SerializeField]
	private GameObject prophecy_effect_object_;
	//! エフェクトオブジェクトプロパティ
	public GameObject prophecy_effect_object {
		get { return prophecy_effect_object_; }
	}

	//! アニメーター
	[SerializeField]
	private Animator effect_animator_;
	//! アニメータープロパティ
	public Animator effect_animator {
		get { return effect_animator_; }
	}

	//! キャラアイコン読み込みコンポーネント
	[SerializeField]
	private CharacterIconBindLoad icon_binder_load_;
	
    /// <summary>
    /// バインダークラス
    /// □使い方
    /// テクスチャを読み込み、読み込んだ箇所に貼り込み
    /// </summary>
    [SerializeField]
    private List<BinderFile> binders_;
    
    /// <summary>
    /// マテリアル設定
    /// </summary>
    [SerializeField]
    private Material material_prophecy_list;
    /// <summary>
    /// LoadAtlas gives these four materials their textures and then sets the fields to null, so it
    /// depends on load_atlas_flag_ to never run that block a second time.
    /// </summary>
    [SerializeField]
    private Material material_prophecy;
    [SerializeField]
    private Material material_arcana_book;
    [SerializeField]
    private Material material_myroom;

    //! エフェクトマネージャー
    [SerializeField]
    private ProphecyEffectManager effect_manager_;
    public ProphecyEffectManager effect_manager {
        get { return effect_manager_; }
    }

    //! 値を受け渡して、各処理の連携を図る用の変数
	private List<ProphecyAnswerData>	prophecy_list_data_ = new List<ProphecyAnswerData> ();

	//! 予言マネージャー
	private ProphecyManager	prophecy_manager_;
    //! 予言マネージャープロパティ
	public ProphecyManager prophecy_manager {
		get{ return prophecy_manager_; }
	}
	//! 次のステート
	private ProphecyState.EventFlag	next_state_;
	//! 次のステートプロパティ
	public ProphecyState.EventFlag next_state{
        get{ return next_state_; }
        set{ next_state_ = value; }
    }

	//! オッズAPIインスタンス
	private API.GetPredictionTestOdsAPI odds_api_;
	//! フレンド無料APIインスタンス
	private API.FreeRideFrendAPI friend_api_;
    //! ツイートAPIインスタンス
    private API.PredictionTweetAPI tweet_api_;
    //! ツイートデータ
    private API.PredictionTweetData tweet_api_data_;

    //! マテリアルにセットするテクスチャ
    private Texture2D texture_prophecy_list;
    /// <summary>
    /// LoadAtlas creates these textures at runtime, and OnDestroy destroys them because textures
    /// created by script are not released together with the component.
    /// </summary>
    private Texture2D texture_prophecy;
    private Texture2D texture_arcana_book;
    private Texture2D texture_myroom;
    //! アトラスフラグ
    private bool load_atlas_flag_ = false;

    /// <summary>
    /// 
    /// オッズ情報をGameDataから取ってきてセットしておく
    /// 
    /// </summary>
	private void GetApiOddsData(){
		// Odds are copied by index, so the server's answerList must have at least as many entries
		// as the local list, in the same order. For example, local answer 2 receives
		// answerList[2].ods.
		for( int i = 0; i < AppGameData.temporary.select_prophecy_data.detail_data.prophecy_answer_data_list.Count; ++i) {
			AppGameData.temporary.select_prophecy_data.detail_data.prophecy_answer_data_list[i].odds_rate = odds_api_.data.ods.answerList[i].ods;
		}
	}
	
	/// <summary>
	/// 
	/// サーバーからデータを取ってくる
	/// 
	/// </summary>
	private IEnumerator GetOddsData() {
        // 初期化処理
        base.Initialize();

        // These texture loads are started without waiting on them, so they run alongside the rest
        // of this coroutine; null is passed as the host.
        foreach (var file in binders_){
            string filename = TextureList.GetFileName(file.tag_);
            StartCoroutine(file.binder_.LoadTexture(filename, (p) =>
            {
                p.Apply();
            },
            null));
        }

        //フェードが終わるまで待つ
        while( GameSystem.fade_controller.IsFade() ) {
            yield return null;
        }
		
		// All buttons stay disabled while loading continues, until ResetButtonFlagAll runs after
		// the print check.
		GameSystem.button_controller.OutButtonFlagAll();

        // On a retry through CodeErrorPopButton, load_atlas_flag_ makes this return at once
        // without reloading.
        yield return StartCoroutine(LoadAtlas());

        // オッズ取得リクエスト
        odds_api_ = new API.GetPredictionTestOdsAPI( this );
		API.OddsPostData param = new API.OddsPostData();
		param.predictionId = AppGameData.temporary.select_prophecy_data.index;
		odds_api_.SetPostParam( param );
		yield return StartCoroutine( odds_api_.RequestToPost() );
		// Each request's error code comes from the response body if there is one, otherwise from
		// the error body, otherwise it is -1, meaning no response came back at all. The friend and
		// tweet requests below follow the same rule.
		int error_code = 0;
		if( odds_api_.data != null ) {
			error_code = odds_api_.data.code;
		} else if( odds_api_.error_data != null ) {
			error_code = odds_api_.error_data.code;
		}else {
            // 通信に失敗していた場合
            error_code = -1;
        }

        // フレンド取得リクエスト
        int friend_error_code = 0;
		// For past-question lists the friend request is skipped and friend_error_code stays 0.
		// GetFriendFreeNumData reads friend_api_.data only when answer_list_type is not 2.
		if( AppGameData.temporary.select_prophecy_data.answer_list_type != (int)ProphecyQuestionState.QuestionState.ANSWER_PAST ) {
			yield return StartCoroutine( FriendAnsNumApi() );
			if( friend_api_.data != null ) {
				friend_error_code = friend_api_.data.code;
			} else if( friend_api_.error_data != null ) {
				friend_error_code = friend_api_.error_data.code;
			}else {
                // 通信に失敗していた場合
                friend_error_code = -1;
            }
		}

        // ツイートリクエスト
        int tweet_error_code = 0;
        // TweetTextApi also keeps the response in tweet_api_data_ when one arrives.
        yield return StartCoroutine(TweetTextApi());
        if (tweet_api_.data != null) {
            tweet_error_code = tweet_api_.data.code;
        }
        else if (tweet_api_.error_data != null) {
            tweet_error_code = tweet_api_.error_data.code;
        } else {
            // 通信に失敗していた場合
            tweet_error_code = -1;
        }

        // エラーが無かったら取得したオッズを当てはめる
		if( error_code == 0 &&  friend_error_code == 0  && tweet_error_code == 0) {
            // エフェクトをロード
            yield return StartCoroutine(effect_manager_.LoadEffectCri());
			// オッズを当てはめる
			GetApiOddsData();
            // プールの生成
            PoolCreate("ProphecyManager", gameObject);
			// A pool named ProphecyManager is created on this object and the manager prefab is
			// registered in it. The manager is spawned from that pool, which lets OnDisable
			// despawn it later.
			PathologicalGames.PrefabPool prefab_pool = new PathologicalGames.PrefabPool(prophecy_manager_object_.transform);
			PrefabPoolCreate( prefab_pool );
			
			//	Mangerを呼び出す時にPoolから引っ張ってくる
			prophecy_manager_ = PoolObjectCreate(prophecy_manager_object_.transform).GetComponent<ProphecyManager>();
			// The manager gets this controller so that its states can call back into FsmEvent and
			// the data accessors.
			prophecy_manager_.Initialize( GetComponent<ProphecyController>() );
			
			// Buttons are turned off again after the manager is set up and stay off until the
			// print check completes.
			GameSystem.button_controller.OutButtonFlagAll();

			yield return StartCoroutine( prophecy_manager_.prophecy_popup.LoadResorce(this) );
            yield return StartCoroutine(prophecy_manager_.QuestionPanelLoadTexture());

        }

		//　問題ならページタイトルを入れ替えとく
		
		if( AppGameData.temporary.select_prophecy_data.answer_list_type == (int)ProphecyQuestionState.QuestionState.ANSWER_LIST ) {
			// The header title follows answer_list_type: answer list, past problem, or the
			// prophecy list for every other value.
			GameSystem.header.PageTitleIdSet(Academy.Header.Header.PageTitle.AnswerList);
		}else if( AppGameData.temporary.select_prophecy_data.answer_list_type == (int)ProphecyQuestionState.QuestionState.ANSWER_PAST ) {
			GameSystem.header.PageTitleIdSet(Academy.Header.Header.PageTitle.PastProblem);
					} else {
			GameSystem.header.PageTitleIdSet(Academy.Header.Header.PageTitle.PropecyList);
		}
		
		//	画面遷移のフェードを実行
		GameSystem.fade_controller.BackOn(FadeController.BackType.kNonePanel, 0, 1, 0.7f, 0 );
		
		//	BGMをセット
		CRI.AtomAudioPlayer.PlayBGM("BGM_PROPHECY", true );
		
		// Character icons are loaded before the fade-in, so they are ready once the screen is
		// visible.
		yield return StartCoroutine( icon_binder_load_.SetCRI( null ) );
		
		GameSystem.fade_controller.FadeIn(0,0,0.3f);

		GameSystem.scene_manager.ActiveLoadingIcon( false );
		
		//フェードが終わるまで待つ
		while( GameSystem.fade_controller.IsFade() ) {
			yield return null;
		}
		
		// ヘッダー設定
		GameSystem.header.SetBackButton( BackButton );
		// The back button is wired up even on the error paths below, so the header works while an
		// error popup is shown.
		GameSystem.header.BackButtonAnimation( true );
		
        // エラーポップアップ
        if (error_code == -1)
        {
            // Errors are checked in the order odds, friend, tweet, and only the first one found is
            // shown. A code of -1 gives a popup whose button retries the whole load through
            // CodeErrorPopButton; any other nonzero code sends the player to MyRoom through
            // ErrorPopButton. For example, with odds 0 and friend -1, the retry popup appears.
            API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, CodeErrorPopButton);
			yield break;
		} else if( error_code != 0 ) {
			API.ErrorCodeList.ErrorCodePopup( error_code, 100, ErrorPopButton );
			yield break;
		}

        if (friend_error_code == -1)
        {
            API.ErrorCodeList.ErrorCodePopup(friend_error_code, 100, null, CodeErrorPopButton);
			yield break;
		} else if( friend_error_code != 0 ) {
			API.ErrorCodeList.ErrorCodePopup( friend_error_code, 100, ErrorPopButton );
			yield break;
		}

        if (tweet_error_code == -1)
        {
            API.ErrorCodeList.ErrorCodePopup(tweet_error_code, 100, null, CodeErrorPopButton);
			yield break;
		} else if( tweet_error_code != 0 ) {
			API.ErrorCodeList.ErrorCodePopup( tweet_error_code, 100, ErrorPopButton );
			yield break;
		}		

        // 印刷チェック
        yield return StartCoroutine(PrintCheck());

        //	ジャンの挨拶処理
        prophecy_manager_.prophecy_question.JyanButtonMovePlay(0);
		
		//	全てのボタンを操作できるようにする
		GameSystem.button_controller.ResetButtonFlagAll();

        // スペシャルカテゴリーポップアップを表示
        if (GameSystem.scene_manager.before_scene_id == (int)SceneName.MyRoom
            && ProphecyUtil.IsSpecialProphecyCategory(AppGameData.temporary.select_prophecy_data)
            && AppGameData.temporary.select_prophecy_data.answer_list_type == (int)ProphecyQuestionState.QuestionState.ANSWER_QUESTION)
        {

            // The special-category popup appears only when the player arrived from MyRoom, the
            // prophecy is in a special category, and the list type is the question type.
            prophecy_manager.special_pop.SpecialPopupView();
        }
	}
	
	/// <summary>
	/// 
	/// フレンドフリー回答API
	/// 
	/// </summary>
	/// <returns>The ans nubs fend free.</returns>
	private IEnumerator FriendAnsNumApi() {
		//	API追加
		friend_api_ = new API.FreeRideFrendAPI(this);
		API.FreeRideParam param = new API.FreeRideParam();
		// The friend API takes the prediction index as uint, while the odds and tweet requests
		// pass it unconverted.
		param.predictionId = (uint)AppGameData.temporary.select_prophecy_data.index;
		friend_api_.SetPostParam(param);
		//	API開始
		yield return StartCoroutine(friend_api_.RequestToPost());
	}
	
    /// <summary>
    /// 
    /// フレンドツイートAPI
    /// 
    /// </summary>
    /// <returns></returns>
    private IEnumerator TweetTextApi() {
        tweet_api_ = new API.PredictionTweetAPI(this);
        API.PredictionTweetAPI.PostParam param = new API.PredictionTweetAPI.PostParam();
        param.predictionId = AppGameData.temporary.select_prophecy_data.index;
        tweet_api_.SetPostParam(param);
        yield return StartCoroutine(tweet_api_.RequestToPost());

        // ツイートデータを保存
        if (tweet_api_.data != null)
        {
            // If there is no response data, tweet_api_data_ keeps whatever it held before, so
            // GetTweetApiData can return null or an earlier response.
            tweet_api_data_ = tweet_api_.data;
        }
    }
	
	/// <summary>
	/// 
	/// エラーポップアップボタン.
	/// 
	/// ゲームデータ取得失敗した時はsceneIdが入っているはずなので
    /// 下の処理でやる必要がる
    /// また、sceneManagerではpop_up_が入っていて、loadSceneすると初期化される
	/// </summary>
	/// <param name="flag">Flag.</param>
	void ErrorPopButton( int flag ) {
        // The flag is ignored; the player is always sent back to MyRoom.
        GameSystem.scene_manager.NextScene( (int)SceneName.MyRoom );
	}

    /// <summary>
    /// コードエラーのポップアップボタン
    /// コード取れなかった時は上記の動作だとまずいので、一回ロードする。
    /// </summary>
    void CodeErrorPopButton(int flag)
    {
        // The screen fades out before the load restarts, and GetOddsData waits for that fade to
        // end before going on.
        GameSystem.fade_controller.FadeOut(0, 1.0f, 0.3f);
        StartCoroutine(GetOddsData());
    }

    /// <summary>
    /// 
    /// 呼ばれるメソッド 
    /// 
    /// </summary>
	public override void Initialize () {
        // The effect object stays hidden until it is used. The timeline depth is set to 1 here,
        // and OnDestroy puts it back to 100.
        prophecy_effect_object_.SetActive( false );
        // タイムラインの深度を予言の時だけ更新
        GameSystem.launcher.SetTimeLineDepth(1);
        StartCoroutine(GetOddsData());
    }

    /// <summary>
    /// 
    /// 破棄時に呼ばれる
    /// 
    /// </summary>
    void OnDisable() {
		// prophecy_manager_ is still null when loading failed before the manager was spawned, so
		// in that case nothing is despawned.
		if( prophecy_manager_ != null )
        {
			prophecy_manager_.DespownProphecyPrefab();
			PoolDespown( prophecy_manager_.transform );
            }
        }
	
	/// <summary>
	/// 
	/// 戻るボタン
	/// 
	/// </summary>
	/// <param name="flag">Flag.</param>
	public void BackButton( int flag ) {
		// The greeting is played with argument 1 before the scene changes to MyRoom.
		GameSystem.header.BackButtonAnimation( false );
		
		//	ジャンの挨拶処理
		prophecy_manager_.prophecy_question.JyanButtonMovePlay(1);
		GameSystem.scene_manager.NextScene( (int)SceneName.MyRoom );
	}
	
	/// <summary>
	/// 
	/// フレンドフリー回答数を取得
	/// 
	/// </summary>
	/// <returns>The frend free number data.</returns>
	public List<API.FriendAnsNumsData> GetFriendFreeNumData() {
		// Returns an empty list when answer_list_type is 2 or when the API sent no nums; otherwise
		// it returns the API's own list instance.
		List<API.FriendAnsNumsData> list = new List<API.FriendAnsNumsData>();
		if( AppGameData.temporary.select_prophecy_data.answer_list_type != 2 ) {
			if( friend_api_.data.tadanori.nums != null ) {
				list = friend_api_.data.tadanori.nums;
			}
		}
		return list;
	}

	/// <summary>
	/// ステートから呼ぶ
	/// 次のステートを設定
	/// </summary>
	/// <param name="event_name">Event name.</param>
	public void FsmEvent( ProphecyState.EventFlag event_name ){
		// The state machine reads this value through the next_state property.
		next_state_ = event_name;
    }

    /// <summary>
	///
	/// 回答選択のリストを返す
	/// 
	/// </summary>
	/// <returns>The answer data.</returns>
	public List<ProphecyAnswerData> GetAnswerData(){
		// After this call, prophecy_list_data_ refers to the game data's own list, so
		// SaveAnswerData writes directly into AppGameData.
		prophecy_list_data_ = AppGameData.temporary.select_prophecy_data.detail_data.prophecy_answer_data_list;
		return prophecy_list_data_;
	}
	
	/// <summary>
	/// 
	/// 回答選択リストを渡して、ゲームデータに保存
	/// 
	/// 保存するタイミングはコマンドの設定
	/// createPredictBettingApi
	/// の再生を行った時に情報を更新
	/// 
	/// </summary>
	/// <param name="answer_data">Answer data.</param>
	/// <param name="save_num">Save number.</param>
	public void SaveAnswerData( List<ProphecyAnswerData> answer_data, int save_num ){
		// already_stamp is recalculated from scratch: it becomes true if any answer has
		// already_answer_word set. For example, flags of false, true, false give true.
		AppGameData.temporary.select_prophecy_data.already_stamp = false;
		// Five fields are copied by index for every stored answer, so answer_data needs at least
		// as many entries as prophecy_list_data_.
		for( int i = 0; i < prophecy_list_data_.Count; ++i) {
			prophecy_list_data_[i].bet_price = answer_data[i].bet_price;
			prophecy_list_data_[i].already_answer_word = answer_data[i].already_answer_word;
			prophecy_list_data_[i].arcana_id = answer_data[i].arcana_id;
			prophecy_list_data_[i].odds_rate = answer_data[i].odds_rate;
			prophecy_list_data_[i].confidence_flag = answer_data[i].confidence_flag;
			if( answer_data[i].already_answer_word) {
				AppGameData.temporary.select_prophecy_data.already_stamp = true;
			}
		}
		// Only the chosen answer's bet_odds_rate is fixed. For example, save_num 1 records answer
		// 1's current odds_rate as the odds for its bet.
		prophecy_list_data_[save_num].bet_odds_rate = answer_data[save_num].odds_rate;
	}
	
	/// <summary>
	/// 
	/// 予言データ取得
	/// 
	/// </summary>
	/// <returns>The question data.</returns>
	public ProphecyData GetQuestionData(){
		ProphecyData data = AppGameData.temporary.select_prophecy_data;
		return data;
	}

    public override void OnDestroy() {
        // Header, timeline depth and fade background are restored here, undoing what Initialize
        // and GetOddsData changed for this scene.
        GameSystem.header.ResetBackButton();
        //  削除するときにデプスを戻してあげる
        GameSystem.launcher.SetTimeLineDepth(100);

        GameSystem.fade_controller.BackOff(FadeController.BackType.kNonePanel);

        //Destroyｓ
        if (texture_prophecy_list != null) Destroy(texture_prophecy_list);
        if (texture_prophecy != null) Destroy(texture_prophecy);
        if (texture_arcana_book != null) Destroy(texture_arcana_book);
        if (texture_myroom != null) Destroy(texture_myroom);

    }
	
	/// <summary>
	/// 
	/// ツイートAPIデータを渡す
	/// 
	/// </summary>
	/// <returns>The API data.</returns>
	public API.PredictionTweetData GetTweetApiData() {
		return tweet_api_data_;
	} 

    /// <summary>
    /// 
    /// 印刷AP取得
    /// 
    /// </summary>
    /// <returns></returns>
    private IEnumerator PrintCheck()
    {
        // Buttons are disabled while the daily print runs. The loop checks is_end once per frame
        // and turns the buttons back on when it becomes true.
        GameSystem.button_controller.OutButtonFlagAll();

        GameSystem.daily_print.InScene();
        while (!GameSystem.daily_print.is_end)
        {
            yield return null;
        }

        GameSystem.button_controller.ResetButtonFlagAll();
    }

    /// <summary>
    /// アトラスのテクスチャを読み込んでマテリアルにセットする
    /// </summary>
    private IEnumerator LoadAtlas()
    {
        // Each texture starts at 1x1, and LoadImage resizes it to the decoded image. The raw bytes
        // are removed from the binder cache once decoded, and the flag keeps all four from being
        // loaded again.
        if (!load_atlas_flag_)
        {
            // まずは全部読み込む
            texture_prophecy_list = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            string file_name = TextureList.GetFileName("PROPHECY_LIST");
            yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
            texture_prophecy_list.LoadImage(GameSystem.binder.load_files[file_name]);
            GameSystem.binder.RemoveFile(file_name);
            material_prophecy_list.mainTexture = texture_prophecy_list;

            texture_prophecy = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            file_name = TextureList.GetFileName("PROPHECY");
            yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
            texture_prophecy.LoadImage(GameSystem.binder.load_files[file_name]);
            GameSystem.binder.RemoveFile(file_name);
            material_prophecy.mainTexture = texture_prophecy;

            texture_arcana_book = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            file_name = TextureList.GetFileName("ARCANA_BOOK");
            yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
            texture_arcana_book.LoadImage(GameSystem.binder.load_files[file_name]);
            GameSystem.binder.RemoveFile(file_name);
            material_arcana_book.mainTexture = texture_arcana_book;

            texture_myroom = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            file_name = TextureList.GetFileName("MYROOM");
            yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
            texture_myroom.LoadImage(GameSystem.binder.load_files[file_name]);
            GameSystem.binder.RemoveFile(file_name);
            material_myroom.mainTexture = texture_myroom;

            material_prophecy = null;
            material_prophecy_list = null;
            material_arcana_book = null;
            material_myroom = null;

            // フラグ
            load_atlas_flag_ = true;
        }
    }

    #region Binder関連
    // バインダー用の構造体
    [System.Serializable]
    struct BinderFile
    {
        /// <summary>
        /// tag_ is turned into a file name through TextureList.GetFileName before binder_ loads it.
        /// </summary>
        public string tag_;
        public SetBinderTexture binder_;
    }
    #endregion
}

}
