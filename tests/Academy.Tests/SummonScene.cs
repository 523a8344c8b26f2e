using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Academy.Summon;

namespace Academy.Tests {
	/// <summary>The summon (Gacha) scene as the engine loads it: its controller and state machine with the atlas
	/// materials, and the manager prefab with the prefabs of its parts (type select, Marseille's popup, the effect view,
	/// the data set, the card list, the mixing), their buttons the decision buttons the prefabs carry.</summary>
	public static class SummonScene {
		/// <summary>Registers the scene and the effect prefabs its asset bundles hold (SummonEffectAndroid.cpk): each plays on
		/// its "body"'s animator but the pop bubbles; the tap square carries its collider, depth and button, the other
		/// squares their depth. Its state machine is handed to got once it is built.</summary>
		public static void Register(Action<SummonState> got) {
			foreach (string name in new[] { "ef_summons_01", "ef_summons_01_rare", "ef_summons_01_art", "ef_summons_02", "ef_summons_02 rare", "ef_summons_03",
				"ef_summons_03 rare", "ef_summons_03_art", "ef_summons_04", "ef_summons_04 rare", "ef_summons_s_from_a", "ef_summons_sp_from_s", "ef_evolution_01",
				"ef_summons_moon", "ef_summons_ticket", "ef_summons_ss_cutin" }) {
				GameObject effect = Host.Blank(name, null);
				if (!name.StartsWith("ef_summons_02")) Host.Blank("body", effect.transform, typeof(Animator));
				if (name.StartsWith("ef_summons_01")) effect.AddComponent<Academy.Common.EffectDepthSet>();
				if (name == "ef_summons_01") foreach (Type t in new[] { typeof(BoxCollider), typeof(UISprite), typeof(Academy.UI.DecisionButton) }) effect.AddComponent(t);
				Engine.Prefab(effect);
				Engine.RegisterResource(name + ".prefab", effect);
			}
			SceneKit.Register(Academy.Common.SceneName.Gacha, center => {
				SceneKit.Atlases(center, "Common", "Summon");
				GameObject summon = SceneKit.Object("Summon", center, go => {
					var controller = go.GetComponent<SummonController>();
					Host.Set(controller, "gacha_manager_trans_", Manager());
					foreach (string material in new[] { "material_start", "material_end", "material_summon", "material_arcana_book", "material_battle" })
						Host.Set(controller, material, new Material(Shader.Find("Unlit/Transparent")));
				}, typeof(SummonController), typeof(SummonState));
				SceneKit.Curves(summon.transform, 0.1f, true);
				got(summon.GetComponent<SummonState>());
				return summon.GetComponent<SummonController>();
			}, true);
		}

		static Transform Manager() {
			return SceneKit.Prefab(Complete, "SummonManager", m => {
				var manager = m.GetComponent<SummonManager>();
				Host.Set(manager, "summon_type_select_trans_", Part("SummonTypeSelect", typeof(SummonTypeSelect)));
				// Marseille's popup with its rates popup's prefab.
				Host.Set(manager, "summon_maeseille_popup_trasn_", Part("SummonMarseillePopup", typeof(SummonMarseillePopup), popup => Host.Set(popup.GetComponent<SummonMarseillePopup>(),
					"gacha_rate_popup_prefab_", Part("SummonGachaRatePopup", typeof(SummonGachaRatePopup)).GetComponent<SummonGachaRatePopup>())));
				// The effect view's skip button is saved hidden (the effect shows it once it can be skipped).
				Transform effect = Part("SummonEffectView", typeof(Academy.Summon.SummonEffectView));
				SceneKit.Get<Component>(effect.GetComponent<Academy.Summon.SummonEffectView>(), "skip_button_").gameObject.SetActive(false);
				// Marseille's balloon carries the scale curve that grows it to full size.
				object marseille = SceneKit.Get<object>(effect.GetComponent<Academy.Summon.SummonEffectView>(), "marseille_param_");
				var grow = SceneKit.Get<GameObject>(marseille, "balloon_obj_").AddComponent<Academy.Common.ScaleCurveAnimation>();
				Host.Set(grow, "scale_curve_data_list_", new List<Academy.Common.ScaleCurveAnimation.ScaleCurveData> { new Academy.Common.ScaleCurveAnimation.ScaleCurveData { animation_ = Host.Curve(0.1f), scale_point_ = Vector3.one } });
				Host.Set(marseille, "curve_scale_", grow);
				Host.Set(manager, "summon_effect_trans_", effect);
				Host.Set(manager, "summon_arcana_data_trans_", Part("SummonArcanaDataSet", typeof(SummonArcanaDataSet)));
				Host.Set(manager, "summon_list_view_trans_", Part("SummonArcanaListView", typeof(SummonArcanaListView), list => {
					// A row of the drawn cards is a decision button; the detail view a card opens (its rank pages); the list's background binder.
					var view = list.GetComponent<SummonArcanaListView>();
					Host.Set(view, "summon_list_trans_", Part("SummonArcanaList", typeof(SummonArcanaList), null, typeof(UISprite), typeof(BoxCollider), typeof(Academy.UI.DecisionButton)));
					Host.Set(view, "arcana_detile_trans_", Part("ArcanaDetileView", typeof(Academy.ArcanaBook.ArcanaDetileView), SceneKit.ArcanaPages));
					Host.Binder(view, "binders_", "SUMMON_LIST");
				}));
				Host.Set(manager, "arcana_mixid_trans_", BattleScene.Mixing());
			}, typeof(SummonManager)).transform;
		}

		/// <summary>A part's prefab.</summary>
		static Transform Part(string name, Type component, Action<GameObject> wire = null, params Type[] others) {
			return SceneKit.Prefab(Complete, name, wire, others.Append(component).ToArray()).transform;
		}

		/// <summary>What the summon's prefabs carry beyond the filling: their slide curves, the decision buttons behind
		/// their button fields and the sprites of their number and page widgets.</summary>
		static void Complete(GameObject go) {
			SceneKit.Curves(go.transform, 0.1f, true);
			RoomScene.Wire(go);
		}
	}
}
