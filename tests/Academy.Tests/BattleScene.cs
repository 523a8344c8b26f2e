using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Academy.Arcana;
using Academy.ArcanaBattle;
using Academy.GameData;
using Academy.Skill;
using UnityEngine;

namespace Academy.Tests {
	/// <summary>Shared set-up of the Battle group's tests: the start with the server stand-in, and the battle
	/// scene's controller with its Lua chunks and container as the battle states leave them.</summary>
	static class BattleScene {
		/// <summary>The three battle chunks (ArcanaPropertyFunction, SkillManagerFunction, SimulateFunction) in the
		/// shape their callers read: each function returns its values by position.</summary>
		public static readonly string[] LuaChunks = {
			@"function GetSurvival() return 10, 20, 30 end
function GetOpeningArousalValue() return 0 end
function GetArousalValue() return 0, 0 end
function GetRecoveryValue() return 1, 2, 3, 4, 5, 6, 7, 8 end
function GetMissValue() return 0, 0 end
function GetCriticalValue() return 0, 0 end
function GetChargeValue() return 0, 0 end
function GetAvoidanceValue() return 0, 0 end
function CheckNormalSuit(p, n, s) return 100 end
function CheckProtectionArcana(p, n, s) return 100 end
function CheckWeek(p, n, w) return 100 end
function CheckMajor(p, n, s) return 100 end
function CheckBarrier(p, n, s) return 100 end",
			@"function GetWGuard(id) return false end
function IsResaveDouble(id) return false end
function GetSkillTurn(t) return 2, 2 end
function GetPoisonDamage() return 1, 2, 3, 4 end
function GetBuffValue(t, c) return 20 * c end",
			@"function GetDamageSwingRange() return 100, 101, 100, 101 end
function GetArousalUp() return 50, 100, 100 end
function GetCondDamagePoint() return 1, 10 end
function GetDamageSkillPoint() return 1, 2, 1, 2, 1, 2 end
function GetDamageSkillPointOfGuard() return 1, 2, 1, 2, 1, 2 end
function GetDamageSkillPointOfGuardBroken() return 1, 2, 1, 2, 1, 2 end
function GetEndSkillPoint() return 1, 2, 1, 2, 1, 2 end
function GetArousalCheck() return 40, 10 end
function GetSkillShingan(id, damage, difficulty) return false, damage, false, false end
function GetSkillDamage(id, damage, def, level) local d = damage - def if d < 1 then d = 1 end return d, 0 end",
		};

		/// <summary>The plain attack the test arcanas know by default: type Normal, one enemy, its power as damage.</summary>
		public const int AttackSkill = 36;
		/// <summary>A sure poisoning of one enemy (type Poison, effect only).</summary>
		public const int PoisonSkill = 50;

		/// <summary>The master tables the loading scene sets (AppGameData.Set*Data), in their plainest form: one
		/// plain attack (type Normal, one enemy, its power as damage), level 1 of two per rank with a growth factor of
		/// 1000, and the arcanas given as {id, hp, pow, def, agi[, skill]} (one suit each, rank 0, open to poison, the skill (the
		/// attack by default) in all seven slots).</summary>
		public static void Master(params int[][] arcanas) {
			AppGameData.SetSkillData("[{\"id\":" + AttackSkill + ",\"name\":\"attack\",\"type\":1,\"normal_attack\":true,\"physics_attack\":true,\"target\":1,\"attack_count\":1,\"probability\":100},"
				+ "{\"id\":" + PoisonSkill + ",\"name\":\"poison\",\"type\":3,\"buff_only\":true,\"target\":1,\"attack_count\":1,\"probability\":100}]");
			AppGameData.SetExpData("{\"tables\":[{\"table\":[{\"difference\":0,\"need\":10,\"total\":0},{\"difference\":10,\"need\":10,\"total\":10}]},{\"table\":[{\"difference\":0,\"need\":10,\"total\":0},{\"difference\":10,\"need\":10,\"total\":10}]}]}");
			AppGameData.SetGrowData("[{\"lebel\":1,\"growth\":[1000,1000,1000,1000,1000]}]");
			AppGameData.SetRankData("[{\"rank\":0,\"get_evp\":1,\"need_evp\":0,\"next_need_evp\":10,\"next_total_evp\":10},{\"rank\":1,\"get_evp\":2,\"need_evp\":10,\"next_need_evp\":20,\"next_total_evp\":30}]");
			var rows = new List<string>();
			var suits = new List<string>();
			foreach (int[] a in arcanas) {
				suits.Add(string.Format("{{\"id\":{0},\"name\":\"suit{0}\",\"suit\":{0},\"number\":0}}", suits.Count));
				rows.Add(string.Format("{{\"id\":{0},\"suit\":{6},\"rank\":0,\"name\":\"arcana{0}\",\"hp\":{1},\"pow\":{2},\"def\":{3},\"agi\":{4},\"min_action_count\":1,\"max_action_count\":1,\"max_action_probability\":100,\"min_deathblow\":99,\"max_deathblow\":99,\"physical_attr_endure\":100,\"poison_avoid\":100,\"skill_data\":[{5},{5},{5},{5},{5},{5},{5}]}}",
					a[0], a[1], a[2], a[3], a[4], a.Length > 5 ? a[5] : AttackSkill, suits.Count - 1));
			}
			AppGameData.SetSuitData("[" + string.Join(",", suits) + "]");
			AppGameData.SetArcanaData("[" + string.Join(",", rows) + "]");
		}

