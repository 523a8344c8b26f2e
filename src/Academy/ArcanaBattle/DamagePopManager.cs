/*
 * Shows the floating numbers, effects and sounds for one battle hit on a target slot. CreatePop is
 * the entry point: it reads the guard code, damage and barrier damage, then chooses among barrier
 * pops, guard or guard-break effects, a miss pop, a damage or heal number, and a critical pop.
 * Pops are pool clones that the PlayPopAction coroutine fills in, rebuilding them while their
 * sprite check fails. Barrier damage on slot 4 in battle type 2 goes through BarrierBreak, which
 * changes the shared barrier_params[0] and the barrier meter. A lethal hit on slot 4 outside auto
 * battle starts LastShot, and Invoke later calls LastShotEnd to undo it.
 */
using UnityEngine;
using System.Collections;

namespace Academy.ArcanaBattle
{
	/// <summary>
	/// ダメージポップ用オブジェクト
	/// </summary>
	public class DamagePopManager : BattleObjectBase
    {
		/// <summary>
		/// Upper bound on rebuild rounds in PlayPopAction; after 10 failed sprite checks the latest
		/// clone is played anyway.
		/// </summary>
		private const int checkretry = 10;

        /// <summary>
        /// 回避時のポップアップオブジェクト
        /// </summary>
        Transform miss_pop_trans;

        /// <summary>
        /// Prefab for damage and heal numbers, also cloned again by PlayPopAction's retry loop for
        /// PopType.Damage.
        /// </summary>
        [SerializeField]
		Transform damage_pop;
        
		/// <summary>
		/// 回避時のポップアップPrefab
		/// </summary>
		[SerializeField]
        Transform miss_pop;

		/// <summary>
		/// Prefab cloned by CriticalPop; it must carry a CriticalPop component, which is used
		/// without a null check.
		/// </summary>
		[SerializeField]
		Transform critical_pop;
		/// <summary>
		/// バリア回復時の暫定ポップ
		/// </summary>
		[SerializeField]
		Transform barrier_damage_pop;
		/// <summary>
		/// デバッグ用の数値変更
		/// </summary>
		private int debug_cnt = 0;

		/// <summary>
		/// UIPanel on this object, refreshed after a pop's settings change so the sprite check runs
		/// against redrawn widgets; null means refreshes and their frame waits are skipped.
		/// </summary>
		UIPanel panel;

		/// <summary>
		/// インスタンスをセット
		/// </summary>
		public void SetControllerInstance(ArcanaBattleController controller_)
		{
			// Stored in the _controller property, which CreatePop reads for every positive damage
			// and LastShot reads throughout, so it must be set before such hits.
			_controller = controller_;
		}

		
		/// <summary>
		/// 戦闘シーンで使用するオブジェクトの作成時の処理が書かれている
		/// </summary>
		public override void Preparation(ArcanaBattleController in_controller)
		{
			base.Preparation(in_controller);

			//ダメージポップのプールを登録
			{
				// Registers a pool built from the miss prefab so PoolObjectCreate can clone it.
				PathologicalGames.PrefabPool t_pool = new PathologicalGames.PrefabPool(this.miss_pop); //初期化
				battle_.PrefabPoolCreate(t_pool); //登録
			}

			// Cached here and looked up again in PlayPopAction if still null.
			panel = this.transform.GetComponent<UIPanel>();
		}

