/*
 * Base for each character-creation step. Preparation stores the controller and caches the step's
 * UIPanels and DecisionButtons, and the other methods then act on those arrays. Hide switches a
 * step between shown and hidden by enabling or disabling its panels and changing its buttons'
 * layers, and it moves the step 10 units up while hidden; hide_status_ keeps that offset from
 * being applied twice. Close and AllDelegateClear release references when the controller changes
 * scene. SetPanelDepth and ActiveAllButton do nothing until Preparation has filled the arrays.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Academy {
	namespace CharacterMakeing {
		//---------------------------------------
		//! @brief キャラクターで使用するオブジェクトのベース
		//---------------------------------------
		[AddComponentMenu("CharacterMakeing/CharacterMakeingObjectBase")]
		[RequireComponent(typeof(UIPanel))]
		public class CharacterMakeingObjectBase : MonoBehaviour {
			protected CharacterMakeingController contrller_ = null;
			protected UIPanel[] ui_panels_ = null;
			protected Academy.UI.ButtonTemplate[] buttons_ = null;

			public delegate void PushDelegate();
			/// <summary>
			/// Subclasses add delegates here; AllDelegateClear nulls the entries but keeps the list
			/// length.
			/// </summary>
			protected List<PushDelegate> delegates_ = new List<PushDelegate>();

			public delegate void PushBackDelegate<T>(T data);

			public delegate void PushMakeingType(int in_type);

			public CharacterMakeingController contrller { get { return contrller_; } }

			/// <summary>
			/// Starts as Default, so the first Hide(Hide) call raises the step by 10.
			/// </summary>
			protected HideStates hide_status_ = HideStates.Default;
			public enum HideStates : int {
				Default,
				Display,
				Hide,
				MoveDisplay,
				MoveHide
			}

			//! キャラクターメイキングの準備
			public virtual void Preparation(CharacterMakeingController in_controller) {
				// 自身のスクリプト情報をリスト化する。
				contrller_ = in_controller;
				// GetComponentsInChildren without true skips inactive children, while the button
				// lookup below includes inactive ones.
				ui_panels_ = gameObject.GetComponentsInChildren<UIPanel>();
				buttons_ = gameObject.GetComponentsInChildren<Academy.UI.DecisionButton>(true);
			}

			//! 終了処理
			public virtual void Close() {
				if (ui_panels_ != null) {
					Debug.Log("***** ui_panels_ Length : " + ui_panels_.Length + " *****");
					for (int i = 0; i < ui_panels_.Length; ++i) {
						ui_panels_[i] = null;
					}
				}
				if (buttons_ != null) {
					Debug.Log("***** buttons_ Length : " + buttons_.Length + " *****");
					for (int i = 0; i < buttons_.Length; ++i) {
						// Delegates are cleared before the entry is dropped so the button no
						// longer calls back into this step.
						buttons_[i].DelegateClear();
						buttons_[i] = null;
					}
				}
				contrller_ = null;
			}

			//!	@brief ボタン（コリジョン）の有効状態を設定.
			//!	@param[in] active ボタンの有効状態.
			public virtual void ActiveAllButton(bool active) {
				if (buttons_ == null) return;

				// true returns every button with BackLayer, false pushes every button with
				// NextLayer.
				if (active) {
					for (int i = 0; i < buttons_.Length; ++i) {
						buttons_[i].BackLayer();
					}
				} else {
					for (int i = 0; i < buttons_.Length; ++i) {
						buttons_[i].NextLayer();
					}
				}
			}

			//! 全てのデリゲイトのクリア
			public virtual void AllDelegateClear() {
				for (int i = 0; i < delegates_.Count; ++i) {
					if (delegates_[i] != null) {
						delegates_[i] = null;
					}
				}
			}

			//!	@brief UIPanelの深度を設定.
			//!	@param[in] depth 深度.
			public virtual void SetPanelDepth(int depth) {
				if (ui_panels_ == null) return;

				// Panels get consecutive depths from the given value, in GetComponentsInChildren
				// order: depth 5 with three panels gives 5, 6 and 7.
				for (int i = 0; i < ui_panels_.Length; ++i) {
					ui_panels_[i].depth = depth;
					depth += 1;
				}
			}

			//! @brief 虫食い状態にする
			public virtual void Hide(HideStates hide_status) {
				// 現状より前に出る时
				switch (hide_status) {
				case HideStates.MoveDisplay:
				case HideStates.Display:
					if (ui_panels_ != null) {
						for (int i = 0; i < ui_panels_.Length; ++i) {
							ui_panels_[i].enabled = true;
						}
					}
					if (buttons_ != null) {
						for (int i = 0; i < buttons_.Length; ++i) {
							buttons_[i].ResetLayer();
						}
					}

					// Moves down only when coming from Hide, undoing the raise: Default to Hide
					// adds 10, Hide to Display subtracts 10, Hide to Hide changes nothing.
					if (hide_status_ == HideStates.Hide) {
						Vector3 posi = gameObject.transform.position;
						posi.y -= 10.0f;
						gameObject.transform.position = posi;
					}
					break;

				case HideStates.Hide:
					if (ui_panels_ != null) {
						for (int i = 0; i < ui_panels_.Length; ++i) {
							ui_panels_[i].enabled = false;
						}
					}
					if (buttons_ != null) {
						for (int i = 0; i < buttons_.Length; ++i) {
							buttons_[i].OutLayer();
						}
					}

					// Raises by 10 only when the step is not already hidden, so repeated Hide
					// calls do not stack.
					if (hide_status_ != HideStates.Hide) {
						Vector3 posi = gameObject.transform.position;
						posi.y += 10.0f;
						gameObject.transform.position = posi;
					}
					break;

				// MoveHide only moves buttons out of their layer and leaves panels enabled; the
				// 10-unit raise is undone if the step was hidden.
				case HideStates.MoveHide:
					if (buttons_ != null) {
						for (int i = 0; i < buttons_.Length; ++i) {
							buttons_[i].OutLayer();
						}
					}

					if (hide_status_ == HideStates.Hide) {
						Vector3 posi = gameObject.transform.position;
						posi.y -= 10.0f;
						gameObject.transform.position = posi;
					}
					break;
				}

				// Recorded for every value, including Default, which no case handles.
				hide_status_ = hide_status;
			}
		}
	}
}
