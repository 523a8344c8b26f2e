using UnityEngine;

namespace Academy
{
	namespace Effect
	{
		/// <summary>
		/// アニメーション再生終了させオブジェクト非アクティブにするエフェクトスクリプト.
		/// </summary>
		public class EndAnimationHideEffect : MonoBehaviour
		{
			/// <summary>
			/// エフェクトのアニメーション.
			/// </summary>
			[SerializeField]
			private Animation animation_ = null;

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
				// The object hides itself once the animation stops, including when it was never
				// played; Start must have run first, since obj_ is set there.
				if (animation_.isPlaying == false)
				{
					obj_.SetActive(false);
				}
			}
		}
	}
}
