/*
 * Shows a pop-up label above a card: a text appears after start_wait_ seconds and stays until the
 * timer passes start_wait_ plus 0.4 s. Texts sent while one is on screen wait in a list and are
 * shown one after another by Update through ChageText. When nothing is left, the pop-up is hidden.
 * SkillMax shows a skill-max sprite with a negative starting delay, so it stays longer.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Academy.ArcanaBattle
{
	public class ArcanaInfomation : MonoBehaviour
	{
		private const float	delay_time_		= 0.4f;
		[SerializeField]
		private GameObject	main_obj_;
		[SerializeField]
		private UISprite	pop_sprite_;
		[SerializeField]
		private UILabel		label_;
		[SerializeField]
		private GameObject	skill_max_;

		// DX対応 wait無いか
		[SerializeField]
		private float 			start_wait_ = 0.3f;

		/// <summary>
		/// Time since the current pop-up began. SkillMax starts it at -0.8; with start_wait_ 0.3 it
		/// ends once it passes 0.7, which is 1.5 s in all.
		/// </summary>
		private float							delay_		= 0.0f;
		private bool							view_flag_	= false;
		// DX対応
		private List<string> texts_		= new List<string>();

		public bool is_visible
		{
			// Also true while the timer is running, even after the text has cleared.
			get{ return view_flag_ || delay_ != 0.0f; }
		}

		/// <summary>
		/// Shown at once when nothing is on screen; otherwise added to the end of the queue.
		/// </summary>
		public void SetText( string text )
		{
			if( !view_flag_ )
			{
				label_.text = text;
				view_flag_ = true;
				if( pop_sprite_ != null )
				{
					pop_sprite_.width = 90;
				}
			}
			else
			{
				texts_.Add( text );
			}
		}

		public void SkillMax()
		{
			skill_max_.SetActive( true );
			main_obj_.SetActive( true );
			label_.enabled = false;
			if( pop_sprite_ != null )
			{
				pop_sprite_.width = 150;
			}
			delay_ = -0.8f;
		}

		public void ResetText()
		{
			texts_.Clear();
		}

		/// <summary>
		/// Shows the next queued text and removes it from the queue, or hides the pop-up when the
		/// queue is empty.
		/// </summary>
		private void ChageText()
		{
			if( texts_.Count > 0 )
			{
				label_.text = texts_[0];
				texts_.RemoveAt( 0 );
				view_flag_ = true;
				if( pop_sprite_ != null )
				{
					pop_sprite_.width = 90;
				}
			}
			// DX対応 強制非表示
			else
			{
				main_obj_.SetActive( false );
			}
		}

		/// <summary>
		/// Does nothing while idle. Each pop-up lasts until delay_ passes 0.7 s with the default
		/// wait; then the skill-max sprite gives way to the label again.
		/// </summary>
		void Update()
		{
			if( !view_flag_ && !main_obj_.activeSelf && !skill_max_.activeSelf )
			{
				return;
			}

			// DX対応 start_wait_変数、ここだけしかつかっていない
			delay_ += Time.deltaTime;
			if( delay_ >= start_wait_ )
			{
				main_obj_.SetActive( true );
			}

			if( delay_ > ( delay_time_ + start_wait_ ) )
			{
				if( skill_max_.activeSelf )
				{
					skill_max_.SetActive( false );
					label_.enabled = true;
				}
				delay_ = 0.0f;
				view_flag_ = false;
				ChageText();
			}
		}

		public void Reverse()
		{
			Quaternion rote = label_.transform.localRotation;
			// Writes -180 straight into the z value of the rotation of the label, the skill-max
			// sprite and this object; ReReverse writes 0.
			label_.transform.localRotation = new Quaternion( rote.x, rote.y, -180, rote.w );

			rote = skill_max_.transform.localRotation;
			skill_max_.transform.localRotation = new Quaternion( rote.x, rote.y, -180, rote.w );

			rote = transform.localRotation;
			transform.localRotation = new Quaternion( rote.x, rote.y, -180, rote.w );
		}

		public void ReReverse()
		{
			Quaternion rote = label_.transform.localRotation;
			label_.transform.localRotation = new Quaternion( rote.x, rote.y, 0, rote.w );

			rote = skill_max_.transform.localRotation;
			skill_max_.transform.localRotation = new Quaternion( rote.x, rote.y, 0, rote.w );

			rote = transform.localRotation;
			transform.localRotation = new Quaternion( rote.x, rote.y, 0, rote.w );
		}

		public void SetPosition( Vector3 in_pos )
		{
			transform.localPosition = in_pos;
		}

		void OnDestroy()
		{
			main_obj_ = null;
			pop_sprite_ = null;
			label_ = null;
			skill_max_ = null;
			texts_.Clear();
		}
	}
}
