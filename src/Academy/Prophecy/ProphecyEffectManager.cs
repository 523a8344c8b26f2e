/*
 * Loads effect prefabs from a CRI cpk archive and spawns copies of them through the scene
 * controller's pool. LoadEffectCri binds the archive, registers bundle and prefab pairs with
 * SetLoadBundle, then loads each bundle through LoadCRI, which stores each prefab's Transform in
 * effect_table under the prefab name; after that it disposes the binder. Create and CreateSetDepht
 * spawn a pooled copy by name, and Despawn returns one to the pool. SetCRI has to run before
 * LoadCRI because binder_ is created there, and a name can only be spawned after it has been
 * loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Academy.Common;
using CRI;
using UnityEngine;

using Object = UnityEngine.Object;

namespace Academy.Prophecy
{
    public class ProphecyEffectManager : MonoBehaviour {

        // バインダ
        BindModule binder_;

        // パス
        string path_top;

        // ロード中
        int loading_count;

        // カウント
        int count;

        // バンドルの情報
        public class BundlePathData
        {
            /// <summary>
            /// Each entry describes one bundle path and the prefab names to load from it, so each
            /// bundle file is read only once.
            /// </summary>
            public string BundleURL;
            public List<string> AssetNames = new List<string>();
        }
        // バンドルの情報
        List<BundlePathData> path_datas = new List<BundlePathData>();

        // ロードしたエフェクトの情報
        Hashtable effect_table = new Hashtable();

        //! キャラエフェクトのマテリアルアサイン用　マネージャークラス(ProphecyEffectManager)のマテリアルが非アクティブ化されたのでここに変えておく
        public Material arousal_chara_material
        {
            get;
            set;
        }

        public virtual void Initialize()
        {

        }

        public bool is_loading
        {
            get
            {
                // loading_count goes up at the start of SetCRI and LoadCRI and down at their end,
                // so this reports whether either is still running.
                return loading_count > 0;
            }
        }

        private List<Transform> effects = new List<Transform>();

        /// <summary>
        /// 
        /// 呼ばれるメソッド 
        /// 
        /// </summary>
        public IEnumerator LoadEffectCri()
        {
            // The archive must be bound before any bundle is registered for loading, because
            // LoadCRI reads files through binder_.
            yield return GameSystem.scene_controller.StartCoroutine( SetCRI() );
            SetLoadBundle("ef_answer_flameflash", "ef_answer_flameflash");
            SetLoadBundle("ef_answer_flash", "ef_answer_flash");
            // Both ef_answer_prophecy calls end up in one bundle entry holding two prefab names.
            SetLoadBundle("ef_answer_prophecy", "ef_answer_prophecy_00");
            SetLoadBundle("ef_answer_prophecy", "ef_answer_prophecy_01");
            yield return GameSystem.scene_controller.StartCoroutine( LoadEffectAll() );
            // After this runs, loading more effects would need SetCRI again, since the binder has
            // been disposed.
            DisposeBinder();
        }

        //読み込みたいエフェクト名とプレファブ名を指定してセットしておく
        public void SetLoadBundle(string bundle_name, string prefab_name)
        {
            string bundle_path = path_top + bundle_name;
            BundlePathData path_data;
            //同じバンドルパスが既に用意されていたら
            if (path_datas.Count > 0 && path_datas.Exists(x => x.BundleURL == bundle_path))
            {
                path_data = path_datas.Where(x => x.BundleURL == bundle_path).ToList()[0];
                //同じプレファブ名が登録されていたら登録しない。
                if (path_data.AssetNames.Exists(x => x == prefab_name))
                    return;
            }
            //新たに登録
            else
            {
                path_data = new BundlePathData();
                path_data.BundleURL = bundle_path;
                path_datas.Add(path_data);
            }

            path_data.AssetNames.Add(prefab_name);
        }

        public IEnumerator LoadEffectAll()
        {
            foreach (BundlePathData data in path_datas)
            {
                // Bundles are loaded one at a time, each waiting for the one before it.
                yield return GameSystem.scene_controller.StartCoroutine(LoadEffect(data));
            }
        }

        public void CreateAll()
        {
            foreach (var data in path_datas)
            {
                foreach (var name in data.AssetNames)
                {
                    Create(name);
                }
            }
        }

        // エフェクトを生成
        public Transform Create(string name)
        {
            // A name that was never loaded gives null from the Hashtable, and that null is passed
            // on to PoolObjectCreate.
            return GameSystem.scene_controller.PoolObjectCreate((Transform)effect_table[name]);
        }

        // エフェクトを生成 深度を指定
        public Transform CreateSetDepht(string name, int depth, int sort_order = 0 )
        {
            Transform effect = GameSystem.scene_controller.PoolObjectCreate((Transform)effect_table[name]);
            // Each spawned copy gets an EffectDepthSet component, which receives the requested
            // depth.
            EffectDepthSet depth_set = effect.gameObject.AddComponent<EffectDepthSet>();
            depth_set.ReSetQueue(depth);

            return effect;
        }

        // バインダー破棄
        public void DisposeBinder()
        {
            binder_.Dispose();
            Resources.UnloadUnusedAssets();
        }

        // エフェクトを削除
        public void Despawn(Transform effect)
        {
            GameSystem.scene_controller.PoolDespown(effect);
        }

        // 生成したエフェクを全部削除
        public void AllEffectDespawn()
        {
            // Every tracked effect goes back to the pool, and the list is cleared afterwards.
            foreach (var effect in effects)
            {
                GameSystem.scene_controller.PoolDespown(effect);
            }
            effects.Clear();
        }

        public void AllEffectDestroy() {
            foreach (var effect in effects)
            {
                GameSystem.scene_controller.PoolDespown(effect);
            }
            effects.Clear();

            // Besides despawning the tracked effects, this destroys the loaded prefab objects
            // themselves, so Create will not work for those names afterwards.
            foreach(BundlePathData data in path_datas) {
                foreach(string name in data.AssetNames) {
                    try {
                        // effect_table stores Transforms, so the GameObject is taken from the
                        // Transform; the catch only logs the error.
                        Destroy( ((Transform)effect_table[name]).gameObject);
                    }catch {
                        Debug.LogError("none effect");
                    }
                }
            }
        }

        protected IEnumerator LoadEffect(BundlePathData data)
        {
            yield return GameSystem.scene_controller.StartCoroutine( LoadCRI( data ));
        }

        // CRI接続
        protected virtual IEnumerator SetCRI()
        {
            loading_count++;

            binder_ = new BindModule();
            // The cpk is bound from BindModule.installTargetPath with the asset-bundle option set
            // to false.
            string file = "ProphecyEffectAndroid.cpk";
            string path = BindModule.installTargetPath;
            //アセットバンドルはなし
            yield return GameSystem.scene_controller.StartCoroutine(binder_.BindCpk(GameSystem.scene_controller, path, file, false));
            loading_count--;
        }

        // CRIからファイル読み込んでくる
        protected IEnumerator LoadCRI(BundlePathData data)
        {
            loading_count++;

            // Only names missing from effect_table are collected, and the bundle file is read and
            // opened only if at least one name is needed.
            List<string> names = new List<string>();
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
                byte[] bytes = binder_.load_files[data.BundleURL];
                // The bundle is created synchronously from the bytes held in the binder's
                // load_files.
                AssetBundle bundle = AssetBundle.CreateFromMemoryImmediate(bytes);

                foreach (string name in names)
                {
                    // Names already in effect_table are checked again here and skipped, so a name
                    // is never added twice.
                    if (effect_table.Contains(name))
                    {
                        continue;
                    }

                    Debug.LogWarning("load effect: " + count + " : " + name);
                    try
                    {
                        // ".prefab" is appended to the name. If the asset is missing, gameobj is
                        // null and the exception is caught, so the name is logged and left out of
                        // effect_table.
                        Object obj = bundle.LoadAsset(name + ".prefab");
                        GameObject gameobj = obj as GameObject;
                        Transform trans = gameobj.transform;
                        effect_table.Add(name, trans);

                        // count goes up only for prefabs that loaded successfully; it serves as
                        // the sequence number in the log line.
                        count++;
                    }
                    catch
                    {
                        Debug.LogWarning("error load effect: " + name);
                    }
                }

                // アセットバンドルの解放
                bundle.Unload(false);
            }
            loading_count--;
        }

        /// <summary>
        /// 指定したレイヤーにトランスフォームをセット
        /// </summary>
        protected void SetLayer(Transform in_parent, int layer)
        {
            // If the parent is already on the layer, the method returns without touching its
            // children. The parent itself is never changed; each child is set after its own
            // subtree has been processed.
            if (in_parent.gameObject.layer == layer) return;
            for (int i = 0; i < in_parent.childCount; i++)
            {
                Transform child = in_parent.GetChild(i);
                this.SetLayer(child, layer);
                child.gameObject.layer = layer;
            }
        }

        //! 削除
        protected virtual void OnDestroy(){
            // Pooled effects are despawned first, then every table and reference is cleared.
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
