/*
 * Runs the daily print screen. SetData fills each row of themes_ from the caller's print data and
 * picks sprites. OpenStart loads the base texture and grows the book out of its header position,
 * and CloseStart shrinks it back before Close destroys the object. ClearTheme animates stamps for
 * rows that are achieved but not yet rewarded, and may then offer to open the book shelf. The
 * recovery button buys a new print for 250 amethyst through PrintRecoveryAPI, closes this screen
 * on the recovery path and asks GameSystem.daily_print to open a fresh print. Each animation
 * pushes a button-controller layer with NextLayer, and its completion handler pops it with
 * BackLayer.
 */
using UnityEngine;
using Academy.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Academy.Common;
using API;
using GameTextBank;
using CRI;
using Academy.BookShelf;

namespace Academy
{
	namespace DailyPrint
	{
		/// <summary>
		/// デイリープリント画面.
		/// </summary>
		public class DailyPrintObject : MonoBehaviour
		{
			// ==============================================================
			// define
			// ==============================================================
			/// <summary>
			/// 初期本座標X.
			/// </summary>
			private const float header_pos_x = -240.0f;

			/// <summary>
			/// 初期本座標Y.
			/// </summary>
			private const float header_pos_y = 420.0f;

			/// <summary>
			/// 初期ポップアップ池本座標X.
			/// </summary>
			private const float default_pos_x = - 300.0f;

			/// <summary>
			/// 初期ポップアップ池本座標Y.
			/// </summary>
			private const float default_pos_y = 280.0f;

			/// <summary>
			/// シーン名.
			/// </summary>
			private const string TextBankSceneName = "Print";


			// ==============================================================
			// variable
			// ==============================================================
			/// <summary>
			/// ブック戻るボタン.
			/// </summary>
			[SerializeField]
			private ButtonTemplate back_button_ = null;

			/// <summary>
			/// 戻るボタンエリア.
			/// </summary>
			[SerializeField]
			private ButtonTemplate back_area_ = null;

			/// <summary>
			/// サイズ可変オブジェクト.
			/// </summary>
			[SerializeField]
			private GameObject scaling_obj_ = null;

			/// <summary>
			/// スケールカーブ.
			/// </summary>
			[SerializeField]
			private AnimationCurve pop_scale_curve_ = null;

			/// <summary>
			/// テーマクリアオブジェクトデータリスト.
			/// </summary>
			[SerializeField]
			private List<DailyPrintObject.ThemeObject> themes_ = new List<DailyPrintObject.ThemeObject>();

			/// <summary>
			/// 吹き出し閉じるボタン.
			/// </summary>
			[SerializeField]
			private ButtonTemplate ballon_close_button_ = null;

			/// <summary>
			/// 大当たりの日付.
			/// </summary>
			[SerializeField]
			private UILabel special_raito_label_ = null;

			/// <summary>
			/// 大当たり日数.
			/// </summary>
			[SerializeField]
			private UILabel special_day_label_ = null;

			/// <summary>
			/// プリント更新日時.
			/// </summary>
			[SerializeField]
			private UILabel print_time_label_ = null;

			/// <summary>
			/// プリント変更予定日時.
			/// </summary>
			[SerializeField]
			private UILabel print_change_label_ = null;

			/// <summary>
			/// プリントテキストスプライト.
			/// </summary>
			[SerializeField]
			private UISprite print_text_sprite_ = null;

			/// <summary>
			/// プリント更新オブジェクト.
			/// </summary>
			[SerializeField]
			private GameObject print_refill_obj_ = null;

			/// <summary>
			/// タイトルスプライト.
			/// </summary>
			[SerializeField]
			private UISprite title_sprite_ = null;

			/// <summary>
			/// 大当たりオブジェクト.
			/// </summary>
			[SerializeField]
			private GameObject special_obj_ = null;

			/// <summary>
			/// プリント引き直しボタン.
			/// </summary>
			[SerializeField]
			private ButtonTemplate recovery_button_ = null;

			/// <summary>
			/// アメジスト数.
			/// </summary>
			[SerializeField]
			private SpriteNumber print_amethyst_num_ = null;

			/// <summary>
			/// ベーステクスチャ.
			/// </summary>
			[SerializeField]
			private UITexture base_texture_ = null;

			/// <summary>
			/// ベーステクスチャバインダー.
			/// </summary>
			[SerializeField]
			private BinderFile binders_;

			/// <summary>
			/// アンドロイド戻るキー.
			/// </summary>
			[SerializeField]
			private AndroidBackKey android_back_key_ = null;

			/// <summary>
			/// ゲームテキストデータ.
			/// </summary>
			private string[] text_datas_ = null;

			/// <summary>
			/// 呼び出し元.
			/// </summary>
			private DailyPrint daily_print_ = null;

			/// <summary>
			/// アニメーション流し用.
			/// </summary>
			private bool is_animation_ = false;

