/*
 * Types story text into a ring of TextWindowLine objects one character at a time. ProcessDraw
 * expands inline tags and substitutes characters through ConvertText, then hands subclasses a
 * predicted line layout through ProcessPreDraw. It then feeds the characters to ProcessDrawStr,
 * which breaks lines by the same slot rules used for the prediction, and finally passes the last
 * line used to ProcessWasDraw. Colour tags become a map from character index to colour that
 * ProcessDraw applies as it reaches each index. Start must run first, because it fetches the
 * manager and builds the wrap lists that every break check reads.
 */
namespace Academy.Story
{
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using System.Linq;
	using Academy.Story.BaseClass;
	using UnityEngine;
	using System.Collections;

	public class StoryTextLineBase : MonoBehaviour
	{
		[SerializeField]
		protected float						draw_interval_time_		= 0.1f;
		[SerializeField]
		protected float						draw_delay_time_		= 0.2f;
		[SerializeField]
		protected Color						str_color_				= Color.white;
		[SerializeField]
		protected List<TextWindowLine>		lines_					= null;
		[SerializeField]
		protected StorySceneControllerBase	scene_controller_		= null;
		protected StoryManagerBase			manager_				= null;
		protected int						current_line_index_		= 0;
		protected bool						is_drawing_				= false;
		protected string					replace_var_str_		= string.Empty;
		private bool						lump_draw_text_			= false;

		private List<string>				line_head_wrap_list_	= null;
		private List<string>				line_end_wrap_list_		= null;

		private Dictionary<int, Color>		change_color_indexes_	= new Dictionary<int, Color>();
		/// <summary>
		/// Matches tags such as &lt;Color(1, 0.5, 0)&gt;, where each component is one digit with an
		/// optional single decimal digit.
		/// </summary>
		protected Regex						regex_str_color_		= new Regex("<Color\\(\\s*(?<r>\\d(\\.\\d)?),\\s*(?<g>\\d(\\.\\d)?),\\s*(?<b>\\d(\\.\\d)?)\\s*\\)>");

		private const string				sp_str_start_			= "<";
		private const string				sp_str_end_				= ">";
		/// <summary>
		/// Marker that stands in for a tag while the tag is being replaced.
		/// </summary>
		private const string				sp_escape_				= "\\<~>\\";

		public bool is_drawing
		{
			get
			{
				return is_drawing_;
			}
		}

		public bool lump_draw_text
		{
			get
			{
				return lump_draw_text_;
			}
			set
			{
				lump_draw_text_ = value;
			}
		}

		/// <summary>
		/// Empties and disables every line, and drawing restarts at the first one.
		/// </summary>
		protected void ClearText()
		{
			foreach(TextWindowLine text_line in lines_)
			{
				text_line.SetText(null);
				text_line.enabled = false;
			}
			current_line_index_ = 0;
		}

		protected virtual IEnumerator ProcessPreDraw(List<string> guaranty_text_line)
		{
			yield return 0;
		}

		protected virtual IEnumerator ProcessWasDraw(int last_line_index)
		{
			yield return 0;
		}

		protected int GetMaxStringCount()
		{
			// The widest line capacity serves as the line width when the layout is predicted.
			return Enumerable.Max(lines_.ConvertAll((line) => { return line.str_size; }));
		}
		protected int DrawLineCount()
		{
			return lines_.FindAll(((line) => { return line.is_empty_text == false; })).Count;
		}

		protected bool IsLHW(string str)
		{
			// Callers pass one character, which counts as head-wrap if any entry in the list
			// contains it.
			return (line_head_wrap_list_.Find((s) => { return s.Contains(str); }) != null) ? true : false;
		}

		protected bool IsLEW(string str)
		{
			return (line_end_wrap_list_.Find((s) => { return s.Contains(str); }) != null) ? true : false;
		}

		protected IEnumerator ProcessDraw(List<string> buffer)
		{
			string text = string.Empty;
			for(int index = 0; index < buffer.Count; ++index) {
				text += buffer[index];
			}
			yield return StartCoroutine(ProcessDraw(text));
		}