		/// <summary>
		/// ポップ作成
		/// </summary>
		public void CreatePop(int target, int damage, bool buff_only_hit = false, bool miss_only = false, bool critical = false, int guard = 0, int barrier_damage = 0)
        {

			//バリア回復の時は、暫定でバリアポップを一番前に表示するための設定
			if (barrier_damage != 0)
			{
				// Set when the slot-4 zero-damage hit has already shown its number, so CreatePop
				// returns after the barrier pop instead of also showing a miss.
				bool is_raid = false;
				// Only battle_type 2 with target 4 routes barrier damage through BarrierBreak;
				// other targets only get the barrier number below.
				if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type== 2)
				{
					if (target == 4)
					{
						if (damage == 0 && !buff_only_hit)
						{
							// A zero-damage, non-buff hit here shows a red "0" with the damage
							// animation rather than a miss pop.
							Transform t_clone = battle_.PoolObjectCreate(this.damage_pop);
							t_clone.parent = this.transform;
							t_clone.localScale = Vector3.one;
							CRI.AtomAudioPlayer.Play("BATTLE_DAMAGE");

							AppGameData.temporary.arcana_battle_container.arcana_objects[target].DamageAnimation();

							StartCoroutine(PlayPopAction(t_clone, "btl_damage_num_r_0", damage, 60, 94, 100, PopType.Damage));
							is_raid = true;
						}

						//ボスのバリア状況を確認
						if (BarrierBreak(target, guard, barrier_damage))
						{
							// BarrierBreak returns true only for negative barrier damage (a heal),
							// so CreatePop exits before any pop, guard effect or AddDamage.
							return;
						}
					}
				}
				// Only positive barrier damage gets a number; a heal outside the slot-4 path falls
				// through to the normal handling below.
				if (barrier_damage > 0)
				{
					Transform t_clone = battle_.PoolObjectCreate(this.barrier_damage_pop);
					t_clone.parent = this.transform;
					t_clone.localScale = Vector3.one;
					// Both branches place the pop 0.19 units below the target.
					if (target == 4 &&	!AppGameData.temporary.arcana_battle_container.battle_environment.reverse)
					{
						//ボスで順番である（優先的にポップさせる）
						t_clone.position = AppGameData.temporary.arcana_battle_container.arcana_objects[target].transform.position - Vector3.up * 0.19f;
					}
					else
					{
                        t_clone.position = AppGameData.temporary.arcana_battle_container.arcana_objects[target].transform.position - Vector3.up * 0.19f;

                    }
					// PopType.Barrier makes retries rebuild from barrier_damage_pop instead of
					// damage_pop.
					StartCoroutine(PlayPopAction(t_clone, "btl_damage_num_w_0", barrier_damage, 60, 94, 100, PopType.Barrier));
				}
				// Skips guard handling, the miss pop and AddDamage, since the number was already
				// shown above.
				if(is_raid)
				{
					return;
				}
			}
			//ガード
			if (guard >= 2 && guard <= 5)
			{
				if (guard == 2) { this.battle_.effect_manager.BattleEffectPlay("ef_battle_defense_defend_00", target, true, 2.0f); }
				else if (guard == 3) { this.battle_.effect_manager.BattleEffectPlay("ef_battle_defense_defend_01", target, true, 2.0f); }
				else if (guard == 4) { this.battle_.effect_manager.BattleEffectPlay("ef_battle_defense_defend_02", target, true, 2.0f); }
				else if (guard == 5) { this.battle_.effect_manager.BattleEffectPlay("ef_battle_defense_defend_03", target, true, 2.0f); }
				CRI.AtomAudioPlayer.Play("BATTLE_GUARD_SUCCESS");
				if (critical)
				{
					CriticalPop(target);
				}
            }
            else if (guard >= 6 && guard <= 8)
            {
				//ガード突破
				GuardBreak(target, guard);
                if (critical)
                {
                    CriticalPop(target);
                }
            }
            else
			{
				// Zero damage from a hit that is not buff-only counts as a miss.
				if (damage == 0 && !buff_only_hit)
				{
					Transform t_clone = battle_.PoolObjectCreate(this.miss_pop);
		            t_clone.parent                      = this.transform;
					// Slot 4 in the non-reverse layout is raised 0.19 units; every other case uses
					// the target position as is.
					if (target == 4 && !AppGameData.temporary.arcana_battle_container.battle_environment.reverse)
					{
                        t_clone.position = AppGameData.temporary.arcana_battle_container.arcana_objects[target].transform.position + (Vector3.up * 0.19f);
                    }
                    else
                    {
                        t_clone.position = AppGameData.temporary.arcana_battle_container.arcana_objects[target].transform.position;
                    }
                    t_clone.localScale = Vector3.one;
					
					UILabel label = t_clone.GetComponentInChildren<UILabel>();
					// Depth 100 matches the number pops' depth.
					label.depth = 100;
					
					
					// The coroutine plays the miss tween and then destroys this clone.
					StartCoroutine(MissPopDespown(t_clone));
					CRI.AtomAudioPlayer.Play("BATTLE_ATACK_MISS");
                }
                else
                {
                    // With miss_only set, a nonzero hit shows nothing here, and its critical and
                    // guard-break effects are skipped too.
                    if (!miss_only)
                    {
                        Transform t_clone = battle_.PoolObjectCreate(this.damage_pop);
                        t_clone.parent = this.transform;
                        if (target == 4 && !AppGameData.temporary.arcana_battle_container.battle_environment.reverse)
                        {
                            t_clone.position = AppGameData.temporary.arcana_battle_container.arcana_objects[target].transform.position + (Vector3.up * 0.19f);
                        }
                        else
                        {
                            t_clone.position = AppGameData.temporary.arcana_battle_container.arcana_objects[target].transform.position;
                        }
                        t_clone.localScale = Vector3.one;

                        // Positive damage gives a red 60x94 number; zero (buff-only) or negative
                        // damage gives a smaller green 40x62 number with the heal sound.
                        if (damage > 0)
                        {
							//オート設定ではないとき and ボス and （現在ＨＰー攻撃ダメージの値）
							if (!_controller.auto_battle && 
								target == 4 && 
								AppGameData.temporary.arcana_battle_container.arcana_params[4].GetTempHp() - damage <1
								)
							{
								StartCoroutine(LastShot());
							}											
				
							
							CRI.AtomAudioPlayer.Play("BATTLE_DAMAGE");
                            AppGameData.temporary.arcana_battle_container.arcana_objects[target].DamageAnimation();
							StartCoroutine(PlayPopAction(t_clone, "btl_damage_num_r_0", damage, 60, 94, 100, PopType.Damage));
						}
                        else
                        {
                            CRI.AtomAudioPlayer.Play("BATTLE_CARE_POP");
							StartCoroutine(PlayPopAction(t_clone, "btl_damage_num_g_0", damage, 40, 62, 100, PopType.Damage));
						}
						if (critical)
						{
							CriticalPop(target);
						}
						if (guard >= 9 && guard <= 11)
						{
							GuardBreak(target, guard);
						}
					}
				}
			}
			// Reached by every path that does not return early, including guarded, broken-guard
			// and miss hits, with the raw damage value.
			AppGameData.temporary.arcana_battle_container.arcana_objects[target].AddDamage(damage);
		}

