/*
 * Times one playback of the effect it is attached to and reports its end to the parent
 * StoryEffectObject. Each activation waits until the Animator reports a state with nonzero length,
 * then counts that length down in frame time. Looping states restart the countdown until a
 * non-looping state runs out. It then calls the parent and clears playing_; deactivation while
 * playing also reports the end.
 */
using System.Collections;
using UnityEngine;

namespace Academy.Story
{
    /// <summary>アニメーション終了通知</summary>
    public class StoryEffectOnEndAnimation : MonoBehaviour
    {
		public StoryEffectObject parent_ = null;
		public Animator animator_ = null;
		public GameObject effect_game_object_ = null;
		public bool playing_ = false;

		private void OnEnable()
		{
			// Starts timing only when the effect itself is active.
			if (effect_game_object_ != null && effect_game_object_.activeSelf)
			{
				StartCoroutine(SetupStateTimerCoroutine());
			}
		}
		private void OnDisable()
		{
			if (playing_)
			{
				OnEndAnimation();
			}
		}

		private IEnumerator SetupStateTimerCoroutine()
		{
			playing_ = true;

			// Only layer 0 of the Animator is measured, here and in the countdown below.
			AnimatorStateInfo state_info = animator_.GetCurrentAnimatorStateInfo(0);
			while (state_info.length <= 0)	// 非同期でレイアウトとアニメーションを切り替えているので、待つ
			{
				yield return 0;
				state_info = animator_.GetCurrentAnimatorStateInfo(0);
			}
			StartCoroutine(UpdateStateTimer(state_info.length));
		}

		private IEnumerator UpdateStateTimer(float state_time)
		{
			AnimatorStateInfo prev_state = animator_.GetCurrentAnimatorStateInfo(0);
            while (state_time > 0.0f)
            {
				// Time is counted only while the Animator is enabled, so Pause stops the
				// countdown.
				if(animator_.enabled)
				{
                	state_time -= Time.deltaTime;
				}

				// Stops without reporting when the effect is hidden; OnDisable handles the end
				// report in that case.
				if (!effect_game_object_.activeSelf)
				{
					yield break;
				}
                yield return 0;
            }
			AnimatorStateInfo new_state = animator_.GetCurrentAnimatorStateInfo(0);

			// エフェクトは終了してないのでループ関連
			if (prev_state.loop || new_state.loop)
			{
				// If either the old or the new state loops, timing restarts with the new state's
				// length instead of ending.
				StartCoroutine(UpdateStateTimer(new_state.length));
			}
			// エフェクトが終了
			else
			{
				OnEndAnimation();
			}
		}

		private void OnEndAnimation()
		{
			parent_.OnEndAnimation();

			playing_ = false;
		}
		private void OnDestroy()
		{
			parent_ = null;
			animator_ = null;
			effect_game_object_ = null;
		}
    }
}
