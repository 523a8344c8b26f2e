/*
 * Loads the answer scene's effect prefabs from a CRI cpk archive and spawns them through the scene
 * controller's pool. LoadEffectCri binds the archive, registers a fixed set of bundle and prefab
 * names with SetLoadBundle, and loads each bundle once through LoadCRI into effect_table, keyed by
 * prefab name. It then disposes the binder, and load_flag turns true only at the end. Create and
 * CreateSetDepht spawn pooled copies of the cached prefabs. Despawn and AllEffectDespawn return
 * the tracked copies, and AllEffectDestroy also destroys the cached prefabs. loading_count counts
 * running load coroutines for is_loading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Academy
{
	namespace Answer
	{
		public class AnswerEffectManager : MonoBehaviour
		{
			public Material arousal_chara_material { get; set;}

			public class BundlePathData
			{
				/// <summary>
				/// Full path (path_top + bundle name); it is also the key used in the binder's
				/// load_files.
				/// </summary>
				public string BundleURL;
				public List<string> AssetNames = new List<string>();
			}
			
			private CRI.BindModule binder_;

			private List<BundlePathData> path_datas = new List<BundlePathData>();
			/// <summary>
			/// Maps prefab name to its loaded prefab Transform; a name already present is never
			/// loaded again.
			/// </summary>
			private Hashtable effect_table = new Hashtable();
			private string path_top;

			private int loading_count = 0;
			public bool is_loading { get { return loading_count > 0; } }
			private int count = 0;


			private List<Transform> effects = new List<Transform>();

			private bool load_flag_ = false;
			public bool load_flag { get { return load_flag_; } }

			public virtual void Initialize()
			{
			}
            
            public IEnumerator LoadEffectCri()
            {
				load_flag_ = false;
                yield return GameSystem.scene_controller.StartCoroutine(SetCRI());

                SetLoadBundle("ef_answer_brackout", "ef_answer_brackout");
                SetLoadBundle("ef_answer_confetti", "ef_answer_confetti");
                SetLoadBundle("ef_answer_confidence", "ef_answer_confidence");
                SetLoadBundle("ef_answer_congratulation", "ef_answer_congratulation");
                SetLoadBundle("ef_answer_failure", "ef_answer_failure");
                SetLoadBundle("ef_answer_flameflash_00", "ef_answer_flameflash_00");
                SetLoadBundle("ef_answer_flameflash_correct_00", "ef_answer_flameflash_correct_00");
                SetLoadBundle("ef_answer_gold_get", "ef_answer_gold_get");
                SetLoadBundle("ef_answer_just_01", "ef_answer_just_01");
                SetLoadBundle("ef_answer_levelup", "ef_answer_levelup");
                SetLoadBundle("ef_answer_levelup_flash", "ef_answer_levelup_flash");
                SetLoadBundle("ef_answer_miss", "ef_answer_miss");
                SetLoadBundle("ef_answer_start", "ef_answer_start");
                SetLoadBundle("ef_answer_whiteout", "ef_answer_whiteout");
                SetLoadBundle("ef_battle_trance_discovery_00", "ef_battle_trance_discovery_00");

                yield return GameSystem.scene_controller.StartCoroutine(LoadEffectAll());

                DisposeBinder();
				load_flag_ = true;
            }

			public void SetLoadBundle(string bundle_name, string prefab_name)
			{
				// Groups prefab names by bundle path and skips duplicates. Calling ("a", "x")
				// twice leaves one entry for "a" holding ["x"].
				string bundle_path = path_top + bundle_name;
				
				BundlePathData data;
				if ( path_datas.Count > 0 && path_datas.Exists(x => x.BundleURL == bundle_path ) == true) {
					data = path_datas.Where(x => x.BundleURL == bundle_path).ToList()[0];
					if ( data.AssetNames.Exists(x => x == prefab_name) ) {
						return;
					}
				}
				else {
					data = new BundlePathData();
					data.BundleURL = bundle_path;
					path_datas.Add( data );
				}
				
				data.AssetNames.Add( prefab_name );
			}

			public IEnumerator LoadEffectAll()
			{
				foreach (var data in path_datas) {
					yield return GameSystem.scene_controller.StartCoroutine( LoadEffect( data ) );
				}
			}

            public void CreateAll()
            {
                foreach (var data in path_datas)
                {
                    foreach (var asset_name in data.AssetNames)
                    {
                        Create(asset_name);
                    }
                }
            }

			public Transform Create(string name) {
				// Instances from Create are added to effects so AllEffectDespawn can return them.
				Transform obj = GameSystem.scene_controller.PoolObjectCreate((Transform)effect_table[name]);
				effects.Add(obj);
				return obj;
			}

			public Transform CreateSetDepht(string name, int depth, int sort_order = 0)
			{
				// Unlike Create, this instance is not added to effects, so the caller must despawn
				// it.
				Transform obj = GameSystem.scene_controller.PoolObjectCreate((Transform)effect_table[name]);
				var ets = obj.gameObject.AddComponent<Common.EffectDepthSet>();
				ets.ReSetQueue(depth);
				return obj;
			}

			public void DisposeBinder()
			{
				// Called after every prefab is cached in effect_table; the archive and unused
				// assets are then released.
				binder_.Dispose();
				Resources.UnloadUnusedAssets();
			}

			public void Despawn(Transform effect) {
				effects.Remove(effect);
				GameSystem.scene_controller.PoolDespown(effect);
			}

			public void AllEffectDespawn()
			{
				foreach( var effect in effects ){
					GameSystem.scene_controller.PoolDespown( effect );
				}

				effects.Clear();
			}
			
			public void AllEffectDestroy()
			{
				// Also destroys the cached prefabs, but their names stay in effect_table, so
				// LoadCRI would skip them later. A missing name throws on the cast result, and the
				// catch logs it.
				foreach( var effect in effects ){
					GameSystem.scene_controller.PoolDespown( effect );
				}

				effects.Clear();

				foreach (var data in path_datas) {
					foreach (var asset_name in data.AssetNames) {
						try{
							Destroy(((Transform)effect_table[asset_name]).gameObject);
						}
						catch{
							Debug.LogError("none effect");
						}
					}
				}
			}
			
			//-- InGame ------------------
			protected IEnumerator LoadEffect(BundlePathData data)
			{
				yield return GameSystem.scene_controller.StartCoroutine( LoadCRI( data ) );
			}

			protected virtual IEnumerator SetCRI()
			{
				++loading_count;
				// Binds the cpk from the CRI install path so LoadCRI can read bundles from it.
				binder_ = new CRI.BindModule();
                
                var file = "AnswerEffectAndroid.cpk";
                var path = CRI.BindModule.installTargetPath;
				
				yield return GameSystem.scene_controller.StartCoroutine( binder_.BindCpk( GameSystem.scene_controller, path, file ));

				--loading_count;
			}
			
			protected IEnumerator LoadCRI( BundlePathData data )
			{
				++loading_count;
				
				// Collects only names not yet cached; if every name is cached, the bundle file is
				// not loaded at all.
				List<string> names = new List<string>();

				foreach (var name in data.AssetNames)
				{
					try
					{
						if ( !effect_table.Contains(name) )
						{
							names.Add(name);
						}
					}
					catch
					{
						Debug.LogError("error assset bundle load");
					}
				}
				if ( names.Count > 0 ) {
					yield return GameSystem.scene_controller.StartCoroutine( binder_.LoadFile( GameSystem.scene_controller, data.BundleURL ) );
					// If the file did not load, loading_count is lowered before returning.
					if ( !binder_.load_files.ContainsKey( data.BundleURL ) ) {
						Debug.LogErrorFormat("Failed to load file({0})",data.BundleURL);
						--loading_count;
						yield break;
					}
					var bytes = binder_.load_files[data.BundleURL];

					// The bundle is built synchronously from the loaded bytes, and each prefab is
					// read as name + ".prefab". A missing asset fails in the try and is logged and
					// skipped, and count only numbers the log lines.
					AssetBundle bundle = AssetBundle.CreateFromMemoryImmediate( bytes );

					foreach (var name in names)
					{
						if ( effect_table.Contains(name) ){ continue; }
						Debug.LogWarning( "load effect: " + count + " : " + name );
						try
						{
							Object assset = bundle.LoadAsset( name + ".prefab" );
							GameObject gameobj = assset as GameObject;
							Transform trans = gameobj.transform;
							effect_table.Add( name, trans );
							count++;
						}
						catch
						{
							Debug.LogWarning( "error load effect: " + name );
						}
					}

					// Unload(false) frees the bundle but keeps the prefabs already taken from it.
					bundle.Unload( false );
				}
				
				// loading_count is lowered on both exit paths, so is_loading returns to false.
				--loading_count;
			}
			
			protected void SetLayer(Transform in_parent, int layer)
			{
				// Stops early when the root already has the layer. Otherwise it sets every
				// descendant's layer recursively, and the root's own layer is left as is.
				if ( in_parent.gameObject.layer == layer ){
					return;
				}
				
				for (int i = 0; i < in_parent.childCount; i++) {
					Transform child_trans = in_parent.GetChild (i);
					SetLayer (child_trans, layer);
					child_trans.gameObject.layer = layer;
				}
			}

			protected virtual void OnDestroy () {
				// Clears references only; the binder is not disposed here.
				binder_ = null;
				path_datas.Clear();
				effect_table.Clear();
				path_top = null;
				effects.Clear();
				arousal_chara_material = null;
			}

		}
	}
}
