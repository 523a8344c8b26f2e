/*
 * Static helpers that turn an arcana's property id list (BattleArcanaData.propertys, compared
 * against PropertyName integer values) into battle numbers: additive bonuses, random recovery
 * amounts, status-effect multipliers, chance or threshold checks, and percentage values.
 * Initialize must run after Controller_ is set, because it calls Lua functions on Controller_.env
 * and overwrites the static tuning fields, which otherwise keep their field initializers. The
 * suit, week, major and barrier checks call Lua on every use, passing the whole property list, and
 * read back only the first result. All methods share the static LuaResult buffer and Controller_.
 * Destroy clears both, so Controller_ must be set again before Initialize or any Lua-backed check.
 */
using System;
using System.Linq;
using Academy.Skill;
using Academy.Arcana;

namespace Academy
{
	namespace ArcanaBattle
	{
		public class ArcanaProperty
		{
			/// <summary>
			/// 精霊の種類
			/// </summary>
			public enum PropertyName
			{
				Avoidance = 0,        // 回避UP
				HighAvoidance = 1,    // 回避UP(高LV)
				Charge = 2,           // チャージUP
				HighCharge = 3,       // チャージUP(高LV)
				Critical = 4,         // クリティカルUP
				HighCritical = 5,     // クリティカルUP(高LV)
				Miss = 6,             // ミスなし
				HighMiss = 7,         // ミスなし(高LV)
				SmallRecovery = 8,    // 小回復
				Recovery = 9,         // 回復
				BigRecovery = 10,     // 大回復
				HighRecovery = 11,    // 大回復(高LV)
				Bewitching = 12,      // 魅惑耐性ダウン
				HighBewitching = 13,  // 魅惑耐性ダウン(高LV)
				InvalidBewitching = 14, // 魅惑無効
				Sleep = 15,           // 睡眠耐性ダウン
				HighSleep = 16,       // 睡眠耐性ダウン(高LV)
				InvalidSleep = 17,    // 睡眠無効
				Paralysis = 18,       // 麻痺耐性ダウン
				HighParalysis = 19,   // 麻痺耐性ダウン(高LV)
				InvalidParalysis = 20,// 麻痺無効
				Poison = 21,          // 毒耐性ダウン
				HighPoison = 22,      // 毒耐性ダウン(高LV)
				InvalidPoison = 23,   // 毒無効
				Curse = 24,           // 呪い耐性ダウン
				HighCurse = 25,       // 呪い耐性ダウン(高LV)
				InvalidCurse = 26,    // 呪い無効
				Arousal = 27,         // 覚醒UP
				HighArousal = 28,     // 覚醒UP(高LV)
				OpeningArousal = 29,  // 開幕覚醒
				SmallSurvival = 30,   // 弱点威力とみなさない
				Survival = 31,        // 弱点威力とみなさない(高LV)
				HighSurvival = 32,    // 弱点威力とみなさない(最高LV)
				Suit_0 = 33,          // 四元属性ガード
				HighSuit_0 = 34,      // 四元属性ガード(高LV)
				Suit_1 = 35,          // 四元属性ガード
				HighSuit_1 = 36,      // 四元属性ガード(高LV)
				Suit_2 = 37,
				HighSuit_2 = 38,      // 四元属性ガード(高LV)
				Suit_3 = 39,
				HighSuit_3 = 40,      // 四元属性ガード(高LV)
				ProtectionArcana = 41,      // 概念属性ガード
				HighProtectionArcana = 42,  // 概念属性ガード(高LV)
				Week_0 = 43,          // 剣 精霊の特攻 曜日カード
				HighWeek_0 = 44,      // 剣 精霊の特攻 曜日カード
				Week_1 = 45,          // 本 精霊の特攻 曜日カード
				HighWeek_1 = 46,      // 本 精霊の特攻 曜日カード
				Week_2 = 47,          // 杯 精霊の特攻 曜日カード
				HighWeek_2 = 48,      // 杯 精霊の特攻 曜日カード
				Week_3 = 49,          // 鐘 精霊の特攻 曜日カード
				HighWeek_3 = 50,      // 鐘 精霊の特攻 曜日カード
				Week_4 = 51,          // 棒 精霊の特攻 曜日カード
				HighWeek_4 = 52,      // 棒 精霊の特攻 曜日カード
				Week_5 = 53,          // 地 精霊の特攻 曜日カード
				HighWeek_5 = 54,      // 地 精霊の特攻 曜日カード
				Week_6 = 55,          // 鏡 精霊の特攻 曜日カード
				HighWeek_6 = 56,      // 鏡 精霊の特攻 曜日カード
				Major_0 = 57,         // 大概念 精霊の特攻 絵柄カード
				HighMajor_0 = 58,     // 大概念 精霊の特攻 絵柄カード
				Major_1 = 59,          
				HighMajor_1 = 60,      
				Major_2 = 61,          
				HighMajor_2 = 62,      
				Major_3 = 63,          
				HighMajor_3 = 64,      
				Major_4 = 65,          
				HighMajor_4 = 66,      
				Major_5 = 67,          
				HighMajor_5 = 68,      
				Major_6 = 69,          
				HighMajor_6 = 70,      
				Major_7 = 71,          
				HighMajor_7 = 72,      
				Major_8 = 73,          
				HighMajor_8 = 74,      
				Major_9 = 75,          
				HighMajor_9 = 76,      
				Major_10 = 77,          
				HighMajor_10 = 78,      
				Major_11 = 79,          
				HighMajor_11 = 80,      
				Major_12 = 81,          
				HighMajor_12 = 82,      
				Major_13 = 83,          
				HighMajor_13 = 84,      
				Major_14 = 85,          
				HighMajor_14 = 86,      
				Major_15 = 87,          
				HighMajor_15 = 88,      
				Major_16 = 89,          
				HighMajor_16 = 90,      
				Major_17 = 91,          
				HighMajor_17 = 92,      
				Major_18 = 93,          
				HighMajor_18 = 94,      
				Major_19 = 95,          
				HighMajor_19 = 96,      
				Major_20 = 97,          
				HighMajor_20 = 98,      
				Major_21 = 99,          
				HighMajor_21 = 100,      
				Barrier_0 = 101,      // バリア☆矢:ダメージ90%前後
				Barrier_1 = 102,      // バリア☆矢:ダメージ90%前後
				Barrier_2 = 103,      // バリア☆矢:ダメージ90%前後
				Barrier_3 = 104,      // バリア☆矢:ダメージ90%前後
				Barrier_4 = 105,      // バリア☆矢:ダメージ90%前後
				Barrier_5 = 106,      // バリア☆矢:ダメージ90%前後
				Barrier_6 = 107,      // バリア☆矢:ダメージ90%前後
				Barrier_7 = 108,      // バリア☆矢:ダメージ90%前後
				Barrier_8 = 109,      // バリア☆矢:ダメージ90%前後
				Barrier_9 = 110,      // バリア☆矢:ダメージ90%前後
				
