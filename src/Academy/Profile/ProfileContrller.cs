/*
 * Scene controller for the profile screen. Initialize runs the base setup and registers this
 * object with PoolCreate under its type name. It then instantiates the character detail prefab as
 * a child at unit scale and exposes it through the accessor, so the profile state machine can
 * drive it.
 */
using UnityEngine;
using API;

namespace Academy.Profile
{
    public class ProfileContrller : Common.SceneControllerBase
    {
        [SerializeField]
        private CharacterDetail.CharacterDetailController character_detail_contrller_prefab_;

        #region Accessor
        public CharacterDetail.CharacterDetailController character_detail_contrller { get; private set; }

        #endregion

        #region SceneControllerBase
        public override void Initialize()
        {
            base.Initialize();
            PoolCreate(GetType().ToString(), gameObject, true);

            // This must run before ProfileState's InitializeState, which calls Initialize on this
            // instance.
            character_detail_contrller = Instantiate(character_detail_contrller_prefab_) as CharacterDetail.CharacterDetailController;
            character_detail_contrller.transform.parent = transform;
            // Scale is reset after reparenting so the new child keeps unit scale under this
            // transform.
            character_detail_contrller.transform.localScale = Vector3.one;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void ChangeScene()
        {
            base.ChangeScene();
        }
        #endregion SceneControllerBase
    }
}