		/// <summary>
		/// ポップアップアクション
		/// </summary>
		IEnumerator PlayPopAction(Transform trans , string SpriteName,int damage ,int width,int height,int depth ,PopType type = PopType.Damage)
		{
			if (this.panel ==null)
			{
				panel = this.transform.GetComponent<UIPanel>();
			}
		
			// Without a SpriteNumPop the clone is left as created and never played.
			Academy.UI.SpriteNumPop pop = trans.GetComponent<Academy.UI.SpriteNumPop>();

			if (pop == null)
			{
				yield break;
			}

			pop.SetBattleScene(true, false);
			pop.SetSpriteName(SpriteName);
			// The sprite name is set one frame before the number, size and depth.
			yield return new WaitForEndOfFrame();
			
			pop.SetNum(damage);
			pop.SetSpriteSize(width, height);
			pop.SetDepth(depth);

			if (panel)
			{
				panel.Refresh();
				yield return new WaitForEndOfFrame();
			}

			int  checkcnt = 0;
			Vector3 pos = Vector3.zero;

			//指定のスプライトがなかったら、新しく作り直す
			while (!pop.GetSpriteCheck()  && checkcnt < checkretry)
			{
				pos = trans.position;
				Destroy(trans.gameObject);
				if (type == PopType.Barrier)
				{
					trans = battle_.PoolObjectCreate(this.barrier_damage_pop);
				}
				else
				{
					trans = battle_.PoolObjectCreate(this.damage_pop);
				}

				if (trans)
				{
					trans.parent = this.transform;
					trans.localScale = Vector3.one;
					trans.position = pos;
					pop = trans.GetComponent<Academy.UI.SpriteNumPop>();
					if (pop)
					{
						pop.SetSpriteName(SpriteName);
						pop.SetNum(damage);
						pop.SetSpriteSize(width, height);
						pop.SetDepth(depth);
					}
				}
				if (panel)
				{
					panel.Refresh();
					yield return new WaitForEndOfFrame();
				}
				
	
				checkcnt ++;
			}
			// Plays whichever pop is current, whether the check passed or the retries ran out.
			pop.PlayPopAction();
			yield return true;
        }

