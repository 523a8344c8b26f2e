/*
 * Fills an arcana detail panel with stats, the special move, property names, the action count
 * range and designer info. The values come from the manager's list entry found by the passed
 * arcana's suit, not from the passed object itself. Start links the scroll view's centering
 * callback to a two-page indicator, and OnCenter switches that page between the status and effect
 * panels by the centered child's name.
 */
using UnityEngine;
using Arcana = Academy.Arcana;
using Academy;

namespace Academy.ArcanaBook
{
	public class ArcanaDetileStatus : MonoBehaviour
	{
		[SerializeField] private UILabel status_hp_label_ = null;
		[SerializeField] private UILabel status_atk_label_ = null;
		[SerializeField] private UILabel status_def_label_ = null;
		[SerializeField] private UILabel status_agi_label_ = null;
		[SerializeField] private UILabel status_bea_label_ = null;

		[SerializeField] private UILabel status_atkmin_label_ = null;
		[SerializeField] private UILabel status_atkmax_label_ = null;

		[SerializeField] private UILabel[] special_label_ = null;
		[SerializeField] private UILabel special_move_label_ = null;
		[SerializeField] private UILabel special_description_label_ = null;

		[SerializeField] private UISprite arcana_rank_sprite_ = null;
		[SerializeField] private UILabel arcana_name_label_ = null;
		[SerializeField] private UILabel Illustrator_name_label_ = null;
		[SerializeField] private UIScrollView scroll_view_ = null;
		[SerializeField] private Transform Illustrator_name_trans_ = null;

		[SerializeField] private Academy.Common.PageNumList status_page_num_ = null;
		[SerializeField] private UICenterOnChild center_child_ = null;
		[SerializeField] private UISprite designer_degree_sprite_ = null;

		public void SetArcanaStatusData(Arcana.ArcanaData arcana_data)
		{
			scroll_view_.ResetPosition ();
			// The argument only supplies the suit key, so every value shown below comes from this
			// list entry instead.
			arcana_data = GameSystem.arcana_manager.arcana_list [arcana_data.suit];
			status_hp_label_.text = arcana_data.hp.ToString ();
			status_atk_label_.text = arcana_data.pow.ToString ();
			status_def_label_.text = arcana_data.def.ToString ();
			status_agi_label_.text = arcana_data.agi.ToString ();
			status_bea_label_.text = arcana_data.beauty.ToString ();
			arcana_name_label_.text = arcana_data.degree;
			ArcanaRankSet (arcana_data.rank);
			// Index 6 of skill_data holds the special move id; zero means none, so both labels are
			// cleared and no skill lookup is attempted.
			if (arcana_data.skill_data [6] == 0) {
				Debug.LogWarningFormat ("Invalid skill id : {0}.", arcana_data.skill_data [6]);
				special_move_label_.text = string.Empty;
				special_description_label_.text = string.Empty;
			} else {
				Academy.Skill.SkillData skill_data = Academy.Skill.SkillManager.GetSkillData (arcana_data.skill_data [6]);
				special_move_label_.text = skill_data.name;
				special_description_label_.text = skill_data.description;
			}

			Illustrator_name_label_.text = arcana_data.designer;

			// Clearing every label first stops names from a previously shown arcana from
			// remaining; the next loop expects no more properties than labels.
			for (int i = 0; i < special_label_.Length; i++) {
				special_label_ [i].text = string.Empty;
			}
			for (int i = 0; i < arcana_data.propertys.Count; i++) {
				//特殊アルカナ入手条件を表示
				special_label_ [i].text = AppGameData.temporary.arcana_property_data [arcana_data.propertys [i]].name;
			}
			status_atkmin_label_.text = arcana_data.min_action_count.ToString();
			status_atkmax_label_.text = arcana_data.max_action_count.ToString();
			// When min equals max, only the max label stays visible, so a range of 3 to 3 shows
			// just 3.
			if (arcana_data.min_action_count == arcana_data.max_action_count)
				status_atkmin_label_.gameObject.SetActive(false);
			else
				status_atkmin_label_.gameObject.SetActive(true);

			//デザイナ名をずらす値
			float trans_value = 211f - this.Illustrator_name_label_.text.Length * this.Illustrator_name_label_.fontSize;
			// The x offset is 211 minus text length times font size, so a 5-character name at size
			// 20 lands at 111, and longer names move further left.
			Illustrator_name_trans_.localPosition = new Vector3(trans_value, Illustrator_name_trans_.localPosition.y, Illustrator_name_trans_.localPosition.z);

			//デザイナー位階スプライトの表示
			if (arcana_data.designer_degree == 0)
			{
				// Degree values other than 0 and 1 leave the previous sprite name in place.
				designer_degree_sprite_.spriteName = "arcana_txt_01";
			}
			else if(arcana_data.designer_degree == 1)
			{
				designer_degree_sprite_.spriteName = "arcana_txt_02";
			}
		}

		/// <summary>
		/// Sets the same name label that SetArcanaStatusData fills from degree.
		/// </summary>
		public void ArcanaDegreeSet(string degree)
		{
			arcana_name_label_.text = degree;
		}

		/// <summary>
		/// Ranks up to 5 build the sprite name from the number, so rank 3 gives common_rank_b_03;
		/// higher ranks share one fixed sprite.
		/// </summary>
		public void ArcanaRankSet(int rank)
		{
			if (rank <= 5) {
				arcana_rank_sprite_.spriteName = "common_rank_b_0" + rank.ToString ();
			} else {
				arcana_rank_sprite_.spriteName = "common_rank_b_09";
			}
		}

		void Start()
		{
			center_child_.onCenter = OnCenter;
			// Sets up two pages and starts on page 0 with the arrows hidden.
			status_page_num_.Initialize(2);
			status_page_num_.SetArrowViewActive(false);
			status_page_num_.SetPageNum(0, false);
		}

		/// <summary>
		/// Runs when the center-on-child component centers a child; any other child name leaves the
		/// page unchanged.
		/// </summary>
		void OnCenter(GameObject go)
		{
			if (go.name == "StatusBackSprite")
			{
				status_page_num_.SetPageNum(0, false);
			}
			else if (go.name == "EffectBackSprite")
			{
				status_page_num_.SetPageNum(1, false);
			}
		}
	}
}
