using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Academy.ArcanaBattle;
using Academy.GameData;
using UnityEngine;

namespace Academy.Tests {
	/// <summary>Shared set-up of the Battle group's tests: the start with the server stand-in; the ArcanaBattle scene's
	/// builder (its Animator Controller asset, its controller and the prefabs it spawns), the battle's downloaded data,
	/// and the taps a player makes through the battle.</summary>
	static class BattleScene {
		/// <summary>The plain attack the master data's arcanas know, a sure poisoning, the player's skill and the shop's skill
		/// item's (the server's skills).</summary>
		public const int AttackSkill = GameServer.Server.AttackSkill, PoisonSkill = GameServer.Server.PoisonSkill, PlayerSkill = GameServer.Server.PlayerSkill,
			ItemSkill = GameServer.Server.ItemSkill;

		/// <summary>The battle scene's Animator Controller asset, read from the parameters each state sets: the entry
		/// (Initialize: Entry, or NextState to resume), the enemy's appearance (minor or major on ArcanaType), the battle
		/// select window (BattleSelect: 0 battle, 1 reserve, 2 escape, 3 avoid, 4 back) and the deck choice (BattleStatus -1
		/// to the battle, -2 back), the battle phase (start, first strike, arousal, then the rounds: simulation, command,
		/// prophecy, action; BattleStatus 1 ends it in the result), the result (capture, mix, experience, friend request,
		/// or the major's result and transfer on BattleStatus 3; EventBattleResult picks the event battle that follows)
		/// and the way out (Finalize).</summary>
		public static AnimatorController Graph() {
			return new AnimatorController()
				.State("Initialize", S<ArcanaBattle_State_Initialize>())
				.State("Encount")
				.State("AppearedProduction", S<ArcanaBattle_State_AppearedProduction>())
				.State("AppearedProductionMajor", Major())
				.State("ResumeStart", S<ArcanaBattle_State_ResumeStart>())
				.Machine("BattleSelect", S<ArcanaBattle_State_BattleSelect_SelectWindowOpen>())
				.State("BattleSelect/SelectWindow", S<ArcanaBattle_State_BattleSelect>())
				.State("ArcanaSelect", S<ArcanaBattle_State_ArcanaSelect>())
				.State("Reserve", S<ArcanaBattle_State_Reserve>())
				.State("BattleEscape", S<ArcanaBattle_State_BattleEscape>())
				.State("BattlePhase/BattleStart", S<ArcanaBattle_State_BattlePhase_BattleStart>())
				.State("BattlePhase/PreemptiAttack", S<ArcanaBattle_State_BattlePhase_PreemptiAttack>())
				.State("BattlePhase/ArousalAttack", S<ArcanaBattle_State_BattlePhase_ArousalAttack>())
				.State("BattlePhase/Simulate", S<ArcanaBattle_State_BattlePhase_Simulate>())
				.Machine("BattlePhase/CommandSelect", S<ArcanaBattle_State_BattlePhase_CommandSelect>())
				.State("BattlePhase/CommandSelect/Command")
				.State("BattlePhase/Prophecy", S<ArcanaBattle_State_BattlePhase_Prophecy>())
				.State("BattlePhase/Action", S<ArcanaBattle_State_BattlePhase_Action>())
				.State("Lose", S<ArcanaBattle_State_Lose>())
				.Machine("Result", S<ArcanaBattle_State_Result>())
				.State("Result/Win")
				.State("Result/Capture", S<ArcanaBattle_State_Result_Capture>())
				.State("Result/ArcanaMix", S<ArcanaBattle_State_Result_ArcanaMix>())
				.State("Result/ArcanaResult", S<ArcanaBattle_State_Result_ArcanaResult>())
				.State("Result/FriendRequest", S<ArcanaBattle_State_Result_FriendRequest>())
				.State("Result/MajorResult", S<ArcanaBattle_State_Result_MajorResult>())
				.State("Result/TransRequest", S<ArcanaBattle_State_Result_TransRequest>())
				.State("Result/EventBattleRestart", S<ArcanaBattle_State_Result_EventBattleRestart>())
				.State("Result/EventBattlePresents", S<ArcanaBattle_State_Result_EventBattlePresents>())
				.State("Finalize", S<ArcanaBattle_State_Finalize>())
				.State("Restart", S<ArcanaBattle_State_Restart>())
				.Transition("Initialize", "Encount", "Entry")
				.Transition("Initialize", "ResumeStart", "NextState")
				.Transition("Encount", "AppearedProductionMajor", "ArcanaType==2")
				.Transition("Encount", "AppearedProduction", "ArcanaType!=2")
				.Transition("AppearedProduction", "BattleSelect", "NextState")
				.Transition("AppearedProductionMajor", "BattleSelect", "NextState")
				.Transition("ResumeStart", "BattlePhase", "NextState", "BattleStatus==-1")
				.Transition("ResumeStart", "Result", "NextState", "BattleStatus==4")
				.Transition("BattleSelect", "ArcanaSelect", "BattleSelect==0")
				.Transition("BattleSelect", "Reserve", "BattleSelect==1")
				.Transition("BattleSelect", "BattleEscape", "BattleSelect==2")
				.Transition("BattleSelect", "Finalize", "BattleSelect==3")
				.Transition("BattleSelect", "Finalize", "BattleSelect==4")
				.Transition("ArcanaSelect", "BattlePhase", "BattleStatus==-1")
				.Transition("ArcanaSelect", "BattleSelect", "NextState", "BattleStatus==-2")
				.Transition("ArcanaSelect", "Finalize", "Avoidance")
				.Transition("Reserve", "Finalize", "NextState")
				.Transition("Reserve", "BattleSelect", "Cancel")
				.Transition("BattleEscape", "Finalize", "NextState")
				.Transition("BattlePhase/BattleStart", "BattlePhase/PreemptiAttack", "NextState")
				.Transition("BattlePhase/PreemptiAttack", "BattlePhase/ArousalAttack", "NextState")
				.Transition("BattlePhase/ArousalAttack", "BattlePhase/Simulate", "NextState")
				.Transition("BattlePhase/Simulate", "BattlePhase/CommandSelect", "NextState", "BattleStatus==1")
				.Transition("BattlePhase/Simulate", "Result", "NextState", "BattleStatus==3")
				.Transition("BattlePhase/Simulate", "BattlePhase/Action", "NextState")
				.Transition("BattlePhase/CommandSelect", "Result", "NextState", "BattleStatus==1")
				.Transition("BattlePhase/CommandSelect", "BattlePhase/Prophecy", "NextState")
				.Transition("BattlePhase/CommandSelect", "Finalize", "Escape")
				.Transition("BattlePhase/Prophecy", "BattlePhase/Action", "NextState")
				.Transition("BattlePhase/Action", "Result", "NextState", "BattleStatus==1")
				.Transition("BattlePhase/Action", "BattlePhase/Simulate", "NextState")
				.Transition("BattlePhase/Action", "Finalize", "Escape")
				.Transition("BattlePhase/Action", "Finalize", "Exit")
				.Transition("Lose", "BattlePhase/CommandSelect", "NextState", "BattleStatus==0")
				.Transition("Lose", "Finalize", "Escape")
				.Transition("Result/Win", "Result/MajorResult", "NextState", "BattleStatus==3")
				.Transition("Result/Win", "Result/Capture", "NextState")
				.Transition("Result/Capture", "Result/ArcanaMix", "NextState")
				.Transition("Result/Capture", "Result/ArcanaResult", "Skip")
				.Transition("Result/ArcanaMix", "Result/ArcanaResult", "NextState")
				.Transition("Result/ArcanaResult", "Result/FriendRequest", "NextState")
				.Transition("Result/MajorResult", "Result/TransRequest", "NextState")
				.Transition("Result/FriendRequest", "Result/EventBattleRestart", "NextState", "EventBattleResult==1")
				.Transition("Result/FriendRequest", "Result/EventBattlePresents", "NextState", "EventBattleResult==2")
				.Transition("Result/FriendRequest", "Finalize", "NextState")
				.Transition("Result/TransRequest", "Result/EventBattleRestart", "NextState", "EventBattleResult==1")
				.Transition("Result/TransRequest", "Result/EventBattlePresents", "NextState", "EventBattleResult==2")
				.Transition("Result/TransRequest", "Finalize", "NextState")
				.Transition("Result/EventBattlePresents", "Finalize", "NextState")
				.Transition("Finalize", "Restart", "EventBattleReStart");
		}

