using UnityEngine;

namespace Academy.Common
{
	/// <summary>
	/// ユーティリティー.
	/// </summary>
	public static class Utility
	{
		/// <summary>
		/// アバターIDを頭＆体に分ける.
		/// 頭(3桁)・体(2桁) "2000222,30065" （アバターカテゴリ IDが２すう）
		/// ハーフキャラは30000(3桁)556（2桁)
		/// </summary>
		public static int[] AvaterIdSplit( int in_avater_id )
		{
			// Expects at least 8 digits; a shorter id throws. For 20002223 the result is head 22
			// and body 23.
			var result = new int[2];

			int avater_id = in_avater_id;
			// Digits 3 to 5 are the head part, parsed as a number, so leading zeros drop.
			result[0] = int.Parse( avater_id.ToString().Substring( 3, 3 ) ); // 頭

			avater_id = in_avater_id;
			result[1] = int.Parse( avater_id.ToString().Substring( 6, 2 ) ); // 体

			return result;
		} // method

		/// <summary>
		/// 7文字3行 20文字ターゲット.
		/// </summary>
		/// <param name="in_message">メッセージ</param>
		/// <returns>メッセージ</returns>
		public static string SevenCharsThreeLines( string in_message )
		{
			// Empty input returns an empty string.
			string result_message = string.Empty;

			//コメントとコメント以外の改行みたいなコードは別のやつだから邪魔
			in_message = in_message.Replace( "\n", string.Empty );

			if ( in_message.Length > 0 )
			{
				// Splits into up to three lines of 7 characters each; anything past 21 characters
				// is dropped. For example, 10 characters become 7 + "\n" + 3 + "\n".
				result_message += in_message.Substring( 0, in_message.Length < 7 ? in_message.Length : 7 ) + "\n";
			} // if

			if ( in_message.Length > 7 )
			{
				result_message += in_message.Substring( 7, in_message.Length < 14 ? in_message.Length - 7 : 7 ) + "\n";
			} // if

			if ( in_message.Length > 14 )
			{
				result_message += in_message.Substring( 14, in_message.Length < 21 ? in_message.Length - 14 : 7 );
			} // if

			return result_message;
		} // method

		/// <summary>
		/// 小数点切り捨て.
		/// </summary>
		public static double ToRoundDown( double in_value, int idigits )
		{
			// Truncates toward zero at the given number of places: 1.239 to 2 places gives 1.23,
			// and -1.239 gives -1.23.
			var dValue = System.Math.Pow( 10, idigits );
			return ( in_value > 0 ) ? System.Math.Floor( in_value * dValue ) / dValue : System.Math.Ceiling( in_value * dValue ) / dValue;
		} // method

		/// <summary>
		/// コピーペーストで利用するもう停止している.
		/// </summary>
		/// <param name="in_str">UTF-8で読み込まれ改行コードがLF".n"で作られた文字列を指定してください。</param>
		public static void setGeneralPasteboard( string in_str )
		{
		} // method
	} // class
} // namespace

namespace Academy.Common
{
	/// <summary>
	/// 重み付き抽選(重複なし).
	/// </summary>
	public class WeightLottery
	{
	} // class

	/// <summary>
	/// 重み付き抽選の抽選オブジェクト.
	/// </summary>
	public class WeightLotteryData
	{
		/* Field */
		public int id;			// ID
		/// <summary>
		/// Relative weight used to draw this entry.
		/// </summary>
		public int weight;		// 重み
		public int evaluation;	// 結果値.
	} // class
} // namespace
