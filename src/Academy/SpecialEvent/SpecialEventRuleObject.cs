/*
 * Holds the special event rule view: Initialize stores the controller and hides the object, and
 * Open shows the current event banner's URL in the controller's webview instead of a local panel.
 */
namespace Academy.SpecialEvent
{
    public class SpecialEventRuleObject : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private UIPanel panel_;
        [UnityEngine.SerializeField]
        private UILabel label_;

        public bool is_busy { get { return gameObject.activeSelf; } }

        private SpecialEventController scene_controller_;

        public void Initialize(SpecialEventController scene_controller)
        {
            scene_controller_ = scene_controller;
            gameObject.SetActive(false);
        }

        public void Open()
        {
            // The banner is picked by the event banner index stored in the temporary game data.
            API.BannerInformationData banner_data = GameSystem.user.banner_info[AppGameData.temporary.current_event_banner_index_];
            scene_controller_.CreateWebview(banner_data.url);
            return;
        }


        public void Release()
        {
            panel_ = null;
            label_ = null;
        }
    }
}
