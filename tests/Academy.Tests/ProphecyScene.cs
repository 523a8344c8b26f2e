using System;
using System.Reflection;
using Academy.Common;
using UnityEngine;

namespace Academy.Tests {
	/// <summary>The prophecy group's scenes, built as Unity's scene loading would: the start (Host.Boot), the player
	/// as login leaves it, then a scene's GameSystemInitializer, controller and state machine with their serialised
	/// fields filled the way host/ fills a prefab's.</summary>
	public static class ProphecyScene {
		/// <summary>Boots to the title (the terms' yes makes the game data), lets its start download the resources, then
		/// sets what title and login leave (session, the user), the master data the group's scenes read, and the GameSystem prefab parts they use (launcher
		/// badges, the header's move curves, the yes/no popup).</summary>
		public static GameServer.Server Boot(string folder) {
			// The addresses the code names (a test before may have left its own server's).
			GameConfig.SetConnectServer(string.Empty, string.Empty, 1);
			GameServer.Server server = TitleScene.BootToTitle(folder);
			TitleScene.Download();
			// Master data: the player's level table (read when the user is first built).
			AppGameData.SetUserData("[{\"level\":1,\"total_exp\":0,\"exp\":100,\"max_pp\":12,\"max_mp\":10},{\"level\":2,\"total_exp\":100,\"exp\":200,\"max_pp\":13,\"max_mp\":11},"
				+ "{\"level\":3,\"total_exp\":300,\"exp\":300,\"max_pp\":14,\"max_mp\":12}]");
			// What the title and login scenes leave: the session and its key, the user.
			GameConfig.SessionID = "prophecy-test";
			GameConfig.SetSharedSecurityKey(GameServer.Server.SharedSecurityKey);
			GameSystem.user.user_info = new UserParameter.UserInfoData();
			GameSystem.user.parameter.level = 1;
			// The tutorials finished (as /tutorial/finished leaves them), so no tutorial question interrupts.
			GameSystem.tutorial_contrller.tutorial_end_sequence_list = new System.Collections.Generic.List<int>(
				Array.ConvertAll((Academy.Tutorial.TutorialContrller.TutorialSequence[])Enum.GetValues(typeof(Academy.Tutorial.TutorialContrller.TutorialSequence)), t => (int)t));
			GameSystem.user.user_info.weekly_info.startDate = "2026-12-07";
			GameSystem.user.user_info.weekly_info.endDate = "2026-12-13";
			UserParameter.UserInfoData info = GameSystem.user.user_info;
			info.currentEvents = new System.Collections.Generic.List<int> { 1, 2 }; info.politics = new System.Collections.Generic.List<int> { 0, 1 };
			info.gourmet = new System.Collections.Generic.List<int> { 0, 0 }; info.non = new System.Collections.Generic.List<int> { 0, 0 };
			info.hobby = new System.Collections.Generic.List<int> { 0, 0 }; info.sport = new System.Collections.Generic.List<int> { 2, 3 };
			info.Entertainment = new System.Collections.Generic.List<int> { 0, 0 }; info.anime = new System.Collections.Generic.List<int> { 0, 0 };
			// The launcher prefab's six scene buttons, each with its badge (what the button's Start finds; the
			// launcher stays hidden here).
			for (int i = 0; i < (int)Academy.Launcher.Launcher.LauncherScene.MaxSize; i++) {
				if (GameSystem.launcher.button_list.Count <= i) {
					GameObject button = Host.Blank("launcher_button" + i, GameSystem.launcher.transform, typeof(BoxCollider), typeof(Academy.Launcher.LauncherButton));
					Host.Fill(button.GetComponent<Academy.Launcher.LauncherButton>(), button.transform);
					GameSystem.launcher.button_list.Add(button.GetComponent<Academy.Launcher.LauncherButton>());
				}
				Academy.Launcher.LauncherButton b = GameSystem.launcher.button_list[i];
				if (b.badg == null) {
					GameObject badge = Host.Blank("badge", b.transform, typeof(Academy.Common.BadgeNum));
					Host.Fill(badge.GetComponent<Academy.Common.BadgeNum>(), badge.transform);
					Host.Set(b, "badg_", badge.GetComponent<Academy.Common.BadgeNum>());
				}
			}
			// The header's move animations (the back button's) as its prefab holds them.
			SceneKit.Curves(GameSystem.header, 0.1f);
			// Master data: suit 1 numbers 1 to 3 (the enemies the server's prophecies name), one rank-1 arcana each, as the
			// master files hold them: suit, number and rank from 0, a suit row's id its place in the list, an arcana's id by
			// the client's formula (ArcanaDataManager.GetArcanaId) and its art its own.
			var suits = new System.Collections.Generic.List<string>();
			var arcanas = new System.Collections.Generic.List<string>();
			for (int n = 0; n < 3; n++) {
				suits.Add("{\"id\":" + n + ",\"name\":\"suit\",\"suit\":0,\"number\":" + n + "}");
				arcanas.Add("{\"id\":" + (9 * n + 1) + ",\"sprite_id\":" + (9 * n + 1) + ",\"suit\":" + n + ",\"rank\":0}");
			}
			AppGameData.SetSuitData("[" + string.Join(",", suits) + "]");
			AppGameData.SetArcanaData("[" + string.Join(",", arcanas) + "]");
			// Master data: the rank-1 exp, growth and evolution rows those arcana need.
			AppGameData.SetExpData("{\"tables\":[{\"table\":[{\"difference\":10,\"need\":10,\"total\":0},{\"difference\":10,\"need\":10,\"total\":10}]}]}");
			AppGameData.SetGrowData("[{\"lebel\":1,\"growth\":[1000,1000,1000,1000,1000]}]");
			AppGameData.SetRankData("[{\"rank\":0,\"get_evp\":1,\"need_evp\":10,\"next_need_evp\":10,\"next_total_evp\":10}]");
			// Master data: the sound tags the scenes play, each its own cue.
			string[] bgm = ("BGM_PROPHECY_LIST BGM_PROPHECY BGM_ANSWER BGM_MYROOM ANSWER_HIT ANSWER_HIT_BRAVO ANSWER_HIT_FLASH_CHAR ANSWER_HIT_TEXT ANSWER_MISS "
				+ "ANSWER_MISS_TEXT ANSWER_ROULETTE ANSWER_ROULETTE_END ANSWER_START_CUTIN ANSWER_START_FLASH ANSWER_TRANS_FAILURE PROPHECY_SQUARE_END "
				+ "ANSWER_BATTLE_LIGHT ANSWER_ENDOUNTER_TRANS_SIREN ANSWER_ODDS_BAR ANSWER_ODDS_MONEY_COUNT ANSWER_ODDS_MONEY_COUNT_END "
				+ "ANSWER_TRANS_SEARCH_LIRHT ANSWER_TRANS_SHOW_CHAR ANSWER_TRANS_SLIDEIN_CHAR ANSWER_USER_EXP_COUNT ANSWER_USER_LEVEL_UP "
				+ "PROPHECY_BATTLE_LIGHT PROPHECY_DRUMROLL PROPHECY_SQUARE_EFFECT").Split(' ');
			CRI.AtomAudioPlayer.SetSoundData("[" + string.Join(",", Array.ConvertAll(bgm, t => "{\"sheet_name\":\"bgm_i_v1\",\"cue_name\":\"" + t + "\"}")) + "]",
				"[" + string.Join(",", Array.ConvertAll(bgm, t => "{\"sheet_name\":\"" + t + "\",\"cue_name\":\"" + t + "\"}")) + "]", "[]");
			// The texture list as master data leaves it: each atlas's file in the downloaded art.
			Academy.TextureList.LoadTexList("[" + string.Join(",", Array.ConvertAll(new[] { "PROPHECY_LIST", "PROPHECY", "ARCANA_BOOK", "MYROOM", "ANSWER_ON", "MYRECORD" },
				t => "{\"tag_name\":\"" + t + "\",\"file_name\":\"" + t.ToLower() + ".png\"}")) + "]");
			// Master data: the texts the group's scenes read, each "{0}".
			var texts = new System.Collections.Generic.List<string>();
			foreach (string scene in new[] { "Prophecy", "ProphecyList", "AnswerOn" })
				foreach (string tag in ("PROPHECYLIST_TEXT_01 PROPHECYLIST_TEXT_02 PROPHECYLIST_TEXT_03 PROPHECYLIST_TEXT_04 PROPHECYLIST_TEXT_05 "
					+ "PROPHECYLIST_TEXT_06 PROPHECYLIST_TEXT_07 PROPHECYLIST_PREDICTION_CNT PROPHECYLIST_PREDICTION_CNT_MAX PROPHECYLIST_PREDICTION_CNT_ZERO "
					+ "PROPHECY_JAN_TEXT_01 PROPHECY_JAN_TEXT_02 PROPHECY_JAN_TEXT_03 PROPHECY_JAN_TEXT_04 PROPHECY_JAN_TEXT_05 PROPHECY_JAN_TEXT_06 "
					+ "PROPHECY_JAN_TEXT_07 PROPHECY_JAN_TEXT_08 PROPHECY_JAN_TEXT_09 PROPHECY_JAN_TEXT_10 PROPHECY_JAN_TEXT_11 PROPHECY_POP_TEXT_01 "
					+ "PROPHECY_POP_TEXT_02 PROPHECY_POP_TEXT_03 PROPHECY_POP_TEXT_04 PROPHECY_ANSWER_01 PROPHECY_FRIEND_01 PROPHECY_PREDICTION_POSSIBLE_CNT "
					+ "FREE_RIDE_TEXT_01 SNS_SHARE_TEXT_01 SNS_HIT_SHARE_TEXT_01 REVIEW_TEXT_01 REVIEW_TEXT_02 ANSWERON_JAN_TEXT_01 ANSWERON_JAN_TEXT_02 "
					+ "USER_LEVELUP_TEXT_01 USER_LEVELUP_TEXT_02").Split(' '))
					texts.Add(scene + "/" + tag);
			foreach (string sns in new[] { "Twitter/TW", "Facebook/FB", "LINE/LINE" })
				foreach (string tag in new[] { "ANSWER", "ANSWER_HIT", "ANSWER_MISS", "PROPHECY" }) texts.Add(sns + "_" + tag);
			texts.AddRange(("MyRoom/MAJOR_POP_TEXT_01 ClassRoom/CLASS_ROOM_TEXT_05 Popup/JYAN_NON_WEBVIEW_TEXT_01 MyRecord/MYRECORD_RANK_TEXT_01 MyRecord/MYRECORD_RANK_TEXT_02 "
				+ "Ranking/RANKING_TEXT_02 Ranking/RANKING_TEXT_03 Ranking/RANKING_TEXT_04 Ranking/RANKING_TEXT_05").Split(' '));
			for (int i = 1; i <= 10; i++) texts.Add("MyRecord/MY_RECORD_TEXT_" + i.ToString("00"));
			for (int i = 2; i <= 4; i++) texts.Add("CharacterMake/CHARACTER_MAKE_TEXT_0" + i);
			GameTextBank.GameTextList.Load("[" + string.Join(",", texts.ConvertAll(t => "{\"scene\":\"" + t.Split('/')[0] + "\",\"tag\":\"" + t.Split('/')[1] + "\",\"text\":\"{0}\"}")) + "]");
			return server;
		}