		protected IEnumerator ProcessDraw(string text)
		{
			// Null or empty text returns at once without touching is_drawing.
			if(string.IsNullOrEmpty(text) == true)
			{
				yield break;
			}

			is_drawing_ = true;
			change_color_indexes_.Clear();

			string convert_text = ConvertText(text);
			yield return StartCoroutine(ProcessPreDraw(GetGuarantyTextLine(convert_text)));

			// Starting at the full delay lets the first character appear without waiting; each
			// later character waits draw_delay_time_ unless lump_draw_text is set, and nothing
			// waits during continuous skip.
			float time = draw_delay_time_;
			for(int text_index=0; text_index<convert_text.Length; ++text_index)
			{
				if(manager_.is_continue_skipping == false)
				{
					if(draw_delay_time_ > 0.0f)
					{
						while(lump_draw_text == false && draw_delay_time_ - time > 0.0f)
						{
							time += Time.deltaTime;
							yield return 0;
						}
					}
					time = 0.0f;
				}

				// A colour change takes effect at its index and stays for the following
				// characters, including those of later calls, until another change.
				if(change_color_indexes_.ContainsKey(text_index) == true)
				{
					str_color_ = change_color_indexes_[text_index];
				}

				ProcessDrawStr(convert_text.Substring(text_index, 1));
			}

			// Unless skipping, waits for the current line to finish its own per-character
			// animation.
			if(manager_.is_continue_skipping == false)
			{
				while(lines_[current_line_index_].drawing)
				{
					yield return 0;
				}
			}

			yield return StartCoroutine(ProcessWasDraw(current_line_index_));

			is_drawing_ = false;
		}

		private void ProcessDrawStr(string str)
		{
			TextWindowLine current_line = lines_[current_line_index_];
			// A newline adds an empty piece to the current line with zero interval and then always
			// moves on to the next line.
			bool is_new_line = (str == "\n");
			if(is_new_line == true)
			{
				current_line.AddText(string.Empty, str_color_, 0);
			}

			if(is_new_line || IsAddable(current_line_index_, str) == false)
			{
				current_line_index_ = (current_line_index_ + 1) % lines_.Count;
				current_line = lines_[current_line_index_];
				current_line.Clear();
			}

			if(is_new_line == false)
			{
				current_line.AddText(str, str_color_, draw_interval_time_);
			}
		}

		protected string ConvertText(string new_text)
		{
			string tmp_text = new_text;
			string str;
			for(int str_i = 0; str_i < tmp_text.Length; )
			{
				str = tmp_text.Substring(str_i, 1);
				// Example: in Hi <Player>! with the player name Ann, the tag at index 3 becomes
				// Ann and scanning resumes at index 6 on the exclamation mark, so replaced text is
				// never scanned for tags again.
				if(str == sp_str_start_)
				{
					// タグを取得
					string sp = GetSpecialText(str_i, ref tmp_text);

					// タグを置換
					DeepConvertText(ref str_i, ref tmp_text, sp);
				}
				else
				{
					str_i++;
				}
			}

			// Character substitution runs only after all tags are expanded.
			return SimpleConvertText(tmp_text);
		}

		protected List<string> GetGuarantyTextLine(string add_text)
		{
			List<string> guaranty_text_line = new List<string>();

			guaranty_text_line.Clear();
			if(lines_.Count > 0)
			{
				guaranty_text_line.Add(lines_[current_line_index_].text);
			}

			// Index of the entry being filled; it is 0 both when the list holds the current line
			// and when there are no lines.
			int guaranty_index = Mathf.Max(guaranty_text_line.Count-1, 0);
			int add_text_index = 0;
			int max_line_str_count = GetMaxStringCount();

			while(add_text_index < add_text.Length)
			{
				string str = add_text.Substring(add_text_index++, 1);

				bool is_new_line = (str == "\n");
				if(is_new_line == false && lines_.Count > 0)
				{
					// A full line always breaks. Otherwise head-wrap characters need 1 free slot,
					// end-wrap characters need 3, and all others need 2.
					int line_str_count = guaranty_text_line[guaranty_index].Length;
					if(line_str_count != max_line_str_count)
					{
						if(IsLHW(str) == true)
						{
							if(max_line_str_count - line_str_count >= 1)
							{
								guaranty_text_line[guaranty_index] += str;
								continue;
							}
						}
						else if(IsLEW(str) == true)
						{
							if(max_line_str_count - line_str_count >= 3)
							{
								guaranty_text_line[guaranty_index] += str;
								continue;
							}
						}
						else
						{
							if(max_line_str_count - line_str_count >= 2)
							{
								guaranty_text_line[guaranty_index] += str;
								continue;
							}
						}
					}
				}

				// A character that does not fit opens a new entry holding itself, and a newline
				// opens an empty one.
				if(is_new_line == false)
				{
					guaranty_text_line.Add(str);
				}
				else
				{
					guaranty_text_line.Add(string.Empty);
				}
				++guaranty_index;
			}

			return guaranty_text_line;
		}