				/// <summary>
				/// Follows Barrier_9 (110), so it equals 111, the number of members before it.
				/// </summary>
				MaxNum
			}
			
			/// <summary>
			/// Shared scratch buffer that every Lua call overwrites; a value read from it is only
			/// valid until the next call that reassigns it.
			/// </summary>
			private static object[] LuaResult = new object[] { };
			/// <summary>
			/// Its env supplies the Lua functions used by Initialize and by the suit, week, major
			/// and barrier checks.
			/// </summary>
			public static ArcanaBattleController Controller_ { get; set; }

			/// <summary>
			/// Survival compares difficulty against these thresholds with &lt;=; Initialize
			/// replaces the defaults 10/20/30.
			/// </summary>
			private static int survival_small = 10; 	      // 生存判定までの能力値
			private static int survival_normal = 20;	      // 生存判定(中)までの能力値
			private static int survival_high = 30;	      // 生存判定(高)までの能力値
			
			private static int opening_arousal_value = 10; // 開幕・戦闘No.0における覚醒度上昇値
			
			private static int arousal_normal = 10; // 精霊による覚醒度上昇値
			private static int arousal_high = 25; // 精霊による覚醒度上昇値
			/// <summary>
			/// Until Initialize runs, every recovery range is 0 to 0, so Recovery returns 0 because
			/// Random.Range returns min when min equals max.
			/// </summary>
			private static int recovery_small_min = 0; // 精霊による回復の最小値
			private static int recovery_small_max = 0; // 精霊による回復の最大値
			private static int recovery_normal_min = 0; // 精霊による回復の最小値
			private static int recovery_normal_max = 0; // 精霊による回復の最大値
			private static int recovery_big_min = 0; // 精霊による回復の最小値
			private static int recovery_big_max = 0; // 精霊による回復の最大値
			private static int recovery_high_min = 0; // 精霊による回復の最小値
			private static int recovery_high_max = 0; // 精霊による回復の最大値
			
