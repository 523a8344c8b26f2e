/*
 * Debug display that reads Mono heap and total memory figures from UnityEngine.Profiler every
 * frame. It writes them to two labels as used over reserved megabytes.
 */
using UnityEngine;
using System;
using Academy;

namespace Academy
{
	namespace DebugTool
	{
		/// <summary>
		/// メモリ確認用デバック機能クラス.
		/// </summary>
		public class MemoryCheck : MonoBehaviour
		{
			/// <summary>
			/// 使用中の容量Byte.
			/// </summary>
			private float mono_used_ = new float();
			
			/// <summary>
			/// 取得済みのメモリByte.
			/// </summary>
			private float mono_size_ = new float();

			/// <summary>
			/// 使用中の容量Byte.
			/// </summary>
			private float total_used_ = new float();
			
			/// <summary>
			/// 取得済みのメモリByte.
			/// </summary>
			private float total_size_ = new float();

			/// <summary>
			/// モノのラベル.
			/// </summary>
			[SerializeField]
			private UILabel mono_label_ = null;

			/// <summary>
			/// トータルのラベル.
			/// </summary>
			[SerializeField]
			private UILabel total_label_ = null;

			/// <summary>
			/// スタート処理.
			/// </summary>
			void Start()
			{
				// Passing the component keeps its GameObject alive across scene loads.
				DontDestroyOnLoad(this);
			}

			/// <summary>
			/// 毎フレーム処理.
			/// </summary>
			void Update()
			{
				// とりあえず更新しておく.
				mono_used_ = UnityEngine.Profiler.GetMonoUsedSize();
				mono_size_ = UnityEngine.Profiler.GetMonoHeapSize();
				total_used_ = UnityEngine.Profiler.GetTotalAllocatedMemory();
				total_size_ = UnityEngine.Profiler.GetTotalReservedMemory();

				// 1MB = 1048576 Byte
				string mono = System.String.Concat("Mono ", (mono_used_ / 1.048576E+06f).ToString("f2"), " / ", (mono_size_ / 1.048576E+06f).ToString("f2"), " MB");

				// Bytes are divided by 1048576 and shown with two decimals. For example, 52428800
				// used over 67108864 reserved reads as Total 50.00 / 64.00 MB.
				string total = System.String.Concat("Total ", (total_used_ / 1.048576E+06f).ToString("f2"), " / ", (total_size_ / 1.048576E+06f).ToString("f2"), " MB");

				mono_label_.text = mono;
				total_label_.text = total;
			}
		}
	}
}
