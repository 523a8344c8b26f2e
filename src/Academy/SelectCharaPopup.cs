/*
 * Shows a character dialog with a message and up to three choice buttons over a black backdrop.
 * After a closing animation it passes the chosen option to the matching delegate. SetData decides
 * which buttons appear and what tapping the background or the Android back key does, and it starts
 * the opening animation. SetDataPopup first shows an amethyst cost panel and then calls SetData.
 * Every button sends PushButton a return flag (0 cancel, 1 ok, 2 yes), and presses are ignored
 * while is_anime is set. Preparation must run first, because it finds the button base sprite and
 * the panel that SetDataPopup and SetData toggle.
 */
using UnityEngine;
using Academy.UI;
using Academy.Common;

namespace Academy
{
	namespace ArcanaBattle
	{
		[AddComponentMenu("ArcanaBattle/SelectCharaPop")]
		public class SelectCharaPopup : BattleObjectBase
		{
			[SerializeField]
			UILabel text_ = null;

			[SerializeField]
			UIGrid button_grid_ = null;

			[SerializeField]
			ButtonTemplate ok_button_ = null;

			[SerializeField]
			ButtonTemplate yes_button_ = null;

			[SerializeField]
			ButtonTemplate cancel_button_ = null;

			[SerializeField]
			ButtonTemplate close_button_ = null;

			[SerializeField]
			ButtonTemplate close_area_ = null;

			[SerializeField]
			AndroidBackKey android_back_key_ = null;

			public PushDelegate call_ok_method
			{
				get;
				set;
			}
			public PushDelegate call_yes_method
			{
				get;
				set;
			}
			public PushDelegate call_cancel_method
			{
				get;
				set;
			}


			/// <summary>
			/// True while the opening or closing animation runs. PushButton ignores presses while
			/// it is set.
			/// </summary>
			public bool is_anime;

			[SerializeField]
			GameObject button_base;
			[SerializeField]
			UISprite button_base_uisptite;

			[SerializeField]
			UIPanel uipanel;

			[System.Serializable]
			class PopupParam
			{
				public GameObject popup_obj_;
				public SpriteNumber total_amethyst_num_;
				public SpriteNumber cost_amethyst_num_;
			}

			[SerializeField]
			PopupParam popup_param_ = new PopupParam();

			[SerializeField]
			MoveCurveAnimation chara_move_ = null;

			/// <summary>
			/// 準備
			/// </summary>
			public override void Preparation(ArcanaBattleController in_controller)
			{
				base.Preparation(in_controller);
				is_anime = false;
				// Delegates are immutable, so this adds whatever the three properties hold at this
				// moment. Later assignments to them are not added.
				delegates_.Add(call_ok_method);
				delegates_.Add(call_cancel_method);
				delegates_.Add(call_yes_method);

				if (button_base)
				{
					button_base_uisptite = button_base.transform.GetComponent<UISprite>();
				}
				if (transform.GetComponent<UIPanel>())
				{
					uipanel = transform.GetComponent<UIPanel>();
				}
			}

			public void SetDataPopup(string text, bool use_button, PushDelegate yes_method, PushDelegate cancel_method, PushDelegate ok_method, bool use_yes = true, bool use_cansel = true, bool use_ok = true, bool popup = false, int Amethyst = 0)
			{
				// When the cost panel is shown, the button frame sprite is hidden and the panel is
				// refreshed. SetData receives popup as true, so it leaves this panel visible.
				if (popup)
				{
					popup_param_.cost_amethyst_num_.SetNum(Amethyst);
					// The total is read from the user's current amethyst count each time the popup
					// opens.
					popup_param_.total_amethyst_num_.SetNum(GameSystem.user.item_data.amethyst);
					popup_param_.popup_obj_.SetActive(true);

					if (button_base_uisptite)
					{
						button_base_uisptite.enabled = false;
					}
					if (uipanel)
					{
						uipanel.Refresh();
					}
				}

				SetData(text, use_button, yes_method, cancel_method, ok_method, use_yes, use_cansel, use_ok,popup);
			}