			/// <summary>
			/// アニメーション中か.
			/// </summary>
			public bool is_animation
			{
				// True from OpenStart until Open runs, and from CloseStart until Close or
				// RecoveryClose runs. PrintRecoveryApi polls it to wait for the recovery close.
				get { return is_animation_; }
			}

			/// <summary>
			/// 開いている吹き出し番号.
			/// </summary>
			private int open_balloon_num_ = new int();

			/// <summary>
			/// テーマクリアしたデータリスト.
			/// </summary>
			private List<API.DailyPrintData> clear_theme_list_ = new List<API.DailyPrintData>();

			/// <summary>
			/// 吹き出しTweenスケール.
			/// </summary>
			private TweenScale[] ballon_scale_ = new TweenScale[3];

			/// <summary>
			/// プリント引き直しできるか.
			/// </summary>
			private bool print_recovery_flag_ = new bool();

			/// <summary>
			/// 閉じる際の実行する処理.
			/// </summary>
			private Action print_close_action_ = null;

			/// <summary>
			/// 中身オブジェクトデータ.
			/// </summary>
			[System.Serializable]
			private class ThemeObject
			{
				/// <summary>
				/// スタンプオブジェクト.
				/// </summary>
				public GameObject stamp = null;

				/// <summary>
				/// スタンプスプライト.
				/// </summary>
				public UISprite stamp_sprite = null;

				/// <summary>
				/// 難易度.
				/// </summary>
				public UILabel theme = null;

				/// <summary>
				/// 詳細.
				/// </summary>
				public UILabel detail = null;

				/// <summary>
				/// ボーナス.
				/// </summary>
				public UILabel detail_bonus_ = null;

				/// <summary>
				/// ボタン.
				/// </summary>
				public ButtonTemplate theme_button_ = null;

				/// <summary>
				/// ポップアップラベル.
				/// </summary>
				public UILabel pop_label_ = null;

				/// <summary>
				/// ポップアップオブジェクト.
				/// </summary>
				public GameObject pop_obj_ = null;

				/// <summary>
				/// アイコンスプライト.
				/// </summary>
				public UISprite icon_sprite_ = null;

				/// <summary>
				/// 番号.
				/// </summary>
				public UISprite number = null;

				/// <summary>
				/// ライン.
				/// </summary>
				public UISprite line = null;

				/// <summary>
				/// フレーム.
				/// </summary>
				public UISprite frame = null;
			}

			/// <summary>
			/// Pairs a texture tag with the binder that loads it. LoadBaseTexture turns tag_ into a
			/// file name through TextureList and hands that name to binder_.
			/// </summary>
			[System.Serializable]
			private struct BinderFile
			{
				public string tag_;
				public SetBinderTexture binder_;
			}

			/// <summary>
			/// テキスト種類.
			/// </summary>
			private enum TextType
			{
				/// <summary>
				/// The three real values lay out text_datas_ in groups. MaxNum is the group stride
				/// that GetText multiplies by.
				/// </summary>
				Difficulty, // 難易度.
				Theme, // テーマ.
				Detail, // 詳細.
				MaxNum // 最大値.
			}


			// ==============================================================
			// function
			// ==============================================================

			/// <summary>
			/// テーマクリア演出開始.
			/// </summary>
			/// <param name="clear_theme_list">テーマクリアしたデータリスト.</param>
			public void ClearTheme(List<API.DailyPrintData> clear_theme_list)
			{
				// ボタン操作を切る.
				GameSystem.button_controller.NextLayer();

				// The list is kept by reference because StampAlpha and StampAlphaEnd read it after
				// the tweens run, and StampAlphaEnd writes getRewardFlag back into its elements.
				clear_theme_list_ = clear_theme_list;

				Hashtable table = new Hashtable();
				bool story_flag = false;
				// Index i addresses both this list and themes_, so the list order must match the
				// row order that SetData set up.
				for (int i = 0; i < clear_theme_list_.Count; i++)
				{
					// 達成済みで報酬未受け取りのものだけスタンプを押す.
					if (clear_theme_list[i].achieved == 1 && clear_theme_list[i].getRewardFlag == 0)
					{
						if (clear_theme_list[i].openStoryFlag == 1)
						{
							story_flag = true;
						}

						// The stamp starts at double size, then shrinks to 1 over 0.5 s after a
						// 0.5 s delay. The shared alpha tween below fades it in from 0 over the
						// same window.
						themes_[i].stamp.SetActive(true);
						Vector3 scale = Vector3.one;
						scale *= 2.0f;
						themes_[i].stamp.transform.localScale = scale;

						// スタンプを押す tween設定.
						table.Clear();
						table.Add("x", 1.0f);
						table.Add("y", 1.0f);
						table.Add("delay", 0.5f);
						table.Add("time", 0.5f);
						// Each stamp's own tween starts StampPlaySe, so the sound plays once per
						// stamped row.
						table.Add("onstart", "StampPlaySe");
						table.Add("onstarttarget", gameObject);
						table.Add("easetype", iTween.EaseType.easeOutCubic);
						iTween.ScaleTo(themes_[i].stamp, table);

						themes_[i].stamp_sprite.alpha = 0.0f;
					}
				}

				// スタンプのアルファ tween設定.
				table.Clear();
				// One ValueTo on this object drives the alpha of every stamped row through
				// StampAlpha. It runs even when no row qualifies, so StampAlphaEnd still pops the
				// layer pushed at the start.
				table.Add("from", 0.0f);
				table.Add("to", 1.0f);
				table.Add("delay", 0.5f);
				table.Add("time", 0.5f);
				table.Add("onupdate", "StampAlpha");
				table.Add("oncomplete", "StampAlphaEnd");
				// story_flag arrives as the argument of StampAlphaEnd and decides whether the
				// story popup is offered.
				table.Add("oncompleteparams", story_flag);
				table.Add("oncompletetarget", gameObject);
				table.Add("easetype", iTween.EaseType.easeOutCubic);
				iTween.ValueTo(gameObject, table);
			}

