using System.Collections;
using UnityEngine;

namespace Academy.Common
{
	/// <summary>
	/// コルーチン Util
	/// </summary>
	public static class CoroutineUtility 
	{
		/// <summary>
		/// 指定時間ウェイト(コルーチンでよんで下さい)
		/// </summary>
		/// <param name="is_break">この関数がtrueを返したら終了する</param>
		/// <param name="is_realtime">trueだったらfixedDeltaTime、falseだったらdeltaTimeを使用する.</param>
		public static IEnumerator WaitLoop(float time, System.Func<bool> is_break = null, bool is_realtime = false)
		{
			float timer = 0.0f;
			// 時間 or 終了条件がtrueを返すまでループ.
			while (true)
			{
				// ブレイクするかどうか.
				if (is_break != null && is_break())
				{
					break;
				}

				// 終了していたらループ終了.
				if (timer >= time)
				{
					break;
				}

				// Break and timeout are checked before each yield, so a time of 0 ends without
				// waiting a frame.
				yield return null;

				// タイマー更新.
				if (is_realtime)
				{
					// When is_realtime is set, each frame adds the fixed timestep, not the real
					// frame time.
					timer += Time.fixedDeltaTime;
				}
				else
				{
					timer += Time.deltaTime;
				}
			}
		}
	}
}