		private bool IsAddable(int line_index, string str)
		{
			TextWindowLine current_line = lines_[line_index];
			
			int draw_str_size = current_line.draw_str_size;
			int str_size = current_line.str_size;
			if(draw_str_size == str_size)
			{
				return false;
			}
			
			// Under these thresholds an ordinary character never takes a line's last free slot,
			// which is left for head-wrap characters. For example, a line with capacity 20 and 19
			// drawn accepts only a head-wrap character.
			if(IsLHW(str))
			{
				if(str_size - draw_str_size >= 1)
				{
					return true;
				}
			}
			else if(IsLEW(str))
			{
				if(str_size - draw_str_size >= 3)
				{
					return true;
				}
			}
			else
			{
				if(str_size - draw_str_size >= 2)
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Every substitution keeps the text length except the two-character backslash-n, which
		/// becomes one newline, and the colour index key depends on this.
		/// </summary>
		protected virtual string SimpleConvertText(string text)
		{
			text = text.Replace("“", "〝");
			text = text.Replace("”", "〟");
			text = text.Replace("ー", "丨");
			text = text.Replace("〜", "～");
			text = text.Replace("\\n", "\n");
			return text;
		}

		private void DeepConvertText(ref int str_i, ref string text, string sp)
		{
			string sp_t = string.Empty;
			switch(sp)
			{
			case "<Player>":	// プレイヤー名
				sp_t = GameSystem.user.fix_data.name;
				break;
			case "<\n>":		// 改行
				sp_t = "\n";
				break;
				
			default:
				// A colour tag produces no text; it only records a colour at the index of the
				// character that follows it.
				if(regex_str_color_.IsMatch(sp) == true)
				{
					Match sp_color_m = regex_str_color_.Match(sp);
					string sp_r = sp_color_m.Groups["r"].Value.Replace(".", string.Empty);
					string sp_g = sp_color_m.Groups["g"].Value.Replace(".", string.Empty);
					string sp_b = sp_color_m.Groups["b"].Value.Replace(".", string.Empty);

					// Components are read with the dot removed: 1 stays 1.0, while 0.5 becomes 05,
					// which is parsed as 5 and scaled by 0.1 to 0.5.
					float float_r = float.Parse(sp_r) * (sp_r.Length == 1 ? 1.0f : 0.1f);
					float float_g = float.Parse(sp_g) * (sp_g.Length == 1 ? 1.0f : 0.1f);
					float float_b = float.Parse(sp_b) * (sp_b.Length == 1 ? 1.0f : 0.1f);
					// Keyed by the tag's position, which becomes the index of the next character
					// once the tag is removed and each earlier literal backslash-n becomes one character.
					string head_text = text.Substring(0, str_i);
					// Example: with the head text a, backslash, n, b (4 characters) and the tag at
					// index 4, one pair is found and the key becomes 3.
					change_color_indexes_[str_i - (head_text.Length - head_text.Replace("\\n", string.Empty).Length) / 2] = new Color(float_r, float_g, float_b);

					sp_t = string.Empty;
				}
				else
				{
					// An unknown tag is put back unchanged and skipped, so its characters are
					// drawn as plain text.
					sp_t = sp;
				}
				break;
			}

			text = text.Replace(sp_escape_, sp_t);
			str_i = str_i + sp_t.Length;	// 次の次にジャンプする
		}

		private string GetSpecialText(int str_i, ref string text)
		{
			string next_str = text.Substring(str_i+1, text.Length-str_i-1);
			// For <Player> the first > after the < lies at offset 7, which gives a tag length of
			// 8; with no > at all the offset is 0, so the tag is just the < character, and that
			// character is kept.
			int sp_end_index = next_str.IndexOf(sp_str_end_) + 1;
			string sp = text.Substring(str_i, sp_end_index+1);
			// The tag is cut out and the marker is inserted at the same position for
			// DeepConvertText to replace.
			text = text.Remove(str_i, sp_end_index+1).Insert(str_i, sp_escape_);
			return sp;
		}

		// --=========--

		protected virtual void Start()
		{
			current_line_index_	= 0;
			is_drawing_ = false;
			lump_draw_text_ = false;
			// ProcessDraw reads manager_, so drawing must not begin before Start has run.
			manager_ = scene_controller_.manager;
			replace_var_str_ = string.Empty;

			line_head_wrap_list_ = new List<string>();
			line_head_wrap_list_.Add("、。");
			line_head_wrap_list_.Add("」』）＞】〕》〉｝〟≫”");


			line_end_wrap_list_ = new List<string>();
			line_end_wrap_list_.Add("「『（＜【〔《〈｛〝≪“");
		}

		protected virtual void OnDestroy()
		{
			if(lines_ != null)
			{
				foreach(var item in lines_)
				{
					if(item != null)
					{
						Destroy(item.gameObject);
					}
				}
			}
			lines_.Clear();
			scene_controller_	= null;
			manager_			= null;
			line_head_wrap_list_.Clear();
			line_end_wrap_list_.Clear();
		}
	}
}
