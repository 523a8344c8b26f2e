/*
 * Shows one major arcana icon. Initialize picks the card face from the given data and from the
 * player's owned entry for that suit, then sets the level label, the new/evolve marker and the
 * weekday effect. ArcanaCardSet later redraws the face only when the owned display rank differs
 * from disp_lock_rank_. Update reapplies the collider flag and the button and status visibility
 * each frame, and the vote methods fill a separate overlay.
 */
using UnityEngine;
using System;

namespace Academy.ArcanaBook
{
	/// <summary>
	/// 大アルカナアイコン処理管理
	/// </summary>
	public class ArcanaIcon : Academy.Arcana.ArcanaCard
	{
		[SerializeField]
		private Transform		lv_trans_;
		[SerializeField]
		private GameObject		status_base_object_;
		[SerializeField]
		private Academy.UI.ButtonTemplate icon_button_;

		[SerializeField]
		private BoxCollider		collider_;
		[SerializeField]
		private GameObject		new_obj_;
		[SerializeField]
		private GameObject		evolve_obj_;

		[SerializeField]
		private UILabel vote_suit_;
		[SerializeField]
		private UILabel vote_name_;
		[SerializeField]
		private UILabel vote_label_;
		[SerializeField]
		private UITexture vote_bg_;

		private Arcana.ArcanaData arcana_data_;
		/// <summary>
		/// Owned entry for the same suit; it is null when the suit is not owned, which hides the
		/// status block and the weekday effect.
		/// </summary>
		private Arcana.ArcanaData have_arcana_data_;
		/// <summary>
		/// Display rank last applied to the card face; 0 stands for the normal face.
		/// </summary>
		private int	disp_lock_rank_;

		private float	fill_width_ = 10f;
		private float?	lv_base_x_;

		private bool active_collider_ = true;

		public ArcanaIcon() {}

		/// <summary>
		/// With is_force_data true no lookup happens, so have_arcana_data_ keeps its earlier value.
		/// A positive dispRank shows the locked card for rank index dispRank-1, e.g. dispRank 2
		/// asks GetID for index 1.
		/// </summary>
		public void Initialize( Arcana.ArcanaData data,bool is_force_data = false,bool hide_ui = false ){
			arcana_data_ = data;
			active_collider_ = true;
			if (arcana_data_ != null)
			{
				if( !is_force_data )
				{
					have_arcana_data_ = GameSystem.arcana_manager.arcana_list[ arcana_data_.suit ];
				}

				ArcanaNewEvolveIcon();

				if (have_arcana_data_ != null)
				{
					if ( have_arcana_data_.dispRank > 0 )
					{

						int id = GameSystem.arcana_manager.GetID( arcana_data_.suit, have_arcana_data_.dispRank-1 );
						LockArcanaCard( id );
						disp_lock_rank_ = have_arcana_data_.dispRank;
					}
					else
					{
						PossessionArcanaCard( have_arcana_data_.id );
						disp_lock_rank_ = 0;
					}
				}
				else
				{
					PossessionArcanaCard( arcana_data_ );
					disp_lock_rank_ = 0;
					//获得していないのでアイコン表示False
					rank_sprite_.gameObject.SetActive( hide_ui );
					week_sprite_.gameObject.SetActive( hide_ui );
				}
			}
			else
			{
				ReverseArcanaCard();
				disp_lock_rank_ = 0;
			}

			bool active = arcana_data_ != null;
			icon_button_.enabled = active;
			status_base_object_.SetActive( active && have_arcana_data_ != null );
			if( status_base_object_.activeSelf )
			{
				// Lv の文字数
				int lv_wordcount = arcana_data_.level.ToString().Length - 1;
				lv_number_.SetNum( arcana_data_.level );
				// The shift is measured from the label's original position, so repeated calls
				// place it the same way.
				if( !lv_base_x_.HasValue )
				{
					lv_base_x_ = lv_trans_.localPosition.x;
				}
				lv_trans_.localPosition = new Vector3( lv_base_x_.Value - (lv_wordcount * fill_width_), lv_trans_.localPosition.y, lv_trans_.localPosition.z );
			}

			SetActiveWeekEffect( have_arcana_data_ != null );
		}

