/*
 * Shows a row of page dots taken from a shared PoolManager pool named PagePoint; one dot is lit
 * for the current page. Awake creates the pool if needed and registers the dot prefab before
 * calling Setup with one dot. Setup returns the old dots, spawns new ones and lights the start
 * page. A dot is lit or dimmed by swapping "on" and "off" in its sprite name, so the sprite names
 * must contain these words.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

namespace Academy {
    /// <summary>
    /// The spawned dots are children of this object, which always has a UIGrid.
    /// </summary>
    [RequireComponent(typeof(UIGrid))]
    public class PagePointController : MonoBehaviour {
        public const string PointPool = "PagePoint";
        public const string PointOn = "on";
        public const string PointOff = "off";
        [SerializeField]
        private Transform point_prefab_;
        private SpawnPool spawn_pool_;
        private List<UISprite> list_ = new List<UISprite>();
        public int default_index;
        public int page_value {
            get { return list_.Count; }
        }
        //! ŒŽZƒ|ƒCƒ“ƒ^[
        public int current_page { get; private set; }
        public int prev_page { get; private set; }

        public void Setup(int in_point_value) {
            // The old dots go back to the pool before new ones are spawned, so calling Setup again
            // does not leave stray dots.
            foreach(var point in list_) {
                spawn_pool_.Despawn(point.transform);
            }
            list_.Clear();
            for(int i = 0 ; i < in_point_value ; i++) {
                var point = spawn_pool_.Spawn(point_prefab_,transform);
                // Scale is reset to 1 because the spawned dot is a child of this transform.
                point.localScale = Vector3.one;
                list_.Add(point.GetComponent<UISprite>());
            }
            // default_index is limited to the last point, so ChangePoint stays within the list.
            var start_index = Mathf.Min(default_index, in_point_value - 1);
            current_page = start_index;
            prev_page = start_index;
            // Here prev_page and current_page are both the start index, so ChangePoint dims that
            // dot and then lights it again.
            ChangePoint(start_index);
        }

        /// <summary>
        /// Dims the dot at prev_page, moves current_page into prev_page and lights the new dot. The
        /// index must be inside the list.
        /// </summary>
        private void ChangePoint(int in_index) {
            var prev_sprite = list_[prev_page].spriteName;
            list_[prev_page].spriteName = prev_sprite.Replace(PointOn, PointOff);
            prev_page = current_page;
            var current_sprite = list_[in_index].spriteName;
            list_[in_index].spriteName = current_sprite.Replace(PointOff, PointOn);
            current_page = in_index;
        }

        private void Awake() {
            // The pool is shared by name. When it is missing, it is created on the scene
            // controller's object, so a SceneControllerBase must be in the scene.
            if(!PoolManager.Pools.TryGetValue(PointPool,out spawn_pool_)) {
                var obj = FindObjectOfType<Academy.Common.SceneControllerBase>().gameObject;
                spawn_pool_ = PoolManager.Pools.Create(PointPool, obj);
                spawn_pool_.matchPoolScale = true;
            }
            // The prefab is registered only once per pool.
            if(spawn_pool_.GetPrefabPool(point_prefab_) == null) {
                var pool = new PrefabPool(point_prefab_);
                spawn_pool_.CreatePrefabPool(pool);
            }
            Setup(1);
        }
    }
}
