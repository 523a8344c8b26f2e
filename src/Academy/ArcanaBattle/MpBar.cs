/*
 * Each frame, shows the player's current MP as "mp/max" text and as a slider ratio, for example 45
 * of 60 gives 0.75. SetData must run first, since Update reads both the controller and the
 * maximum.
 */
using UnityEngine;

namespace Academy.ArcanaBattle
{
	public class MpBar : MonoBehaviour 
  {
    [SerializeField]
    private UISlider slider_;

    [SerializeField]
    private UILabel slider_text_;

    private ArcanaBattleController battle_;
    private int max_mp_;

    public void SetData( ArcanaBattleController battle )
    {
      battle_ = battle;

      max_mp_ = GameSystem.user.battle_param.max_mp;
    }

    void Update()
    {
      int mp =  battle_.player_command.current_mp;
      slider_text_.text = string.Empty + mp + "/" + max_mp_;
      slider_.value = (float)mp / (float)max_mp_;
    }

    void OnDestroy()
    {
      slider_ = null;
      slider_text_ = null;
      battle_ = null;
    }
	}
}
