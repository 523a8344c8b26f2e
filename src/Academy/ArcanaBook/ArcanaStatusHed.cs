/*
 * Fills the header panel for one arcana. Initialize stores the data and whether the panel is shown
 * in the arcana book. ArcanaDataSet then writes the rank and suit sprites, the name labels, the
 * level and max level, and the exp and evp bars. ArcanaCardSet chooses the card face, and
 * OnDisable releases the card texture.
 */
using UnityEngine;
using Academy.Common;

namespace Academy.ArcanaBook {
	/// <summary>
	/// 大アルカナ情報ヘット管理
	/// </summary>
	public class ArcanaStatusHed : MonoBehaviour {

		[SerializeField]
		private UISprite rank_sprite_;
		[SerializeField]
		private Arcana.ArcanaCard	arcana_card_;
		[SerializeField]
		private UILabel		arcana_name_;
		[SerializeField]
		private UILabel		arcana_suit_;
		[SerializeField]
		private UISprite	suit_sprite_;
		[SerializeField]
		private SpriteNumber	lv_num_;
		[SerializeField]
		private SpriteNumber	max_lv_num_;
		[SerializeField]
		private SpriteNumber	exp_now_num_;
		[SerializeField]
		private SpriteNumber	exp_next_num_;
		[SerializeField]
		private SpriteNumber	evp_now_num_;
		[SerializeField]
		private SpriteNumber	evp_next_num_;
		[SerializeField]
		private UISlider	exp_slider_;
		[SerializeField]
		private UISlider	evp_slider_;

		private Arcana.ArcanaData arcana_data_;
		private bool in_arcana_book_;

		public ArcanaStatusHed(){}
		
/// <summary>
/// バトルアイコンのデータセット
/// </summary>
/// <param name="data">アルカナデータ</param>
		public void Initialize( Arcana.ArcanaData data, bool arcana_book = true ){
			arcana_data_	= data;
			in_arcana_book_ = arcana_book;

			ArcanaDataSet(  );

		}

		/// <summary>
		/// In the book, a positive display rank on the owned entry shows the locked card for rank
		/// index dispRank-1; otherwise, or outside the book, the card itself is shown.
		/// </summary>
		public void ArcanaCardSet()
		{
			if( in_arcana_book_ )
			{
				if( GameSystem.arcana_manager.arcana_list[ arcana_data_.suit ].dispRank > 0 )
				{
					int id = GameSystem.arcana_manager.GetID( arcana_data_.suit, GameSystem.arcana_manager.arcana_list[ arcana_data_.suit ].dispRank-1 );
					arcana_card_.LockArcanaCard( id );
				}
				else
				{
					arcana_card_.ViewArcanaCard( arcana_data_.id );
				}
			}
			else
			{
				arcana_card_.ViewArcanaCard( arcana_data_.id );
			}
		}

		private void ArcanaDataSet()
		{

			rank_sprite_.spriteName = "common_rank_a_0" + arcana_data_.rank;
			ArcanaCardSet();

			arcana_suit_.text	= GameSystem.arcana_manager.GetSuitData(arcana_data_.suit).name;
			arcana_name_.text	= arcana_data_.name;

			suit_sprite_.spriteName = ( "arcana_bk_hd_icon_0" + GameSystem.arcana_manager.GetSuitData(arcana_data_.suit).suit);
			//レベル
			lv_num_.SetNum( arcana_data_.level );
			//最大レベル
			max_lv_num_.SetNum( Common.GameData.ArcanaLimitLevel.GetLimitLevel(arcana_data_.rank) );
			//現在経験値
			int now_exp = GameSystem.arcana_manager.GetCurrentExp(arcana_data_.rank, arcana_data_.level, arcana_data_.exp);
			// The exp bar is now_exp over max_exp, e.g. 30 of 120 gives 0.25; it stays 0 when
			// now_exp is 0.
			int next_exp = arcana_data_.max_exp;
			exp_now_num_.SetNum( now_exp );
			//経験値最大値
			exp_next_num_.SetNum( next_exp );
			float exp = 0;
			if( now_exp != 0)
			{
				exp = (float)((float)now_exp/(float)next_exp);
			}
			
			// Evp values are shown relative to the rank's needed evp: with evp 150, need 100 and
			// max_evp 300 the bar is 50/200 = 0.25, and the labels read 50 and 200.
			float evp = 0f;
			
			if( arcana_data_.evp != 0 )
			{
				evp = (float)(((float)arcana_data_.evp - (float)GameSystem.arcana_manager.GetArcanaNeedEvp(arcana_data_.rank))/((float)arcana_data_.max_evp - (float)GameSystem.arcana_manager.GetArcanaNeedEvp(arcana_data_.rank)));
			}

			int limit_exp = GameSystem.arcana_manager.GetArcanaNeedEvp(arcana_data_.rank);
			exp_slider_.value = exp;
			evp_now_num_.SetNum( arcana_data_.evp - limit_exp );
			evp_next_num_.SetNum( arcana_data_.max_evp - limit_exp );
			evp_slider_.value = evp;
			
		}

		private void TextureReset()
		{
			arcana_card_.DestroyTexture();
		}

		/// <summary>
		/// The card texture is released whenever the panel is disabled.
		/// </summary>
		private void OnDisable()
		{
			TextureReset();
		}

	}
}