		static StateMachineBehaviour S<T>() where T : StateMachineBehaviour { return ScriptableObject.CreateInstance<T>(); }

		static StateMachineBehaviour Major() {
			var state = ScriptableObject.CreateInstance<ArcanaBattle_State_AppearedProduction>();
			state.isMajor = true;
			return state;
		}

		/// <summary>Registers the ArcanaBattle scene: the UI root with its anchors and camera, the screen mask, the controller with its
		/// Animator running the scene's controller asset (Graph) and the prefabs its fields name, and the
		/// GameSystemInitializer, woken in that order as the scene file does.</summary>
		public static void RegisterArcanaBattle() {
			// The great arcana's intro effect (its effect pack's bundle): its body plays the intro.
			ProphecyScene.Effects("ef_battle_arcana_appearance_moji");
			Engine.RegisterScene(Common.SceneName.ArcanaBattle.ToString(), () => {
				GameObject ui_root = Host.UiRoot(typeof(UIPanel));
				SceneKit.Atlases(ui_root.transform, "Common", "Battle");
				GameObject camera = Host.Blank("Camera", ui_root.transform, typeof(Camera), typeof(UnityStandardAssets.ImageEffects.Blur),
					typeof(UnityStandardAssets.ImageEffects.Vortex), typeof(UnityStandardAssets.ImageEffects.MotionBlur), typeof(CustomShader.MonoToneEffect));
				camera.tag = "MainCamera";
				// The screen mask's UI root (1136 x 640), which the controller finds by name to put the last blow's flash under.
				UIRoot screen_mask = Host.Blank("ScreenMask", null, typeof(UIRoot), typeof(UIPanel)).GetComponent<UIRoot>();
				(screen_mask.manualWidth, screen_mask.manualHeight) = (1136, 640);
				screen_mask.gameObject.SetActive(true);

				GameObject go = Host.Blank("ArcanaBattle", null, typeof(ArcanaBattleController), typeof(Animator));
				var controller = go.GetComponent<ArcanaBattleController>();
				go.GetComponent<Animator>().runtimeAnimatorController = Graph();
				foreach (var f in typeof(ArcanaBattleController).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
					if (f.Name.EndsWith("_prefab_") && typeof(BattleObjectBase).IsAssignableFrom(f.FieldType))
						Host.Set(controller, f.Name, Prefab(f.FieldType.Name, typeof(UIPanel), f.FieldType).GetComponent(f.FieldType));
				Host.Set(controller, "movie_player_prefab_", SceneKit.Prefab(RoomScene.Wire, "MoviePlayer", null, typeof(MoviePlayer)).GetComponent<MoviePlayer>());
				Host.Set(controller, "screen_button_prefab_", SceneKit.Prefab(RoomScene.Wire, "ScreenButton", null, typeof(UISprite), typeof(BoxCollider), typeof(UI.DecisionButton)));
				foreach (string material in new[] { "material_main", "material_eff", "material_eff_gray", "material_major", "material_start", "material_end", "material_common", "material_arcana_book" })
					Host.Set(controller, material, new Material((Shader)null));
				Host.Fill(controller, go.transform);
				// The event battle's spot light, shown only for an event encounter.
				SceneKit.Get<Component>(controller, "spot_light_").gameObject.SetActive(false);

				GameObject initializer = Host.Initializer(ui_root.transform, controller);
				initializer.SetActive(true);
				go.SetActive(true);
			});
		}

		/// <summary>Objects the battle's prefabs give a component that the code fetches with GetComponent: (owner,
		/// field, component).</summary>
		static readonly (Type owner, string field, Type component)[] needs_ = {
			(typeof(BattleArcanaIcon), "", typeof(TweenPosition)),
			(typeof(BattleArcanaIcon), "", typeof(TweenScale)),
			(typeof(ArcanaObject), "effect_arcana", typeof(UITexture)),
			(typeof(ArcanaBattle.ArcanaCardObject), "arrow", typeof(UISprite)),
			(typeof(ArcanaMixed.ArcanaEvpUp), "evp_bar_eff_", typeof(Common.EffectDepthSet)),
			(typeof(ArcanaMixed.ArcanaMixidProduction), "status_flash_obj_", typeof(Common.EffectDepthSet)),
			(typeof(ArcanaMixed.ArcanaMixidProduction), "arcana_back_eff_obj_", typeof(Common.EffectDepthSet)),
			(typeof(ArcanaMixed.ArcanaRankUpProduction), "arcana_back_eff_obj_", typeof(Common.EffectDepthSet)),
			(typeof(PlayerCommand), "chaged_prophecy_effect2_", typeof(TweenAlpha)),
			(typeof(PlayerCommand), "chaged_prophecy_effect2_", typeof(TweenScale)),
		};

		/// <summary>A prefab of the battle scene: SceneKit's object, the components its code fetches (needs_), the
		/// prefabs and lists its fields hold (Parts), its widgets wired (RoomScene.Wire).</summary>
		static GameObject Prefab(string name, params Type[] components) {
			GameObject go = SceneKit.Object(name, null, components);
			Parts(go);
			SceneKit.Needs(go, needs_);
			SceneKit.Buttons(go);
			RoomScene.Wire(go);
			Engine.Prefab(go);
			return go;
		}

		/// <summary>The prefabs the battle's objects instantiate: (owner, field ("nested.field" in a serialised class),
		/// the prefab's components).</summary>
		static readonly (Type owner, string field, Type[] components)[] prefabs_ = {
			(typeof(BattleParty), "card_prefab_", new[] { typeof(UIPanel), typeof(ArcanaBattle.ArcanaCardObject) }),
			(typeof(ArcanaAutoSelectButton), "create_prefab_.arcana_card", new[] { typeof(UISprite), typeof(BoxCollider), typeof(ArcanaBattleSelectButton) }),
			(typeof(SelectArcanaList), "create_prefab_.card", new[] { typeof(UISprite), typeof(BoxCollider), typeof(ArcanaBattleSelectButton) }),
			(typeof(SelectArcanaList), "create_prefab_.line", new[] { typeof(UIGrid) }),
			(typeof(BattleReserveList), "reserve_button_obuject_", new[] { typeof(UISprite), typeof(BoxCollider), typeof(MyRoom.ReserveBattleButton) }),
			(typeof(PlayerCommand), "create_prefabs_.command", new[] { typeof(UISprite), typeof(BoxCollider), typeof(SkillPanel) }),
			(typeof(PlayerCommand), "create_prefabs_.skill_confirmation", new[] { typeof(UIPanel), typeof(SkillConfirmation) }),
			(typeof(Arcana.ResultArcana), "levelup_pop_", new[] { typeof(UISprite), typeof(UI.LevelUpPop) }),
		};

		/// <summary>Serialised lists the code indexes: (owner, field, entries), each entry a filled new item.</summary>
		static readonly (Type owner, string field, int count)[] lists_ = {
			(typeof(EnemyArcana), "enemy_arcana_anime_data", 1),
		};

		/// <summary>References the prefabs leave empty (the filling made an object for them): (owner, field).</summary>
		static readonly (Type owner, string field)[] none_ = {
			(typeof(ArcanaBattleSelectButton), "_BattleArcanaSelect"),
		};

		/// <summary>The owners whose prefab is being made (a prefab holding its own kind holds no further one).</summary>
		static readonly HashSet<Type> building_ = new HashSet<Type>();

		/// <summary>Objects the prefabs save inactive (the code shows them): (owner, field).</summary>
		static readonly (Type owner, string field)[] hidden_ = {
			(typeof(SkillConfirmation), ""),
			(typeof(SkillConfirmation), "mp_bar_"),
			(typeof(PlayerCommand), "command_list_"),
			(typeof(ArcanaMixed.ArcanaRankUpProduction), "start_eff_obj_"),
			(typeof(ArcanaMixed.ArcanaRankUpProduction), "evolution_object_"),
			(typeof(ArcanaMixed.ArcanaRankUpProduction), "rank_up_end_button_"),
			(typeof(ArcanaMixed.ArcanaRankUpProduction), "skip_button_"),
		};

		/// <summary>Animators the prefabs carry on an effect object of theirs: (owner, animator field, object field).</summary>
		static readonly (Type owner, string animator, string on)[] animators_ = {
			(typeof(ArcanaMixed.ArcanaRankUpProduction), "start_eff_anima_", "start_eff_obj_"),
			(typeof(ArcanaMixed.ArcanaRankUpProduction), "evolution_anima_", "evolution_object_"),
		};

		/// <summary>The prefabs and lists inside the battle's prefabs that the code instantiates or indexes.</summary>
		static void Parts(GameObject go) {
			foreach (MonoBehaviour o in go.GetComponentsInChildren<MonoBehaviour>(true)) {
				foreach (var (owner, field, components) in prefabs_)
					if (owner.IsInstanceOfType(o) && building_.Add(owner)) {
						string[] path = field.Split('.');
						object holder = path.Length > 1 ? SceneKit.Get<object>(o, path[0]) : o;
						GameObject prefab = Prefab(components[components.Length - 1].Name, components);
						bool is_transform = holder.GetType().GetField(path[path.Length - 1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.FieldType == typeof(Transform)
							|| SceneKit.Get<object>(holder, path[path.Length - 1]) is Transform;
						Host.Set(holder, path[path.Length - 1], is_transform ? (object)prefab.transform : prefab);
						building_.Remove(owner);
					}
				foreach (var (owner, field, count) in lists_)
					if (owner.IsInstanceOfType(o)) {
						var list = SceneKit.Get<System.Collections.IList>(o, field);
						for (int i = 0; i < count; i++) {
							object item = Activator.CreateInstance(list.GetType().GetGenericArguments()[0], true);
							Host.Fill(item, o.transform);
							list.Add(item);
						}
					}
				foreach (var (owner, field) in none_)
					if (owner.IsInstanceOfType(o)) {
						UnityEngine.Object.DestroyImmediate(SceneKit.Get<Component>(o, field).gameObject);
						Host.Set(o, field, null);
					}
				foreach (var (owner, animator, on) in animators_)
					if (owner.IsInstanceOfType(o)) {
						UnityEngine.Object.DestroyImmediate(SceneKit.Get<Animator>(o, animator).gameObject);
						Host.Set(o, animator, SceneKit.Get<GameObject>(o, on).AddComponent<Animator>());
					}
				foreach (var (owner, field) in hidden_)
					if (owner.IsInstanceOfType(o)) {
						object target = field == "" ? o : SceneKit.Get<object>(o, field);
						(target as GameObject ?? (target as Component).gameObject).SetActive(false);
					}
				if (o is SelectArcanaList arcana_list) {
					// Its two pages (minor arcanas, protections), each with its grid and slider.
					var pages = SceneKit.Get<System.Collections.IList>(arcana_list, "pages_");
					Type page = pages.GetType().GetGenericArguments()[0];
					for (int i = 0; i < 2; i++) {
						object data = Activator.CreateInstance(page, true);
						Host.Fill(data, Host.Blank("page" + i, arcana_list.transform).transform);
						Host.Set(data, "arcana_type", i);
						pages.Add(data);
					}
				}
				if (o is PlayerCommand command) {
					// The skill list: its out area, close button, page number and scroll view, whose centring holds the pages
					// ("page" and the index, as SkillPageOnCenter reads the centred one), a grid each for the skill panels.
					foreach (string field in new[] { "skill_out_area_", "skill_out_button_", "skill_page_num_", "scroll_view_" })
						SceneKit.Get<Component>(command, field).transform.parent = SceneKit.Get<GameObject>(command, "command_list_").transform;
					Transform center = SceneKit.Get<Component>(command, "skill_page_center_").transform;
					center.parent = SceneKit.Get<Component>(command, "scroll_view_").transform;
					var pages = SceneKit.Get<System.Collections.IList>(command, "skill_list_obj");
					for (int i = 0; i < 4; i++) {
						object page = Activator.CreateInstance(pages.GetType().GetGenericArguments()[0], true);
						Host.Set(page, "base_trans_", Host.Blank("page" + i, center).transform);
						Host.Set(page, "skill_list_left", Host.Blank("grid", SceneKit.Get<Transform>(page, "base_trans_"), typeof(UIGrid)).GetComponent<UIGrid>());
						pages.Add(page);
					}
				}
				if (o is SkillConfirmation confirmation)
					// The MP cost in its own group, which a skill without a cost hides.
					SceneKit.Get<Component>(confirmation, "use_mp_").transform.parent = Host.Blank("mp", confirmation.transform).transform;
				if (o is BattleProphecyObject prophecy)
					// Its buttons and its confirm panel, each under a parent it shows when the percentage is up.
					foreach (string[] group in new[] { new[] { "buttons", "finish_button_", "continue_button_" }, new[] { "panel", "confirm_", "not_confirm_" } }) {
						GameObject parent = Host.Blank(group[0], prophecy.transform);
						parent.SetActive(false);
						foreach (string field in group.Skip(1)) {
							object part = SceneKit.Get<object>(prophecy, field);
							(part as GameObject ?? ((Component)part).gameObject).transform.parent = parent.transform;
						}
					}
				if (o is ResultObject panels) {
					// Each panel's buttons under it; the exp panel's arcanas, one a party card.
					foreach (string[] pair in new[] { new[] { "exp_button_", "exp_panel_" }, new[] { "roulette_stop_button_", "roulette_panel_" },
						new[] { "capture_button_", "capture_panel_" }, new[] { "not_capture_button_", "not_capture_panel_" }, new[] { "mix_button_", "mix_panel_" },
						new[] { "friend_yes_button_", "friend_panel_" }, new[] { "friend_no_button_", "friend_panel_" }, new[] { "trans_button_", "trans_panel_" } })
						SceneKit.Get<Component>(panels, pair[0]).transform.parent = SceneKit.Get<GameObject>(panels, pair[1]).transform;
					var slots = new Arcana.ResultArcana[BattleConst.PartyCount];
					for (int i = 0; i < slots.Length; i++) {
						slots[i] = SceneKit.Object("arcana" + i, SceneKit.Get<GameObject>(panels, "exp_panel_").transform, typeof(Arcana.ResultArcana)).GetComponent<Arcana.ResultArcana>();
						Parts(slots[i].gameObject);
					}
					Host.Set(panels, "result_arcana_", slots);
				}
				if (o is BattleSelectObject window)
					// Each layout's buttons under its own object.
					foreach (string layout in new[] { "major_", "minor_", "trans_" }) {
						object buttons = SceneKit.Get<object>(window, layout);
						foreach (string button in new[] { "battle", "escape", "other" })
							SceneKit.Get<Component>(buttons, button).transform.parent = SceneKit.Get<GameObject>(buttons, "main_obj").transform;
					}
				if (o is BattleArcanaSelect select && building_.Add(typeof(BattleArcanaSelect))) {
					// The two auto-select buttons (the just deck, the best deck), each in its own group.
					foreach (string button in new[] { "auto_button0_", "auto_button1_" })
						SceneKit.Get<Component>(select, button).transform.parent = Host.Blank(button.Trim('_') + "_group", select.transform).transform;
					// The deck's slots: the cards picked, each on its own panel in the grid, and the row shown on the screen before.
					for (int i = 0; i < BattleConst.PartyCount; i++) {
						GameObject panel = Host.Blank("slot" + i, SceneKit.Get<UIGrid>(select, "select_grid_").transform, typeof(UIPanel));
						SceneKit.Get<List<UIPanel>>(select, "button_panels_").Add(panel.GetComponent<UIPanel>());
						foreach (var (list, parent) in new[] { ("select_arcana_list_", panel.transform), ("self_arcana_list_", SceneKit.Get<GameObject>(select, "select_parent_").transform) }) {
							GameObject card = SceneKit.Object("card" + i, parent, typeof(UISprite), typeof(BoxCollider), typeof(ArcanaBattleSelectButton));
							Parts(card);
							SceneKit.Get<List<ArcanaBattleSelectButton>>(select, list).Add(card.GetComponent<ArcanaBattleSelectButton>());
						}
					}
					building_.Remove(typeof(BattleArcanaSelect));
				}
				if (o is Arcana.ResultArcana result) {
					// Its two pages: the rank on the first, the before/after rows of the stats on the second.
					object param = SceneKit.Get<object>(result, "param_obj_");
					SceneKit.Get<UISprite>(param, "rank_label").transform.parent = Host.Blank("page0", result.transform).transform;
					Transform row = Host.Blank("row", Host.Blank("page1", result.transform).transform).transform;
					foreach (string list in new[] { "up_level_label", "up_pow_label", "up_def_label", "up_hp_label", "up_agi_label", "up_beauty_label" })
						for (int i = 0; i < 2; i++) {
							GameObject label = Host.Blank(list + i, row, typeof(UILabel));
							label.SetActive(i == 0);	// the after value shows only when it changes
							SceneKit.Get<List<UILabel>>(param, list).Add(label.GetComponent<UILabel>());
						}
				}
				if (o is BattleSupportObject support) {
					// The offer's yes and no on its confirmation, the selection's cancel on the selection (saved hidden); the cut-in
					// effect turns itself off when its particles have ended.
					object relief = SceneKit.Get<object>(support, "relief_");
					foreach (var (button, parent) in new[] { ("support_select_ok", "support_obj"), ("support_select_cancel", "support_obj"), ("arcana_select_cancel", "support_select_obj") })
						SceneKit.Get<Component>(relief, button).transform.parent = SceneKit.Get<GameObject>(relief, parent).transform;
					SceneKit.Get<GameObject>(relief, "support_select_obj").SetActive(false);
					GameObject effect = SceneKit.Get<GameObject>(relief, "support_effect");
					Host.Set(effect.AddComponent<Common.ParticleEndFalse>(), "particle_", effect.AddComponent<ParticleSystem>());
				}
				if (o is Popup.AmethystBuyMenuPop menu)
					// The continue panel's amethyst menu asks the age with the shop's age popup.
					ShopScene.AgePopup(SceneKit.Get<Shop.AccountingAgePopup>(menu, "accounting_age_"));
				if (o is UITexture texture && texture.material == null) texture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
			}
		}

		/// <summary>The player's three arcanas held on the server by the account (set before its login): cards 1, 10 and 19
		/// (suit 1, numbers 1-3, rank 1; each its own suit row, as the client holds one card a row).</summary>
		public static void Held(GameServer.Server.Player player) {
			foreach (var (id, speed) in new[] { (1, 10), (10, 9), (19, 8) })
				player.arcana[id] = new GameServer.Server.BattleArcana { arcana_id = id, hp = 50, pow = 30, def = 5, beauty = 10, speed = speed };
		}

		/// <summary>The account a battle from my room starts from (set before its login): the battle tutorial done (the room
		/// asks tutorial/finished) and the player's arcanas held (Held).</summary>
		public static void Account(GameServer.Server server, GameServer.Server.Player player) {
			player.tutorials.Add((int)Tutorial.TutorialContrller.TutorialSequence.kBattle);
			Held(player);
		}

		/// <summary>My room after login (RoomScene.LoadRoom; the account as Account leaves it), the battle scene registered;
		/// its battle menu opened (the room's battle button): returns the room's manager.</summary>
		public static MyRoom.MyRoomManager Room() {
			MyRoom.MyRoomManager room = RoomScene.LoadRoom();
			RegisterArcanaBattle();
			return Menu(room) ? room : null;
		}

		/// <summary>Opens the room's battle menu (its battle button).</summary>
		public static bool Menu(MyRoom.MyRoomManager room) {
			var buttons = SceneKit.Get<MyRoom.MyRoomButton>(room.myroom_menu_, "myroom_button_script_");
			return SceneKit.Tap(() => SceneKit.Get<UI.ButtonTemplate[]>(buttons, "button_push_")[1]);
		}

		/// <summary>A button of the room's battle menu (MyRoomBattleMenu.BattleButtonType: 1 battle, 2 reserved battles).</summary>
		public static Component MenuButton(MyRoom.MyRoomManager room, MyRoom.MyRoomBattleMenu.BattleButtonType type) {
			return SceneKit.Get<UI.ButtonTemplate[]>(room.myroom_menu_.myroom_battle_menu, "battle_button_push_")[(int)type];
		}

		/// <summary>The battle scene's controller once its select window takes taps (the minor layout's battle button).</summary>
		public static ArcanaBattleController SelectWindow(int frames = 3000, string layout = "minor_") {
			ArcanaBattleController battle = null;
			return Engine.RunUntil(() => (battle = UnityEngine.Object.FindObjectOfType<ArcanaBattleController>()) != null && battle.battle_select != null
				&& SceneKit.Ready(WindowButton(battle, "battle", layout)), frames) ? battle : null;
		}

		/// <summary>A button of the select window's layout (minor_; major_ for the great arcana): battle, escape, other
		/// (reserve; the great arcana's avoid).</summary>
		public static Component WindowButton(ArcanaBattleController battle, string button, string layout = "minor_") {
			return SceneKit.Get<Component>(SceneKit.Get<object>(battle.battle_select, layout), button);
		}

		/// <summary>Taps "watch" at each command selection until the battle is over (battle/end asked), or until the
		/// player is asked something else (false then).</summary>
		public static bool Watch(ArcanaBattleController battle, GameServer.Server server, Func<bool> until = null) {
			until = until ?? (() => false);
			// Each button is tapped in its own state (command selection, prophecy), not while the rounds play.
			Func<string, Component, bool> ready = (state, button) => SceneKit.Ready(button)
				&& battle.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash(state);
			var see = SceneKit.Get<Component>(battle.player_command, "see_button_");
			var finish = SceneKit.Get<Component>(battle.battle_Prophecy, "finish_button_");
			// A prophecy may show itself between rounds (its chance each round): its finish button closes it.
			while (Engine.RunUntil(() => server.requests.Contains("battle/end") || until() || ready("Command", see) || ready("Prophecy", finish), 3000))
				if (until()) return false;
				else if (!server.requests.Contains("battle/end")) SceneKit.Click(ready("Command", see) ? see : finish);
				else return true;
			return false;
		}

		/// <summary>The great arcana's capture meter, which plays on behind the select window: waits for its n-th roulette to
		/// end, and the meter to close 1.5 s later, before the battle is taken up.</summary>
		public static bool MajorMeter(int n) {
			bool ended = Engine.RunUntil(() => Engine.Log.Count(l => l.EndsWith("CueName:battle_roulette_end")) == n, 3000);
			Engine.Run(60);
			return ended;
		}

		/// <summary>The victory meter's button while it takes taps: at a command selection, the meter still.</summary>
		public static Component Meter(ArcanaBattleController battle) {
			return battle.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("Command") && !SceneKit.Get<bool>(battle.meter, "is_move")
				? SceneKit.Get<Component>(battle.meter, "victoty_meter_button_") : null;
		}

		/// <summary>The result screens: stops the capture roulette (a sure capture's stops by itself), closes the capture
		/// result and the mix, skips the experience's gauges and closes it once they have run; the battle then leaves for the
		/// scene it came from.</summary>
		public static bool Result(ArcanaBattleController battle) {
			ResultObject result = battle.result;
			return (AppGameData.temporary.arcana_battle_container.battle_environment.capture >= 100 || SceneKit.Tap(() => SceneKit.Get<Component>(result, "roulette_stop_button_")))
				&& SceneKit.Tap(() => SceneKit.Get<GameObject>(result, "capture_panel_").activeSelf ? SceneKit.Get<Component>(result, "capture_button_")
					: SceneKit.Get<GameObject>(result, "not_capture_panel_").activeSelf ? SceneKit.Get<Component>(result, "not_capture_button_") : null)
				&& (!Engine.RunUntil(() => SceneKit.Get<GameObject>(result, "mix_panel_").activeSelf || SceneKit.Get<GameObject>(result, "exp_panel_").activeSelf, 300)
					|| !SceneKit.Get<GameObject>(result, "mix_panel_").activeSelf || SceneKit.Tap(() => SceneKit.Get<Component>(result, "mix_button_")))
				&& SceneKit.Tap(() => SceneKit.Get<Component>(result, "exp_button_"))
				&& SceneKit.Tap(() => result.is_all_level_up ? SceneKit.Get<Component>(result, "exp_button_") : null);
		}

		/// <summary>The mixing prefab (ArcanaMixedControl with its productions) the present box and the summon spawn.</summary>
		public static Transform Mixing() {
			return Prefab("ArcanaMixedControl", typeof(ArcanaMixed.ArcanaMixedControl)).transform;
		}

	}
}
