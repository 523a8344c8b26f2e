using UnityEngine;

namespace Academy
{
	namespace Effect
	{
		/// <summary>
		/// ParticleSystem再生終了させオブジェクト非アクティブにするエフェクトスクリプト.
		/// </summary>
		public class EndParticleHideEffect : MonoBehaviour
		{
			/// <summary>
			/// 終了秒数を返す.
			/// </summary>
			public float time_length
			{
				// This is the time until the particle system ends: its start delay plus its
				// duration.
				get { return particle_.duration + particle_.startDelay; }
			}

			/// <summary>
			/// エフェクトのアニメーション.
			/// </summary>
			[SerializeField]
			private ParticleSystem particle_ = null;

			/// <summary>
			/// ゲームオブジェクトキャッシュ用.
			/// </summary>
			private GameObject obj_ = null;

			/// <summary>
			/// 起動時1回呼ばれる１.
			/// </summary>
			void Start()
			{
				obj_ = gameObject;
			}

			/// <summary>
			/// 毎フレーム呼び出される更新処理.
			/// </summary>
			void Update()
			{
				// A particle system that is stopped or was never started hides the object on the
				// first Update.
				if(particle_.isPlaying == false)
				{
					obj_.SetActive(false);
				}
			}
		}
	}
}