			/// <summary>
			/// 初期データ受け渡し.
			/// </summary>
			/// <param name="daily_print">呼び出し元.</param>
			/// <param name="enabled_recovery">引き直しを許可するか.</param>
			public void SetData(DailyPrint daily_print, bool enabled_recovery = true)
			{
				// The Android back key is routed to the back button's OnClick, so it takes the
				// same CloseStart path. CloseStart clears this target again.
				android_back_key_.SetSendMessageObject(back_button_.gameObject, "OnClick");

				daily_print_ = daily_print;

				// 戻るボタンにデリゲートをセットする.
				back_button_.SetDelegate(CloseStart);
				back_area_.SetDelegate(CloseStart);

				// 吹き出し閉じるボタンにデリゲートをセットする.
				ballon_close_button_.SetDelegate(PrintDetilePopClose);

				// プリント引き直しボタン.
				recovery_button_.SetDelegate(PrintRecoveryButton);
				// The button stays hidden until Open, which shows it only when
				// print_recovery_flag_ was set at the end of this method.
				recovery_button_.gameObject.SetActive(false);

				// Shows the same 250 amethyst price that PrintRecoveryButton checks the balance
				// against.
				print_amethyst_num_.SetNum(250);

				// 現在日時.
				string date_string = daily_print_.api_print_data.date.Replace("-", "/");
				// Dashes become slashes before DateTime.Parse. The label is then rebuilt as
				// yyyy/MM/dd with a weekday suffix taken from the switch below.
				DateTime date = DateTime.Parse(date_string);
				print_time_label_.text = date.ToString("yyyy/MM/dd");
				switch (date.DayOfWeek)
				{
					case DayOfWeek.Sunday: print_time_label_.text += "(日)"; break;
					case DayOfWeek.Monday: print_time_label_.text += "(月)"; break;
					case DayOfWeek.Tuesday: print_time_label_.text += "(火)"; break;
					case DayOfWeek.Wednesday: print_time_label_.text += "(水)"; break;
					case DayOfWeek.Thursday: print_time_label_.text += "(木)"; break;
					case DayOfWeek.Friday: print_time_label_.text += "(金)"; break;
					case DayOfWeek.Saturday: print_time_label_.text += "(土)"; break;
				}
				// 更新予定日時.
				print_change_label_.text = string.Empty;

				// 各項目のデータ.
				for (int i = 0; i < themes_.Count; i++)
				{
					// A stamp is shown from the start only when the reward was already taken and
					// the theme is achieved, both greater than zero. ClearTheme animates the other
					// achieved rows. print must hold at least themes_.Count entries.
					bool stamp_flag = false;
					if (daily_print_.api_print_data.print[i].getRewardFlag > 0 && daily_print_.api_print_data.print[i].achieved > 0)
					{
						stamp_flag = true;
					}
					themes_[i].stamp.SetActive(stamp_flag);
					themes_[i].theme.text = daily_print_.api_print_data.print[i].note;

					// テーマクリア特典の単位表示.
					string reward_unit = PrintUnitString(daily_print_.api_print_data.print[i].rewardType);

					// 詳細部分.
					string text_str = string.Empty;

					// rewardType 1 and 2 pick the icon here and the unit in PrintUnitString. Any
					// other type keeps the prefab's icon and gets an empty unit.
					if (daily_print_.api_print_data.print[i].rewardType == 1)
					{
						themes_[i].icon_sprite_.spriteName = "icon_amethyst";
					}
					else if(daily_print_.api_print_data.print[i].rewardType == 2)
					{
						themes_[i].icon_sprite_.spriteName = "icon_gold";						
					}

					// ストーリーが解放されるか.
					if (daily_print_.api_print_data.print[i].openStoryFlag == 1)
					{
						text_str += GameTextList.GetTable(TextBankSceneName, "PRINT_DETAIL_TEXT_01").text;
						// With the story line added, the icon and the bonus label sit 25 units
						// lower (y -40 and -25) than without it (y -15 and 0).
						themes_[i].icon_sprite_.transform.localPosition = new Vector3(-135.0f, -40, 0);
						themes_[i].detail_bonus_.gameObject.transform.localPosition = new Vector3(80.0f, -25, 0);
					}
					else
					{
						themes_[i].icon_sprite_.transform.localPosition = new Vector3(-135.0f, -15, 0);
						themes_[i].detail_bonus_.gameObject.transform.localPosition = new Vector3(80.0f, 0, 0);
					}

					// クリア報酬.
					if (daily_print_.api_print_data.print[i].rewardAddQuantity > 0)
					{
						// Both branches append the same base reward text. Only the bonus label
						// differs: it is filled with rewardAddQuantity when that is positive and
						// cleared otherwise.
						text_str += string.Format(GameTextList.GetTable(TextBankSceneName, "PRINT_DETAIL_TEXT_03").text, daily_print_.api_print_data.print[i].rewardQuantity, reward_unit);
						themes_[i].detail_bonus_.text = string.Format(GameTextList.GetTable(TextBankSceneName, "PRINT_DETAIL_TEXT_02").text, daily_print_.api_print_data.print[i].rewardAddQuantity, reward_unit);
					}
					else
					{
						text_str += string.Format(GameTextList.GetTable(TextBankSceneName, "PRINT_DETAIL_TEXT_03").text, daily_print_.api_print_data.print[i].rewardQuantity, reward_unit);
						themes_[i].detail_bonus_.text = string.Empty;
					}
					
					themes_[i].detail.text = text_str;

					// The row index is stored as the button's return flag, so PrintDetileButton
					// receives it and knows which balloon to open.
					themes_[i].theme_button_.return_flag = i;
					themes_[i].theme_button_.SetDelegate(PrintDetileButton);

					themes_[i].pop_label_.text = daily_print_.api_print_data.print[i].detail;
				}

				special_raito_label_.text = GameTextList.GetTable(TextBankSceneName, "PRINT_TEXT_05").text;
				// The first entry's specialPrintDay chooses the whole sprite set. Number sprites
				// append i + 1, so row 0 uses the name ending in _1.
				if (daily_print_.api_print_data.print[0].specialPrintDay != 0)
				{
					special_day_label_.text = string.Format(GameTextList.GetTable(TextBankSceneName, "PRINT_TEXT_02").text, daily_print_.api_print_data.print[0].specialPrintDay);
					print_text_sprite_.spriteName = "story_pri_info";
					title_sprite_.spriteName = "story_pri_02";
					for (int i = 0; i < themes_.Count; i++)
					{
						themes_[i].line.spriteName = "story_pri_03";
						themes_[i].frame.spriteName = "story_pri_04";
						themes_[i].number.spriteName = "story_pri_n_" + (i + 1);
					}
				}
				else
				{
					special_day_label_.text = string.Format(GameTextList.GetTable(TextBankSceneName, "PRINT_TEXT_03").text);
					print_text_sprite_.spriteName = "story_prisp_info";
					title_sprite_.spriteName = "story_prisp_02";
					for (int i = 0; i < themes_.Count; i++)
					{
						themes_[i].line.spriteName = "story_prisp_03";
						themes_[i].frame.spriteName = "story_prisp_04";
						themes_[i].number.spriteName = "story_prisp_n_" + (i + 1);
					}

					// special_obj_ is switched on only in this branch; in the other branch it is
					// left as the prefab set it.
					special_obj_.SetActive(true);
				}

				// refillFlag 0 hides the refill object and 1 shows it. Any other value leaves it
				// unchanged.
				if (daily_print_.api_print_data.print[0].refillFlag == 0)
				{
					print_refill_obj_.SetActive(false);
				}
				else if(daily_print_.api_print_data.print[0].refillFlag == 1)
				{
					print_refill_obj_.SetActive(true);
				}

				// 引き直し可能状態か.
				print_recovery_flag_ = enabled_recovery;
				// Recovery stays allowed only if the caller allowed it and every print entry is
				// achieved. For example, achieved values 1, 1, 0 turn it off. An empty list leaves
				// the flag at enabled_recovery.
				for (int i = 0; i < daily_print_.api_print_data.print.Count; i++)
				{
					if (daily_print_.api_print_data.print[i].achieved == 0)
					{
						print_recovery_flag_ = false;
					}
				}
			}

