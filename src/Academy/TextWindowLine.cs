/*
 * Shows one vertical line of text with one child UILabel per character, ordered by the labels'
 * numeric names. Characters enter through AddText, or through SetText, which passes them in one at
 * a time. Each filled label is placed one font size below the previous one, shifted for small kana
 * and punctuation or turned for brackets, and faded in by a coroutine counted in drawing_count_.
 * AddText and SetText call Setup; Clear, SetAlpha and the size properties assume it has already
 * run. A text_ equal to the sentinel "null" means no text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Academy.UI;

namespace Academy
{
	namespace Story
	{
		public partial class TextWindowLine : MonoBehaviour
		{
			public bool drawing { get { return drawing_count_ > 0; } }

			public string text
			{
				get { return is_empty_text ? string.Empty : text_; }
			}

			public bool is_empty_text
			{
				get { return text_ == null_text_; }
			}

			public int str_size { get { return line_.Count; } }

			public float line_alpha { get { return line_alpha_; } }

			/// <summary>
			/// Counts labels with non-empty text. AddText fills labels from index 0 upward, so
			/// these are the first draw_str_size labels, which line_width and line_height rely on.
			/// </summary>
			public int draw_str_size
			{
				get
				{
					return line_.FindAll(delegate(UILabel s)
					{
						return !string.IsNullOrEmpty(s.text);
					}).Count;
				}
			}

			public int line_width
			{
				get
				{
					if (draw_str_size > 0)
					{
						return line_.GetRange(0, draw_str_size).ConvertAll(delegate(UILabel str)
						{
							return str.width;
						}).Max();
					}
					else
					{
						return 0;
					}
				}
			}

			public int line_height
			{
				get
				{
					if (draw_str_size > 0)
					{
						// Filled labels stack vertically, so their heights add: three labels of
						// height 25 give 75.
						return line_.GetRange(0, draw_str_size).Sum((str) => str.height);
					}
					else
					{
						return 0;
					}
				}
			}

			[SerializeField]
			private int default_font_size_ = 25;
			public int default_font_size
			{
				get
				{
					return default_font_size_;
				}
				// Gives every label the same width, height and font size, so each character cell
				// is square.
				set
				{
					default_font_size_ = value;

					foreach (var s in line_)
					{
						s.width = default_font_size_;
						s.height = default_font_size_;

						s.fontSize = default_font_size_;
					}
				}
			}

			private const string null_text_ = "null";

			[SerializeField]
			private StoryTextLineBase text_line_;

			[SerializeField]
			private StoryManager story_manager_;

			private List<UILabel> line_;
			private int line_index_;
			private int drawing_count_;
			/// <summary>
			/// Holds the fade duration of the latest AddText. Every running fade reads it each
			/// frame, so a new call changes the pace of fades still in progress.
			/// </summary>
			private float interval_;
			private float line_alpha_;
			private string text_;
			private bool init_;

			public void Clear()
			{
				for (int i = 0; i < line_.Count; i++)
				{
					line_[i].text = string.Empty;
					line_[i].alpha = 0f;
				}

				// Hides every label and resets the text, but does not stop running fades or change
				// drawing_count_.
				text_ = null_text_;
				line_index_ = 0;
			}

			public void SetAlpha(float alpha)
			{
				line_alpha_ = alpha;

				for (int i = 0; i < line_.Count; i++)
				{
					line_[i].alpha = line_alpha_;
				}
			}

			public void AddText(string str, Color color, float interval)
			{
				if (line_index_ >= str_size)
				{
					return;
				}

				Setup();

				text_ = is_empty_text ? str : (text_ + str);

				if (str != string.Empty)
				{
					// The label starts fully transparent, and DrawStrCoroutine raises its alpha to
					// line_alpha_.
					color.a = 0;
					line_alpha_ = 1;

					interval_ = interval;
					// GetText takes the character of text_ at this index, so each call should add
					// one character, as SetText does.
					line_[line_index_].text = GetText(line_index_);
					line_[line_index_].color = color;
					StartCoroutine(DrawStrCoroutine(line_index_));

					line_index_++;
				}
			}

			//--------------------------------------------------------------
			// テキスト設定(キャラクタ使用で一気に切り替え)
			// new_text : 設定するテキスト
			//--------------------------------------------------------------
			public void SetText( string new_text )
			{
				// A null text leaves the line empty. An empty string sets text_ to "", so
				// is_empty_text is false yet nothing is drawn. Characters beyond the label count
				// are dropped: 30 characters on 20 labels show the first 20, each with interval 0,
				// so it appears at once.
				Setup();

				Clear();
				if (new_text != null)
				{
					if (new_text == string.Empty)
					{
						text_ = string.Empty;
					}
					else
					{
						for (int i = 0; i < new_text.Length; ++i)
						{
							if (i < line_.Count)
							{
								AddText(new_text.Substring(i, 1), line_[line_index_].color, 0);
							}
							else
							{
								break;
							}
						}
					}
				}
			}

			private IEnumerator DrawStrCoroutine(int index)
			{
				UILabel str = line_[index];

				drawing_count_++;

				// The fade is skipped and alpha set at once when there is no story manager or text
				// line, while the manager is continue-skipping, or for interval 0.
				bool skipping = (story_manager_ == null || story_manager_.is_continue_skipping);
				skipping |= (text_line_ == null);

				if (!skipping && interval_ > 0)
				{
					while (str.alpha < line_alpha_)
					{
						// Each frame adds deltaTime/interval to alpha, scaled by line_alpha_ and
						// capped at it. With line_alpha_ 1, interval 0.5 and 0.02 s frames, alpha
						// rises 0.04 a frame and is full after 25 frames. With lump_draw_text the
						// step is 1, so the character shows on the next frame.
						float interval_time = (text_line_.lump_draw_text ? interval_ : Time.deltaTime);
						str.alpha = Mathf.Min(line_alpha_ * (str.alpha + interval_time / interval_), line_alpha_);
						yield return 0;
					}
				}
				else
				{
					str.alpha = line_alpha_;
				}

				drawing_count_--;
			}

			private string GetText(int i)
			{
				string str = text_.Substring(i, 1);

				var trans = line_[i].transform;
				Quaternion quat = Quaternion.identity;
				// Stacks characters downward one font size apart: index 3 at size 25 sits at y =
				// -75.
				Vector3 pos = new Vector3(0, -default_font_size_ * i, 0);
				Vector3 rot = Vector3.zero;
				Vector3 scale = Vector3.one;

				if (StoryFontTypeSwitcher.IsUseGothic())
				{
					FontAdjustGothicStyleType(str, ref pos, ref rot, ref scale);
				}
				else
				{
					FontAdjustMingStyleType(str, ref pos, ref rot, ref scale);
				}

				quat.eulerAngles = rot;

				trans.localPosition = pos;
				trans.localRotation = quat;
				trans.localScale = scale;

				return str;
			}

			public void Setup()
			{
				if (init_)
				{
					return;
				}

				line_alpha_ = 1.0f;
				text_ = null_text_;
				line_index_ = 0;
				line_ = new List<UILabel>();
				transform.GetComponentsInChildren(true, line_);
				line_.RemoveAll((label) => label == null);
				// Labels must be named with integers, or int.Parse throws. The numeric comparison
				// puts "2" before "10".
				line_.Sort(delegate(UILabel a, UILabel b)
				{
					return int.Parse(a.name) - int.Parse(b.name);
				});

				default_font_size = default_font_size_;
				Clear();

				init_ = true;
			}

			private void Start()
			{
				Setup();
			}

			private void OnEnable()
			{
				//--------------------------------------------------
				// 復帰時に描画途中なら表示をリセット
				//--------------------------------------------------
				if (drawing)
				{
					drawing_count_ = 0;

					// 完了していない文字の数を取得し、
					// 現在許容されている文字数から引いて動作完了語の文章の長さを求める。
					line_index_ = line_.Count - (line_.FindAll((UILabel s) => {return s.alpha != 1;}).Count);

					// Labels below alpha 1, including empty ones hidden by Clear, count as
					// unfinished. With 20 labels, 8 filled and 2 of them mid-fade, 14 are
					// unfinished and line_index_ becomes 6. text_ is cut to 6 characters, and the
					// loop re-adds labels 6 and 7 from their own text, restarting their fades.
					if (line_index_ < line_.Count)
					{
						text_ = text_.Substring(0, line_index_);
						while (line_index_ < line_.Count && line_[line_index_].text != string.Empty)
						{
							AddText(line_[line_index_].text, line_[line_index_].color, interval_);
						}
					}
				}
			}

			private void OnDestroy()
			{
				text_line_ = null;
				story_manager_ = null;
				line_.Clear();
			}
		}
	}
}

namespace Academy
{
	namespace Story
	{
		public partial class TextWindowLine : MonoBehaviour
		{
			// 縦書きで右上に寄せる小さい仮名
			private const string small_kana_ = "ぁぃぅぇぉっゃゅょゎァィゥェォッャュョヮヵヶ";
			// 縦書きで右上の隅に置く句読点
			private const string punctuation_ = "、。，．";
			// 縦書きで時計回りに90度回す文字(括弧・伸ばし棒・波線・三点リーダー)
			private const string rotation_ = "「」『』（）＜＞【】〔〕《》〈〉｛｝≪≫～…‥―－＝";

			/// <summary>
			/// ゴシック体の縦書き調整
			/// </summary>
			private void FontAdjustGothicStyleType(string str, ref Vector3 pos, ref Vector3 rot, ref Vector3 scale)
			{
				// At size 25, Gothic moves small kana 3 units and punctuation 15 units on each
				// axis.
				FontAdjustStyleType(str, 0.12f, 0.6f, ref pos, ref rot, ref scale);
			}

			/// <summary>
			/// 明朝体の縦書き調整
			/// </summary>
			private void FontAdjustMingStyleType(string str, ref Vector3 pos, ref Vector3 rot, ref Vector3 scale)
			{
				// At size 25, Ming moves small kana 2.5 units and punctuation 13.75 units.
				FontAdjustStyleType(str, 0.1f, 0.55f, ref pos, ref rot, ref scale);
			}

			/// <summary>
			/// Moves small kana and punctuation towards the upper right of their cell by the given share
			/// of the font size, and turns brackets and long marks a quarter turn clockwise; other
			/// characters keep the cell's place.
			/// </summary>
			private void FontAdjustStyleType(string str, float kana_shift, float punctuation_shift, ref Vector3 pos, ref Vector3 rot, ref Vector3 scale)
			{
				// Only single characters are adjusted; anything else keeps the position GetText
				// computed.
				if (str.Length != 1)
				{
					return;
				}

				char c = str[0];
				float size = default_font_size_;

				// The three sets are checked in order, so a character gets at most one adjustment,
				// which is added to the cell position from GetText.
				if (small_kana_.IndexOf(c) >= 0)
				{
					pos.x += size * kana_shift;
					pos.y += size * kana_shift;
				}
				else if (punctuation_.IndexOf(c) >= 0)
				{
					pos.x += size * punctuation_shift;
					pos.y += size * punctuation_shift;
				}
				else if (rotation_.IndexOf(c) >= 0)
				{
					rot.z -= 90.0f;
				}
			}
		}
	}
}
