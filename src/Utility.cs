/*
 * Static helpers for pixel-array blending with and without depth, decimal truncation and rounding,
 * digit extraction and network checks. The depth overload of BlendTex compares depth grayscale to
 * choose the layering order, and both overloads call AlphaBlend.
 */
using UnityEngine;
using System.Text;
using System.Text.RegularExpressions;

public static class Utility {
	/// <summary>
	/// 指定したバイト配列をUTF8の文字に変換します。
	/// </summary>
	/// <param name="in_data">変換するバイト配列。</param>
	/// <returns>文字列に変換されたバイト配列。</returns>
	public static string EncodingToUTF8 (byte[] in_data) {
		Encoding utf8 = Encoding.UTF8 ;
		return utf8.GetString(in_data) ;
	}

	public static void BlendTex (Color[] src , Color[] dst , Color[] src_d , Color[] dst_d , ref Color[] src_result , ref Color[] depth_result , ref Color[] temp , ref Color[] temp_a , bool alpha_black) {
		// These assignments copy array references, so writes to src_result and depth_result change
		// src and src_d in place.
		src_result = src ;
		depth_result = src_d ;
		// Only the first Min(src.Length, dst.Length) pixels are processed. The depth and temp
		// arrays must be at least that long.
		for (int i = 0 ; i < Mathf.Min (src.Length , dst.Length) ; i++) {
			if (alpha_black) {
				// When alpha_black is set, transparent depth pixels become magenta and all others
				// are made fully opaque before the comparison below.
				if (dst_d [i].a == 0f) {
					dst_d [i] = Color.magenta;
				} else {
					Color set = dst_d [i];
					set.a = 1f;
					dst_d [i] = set;
				}
			}
			if (dst [i].a == 0f) {								// ブレンド先の不透明度が0だったら通常のブレンド
				src_result [i] = src [i];
			} else {
				// A lighter dst depth puts dst over src, adopts dst's depth and records dst in
				// temp and temp_a. Equal depths blend the same way but keep the old depth. A
				// darker dst depth instead puts temp_a over dst and stores src in temp.
				if (dst_d [i].grayscale > src_d [i].grayscale) {	// ブレンド先の奥行きのグレースケールが大きかったら奥行きを塗り替える
					src_result [i] = AlphaBlend (src [i], dst [i]);

					Color set = dst_d [i];
					set.a = 1f;
					depth_result [i] = set;

					temp [i] = dst [i];
					temp_a [i] = dst [i];
				} else if (dst_d [i].grayscale == src_d [i].grayscale) {	// ブレンド先の奥行きのグレースケールが同じだったら
					src_result [i] = AlphaBlend (src [i], dst [i]);
				} else {															// ブレンド先の奥行きのグレースケールが小さかったら
					src_result [i] = AlphaBlend (dst [i], temp_a [i]);
					temp [i] = src [i];
				}
			}
		}
	}

	public static void BlendTex (Color[] src , Color[] dst , ref Color[] src_result) {
		src_result = src ;
		for (int i = 0 ; i < Mathf.Min (src.Length , dst.Length) ; i++) {
			if (dst [i].a == 0f) {								// ブレンド先の不透明度が0だったら通常のブレンド
				src_result [i] = src [i];
			} else {
				src_result [i] = AlphaBlend (src [i], dst [i]);
			}
		}
	}

