/*
 * Ranking menu panel whose four buttons each forward a press to one of four delegate properties.
 * Preparation binds the button handlers and the owner assigns the delegates; on Display the panel
 * is placed at a fixed local position.
 */
namespace Academy.ClassRoom
{
  using UI;
  using UnityEngine;
  using Academy;
  using GameTextBank;

  public class ClassRoomRankingButton : ClassRoomObjectBase
  {
    [SerializeField]
    private ButtonTemplate class_ranking_button_ = null;
    [SerializeField]
    private ButtonTemplate solo_ranking_button_ = null;
    [SerializeField]
    private ButtonTemplate ranking_rule_button_ = null;
    [SerializeField]
    private ButtonTemplate ranking_reward_button_ = null;

    public PushDelegate push_class_ranking_button { get; set; }

    public PushDelegate push_solo_ranking_button { get; set; }

    public PushDelegate push_ranking_rule_button { get; set; }

    public PushDelegate push_ranking_reward_button { get; set; }

    public override void Preparation(ClassRoomController in_controller)
    {
      base.Preparation(in_controller);
      class_ranking_button_.SetDelegate(new ButtonTemplate.DelegateFlag(ClassRankingButton));
      solo_ranking_button_.SetDelegate(new ButtonTemplate.DelegateFlag(SoloRankingButton));
      ranking_rule_button_.SetDelegate(new ButtonTemplate.DelegateFlag(RankingRuleButton));
      ranking_reward_button_.SetDelegate(new ButtonTemplate.DelegateFlag(RankingRewardButton));
    }

    public override void Hide(HideStates hide_status)
    {
      base.Hide(hide_status);

      switch (hide_status)
      {
        case HideStates.Display:
          // Runs after the base Display, so this local position replaces the world origin set
          // there.
          transform.localPosition = new Vector3(0f, -55f, 0f);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// クラスランキングボタン
    /// </summary>
    void ClassRankingButton(int flag)
    {
      // The button flag is ignored and the delegate is called directly, so it must be assigned
      // before the button can be pressed; the same holds for the three handlers below.
      push_class_ranking_button();
    }

    /// <summary>
    /// 個人ランキングボタン
    /// </summary>
    void SoloRankingButton(int flag)
    {
      push_solo_ranking_button();
    }

    /// <summary>
    /// ランキングルールボタン
    /// </summary>
    void RankingRuleButton(int in_flag)
    {
      push_ranking_rule_button();

    }
    /// <summary>
    /// ランキング報酬ボタン
    /// </summary>
    void RankingRewardButton(int in_flag)
    {
      push_ranking_reward_button();
    }
  }
}
