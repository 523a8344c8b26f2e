/*
 * Queues player names and shows them one at a time in two banners, one for attacks and one for
 * players joining. Setters append names to the lists. In each frame where neither banner is
 * active, Update takes the first queued name, giving attacks priority, and starts its banner. The
 * banner flips in, holds, flips out, and then InfomationEnd hides it so that the next name can
 * follow. Preparation places both banners at y 445, or -445 when the battle is reversed.
 */
using System.Collections;
using UnityEngine;

namespace Academy.ArcanaBattle
{
  [RequireComponent(typeof(UIPanel))]
  [AddComponentMenu("ArcanaBattle/MajorInfomation")]
  public class MajorInfomation : BattleObjectBase
  {
    [System.Serializable]
    private class Infomation
    {
      public GameObject main_obj;
      public GameObject rotate_obj;

      public UISprite   before_sprite;
      public UISprite   after_sprite;

      public UILabel    player_name;
    }

    [SerializeField]
    private Infomation attack_info_;

    [SerializeField]
    private Infomation joining_info_;

    /// <summary>
    /// First in, first out: index 0 is shown next and then removed.
    /// </summary>
    private System.Collections.Generic.List<string> attack_stock_ = new System.Collections.Generic.List<string>();

    private System.Collections.Generic.List<string> joining_stock_ = new System.Collections.Generic.List<string>();

    private const int font_size_ = 28;

    /// <summary>
    /// 戦闘前の初期化
    /// </summary>
    public override void Preparation(ArcanaBattleController in_controller)
    {
      base.Preparation(in_controller);

      Vector3 pos = new Vector3(0.0f, 445.0f, 0);

      if (AppGameData.temporary.arcana_battle_container.battle_environment.reverse == true)
      {// 逆位置の場合
        // Reversal flips the position to (0, -445, 0).
        pos *= -1;
      }

      attack_info_.rotate_obj.transform.localPosition = pos;
      joining_info_.rotate_obj.transform.localPosition = pos;
    }

    public void SetAttackPlayer()
    {

      string name = AppGameData.temporary.arcana_battle_container.battle_environment.classmate_name;

      // A null or empty name is ignored.
      if (string.IsNullOrEmpty(name) == true)
      {// 割り込んでる
        return;
      }

      attack_stock_.Add(name);

      // Clearing the source stops the same name from being queued again on a later call.
      AppGameData.temporary.arcana_battle_container.battle_environment.classmate_name = string.Empty;
    }

    public void SetAttackPlayer(System.Collections.Generic.List<string> names)
    {
      attack_stock_.AddRange(names);
    }

    public void SetJoiningPlayer(string name)
    {
      joining_stock_.Add(name);
    }
    public void SetJoiningPlayer()
    {
      // Moves every new member into the queue, then empties the source list.
      joining_stock_.AddRange(AppGameData.temporary.arcana_battle_container.battle_environment.new_members);
      AppGameData.temporary.arcana_battle_container.battle_environment.new_members.Clear();
    }

    /// <summary>
    /// /// <攻撃したキャラクターの情報演出
    /// </summary>
    private void AttackInfomation()
    {
      string text = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_50").text;

      attack_info_.main_obj.SetActive(true);
      attack_info_.rotate_obj.transform.rotation = new Quaternion(0, 0, 0, 0);
      // Starts the banner edge-on at 90° about x, so rotating to 0 flips it into view.
      attack_info_.rotate_obj.transform.Rotate(90.0f, 0, 0);
      // The queued name followed by a localized text suffix.
      attack_info_.player_name.text = attack_stock_[0] + text;

      attack_stock_.RemoveAt(0);

      InfomationStart(attack_info_);
    }

    /// <summary>
    /// /// <新しくパーティに参加した情報演出
    /// </summary>
    private void JoiningInfomation()
    {
      joining_info_.main_obj.SetActive(true);
      joining_info_.rotate_obj.transform.rotation = new Quaternion(0, 0, 0, 0);
      joining_info_.rotate_obj.transform.Rotate(90.0f, 0, 0);
      joining_info_.player_name.text = joining_stock_[0] + "が参戦しました！";
      joining_stock_.RemoveAt(0);

      InfomationStart(joining_info_);
    }

    /// <summary>
    /// 情報演出の開始
    /// </summary>
    /// <param name="info">開始する情報</param>
    private void InfomationStart(Infomation info)
    {
      // Two rotations on the same object. The first turns x to 0 over 0.8 s; the second waits 3 s
      // and turns x back to 90 over 0.8 s, ending at 3.8 s.
      Hashtable args = new Hashtable();
      float target_x = 0.0f;
      float target_time = 0.8f;
      args.Add("islocal", true);
      args.Add("x", target_x);
      args.Add("time", target_time);
      args.Add("easetype", iTween.EaseType.easeOutQuart);
      iTween.RotateTo(info.rotate_obj, args);

      target_x = 90.0f;
      float current_delay = 3.0f;
      args.Clear();
      args.Add("islocal", true);
      args.Add("x", target_x);
      args.Add("delay", current_delay);
      args.Add("time", target_time);
      args.Add("easetype", iTween.EaseType.easeOutQuart);
      // iTween sends this method name as a message to this GameObject, so a rename breaks it
      // silently.
      args.Add("oncomplete", "InfomationEnd");
      args.Add("oncompletetarget", this.gameObject);
      iTween.RotateTo(info.rotate_obj, args);
    }

    /// <summary>
    /// 情報演出の終了
    /// </summary>
    private void InfomationEnd()
    {
      // Both banners are hidden whichever one was playing, which lets Update start the next name.
      attack_info_.main_obj.SetActive(false);
      joining_info_.main_obj.SetActive(false);
    }

    /// <summary>
    /// アップデート関数
    /// </summary>
    private void Update()
    {
      // きどうしてないので表示待ち
      if (joining_info_.main_obj.activeSelf == true || attack_info_.main_obj.activeSelf == true )
      {
        return;
      }

      // Attack names drain completely before any joining name is shown.
      if (attack_stock_.Count > 0)
      {
        AttackInfomation();
      }
      else if (joining_stock_.Count > 0)
      {
        JoiningInfomation();
      }
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();

      attack_info_ = null;
      joining_info_ = null;

      attack_stock_.Clear();
      joining_stock_.Clear();
    }

  }
}
