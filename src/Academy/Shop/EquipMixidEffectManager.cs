/*
 * Loads equipment-combine effect prefabs out of a packed cpk archive and hands out pooled
 * instances of them. LoadEffectCri drives the sequence: SetCRI binds the archive through binder_,
 * SetLoadBundle queues bundle and prefab pairs into path_datas, LoadEffectAll loads each queued
 * bundle through LoadCRI into effect_table, and DisposeBinder releases the binder. Create,
 * CreateSetDepht and CreateAll then spawn instances from effect_table through the scene
 * controller's pool. Despawn, AllEffectDespawn and AllEffectDestroy return those instances or
 * destroy the prefabs. loading_count, read through is_loading, is raised while either loading
 * coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Academy.Common;
using System;
using CRI;

namespace Academy.Shop
{
    /// <summary>
    /// Equipment combine effect manager.
    /// Loads effect prefabs from a cpk and creates them from the pool.
    /// </summary>
    public class EquipMixidEffectManager : MonoBehaviour
    {
        /// <summary>
        /// One bundle file and the prefab names to load from it. SetLoadBundle keeps a single entry
        /// per BundleURL, with no repeated names inside it.
        /// </summary>
        public class BundlePathData
        {
            public string BundleURL;
            public List<string> AssetNames = new List<string>();
        }

        /// <summary>
        /// Bound by SetCRI and read by LoadCRI, so every bundle load has to happen after SetCRI and
        /// before DisposeBinder.
        /// </summary>
        private CRI.BindModule binder_ = null;

        List<BundlePathData> path_datas = new List<BundlePathData>();

        // effect table key:effect name  value:effect object
        Hashtable effect_table = new Hashtable();
        /// <summary>
        /// Prefix that SetLoadBundle puts in front of every bundle name to form BundleURL, so
        /// queued paths and LoadFile keys depend on it.
        /// </summary>
        string path_top;

        int loading_count = 0;
        /// <summary>
        /// True while SetCRI or LoadCRI sits between its increment and decrement of loading_count.
        /// LoadEffectCri runs them one after another, so the count goes to 1 and back to 0 at each
        /// step.
        /// </summary>
        public bool is_loading
        {
            get
            {
                return loading_count > 0; // Check load completion
            }
        }

        /// <summary>
        /// Instances spawned by Create and CreateAll, kept so Despawn and the All methods can
        /// return them to the pool. CreateSetDepht does not add its instance here, so the caller
        /// holds that one.
        /// </summary>
        List<Transform> effects = new List<Transform>();

        public Material arousal_chara_material { get; set; }

        /// <summary>
        /// Number of prefabs registered by LoadCRI, used only in its log line.
        /// </summary>
        int count;

        /// <summary>
        /// Initialize
        /// </summary>
        public virtual void Initialize()
        {

        }

        /// <summary>
        /// LoadEffectCri
        /// </summary>
        /// <returns></returns>
        public IEnumerator LoadEffectCri()
        {

            //Load cri
            yield return GameSystem.scene_controller.StartCoroutine(SetCRI());

            //Load cri path
            SetLoadBundle("ef_synthetic_item", "ef_synthetic_item_flash"); //ef_synthetic_item_flash    
            SetLoadBundle("ef_synthetic_item", "ef_synthetic_item_slide"); //ef_synthetic_item_slide
            SetLoadBundle("ef_synthetic_item", "ef_synthetic_item_start"); //ef_synthetic_item_start

            //Load cri
            yield return GameSystem.scene_controller.StartCoroutine(LoadEffectAll());

            // Runs only after every queued bundle has loaded, because LoadCRI still reads the
            // bound binder. A later load would need SetCRI again to create a new binder.
            DisposeBinder();
        }

        public void SetLoadBundle(string bundle_name, string prefab_name)
        {
            string bundle_path = path_top + bundle_name;

            BundlePathData data = null;

            //Check duplicate
            if (path_datas.Count > 0)
            {
                // Groups prefab names by bundle path. The three calls in LoadEffectCri share
                // "ef_synthetic_item", so they end up as one BundlePathData holding three names,
                // and repeating a pair returns below without any change.
                if (path_datas.Exists(x => x.BundleURL == bundle_path))
                {
                    // Entries are only added when no match exists, so there is at most one per
                    // path and taking the first is enough.
                    data = path_datas.Where(x => x.BundleURL == bundle_path).ToList()[0];

                    //Already maintained, no additional
                    if (data.AssetNames.Exists(x => x == prefab_name))
                    {
                        return;
                    }
                }
                else
                {
                    //Not held, add
                    data = new BundlePathData();

                    data.BundleURL = bundle_path;

                    path_datas.Add(data);
                }
            }
            else
            {
                //Not held, add
                data = new BundlePathData();
                data.BundleURL = bundle_path;
                //Category data-add data
                path_datas.Add(data);
            }

            //Add
            data.AssetNames.Add(prefab_name);
        }

        /// <summary>
        /// LoadEffectAll
        /// </summary>
        /// <returns></returns>
        public IEnumerator LoadEffectAll()
        {
            // Bundles load one at a time, each waiting for the previous LoadEffect coroutine to
            // finish.
            foreach (BundlePathData data in path_datas)
            {
                yield return GameSystem.scene_controller.StartCoroutine(LoadEffect(data));
            }
        }

        /// <summary>
        /// CreateAll
        /// </summary>
        public void CreateAll()
        {
            foreach (BundlePathData data in path_datas)
            {
                foreach (string name in data.AssetNames)
                {
                    Create(name);
                }
            }
        }

        /// <summary>
        /// Create
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Transform Create(string name)
        {
            // The cached prefab serves as the pool template. The new instance is tracked in
            // effects so the despawn methods can find it later.
            Transform effect = GameSystem.scene_controller.PoolObjectCreate((Transform)effect_table[name]);
            effects.Add(effect);
            return effect;
        }

        /// <summary>
        /// Create
        /// </summary>
        public Transform CreateSetDepht(string name, int depth, int sort_order = 0)
        {
            Transform effect = GameSystem.scene_controller.PoolObjectCreate((Transform)effect_table[name]);

            // A new EffectDepthSet is added on each call, and ReSetQueue applies depth to that
            // component.
            EffectDepthSet depth_set = effect.gameObject.AddComponent<EffectDepthSet>();

            depth_set.ReSetQueue(depth);

            return effect;
        }

        /// <summary>
        /// DisposeBinder
        /// </summary>
        public void DisposeBinder()
        {
            // Resources.UnloadUnusedAssets then frees assets nothing references any more. Prefabs
            // kept in effect_table stay loaded because the table still references them.
            binder_.Dispose();
            // batch release of asset bundle reference
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Despawn
        /// </summary>
        /// <param name="effect"></param>
        public void Despawn(Transform effect)
        {
            // The instance is removed from tracking before it goes back to the pool, so
            // AllEffectDespawn will not return it a second time.
            effects.Remove(effect);
            GameSystem.scene_controller.PoolDespown(effect);
        }

        /// <summary>
        /// AllEffectDespawn
        /// </summary>
        public void AllEffectDespawn()
        {
            foreach (Transform effect in effects)
            {
                GameSystem.scene_controller.PoolDespown(effect);
            }
            // The list is cleared after the loop, because removing items inside the foreach would
            // throw on the changed list.
            effects.Clear();
        }

        /// <summary>
        /// AllEffectDestroy
        /// </summary>
        public void AllEffectDestroy()
        {
            foreach (Transform effect in effects)
            {
                GameSystem.scene_controller.PoolDespown(effect);
            }
            effects.Clear();

            // Destroys the loaded prefab objects themselves, not only the pooled instances. For a
            // name that never loaded, the Hashtable gives null and .gameObject throws; the catch
            // logs it and moves on to the next name.
            foreach (BundlePathData data in path_datas)
            {
                foreach (string name in data.AssetNames)
                {
                    try
                    {
                        Destroy(((Transform)effect_table[name]).gameObject); // Destroy effect object
                    }
                    catch
                    {
                        Debug.LogError("none effect");
                    }
                }
            }
        }

        /// <summary>
        /// LoadEffect
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected IEnumerator LoadEffect(BundlePathData data)
        {
            yield return GameSystem.scene_controller.StartCoroutine(LoadCRI(data));
        }

        /// <summary>
        /// SetCRI
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator SetCRI()
        {
            loading_count++;

            binder_ = new CRI.BindModule();

            //Load cri
            string file = "EquipMixidEffectAndroid.cpk";
            string path = CRI.BindModule.installTargetPath;

            // Binds the cpk from installTargetPath. The coroutine waits for the bind to finish
            // before the count drops.
            yield return GameSystem.scene_controller.StartCoroutine(binder_.BindCpk(GameSystem.scene_controller, path, file, false));

            loading_count--;
        }

        /// <summary>
        /// LoadCRI
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected IEnumerator LoadCRI(BundlePathData data)
        {
            loading_count++;

            List<string> names = new List<string>();

            // Keeps only names not yet in effect_table, so a bundle whose prefabs are all loaded
            // is not read again.
            foreach (string name in data.AssetNames)
            {
                try
                {
                    if (!effect_table.Contains(name))
                    {
                        names.Add(name);
                    }
                }
                catch
                {
                    Debug.LogError("error assset bundle load");
                }
            }

            if (names.Count > 0)
            {
                yield return GameSystem.scene_controller.StartCoroutine(binder_.LoadFile(GameSystem.scene_controller, data.BundleURL));

                // LoadFile leaves the bytes in load_files under the same BundleURL key.
                byte[] bytes = binder_.load_files[data.BundleURL];

                AssetBundle bundle = AssetBundle.CreateFromMemoryImmediate(bytes);

                // After this loop, Unload(false) frees the bundle data but keeps the loaded
                // prefabs alive for effect_table.
                foreach (string name in names)
                {
                    // Checked again because a name could have been registered during the LoadFile
                    // wait, for example the same prefab name under another bundle.
                    if (effect_table.Contains(name))
                    {
                        continue;
                    }

                    Debug.LogWarning("load effect: " + count + " : " + name);

                    // A missing asset makes obj null, so gameobj.transform throws. The catch logs
                    // that name, and the remaining names still load.
                    try
                    {
                        //Load the prefab object from the asset bundle
                        UnityEngine.Object obj = bundle.LoadAsset(name + ".prefab");
                        GameObject gameobj = obj as GameObject;

                        Transform trans = gameobj.transform;
                        //Register in hash
                        effect_table.Add(name, trans);
                        count++;
                        
                    }
                    catch
                    {
                        Debug.LogWarning("error load effect: " + name);
                    }
                }

                //Asset exemption
                bundle.Unload(false);
            }

            // Reached on both paths, so is_loading drops even when nothing needed loading.
            loading_count--;
        }

        protected void SetLayer(Transform in_parent, int layer)
        {
            // Stops at any transform already on layer, which leaves its whole subtree as it is.
            // Otherwise each child is recursed into first and then set. The layer of in_parent
            // itself is never changed here.
            if (in_parent.gameObject.layer == layer)
            {
                return;
            }

            for (int i = 0; i < in_parent.childCount; i++)
            {
                Transform child = in_parent.GetChild(i);
                SetLayer(child, layer);
                child.gameObject.layer = layer;
            }
        }

        /// <summary>
        /// OnDestroy
        /// </summary>
        protected virtual void OnDestroy()
        {
            // Drops references and empties the lists. Pooled instances and loaded prefabs are not
            // destroyed here.
            binder_ = null;
            path_datas.Clear();
            effect_table.Clear();
            path_top = null;
            effects.Clear();
            arousal_chara_material = null;
        }
    }
}
