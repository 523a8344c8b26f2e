/*
 * Wires a close button for the story back log: the Android back key is routed to the same button,
 * and a press slides the back log root back to its base x position and then reports the close.
 * Start must run before any press, because it fetches the back log from the text window and
 * installs EndBackLog as the button delegate.
 */
namespace Academy.Story
{
	using Academy.UI;
	using UnityEngine;

	public class StoryReturnToButton : MonoBehaviour
	{
		[SerializeField]
		private ButtonTemplate					button_				= null;
		[SerializeField]
		private TextWindow						text_window_		= null;
		[SerializeField]
		private AndroidBackKey					back_key_			= null;

		private StoryBackLog					back_log_			= null;

		[SerializeField]
		private float							slide_time_			= 0.5f;

		public bool enabled_button
		{
			get
			{
				return button_.collider.enabled;
			}
			set
			{
				// flag mirrors the collider state as 1 or 0, while the getter reads only the
				// collider.
				button_.flag = value == false ? 0 : 1;
				button_.collider.enabled = value;
			}
		}

		// -------- private -----------
		private void EndBackLog(int f)
		{
			// Presses that arrive while the back log is busy are ignored.
			if(back_log_.is_busy == false)
			{
				text_window_.root.SetActive(true);
				back_log_.BeforeSlideSetup(false, false);

				// Any running move tween is stopped first so that two slides never fight over the
				// root's position.
				iTween.Stop(back_log_.root, "move");

				var ht = new System.Collections.Hashtable();
				ht.Add("x", back_log_.base_trans_pos_x);
				ht.Add("time", slide_time_);
				ht.Add("islocal", true);
				// When the slide ends, iTween calls OnComplete by name on this game object, which
				// is why a private method works here.
				ht.Add("oncomplete", "OnComplete");
				ht.Add("oncompletetarget", gameObject);
				ht.Add("easetype", iTween.EaseType.easeOutQuart);

				iTween.MoveTo(back_log_.root, ht);
			}
		}
		// -------- private -----------

		private void OnComplete()
		{
			back_log_.OnCloseLogComplete();
		}

		// --=========--

		void Start()
		{
			back_log_		= text_window_.back_log;

			back_key_.SetSendMessageObject(button_.gameObject, "OnClick");

			// Removed from the global button list; presses reach EndBackLog only through the
			// delegate set next.
			GameSystem.button_controller.RemoveButtonList(button_);
			button_.SetDelegate(new ButtonTemplate.DelegateFlag(this.EndBackLog));
		}

		void OnDestroy()
		{
			// Clears the back key target so it no longer sends OnClick to this button once it is
			// destroyed.
			back_key_.SetSendMessageObject(null, "OnClick");
			button_.DelegateClear();

			back_key_			= null;
			button_				= null;
			text_window_		= null;
			back_log_			= null;
		}
	}
}
