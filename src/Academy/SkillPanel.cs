/*
 * A skill button in the player command list that shows a skill's name and cost, or for player
 * items the remaining count, and picks its sprite by whether the skill can be used. SetData binds
 * a SkillData and reads the item quantity from the shared skillItem list. Click forwards the press
 * only when enough mana is left and the item count is not used up. UpdateDataBYdecrement spends
 * one item, lowering quantity and raising the use counter that APIrequestSkillItem later reports
 * to the server.
 */
using UnityEngine;
using System.Linq;
using Academy.Skill;

namespace Academy
{
  namespace ArcanaBattle
  {
    /// <summary>
    /// スキル名ボタン
    /// </summary>
    public class SkillPanel : Academy.UI.ButtonTemplate
    {
      const string base_name_top = "btl_player_";   // アーカナボタン平時画像

      /// <summary>
      /// Upper bound for the clamped item count.
      /// </summary>
      const int maxPlayerItemCounts = 99;

      /// <summary>
      /// スキル名テキスト
      /// </summary>
      [SerializeField]
      private UILabel text_;

      /// <summary>
      /// 消費MP
      /// </summary>
      [SerializeField]
      private UILabel use_mp_;

      /// <summary>
      /// ボタン画像
      /// </summary>
      [SerializeField]
      private UISprite base_sprite_;

      /// <summary>
      /// 演出画像ルート
      /// </summary>
      [SerializeField]
      private GameObject effect_;

      /// <summary>
      /// 演出画像
      /// </summary>
      [SerializeField]
      private UISprite effect_sprite_;

      [SerializeField]
      private GameObject playerItemIcon;

      public SkillData skill_data_;


      /// mp使用できるかどうか
      bool is_use_mp_;

      /// 対象が選択できるかどうか。
      bool is_target_;

      PlayerCommand playerCommand_;

      /// <summary>
      /// ボタンを押された時の処理
      /// </summary>
      public override void Click()
      {
        // An item skill with no items left ignores the press entirely, including the effect
        // refresh.
        if (skill_data_.playerItem)
        {
          if (skill_data_.playerItemCount <= 0)
          {
            return;
          }
        }

        // Without enough mana the press is not forwarded, but the selection effect below is still
        // refreshed.
        if (is_use_mp_)
        {
          CallDelegate();
        }

        SetSelectEffectActive();
      }

      /// <summary>
      /// スキル名を設定して画面上に表示
      /// </summary>
      public void SetData(SkillData data, int mp, PlayerCommand playerCommand)
      {
        playerCommand_ = playerCommand;
        skill_data_ = data;

        text_.text = skill_data_.name;
        // The skill id becomes the button's return_flag.
        return_flag = skill_data_.id;
        use_mp_.text = "消費" + skill_data_.mp;

        ResetLayer();

        // Mana suffices when it is at least the cost, e.g. 5 mana with cost 5 gives true and with
        // cost 6 gives false.
        is_use_mp_ = mp >= skill_data_.mp;
        is_target_ = SkillManager.GetPlayerSelectTarget(data).Count > 0;



        if (data.playerItem)
        {

          int count = 0;
          // The first skillItem entry whose skillId matches this skill supplies the quantity.
          var r = AppGameData.temporary.arcana_battle_container.skillItem.Where(s => s.skillId == data.id).ToArray()[0];
          int indexCount = AppGameData.temporary.arcana_battle_container.skillItem.IndexOf(r);

          if (AppGameData.temporary.arcana_battle_container.skillItem.Count > indexCount)
          {
            count = AppGameData.temporary.arcana_battle_container.skillItem[indexCount].quantity;
          }

          // The count is written into the bound SkillData object, and the cost text is replaced by
          // an xN count.
          skill_data_.playerItemCount = count;
          use_mp_.text = "x" + skill_data_.playerItemCount.ToString();

          if (data.playerItemCount > 0)
          {
            // For items the look depends only on the remaining count; the mana and target checks
            // apply only to non-item skills.
            base_sprite_.spriteName = "btl_player_skill_0" + data.color;
            use_mp_.color = Color.yellow;
            text_.color = Color.yellow;
          }
          else
          {
            base_sprite_.spriteName = "btl_player_skillng";
            use_mp_.color = Color.gray;
            text_.color = Color.gray;
          }
          playerItemIcon.gameObject.SetActive(true);
        }
        else if (is_use_mp_ && is_target_)
        {
          base_sprite_.spriteName = "btl_player_skill_0" + data.color;
        }
        else
        {
          base_sprite_.spriteName = "btl_player_skillng";
        }
        effect_sprite_.spriteName = "btl_player_skilllight_0" + data.color;


        SetSelectEffectActive();
        // The command's UIPanel, when it has one, is refreshed after the sprite and label changes.
        if (playerCommand_.transform.GetComponent<UIPanel>())
        {
          playerCommand_.transform.GetComponent<UIPanel>().Refresh();
        }

      }

      /// <summary>
      /// プレイヤー用消耗アイテムを使った時のカウント処理
      /// </summary>
      public void UpdateDataBYdecrement()
      {
        // Returning at 0 keeps the local count, and with it the shared quantity, from being
        // lowered past zero through this method.
        if (skill_data_.playerItemCount <= 0)
        {
          return;
        }

        skill_data_.playerItemCount--;
        // The clamp keeps the count between 0 and maxPlayerItemCounts.
        skill_data_.playerItemCount = Mathf.Clamp(skill_data_.playerItemCount, 0, maxPlayerItemCounts);
        use_mp_.text = "x" + skill_data_.playerItemCount.ToString();
        if (AppGameData.temporary.arcana_battle_container.skillItem.Exists(s => s.skillId == skill_data_.id))
        {
          var r = AppGameData.temporary.arcana_battle_container.skillItem.Where(s => s.skillId == skill_data_.id).ToArray()[0];
          int indexCount = AppGameData.temporary.arcana_battle_container.skillItem.IndexOf(r);

          if (AppGameData.temporary.arcana_battle_container.skillItem.Count > indexCount)
          {
            // The shared entry moves one unit from quantity to use; use is what SetPostSkillItem
            // sends and UsedItemCountReset clears.
            AppGameData.temporary.arcana_battle_container.skillItem[indexCount].quantity--;
            AppGameData.temporary.arcana_battle_container.skillItem[indexCount].use++;
          }
        }
      }


      /// <summary>
      /// 選択エフェクトのアクティブ処理
      /// </summary>
      void SetSelectEffectActive()
      {
        // The effect is shown only when this panel's skill id equals the currently chosen player
        // skill, and hidden otherwise.
        effect_.SetActive(skill_data_.id == AppGameData.temporary.arcana_battle_container.use_player_skill);
      }


      /// <summary>
      /// 破棄処理.
      /// </summary>
      public override void OnDestroy()
      {
        base.OnDestroy();
        text_ = null;
        use_mp_ = null;
        base_sprite_ = null;
        effect_ = null;

        skill_data_ = null;
      }

    }
  }
}