			private void StampPlaySe()
			{
				AtomAudioPlayer.Play("PRINT_STAMP", false, false);
			}

			/// <summary>
			/// クリアした時の特典単位を返す.
			/// </summary>
			/// <param name="type">特典のタイプ.</param>
			/// <returns>特典単位.</returns>
			private string PrintUnitString(int type)
			{
				// Returns the unit for reward types 1 and 2 and an empty string for any other
				// type, so the format strings still receive an argument.
				string ret = string.Empty;

				switch (type)
				{
					case 1: ret = "こ"; break;
					case 2: ret = "G"; break;
				}

				return ret;
			}

			// ==============================
			// 開閉系処理
			// ==============================
			/// <summary>
			/// 開始処理.
			/// </summary>
			public void OpenStart(Action print_close = null)
			{
				// Close runs this callback once and then clears it. RecoveryClose does not run it.
				print_close_action_ = print_close;
				// Black back fade at depth 201. The recovery popups later use 203 and 204 so they
				// sit above it.
				GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f);

				is_animation_ = true;
				// Blocks input until Open pops this layer at the end of the opening animation.
				GameSystem.button_controller.NextLayer();

				StartCoroutine(LoadBaseTexture());
			}

			/// <summary>
			/// ベーステクスチャのロード.
			/// </summary>
			/// <returns>非同期処理.</returns>
			private IEnumerator LoadBaseTexture()
			{
				// The base texture stays invisible while the binder loads and applies it, and is
				// shown only once loading has finished.
				base_texture_.alpha = 0.0f;
				string filename = TextureList.GetFileName(binders_.tag_);
				yield return StartCoroutine(binders_.binder_.LoadTexture(filename, (SetBinderTexture p) =>
					{
						p.Apply();
						return;
					}));
				base_texture_.alpha = 1.0f;

				// 最初の設定.
				Vector3 scale = Vector3.one;
				scale.x = 0.02f;
				scale.y = 0.02f;
				// Starts as a thin 0.02 square at the header position. pos begins as Vector3.one,
				// so z ends up as 1.
				scaling_obj_.transform.localScale = scale;
				Vector3 pos = Vector3.one;
				pos.x = header_pos_x;
				pos.y = header_pos_y;
				scaling_obj_.transform.localPosition = pos;

				// 本を大きくする tween設定.
				Hashtable table = new Hashtable();
				// Phase one lasts 0.25 s: the width grows to 1 while the height stays 0.02, and
				// the object moves to (-300, 280).
				table.Add("x", 1.0f);
				table.Add("y", 0.02f);
				table.Add("time", 0.25f);
				table.Add("easetype", iTween.EaseType.easeInQuad);
				iTween.ScaleTo(scaling_obj_, table);

				// ポップアップの大きさとして合わせる位置へ移動させる tween設定.
				table.Clear();
				table.Add("x", default_pos_x);
				table.Add("y", default_pos_y);
				table.Add("time", 0.25f);
				table.Add("islocal", true);
				table.Add("easetype", iTween.EaseType.easeInQuad);
				iTween.MoveTo(scaling_obj_, table);

				// 大きさを変えつつ中央に移動.
				float open_delay = 0.25f;
				table.Clear();
				// Phase two starts after the 0.25 s delay and opens the height to 1 in 0.1 s.
				table.Add("x", 1.0f);
				table.Add("y", 1.0f);
				table.Add("delay", open_delay);
				table.Add("time", 0.1f);
				table.Add("easetype", iTween.EaseType.easeOutQuint);
				iTween.ScaleTo(scaling_obj_, table);

				// Open is called at 0.5 s, shortly after phase two ends at 0.35 s.
				Invoke("Open", 0.25f + open_delay);
			}

