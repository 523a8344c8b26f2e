/*
 * Runs a full-screen fade on fade_panel_ and fade_sprite_, plus backdrops: black ones indexed by
 * BackType in back_object_ and back_sprite_ on back_panel_, and a panel-less one in
 * panel_none_back_object_. The Fade and BackFade calls set a target alpha and a state, then enable
 * the component. Update moves alpha by deltaTime / time each frame, clamps it at the target, and
 * disables the component once both fades are neutral, so IsFade reports whether either fade is
 * still running. Fades that finish with button_free_ false call ResetButtonFlagAll. BackOn and
 * BackOff keep BackFadeParam snapshots, which callers read through the getters and reapply with
 * FadeSaveReset.
 */
using UnityEngine;

namespace Academy.UI {
public class FadeController : MonoBehaviour {
	/// <summary>
	/// kBlack (0) is used as an index into back_object_ and back_sprite_. kNonePanel is routed to
	/// the separate panel-less objects instead.
	/// </summary>
	public enum BackType {
		kBlack = 0,
		kNonePanel,
	}

	/// <summary>
	/// Handed to BackOn as its sort order; gray is the plain backdrop at order 0, as the other
	/// callers pass.
	/// </summary>
	public enum ColorPattern {
		kColorGray = 0,
	}

	/// <summary>
	/// Sorting orders that callers hand FadeOn and FadeOut as depth: BACK_ONLY_ALPHA lays the fade
	/// over the screen, ALPHA_ONLY_BLACK puts it back at the order FadeIn returns it to.
	/// </summary>
	public static class FadeType {
		public const int FADE_ALPHA_ONLY_BLACK = 0;
		public const int FADE_BACK_ONLY_ALPHA = 100;
	}

	/// <summary>
	/// neutral means Update leaves this alpha alone. Only fadeIn and fadeOut move it.
	/// </summary>
	private enum FadeState {
		neutral = 0,
		fadeOut,
		fadeIn,
	}

	private enum BackFadeState {
		neutral = 0,
		fadeOut,
		fadeIn,
	}

	/// <summary>
	/// Records the arguments of the last BackOn call so that FadeSaveReset can replay it.
	/// </summary>
	public class BackFadeParam {
		public BackType back_type_;
		public int sprite_depth_;
		public int panel_depth_;
		public float alpha_;
		public int sort_order_;
	}

	[SerializeField]
	private UIPanel fade_panel_;
	[SerializeField]
	private GameObject[] back_object_;
	[SerializeField]
	private UISprite[] back_sprite_;
	[SerializeField]
	private UIPanel back_panel_;
	[SerializeField]
	private TweenAlpha panel_none_back_object_;
	[SerializeField]
	private UISprite panel_none_back_sprite_;
	[SerializeField]
	private UISprite fade_sprite_;

	/// <summary>
	/// Time, in seconds, for an alpha change of 1.0. A fade from 0.5 to 1 with 0.3 therefore takes
	/// 0.15 s.
	/// </summary>
	private float fade_time_ = 1.0f;
	private float back_fade_time_ = 1.0f;
	private FadeState fade_state_;
	private BackFadeState back_fade_state_;
	/// <summary>
	/// Tells Update which sprite the back fade drives.
	/// </summary>
	private BackType back_fade_type_ = BackType.kNonePanel;
	private float target_alpha_;
	private float back_target_alpha_;
	/// <summary>
	/// Shared by the main fade and the back fade, so the most recent call decides for both.
	/// </summary>
	private bool button_free_;

	/// <summary>
	/// null means no backdrop of that kind was recorded, and FadeSaveReset turns that kind off.
	/// </summary>
	private BackFadeParam save_fade_param_;
	private BackFadeParam save_fade_param_non_panel_;

	//--------------------------------------------------
	//FadeOut
	//--------------------------------------------------
	public void FadeOut(int depth = 0, float alpha = 1.0f, float fade_time = 0.3f, Color color = default(Color)) {
		// default(Color) equals Color.clear, so an omitted color becomes black. An explicit
		// Color.clear also becomes black.
		if(color == Color.clear) {
			color = Color.black;
		}

		ButtonController button_controller = GameSystem.button_controller;
		button_controller.NextLayer();

		// The fade starts from the panel's current alpha. If that alpha is already at or above the
		// target, the first Update snaps it straight to the target.
		fade_state_ = FadeState.fadeOut;
		fade_time_ = fade_time;
		fade_panel_.sortingOrder = depth;
		target_alpha_ = alpha;
		fade_sprite_.color = color;
		enabled = true;
	}

