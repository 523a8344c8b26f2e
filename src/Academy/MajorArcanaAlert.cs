/*
 * Shows a character alert, kept across scenes, after a push notification whose message contains
 * the major-arcana text. OnNotificationReceived records a pending alert with a timestamp. Callers
 * poll CheckAlert and then call OpenWindow, which moves other buttons down a layer, disables
 * scroll views, darkens the background and slides the character window in. The OK button calls
 * CloseWindow, which reverses the tweens and, after the slide out, restores layers and scroll
 * views and runs the caller's close action. OnEnable builds the window and effect instances, and
 * OnDisable destroys them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using NCMB;
using Academy.UI;
using Debug = UnityEngine.Debug;

namespace Academy{
    public class MajorArcanaAlert : MonoBehaviour {
        public const float TIMELIMIT = 600.0f;//10m
    	private const string TextBankSceneName_ = "MyRoom";

        [SerializeField]
        private CharaWindow chara_window_prefab_ = null;

        [SerializeField]
        private GameObject alert_eff_prefaf_ = null;

		[SerializeField]
		private GameObject jack_pop_ = null;

		[SerializeField]
		private DecisionButton ok_button_ = null;

        private UIPanel panel_ = null;
	
		private List<UIDragScrollView> scroll_view_list = new List<UIDragScrollView>();

		private Common.MoveCurveAnimation jackman_animation_;

		private CharaWindow chara_window_ = null;

		private bool push_major_arcana_call_ = false;

		public bool CheckAlert()
		{
			// True only within TIMELIMIT seconds of the push and while the info is unopened; if it
			// was already opened, the pending flag is dropped. realtimeSinceStartup ignores time
			// scale.
			if (!push_major_arcana_call_ || Time.realtimeSinceStartup - time_count_ >= TIMELIMIT) return false;
			if (!GameSystem.user.user_info.opend_major_info && push_major_arcana_call_) return true;
			
			push_major_arcana_call_ = false;
			return false;
		}
		

        //------

		void Awake()
		{
            // Keeping this object across scene loads keeps the notification handler attached.
            DontDestroyOnLoad(this);
		}

        private GameObject alert_eff_ = null;
		private TweenPosition jack_pop_tween_position_;

        void OnEnable()
        {
            panel_ = GetComponent<UIPanel>();
			jack_pop_tween_position_ = jack_pop_.GetComponent<TweenPosition>();

            mBaas.mBaasService.onNotificationReceived += OnNotificationReceived;

			chara_window_ = CreateObject<CharaWindow>( chara_window_prefab_ );

            alert_eff_ = Instantiate(alert_eff_prefaf_) as GameObject;
            alert_eff_.SetActive(false);
			alert_eff_.transform.parent = transform;

            chara_window_.panel.depth = panel_.depth + 1;
            
			// The window starts 640 units to the right. Animation point 0 is that off-screen spot
			// and point 1 is the centre; OpenWindow and CloseWindow animate between them.
			chara_window_.default_window_size = new Vector2( 385.0f, 140.0f );
            chara_window_.transform.localPosition = new Vector3 (640.0f, 0.0f, 0.0f);
            jackman_animation_ = chara_window_.GetComponent<Common.MoveCurveAnimation>();
            jackman_animation_.SetPoint(0, new Vector3(640.0f, 0.0f, 0.0f));
			jackman_animation_.SetPoint(1, Vector3.zero);
			jackman_animation_.enabled = true;

			// The pop's placed position becomes the tween target, and the pop is moved to y -1136
			// as the start, so playing forward slides it up into place.
			Vector3 scale = jack_pop_.transform.localPosition;
			jack_pop_tween_position_.to = scale;
			scale.y = -1136;
			jack_pop_.transform.localPosition = scale;
			jack_pop_tween_position_.from = scale;

			ok_button_.SetDelegate( (int p) => {
				CloseWindow();
			});
        }

        void OnDisable()
        {
            mBaas.mBaasService.onNotificationReceived -= OnNotificationReceived;

            Destroy(alert_eff_);
			Destroy(chara_window_.gameObject);

			ok_button_.DelegateClear();
			jackman_animation_ = null;
        }

        private float time_count_ = 0.0f;
        private void AlertSetup()
        {
            Debug.Log("大アルカナ  Push");
            time_count_ = Time.realtimeSinceStartup;
            push_major_arcana_call_ = true;
            GameSystem.user.user_info.opend_major_info = false;
        }

		private System.Action close_action_;
		public void OpenWindow(System.Action in_close_action )
		{
			// Every registered button moves down a layer and loses its collider; ResetLayer below
			// returns only the OK button to the active layer.
			GameSystem.button_controller.NextLayer();

			close_action_ = in_close_action;
			// Only scroll views enabled now are disabled and remembered, so CloseWindow re-enables
			// exactly those.
			scroll_view_list = UnityEngine.Object.FindObjectsOfType<UIDragScrollView>().Where(p => p.enabled == true).ToList();
			foreach(var scroll_view in scroll_view_list){
				scroll_view.enabled = false;
            }

			string const_msg = GameTextBank.GameTextList.GetTable( TextBankSceneName_ ,"MYROOM_JACK_TEXT_03" ).text;
			chara_window_.SetMsg( const_msg );

			jack_pop_.SetActive(true);
			ok_button_.ResetLayer();

			GameSystem.user.user_info.opend_major_info = true;

            // Sorting orders: this panel 20, the window 21, the black backing 20 (one below the
            // window, clamped to 0 to 1000) and the effect 22.
            panel_.sortingOrder = 20;
            chara_window_.panel.sortingOrder = panel_.sortingOrder + 1;
			
			GameSystem.fade_controller.BackOn( Academy.UI.FadeController.BackType.kBlack, 0, 0, 0.7f, Mathf.Clamp(chara_window_.panel.sortingOrder - 1, 0, 1000));
			chara_window_.gameObject.SetActive(true);
			alert_eff_.transform.GetComponent<Academy.Common.EffectDepthSet>().ReSetSortingOrder(chara_window_.panel.sortingOrder + 1);

            float duration = 0.15f;

			jack_pop_tween_position_.delay = 0.2f;
			jack_pop_tween_position_.duration = duration;
			jack_pop_tween_position_.PlayForward();
			jack_pop_tween_position_.enabled = true;

			// The window tweens and the effect start only after the slide to point 1 ends.
			jackman_animation_.StartAnimation( 1, () =>
			{
				chara_window_.window_alpha.duration = duration;
				chara_window_.window_scale.duration = duration;
				chara_window_.window_position.duration = duration;
				chara_window_.window_alpha.PlayForward();
				chara_window_.window_scale.PlayForward();
				chara_window_.window_position.PlayForward();

				chara_window_.window_alpha.enabled = true;
				chara_window_.window_scale.enabled = true;
				chara_window_.window_position.enabled = true;
				alert_eff_.SetActive(true);
			});
			push_major_arcana_call_ = false;
		}

		public void CloseWindow()
		{
			Debug.Log("CloseWindow");
			jack_pop_tween_position_.delay = 0.0f;
			chara_window_.window_alpha.PlayReverse();
			chara_window_.window_scale.PlayReverse();
			chara_window_.window_position.PlayReverse();
			jack_pop_tween_position_.PlayReverse();

			chara_window_.window_alpha.enabled = true;
			chara_window_.window_scale.enabled = true;
			chara_window_.window_position.enabled = true;
			jack_pop_tween_position_.enabled = true;

			// Cleanup runs after the slide back to point 0. close_action_ is called without a null
			// check, so OpenWindow needs a non-null action.
			jackman_animation_.StartAnimation( 0, () =>
			{
				alert_eff_.SetActive(false);
				chara_window_.gameObject.SetActive(false);
				GameSystem.fade_controller.BackOff( Academy.UI.FadeController.BackType.kBlack );
				GameSystem.button_controller.BackLayer ();
				close_action_();

				foreach(var scroll_view in scroll_view_list){
					scroll_view.enabled = true;
				}
				scroll_view_list.Clear();
			});
		}

        #region Internal

        private void OnNotificationReceived(NCMBPushPayload payload)
        {
            Debug.Log("OnNotificationReceived");
            Debug.Log("PushId : " + payload.PushId);
            Debug.Log("Massage : " + payload.Message);

            // Only messages containing this text start the alert; others are just logged.
            if (payload.Message.Contains("大アルカナ"))
            {
                AlertSetup();
            }
		}

		/// <summary>
		/// Instances start inactive, parented to this object at unit scale.
		/// </summary>
		private T CreateObject<T>( T in_prefab ) where T : Behaviour {
			T instantiate = Instantiate( in_prefab ) as T;
			instantiate.gameObject.SetActive( false );
			instantiate.transform.parent = transform;
			instantiate.transform.localScale = Vector3.one;
			return instantiate;
		}
        #endregion
    }
}
