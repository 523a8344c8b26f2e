/*
 * Wraps one label and one sprite as a single story display element. Their alphas are scaled from
 * the values they had at Awake, so a fade never exceeds that starting opacity.
 */
using UnityEngine;

namespace Academy.Story
{
	/// <summary>ストーリー表示オブジェクトのベース</summary>
	public class StoryObjectBase : MonoBehaviour
	{
		[SerializeField] private UILabel label_ = null;
		[SerializeField] private UISprite sprite_ = null;

		private float label_base_alpha_ = 0.0f;
		private float sprite_base_alpha_ = 0.0f;

		/// <summary>表示状態</summary>
		public bool visible
		{
			set
			{
				label_.enabled = value;
				sprite_.enabled = value;
			}
		}

		/// <summary>アルファ値</summary>
		public float alpha
		{
			set
			{
				// Multiplies by the base alpha; e.g. a base of 0.8 and a value of 0.5 give 0.4.
				label_.alpha = label_base_alpha_ * value;
				sprite_.alpha = sprite_base_alpha_ * value;
			}
		}

		/// <summary>テキストのアルファ値</summary>
		public float text_alpha
		{
			get { return label_.alpha; }
		}
		/// <summary>スプライトのアルファ値</summary>
		public float sprite_alpha
		{
			get { return sprite_.alpha; }
		}

		/// <summary>色</summary>
		public Color text_color
		{
			get { return label_.color; }
			set
			{
				Color after_color = value;
				// The label's current alpha is kept, so setting a colour changes only its RGB.
				after_color.a = label_.alpha;
				label_.color = after_color; 
			}
		}

		/// <summary>テキスト</summary>
		public string text
		{
			get { return label_.text; } 
			set { label_.text = value; }
		}


		private void Awake()
		{
			// Base alphas are captured once here; alpha changes made elsewhere later do not become
			// the new base.
			label_base_alpha_ = label_.alpha;
			sprite_base_alpha_ = sprite_.alpha;
		}

		private void OnDestroy()
		{
			label_ = null;
			sprite_ = null;
		}
	}
}
