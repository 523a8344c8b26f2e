using UnityEngine;

namespace Academy
{
	namespace Effect
	{
		/// <summary>
		/// 時間経過で消滅するエフェクト.
		/// </summary>
		public class EndTimeDestroyEffect : MonoBehaviour
		{
			/// <summary>
			/// 現在経過時間.
			/// </summary>
			private float current_time_ = 0;

			/// <summary>
			/// 生存時間.
			/// </summary>
			[SerializeField]
			private float life_time_ = 1.0f;

			/// <summary>
			/// Activeになった時呼ばれる.
			/// </summary>
			void OnEnable()
			{
				// Re-enabling the object restarts its lifetime, so an object that is only
				// deactivated and then reused gets its full lifetime again.
				current_time_ = 0;
			}

			/// <summary>
			/// 更新処理.
			/// </summary>
			void Update()
			{
				// The check runs before the time is added, so the object is destroyed one frame
				// after its lifetime is reached.
				if (current_time_ >= life_time_)
				{
					Destroy(gameObject);
				}
				else
				{
					current_time_ += Time.deltaTime;
				}
			}
		}
	}
}