		public void ArcanaCardSet()
		{
			if( arcana_data_ != null )
			{
				ArcanaNewEvolveIcon();
			}

			// Stops when there is no card, no owned entry, or an unchanged rank; the unlocked
			// branch redraws with ViewArcanaCard and arcana_data_.id.
			if( arcana_data_ == null || have_arcana_data_ == null || disp_lock_rank_ == have_arcana_data_.dispRank )
			{
				return;
			}

			if( have_arcana_data_.dispRank > 0 )
			{

				int id = GameSystem.arcana_manager.GetID( arcana_data_.suit, have_arcana_data_.dispRank-1 );
				LockArcanaCard( id );
				disp_lock_rank_ = have_arcana_data_.dispRank;
			}
			else
			{
				ViewArcanaCard( arcana_data_.id );
				disp_lock_rank_ = 0;
			}
		}

		//週末エフェクトの有効化を共通化
		public void SetActiveWeekEffect( bool active )
		{
			if( week_effect_ == null )
			{
				return;
			}

			// Dashes become slashes before DateTime.Parse, which uses the current culture;
			// week_type is then compared with DayOfWeek as an int, Sunday being 0.
			string today = AppGameData.temporary.login_date_.Replace( "-", "/");

			DateTime date = DateTime.Parse( today );
			bool setActive = false;

			if( active && null != arcana_data_ )
			{
				setActive = arcana_data_.week_type == (int)date.DayOfWeek;
			}

			if( week_effect_.activeSelf != setActive )
			{
				week_effect_.SetActive( setActive );
			}
		}

		public void SetActiveCollider( bool active )
		{
			active_collider_ = active;
		}

		public void SetActiveClickScale( bool active )
		{
			icon_button_.ActiveClickScale( active );
		}

		/// <summary>
		/// arcana_data_ must be set when active is true. Activating enlarges the collider to 130 by
		/// 210 centered at y 23; passing false clears the labels but keeps the collider size.
		/// </summary>
		public void SetEventUI(bool active)
		{
			vote_suit_.transform.parent.gameObject.SetActive( active );
			vote_suit_.text	= !active ? string.Empty : GameSystem.arcana_manager.GetSuitData(arcana_data_.suit).name;
			vote_name_.text	= !active ? string.Empty : arcana_data_.name;
			if( active )
			{
				var size = collider_.size;
				size.x = 130f;
				size.y = 210f;
				collider_.size = size;
				var center = collider_.center;
				center.y = 23f;
				collider_.center = center;
			}
		}

		public void SetVoteBackground( Texture tex )
		{
			vote_bg_.transform.parent.gameObject.SetActive( true );
			vote_bg_.mainTexture = tex;
			vote_bg_.width = tex.width;
			vote_bg_.height = tex.height;
		}

		public void SetVoteNum( int num )
		{
			vote_label_.text = num.ToString();
		}

		/// <summary>
		/// Both markers are cleared first, and isNew of 1 wins over isEvolve, so at most one of
		/// them shows.
		/// </summary>
		void ArcanaNewEvolveIcon()
		{
			new_obj_.SetActive( false );
			evolve_obj_.SetActive( false );

			if( have_arcana_data_ != null )
			{
				if (have_arcana_data_.isNew == 1 )
				{
					new_obj_.SetActive( true );
					return;
				}

				if( have_arcana_data_.isEvolve == 1 )
				{
					evolve_obj_.SetActive( true );
				}
			}
		}

		/// <summary>
		/// SetActiveCollider only stores a flag, which takes effect here on the next frame.
		/// </summary>
		private void Update()
		{
			collider_.enabled = active_collider_;

			if (arcana_data_ == null)
			{
				return;
			}

			bool active = arcana_data_ != null;
			icon_button_.enabled = active;
			status_base_object_.SetActive( active && have_arcana_data_ != null );
		}
	}
}
