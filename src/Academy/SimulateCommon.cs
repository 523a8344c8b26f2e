/*
 * Holds helpers and data classes for battle simulation. The random helpers wrap
 * UnityEngine.Random, whose state is shared, so seeding through GetRandom or a new Rand changes
 * the sequence for every later draw. GetTargetType, GetDefaultArcanaData and GetManageProbability
 * each map a slot index or a pair of probabilities to a result. The remaining classes only hold
 * per-turn state such as action order, action stacks and arousal settings.
 */
using System.Collections.Generic;
using Academy.Arcana;
using Academy.GameData;
using Academy.Skill;
using UnityEngine;

namespace Academy
{
	namespace ArcanaBattle
	{
		//乱数シード管理
		public class SimulateCommon
		{
			/// <summary>
			/// Unity's integer Range excludes max, so (0, 3) returns 0, 1 or 2.
			/// </summary>
			static public int GetRandom(int min, int max)
			{
				return Random.Range(min, max);
			}

			static public int GetRandom(int min, int max,int seed_num)
			{
				// Reseeds the shared generator before drawing, so the same seed and range always
				// give the same value.
				Random.seed = seed_num;
				return GetRandom(min, max);
			}

			public class Rand
			{
				public int seed;
				public int count;

				public Rand(int _seed)
				{
					// Seeds the shared generator, not a private one, so every later draw through
					// any of these helpers follows this seed.
					Random.seed = _seed;
					seed = _seed;
				}

				public int genrand_N(int iN)
				{
					// Returns an integer from 0 to 9999.
					return Random.Range(0, 10000);
				}

				public int genrand_N(int iN1, int iN2)
				{
					return Random.Range(iN1, iN2);
				}
				public float genrand_N(float iN1, float iN2)
				{
					// The float overload of Random.Range includes both ends.
					return Random.Range(iN1, iN2);
				}
			}

			/// <summary>
			/// 狙いのタイプを取得する(0 = 全体, 1 = 自分, 2 =相手)
			/// </summary>
			static public int GetTargetType(int index, SkillData skill)
			{
				int target_type = 0;

				// Slots 5 and 6 map straight to 1 and 2. Every other index depends on the skill,
				// and every path yields 1 or 2. Example: with a skill that is neither self nor
				// ally targeting, index 2 gives 2 and index 4 gives 1.
				if (index == 5)
				{
					target_type = 1;
				}
				else if (index == 6)
				{
					target_type = 2;
				}
				else if (SkillManager.IsSelfSkill(skill) || skill.target_ally)
				{
					if (index < 4)
					{
						target_type = 1;
					}
					else
					{
						target_type = 2;
					}
				}
				else
				{
					if (index < 4)
					{
						target_type = 2;
					}
					else
					{
						target_type = 1;
					}
				}

				return target_type;
			}

			static public BattleArcanaData GetDefaultArcanaData(BattleArcanaData arcana, int index)
			{
				BattleArcanaData result;
				// Indices below 4 get a newly created data object with the same suit, rank and
				// exp. Other indices return the passed object itself.
				if (index < 4)
				{
					result = GameSystem.arcana_manager.CreateArcanaData(arcana.suit, arcana.rank, arcana.exp);
				}
				else
				{
					result = arcana;
				}

				return result;
			}


			public static float GetManageProbability(int action_prob, int reaction_prob)
			{
				float result = 0;

				// Example: (30, 0) gives 30, and (30, 20) gives 20 because a nonzero reaction
				// probability takes precedence. (0, 0) gives 0.
				if ((action_prob + reaction_prob) == 0)
				{
					return result;
				}

				if (reaction_prob == 0)
				{
					result = action_prob;
				}
				else
				{
					result = reaction_prob;
				}

				return result;
			}
		}

		//シミュレート用のパラメータ
		public class SimulateParameter
		{
			//戦闘タイプ(クエスト、トレーニング等)
			public int battle_type = 0;

			//現在のターン数
			public int CurrentTurn;

			//ターン順リスト
			public List<TurnActionOrder> list_id_priority_ = new List<TurnActionOrder>();

			//ターンごとの行動を記録
			public List<TurnStackData> turn_stacks_ = new List<TurnStackData>();

			//作戦失敗のターン(-1ならクリア)
			public int victory_turn = -1;

			//作戦失敗するターンまで猶予(スキル選択用)
			public int enemy_skill_wait_turn_ = 1;

			//作戦失敗アナウンス表示用
			public List<int> enemy_skill_wait_turns_ = new List<int>();

			//バトル演出用のスタック一覧
			public List<BattleTurnStack> full_stacks = new List<BattleTurnStack>();


			//作戦勝利確率
			public int victory_percentage_ = 0;
			//作戦勝利確率不明値
			public int victory_unnown_num_ = 0;


		}


		//シミュレート用のパラメータ
		public class ActionOrderParameter
		{
			//キャラID
			public int id = 0;
			//素早さ
			public int default_agi = 0;
			//素早さ
			public float agi = 0;
			//行動終わり
			public bool is_die = false;
		}

		/// <summary>
		/// Element type of SimulateParameter.list_id_priority_. It holds each character's order
		/// data for one entry.
		/// </summary>
		public class TurnActionOrder
		{
			//キャラごとのデータ
			public List<ActionOrderParameter> datas = new List<ActionOrderParameter>();
		}

		/// <summary>
		/// Element type of SimulateParameter.turn_stacks_. It pairs the action-start and action-end
		/// stacks.
		/// </summary>
		public class TurnStackData
		{
			//行動開始スタック
			public List<BattleTurnActionStack> action_stack = new List<BattleTurnActionStack>();
			//行動終了スタック
			public List<BattleEndStack> end_stack = new List<BattleEndStack>();
		}

		/// <summary>
		/// Per-character id, flag and probability for arousal.
		/// </summary>
		public class ArousalFlag
		{
			public int id;
			public bool arousal;
			public int arousal_probability;
		}
	}
}
