/*
 * Speech-window widget for a character, transparent after Awake and while disabled, and opaque
 * while enabled. Enabling loads the texture named by chara_tex_name and starts the position tween
 * from the pivot's local position, so set the name before activation.
 */
using UnityEngine;
using Academy.UI;

namespace Academy{
	public class CharaWindow : MonoBehaviour {
		[SerializeField]
		private string chara_tex_name_;
		public string chara_tex_name{ get{ return chara_tex_name_; } set{ chara_tex_name_ = value; } }

		[SerializeField]
		private UIPanel panel_ = null;
		public UIPanel panel{ get{ return panel_; } }

		[SerializeField]
		private Academy.Common.SetBinderTexture chara_tex_ = null;

		[SerializeField]
		private Transform pivot_ = null;

		[SerializeField]
		private Vector2 default_window_size_ = Vector2.one * 100.0f;
		public Vector2 default_window_size{ get{ return default_window_size_; } set{ default_window_size_ = value; } }

		[SerializeField]
		private UISprite ui_window_ = null;

		[SerializeField]
		private UILabel ui_msg_ = null;

		public string msg{ get; private set; }
		[SerializeField]
		private Vector2 msg_offset_ = Vector2.zero;

		[SerializeField]
		private TweenAlpha window_alpha_ = null;
		public TweenAlpha window_alpha{ get{ return window_alpha_; } }

		[SerializeField]
		private TweenScale window_scale_ = null;
		public TweenScale window_scale{ get{ return window_scale_; } }

		[SerializeField]
		private TweenPosition window_position_ = null;
		public TweenPosition window_position{ get{ return window_position_; } }


		public void SetMsg(string in_msg)
		{
			msg = in_msg;
			ui_msg_.text = msg;
			_SetDimensions();
		}


		protected void _SetDimensions()
		{
			// Sizes are truncated to whole pixels. The window is always reset to
			// default_window_size_, whatever the message length.
			ui_window_.SetDimensions( ( int )default_window_size_.x, ( int )default_window_size_.y );
		}

		void Awake(){
			panel_.alpha = 0.0f;
		}

		void OnEnable()
		{
			chara_tex_.file_name = chara_tex_name_;
			panel_.alpha = 1.0f;
			window_position_.from = pivot_.localPosition;
		}

		void OnDisable()
		{
			panel_.alpha = 0.0f;
		}
	}
}
