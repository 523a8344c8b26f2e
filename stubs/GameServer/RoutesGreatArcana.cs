// Stand-in for the game server's great arcana (大アルカナ, battle type 2): the class's great arcana as the server
// keeps it (its arcana id, whose row of the master data it plays by, its HP and max HP, its turn limit, who found and
// who beat it), set before the login; my room (myroom/info's bigArcana), the class (class/info's schedule, the class
// log) and the battle's answers read it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>The class's great arcana: its arcana id (a major card of the master data, its row in arcana_rows), its HP
		/// left and max HP, the turns a battle against it lasts before it withdraws, the end of its appearance (unix seconds),
		/// and the user ids of who found it and who beat it (0 none).</summary>
		public class GreatArcana
		{
			public int arcana_id = 901, hp = 300, max_hp = 300, turns = 5;
			public long appear_end = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 86400;
			public int found_by, ko_by;
		}

		/// <summary>A line of the class log about the great arcana: who, and what came of it (ClassRankingLogItem's types:
		/// 1 the class member fell, 2 damage dealt, 3 captured, 4 it withdrew).</summary>
		public class GreatArcanaLog
		{
			public int user_id, level, type, damage;
			public string name;
			public DateTime time = DateTime.Now;
		}

		/// <summary>The great arcana the class faces (null: none has appeared).</summary>
		public GreatArcana great_arcana;
		/// <summary>The class log's lines about the great arcana, latest last.</summary>
		public readonly List<GreatArcanaLog> great_arcana_log = new List<GreatArcanaLog>();

		/// <summary>myroom/info's bigArcana: the great arcana's name, id, HP left (0: beaten) and the end of its appearance.</summary>
		JsonNode GreatArcanaInfo()
		{
			if (great_arcana == null) return null;
			return new JsonObject
			{
				["name"] = "arcana" + great_arcana.arcana_id, ["id"] = great_arcana.arcana_id, ["hp"] = great_arcana.hp,
				["appearTimeEnd"] = DateTimeOffset.FromUnixTimeSeconds(great_arcana.appear_end).LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss"),
			};
		}

		/// <summary>class/info's schedule of the great arcana: in battle while it stands, who found it and who beat it (-1 none).</summary>
		void GreatArcanaSchedule(JsonObject schedule)
		{
			if (great_arcana == null) return;
			schedule["nowBattle"] = great_arcana.hp > 0;
			schedule["foundUserId"] = great_arcana.found_by > 0 ? great_arcana.found_by : -1;
			schedule["koUserId"] = great_arcana.ko_by > 0 ? great_arcana.ko_by : -1;
		}

		/// <summary>The class log's lines about the great arcana, latest first, as class/classRankingLog sends them.</summary>
		IEnumerable<JsonNode> GreatArcanaLogs()
		{
			return Enumerable.Reverse(great_arcana_log).Select(l => (JsonNode)new JsonObject
			{
				["userName"] = l.name, ["arcanaName"] = "arcana" + great_arcana?.arcana_id, ["level"] = l.level, ["result"] = new JsonObject { ["type"] = l.type, ["damage"] = l.damage },
				["actionTime"] = l.time.ToString("yyyy-MM-dd HH:mm"), ["userId"] = l.user_id,
			});
		}
	}
}