			private static int miss_small = 0; // 精霊によるミス減少値
			private static int miss_high = 0; // 精霊によるミス減少値
			private static int critical_small = 0; // 精霊によるクリティカル上昇値
			private static int critical_high = 0; // 精霊によるクリティカル上昇値
			private static int charge_small = 0; // 精霊によるチャージ上昇値
			private static int charge_high = 0; // 精霊によるチャージ上昇値
			private static int avoidance_small = 0; // 精霊による回避上昇値
			private static int avoidance_high = 0; // 精霊による回避上昇値
			
			/// <summary>
			/// Each Lua function is read at fixed indices, so it must return at least that many
			/// values or the indexing throws. Convert.ToInt32 rounds a fractional Lua number to the
			/// nearest integer instead of truncating it.
			/// </summary>
			public static void Initialize()
			{
				LuaResult = new object[] { };
				// GetSurvival returns three thresholds in order: small, normal, high.
				LuaResult = Controller_.env.GetFunction("GetSurvival").Call();
				survival_small = Convert.ToInt32(LuaResult[0]);
				survival_normal = Convert.ToInt32(LuaResult[1]);
				survival_high = Convert.ToInt32(LuaResult[2]);
				
				LuaResult = new object[] { };
				LuaResult = Controller_.env.GetFunction("GetOpeningArousalValue").Call();
				opening_arousal_value = Convert.ToInt32(LuaResult[0]);

				LuaResult = new object[] { };
				LuaResult = Controller_.env.GetFunction("GetArousalValue").Call();
				arousal_normal = Convert.ToInt32(LuaResult[0]);
				arousal_high = Convert.ToInt32(LuaResult[1]);
				
				LuaResult = new object[] { };
				// Eight values read as min/max pairs for the small, normal, big and high recovery
				// tiers, in that order.
				LuaResult = Controller_.env.GetFunction("GetRecoveryValue").Call();
				recovery_small_min = Convert.ToInt32(LuaResult[0]);
				recovery_small_max = Convert.ToInt32(LuaResult[1]);
				recovery_normal_min = Convert.ToInt32(LuaResult[2]);
				recovery_normal_max = Convert.ToInt32(LuaResult[3]);
				recovery_big_min = Convert.ToInt32(LuaResult[4]);
				recovery_big_max = Convert.ToInt32(LuaResult[5]);
				recovery_high_min = Convert.ToInt32(LuaResult[6]);
				recovery_high_max = Convert.ToInt32(LuaResult[7]);
				
				LuaResult = new object[] { };
				LuaResult = Controller_.env.GetFunction("GetMissValue").Call();
				miss_small = Convert.ToInt32(LuaResult[0]);
				miss_high = Convert.ToInt32(LuaResult[1]);
				
				LuaResult = new object[] { };
				LuaResult = Controller_.env.GetFunction("GetCriticalValue").Call();
				critical_small = Convert.ToInt32(LuaResult[0]);
				critical_high = Convert.ToInt32(LuaResult[1]);
				
				LuaResult = new object[] { };
				LuaResult = Controller_.env.GetFunction("GetChargeValue").Call();
				charge_small = Convert.ToInt32(LuaResult[0]);
				charge_high = Convert.ToInt32(LuaResult[1]);
				
				LuaResult = new object[] { };
				LuaResult = Controller_.env.GetFunction("GetAvoidanceValue").Call();
				avoidance_small = Convert.ToInt32(LuaResult[0]);
				avoidance_high = Convert.ToInt32(LuaResult[1]);
			}