	//--------------------------------------------------
	//FadeIn
	//--------------------------------------------------
	public void FadeIn(bool button_free, float time = 0.3f) {
		// Passing a bool first selects this overload, while FadeIn() with no arguments selects the
		// depth overload. Unlike that overload, this one does not call NextLayer, and it always
		// fades black down to 0 at sort order 0.
		button_free_ = button_free;
		fade_state_ = FadeState.fadeIn;
		fade_time_ = time;
		fade_panel_.sortingOrder = 0;
		target_alpha_ = 0.0f;
		fade_sprite_.color = Color.black;
		enabled = true;
	}

	/// <summary>
	/// Same as the bool FadeIn, except the sprite is white and the time has no default.
	/// </summary>
	public void FadeIn_White(bool button_free, float fade_time) {
		button_free_ = button_free;
		fade_state_ = FadeState.fadeIn;
		fade_time_ = fade_time;
		fade_panel_.sortingOrder = 0;
		target_alpha_ = 0.0f;
		fade_sprite_.color = Color.white;
		enabled = true;
	}

	//--------------------------------------------------
	//FadeIn
	//--------------------------------------------------
	public void FadeIn(int depth = 0, float alpha = 0.0f, float fade_time = 0.3f, Color color = default(Color), bool button_free = false) {
		// This overload calls NextLayer like FadeOut. Because button_free defaults to false,
		// finishing the fade resets all button flags.
		if(color == Color.clear) {
			color = Color.black;
		}

		ButtonController button_controller = GameSystem.button_controller;
		button_controller.NextLayer();

		fade_state_ = FadeState.fadeIn;
		fade_time_ = fade_time;
		fade_panel_.sortingOrder = depth;
		target_alpha_ = alpha;
		fade_sprite_.color = color;
		enabled = true;
		button_free_ = button_free;
	}

	//--------------------------------------------------
	//FadeOn
	//--------------------------------------------------
	public void FadeOn(int depth = 0, float standard = 0.5f, Color color = default(Color)) {
		// Sets the alpha at once with no animation and does not touch the fade state. A fade that
		// is still running keeps moving alpha from this new value.
		if(color == Color.clear) {
			color = Color.black;
		}

		fade_panel_.sortingOrder = depth;
		fade_panel_.alpha = standard;
		fade_sprite_.color = color;
	}

	//--------------------------------------------------
	//FadeOff
	//--------------------------------------------------
	public void FadeOff() {
		// Clears only the alpha; a running fade is not stopped and keeps adjusting alpha from 0.
		fade_panel_.alpha = 0.0f;
	}

	//--------------------------------------------------
	//IsFade
	//--------------------------------------------------
	public bool IsFade() {
		// Stays true from any Fade or BackFade call until Update sees both states neutral.
		return enabled;
	}

	//--------------------------------------------------
	//FadeAlpha
	//--------------------------------------------------
	public float FadeAlpha() {
		return fade_panel_.alpha;
	}

