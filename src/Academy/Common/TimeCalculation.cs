using UnityEngine;
using System;

namespace Academy.Common
{
    /// <summary>
    /// 時刻を計算するクラス(引数に与えられた秒数からdatetimeクラスを使用して生成する).
    /// </summary>
    public class TimeCalculation
    {
        /// <summary>
        /// 秒を「Hour:Minutes:Seconds:Milliseconds」にする関数.
        /// </summary>
        /// <param name="in_end_time">
        /// UNIX秒.
        /// </param>
        /// <param name="out_hour">
        /// Hour.
        /// </param>
        /// <param name="out_minutes">
        /// Minutes.
        /// </param>
        /// <param name="out_seconds">
        /// Seconds.
        /// </param>
        /// <param name="out_milliseconds">
        /// Milliseconds.
        /// </param>
        public void CalculationTime(long in_end_time/*入力:UNIX秒*/, out int out_hour, out int out_minutes, out int out_seconds, out int out_milliseconds)
        {
            // The input is an absolute UNIX time in seconds, converted to a UTC date.
            var date_time = TimeUtility.UNIX_EPOCH.AddSeconds(in_end_time);

            // The remaining time is measured against the current UTC time.
            TimeSpan current = date_time.Subtract(DateTime.UtcNow);
            // A time already past yields all zeros.
            if (current.Ticks < 0)
            {
                out_hour = 0;
                out_minutes = 0;
                out_seconds = 0;
                out_milliseconds = 0;
            }
            else
            {
                // These are components, not totals. Whole days are dropped, so 25 hours remaining
                // gives 1 hour.
                out_hour = current.Hours;
                out_minutes = current.Minutes;
                out_seconds = current.Seconds;
                out_milliseconds = current.Milliseconds;
            }
        }

        /// <summary>
        /// 秒を「Hour:Minutes:Seconds:Milliseconds」にする関数.
        /// </summary>
        /// <param name="in_end_time">
        /// UNIX秒.
        /// </param>
        /// <param name="out_hour">
        /// Hour.
        /// </param>
        /// <param name="out_minutes">
        /// Minutes.
        /// </param>
        /// <param name="out_seconds">
        /// Seconds.
        /// </param>
        /// <param name="out_milliseconds">
        /// Milliseconds.
        /// </param>
        public static void CalculationTimes(long in_end_time/*入力:UNIX秒*/, out int out_hour, out int out_minutes, out int out_seconds, out int out_milliseconds)
        {
            // Same result as CalculationTime, but callable without an instance.
            var date_time = TimeUtility.UNIX_EPOCH.AddSeconds(in_end_time);

            TimeSpan current = date_time.Subtract(DateTime.UtcNow);
            if (current.Ticks < 0)
            {
                out_hour = 0;
                out_minutes = 0;
                out_seconds = 0;
                out_milliseconds = 0;
                return;
            }
            out_hour = current.Hours;
            out_minutes = current.Minutes;
            out_seconds = current.Seconds;
            out_milliseconds = current.Milliseconds;
        }
    }
}
