/*
 * Loads the UIAtlas prefabs named in use_atlas_names_ from asset bundles while the component is
 * enabled in play mode. It keeps them in a static dictionary that GetAtlas reads from anywhere.
 * OnEnable starts a sequential load in which each atlas first gets a null placeholder, so GetAtlas
 * returns null until that atlas is ready. is_complete turns true once every configured name has
 * been counted. OnDisable detaches atlases from sprites, empties the dictionary and unloads the
 * bundles, while OnDestroy and an edit-mode wake only clear the dictionaries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Academy.Common;

namespace Academy {
    /// <summary>
    /// Scene内アトラス管理クラス
    /// </summary>
    [ExecuteInEditMode]
    public class SceneAtlasManager : MonoBehaviour {
        // アトラス名一覧
        [SerializeField] private string[] use_atlas_names_;

        // 作成しない場合の入れ物
        private List<string> atlas_name_list_;
        /// <summary>
        /// Counts one per configured name, including empty names and names already in the
        /// dictionary, so an array of three names with one duplicate still reaches 3.
        /// </summary>
        public bool is_complete { get { return (this.loaded_count_ == this.use_atlas_names_.Length); } }
        public List<string> atlas_name_list {
            get {
                if (this.atlas_name_list_ == null) {
                    this.atlas_name_list_ = new List<string>();
                    this.atlas_name_list_.AddRange(this.use_atlas_names_);
                }
                // Returns a fresh copy on each call, so callers can change it without touching the
                // cached list.
                return new List<string>(this.atlas_name_list_);
            }
        }

        // アトラスプレハブリスト
        private static Dictionary<string, UIAtlas> atlas_prefab_list_ = new Dictionary<string, UIAtlas>();
        private Dictionary<string, AssetBundle> asset_bundle_list_;

        private int loaded_count_;

        //--------------------------------------------------------------
        //  Unity コールバック
        //--------------------------------------------------------------
        private void Awake () {
            // 実行時
            if (Application.isPlaying) {
                this.loaded_count_ = 0;
                this.atlas_name_list_ = null;
                // Starting from an empty dictionary makes LoadAtlas load every configured name
                // again.
                atlas_prefab_list_.Clear();
                this.asset_bundle_list_ = new Dictionary<string, AssetBundle>();
                return;
            }

            // エディタ停止中
            atlas_prefab_list_.Clear();
        }
        private void OnDestroy () {
            if (Application.isPlaying) {
                if (this.atlas_name_list_ != null) {
                    this.atlas_name_list_.Clear();
                }
                foreach (string key in new List<string>(atlas_prefab_list_.Keys)) {
                    atlas_prefab_list_[key] = null;
                }
                atlas_prefab_list_.Clear();
                foreach (string key in new List<string>(this.asset_bundle_list_.Keys)) {
                    this.asset_bundle_list_[key] = null;
                }
                this.asset_bundle_list_.Clear();
                return;
            }

            foreach (string key in new List<string>(atlas_prefab_list_.Keys)) {
                atlas_prefab_list_[key] = null;
            }
            atlas_prefab_list_.Clear();
        }
        private void OnEnable () {            
            if (Application.isPlaying) {
                // atlaｓをload
                StartCoroutine(this.LoadAtlas());
            }
        }
        private void OnDisable () {            
            if (Application.isPlaying) {
                // Every UISprite with an atlas and a non-empty exAtlasName loses its atlas
                // reference before the bundles behind it are unloaded.
                List<UISprite> list = new List<UISprite>(UnityEngine.Object.FindObjectsOfType<UISprite>());
                List<UISprite> rlist = list.FindAll(p => p.atlas != null && p.exAtlasName != string.Empty);
                foreach(UISprite sp in rlist) {
                    sp.atlas = null;
                }

                this.loaded_count_ = 0;
                this.atlas_name_list_ = null;
                foreach (string key in new List<string>(atlas_prefab_list_.Keys)) {
                    atlas_prefab_list_[key] = null;
                }
                atlas_prefab_list_.Clear();
                foreach (string key in new List<string>(this.asset_bundle_list_.Keys)) {
                    if (this.asset_bundle_list_[key] != null) {
                        // Unload(true) also destroys the assets loaded from the bundle, including
                        // the atlas prefabs.
                        this.asset_bundle_list_[key].Unload(true);
                    }
                    this.asset_bundle_list_[key] = null;
                }
                this.asset_bundle_list_.Clear();
            }
        }
        //--------------------------------------------------------------
        //  プライベートメソッド
        //--------------------------------------------------------------
        /// <summary>
        /// アトラスロード
        /// </summary>
        private IEnumerator LoadAtlas () {
            // Every atlas comes from the same package; only the bundle path inside it changes.
            string cpk_name = "Atlas_Android.cpk";
            foreach (string atlas_name in this.use_atlas_names_) {
                // Placeholders are written before the yield, so a repeated name later in the array
                // finds the key and is counted instead of loaded twice.
                if (string.IsNullOrEmpty(atlas_name) == false && atlas_prefab_list_.ContainsKey(atlas_name) == false ) {
                    this.asset_bundle_list_[atlas_name] = null;
                    atlas_prefab_list_[atlas_name] = null;
                    yield return StartCoroutine(this.LoadAtlas(cpk_name, atlas_name));
                } else {
                    ++loaded_count_;
                }
            }
            yield return null;
        }

        private IEnumerator LoadAtlas(string cpk_name, string atlas_name) {
            // For example, an atlas named UI_Main is read from atlas/ui_main.
            string bundle_path = "atlas/" + atlas_name.ToLower();
            // Repeats the bundle load until the callback stores a non-null bundle.
            while (this.asset_bundle_list_[atlas_name] == null) {
                yield return StartCoroutine(EffectForAssetBundle.LoadAssetBundle(GameSystem.binder, this, cpk_name, bundle_path, (ab) => {
                    this.asset_bundle_list_[atlas_name] = ab;
                }));
            }
            AssetBundleRequest request_asset = this.asset_bundle_list_[atlas_name].LoadAssetAsync(atlas_name + ".prefab");
            while (!request_asset.isDone) {
                yield return null;
            }

            GameObject obj = request_asset.asset as GameObject;
            request_asset = null;
            // Replaces the null placeholder; GetAtlas returns the atlas from here on.
            atlas_prefab_list_[atlas_name] = obj.GetComponent<UIAtlas>();
            
            ++loaded_count_;
        }

        //--------------------------------------------------------------
        //  パブリックメソッド
        //--------------------------------------------------------------
        /// <summary>
        /// アトラス取得
        /// </summary>
        public static UIAtlas GetAtlas ( string key ) {
            // Null for unknown names and for atlases that are still loading.
            if (atlas_prefab_list_.ContainsKey(key)) {
                return atlas_prefab_list_[key];
            }
            return null;
        }
    }
}