			/// <summary>
			/// タイルのアルファをセットする.
			/// </summary>
			/// <param name="value">アルファ値.</param>
			private void StampAlpha(float value)
			{
				// Uses the same test as ClearTheme, so only the rows that were made transparent
				// there fade in.
				for (int i = 0; i < clear_theme_list_.Count; i++)
				{
					if (clear_theme_list_[i].achieved == 1 && clear_theme_list_[i].getRewardFlag == 0)
					{
						themes_[i].stamp_sprite.alpha = value;
					}
				}
			}
			
			/// <summary>
			/// タイルのアルファセット後処理.
			/// </summary>
			private void StampAlphaEnd(bool story_flag)
			{
				for (int i = 0; i < clear_theme_list_.Count; i++)
				{
					// Marks every entry that is achieved or already rewarded as rewarded. The
					// stored data then meets the test SetData uses to show a stamp directly.
					if (clear_theme_list_[i].achieved != 0 || clear_theme_list_[i].getRewardFlag != 0)
					{
						clear_theme_list_[i].getRewardFlag = 1;
					}
				}
				
				if (story_flag)
				{
					// ストーリー解放ポップ出す.
					StartCoroutine(StoryPopWait());
				}
				else
				{
					// With no story popup, this pops the layer that ClearTheme pushed. Otherwise
					// StoryPopWait pops it after its one-second wait.
					GameSystem.button_controller.BackLayer();
				}
			}

