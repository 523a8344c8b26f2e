/*
 * Switches Unity scenes by id. NextScene records the previous and next ids, optionally fades out
 * and shows the loading icon, then starts _NextScene. _NextScene loads the scene at index 1
 * (logged as CleanSpace), activates it once the fade has ended, frees unused assets, and loads the
 * target scene the same way. is_loading_ blocks a second request until the sequence ends, and the
 * component is enabled only while it runs. Ids index the name table built in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.Common;

namespace Academy {
    /// <summary>
    /// アプリケーションのシーン全体を管理するクラス
    /// </summary>
    public class SceneManager : MonoBehaviour {
        [SerializeField] private int before_scene_id_;
        [SerializeField] private int current_scene_id_;
        [SerializeField] private int next_scene_id_;

        [SerializeField] private GameObject loading_icon;

#region プロパティ
        //--------------------------------------------------------------
        // シーンIDのプロパティ (getter)
        //--------------------------------------------------------------
        public int current_scene_id {
            get { return this.current_scene_id_; }
            set { this.current_scene_id_ = value; }
        }
        public int next_scene_id { get { return this.next_scene_id_; } }
        public int before_scene_id { get { return this.before_scene_id_; } }
#endregion
        
#region パブリックメソッド
        //--------------------------------------------------------------
        //  処理
        //--------------------------------------------------------------
        public void NextScene ( int in_scene_id ) {
            this.NextScene(in_scene_id, true);
        }
        public void NextScene(int in_scene_id, bool is_fade) {
            this.NextScene(in_scene_id, is_fade, true) ;
        }
        public void NextScene ( int in_scene_id, bool is_fade, bool is_loading_icon ) {
            if (this.is_loading_ ) { // loadingが終わってないのに呼ばれたらエラー
                Debug.LogError("is already starting scene load!");
                return;
            }
            this.is_loading_   = true;             // load開始の合図
            // Reloading the current scene leaves before_scene_id unchanged.
            if (in_scene_id != this.current_scene_id_) {
                this.before_scene_id_ = this.current_scene_id_;
            }
            this.next_scene_id_ = in_scene_id;       // 次のシーンIDをメンバ変数に保存
            this.enabled       = true;             // 使ってなかったSceneManagerをここで起動

            if ( is_fade ) {
                GameSystem.fade_controller.FadeOut(100, 1.0f, 0.3f, default(Color));
            }

            this.ActiveLoadingIcon(is_loading_icon);
            StartCoroutine(this._NextScene());     // 次のシーンを探してロード
        }
        public void SetTimeScale ( float time_scale ) {
            // This is the global Unity setting, so 0 stops anything driven by Time.deltaTime, such
            // as SetColorCoroutine fades.
            Time.timeScale = time_scale;
        }
        public void ActiveLoadingIcon(bool isActive) {
            // The touch effect is hidden whenever the loading icon is shown, and shown again when
            // it is hidden.
            Academy.TouchEffect.TouchEffectController.SetActive(!isActive);
            this.loading_icon.SetActive(isActive);
        }
#endregion//パブリックメソッド
#region プライベートメソッド
        //--------------------------------------------------------------
        //  初期化
        //--------------------------------------------------------------
        private void Awake () {
            // Builds the id-to-name table from the first 21 SceneName values, so id n loads the
            // scene named by SceneName n.
            for(int i = 0; i < 21; ++i) {
                SceneName sname = (SceneName)i;
                this.scenes_.Add(sname.ToString());
            }
        }
        private void Start () {
            this.ActiveLoadingIcon(false);
            this.is_loading_ = false;     // loading終わったので、シーン切り替えOKの合図
            this.enabled    = false;     // SceneManager自身のUpdateは不必要なので切っておく
        }
        //--------------------------------------------------------------
        // シーンロード用の非同期処理メソッド
        //--------------------------------------------------------------
        private IEnumerator _NextScene () {
            GameSystem.popup_manager.Release();
            if (GameSystem.scene_controller != null) {
                GameSystem.scene_controller.ChangeScene();
            }
            this.l_async = UnityEngine.Application.LoadLevelAsync(scenes_[1]);     // 次のシーンを探しだしての非同期ロード開始
            // With activation held, Unity stops progress at 0.9 and isDone stays false, so the
            // loop ends on the 0.9 check rather than on isDone.
            this.l_async.allowSceneActivation = false;                        // 自動シーン切り替え無し
            while( !this.l_async.isDone) {
                float	progress = this.l_async.progress;	// 進捗を取得して
                Debug.Log( progress.ToString("000.0000%")+" : CleanSpace" );
                if( this.l_async.progress >= .9f ) break;
                yield return 0 ;
            }
            
            // The intermediate scene is activated only after the fade-out started in NextScene has
            // finished.
            while (GameSystem.fade_controller.IsFade()) {
                yield return 0;
            }
            this.l_async.allowSceneActivation = true;
            this.l_async = null;

            // スマートに解放できるようにwait
            for (int i = 0; i < 3; ++i) {
                yield return new WaitForEndOfFrame();
            }

            // ゴミが残ったら困るので瞬間的にやる
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            // Same held-activation pattern as above, but it activates without waiting on the fade.
            this.l_async = UnityEngine.Application.LoadLevelAsync(scenes_[this.next_scene_id_]);     // 次のシーンを探しだしての非同期ロード開始
            this.l_async.allowSceneActivation = false;                        // 自動シーン切り替え無し
            while( !this.l_async.isDone) {
                Debug.Log( l_async.progress.ToString("000.0000%")+" : "+scenes_[this.next_scene_id_] );
                if( this.l_async.progress >= .9f ) break;
                yield return 0 ;
            }
            this.l_async.allowSceneActivation = true;
            this.l_async = null;

            this.current_scene_id_ = this.next_scene_id_;
            // -1 marks that no load is pending.
            this.next_scene_id_ = -1;
            this.is_loading_ = false;     // loading終わったので、シーン切り替えOKの合図
            this.enabled    = false;     // SceneManager自身のUpdateは不必要なので切っておく
            yield return 0;
        }
#endregion//プライベートメソッド

        private List<string> scenes_ = new List<string>();
        /// <summary>
        /// Set in NextScene, and cleared in Start and at the end of _NextScene.
        /// </summary>
        private bool is_loading_;
        /// <summary>
        /// Current load operation; null between the two loads and afterwards.
        /// </summary>
        private AsyncOperation l_async;
    }
}