	//--------------------------------------------------
	//BackOn
	//--------------------------------------------------
	public void BackOn(BackType type, int sprite_depth = 0, int panel_depth = 0, float alpha = 0.7f, int sort_order = 0) {
		// The panel-less backdrop gets alpha through its TweenAlpha's to value. Its snapshot
		// always stores panel depth and sort order as 0, ignoring those arguments.
		if(type == BackType.kNonePanel) {
			save_fade_param_non_panel_ = new BackFadeParam();
			panel_none_back_object_.to = alpha;
			panel_none_back_object_.gameObject.SetActive(true);
			panel_none_back_object_.enabled = true;
			panel_none_back_sprite_.depth = sprite_depth;
			save_fade_param_non_panel_.alpha_ = alpha;
			save_fade_param_non_panel_.back_type_ = BackType.kNonePanel;
			save_fade_param_non_panel_.panel_depth_ = 0;
			save_fade_param_non_panel_.sprite_depth_ = sprite_depth;
			save_fade_param_non_panel_.sort_order_ = 0;
			return;
		}

		// Each call replaces the previous snapshot for its kind. Other types set the sprite alpha
		// immediately and use panel_depth and sort_order.
		save_fade_param_ = new BackFadeParam();
		back_object_[(int)type].SetActive(true);
		back_sprite_[(int)type].depth = sprite_depth;
		back_panel_.depth = panel_depth;
		back_panel_.sortingOrder = sort_order;
		back_sprite_[(int)type].alpha = alpha;
		save_fade_param_.alpha_ = alpha;
		save_fade_param_.back_type_ = type;
		save_fade_param_.panel_depth_ = panel_depth;
		save_fade_param_.sprite_depth_ = sprite_depth;
		save_fade_param_.sort_order_ = sort_order;
	}

	//--------------------------------------------------
	//BackOff
	//--------------------------------------------------
	public void BackOff(BackType type = BackType.kBlack) {
		// Clears the snapshot as well as hiding the object, so a later FadeSaveReset with fresh
		// getter results will not bring it back.
		if(type == BackType.kNonePanel) {
			save_fade_param_non_panel_ = null;
			panel_none_back_object_.gameObject.SetActive(false);
			return;
		}

		save_fade_param_ = null;
		back_object_[(int)type].SetActive(false);
	}

	//--------------------------------------------------
	//BackFadeIn
	//--------------------------------------------------
	public void BackFadeIn(BackType type, int sprite_depth, float start_alpha, float end_alpha, int panel_depth = 0, float fade_time = 0.3f, bool button_free = false) {
		// The fade-in lowers alpha from start_alpha to end_alpha, so start_alpha should be the
		// larger value. The BackFade calls do not update the snapshots.
		back_fade_state_ = BackFadeState.fadeIn;
		back_fade_type_ = type;
		back_target_alpha_ = end_alpha;
		enabled = true;
		back_fade_time_ = fade_time;
		button_free_ = button_free;

		// For the panel-less backdrop, start_alpha is written to the TweenAlpha's to value, not to
		// the sprite.
		if(type == BackType.kNonePanel) {
			panel_none_back_object_.to = start_alpha;
			panel_none_back_object_.gameObject.SetActive(true);
			panel_none_back_object_.enabled = true;
			panel_none_back_sprite_.depth = sprite_depth;
			return;
		}

		back_object_[(int)type].SetActive(true);
		back_sprite_[(int)type].depth = sprite_depth;
		back_panel_.depth = panel_depth;
		back_sprite_[(int)type].alpha = start_alpha;

	}

	//--------------------------------------------------
	//BackFadeOut
	//--------------------------------------------------
	public void BackFadeOut(BackType type, int sprite_depth, float start_alpha, float end_alpha, int panel_depth = 0, float fade_time = 0.5f, bool button_free = false) {
		// Mirrors BackFadeIn but raises alpha, so end_alpha should exceed start_alpha. Its default
		// time is 0.5 s instead of 0.3.
		back_fade_state_ = BackFadeState.fadeOut;
		back_fade_type_ = type;
		back_target_alpha_ = end_alpha;
		enabled = true;
		back_fade_time_ = fade_time;
		button_free_ = button_free;

		if(type == BackType.kNonePanel) {
			panel_none_back_object_.to = start_alpha;
			panel_none_back_object_.gameObject.SetActive(true);
			panel_none_back_object_.enabled = true;
			panel_none_back_sprite_.depth = sprite_depth;
			return;
		}

		back_object_[(int)type].SetActive(true);
		back_sprite_[(int)type].depth = sprite_depth;
		back_panel_.depth = panel_depth;
		back_sprite_[(int)type].alpha = start_alpha;
	}

	public BackFadeParam GetFadeParam() {
		return save_fade_param_;
	}

	public BackFadeParam GetNonPanelFadeParam() {
		return save_fade_param_non_panel_;
	}

