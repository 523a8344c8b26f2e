/*
 * Counts life_time_ down each frame. Once it reaches zero, the transform goes to push_end, or to
 * the scene controller's pool when push_end is unset. SetTime must be called first, because at the
 * default of 0 the first Update already despawns the object.
 */
using UnityEngine;
using Academy;

namespace Academy
{
	namespace Effect
	{
		/// <summary>
		/// 時間経過で消えるエフェクト(プーリング).
		/// </summary>
		public class EndTimeDespawnEffect : MonoBehaviour
		{
			// 押し返し用デリゲート.
			public delegate void PushDelegate(Transform trans);

			/// <summary>
			/// 死亡時コールバック変数.
			/// </summary>
			public PushDelegate push_end
			{
				set;
				get;
			}

			/// <summary>
			/// 自身の寿命時間.
			/// </summary>
			float life_time_ = 0.0f;

			/// <summary>
			/// 自身の死ぬ時間のセット.
			/// </summary>
			/// <param name="life_time">寿命時間.</param>
			public void SetTime(float life_time)
			{
				life_time_ = life_time;
			}

			/// 毎フレーム呼び出される更新処理.
			void Update()
			{
				life_time_-= Time.deltaTime;

				if(life_time_ <= 0.0f)
				{
					if(push_end != null)
					{
						push_end(transform);
					}else{
						GameSystem.scene_controller.PoolDespown(transform);
					}
				}
			}
		}
	}
}