			/// <summary>
			/// 準備する
			/// </summary>
			public void SetData(string text, bool use_button, PushDelegate yes_method, PushDelegate cancel_method, PushDelegate ok_method, bool use_yes = true, bool use_cansel = true, bool use_ok = true,bool popup = false)
			{
				is_anime = true;
				// is_anime stays true until the opening animation's callback, so the buttons
				// cannot be pressed while it plays.
				chara_move_.StartAnimation(1, () =>
				{
					is_anime = false;
				}
				);

				// Without the cost panel, the panel is hidden and the button frame is shown again,
				// which undoes any earlier SetDataPopup.
				if (!popup)
				{
					popup_param_.popup_obj_.SetActive(false);

					if (button_base_uisptite)
					{
						button_base_uisptite.enabled = true;
					}
					if (uipanel)
					{
						uipanel.Refresh();
					}
				}

				// A choice button appears only when buttons are used, its delegate is not null and
				// its flag is set. For example, use_yes true with a null yes_method still hides
				// the yes button.
				bool yes = yes_method == null || !use_button ? false : use_yes;
				bool cansel = cancel_method == null || !use_button ? false : use_cansel;
				bool ok = ok_method == null || !use_button ? false : use_ok;

				call_yes_method = yes_method;
				call_ok_method = ok_method;
				call_cancel_method = cancel_method;

				//決定ボタン
				ok_button_.gameObject.SetActive(ok);
				ok_button_.SetDelegate(PushButton);
				ok_button_.return_flag = 1;

				//はいボタン
				yes_button_.gameObject.SetActive(yes);
				yes_button_.SetDelegate(PushButton);
				yes_button_.return_flag = 2;

				//いいえボタン
				cancel_button_.gameObject.SetActive(cansel);
				cancel_button_.SetDelegate(PushButton);
				cancel_button_.return_flag = 0;

				//とじるボタン
				close_button_.gameObject.SetActive(!use_button);
				// This button shows only when use_button is false. It returns 1, so closing calls
				// ok_method if one was passed.
				close_button_.SetDelegate(PushButton);
				close_button_.return_flag = 1;

				//何もボタンがない場合は背景を押して閉じるようにする
				if (!use_button)
				{
					close_area_.gameObject.SetActive(true);
					close_area_.SetDelegate(PushButton);
					close_area_.return_flag = 1;
				}
				else if (!use_cansel && use_yes != false)
				{
					close_area_.gameObject.SetActive(true);
					close_area_.SetDelegate(PushButton);
					close_area_.return_flag = 2;
					android_back_key_.SetSendMessageObject(cancel_button_.gameObject, "OnClick");
				}
				else if (!use_cansel && use_ok != false)
				{
					close_area_.gameObject.SetActive(true);
					close_area_.SetDelegate(PushButton);
					close_area_.return_flag = 1;
					android_back_key_.SetSendMessageObject(ok_button_.gameObject, "OnClick");
				}
				else
				{
					android_back_key_.SetSendMessageObject(cancel_button_.gameObject, "OnClick");
					close_area_.gameObject.SetActive(false);
				}

				//ボタンが選択肢じゃない場合は親を変える
				if (!cansel)
				{
					// Hidden buttons are moved out of the grid so it leaves no gap for them. The
					// ok button always stays where it is.
					cancel_button_.transform.parent = transform;
				}
				else
				{
					cancel_button_.transform.parent = button_grid_.transform;
				}

				if (!yes)
				{
					yes_button_.transform.parent = transform;
				}
				else
				{
					yes_button_.transform.parent = button_grid_.transform;
				}

				//ボタンが変わっているかもしれないので並び替えをする
				button_grid_.enabled = true;

				//テキスト
				text_.text = text.Replace("\\n", "\n");

				//フェード始動
				GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, ui_panels_[0].depth - 1, 0.7f, ui_panels_[0].sortingOrder - 1);
			}

			/// <summary>
			/// ボタンが押された
			/// </summary>
			void PushButton(int flag)
			{
				if (is_anime) return;

				// Clears the back key target so it cannot cause a second press.
				android_back_key_.SetSendMessageObject(null, "OnClick");
				// is_anime is not cleared after closing, so later presses are ignored until
				// SetData runs again. The delegate is called only after the closing animation
				// ends.
				is_anime = true;
				chara_move_.StartAnimation(0, () =>
				{
					//フェード開始
					GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);

					//押された先のデリゲートを呼ぶ
					if (flag == 0 && call_cancel_method != null)
					{
						call_cancel_method();
					}
					else if (flag == 1 && call_ok_method != null)
					{
						call_ok_method();
					}

					if (flag == 2 && call_yes_method != null)
					{
						call_yes_method();
					}
				}
				);
			}

			protected override void OnDestroy()
			{
				base.OnDestroy();

				text_ = null;
				button_grid_ = null;
				ok_button_ = null;
				yes_button_ = null;
				cancel_button_ = null;
				close_button_ = null;
				close_area_ = null;
				android_back_key_ = null;
				is_anime = false;
			}
		}
	}
}
