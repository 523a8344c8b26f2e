/*
 * Fills the skill detail popup for either a player skill or an arcana skill. Both setters wire one
 * callback to several buttons and tell them apart only by return_flag: 0 for the cancel button and
 * the outside area, 1 for OK and 2 for back. The player version also shows the mana cost and bar,
 * and it decides from the skill's target whether OK is offered. The arcana version instead offers
 * either OK or a back button with a warning, depending on use_skill.
 */
using UnityEngine;
using Academy.UI;
using Academy.Skill;

namespace Academy
{
  namespace ArcanaBattle
  {
    /// <summary>
    /// スキル詳細
    /// </summary>
    public class SkillConfirmation : MonoBehaviour
    {

      /// 詳細はいボタン.
      [SerializeField]
      private ButtonTemplate ok_button_;

      /// 詳細戻るボタン.
      [SerializeField]
      private ButtonTemplate back_button_;

      /// 詳細いいえボタン.
      [SerializeField]
      private ButtonTemplate cancel_button_;

      /// ボタン以外の領域
      [SerializeField]
      private ButtonTemplate cancel_area_;

      /// ポップアップ：スキル名.
      [SerializeField]
      private UILabel skill_name_;

      /// ポップアップ：MP.
      [SerializeField]
      private UILabel use_mp_;

      /// ポップアップ：詳細.
      [SerializeField]
      private UILabel text_;

      /// 秘技の警告
      [SerializeField]
      private UILabel warning_text_;

      /// マナバー部
      [SerializeField]
      private MpBar mp_bar_;

      /// 非表示にするパーツをまとめたオブジェクト
      private GameObject mp_parent_;

      public SkillConfirmation()
      { }

      /// <summary>
      /// プレーヤー用スキル設定
      /// </summary>
      public void SetPlayerSkillData(ArcanaBattleController battle, SkillData skill, ButtonTemplate.DelegateFlag method, int max_mp, int current_mp)
      {
        skill_name_.text = skill.name;

        // mp_parent_ is the parent of the cost label, so toggling it shows or hides the whole cost
        // row.
        mp_parent_ = use_mp_.transform.parent.gameObject;
        mp_parent_.SetActive(true);
        // The text reads cost over current mana, e.g. a cost of 3 with 10 mana shows 3/10.
        use_mp_.text = string.Format("{0}/{1}", skill.mp, current_mp);
        // A negative mp hides the cost row, while 0 or more shows it.
        mp_parent_.SetActive(skill.mp >= 0);
        mp_bar_.gameObject.SetActive(true);
        mp_bar_.SetData(battle);

        text_.text = skill.description;

        cancel_button_.return_flag = 0;
        cancel_area_.return_flag = 0;
        ok_button_.return_flag = 1;
        cancel_button_.SetDelegate(method);
        cancel_area_.SetDelegate(method);
        ok_button_.SetDelegate(method);

        // OK is offered when the target is PartyCount or more, or 0 or less, and for skill type 36
        // only when GetPlayerSelectTarget returns at least one target.
        bool ok_button_flag = skill.target >= GameData.BattleConst.PartyCount || skill.target <= 0 ||
          (skill.type == 36 && SkillManager.GetPlayerSelectTarget(skill).Count > 0);

        ok_button_.gameObject.SetActive(ok_button_flag);
      }

      /// <summary>
      /// アルカナ側のスキル設定
      /// </summary>
      public void SetArcanaSkillData(int skill_id, ButtonTemplate.DelegateFlag method, bool use_skill)
      {
        // The skill is looked up by id here, while the player version receives its SkillData
        // directly.
        SkillData skill_data = SkillManager.GetSkillData(skill_id);

        skill_name_.text = skill_data.name;
        text_.text = skill_data.description;
        cancel_button_.return_flag = 0;
        cancel_area_.return_flag = 0;
        ok_button_.return_flag = 1;
        back_button_.return_flag = 2;
        cancel_button_.SetDelegate(method);
        cancel_area_.SetDelegate(method);

        // A usable skill gets OK (flag 1) wired and shown with no warning; otherwise OK is hidden
        // and left unwired, and back (flag 2) is shown with the warning text.
        if (use_skill)
        {
          ok_button_.SetDelegate(method);
          ok_button_.gameObject.SetActive(true);
          back_button_.gameObject.SetActive(false);
          warning_text_.text = string.Empty;
        }
        else
        {
          back_button_.SetDelegate(method);
          ok_button_.gameObject.SetActive(false);
          back_button_.gameObject.SetActive(true);
          warning_text_.text = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_05").text;
        }
      }

      /// <summary>
      /// 破棄処理.
      /// </summary>
      void OnDestroy()
      {
        ok_button_ = null;
        back_button_ = null;
        cancel_button_ = null;
        cancel_area_ = null;
        skill_name_ = null;
        use_mp_ = null;
        text_ = null;
        warning_text_ = null;
        mp_bar_ = null;
        mp_parent_ = null;
      }

    }
  } // namespace ArcanaBattle.
} // namespace Academy.