	/// <summary>
	/// アルファ値を考慮したブレンドを行う
	/// </summary>
	/// <returns>ブレンド結果</returns>
	public static Color AlphaBlend (Color src , Color dst) {
		Color result = new Color (0f,0f,0f,0f) ;
		// Standard "over" compositing with dst on top. For example, dst alpha 0.5 over src alpha 1
		// gives 0.5 + 1 × 0.5 = 1.
		result.a = (1f * dst.a) + (src.a * (1f - dst.a)) ;
		result.r = _AlphaBlend (src.r,src.a,dst.r,dst.a,result.a) ;
		result.g = _AlphaBlend (src.g,src.a,dst.g,dst.a,result.a) ;
		result.b = _AlphaBlend (src.b,src.a,dst.b,dst.a,result.a) ;
		return result ;
	}
	/// <summary>
	/// アルファ値を考慮したブレンドを行う
	/// </summary>
	/// <returns>ブレンド結果</returns>
	private static float _AlphaBlend (float C_src , float A_src , float C_dst , float A_dst , float A_out) {
		// Weights each channel by its alpha and divides by the output alpha. With A_dst 0.5, A_src
		// 1 and A_out 1, the result is 0.5·C_dst + 0.5·C_src.
		return ((C_dst * A_dst) + ((1f - A_dst) * A_src * C_src)) / A_out ;
	}

	public static string GetCurrentTime () {
		return null ;
	}

	/// <summary>
	/// 与えられた文字から数字のみを取り出す関数.
	/// </summary>
	/// <param name="text">text.</param>
	public static string GetTextForOnlyNumber(string text)
	{
		// Removes every character that is not an ASCII digit, so "a1-2b3" becomes "123".
		Regex r = new Regex(@"[^0-9]");
		return r.Replace(text, string.Empty);
	}

	///<summary>
	/// 数値を指定した桁数で切り捨て
	/// </summary>
	public static System.Double ToRoundDown(System.Double dValue, int iDigits)
	{
		System.Double dCoef = System.Math.Pow(10, iDigits);

		// Truncates toward zero: 1.2345 with 2 digits gives floor(123.45)/100 = 1.23, and -1.2345
		// gives ceiling(-123.45)/100 = -1.23.
		return dValue > 0 ? System.Math.Floor(dValue * dCoef) / dCoef :
			System.Math.Ceiling(dValue * dCoef) / dCoef;
	}

	///<summary>
	/// float値を指定した桁数で切り捨て
	/// </summary>
	/// <param name="dValue">Value.</param>
	/// <param name="iDigits">Digits to rounding down.</param>
	public static float ToRoundDown(float dValue, int iDigits)
	{
		float dCoef = Mathf.Pow(10, iDigits);

		return dValue > 0 ? Mathf.Floor(dValue * dCoef) / dCoef :
			Mathf.Ceil(dValue * dCoef) / dCoef;
	}

	/// <summary>
	/// 数値を指定した桁数で切り上げ
	/// </summary>
	public static System.Double ToRoundUp(System.Double dValue, int iDigits)
	{
		System.Double dCoef = System.Math.Pow(10, iDigits);

		// Rounds away from zero: 1.231 with 2 digits gives 1.24, and -1.231 gives
		// floor(-123.1)/100 = -1.24.
		return dValue > 0 ? System.Math.Ceiling(dValue * dCoef) / dCoef :
			System.Math.Floor(dValue * dCoef) / dCoef;
	}

	///<summary>
	/// float値を指定した桁数で切り上げ
	/// </summary>
	/// <param name="dValue">Value.</param>
	/// <param name="iDigits">Digits to rounding up.</param>
	public static float ToRoundUp(float dValue, int iDigits)
	{
		float dCoef = Mathf.Pow(10, iDigits);

		return dValue > 0 ? Mathf.Ceil(dValue * dCoef) / dCoef :
			Mathf.Floor(dValue * dCoef) / dCoef;
	}

	public static bool IsNetworkConnecting () {
		bool state = false ;
		// Returns true for carrier data or a local network and false when unreachable, logging
		// which case applies.
		switch (Application.internetReachability) {
		case NetworkReachability.NotReachable:
			Debug.Log ("ネットワーク圏外");
			break;
		case NetworkReachability.ReachableViaCarrierDataNetwork:
			Debug.Log ("キャリアデータネットワーク経由");
			state = true ;
			break;
		case NetworkReachability.ReachableViaLocalAreaNetwork:
			Debug.Log ("Wifiまたはケーブル経由");
			state = true;
			break;
		}
		return state ;
	}

	public static NetworkReachability NetworkConnectingState () {
		return Application.internetReachability ;
	}
}
