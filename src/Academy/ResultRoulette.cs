/*
 * Spins an arrow, slows it down and stops it at an angle set by a percentage, then reports the end
 * through push_end. RouletteStart works out in StopPlan how far the arrow will still turn while it
 * brakes, and shows the arrow instead of the text. StopStart combines the target percentage, the
 * current angle and that braking distance into a remaining offset. OnProc, the MeterBase override,
 * copies current_value into two fill sprites, turns the arrow, shrinks the offset to zero while
 * braking and plays a rolling sound at intervals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Academy.UI;

namespace Academy
{
	namespace ArcanaBattle
	{
		/// <summary>
		/// 石版を回す
		/// </summary>
		[AddComponentMenu("ArcanaBattle/ArcanaObject")]
		public class ResultRoulette : MeterBase
		{
			//回転ルーレットの回転速度
			const float Speed_Control_ = 60f;
			//回転ルーレットの停止補正の微調整値
			const float Correction_Speed_ = 20f;
			const int Last_Move = 0;

			[SerializeField]
			Transform arrow_ = null;

			[SerializeField]
			GameObject text_parent_ = null;
			[SerializeField]
			GameObject arrow_parent_ = null;

			[SerializeField]
			protected UISprite sub_meter_sprite_ = null;
			[SerializeField]
			protected UISprite flame_ef_ = null;
			[SerializeField]
			protected UISprite capture_ = null;

			//回転ルーレット回転速度
			float rotate_speed_ = -1000;
			//回転ルーレット減速値
			float deceleration_ = 10;
			//回転ルーレット回転量
			float rotate_count_ = 0;
			//回転ルーレット停止計画
			float stop_plan_ = 0;
			//回転ルーレット停止指定フラグ
			bool stop_flag_ = false;
			//回転ルーレット停止指定補正
			float stop_correction_ = 0;
			//回転ルーレット停止確率
			float stop_probability_ = 0;
			//回転ルーレットを回すか
			bool play_roullette_ = false;

			//SEを鳴らす準備時間
			float se_wait_ = 0;
			//最後の移動か
			bool last_start_ = false;

			public Delegates.DelegateMethod push_end
			{
				get;
				set;
			}

			/// <summary>
			/// ルーレット始動
			/// </summary>
			public void RouletteStart()
			{
				// StopPlan must run before spinning so that stop_plan_ holds the braking distance
				// StopStart adds in. stop_plan_ is not reset here, so each start adds onto the
				// previous value.
				StopPlan();

				play_roullette_ = true;

				//矢印のオブジェクトをアクティブにする
				text_parent_.SetActive(false);
				arrow_parent_.SetActive(true);
			}

			/// <summary>
			/// ルーレット停止開始
			/// </summary>
			public void StopStart(float stop_probability)
			{
				//成功失敗
				stop_probability_ = stop_probability;

				//停止位置までの補正を決める
				stop_correction_ = (rotate_count_ % 360) + stop_plan_ + (360 * stop_probability_ / 100);
				stop_correction_ %= 360;

				// C# % keeps the sign of the dividend, so a negative remainder is shifted into
				// 0..360; -205 becomes 155.
				if (stop_correction_ < 0)
				{
					stop_correction_ = 360 + stop_correction_;
				}

				stop_flag_ = true;
			}

			/// <summary>
			/// ルーレット終了
			/// </summary>
			void RouletteEnd()
			{
				play_roullette_ = false;

				push_end();
			}

			/// <summary>
			/// ルーレットを止める計画
			/// </summary>
			void StopPlan()
			{
				//減速にかかるカウント
				float add_rotate_speed = rotate_speed_;
				// Raises the speed by deceleration_ each step until it reaches zero and sums each
				// step's movement. From -1000 in steps of 10 that takes 100 steps and totals
				// -49500/60 = -825 degrees, which % 360 turns into -105.
				while (add_rotate_speed < 0)
				{
					add_rotate_speed += deceleration_;
					stop_plan_ += (add_rotate_speed / Speed_Control_);
				}

				stop_plan_ %= 360;
			}

			protected override void OnProc()
			{
				sub_meter_sprite_.fillAmount = current_value / 100;
				flame_ef_.fillAmount = current_value / 100;

				//回転できないなら何もしない
				if (!play_roullette_)
				{
					return;
				}

				//回っていない
				if (rotate_speed_ >= 0)
				{
					// last_start_ is never cleared, so the end coroutine starts only once per
					// component.
					if (!last_start_)
					{
						last_start_ = true;
						StartCoroutine(LastMove());
					}
					return;
				}

				//調節用
				float correction = 0;

				//減速始動待ち
				if (stop_flag_ && stop_correction_ > Correction_Speed_)
				{
					StopStart(stop_probability_);
				}

				//減速始動
				if (stop_flag_ && stop_correction_ <= Correction_Speed_)
				{
					//一定の速度から減速させる(定数ではやはり途中で止まる)
					if (stop_correction_ > 1)
					{
						// Above one degree the offset shrinks each tick by a fortieth of itself
						// plus one (20 becomes 18.5). At one or less it is removed completely. The
						// same amount is added to this tick's turn.
						correction = (stop_correction_ / 40) * -1 - 1;
					}
					else
					{
						correction = stop_correction_ * -1;
					}
					stop_correction_ += correction;

					//加速度を計算
					rotate_speed_ += deceleration_;
				}

				//SE
				se_wait_ -= rotate_speed_;
				// At -1000 this turns the arrow about -16.7 degrees per tick, plus any braking
				// correction.
				float move_arrow = (rotate_speed_ / Speed_Control_) + correction;

				//カウントと移動
				rotate_count_ += move_arrow;
				arrow_.Rotate(0, 0, move_arrow);

				//音鳴らす
				if (se_wait_ > 1000)
				{
					se_wait_ = 0;
					CRI.AtomAudioPlayer.Play("BATTLE_ROULETTE_CAPTURE__ROLL", false, false);
				}
			}

			IEnumerator LastMove()
			{
				// Short pause so the stopped arrow stays visible before push_end is called.
				yield return new WaitForSeconds(0.3f );

				RouletteEnd();
			}

			protected override void OnDestroy()
			{
				base.OnDestroy();

				arrow_ = null;
				text_parent_ = null;
				arrow_parent_ = null;
				sub_meter_sprite_ = null;
				flame_ef_ = null;
			}

			/// <summary>
			/// Shows or hides the capture sprite's object.
			/// </summary>
			public void capture_view(bool flag){
				capture_.gameObject.SetActive(flag);
			}
		}
	}
}
