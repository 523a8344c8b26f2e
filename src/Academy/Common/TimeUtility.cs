using System;

namespace Academy.Common
{
	/// <summary>
	/// 時間関係ユーティリティクラス.
	/// </summary>
	public static class TimeUtility
	{
		/// <summary>
		/// UNIXエポック時刻(UTC).
		/// </summary>
		public static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// 現在の時刻をUNIXエポックの経過時間にして取得.
		/// </summary>
		/// <returns>UNIXエポックからの経過秒</returns>
		public static long Now()
		{
			// Uses UtcNow so the result does not depend on the device time zone.
			return FromDateTime( DateTime.UtcNow );
		} // method

		/// <summary>
		/// UNIXエポック時刻からローカルタイムのDateTimeを取得.
		/// </summary>
		/// <param name="in_unix_time">UNIXエポックからの経過秒</param>
		/// <returns>ローカルタイムのDateTime</returns>
		public static DateTime FromUnixTime( long in_unix_time )
		{
			// The seconds are added to a UTC epoch and then shifted to the device's local zone, so
			// the same value shows a different wall clock per region.
			return UNIX_EPOCH.AddSeconds( in_unix_time ).ToLocalTime();
		} // method

		/// <summary>
		/// DateTimeから変換したUNIXエポックからの経過秒を返す.
		/// </summary>
		/// <param name="in_date_time">変換するDateTime</param>
		/// <returns>UNIXエポックからの経過秒</returns>
		public static long FromDateTime( DateTime in_date_time )
		{
			// A DateTime with Kind Unspecified is treated as local by ToUniversalTime, so pass UTC
			// or Local explicitly.
			var result = ( in_date_time.ToUniversalTime() - UNIX_EPOCH ).TotalSeconds;
			// The cast truncates toward zero; 1.9 seconds becomes 1 and -1.9 becomes -1.
			return ( long )result;
		} // method
	} // class
} // namespace