			/// <summary>
			/// The small and high bonuses stack: if avoidance_small is 5 and avoidance_high is 10,
			/// an arcana with both properties gets 15. With neither property it gets 0.
			/// </summary>
			public static int Avoidance(BattleArcanaData arcana)
			{
				bool small = arcana.propertys.Exists(a => a == (int)PropertyName.Avoidance);
				bool high = arcana.propertys.Exists(a => a == (int)PropertyName.HighAvoidance);
				int value = 0;
				if (small) {
					value += avoidance_small;
				}
				if (high) {
					value += avoidance_high;
				}
				return value;
			}

			public static int Charge(BattleArcanaData arcana)
			{
				bool small = arcana.propertys.Exists(a => a == (int)PropertyName.Charge);
				bool high = arcana.propertys.Exists(a => a == (int)PropertyName.HighCharge);
				int value = 0;
				if (small) {
					value += charge_small;
				}
				if (high) {
					value += charge_high;
				}
				return value;
			}

			/// <summary>
			/// Starts from a base of 2 even with no property, unlike the other bonus helpers, which
			/// start from 0.
			/// </summary>
			public static int Critical(BattleArcanaData arcana)
			{
				bool small = arcana.propertys.Exists(a => a == (int)PropertyName.Critical);
				bool high = arcana.propertys.Exists(a => a == (int)PropertyName.HighCritical);
				int value = 2;
				if (small) {
					value += critical_small;
				}
				if (high) {
					value += critical_high;
				}
				return value;
			}

			public static int Miss(BattleArcanaData arcana)
			{
				bool small = arcana.propertys.Exists(a => a == (int)PropertyName.Miss);
				bool high = arcana.propertys.Exists(a => a == (int)PropertyName.HighMiss);
				int value = 0;
				if (small) {
					value += miss_small;
				}
				if (high) {
					value += miss_high;
				}
				return value;
			}

			/// <summary>
			/// Each tier the arcana has rolls on its own and the rolls are summed. The int overload
			/// of Random.Range excludes max, so a range of 10 to 20 yields 10 to 19.
			/// </summary>
			public static int Recovery(BattleArcanaData arcana)
			{
				bool small = arcana.propertys.Exists(a => a == (int)PropertyName.SmallRecovery);
				bool normal = arcana.propertys.Exists(a => a == (int)PropertyName.Recovery);
				bool big = arcana.propertys.Exists(a => a == (int)PropertyName.BigRecovery);
				bool high = arcana.propertys.Exists(a => a == (int)PropertyName.HighRecovery);
				int value = 0;
				if (small) {
					value += UnityEngine.Random.Range(recovery_small_min, recovery_small_max);
				}
				if (normal) {
					value += UnityEngine.Random.Range(recovery_normal_min, recovery_normal_max);
				}
				if (big) {
					value += UnityEngine.Random.Range(recovery_big_min, recovery_big_max);
				}
				if (high) {
					value += UnityEngine.Random.Range(recovery_high_min, recovery_high_max);
				}
				return value;
			}

