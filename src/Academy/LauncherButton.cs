/*
 * Acts as a launcher tab button that passes its target scene id to push_event when clicked. Every
 * frame it switches to an "_on" sprite when the current scene is its target, and a click on that
 * button is ignored.
 */
using UnityEngine;
using Academy.Common;
using Academy.UI;

namespace Academy {
	namespace Launcher {
		public class LauncherButton : ButtonTemplate {
			const string sprite_name_ = "launcher_";

			/// <summary>
			/// œ‚¶‚½‚Æ‚«‚Ì“`’B
			/// </summary>
			/// <param name="id">Identifier.</param>
			public delegate void PushEvent(int id);
			/// <summary>
			/// œ‚¶‚½‚Æ‚«‚Ì“`’Bƒfƒ‹ƒQ[ƒg
			/// </summary>
			public PushEvent push_event;
			private int next_scene_;
			public int button_id { get; set; }
			private bool on_button_;
			private BadgeNum badg_;
			public BadgeNum badg{ get{ return badg_;}}

			public override void Click() {
				// on_button_ is set by SetSprite, so clicking the button for the scene already
				// open does nothing.
				if (!on_button_) {

					//chunk(Tutorial‚Ù‚Æ‚ñ‚ÇŽdiØ‚èÒ‚Á‚Ä‚é‚Æ‚±‚ÉƒIƒiƒjƒCƒID‚Ñ‚Á‚½‚è‚³‚¹‚é)
					push_event(GameSystem.launcher.launcher_scene_id[button_id]);
				}
			}

			public void SetSprite() {
				// The sprite name comes from the LauncherScene name in lower case; for example,
				// button id 2 uses "launcher_gacha", or "launcher_gacha_on" while that scene is
				// current.
				next_scene_ = GameSystem.launcher.launcher_scene_id [button_id];
				Launcher.LauncherScene scene = (Launcher.LauncherScene)button_id;
				if (GameSystem.scene_manager.current_scene_id == next_scene_) {
					SetSprite ( sprite_name_ + scene.ToString ().ToLower () + "_on" );
					on_button_ = true;
				} else {
					SetSprite ( sprite_name_ + scene.ToString().ToLower());
					on_button_ = false;
				}
			}

			void Start() {
				badg_ = GetComponentInChildren<BadgeNum>();
				// The badge is optional; when one is found among the children, it starts hidden.
				if (badg != null) {
					badg_.BadgeActiveSet(false);
				}
			}

			void Update() {
				SetSprite();
			}
		}

	}
}
