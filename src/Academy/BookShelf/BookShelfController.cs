/*
 * Scene controller for the bookshelf. Initialize loads story temporary data and sets
 * tutorial_limit to 10; BookShelfList uses that limit to split chapter 0 episodes into tutorial
 * and introduce books. ChangeScene despawns all pooled objects and destroys the spawn pool.
 * OnDestroy runs Final before the base teardown.
 */
using Academy.Story;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Academy.BookShelf
{
    public class BookShelfController : Common.SceneControllerBase
    {
        [SerializeField]
        private UISlider slider_;

        private int tutorial_limit_ = 10;

        #region GetSet

        public int tutorial_limit { get { return tutorial_limit_; } }

        #endregion

        public override void Initialize()
        {
            base.Initialize();

            StoryManager.LoadStoryTempData();

            tutorial_limit_ = 10;
        }


        public override void Final()
        {
            base.Final();
        }


        public override void ChangeScene()
        {
            base.ChangeScene();

            if (spawn_pool_ != null)
            {
                AllDespown();
                // spawn_pool_ is nulled after Destroy so a repeated ChangeScene skips this block.
                Destroy(spawn_pool_);
                spawn_pool_ = null;
            }
        }


        /// <summary>
        /// Assigns an atlas by name to every UISprite found in the scene that has none, then yields
        /// once.
        /// </summary>
        public IEnumerator LoadAtlas()
        {
            List<UISprite> active_ui_sprites = new List<UISprite>(FindObjectsOfType<UISprite>());

            active_ui_sprites.FindAll(p => p.atlas == null).ForEach(ui_sprite =>
            {
                ui_sprite.SetAtlasFromName();
            });

            yield return 0;
        }

        private void Start()
        {
            Initialize();
        }

        public override void OnDestroy()
        {
            Final();
            base.OnDestroy();
        }
    }
}