			/// <summary>
			/// Returns the arcana's resistance to the skill's status as a fraction. For example,
			/// poison_avoid 30 gives 0.3. Skill types not listed give 1.0. Poison and AreaPoison
			/// both read poison_avoid.
			/// </summary>
			public static float StatusEndure(BattleArcanaData arcana, int skill_type)
			{
				float value = 1.0f;
				if (skill_type == (int)SkillType.Poison ||
				    skill_type == (int)SkillType.AreaPoison) {
					value = arcana.poison_avoid / 100.0f;
				}
				else if (skill_type == (int)SkillType.Paralysis) {
					value = arcana.paralysis_avoid / 100.0f;
				}
				else if (skill_type == (int)SkillType.Threat) {
					value = arcana.threat_avoid / 100.0f;
				}
				else if (skill_type == (int)SkillType.Sleep) {
					value = arcana.sleep_avoid / 100.0f;
				}
				else if (skill_type == (int)SkillType.Curse) {
					value = arcana.curse_avoid / 100.0f;
				}
				else if (skill_type == (int)SkillType.Bewitching) {
					value = arcana.bewitching_avoid / 100.0f;
				}
				else if (skill_type == (int)SkillType.Admire) {
					value = arcana.admire_avoid / 100.0f;
				}
				else if (skill_type == (int)SkillType.Power_Down) {
					value = arcana.powdown_avoid / 100.0f;
				}
				else if (skill_type == (int)SkillType.Defence_Down) {
					value = arcana.defdown_avoid / 100.0f;
				}
				return value;
			}

			/// <summary>
			/// 状態異常にかかる確率を上昇させる.
			/// </summary>
			public static float StatusDisorder(BattleArcanaData arcana, int skill_type)
			{
				int status_id = 0;
				switch ((SkillType)skill_type) {
				case SkillType.Bewitching:
					status_id = (int)PropertyName.Bewitching;
					break;	
				case SkillType.Sleep:
					status_id = (int)PropertyName.Sleep;
					break;	
				case SkillType.Paralysis:
					status_id = (int)PropertyName.Paralysis;
					break;	
				case SkillType.Poison:
					status_id = (int)PropertyName.Poison;
					break;	
				case SkillType.Curse:
					status_id = (int)PropertyName.Curse;
					break;
				default:
					return 1.0f;
				}
				
				bool small = arcana.propertys.Exists(a => a == status_id);
				// status_id + 1 is the High variant and status_id + 2 the Invalid variant, given
				// the enum's ordering. For example, base and High both present give 1.0 + 0.5 +
				// 0.25 = 1.75.
				bool normal = arcana.propertys.Exists(a => a == status_id + 1);
				bool high = arcana.propertys.Exists(a => a == status_id + 2);
				float value = 1.0f;
				if (small) {
					value += 0.5f;
				}
				if (normal) {
					value += 0.25f;
				}
				if (high) {
					value = value;
				}
				return value;
			}

			/// <summary>
			/// Random.Range(0, 100) yields 0 to 99, and the test is &lt;=, so arousal_normal 10
			/// succeeds 11 times in 100. The small and high rolls are independent, and either
			/// success returns true.
			/// </summary>
			public static bool Arousal(BattleArcanaData arcana)
			{
				bool small = arcana.propertys.Exists(a => a == (int)PropertyName.Arousal);
				bool high = arcana.propertys.Exists(a => a == (int)PropertyName.HighArousal);
				bool result = false;
				if (small && UnityEngine.Random.Range(0, 100) <= arousal_normal) {
					result = true;
				}
				if (high && UnityEngine.Random.Range(0, 100) <= arousal_high) {
					result = true;
				}
				return result;
			}

			/// <summary>
			/// Returns opening_arousal_value when the OpeningArousal property is present, otherwise
			/// 0.
			/// </summary>
			public static int OpeningArousal(BattleArcanaData arcana)
			{
				bool valid = arcana.propertys.Exists(a => a == (int)PropertyName.OpeningArousal);
				int result = 0;
				if (valid) {
					result = opening_arousal_value;
				}
				return result;
			}

