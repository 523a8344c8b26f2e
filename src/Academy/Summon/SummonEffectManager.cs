/*
 * Loads summon and evolution effect prefabs out of asset bundles packed in a CPK archive, caches
 * them by name and hands out pooled instances of them. LoadEffectCri runs the sequence: SetCRI
 * binds the archive, SetLoadBundle calls queue prefab names grouped by bundle path, LoadEffectAll
 * passes each group through LoadCRI, and DisposeBinder then releases the archive. LoadCRI reads
 * the bytes of a bundle through the binder, stores each prefab not yet cached in effect_table, and
 * unloads the bundle while keeping the loaded prefabs. Create and CreateSetDepht take pooled
 * instances from those cached templates, and loading_count lets callers poll is_loading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Academy.Summon
{
	public class SummonEffectManager : MonoBehaviour 
	{
		/// <summary>
		/// Groups prefab names under one bundle path so that each bundle file is read once.
		/// </summary>
		public class BundlePathData
		{
			public string BundleURL;
			public List<string> AssetNames = new List<string>();
		}

		private CRI.BindModule binder_ = null;
		private List<BundlePathData> path_datas = new List<BundlePathData>();
		/// <summary>
		/// Maps each prefab name to its loaded template Transform.
		/// </summary>
		private Hashtable effect_table = new Hashtable();
		private string path_top;
		private List<Transform> effects = new List<Transform>();
		/// <summary>
		/// SetCRI and LoadCRI raise this on entry and lower it on exit, so is_loading is true while
		/// either is running.
		/// </summary>
		private int loading_count = 0;
		/// <summary>
		/// Counts only the prefabs cached so far and appears only in log lines.
		/// </summary>
		private int count = 0;

		public Material arousal_chara_material { get; set; }
		public bool is_loading { get { return loading_count > 0; } }

		public virtual void Initialize()
		{
		}

		public IEnumerator LoadEffectCri()
		{
			// The archive must be bound first, because every LoadCRI call reads through binder_.
			yield return GameSystem.scene_controller.StartCoroutine(SetCRI());
			SetLoadBundle("ef_summons", "ef_summons_01");
			SetLoadBundle("ef_summons", "ef_summons_01_rare");
			SetLoadBundle("ef_summons", "ef_summons_02");
			SetLoadBundle("ef_summons", "ef_summons_02 rare");
			SetLoadBundle("ef_summons", "ef_summons_03");
			SetLoadBundle("ef_summons", "ef_summons_03 rare");
			SetLoadBundle("ef_summons", "ef_summons_04");
			SetLoadBundle("ef_summons", "ef_summons_04 rare");
			SetLoadBundle("ef_summons", "ef_summons_s_from_a");
			SetLoadBundle("ef_summons", "ef_summons_ticket");
			SetLoadBundle("ef_summons", "ef_summons_sp_from_s");
			SetLoadBundle("ef_evolution", "ef_evolution_01");
			SetLoadBundle("ef_summons_art", "ef_summons_01_art");
			SetLoadBundle("ef_summons_art", "ef_summons_03_art");
			SetLoadBundle("ef_summons_moon", "ef_summons_moon");
			SetLoadBundle("ef_summons_ss_cutin", "ef_summons_ss_cutin");

			yield return GameSystem.scene_controller.StartCoroutine(LoadEffectAll());
			// Runs after every queued bundle is loaded, because loading again would need a newly
			// bound binder_.
			DisposeBinder();
		}

		public void SetLoadBundle(string bundle_name, string prefab_name)
		{
			// The key is path_top plus the bundle name, so the many "ef_summons" calls share one
			// entry.
			string bundle_path = path_top + bundle_name;

			BundlePathData data;

			// A repeated pair is dropped. For example, queuing ("ef_summons", "ef_summons_01")
			// twice leaves that name in the list once.
			if(path_datas.Count > 0 && path_datas.Exists(x => x.BundleURL == bundle_path))
			{
				data = path_datas.Where(x => x.BundleURL == bundle_path).ToList()[0];

				if(data.AssetNames.Exists(x => x == prefab_name))
				{
					return;
				}
			}
			else
			{
				data = new BundlePathData();
				data.BundleURL = bundle_path;
				path_datas.Add(data);
			}

			data.AssetNames.Add(prefab_name);
		}

		public IEnumerator LoadEffectAll()
		{
			foreach(BundlePathData data in path_datas)
			{
				// Bundles load one at a time, in the order they were first queued.
				yield return GameSystem.scene_controller.StartCoroutine(LoadEffect(data));
			}
		}

		public void CreateAll()
		{
			foreach(BundlePathData data in path_datas)
			{
				foreach(string name in data.AssetNames)
				{
					Create(name);
				}
			}
		}

		public Transform Create(string name)
		{
			if(effect_table.ContainsKey(name) == false)
			{
				// An unknown name is logged and gives null, so callers must check the result.
				Debug.LogErrorFormat("Failed to create effect({0}).", name);
				return null;
			}

			return GameSystem.scene_controller.PoolObjectCreate((Transform)effect_table[name]);
		}

		public Transform CreateSetDepht(string name, int depth, int sort_order = 0)
		{
			Transform Effect = GameSystem.scene_controller.PoolObjectCreate((Transform)effect_table[name]);

			Academy.Common.EffectDepthSet EffectDepthSetScript = Effect.gameObject.AddComponent<Academy.Common.EffectDepthSet>();
			EffectDepthSetScript.ReSetQueue(depth);

			return Effect;
		}

		public void DisposeBinder()
		{
			binder_.Dispose();
			Resources.UnloadUnusedAssets();
		}

		public void Despawn(Transform effect)
		{
			GameSystem.scene_controller.PoolDespown(effect);
		}

		public void AllEffectDespawn()
		{
			foreach (var effect in effects)
			{
				GameSystem.scene_controller.PoolDespown(effect);
			}
			effects.Clear();
		}

		public void AllEffectDestroy()
		{
			foreach (var effect in effects)
			{
				GameSystem.scene_controller.PoolDespown(effect);
			}
			effects.Clear();

			// A name with no template gives null from the Hashtable, so the member access throws
			// and the catch logs it, which lets the loop continue.
			foreach (BundlePathData data in path_datas)
			{
				foreach (string name in data.AssetNames)
				{
					try
					{
						Destroy(((Transform)effect_table[name]).gameObject);
					}
					catch {
						Debug.LogError("none effect");
					}
				}
			}
		}

		protected IEnumerator LoadEffect(BundlePathData data)
		{
			yield return GameSystem.scene_controller.StartCoroutine(LoadCRI(data));
		}

		protected virtual IEnumerator SetCRI()
		{
			++loading_count;
			binder_ = new CRI.BindModule();
			string file = "SummonEffectAndroid.cpk";
			string path = CRI.BindModule.installTargetPath;
			yield return GameSystem.scene_controller.StartCoroutine(binder_.BindCpk(GameSystem.scene_controller, path, file, false));
			--loading_count;
		}

		protected IEnumerator LoadCRI(BundlePathData data)
		{
			++loading_count;
			List<string> names = new List<string>();
			// Only names not yet cached are collected, so a bundle whose prefabs are all loaded is
			// never read.
			foreach(string name in data.AssetNames)
			{
				try
				{
					if(!effect_table.Contains(name))
					{
						names.Add(name);
					}
				}
				catch
				{
					Debug.LogError("error assset bundle load");
				}
			}

			if(names.Count > 0)
			{
				yield return GameSystem.scene_controller.StartCoroutine(binder_.LoadFile(GameSystem.scene_controller, data.BundleURL));

				// load_files is keyed by bundle path, and a missing key means the read failed.
				if(!binder_.load_files.ContainsKey(data.BundleURL))
				{
					Debug.LogError(string.Format("Failed to load file({0})", data.BundleURL));
				}
				else
				{
					byte[] bytes = binder_.load_files[data.BundleURL];
					AssetBundle bundle = AssetBundle.CreateFromMemoryImmediate(bytes);

					foreach(string name in names)
					{
						if(effect_table.Contains(name))
						{

						}
						else
						{
							Debug.Log("load effect: " + count + " : "+name);
							try{
								// A missing asset gives null, so the transform access throws and
								// the catch logs a warning. That name stays uncached and Create
								// later returns null for it.
								Object obj = bundle.LoadAsset(name + ".prefab");
								GameObject gameobj = obj as GameObject;

								Transform trans = gameobj.transform;
								effect_table.Add(name, trans);
								++count;
							}
							catch{
								Debug.LogWarning("error load effect: "+name);
							}
						}
					}
					// Passing false releases the bundle but keeps the prefabs already loaded from
					// it.
					bundle.Unload(false);
				}
			}
			--loading_count;
		}

		/// <summary>
		/// Works depth first through the children, setting the layer on each descendant. Recursion
		/// stops at any transform that is already on the layer, and the passed transform itself
		/// keeps its layer.
		/// </summary>
		protected void SetLayer(Transform in_parent, int layer)
		{
			if (in_parent.gameObject.layer == layer)
				return;

			for (int i = 0; i < in_parent.childCount; ++i)
			{
				Transform child = in_parent.GetChild(i);
				SetLayer(child, layer);
				child.gameObject.layer = layer;
			}
		}

		/// <summary>
		/// Returns any tracked instances to the pool, then drops every cached reference.
		/// </summary>
		protected virtual void OnDestroy()
		{
			AllEffectDespawn();
			binder_ = null;
			path_datas.Clear();
			effect_table.Clear();
			path_top = null;
			effects.Clear();
			arousal_chara_material = null;
		}
	}
}
