/*
 * Drives the title scene's lifetime. Start initializes the base controller, creates an effect pool
 * whose name includes the current scene id, fades in with white and refreshes the arcana manager.
 * OnDestroy silences the BGM mixer.
 */
namespace Academy.Title
{
    public class TitleController : Academy.Common.SceneControllerBase
    {
        // Android端末用戻るボタン制御用スクリプト
        [UnityEngine.SerializeField]
        private AndroidBackKey android_back_key_;

        public AndroidBackKey android_back_key
        {
            get { return android_back_key_; }
        }
        // Webview
        WebViewController webViewObject;


        private CRI.AtomAudioMixer mixer;

        private void Start()
        {
            Initialize();

            // プロフェシー演出用プールを作成
            PoolCreate("ProphecyManager" + GameSystem.scene_manager.current_scene_id, this.gameObject, false);

            GameSystem.fade_controller.FadeIn(0, 0.0f, 1.2f, UnityEngine.Color.white, false);
            GameSystem.arcana_manager.AllRefresh();
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            // The mixer goes back to full volume, and the bgm and se channels reload their saved
            // PlayerPrefs levels (default 1). The next scene therefore starts from the player's
            // settings, whatever volume the title left.
            mixer = CRI.AtomAudioPlayer.GetBGMMixer();
            mixer.Stop();
            mixer.SetVolume(1.0f);
            CRI.AtomAudioPlayer.SetVolume("bgm", UnityEngine.PlayerPrefs.GetFloat("BGM", 1f));
            CRI.AtomAudioPlayer.SetVolume("se", UnityEngine.PlayerPrefs.GetFloat("SE", 1f));
        }
    }
}
