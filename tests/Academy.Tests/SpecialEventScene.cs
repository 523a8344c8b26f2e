using System;
using System.Reflection;
using Academy.Common;
using Academy.SpecialEvent;
using UnityEngine;

namespace Academy.Tests {
	/// <summary>The SpecialEvent scene (an engine asset), built as Unity's scene loading would: its controller and state
	/// machine with the main (vote) button, the contest book with its card list and card prefab, the teachers, balloon
	/// and choice panels, buttons and labels, filled by the story group's filler; and the button effect's prefab that
	/// its asset bundle holds.</summary>
	static class SpecialEventScene {
		public static void Register() {
			// The button effect (in SpecialEventEffect_Android.cpk): its "body" plays the shine.
			GameObject effect = Host.Blank("ef_events_button", null);
			Host.Blank("body", effect.transform, typeof(Animator));
			Engine.RegisterResource("ef_events_button.prefab", effect);
			SceneKit.Register(SceneName.SpecialEvent, Build, true);
		}

		static SceneControllerBase Build(Transform root) {
			SceneKit.Atlases(root, "Common", "SpecialEvent");
			GameObject scene = Host.Blank("SpecialEvent", root, typeof(SpecialEventController), typeof(SpecialEventState));
			var controller = scene.GetComponent<SpecialEventController>();
			Host.Set(controller, "state_", scene.GetComponent<SpecialEventState>());
			Host.Set(scene.GetComponent<SpecialEventState>(), "scene_controller_", controller);
			StoryScene.FillScene(root);

			// What the prefabs hold beside the filled fields: the teachers slide in (a move on each binder), the choice
			// panel has a backing and button base per back type, the book's grids and materials, a picture to load.
			var teachers = One<SpecialEventTeachers>(root);
			foreach (string binder in new[] { "left_chara_binder_", "right_chara_binder_", "jackman_binder_" })
				Host.Wire(SceneKit.Get<Component>(teachers, binder).gameObject.AddComponent<MoveCurveAnimation>());
			var selectables = One<SpecialEventSelectables>(root);
			Host.Set(selectables, "back_sprite_list_", SceneKit.Structs(typeof(SpecialEventSelectables), "BackObject", 2, (i, back) => {
				Host.Set(back, "back_sprite_", Host.Blank("back_" + i, selectables.transform, typeof(UISprite)).GetComponent<UISprite>());
				Host.Set(back, "button_pos_base_trans_", Host.Blank("button_base_" + i, selectables.transform).transform);
			}));
			var cards = One<CardList>(root);
			foreach (string grid in new[] { "arcana_", "number_" }) SceneKit.Get<Transform>(cards, grid).gameObject.AddComponent<UIGrid>();
			Host.Set(cards, "card_icon_", CardIcon().transform);
			var contest = One<SpecialEventContestObject>(root);
			foreach (string material in new[] { "material_book_", "material_list_" }) Host.Set(contest, material, new Material((Shader)null));
			var book = One<VoteArcanaList>(root);
			Host.Set(book, "binders_", SceneKit.Structs(typeof(VoteArcanaList), "BinderFile", 1, (i, file) => {
				Host.Set(file, "filename_", "Events_txt_02.png");
				Host.Set(file, "binder_", SceneKit.Get<SetBinderTexture>(book, "title_binder_"));
			}));
			// The book's buttons and ticket count show with its contents.
			foreach (string part in new[] { "decision_button_", "cancel_button_", "reset_button_", "label_ticket_" })
				SceneKit.Get<Component>(book, part).transform.parent = SceneKit.Get<GameObject>(book, "contents_").transform;
			// The print and reward buttons show their state in their own sprites.
			foreach (string button in new[] { "special_print_button_", "get_reward_button_" }) SceneKit.Get<Component>(controller, button).gameObject.AddComponent<UISprite>();
			// Widgets whose parent the code shows and hides sit in a holder of their own.
			Held(controller, "ticket_num_", "rest_recovary_value_", "event_battle_button_");
			Held(selectables, "ok_button_", "cancel_button_", "now_amethyst_label_", "use_amethyst_label_");
			return controller;
		}

		/// <summary>The card list's icon prefab: ArcanaIcon on its button, with the vote labels in a holder.</summary>
		static GameObject CardIcon() {
			GameObject icon = Host.Blank("card_icon", null, typeof(UISprite), typeof(BoxCollider), typeof(Academy.UI.DecisionButton), typeof(ArcanaBook.ArcanaIcon));
			Host.Set(icon.GetComponent<ArcanaBook.ArcanaIcon>(), "icon_button_", icon.GetComponent<Academy.UI.DecisionButton>());
			Host.Set(icon.GetComponent<ArcanaBook.ArcanaIcon>(), "collider_", icon.GetComponent<BoxCollider>());
			StoryScene.FillScene(icon.transform);
			Held(icon.GetComponent<ArcanaBook.ArcanaIcon>(), "vote_suit_", "vote_bg_");
			Engine.Prefab(icon);
			return icon;
		}

		static T One<T>(Transform root) where T : Component { return root.GetComponentsInChildren<T>(true)[0]; }

		/// <summary>Puts each field's object under a holder of its own, in its place.</summary>
		static void Held(Component owner, params string[] fields) {
			foreach (string field in fields) {
				Transform t = SceneKit.Get<Component>(owner, field).transform;
				Transform holder = Host.Blank(t.name + "_holder", t.parent).transform;
				t.parent = holder;
			}
		}
	}
}
