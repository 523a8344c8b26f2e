/*
 * Shared base for the class room panels. Preparation stores the controller and caches the UIPanels
 * and ButtonTemplates under this object; SetPanelDepth, Hide and the button methods act only on
 * those caches, so they do nothing until Preparation has run. Hide records the state it was given,
 * and the base reacts only to Display and Hide.
 */
namespace Academy.ClassRoom
{
  using System.Collections.Generic;
  using Academy;
  using API;
  using UI;
  using UnityEngine;

  [RequireComponent(typeof(UIPanel))]
  [AddComponentMenu("ClassRoom/ClassRommObjectBase")]
  public class ClassRoomObjectBase : MonoBehaviour
  {
    /// <summary>
    /// Only Display and Hide change anything in the base Hide; the other values are just recorded.
    /// </summary>
    public enum HideStates
    {
      Default,
      Display,
      Hide,
      MoveDisplay,
      MoveHide,
    }

    public delegate void PushDelegate();
    public delegate void PushBackDelegate<T>(T data);

    /// <summary>
    /// Starts as Default, so the first Hide call also shifts the object up.
    /// </summary>
    protected HideStates hide_status_;
    protected UIPanel[] ui_panels_;
    protected ButtonTemplate[] buttons_;

    protected ClassRoomInformationData class_room_information_data_;
    public ClassRoomInformationData class_room_information_data
    {
      get { return class_room_information_data_; }
      set { class_room_information_data_ = value; }
    }

    public ClassRoomController class_room_;

    protected List<PushDelegate> delegates_ = new List<PushDelegate>();

    public virtual void Preparation(ClassRoomController in_controller)
    {
      class_room_ = in_controller;
      // GetComponentsInChildren includes this object's own UIPanel, which RequireComponent
      // ensures, but not children that are inactive at this moment.
      ui_panels_ = gameObject.GetComponentsInChildren<UIPanel>();
      buttons_ = gameObject.GetComponentsInChildren<ButtonTemplate>();
    }

    public virtual void Close()
    {
    }

    /// <summary>
    /// Same effect as the private ButtonLayerChange: ResetLayer when active, OutLayer otherwise.
    /// </summary>
    public virtual void ActiveAllButton(bool active)
    {
      if (buttons_ != null)
      {
        if (active)
        {
          for (var i = 0; i < buttons_.Length; i++)
          {
            buttons_[i].ResetLayer();
          }
        }
        else
        {
          for (var i = 0; i < buttons_.Length; i++)
          {
            buttons_[i].OutLayer();
          }
        }
      }
    }

    public virtual void AllDelegateClear()
    {
      // Nulls each entry but keeps the list length.
      for (int i = 0; i < delegates_.Count; ++i)
      {
        if (delegates_[i] != null)
        {
          delegates_[i] = null;
        }
      }
    }

    public virtual void SetPanelDepth(int depth)
    {
      if (ui_panels_ == null) return;
      for (int i = 0; i < ui_panels_.Length; ++i)
      {
        // Panels get consecutive depths from the start value: depth 3 with three panels gives 3, 4
        // and 5.
        ui_panels_[i].depth = depth;
        ++depth;
      }
    }

    public void SetClassRoomInfoData(ClassRoomInformationData in_data)
    {
      class_room_information_data_ = in_data;
    }

    public virtual void Hide(HideStates hide_status)
    {
      switch (hide_status)
      {
        case HideStates.Display:
          // Display puts the object at the world origin rather than undoing the Hide offset.
          transform.position = Vector3.zero;
          UiPanelActive(true);
          ButtonLayerChange(true);
          break;
        case HideStates.Hide:
          UiPanelActive(false);
          ButtonLayerChange(false);
          // The 10-unit upward shift happens only when coming from another state: from y 0, Hide
          // gives 10, a second Hide keeps 10, and Display returns to 0.
          if (hide_status_ != HideStates.Hide)
          {
            var pos = transform.position;
            pos.y += 10.0f;
            transform.position = pos;
          }
          break;
        default:
          break;
      }
      hide_status_ = hide_status;
    }

    /// <summary>
    /// ボタン制御
    /// </summary>
    private void ButtonLayerChange(bool in_active)
    {
      if (buttons_ == null) return;

      if (in_active)
      {
        foreach (var button in buttons_)
        {
          button.ResetLayer();
        }
      }
      else
      {
        foreach (var button in buttons_)
        {
          button.OutLayer();
        }
      }
    }

    /// <summary>
    /// パネルオンオフ
    /// </summary>
    private void UiPanelActive(bool in_active)
    {
      if (ui_panels_ == null) return;
      foreach (var panel in ui_panels_)
      {
        panel.enabled = in_active;
      }
    }
  }
}
