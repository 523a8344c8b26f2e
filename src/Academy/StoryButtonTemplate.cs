/*
 * A button over a required BoxCollider that runs optional press and release delegates. Each
 * delegate receives its own stored int flag. Initialize removes this button from
 * GameSystem.button_controller's list.
 */
using UnityEngine;

namespace Academy
{
		namespace Story
		{
				[RequireComponent ( typeof ( BoxCollider ) )]
				public class StoryButtonTemplate : Academy.UI.ButtonTemplate
				{
						public int return_press_flag { get; set; }
						public int return_release_flag { get; set; }
						private DelegateFlag call_release_flag_;
						private DelegateFlag call_press_flag_;
						private bool pressed_;
						/** 初期化を行う */
						public override void Initialize ()
						{
								// Does not call the base Initialize.
								GameSystem.button_controller.RemoveButtonList ( this );
						}
						/** 押された時に呼ばれるデリゲートを登録する */
						public void SetPressDelegate ( DelegateFlag method )
						{
								call_press_flag_ = method;
						}
						/** 押され終わった瞬間に呼ばれるデリゲートを登録する */
						public void SetReleaseDelegate ( DelegateFlag method )
						{
								call_release_flag_ = method;
						}
						/** プレスされた時に呼ばれるデリゲートを呼ぶ */
						void CallPressDelegate ()
						{
								if( call_press_flag_ == null )
										return;

								// The delegate receives return_press_flag, so one handler can
								// serve several buttons.
								call_press_flag_ ( return_press_flag );
						}
						/** プレスが終わった瞬間に呼ばれるデリゲートを呼ぶ */
						void CallReleaseDelegate ()
						{
								if( call_release_flag_ == null )
										return;

								call_release_flag_ ( return_release_flag );
						}
						/** 領域をタッチする */
						public override void Press ()
						{
								pressed_ = true;
								// pressed_ is set before the delegate runs, so the handler already
								// sees the new state.
								CallPressDelegate ();
						}
						/** 領域タッチをやめる */
						public override void Release ()
						{
								pressed_ = false;
								CallReleaseDelegate ();
						}
						/** クリックした時に呼ばれる */
						public override void Click ()
						{
								// Click goes to the base class's CallDelegate, not to the press or
								// release delegates.
								CallDelegate ();
						}
						
						public bool pressed { get { return pressed_; } }
						/** 有効な領域を示す */
						public bool enabled_button {
								get { return collider.enabled; }
								set {
										// Changes the base flag together with the collider, to 1
										// for enabled and 0 for disabled.
										flag = value ? 1 : 0;
										collider.enabled = value;
								}
						}
				}
		}
}