		/// <summary>
		/// クリティカルポップ
		/// </summary>
		/// <param name="target">ポップする位置のターゲット番号</param>
		void CriticalPop(int target)
		{
			Transform t_clone = battle_.PoolObjectCreate(this.critical_pop);
			t_clone.parent = this.transform;
			bool reverse = AppGameData.temporary.arcana_battle_container.battle_environment.reverse;
			// Offsets: slot 4 is 0.1 units lower in both layouts; other slots are 0.25 lower when
			// reversed and 0.3 higher otherwise.
			if (target == 4)
			{
				if(reverse)
				{
					t_clone.position = AppGameData.temporary.arcana_battle_container.arcana_objects[target].transform.position + Vector3.up * -0.1f;

				}
				else
				{
					t_clone.position = AppGameData.temporary.arcana_battle_container.arcana_objects[target].transform.position + Vector3.up * -0.1f;
				}
            }
			else
			{
				if (reverse)
				{
					t_clone.position = AppGameData.temporary.arcana_battle_container.arcana_objects[target].transform.position + Vector3.up * -0.25f;
				}
				else
				{
					t_clone.position = AppGameData.temporary.arcana_battle_container.arcana_objects[target].transform.position + Vector3.up * 0.3f;
				}
            }		
			
			t_clone.localScale                  = Vector3.one;

			Academy.UI.CriticalPop critical = t_clone.GetComponent<Academy.UI.CriticalPop>();
			critical.PlayPop();

			AppGameData.temporary.arcana_battle_container.arcana_objects[target].PlayCritical();
		}

		/// <summary>
		/// ガード突破
		/// </summary>
		void GuardBreak(int target , int guard)
		{
			// Break codes pair up (6 and 9, 7 and 10, 8 and 11) to share an effect; the break
			// sound plays for any code.
			if(guard == 9 || guard == 6)
			{
				this.battle_.effect_manager.BattleEffectPlay("ef_battle_defense_break_00", target, true, 2.0f);
			}
			else if (guard == 10 || guard == 7)
			{
				this.battle_.effect_manager.BattleEffectPlay("ef_battle_defense_break_01", target, true, 2.0f);
			}
			else if (guard == 11 || guard == 8)
			{
				this.battle_.effect_manager.BattleEffectPlay("ef_battle_defense_break_02", target, true, 2.0f);
			}
			CRI.AtomAudioPlayer.Play("BATTLE_GUARD_BREAK");
		}

		/// <summary>
		/// バリアを破る処理
		/// </summary>
		bool BarrierBreak(int target, int guard, int damage)
		{
			bool heeal = false;
			// Codes 12 to 15 play the barrier-hit effect and 16 the barrier-vanish effect. The
			// name takes major_barriar_type as two digits, so type 3 gives
			// "ef_battle_barrier_app_03". If playing it throws, the 00 effect is used and the type
			// is logged.
			if (damage >= 0)
			{
				if (guard >= 12 && guard <= 15)
				{
					CRI.AtomAudioPlayer.Play("BATTLE_GUARD_SUCCESS");
					string effect_name = "ef_battle_barrier_app_" + string.Format("{0:D2}", AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_type);
					try
					{
						this.battle_.effect_manager.BattleEffectPlay(effect_name, target, true, 2.0f);
					}
					catch
					{
						effect_name = "ef_battle_barrier_app_00";
						this.battle_.effect_manager.BattleEffectPlay(effect_name, target, true, 2.0f);
						Debug.Log("Asset Effect barrier not found type:" + AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_type);
					}
					CRI.AtomAudioPlayer.Play("BATTLE_BARRIER_DAMAGE");
				}
				else if (guard == 16)
				{
					CRI.AtomAudioPlayer.Play("BATTLE_GUARD_BREAK");
					string effect_name = "ef_battle_barrier_dis_" + string.Format("{0:D2}", AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_type);
					try
					{
						this.battle_.effect_manager.BattleEffectPlay(effect_name, target, true, 2.0f);
					}
					catch
					{
						effect_name = "ef_battle_barrier_dis_00";
						this.battle_.effect_manager.BattleEffectPlay(effect_name, target, true, 2.0f);
						Debug.Log("Asset Effect barrier break not found type:" + AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_type);
					}
					CRI.AtomAudioPlayer.Play("BATTLE_BARRIER_BREAK");
				}
			}
			if (damage< 0)
			{
				heeal = true;//回復処理中とするフラグ true
			}


			// Subtracting a negative value restores the barrier. Only barrier_params[0] is
			// changed, whatever the target.
			AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp -= damage;

			// Clamped to 0..max_hp; e.g. max 1000, temp 300, damage 400 gives -100, which becomes
			// 0.
			AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp = Mathf.Clamp(AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp, 0, AppGameData.temporary.arcana_battle_container.barrier_params[0].max_hp);

			// Percentage for the meter, rounded up: temp 999 of 1000 gives ceil(99.9) = 100, and
			// any hp above 0 shows at least 1.
			int result = Mathf.CeilToInt(100f * AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp / AppGameData.temporary.arcana_battle_container.barrier_params[0].max_hp);

			//バリアを変更する

			battle_.meter.SetMajorBarrierMeter(result, true, battle_);

			// True only for negative damage, which tells CreatePop to stop.
			return heeal;


		}