			/// <summary>
			/// ストーリーポップが出る前に少しだけ時間を置く.
			/// </summary>
			/// <returns>非同期処理.</returns>
			private IEnumerator StoryPopWait()
			{
				// 1秒間待つ.
				yield return new WaitForSeconds(1.0f);

				// ストーリーポップ開始.
				GameSystem.button_controller.BackLayer();
				// Input is restored before the popup appears. The popup's buttons lead to
				// StoryReadButton or to NotStoryReadButton.
				GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f);
				string pop_text = GameTextList.GetTable(TextBankSceneName, "PRINT_TEXT_04").text;
				GameSystem.popup_manager.SetPopup((int)Academy.Popup.PopupManager.PopupID.Default, new Vector2(600.0f, 300.0f), true, true, pop_text, new ButtonTemplate.DelegateFlag(StoryReadButton), new ButtonTemplate.DelegateFlag(NotStoryReadButton));

			}

			/// <summary>
			/// 読む.
			/// </summary>
			/// <param name="flag">コールバックフラグ未使用.</param>
			private void StoryReadButton(int flag)
			{
				recovery_button_.OutLayer();
				// Stores (-1, -1) as the last selected book, then switches to the book shelf scene
				// and removes the fade.
				AppGameData.temporary.last_select_book_data_ = new TemporaryLastBookData(-1, -1);
				GameSystem.scene_manager.NextScene((int)SceneName.BookShelf);
				GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
			}

			/// <summary>
			/// 読まない.
			/// </summary>
			/// <param name="flag">コールバックフラグ未使用.</param>
			private void NotStoryReadButton(int flag)
			{

			}

			/// <summary>
			/// 指定テキスト名取得.
			/// </summary>
			/// <param name="id">インデックス名.</param>
			/// <param name="type">タイプ.</param>
			/// <returns>文字列.</returns>
			private string GetText(int id, int type)
			{
				// text_datas_ holds MaxNum (3) strings per id, so id 2 with type Detail (2) reads
				// index 2 * 3 + 2 = 8.
				int getdata = id * (int)TextType.MaxNum + type;
				return text_datas_[getdata];
			}

			/// <summary>
			/// 開いた時の処理.
			/// </summary>
			private void Open()
			{
				// Open pops the layer pushed by OpenStart and only then reveals the recovery
				// button.
				is_animation_ = false;

				GameSystem.button_controller.BackLayer();

				if (print_recovery_flag_)
				{
					recovery_button_.gameObject.SetActive(true);
				}
			}

			/// <summary>
			/// 閉じる処理開始.
			/// </summary>
			private void CloseStart(int flag)
			{
				// Clears the back key target set in SetData before the close animation starts.
				android_back_key_.SetSendMessageObject(null, "OnClick");

				is_animation_ = true;

				// ボタン操作を切る.
				GameSystem.button_controller.NextLayer();

				Hashtable table = new Hashtable();
				
				// 閉じる.
				table.Add("y", 0.02f);
				// On a non-recovery close both scale tweens call Close when they finish, and Close
				// is also invoked, but the first call destroys the object.
				table.Add("time", 0.1f);
				// flag 1 is the recovery close. The tweens get no Close on completion, and
				// RecoveryClose is invoked instead, which keeps the object alive for
				// PrintRecoveryApi. Any other flag, such as one from the back buttons, takes the
				// normal path.
				if (flag != 1)
				{
					table.Add("oncomplete", "Close");
				}
				table.Add("easetype", iTween.EaseType.easeOutQuint);
				// First the height collapses to 0.02 in 0.1 s.
				iTween.ScaleTo(scaling_obj_, table);

				// オープン準備.
				float close_delay = 0.05f;
				table.Clear();
				table.Add("x", 0.02f);
				table.Add("y", 0.02f);
				table.Add("delay", close_delay);
				table.Add("time", 0.2f);
				table.Add("easetype", iTween.EaseType.easeOutQuint);
				if (flag != 1)
				{
					table.Add("oncomplete", "Close");
				}
				// After 0.05 s the whole object shrinks to 0.02 over 0.2 s while it moves back to
				// the header position, ending at 0.25 s.
				iTween.ScaleTo(scaling_obj_, table);

				// 移動.
				table.Clear();
				table.Add("x", header_pos_x);
				table.Add("y", header_pos_y);
				table.Add("islocal", true);
				table.Add("delay", close_delay);
				table.Add("time", 0.2f);
				table.Add("easetype", iTween.EaseType.easeOutQuint);

				if (flag == 1)
				{
					// The invoke delay is the shrink's delay plus its duration, 0.05 + 0.2 = 0.25
					// s, so the handler runs as the movement ends.
					Invoke("RecoveryClose", 0.2f + close_delay);
				}
				else
				{
					Invoke("Close", 0.2f + close_delay);
				}

				iTween.MoveTo(scaling_obj_, table);
			}