	/// <summary>
	/// Typical use is to take GetFadeParam and GetNonPanelFadeParam before changing backdrops, then
	/// pass them here to restore both kinds.
	/// </summary>
	public void FadeSaveReset(BackFadeParam fade_param, BackFadeParam non_panel_param) {
		if(fade_param == null) {
			BackOff(BackType.kBlack);
		}
		else {
			BackOn(fade_param.back_type_, fade_param.sprite_depth_, fade_param.panel_depth_, fade_param.alpha_, fade_param.sort_order_);
		}

		if(non_panel_param == null) {
			BackOff(BackType.kNonePanel);
		}
		else {
			BackOn(non_panel_param.back_type_, non_panel_param.sprite_depth_, non_panel_param.panel_depth_, non_panel_param.alpha_, non_panel_param.sort_order_);
		}
	}

	//--------------------------------------------------
	//Update
	//--------------------------------------------------
	private void Update() {
		// The main fade is stepped before the back fade in the same frame.
		switch(fade_state_) {
		case FadeState.fadeIn:
			// With fade_time 0.3 at 60 fps, each step is about 0.056, so a fade from 1 to 0 takes
			// about 18 frames. Clamping to the target stops any overshoot.
			fade_panel_.alpha -= Time.deltaTime / fade_time_;
			if(fade_panel_.alpha <= target_alpha_) {
				fade_panel_.alpha = target_alpha_;
				fade_state_ = FadeState.neutral;
				if(!button_free_) {
					GameSystem.button_controller.ResetButtonFlagAll();
				}
			}
			break;
		// Fading out never resets button flags; only fade-ins and back fades do.
		case FadeState.fadeOut:
			fade_panel_.alpha += Time.deltaTime / fade_time_;
			if(fade_panel_.alpha >= target_alpha_) {
				fade_panel_.alpha = target_alpha_;
				fade_state_ = FadeState.neutral;
			}
			break;
		}

		// If both fades finish with button_free_ false, ResetButtonFlagAll is called once for
		// each.
		switch(back_fade_state_) {
		case BackFadeState.fadeIn:
			if(back_fade_type_ == BackType.kNonePanel) {
				panel_none_back_sprite_.alpha -= Time.deltaTime / back_fade_time_;
				if(panel_none_back_sprite_.alpha <= back_target_alpha_) {
					panel_none_back_sprite_.alpha = back_target_alpha_;
					back_fade_state_ = BackFadeState.neutral;
					if(!button_free_) {
						GameSystem.button_controller.ResetButtonFlagAll();
					}
				}
			}
			else {
				back_sprite_[(int)back_fade_type_].alpha -= Time.deltaTime / back_fade_time_;
				if(back_sprite_[(int)back_fade_type_].alpha <= back_target_alpha_) {
					back_sprite_[(int)back_fade_type_].alpha = back_target_alpha_;
					back_fade_state_ = BackFadeState.neutral;
					if(!button_free_) {
						GameSystem.button_controller.ResetButtonFlagAll();
					}
				}
			}
			break;
		case BackFadeState.fadeOut:
			if(back_fade_type_ == BackType.kNonePanel) {
				panel_none_back_sprite_.alpha += Time.deltaTime / back_fade_time_;
				if(panel_none_back_sprite_.alpha >= back_target_alpha_) {
					panel_none_back_sprite_.alpha = back_target_alpha_;
					back_fade_state_ = BackFadeState.neutral;
					if(!button_free_) {
						GameSystem.button_controller.ResetButtonFlagAll();
					}
				}
			}
			else {
				back_sprite_[(int)back_fade_type_].alpha += Time.deltaTime / back_fade_time_;
				if(back_sprite_[(int)back_fade_type_].alpha >= back_target_alpha_) {
					back_sprite_[(int)back_fade_type_].alpha = back_target_alpha_;
					back_fade_state_ = BackFadeState.neutral;
					if(!button_free_) {
						GameSystem.button_controller.ResetButtonFlagAll();
					}
				}
			}
			break;
		}

		// Disabling the component stops Update and makes IsFade return false.
		if(fade_state_ == FadeState.neutral && back_fade_state_ == BackFadeState.neutral) {
			enabled = false;
		}
	}
}
}
