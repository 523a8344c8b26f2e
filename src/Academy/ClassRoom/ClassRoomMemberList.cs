/*
 * Fills a scrolling grid with one icon per class member when the panel is displayed, and scrolls
 * so the row holding the current user sits in the middle. Preparation registers the icon prefab
 * with the controller's spawn pool, which CreateClassMemberList later draws from; the created
 * icons are kept in a list that the balloon methods and ClearPool walk. A tapped icon reports its
 * user through PushMember to push_member, and closing the balloons starts a daily print sequence.
 */
namespace Academy.ClassRoom
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using Academy;
  using API;
  using GameTextBank;
  using PathologicalGames;
  using System.Linq;
  using UI;
  using UnityEngine;

  public class ClassRoomMemberList : ClassRoomObjectBase
  {
    [SerializeField]
    private CharaIconObject icon = null;
    [SerializeField]
    private UIGrid grid = null;
    [SerializeField]
    private UIScrollView scroll_view_ = null;
    [SerializeField]
    private UISlider slider = null;

    [SerializeField]
    private CharacterIconBindLoad character_icon_bind_load_ = null;

    /// <summary>
    /// Set by the owner to receive the user of a tapped icon; it may be left null.
    /// </summary>
    public PushBackDelegate<ClassRoomInformationData.UserData> push_member;

    List<CharaIconObject> character_icon_object_list_ = new List<CharaIconObject>();

    public CharacterIconBindLoad character_icon_bind_load { get { return character_icon_bind_load_; } }

    public List<CharaIconObject> character_icon_object_list { get { return character_icon_object_list_; } }

    public UIScrollView scroll_view { get { return scroll_view_; } }

    public override void Preparation(ClassRoomController in_controller)
    {
      base.Preparation(in_controller);
      // Registers the icon prefab's pool, which must exist before CreateClassMemberList spawns
      // from it.
      SetPool(icon.transform);
    }

    public override void Hide(HideStates hide_status)
    {
      base.Hide(hide_status);

      switch (hide_status)
      {
        case HideStates.Display:
          // Only Display builds the list; other states leave the icons as they are.
          CreateClassMemberList();
          break;
        default:
          break;
      }
    }

    public void CreateClassMemberList()
    {
      // Any existing child means the list was already built, so a later Display adds no
      // duplicates.
      if (grid.transform.childCount > 0) return;

      var contribution_list = new List<float>();

      foreach (var user in class_room_information_data_.users)
      {
        // 最大貢献度値
        contribution_list.Add(System.Convert.ToSingle(user.degreeOfContribution));
      }

      // Picks the index of the highest contribution; because the comparison is strict, a tie keeps
      // the later entry. With no users the sequence is empty and Aggregate throws.
      var max_cont_idx = contribution_list
        .Select((val, idx) => new { V = val, I = idx })
        .Aggregate((max, working) => (max.V > working.V) ? max : working).I;

      int idx = 0;
      int icon_num = 1;

      for (int i = 0; i < class_room_information_data_.users.Count; i++)
      {
        // 新規作成
        Transform trans = class_room_.PoolObjectCreate(icon.transform);
        CharaIconObject chara_icon_object = trans.GetComponent<CharaIconObject>();

        // The flag is true for every user whose contribution equals the maximum, so tied users are
        // all marked.
        chara_icon_object.Init(
            (contribution_list[max_cont_idx] <= contribution_list[i]),
            class_room_information_data_.users[i],
            new CharaIconObject.PushMember(PushMember)
            );

        character_icon_object_list_.Add(chara_icon_object);

        grid.AddChild(trans);

        if (class_room_information_data_.users[i].userId == GameSystem.user.parameter.user_id)
        {
          // Rows hold four icons: the 6th icon gives (6 - 1) / 4 = 1, the second row; if the user
          // is absent, row 0 is kept.
          idx = (icon_num - 1) / 4;
        }

        ++icon_num;
      }

      // 全体のスクロール量を計算
      var vh = ((class_room_information_data_.users.Count + 3) / 4) * 214;
      // スクロールビューの大きさ
      float cvh = 535;
      // 中央表示にする際のスクロール量
      float sv = (idx + 0.5f) * 214 - cvh / 2;
      // Content height rounds rows up at 214 each: 10 users give 13 / 4 = 3 rows, 642. With the
      // user in row 1, sv = 1.5 * 214 - 267.5 = 53.5 and y = 53.5 / (642 - 535) = 0.5.
      float y = (sv) / (vh - cvh);

      // The grid is laid out before the scroll view resets, and the slider is written last, after
      // the reset.
      grid.Reposition();
      scroll_view_.movement = UIScrollView.Movement.Vertical;
      scroll_view_.ResetPosition();
      slider.value = y;
    }

    /// <summary>
    /// 風船展開
    /// </summary>
    public void OpneBalloon()
    {
      foreach (CharaIconObject chara_icon_object in character_icon_object_list_)
      {
        chara_icon_object.OpneBalloon();
      }
    }

    /// <summary>
    /// 風船収縮
    /// </summary>
    public void CloseBalloon()
    {
      foreach (var chara_icon_object in character_icon_object_list_)
      {
        chara_icon_object.CloseBalloon();
      }

      // Once every icon has closed its balloon, the daily print sequence starts.
      StartCoroutine(CheckAllClassMateIntroduction());
    }

    /// <summary>
    /// 風船の状態をリセット(アニメ用)
    /// </summary>
    public void ResetBalloon()
    {
      foreach (var chara_icon_object in character_icon_object_list_)
      {
        chara_icon_object.ResetBalloon();
      }
    }

    /// <summary>
    /// SpwanPoolにデータがない時はデータをロードして入れる
    /// </summary>
    private void SetPool(Transform trans)
    {
      // プーラーを生成
      var p = new PrefabPool(trans);
      // 親クラスに用意されているAPIをたたいて生成
      class_room_.PrefabPoolCreate(p);
    }

    private void ClearPool()
    {
      // Returns each created icon to the spawn pool and empties the list.
      foreach (CharaIconObject charaIconObj in character_icon_object_list_)
      {
        class_room_.spawn_pool.Despawn(charaIconObj.transform);
      }
      character_icon_object_list_.Clear();
    }

    void PushMember(ClassRoomInformationData.UserData param)
    {
      // Only forwards when an owner has subscribed.
      if (push_member != null)
      {
        push_member(param);
      }
    }

    IEnumerator CheckAllClassMateIntroduction()
    {
      // Input moves to a new button layer while the print runs and BackLayer restores it once
      // is_end is reported; the loading icon covers only the PrintClearApi call.
      GameSystem.button_controller.NextLayer();
      GameSystem.scene_manager.ActiveLoadingIcon(true);
      yield return StartCoroutine(GameSystem.daily_print.PrintClearApi(34));
      GameSystem.daily_print.InScene(null);
      GameSystem.scene_manager.ActiveLoadingIcon(false);
      while (!GameSystem.daily_print.is_end)
      {
        yield return null;
      }
      GameSystem.button_controller.BackLayer();
    }

    void OnDestory()
    {
      // Drops the serialized references and empties, then nulls, the icon list.
      icon = null;
      grid = null;
      scroll_view_ = null;
      slider = null;
      character_icon_bind_load_ = null;
      character_icon_object_list_.Clear();
      character_icon_object_list_ = null;
    }
  }
}