			/// <summary>
			/// 詳細ボタン.
			/// </summary>
			/// <param name="flag">開く吹き出し番号.</param>
			private void PrintDetileButton(int flag)
			{
				// Remembered so that PrintDetilePopClose knows which balloon to shrink.
				open_balloon_num_ = flag;

				// ボタン操作.
				GameSystem.button_controller.NextLayer();

				// 吹き出し開始.
				themes_[flag].pop_obj_.SetActive(true);
				// flag also indexes ballon_scale_, which has three slots, so only rows 0 to 2 can
				// open a balloon.
				ballon_scale_[flag] = TweenScale.Begin(themes_[flag].pop_obj_, 0.1f, Vector3.zero);
				ballon_scale_[flag].from = Vector3.zero;
				ballon_scale_[flag].to = Vector3.one;
				ballon_scale_[flag].animationCurve = pop_scale_curve_;
				ballon_scale_[flag].onFinished.Add(new EventDelegate(this.PrintPopBalloonActive)); // 動き終わった後の処理.
				// A finished handler left by an earlier close is removed, so it does not run when
				// this opening finishes.
				ballon_scale_[flag].RemoveOnFinished(new EventDelegate(this.DetilePopClose)); // 消す処理解除.
			}

			/// <summary>
			/// 吹き出しが出きりってから閉じるボタン有効化.
			/// </summary>
			private void PrintPopBalloonActive()
			{
				// The close button becomes active only after the grow tween finishes, so a
				// half-open balloon cannot be closed.
				ballon_close_button_.gameObject.SetActive(true);
			}

			/// <summary>
			/// 詳細ボタン消す.
			/// </summary>
			/// <param name="flag">未使用.</param>
			private void PrintDetilePopClose(int flag)
			{
				// 閉じるボタン消す.
				ballon_close_button_.gameObject.SetActive(false);

				// 吹き出し終了.
				ballon_scale_[open_balloon_num_] = TweenScale.Begin(themes_[open_balloon_num_].pop_obj_, 0.1f, Vector3.one);
				// Reverses PrintDetileButton, scaling from one to zero. The finished handlers are
				// swapped so that DetilePopClose runs at the end.
				ballon_scale_[open_balloon_num_].from = Vector3.one;
				ballon_scale_[open_balloon_num_].to = Vector3.zero;
				ballon_scale_[open_balloon_num_].animationCurve = pop_scale_curve_;
				ballon_scale_[open_balloon_num_].RemoveOnFinished(new EventDelegate(this.PrintPopBalloonActive)); // ボタン出す処理解除.
				ballon_scale_[open_balloon_num_].onFinished.Add(new EventDelegate(this.DetilePopClose)); // 動き終わった後の処理.
			}

			/// <summary>
			/// 詳細処理を終わらせる.
			/// </summary>
			private void DetilePopClose()
			{
				// 閉じるボタン消す.
				ballon_close_button_.gameObject.SetActive(false);

				// 設定戻す.
				for (int i = 0; i < themes_.Count; i++)
				{
					// Hides every balloon and drops every tween reference, not just the open one.
					// The loop relies on themes_ having no more rows than ballon_scale_ has slots.
					// Afterwards it pops the layer that PrintDetileButton pushed.
					themes_[i].pop_obj_.SetActive(false);
					ballon_scale_[i] = null;
				}

				// ボタン操作復帰.
				GameSystem.button_controller.BackLayer();
			}

			/// <summary>
			/// 閉じる処理.
			/// </summary>
			private void Close()
			{
				GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);

				is_animation_ = false;

				// ボタン操作復帰.
				GameSystem.button_controller.BackLayer();
				// Pops two layers, one of which is the layer pushed by CloseStart.
				GameSystem.button_controller.BackLayer();

				// 終了.
				GameSystem.daily_print.is_end = true;
				iTween.Stop(scaling_obj_);

				if (print_close_action_ != null)
				{
					// The callback is cleared after it runs, so it fires once, and then the daily
					// print's end delegate is cleared too.
					print_close_action_.Invoke();
					print_close_action_ = null;
					GameSystem.daily_print.PrintEndDelegateClear();
				}

