/*
 * Parses a hexadecimal color code into an opaque Color, reading its low three bytes as red, green
 * and blue. For example, "FF8000" gives r 1, g about 0.5 and b 0. Text that is not hex makes
 * Convert throw.
 */
using UnityEngine;

using System;

namespace Academy.Common
{
	/// <summary>
	/// 色
	/// </summary>
	public static class ColorUtility
	{
		/// <summary>
		/// カラーコードをRGBに変換.
		/// </summary>
		/// <param name="in_color_code">カラーコード</param>
		public static Color ToRGB(string in_color_code)
		{
			// 変換してみる.
			uint color_code = Convert.ToUInt32(in_color_code, 16);
			
			// RGBで返す.
			float ratio = 1.0f / 255.0f;
			var color = Color.black;
			color.r = ratio * ((color_code >> 16) & 0xFF);
			color.g = ratio * ((color_code >> 8) & 0xFF);
			color.b = ratio * ((color_code >> 0) & 0xFF);
			color.a = 1;
			return color;
		}
	}
}
