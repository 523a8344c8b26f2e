using UnityEngine;

namespace Academy
{
	namespace Effect
	{
		/// <summary>
		/// 指定時間終了させオブジェクト非アクティブにするエフェクトスクリプト.
		/// </summary>
		public class EndTimeHideEffect : MonoBehaviour
		{
			/// <summary>
			/// エフェクトのアニメーション.
			/// </summary>
			[SerializeField]
			private Animator animator_ = null;
			
			/// <summary>
			/// ステート状態情報.
			/// </summary>
			private AnimatorStateInfo state_info_;
			
			/// <summary>
			/// アニメーションのState名.
			/// </summary>
			[SerializeField]
			private string animator_tag_ = string.Empty;

			/// <summary>
			/// 毎フレーム呼び出される更新処理.
			/// </summary>
			void Update()
			{
				// 現在のアニメーションの情報を取得.
				state_info_ = animator_.GetCurrentAnimatorStateInfo(0);
				
				// タグチェック.
				AnimatorTagCheck();
			}

			/// <summary>
			/// アニメーションのタグでの終了時間チェック処理.
			/// </summary>
			void AnimatorTagCheck()
			{
				// With no tag set, the object hides whenever state layer 0 has played through
				// once, that is, normalized time of 1 or more.
				if (animator_tag_ == string.Empty)
				{
					// エフェクトの再生時間が1秒正規化.
					AnimatorEndTimeHide();
				}
				else
				{
					// タグは存在するか.
					IsTagState();
				}
			}
			
			/// <summary>
			/// 設定している再生時間終了で消すアニメーションのみ.
			/// </summary>
			void AnimatorEndTimeHide()
			{
				// エフェクトの再生時間が1秒正規化.
				if (state_info_.normalizedTime >= 1.0f)
				{
					gameObject.SetActive(false);
				}
			}
			
			/// <summary>
			/// イベントに設定しているタグでの消すアニメーションのみ.
			/// </summary>
			void IsTagState()
			{
				// With a tag set, the end of the animation counts only while the current state
				// carries that tag.
				if (state_info_.IsTag(animator_tag_))
				{
					// エフェクトの再生時間が1秒正規化.
					AnimatorEndTimeHide();
				}
			}
		}
	}
}