				Destroy(gameObject);
			}

			/// <summary>
			/// 引き直す用の閉じる処理.
			/// </summary>
			private void RecoveryClose()
			{
				// Repeats Close's end steps except the fade removal, the second BackLayer, the
				// callback and Destroy. PrintRecoveryApi waits for is_animation_ to turn false
				// here and destroys the object itself.
				is_animation_ = false;

				// ボタン操作復帰.
				GameSystem.button_controller.BackLayer();

				// 終了.
				GameSystem.daily_print.is_end = true;
				iTween.Stop(scaling_obj_);
			}

			/// <summary>
			/// プリント引き直しボタン.
			/// </summary>
			/// <param name="flag">未使用.</param>
			private void PrintRecoveryButton(int flag)
			{
				// 250 is the same price that print_amethyst_num_ shows.
				if (GameSystem.user.item_data.amethyst >= 250)
				{
					// 前面フェード.
					GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 203, 0.7f);

					// ポップアップ表示.
					string pop_text = string.Format("アメジスト {0}こで新しい\nプリントにできます。\nプリントの内容は選べません。\nおかわりしますか？", 250);
					// A fade at 203 and a popup depth of 204 put this dialog above the print's 201
					// fade. The OK and cancel handlers put the fade back at 201.
					GameSystem.popup_manager.SetPopup((int)Academy.Popup.PopupManager.PopupID.Default, new Vector2(600.0f, 300.0f), true, true, pop_text, new ButtonTemplate.DelegateFlag(PrintRecoveryOkButton), new ButtonTemplate.DelegateFlag(PrintRecoveryCancelButton), null, false, 204);
				}
				else
				{
					// 前面フェード.
					GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 203, 0.7f);

					// ポップアップ表示.
					string pop_text = string.Format("アメジストが足りません。\nアメジストを購入しますか？");
					GameSystem.popup_manager.SetPopup((int)Academy.Popup.PopupManager.PopupID.Default, new Vector2(600.0f, 300.0f), true, true, pop_text, new ButtonTemplate.DelegateFlag(AmethystBuyButton), new ButtonTemplate.DelegateFlag(PrintRecoveryCancelButton), null, false, 204);
				}
			}
			
			/// <summary>
			/// アメジスト購入ボタン.
			/// </summary>
			/// <param name="flag">未使用</param>
			private void AmethystBuyButton(int flag)
			{
				// 前面フェード.
				GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f);
				
				// The fade has been returned to 201 before the header's amethyst purchase popup
				// takes over.
				GameSystem.header.AmethystBuyPopCall();
			}
			
			/// <summary>
			/// プリント引き直しOKボタン.
			/// </summary>
			/// <param name="flag">未使用.</param>
			private void PrintRecoveryOkButton(int flag)
			{
				GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f);
				StartCoroutine(PrintRecoveryApi());			
			}

			/// <summary>
			/// プリント引き直しキャンセルボタン.
			/// </summary>
			/// <param name="flag">未使用.</param>
			private void PrintRecoveryCancelButton(int flag)
			{
				GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f);
			}

			/// <summary>
			/// プリント引き直しAPI通信.
			/// </summary>
			/// <returns>非同期用.</returns>
			private IEnumerator PrintRecoveryApi()
			{
				// Input is blocked and the loading icon shown for the whole request. Both are
				// undone before the code branches on the result.
				GameSystem.button_controller.NextLayer();

				// ロードアイコン.
				GameSystem.scene_manager.ActiveLoadingIcon(true);

				PrintRecoveryAPI print_api = new PrintRecoveryAPI(this);
				PrintRecoveryAPI.PostParam param = new PrintRecoveryAPI.PostParam();
				print_api.SetPostParam(param);
				yield return StartCoroutine(print_api.RequestToPost());

				// Uses the response code when data arrived, otherwise the error payload's code,
				// otherwise -1 for a failed connection. 0 means success.
				int error_code = 0;
				if (print_api.data != null)
				{
					error_code = print_api.data.code;
				}
				else if (print_api.error_data != null)
				{
					error_code = print_api.error_data.code;
				}
				else
				{
					// 通信エラー.
					error_code = -1;
				}

				GameSystem.scene_manager.ActiveLoadingIcon(false);
				GameSystem.button_controller.BackLayer();

				if (error_code == 0)
				{
					// 現在のプリントデータをそのままに、変更予定日付データだけをセットする.
					yield return StartCoroutine(GameSystem.daily_print.ResetPrintAgain());

					// プリント閉じる..
					CloseStart(1);
					// Waits for RecoveryClose, invoked 0.25 s after CloseStart(1), to clear
					// is_animation_.
					while (is_animation_)
					{
						yield return null;
					}

					// プリント開く.
					yield return StartCoroutine(GameSystem.daily_print.OpenPrint(true, false));

					// The recovery close kept this object alive, and it is destroyed only after
					// OpenPrint finishes.
					Destroy(gameObject);
				}
				else if (error_code != -1)
				{
					ErrorCodeList.ErrorCodePopup(error_code);
				}
				else
				{
					// On a connection failure, the popup's close button retries the whole request
					// through ClosePrintRecoveryConnectErrorPopup.
					ErrorCodeList.ErrorCodePopup(error_code, 100, null, new ButtonTemplate.DelegateFlag(ClosePrintRecoveryConnectErrorPopup));
				}
			}

			/// <summary>
			/// プリント引き直し通信エラー用閉じるボタン.
			/// </summary>
			/// <param name="flag">未使用.</param>
			private void ClosePrintRecoveryConnectErrorPopup(int flag)
			{
				// Restarts the request from the beginning, including the layer push and the
				// loading icon.
				StartCoroutine(PrintRecoveryApi());
			}
		}
	}
}
