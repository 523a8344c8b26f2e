/*
 * Class room panel for the held event notice: besides the base show and hide, it switches the
 * notice banner on for Display and off for Hide.
 */
namespace Academy.ClassRoom
{
  using Academy;
  using Academy.MyRoom;
  using UI;
  using GameTextBank;
  using API;
  using UnityEngine;

  public class ClassRoomHoldingEvent : ClassRoomObjectBase
  {
    [SerializeField]
    private NoticeInfo notice_info_;
    public NoticeInfo notice_info { get { return notice_info_; } }

    public override void Preparation(ClassRoomController in_controller)
    {
      base.Preparation(in_controller);
    }

    public override void Close()
    {
      base.Close();
    }

    public override void Hide(HideStates hide_status)
    {
      base.Hide(hide_status);

      // Default, MoveDisplay and MoveHide leave the banner as it is.
      switch (hide_status)
      {
        case HideStates.Display:
          notice_info_.NoticeBannerActive(true);
          break;
        case HideStates.Hide:
          notice_info_.NoticeBannerActive(false);
          break;
        default:
          break;
      }
    }
  }
}