		/// <summary>The battle chunks' downloaded files, in the order LuaPreCompileExecute loads them.</summary>
		public static readonly string[] LuaFiles = {
			"ArcanaBattle/simulate/ArcanaPropertyFunction.lua", "ArcanaBattle/simulate/SkillManagerFunction.lua", "ArcanaBattle/simulate/SimulateFunction.lua",
		};

		/// <summary>The battle scene's controller with the player command the simulator reads, its Lua chunks loaded
		/// the way LuaPreCompileExecute loads them: each downloaded file, encrypted under its resource code's key,
		/// read through ResourceManager.GetDecryptCodeData.</summary>
		public static ArcanaBattleController Controller() {
			var codes = new Dictionary<string, ResourceManager.ResourceCode>();
			for (int i = 0; i < LuaFiles.Length; i++) {
				var code = new ResourceManager.ResourceCode(LuaFiles[i], 1, "battle-iv-" + i + "-----", "battle-key-" + i + "----", true, 2, 0);
				var aes = new Encryption.AES();
				aes.SetAesKey(code.init_vector, code.pass_key);
				string path = System.IO.Path.Combine(CRI.BindModule.installTargetPath, LuaFiles[i]);
				System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
				System.IO.File.WriteAllBytes(path, aes.EncryptToByte(LuaChunks[i]));
				codes[LuaFiles[i]] = code;
			}
			ResourceManager.SetResourceCode(codes);

			var controller = new GameObject("ArcanaBattleController").AddComponent<ArcanaBattleController>();
			Host.Set(controller, "<player_command>k__BackingField", new GameObject("PlayerCommand").AddComponent<PlayerCommand>());
			ArcanaProperty.Controller_ = controller;
			SkillManager.Controller_ = controller;
			controller.simulater.Controller_ = controller;
			Run(Chunk(controller, "ArcanaPropertyLuaPreCompile"));
			Run(Chunk(controller, "SkillManagerLuaPreCompile"));
			Run(controller.SimulateLuaPreCompile());
			return controller;
		}

		static IEnumerator Chunk(ArcanaBattleController controller, string loader) {
			return (IEnumerator)typeof(ArcanaBattleController).GetMethod(loader, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, null);
		}

		/// <summary>The container as ArcanaBattle_State_BattlePhase_BattleStart leaves it: the party then the enemy in
		/// the entry list, one parameter each carrying its battle id, the enemy's max HP from the environment.</summary>
		public static ArcanaBattleContainer Container(int battle_type, BattleArcanaData enemy, params BattleArcanaData[] party) {
			var container = new ArcanaBattleContainer();
			container.battle_environment = new ArcanaBattleContainer.BattleEnvironment { battle_type = battle_type, enemy_hp = enemy.hp, enemy_max_hp = enemy.hp };
			container.SetEnemyArcana(enemy);
			container.battle_arcana_entry_list = new List<BattleArcanaData>();
			for (int i = 0; i < 4; i++) container.battle_arcana_entry_list.Add(i < party.Length ? party[i] : null);
			container.battle_arcana_entry_list.Add(enemy);
			for (int i = 0; i < container.battle_arcana_entry_list.Count; i++) {
				container.AddArcanaParameter(i);
				container.arcana_params[i].battle_id = i;
			}
			container.arcana_params[4].max_hp_ = enemy.hp;
			AppGameData.temporary.arcana_battle_container = container;
			return container;
		}

		/// <summary>After Host.Boot: the game data made at the first launch and the key native/session hands out, so
		/// that API calls and the battle's resume file work, and the master data of the arcanas given.</summary>
		public static void Online(params int[][] arcanas) {
			Engine.Run(60);
			GameConfig.CreateGameData();
			GameConfig.SetSharedSecurityKey(GameServer.Server.SharedSecurityKey);
			Master(arcanas);
		}

		/// <summary>Runs a coroutine of the program on the GameSystem object until it ends.</summary>
		public static void Run(IEnumerator routine) {
			bool done = false;
			GameSystem.instance.StartCoroutine(Wrap(routine, () => done = true));
			if (!Engine.RunUntil(() => done, 600)) throw new TimeoutException("coroutine did not end");
		}

		static IEnumerator Wrap(IEnumerator routine, Action done) {
			yield return GameSystem.instance.StartCoroutine(routine);
			done();
		}

		/// <summary>A scene object of type T as Unity's scene loading leaves it: its empty serialised references
		/// filled with blank widgets (the host's Fill), then woken.</summary>
		public static T Widget<T>(string name) where T : MonoBehaviour {
			GameObject go = SceneKit.Object(name, null, typeof(T));
			go.SetActive(true);
			return go.GetComponent<T>();
		}

		/// <summary>The scene's controller as GameSystem.LoadInstance hands it on, with the object pool its
		/// Initialize makes.</summary>
		public static T SceneController<T>(string pool) where T : Common.SceneControllerBase {
			T controller = new GameObject(typeof(T).Name).AddComponent<T>();
			controller.PoolCreate(pool, controller.gameObject, true);
			Host.Set(GameSystem.instance, "scene_controller_", controller);
			return controller;
		}
	}
}
