// Stand-in for the game's downloadable packs (part of the game-server stand-in, see Server.cs): what the resource list
// names beside the master data, served by the CDN. The stand-in CPKs (zip archives whose entry names are the file
// names, made in memory) are those the client binds itself: Atlas_Android.cpk (the scenes' atlas bundles, and every
// picture and file the client reads by bare name through GameSystem's binder: the texture list's art, the cards, the
// players' icons, the special events' settings and pictures), tarotcard.cpk (the divination's cards) and the effect packs (a blank bundle
// for each effect they name; the prefabs are the scene builders'). Loose files: the Lua roots and the battle's Lua
// scripts (from the folder cdn/, the battle's encrypted with the master data's key as the client reads them) and the
// battle's movies (blank placeholders). The cards' art and the movies follow the master data's arcana rows, so they
// are put in at master/getData (CardFiles).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>The atlases the scenes list (SceneAtlasManager), each a bundle atlas/name holding its prefab.</summary>
		static readonly string[] atlases_ = { "Common", "MyRoom", "Prophecy", "Battle", "Shop", "Summon", "Other", "BookShelf", "Social", "SpecialEvent" };

		/// <summary>The effect packs: the bundles each holds.</summary>
		static readonly (string pack, string[] bundles)[] effect_packs_ =
		{
			("ProphecyEffectAndroid.cpk", new[] { "ef_answer_flameflash", "ef_answer_flash", "ef_answer_prophecy" }),
			("AnswerEffectAndroid.cpk", new[] { "ef_answer_brackout", "ef_answer_confetti", "ef_answer_confidence", "ef_answer_congratulation", "ef_answer_failure",
				"ef_answer_flameflash_00", "ef_answer_flameflash_correct_00", "ef_answer_gold_get", "ef_answer_just_01", "ef_answer_levelup", "ef_answer_levelup_flash",
				"ef_answer_miss", "ef_answer_start", "ef_answer_whiteout", "ef_battle_trance_discovery_00" }),
			("BattleEffectsANDROID.cpk", new[] { "ef_battle_arousal", "ef_battle_skill_selection", "ef_battle_defense", "ef_battle_resuscitation", "ef_battle_lose",
				"ef_battle_rinsen", "ef_battle_cutin_foretel", "ef_battle_win", "ef_battle_arcana_discovery", "ef_battle_arcana_appearance", "ef_battle_arcana_win",
				"ef_battle_deathblow_arcana", "ef_battle_arcana_barrier" }),
			("EquipMixidEffectAndroid.cpk", new[] { "ef_synthetic_item" }),
			("SummonEffectAndroid.cpk", new[] { "ef_summons", "ef_evolution", "ef_summons_art", "ef_summons_moon", "ef_summons_ss_cutin" }),
		};

		/// <summary>The cards' art as the client names it (ArcanaDataManager), for each arcana row: the card and up picture
		/// of a minor card (id below 504) by suit, rank and number, of another by id.</summary>
		static IEnumerable<string> CardArt(JsonArray rows)
		{
			foreach (int id in rows.Select(r => (int)r["id"]))
				if (id < Suits * Numbers * Ranks)
				{
					yield return MinorCardPicture(id);
					yield return MinorCardPicture(id).Replace("CardMinorArcana_", "UpMinorArcana_");
				}
				else
					foreach (string art in new[] { "CardArcana_", "Arcana_" })
						yield return string.Format("{0}{1:D5}.png", art, id);
		}

		/// <summary>The players' icons as the client names them: sex and iconSrc (which the class lists leave empty), and
		/// sex with the face's and hair's digits of the chara-make data (FriendItem), for each sex.</summary>
		static IEnumerable<string> Icons()
		{
			foreach (int sex in new[] { 1, 2 })
			{
				JsonObject chara = CharaMakeData(sex);
				yield return sex + ".png";
				yield return sex + ((int)chara["faceId"]).ToString().Substring(3, 5) + ((int)chara["hairId"]).ToString().Substring(3, 5) + ".png";
			}
		}

		/// <summary>The files of Atlas_Android.cpk but the cards' art (Packs), which CardFiles adds.</summary>
		Dictionary<string, byte[]> atlas_;

		/// <summary>Puts in the CDN, and lists, at master/getData (the rows follow the server's state): the art of every
		/// arcana row of the master data (in Atlas_Android.cpk), and the movies that the rows a battle sets against the
		/// player name (start, wait, effect; loose files): the major rows the server names (its arcana_rows and the
		/// battle's enemy) and the prophecies' enemies, and their name plates. Only the battle's enemy plays them; the client falls back to its
		/// own for a minor card's that is not there (ArcanaBattle_State_Initialize.MovieCheck), and the download lists
		/// every loose file, so the minor cards' other movies are not served.</summary>
		void CardFiles(JsonArray rows)
		{
			var atlas = new Dictionary<string, byte[]>(atlas_);
			foreach (string art in CardArt(rows)) atlas[art] = new byte[] { 0 };
			var files = new Dictionary<string, byte[]> { ["Atlas_Android.cpk"] = Cpk(atlas.Select(f => (f.Key, System.Text.Encoding.UTF8.GetString(f.Value))).ToArray()) };
			// The major rows' name plates, which a great arcana's battle shows by its id (majorname.cpk).
			files["majorname.cpk"] = Cpk(rows.Where(r => (int)r["suit"] >= Suits * Numbers)
				.SelectMany(r => new[] { "Arcananame_", "ArcanaNickname_", "ArcanaCardname_" }.Select(n => (n + ((int)r["id"]).ToString("D5") + ".png", "\0"))).ToArray());
			var enemies = prophecies.Select(p => ProphecyEnemyArcana(p.id)).ToList();
			foreach (JsonNode row in rows.Where(r => (int)r["suit"] >= Suits * Numbers || enemies.Contains((int)r["id"])))
				foreach (string movie in new[] { "start_movie", "wait_movie", "effect_movie" }) files[(string)row[movie]] = new byte[] { 0 };
			foreach (var (name, file) in files) CdnFile(name, file, false);
		}

		/// <summary>Makes the packs and lists them, with the loose files, in the resource list; by_name: the files the
		/// client reads by bare name (beside the art), which go into Atlas_Android.cpk.</summary>
		void Packs(Dictionary<string, byte[]> by_name)
		{
			atlas_ = new Dictionary<string, byte[]>(by_name);
			foreach (string name in atlases_) atlas_["atlas/" + name.ToLower()] = new byte[] { 0 };
			var image_list = JsonNode.Parse(master_data_.First(m => m.name == "image_url_list").json).AsArray();
			foreach (string image in image_list.Select(i => (string)i["file_name"]).Append("title_22.png").Concat(Icons())) atlas_[image] = new byte[] { 0 };
			var files = new Dictionary<string, byte[]>
			{
				["tarotcard.cpk"] = Cpk(Enumerable.Range(0, 22).Select(i => "tarotcard_" + i.ToString("D2") + ".png").Append("tarotcard_back.png").Select(f => (f, "\0")).ToArray()),
			};
			foreach (var (pack, bundles) in effect_packs_) files[pack] = Cpk(bundles.Select(b => (b, b)).ToArray());
			// The battle's own movies, which it plays from the download folder: a minor battle's start (leaf.usme), a major's
			// attack, and those it takes where a row's are not there (ArcanaBattle_State_Initialize.MovieCheck).
			foreach (string movie in new[] { "leaf.usme", "leaf_B.usme", "16_emergence.usme", "16_BG.usme", "16_attack.usme" }) files[movie] = new byte[] { 0 };
			foreach (var (name, file) in files)
			{
				cdn_files_[name] = file;
				resource_list_.Add(Resource(name, false, file.Length));
			}
			// The Lua roots the story state loads (plain) and the battle's rules and skill scripts (encrypted).
			foreach (string folder in new[] { "LuaRoot", "ArcanaBattle" })
			{
				string root = Path.Combine(cdn_root, folder);
				if (!Directory.Exists(root)) continue;
				foreach (string path in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(p => p))
				{
					string name = Path.GetRelativePath(cdn_root, path).Replace('\\', '/');
					bool secure = folder == "ArcanaBattle";
					byte[] file = secure ? EncryptFile(File.ReadAllText(path)) : File.ReadAllBytes(path);
					cdn_files_[name] = file;
					resource_list_.Add(Resource(name, secure, file.Length));
				}
			}
			// Every skill's script is the same blank one (its hits' damage shown, then the turn goes on): skill 0's, served
			// under the names of the master data's skills and of the battle's fixed skills (ArcanaBattleSkill.SkillIDtoLuaFileName).
			if (cdn_files_.TryGetValue("ArcanaBattle/skill/skill_000.lua", out byte[] skill_script))
				foreach (string skill in new[] { AttackSkill, PlayerSkill, PoisonSkill, ItemSkill }.Select(id => "skill_" + id.ToString("D3")).Concat(new[] { "StatusAdmire", "AutoSelfRecover", "Survival", "SpecialSkill", "ClassmateAttack" }))
					CdnFile("ArcanaBattle/skill/" + skill + ".lua", skill_script, true);
		}
	}
}
