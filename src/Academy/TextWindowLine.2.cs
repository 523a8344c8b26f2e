using UnityEngine;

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
				FontAdjustStyleType(str, 0.12f, 0.6f, ref pos, ref rot, ref scale);
			}

			/// <summary>
			/// 明朝体の縦書き調整
			/// </summary>
			private void FontAdjustMingStyleType(string str, ref Vector3 pos, ref Vector3 rot, ref Vector3 scale)
			{
				FontAdjustStyleType(str, 0.1f, 0.55f, ref pos, ref rot, ref scale);
			}

			/// <summary>
			/// Moves small kana and punctuation towards the upper right of their cell by the given share
			/// of the font size, and turns brackets and long marks a quarter turn clockwise; other
			/// characters keep the cell's place.
			/// </summary>
			private void FontAdjustStyleType(string str, float kana_shift, float punctuation_shift, ref Vector3 pos, ref Vector3 rot, ref Vector3 scale)
			{
				if (str.Length != 1)
				{
					return;
				}

				char c = str[0];
				float size = default_font_size_;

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
