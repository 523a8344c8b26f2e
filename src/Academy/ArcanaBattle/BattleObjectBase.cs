/*
 * Provides the shared lifecycle for battle UI objects. Preparation stores the controller and
 * caches the child UIPanels and ButtonTemplates, and Hide, SetPanelDepth, ActiveAllButton and
 * OnDestroy then act on those cached arrays. Hide records the last state in hide_status_. That
 * state decides whether the object must be shifted back, and subclasses read it after calling
 * Hide.
 */
using System.Collections.Generic;
using UnityEngine;
using Academy.UI;

namespace Academy.ArcanaBattle
{
    [AddComponentMenu("ArcanaBattle/BattleObjectBase")]
    [RequireComponent(typeof(UIPanel))]
    public class BattleObjectBase : MonoBehaviour {
        /// <summary>
        /// Hide below acts on only some of these states; the remaining values are just recorded
        /// there.
        /// </summary>
        public enum HideStates {
            Default,
            Display,
            Hide,
            MoveDisplay,
            MoveHalfHide,
            MoveHide,
            VictoryDisplay,
            CptureDisplay,
            VictoryHide,
            CptureHide,
            MoveHideFast
        }
        
        public delegate void PushDelegate();
        public delegate void PushBackDelegate<T>(T data);

        /// <summary>
        /// Depth of the first cached panel as set by SetPanelDepth; the other panels follow it.
        /// </summary>
        public int main_panel_depth { get; private set; }
        
        protected ArcanaBattleController battle_;
        protected HideStates hide_status_;
        /// <summary>
        /// Subclasses add their callbacks here so AllDelegateClear can null them together.
        /// </summary>
        protected List<PushDelegate> delegates_ = new List<PushDelegate>();
        protected UIPanel[] ui_panels_;
        protected ButtonTemplate[] buttons_;
        
        public HideStates hide { 
            get { 
                return hide_status_;
            }
        }

        /// <summary>
        /// Must run before the other methods. GetComponentsInChildren includes this object's own
        /// components but skips inactive child objects, so buttons or panels under objects inactive
        /// at this moment are not cached.
        /// </summary>
        public virtual void Preparation(ArcanaBattleController in_controller) {
            battle_ = in_controller;
            ui_panels_ = gameObject.GetComponentsInChildren<UIPanel>();
            buttons_ = gameObject.GetComponentsInChildren<ButtonTemplate>();
        }

        /// <summary>
        /// Destroying the GameObject triggers OnDestroy, which releases the cached references.
        /// </summary>
        public virtual void Close() {
            Destroy(gameObject);
        }

        public virtual void ActiveAllButton(bool active) {
            if(buttons_ != null) {
                if(active == true) {
                    for(int num = 0; num < buttons_.Length; ++num) {
                        buttons_[num].ResetLayer();
                    }
                }
                else {
                    for(int num = 0; num < buttons_.Length; ++num) {
                        buttons_[num].OutLayer();
                    }
                }
            }
        }

        /// <summary>
        /// Nulls each entry in place, so the list keeps its count.
        /// </summary>
        public virtual void AllDelegateClear() {
			for(int num = 0; num < delegates_.Count; ++num) {
				if(delegates_[num] != null) {
					delegates_[num] = null;
				}
			}
        }

        /// <summary>
        /// Gives the panels consecutive depths in cache order: depth 10 with three panels yields
        /// 10, 11 and 12. Before Preparation it returns without changing main_panel_depth.
        /// </summary>
        public virtual void SetPanelDepth(int depth) {
            if(ui_panels_ == null) {
                return;
            }

            main_panel_depth = depth;
            for(int num = 0; num < ui_panels_.Length; ++num) {
                ui_panels_[num].depth = depth;
                ++depth;
            }
        }

        /// <summary>
        /// Display states re-enable panels and buttons, Hide disables both, and the move-hide
        /// states only move buttons out. Hide adds a 10-unit world y offset only once, and leaving
        /// Hide removes it, so repeated Hide calls do not stack.
        /// </summary>
        public virtual void Hide(HideStates hide_status) {
            switch(hide_status) {
            case HideStates.Display:
            case HideStates.MoveDisplay:
            case HideStates.VictoryDisplay:
            case HideStates.CptureDisplay:
                if(ui_panels_ != null) {
                    for(int num = 0; num < ui_panels_.Length; ++num) {
                        ui_panels_[num].enabled = true;
                    }
                }
                if(buttons_ != null) {
                    for(int num = 0; num < buttons_.Length; ++num) {
                        buttons_[num].ResetLayer();
                    }
                }
                if(hide_status_ == HideStates.Hide) {
                    Vector3 pos = transform.position;
                    pos.y -= 10.0f;
                    transform.position = pos;
                }
                break;
            case HideStates.Hide:
                if(ui_panels_ != null) {
                    for(int num = 0; num < ui_panels_.Length; ++num) {
                        ui_panels_[num].enabled = false;
                    }
                }
                if(buttons_ != null) {
                    for(int num = 0; num < buttons_.Length; ++num) {
                        buttons_[num].OutLayer();
                    }
                }
                if(hide_status_ != HideStates.Hide) {
                    Vector3 pos = transform.position;
                    pos.y += 10.0f;
                    transform.position = pos;
                }
                break;
            case HideStates.MoveHalfHide:
            case HideStates.MoveHide:
                if(buttons_ != null) {
                    for(int num = 0; num < buttons_.Length; ++num) {
                        buttons_[num].OutLayer();
                    }
                }
				// Coming straight from Hide, the offset is removed while the panels stay disabled.
				if(hide_status_ == HideStates.Hide) {
					Vector3 pos = transform.position;
					pos.y -= 10.0f;
					transform.position = pos;
				}
                break;
            }

            // Recorded last, so the checks above compare against the previous state.
            hide_status_ = hide_status;
        }

        /// <summary>
        /// Hands teardown to an AutoDestroyMaterial component added to this object.
        /// </summary>
        public virtual void DestroyStanby() {
            gameObject.AddComponent<Academy.Common.AutoDestroyMaterial>().DestroyStanby();
        }

        protected virtual void OnDestroy() {
            // Clears the delegates on every cached button before dropping the arrays.
            for (int i = 0; i < buttons_.Length; i++)
            {
                buttons_[i].DelegateClear();
            }
            battle_ = null;
            ui_panels_ = null;
            buttons_ = null;
            delegates_.Clear();

        }
    }
}
