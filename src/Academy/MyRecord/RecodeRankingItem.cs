/*
 * Fills one ranking row from a RecodeData entry. The frame sprite marks the player's own row, and
 * a friend icon marks friends. Ranks 1 to 3 use a rank sprite instead of the text label, and the
 * name, level and both hit counts go into labels with captions and suffixes from the text tables.
 */
using API;
using UnityEngine;

namespace Academy.MyRecord
{
	public class RecodeRankingItem : BaseItem<RecodeRankingData.RecodeData>
	{
		#region serializeField

		//! ベーススプライト
		[SerializeField]
		private UISprite base_sprite_ = null;
		//! 順位スプライト
		[SerializeField]
		private UISprite rank_sprite_ = null;
		//! 友達登録アイコン
		[SerializeField]
		private UISprite friend_icon_sprite_ = null;
		//! 順位
		[SerializeField]
		private UILabel rank_label_ = null;
		//! ユーザー名
		[SerializeField]
		private UILabel name_label_ = null;
		//! レベル
		[SerializeField]
		private UILabel level_label_ = null;
		//! 累計的中ラベル
		[SerializeField]
		private UILabel all_hit_count_label_ = null;
		//! 累計的中数ラベル
		[SerializeField]
		private UILabel all_hit_count_num_label_ = null;
		//! 的中ラベル
		[SerializeField]
		private UILabel hit_count_label_ = null;
		//! 的中数ラベル
		[SerializeField]
		private UILabel hit_count_num_label_ = null;
		#endregion

		/// <summary>
		/// 表彰順
		/// </summary>
		private readonly int THREE_TOP = 3;

		/// <summary>
		/// アイテム送信
		/// </summary>
		/// <param name="in_item_data">リスト情報</param>
		/// <param name="in_delegate">プットアイテム通知用デリゲート</param>
		public override void SetItem(RecodeRankingData.RecodeData in_item_data, BaseItem<RecodeRankingData.RecodeData>.PushItemDelegate in_delegate)
		{
			base.SetItem(in_item_data, in_delegate);
			friend_icon_sprite_.gameObject.SetActive( in_item_data.isFriend );
			// isMy picks frame _04 for the player's own row and _03 for every other row.
			if( in_item_data.isMy )
			{
				base_sprite_.spriteName = "classroom_ranking_frame_04";
			}
			else
			{
				base_sprite_.spriteName = "classroom_ranking_frame_03";
			}
			// Ranks up to THREE_TOP get a sprite named from ranking - 1, and the label is
			// disabled. Rank 1 uses classroom_rankingBig_00 at 134 by 134, and rank 2 uses
			// classroom_rankingBig_01 at 134 by 96.
			if( in_item_data.ranking <= THREE_TOP )
			{
				rank_sprite_.gameObject.SetActive( true );
				rank_sprite_.spriteName = "classroom_rankingBig_0" + ( in_item_data.ranking - 1 ).ToString();

				rank_label_.enabled = false;
				rank_sprite_.enabled = true;
				if( in_item_data.ranking == 1 )
				{
					rank_sprite_.width = 134;
					rank_sprite_.height = 134;
				}
				else
				{
					rank_sprite_.width = 134;
					rank_sprite_.height = 96;
				}
				rank_sprite_.MakePixelPerfect();
			}
			else
			{
				// Other ranks hide the sprite and show the number followed by a suffix from the
				// ClassRoom text table.
				rank_sprite_.gameObject.SetActive( false );
				rank_label_.text = in_item_data.ranking.ToString() + GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_05").text;
				rank_label_.enabled = true;
				rank_sprite_.enabled = false;
			}
			name_label_.text = in_item_data.userName;
			level_label_.text = GameTextBank.GameTextList.GetTable("Ranking", "RANKING_TEXT_05" ).text + in_item_data.level;
			all_hit_count_label_.text = GameTextBank.GameTextList.GetTable("Ranking", "RANKING_TEXT_02" ).text;
			// {0:#,0} groups thousands and always prints at least one digit, so 1234567 shows as
			// 1,234,567 in a comma-grouping culture and 0 shows as 0.
			all_hit_count_num_label_.text = string.Format("{0:#,0}", in_item_data.hitCount) + GameTextBank.GameTextList.GetTable("Ranking", "RANKING_TEXT_04" ).text;
			hit_count_label_.text = GameTextBank.GameTextList.GetTable("Ranking", "RANKING_TEXT_03" ).text;
			hit_count_num_label_.text = string.Format("{0:#,0}", in_item_data.confidenceHitCount) + GameTextBank.GameTextList.GetTable("Ranking", "RANKING_TEXT_04" ).text;;
		}

		/// <summary>
		/// 廃棄時の処理
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();
			base_sprite_ = null;
			rank_sprite_ = null;
			rank_label_ = null;
			name_label_ = null;
			level_label_ = null;
			all_hit_count_label_ = null;
			hit_count_label_ = null;
		}
	}
}
