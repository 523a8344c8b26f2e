/*
 * Drives a WebViewObject page with a header and close, reload, forward and back buttons. Init sets
 * the margins and header width. Draw shows or hides the view. In full-screen mode it also moves
 * the GameSystem button layer, and after a hide it fires the close callback once. OnEnable and
 * OnDisable bind and release the button handlers. The Android back key reaches the same close path
 * through a message sent by method name.
 */
using UnityEngine;
using Academy.UI;

namespace Academy {
	public class WebViewController : WebViewObject {
		[SerializeField]
		private AndroidBackKey android_back_key_ ;

		[SerializeField]
		private UISprite header ;
		[SerializeField]
		private DecisionButton close ;
		[SerializeField]
		private DecisionButton update ;
		[SerializeField]
		private DecisionButton forward ;
		[SerializeField]
		private DecisionButton back ;
		[SerializeField]
		private bool isFullScreen = true ;
		[SerializeField]
		private string url;

		private Rect windowSize = Rect.MinMaxRect(0f,0f,0f,0f);
		/// <summary>
		/// Computed once, when the component is created, by integer division: a 1920-pixel-high
		/// screen gives 128.
		/// </summary>
		private int HeaderSize = Screen.height / 15;

		public delegate void PushCallback();
		public WebViewController.PushCallback update_call_back;
		public WebViewController.PushCallback forward_call_back;
		public WebViewController.PushCallback back_call_back;

		private PushCallback close_call_back_ ;
		public PushCallback close_call_back {
			set {
				close_call_back_ = value ;    // コールバック

				// ■AndroidBack の送信先情報を渡す
				if (android_back_key_ == null) {
					Debug.LogWarning ("android_back_key_ is null.");
					return;
				}
				android_back_key_.SetSendMessageObject (gameObject,"AndroidBackClose");		// ゲームオブジェクトと、メソッド名を指定する
			}
		}

		public void Init(bool fullScreen = true) {
			// Any message the page sends from JavaScript is treated as an address and opened
			// outside the web view.
			base.Init ((msg) => {
				Debug.Log(string.Format("CallFromJS[{0}]", msg));
				Application.OpenURL(msg);
			});
			this.isFullScreen = fullScreen;

			if (isFullScreen)
			{
				// Full screen leaves 10 pixels on the left and right and a HeaderSize band at top
				// and bottom. Otherwise the header is given a fixed width of 640.
				base.SetMargins(10, HeaderSize, 10, HeaderSize);
				header.width = Screen.width;
			}
			else
			{
				header.width = 640;
			}
		}

		public void Init() {
			this.Init(isFullScreen);
			// The parameterless form uses the serialized isFullScreen and starts with forward and
			// back hidden.
			MoveButtonActive (false);
		}

		public override void LoadURL(string url)
		{
			base.LoadURL(url);
			this.url = url;
		}

		public void Draw(bool isActive) {
			if(isActive) {
				Open();        // 前に戻す
			} else {
				Close();
			}

			// NextLayer and BackLayer are only called in full-screen mode. Every Draw(true) needs
			// a matching Draw(false), or the button layers stay out of step.
			if(isFullScreen) {
				if(isActive) {
					GameSystem.button_controller.NextLayer();
				} else {
					GameSystem.button_controller.BackLayer();
				}
			}
			if(!isActive && close_call_back_ != null) {
				// The callback is copied and cleared before it runs, so it fires only once, and it
				// can register a new close callback without that one being wiped.
				var tmp = close_call_back_;
				close_call_back = null;
				tmp();
			}
			close.ResetLayer();
			update.ResetLayer();
			forward.ResetLayer();
			back.ResetLayer();
		}

		public void ClearDelegate() {
			close_call_back = null;
			update_call_back = null;
			forward_call_back = null;
			back_call_back = null;
		}

		public void SetHeaderActive(bool active) {
			header.gameObject.SetActive(active);
		}

		public void MoveButtonActive(bool active = false) {
			forward.gameObject.SetActive(active);
			back.gameObject.SetActive(active);
		}

		#region Tap Event
		private void OnEnable() {
			close.SetDelegate(onClose);
			update.SetDelegate(onUpdate);
			forward.SetDelegate(onForward);
			back.SetDelegate(onBack);
		}

		private void OnDisable() {
			close.DelegateClear();
			update.DelegateClear();
			forward.DelegateClear();
			back.DelegateClear();
			ClearDelegate();
			// Clears every callback when the object is disabled, so a reused view starts without
			// stale handlers.
			Resources.UnloadUnusedAssets();
		}

		private void onClose(int index) {
			// Moves every button out of its layer before hiding. Draw then resets their layers.
			close.OutLayer();
			update.OutLayer();
			forward.OutLayer();
			back.OutLayer();
			Draw(false);
		}

		private void onUpdate(int index) {
			EvaluateJS(@"location.reload(true);");
			if(update_call_back != null) {
				update_call_back();
			}
		}

		private void onForward(int index) {
			EvaluateJS(@"history.forward();");
			if(forward_call_back != null) {
				forward_call_back();
			}
		}

		private void onBack(int index) {
			EvaluateJS(@"history.back();");
			if(back_call_back != null) {
				back_call_back();
			}
		}
		#endregion
		#region Action
		private void Open() {
			SetVisibility(true);
		}

		private void Close() {
			SetVisibility(false);
		}
		#endregion
		#region Android
		/// <summary>
		/// Reached only by name through the SetSendMessageObject call in the close_call_back
		/// setter, so renaming it breaks the Android back key.
		/// </summary>
		private void AndroidBackClose () {
			this.onClose (0) ;
		}
		#endregion
	}
}