		/// <summary>Objects the game's prefabs give a component that the code fetches with GetComponent: (owner,
		/// field, component).</summary>
		static readonly (Type owner, string field, Type component)[] needs_ = {
			(typeof(Academy.Common.SpriteNumber), "sprite_obj_", typeof(UISprite)),
			(typeof(Academy.Prophecy.AnswerButton), "ride_badge_", typeof(UISprite)),
			(typeof(Academy.Common.UiLabelSet), "label_object_", typeof(UILabel)),
			(typeof(Academy.UI.TimeLineScroll), "text_obj_", typeof(UILabel)),
		};

		/// <summary>A CS-log controller and its state machine share one object in the game's prefabs.</summary>
		static void CsLog(GameObject root) {
			foreach (Academy.CsLog.CsLogState state in root.GetComponentsInChildren<Academy.CsLog.CsLogState>(true))
				if (state.GetComponent<Academy.CsLog.CsLogController>() == null) ((Component)state).gameObject.SetActive(false);
			foreach (Academy.CsLog.CsLogController log in root.GetComponentsInChildren<Academy.CsLog.CsLogController>(true)) {
				Academy.CsLog.CsLogState state = log.GetComponent<Academy.CsLog.CsLogState>() ?? log.gameObject.AddComponent<Academy.CsLog.CsLogState>();
				Host.Set(log, "cs_log_state_", state);
			}
		}

