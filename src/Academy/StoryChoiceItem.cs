/*
 * One choice button with a fixed id, a colour sprite and a label. The controller fills it with
 * Setup and turns its button on and off. A click hands its id to the controller's delegate.
 */
using UnityEngine;

namespace Academy
{
		namespace Story
		{
				public class StoryChoiceItem : MonoBehaviour
				{
						[SerializeField]
						private int id_;//!< 識別ID
						[SerializeField]
						private StoryButtonTemplate button_;//!< ボタン
						[SerializeField]
						private UISprite sprite_;//!< 色違い
						[SerializeField]
						private UILabel label_;//!< 文字表示
						/** IDを返す */
						public int id { get { return id_; } }
						/** テンプレートを初期化する */
						public void Initialize ( Academy.UI.ButtonTemplate.DelegateFlag method )
						{
								// The button's return_flag is the id, so the delegate receives
								// this item's id as the choice.
								button_.return_flag = id_;
								button_.SetDelegate ( method );
								label_.text = string.Empty;
								DeactiveItem ();
						}
						/** 表示の適用 */
						public void Setup ( string item_text, string sprite_name )
						{
								label_.text = item_text;
								sprite_.spriteName = sprite_name;
								// The object becomes visible here but stays unclickable until
								// ActiveItem.
								gameObject.SetActive ( true );
						}
						/** ボタンを有効にする */
						public void ActiveItem ()
						{
								button_.enabled_button = true;
						}
						/** ボタンを無効にする */
						public void DeactiveItem ()
						{
								button_.enabled_button = false;
						}

						void OnDestroy ()
						{
								button_ = null;
								sprite_ = null;
								label_ = null;
						}
				}
		}
}
