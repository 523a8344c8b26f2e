/*
 * Moves a curtain and a bar with iTween to cover or uncover the view. status_ records the last
 * requested direction, and is_playing_ blocks new starts until AnimationEnd clears it. A request
 * made during a move, or for the state already reached, is ignored. Each start plays the curtain
 * sound, hides the load label and advances the button layer. AnimationEnd steps the layer back and
 * shows the load label only after a close.
 */
using UnityEngine;
using System.Collections;

namespace Academy {
	namespace Common {
		public class Curtain : MonoBehaviour {
			public UIPanel panel {
				get {
					return this.panel_;
				}
			}
			private enum Status {
				Open,
				Close,
			}
			
			private const float tex_width = 400.0f;
			private const float bar_width = 420.0f;
			private const float to_time = 0.5f;
			private const float bar_time = 0.20f;
			
			[SerializeField]
			private UIPanel panel_;
			
			[SerializeField]
			private GameObject curtain_ = null;
			
			[SerializeField]
			private GameObject bar_ = null;

			[SerializeField]
			private UILabel load_label_ = null;
			
			public bool is_playing {
				get {
					return is_playing_;
				}
			}
			
			private bool is_playing_ = false;
			
			private Status status_ = Status.Open;
			
			public void SetTargetPosition(Vector3 pos) {
				this.panel_.transform.localPosition = pos;
			}
			
			/// <summary>
			/// The close sets is_playing_, so the open call that follows is rejected and this only
			/// closes; when already closed and idle, the close is skipped and the curtain opens
			/// instead.
			/// </summary>
			public void CurtainMoveStart(){
				this.CurtainCloseStart();
				this.CurtainOpenStart();
			}
			
			public void CurtainCloseStart () {
				if (this.status_ == Status.Close || this.is_playing_) {
					return;
				}
				
				this.load_label_.gameObject.SetActive(false);
				
				CRI.AtomAudioPlayer.Play("MYROOM_CURTAIN");
						
				this.status_ = Status.Close;
				this.is_playing_ = true;
				
				// The curtain slides to x 0 after a bar_time delay while the bar moves to x -20
				// over bar_time. Only the curtain's tween calls AnimationEnd, passing true.
				Hashtable param = new Hashtable();
				param.Add("x", 0);
				param.Add("time", to_time);
				param.Add("delay", bar_time);
				param.Add("islocal", true);
				param.Add("oncompletetarget",base.gameObject); 
				param.Add ("oncomplete", "AnimationEnd"); 
				param.Add ("oncompleteparams", true); 
				param.Add("easetype", iTween.EaseType.easeOutQuart);
			
				iTween.MoveTo(this.curtain_, param);
				
				param.Clear();
				param.Add("x", (-20));
				param.Add("time", bar_time);
				param.Add("islocal", true);
				param.Add("easetype", iTween.EaseType.easeOutQuart);
			
				iTween.MoveTo(this.bar_, param);
				
				GameSystem.button_controller.NextLayer();
			}
			
			public void CurtainOpenStart () {
				if (this.status_ == Status.Open || this.is_playing_) {
					return;
				}
				this.load_label_.gameObject.SetActive(false);
				
				CRI.AtomAudioPlayer.Play("MYROOM_CURTAIN");
				
				
				this.status_ = Status.Open;
				this.is_playing_ = true;
				
				// Opening slides the curtain to tex_width and the bar to bar_width. Here the bar's
				// tween, 0.6s long after a 0.125s delay, calls AnimationEnd and passes false.
				Hashtable param = new Hashtable();
				param.Add("x", tex_width);
				param.Add("time", to_time);
				param.Add("islocal", true);
				param.Add("easetype", iTween.EaseType.easeOutQuart);
			
				iTween.MoveTo(this.curtain_, param);
				
				param.Clear();
				param.Add("x", bar_width);
				param.Add("time", 0.6f);
				param.Add("delay", 0.125f);
				param.Add("islocal", true);
				param.Add("oncompletetarget",base.gameObject);
				param.Add ("oncomplete", "AnimationEnd");
				param.Add ("oncompleteparams", false);
				param.Add("easetype", iTween.EaseType.easeOutQuart);
			
				iTween.MoveTo(this.bar_, param);
				
				GameSystem.button_controller.NextLayer();
			}

			public void OnDestroyTexture(){
				// Removes only the curtain's UITexture component; its GameObject stays.
				Destroy(this.curtain_.GetComponent<UITexture>());
			}
			
			private void AnimationEnd(bool equip_text) {
				this.load_label_.gameObject.SetActive(equip_text);
				this.is_playing_ = false;
				GameSystem.button_controller.BackLayer();
			}
			
			private void Start(){
				// The load label text is set once in Start; the start methods and AnimationEnd
				// only toggle its visibility.
				this.load_label_.text = GameTextBank.GameTextList.GetTable("Common", "LOAD_EQUIP_TEXT_01").text;
			}
		}
	}
}