		/// <summary>Gives a filled tree what the game's prefabs hold beyond the filling: CS-log pairs, move curves,
		/// decision buttons, texture widgets under binders, and the components in needs_.</summary>
		public static void Ready(GameObject root) {
			CsLog(root);
			SceneKit.Curves(root.transform, 0.1f);	// a move curve runs from 0 to 1 in a tenth of a second where none is set
			SceneKit.Buttons(root);
			// A binder draws into the texture widget beside it.
			foreach (Academy.Common.SetBinderTexture binder in root.GetComponentsInChildren<Academy.Common.SetBinderTexture>(true))
				if (binder.GetComponent<UITexture>() == null) binder.gameObject.AddComponent<UITexture>();
			foreach ((Type owner, string field, Type component) in needs_) {
				FieldInfo f = owner.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				foreach (Component c in Array.FindAll(root.GetComponentsInChildren<Component>(true), x => owner.IsInstanceOfType(x))) {
					object v = f.GetValue(c);
					GameObject go = v is GameObject g ? g : (v as Component)?.gameObject;
					if (go != null && go.GetComponent(component) == null) go.AddComponent(component);
				}
			}
		}

		/// <summary>Effects are art loaded from asset bundles: blank prefabs (a "body" child with its animator), put in
		/// the effect manager's table as its loader leaves them.</summary>
		public static System.Collections.Generic.Dictionary<string, GameObject> Effects(MonoBehaviour manager, params string[] names) {
			var table = SceneKit.Get<System.Collections.Hashtable>(manager, "effect_table");
			var made = new System.Collections.Generic.Dictionary<string, GameObject>();
			foreach (string name in names) {
				GameObject go = Host.Blank(name, null);
				Host.Blank("body", go.transform, typeof(Animator));
				Engine.Prefab(go);
				table[name] = go.transform;
				made[name] = go;
			}
			return made;
		}