        /// <summary>
        /// ミスアニメーションの終了
        /// </summary>
        IEnumerator MissPopDespown(Transform _transform)
        {
            // Activates the clone, resets its "Miss" child to the local origin, runs its
            // TweenPosition, waits the tween's duration, then destroys the clone.
            if (_transform)
            {
                _transform.gameObject.SetActive(true);
                GameObject go = _transform.FindChild("Miss").gameObject;
                go.transform.localPosition = Vector3.zero;

                TweenPosition poptween = go.transform.GetComponent<TweenPosition>();
                poptween.enabled = true;
                yield return new WaitForSeconds(poptween.duration);

                Destroy(_transform.gameObject);
            }
            yield break;
        }

		/// <summary>
		/// ラストショット
		/// </summary>
		IEnumerator LastShot()
		{
			// Returns while a last shot is already active, so a second lethal hit changes nothing.
			if(_controller.is_lastshot)
			{
				yield break;
			}
			// If the mask, its UIPanel, the mask UI or its TweenAlpha is missing, the remaining
			// steps are skipped, but the BGM is still stopped at the end.
			if (_controller.LastShotMask)
			{
				UIPanel _uipanel = _controller.LastShotMask.gameObject.transform.GetComponent<UIPanel>();
				if(_uipanel)
				{
					_controller.LastShotMask.gameObject.SetActive(true);
					_uipanel.enabled = true;
					yield return true;
					if (_controller.LastShotMaskUI)
					{
						TweenAlpha _itweenAlpha = _controller.LastShotMaskUI.gameObject.transform.GetComponent<TweenAlpha>();
						if (_itweenAlpha)
						{
							
							_itweenAlpha.enabled = true;
							_uipanel.Refresh();
							// LastShotEnd is scheduled by name after lastshot_waittime, before
							// is_lastshot is set and the time scale changes.
							Invoke("LastShotEnd", _controller.lastshot_waittime);
							_controller.skill_manager.SetLuaStatPending(false);
							yield return true;
							_controller.is_lastshot = true;
							//コールチンを使って実行すると、演出の流れがおかしいことになるので、特殊なものを追加
							GameSystem.scene_manager.SetTimeScale(_controller.lastshot_scaletime);
							yield return true;
						}

					}
					
				}
			}
			//音を停止
			CRI.AtomAudioPlayer.StopBGM();
			yield return true;
			
		}

		/// <summary>
		/// Called only through Invoke by its string name, so renaming it stops the reset. It
		/// restores time scale 1 and clears is_lastshot so a later lethal hit can trigger again.
		/// </summary>
		void LastShotEnd()
		{
			GameSystem.scene_manager.SetTimeScale(1.0f);
			_controller.is_lastshot = false;
		}

		/// <summary>
		/// 破棄
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			this.damage_pop = null;
			this.miss_pop = null;
            this.critical_pop = null;
		}

		/// <summary>
		/// Set in the shown code only by SetControllerInstance.
		/// </summary>
		ArcanaBattleController _controller { get; set; }

		/// <summary>
		/// Picks which prefab PlayPopAction rebuilds from when the sprite check fails.
		/// </summary>
		enum PopType {
			Damage,		//ダメージ
			Barrier		//バリアダメージ
		}
	}
}