			/// <summary>
			/// True when any tier the arcana has allows the difficulty. With thresholds 10/20/30,
			/// SmallSurvival alone fails at difficulty 15, but adding Survival passes.
			/// </summary>
			public static bool Survival(BattleArcanaData arcana, int difficulty)
			{
				bool small = arcana.propertys.Exists(a => a == (int)PropertyName.SmallSurvival);
				bool normal = arcana.propertys.Exists(a => a == (int)PropertyName.Survival);
				bool high = arcana.propertys.Exists(a => a == (int)PropertyName.HighSurvival);
				bool result = false;
				if (small && difficulty <= survival_small) {
					result = true;
				}
				if (normal && difficulty <= survival_normal) {
					result = true;
				}
				if (high && difficulty <= survival_high) {
					result = true;
				}
				return result;
			}

			/// <summary>
			/// The result is whatever Lua CheckNormalSuit returns first, given the property list,
			/// its count and the target suit.
			/// </summary>
			public static int NormalSuit(BattleArcanaData arcana, int target_suit)
			{
				int result = 100;
				LuaResult = new object[] { };
				LuaResult = Controller_.env.GetFunction("CheckNormalSuit").Call(arcana.propertys, arcana.propertys.Count, target_suit);
				result = Convert.ToInt32(LuaResult[0]);
				return result;
			}

			/// <summary>
			/// Same pattern as NormalSuit, using Lua CheckProtectionArcana.
			/// </summary>
			public static int ProtectionArcana(BattleArcanaData arcana, int target_suit)
			{
				int result = 100;
				LuaResult = new object[] { };
				LuaResult = Controller_.env.GetFunction("CheckProtectionArcana").Call(arcana.propertys, arcana.propertys.Count, target_suit);
				result = Convert.ToInt32(LuaResult[0]);
				return result;
			}

			/// <summary>
			/// Same pattern, using Lua CheckWeek with the target week in place of a suit.
			/// </summary>
			public static int Week(BattleArcanaData arcana, int target_week)
			{
				int result = 100;
				LuaResult = new object[] { };
				LuaResult = Controller_.env.GetFunction("CheckWeek").Call(arcana.propertys, arcana.propertys.Count, target_week);
				result = Convert.ToInt32(LuaResult[0]);
				return result;
			}

			/// <summary>
			/// Same pattern, using Lua CheckMajor.
			/// </summary>
			public static int Major(BattleArcanaData arcana, int target_suit)
			{
				int result = 100;
				LuaResult = new object[] { };
				LuaResult = Controller_.env.GetFunction("CheckMajor").Call(arcana.propertys, arcana.propertys.Count, target_suit);
				result = Convert.ToInt32(LuaResult[0]);
				return result;
			}

			/// <summary>
			/// Same pattern, using Lua CheckBarrier.
			/// </summary>
			public static int Barrier(BattleArcanaData arcana, int target_suit)
			{
				int result = 100;
				LuaResult = new object[] { };
				LuaResult = Controller_.env.GetFunction("CheckBarrier").Call(arcana.propertys, arcana.propertys.Count, target_suit);
				result = Convert.ToInt32(LuaResult[0]);
				return result;
			}

			/// <summary>
			/// The first set flag decides, checked in order physics, magic, coin, none, so a skill
			/// with both physics and magic flags uses physical_attr_endure. No flag gives 100.
			/// </summary>
			public static int AttackAttributeArcana(SkillData skill, BattleArcanaData enemy)
			{
				int result = 100;
				if (skill.physics_attack) {
					result = enemy.physical_attr_endure;
				}
				else if (skill.magic_attack) {
					result = enemy.magic_attr_endure;
				}
				else if (skill.coin_attack) {
					result = enemy.coin_attr_endure;
				}
				else if (skill.none_attr_attack) {
					result = enemy.none_attr_endure;
				}
				return result;
			}
			
			/// <summary>
			/// After this, Lua-backed methods and Initialize need Controller_ to be assigned again.
			/// </summary>
			public static void Destroy()
			{
				Controller_ = null;
				LuaResult = null;
			}
		}
	}
}