		/// <summary>A page-number widget whose page icon prefab and arrows carry their sprites.</summary>
		public static Academy.Common.PageNumList PageNumList(Transform parent) {
			GameObject go = Host.Blank("page_num_list", parent, typeof(Academy.Common.PageNumList));
			if (parent == null) Engine.Prefab(go);
			Host.Set(go.GetComponent<Academy.Common.PageNumList>(), "icon_obj_", SceneKit.Prefab(Ready, "page_icon", null, typeof(UISprite)).transform);
			Host.Set(go.GetComponent<Academy.Common.PageNumList>(), "left_arrow_", Host.Blank("left_arrow", go.transform, typeof(UISprite)));
			Host.Set(go.GetComponent<Academy.Common.PageNumList>(), "right_arrow_", Host.Blank("right_arrow", go.transform, typeof(UISprite)));
			Host.Fill(go.GetComponent<Academy.Common.PageNumList>(), go.transform);
			return go.GetComponent<Academy.Common.PageNumList>();
		}

		/// <summary>A serialised array of [Serializable] objects as Unity leaves it: n new elements, each filled.</summary>
		public static Array Elements(object target, string field, int n, Transform parent) {
			FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			Array a = Array.CreateInstance(f.FieldType.GetElementType(), n);
			for (int i = 0; i < n; i++) {
				object e = Activator.CreateInstance(f.FieldType.GetElementType(), true);
				Host.Fill(e, parent);
				a.SetValue(e, i);
			}
			f.SetValue(target, a);
			return a;
		}
	}
}
