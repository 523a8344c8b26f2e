/*
 * Drives the maintenance screen. Activate moves button input to a new layer before showing the
 * object, Start wires the official-site button, and OnDestroy unhooks it. The button opens the
 * configured information URL only when the server type is kRelease, and a fixed site address
 * otherwise.
 */
namespace  Academy
{
    using Academy.UI;
    using UnityEngine;
    ///=========================================
    ///　メンテナンスクラス.
    ///=========================================
    public class Maintenance : MonoBehaviour
    {
        [SerializeField]
        DecisionButton button_official_;
        WebViewController webViewObject;
        public void Activate()
        {
            GameSystem.button_controller.NextLayer();
            gameObject.SetActive(true);
        }
        void CreateWebview()
        {
            if (GameConfig.ConnectReleaseServer == GameConfig.ConnectReleaseServerType.kRelease)
                Application.OpenURL(GameConfig.BRIDGE_Information);
            else
                Application.OpenURL("http://official-site.example/");
        }

        void Start()
        {
            button_official_.SetDelegate((p) => { CreateWebview(); });
            button_official_.ResetLayer();
        }

        void OnDestroy()
        {
            if (button_official_ != null)
            {
                // Clearing the delegate drops the lambda that captures this component, so the
                // button no longer calls into a destroyed object.
                button_official_.DelegateClear();
                button_official_ = null;
            }
        }
    }
}
