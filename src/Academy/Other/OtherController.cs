/*
 * Drives the Other scene. Initialize starts the BGM and loading icon, creates an object pool,
 * instantiates the purchase-history and character-detail objects under this transform, and queues
 * the history object's binder texture for loading. TextureLoad is run later as a coroutine: it
 * loads the queued binder textures in list order, then the atlases. ChangeScene and OnDestroy
 * release what setup created. When the app resumes from a pause in non-release server builds, a
 * listed sub-state is sent back to the main state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.Header;
using Academy.Common;
using Academy.CharacterDetail;
using Academy.WarningText;
using Academy.CsLog;
using CRI;

namespace Academy.Other
{
    public class OtherController : SceneControllerBase
    {
        [SerializeField]
        GameObject button_list_object_;

        [SerializeField]
        OtherState state_;

        [SerializeField]
        WarningTextContrller warning_text_ctr_;

        [SerializeField]
        UITexture bg_texture_;

        [SerializeField]
        CharacterDetailController character_detail_contrller_prfab_;

        [SerializeField]
        BuyHistoryObject buy_history_object_prefab_;

        [SerializeField]
        SetBinderTexture binder_texture_;

        [SerializeField]
        CsLogController cs_log_controller_;

        [SerializeField]
        List<MoveCurveAnimation> move_animation_list_ = new List<MoveCurveAnimation>();

        /// <summary>
        /// Gets one entry in Initialize. TextureLoad loads each entry and OnDestroy clears the
        /// textures each entry names, so any entry added here is both loaded and released.
        /// </summary>
        [SerializeField]
        List<BinderTextureLoadData> binder_load_data_ = new List<BinderTextureLoadData>();

        //ポーズ処理を行うステート名のリスト
        List<string> check_state_name_list_ = new List<string>
        {
            "OfficialState",
            "ProphecyRuleState",
            "CopyrightNotationState",
            "AcceptableUsePolicyState",
        };

        public GameObject button_list_object{ get{ return button_list_object_; } }
        public List<MoveCurveAnimation> move_animation_list{ get{ return move_animation_list_; } }
        /// <summary>
        /// Copied from the serialized state_ in Initialize, so it reads null before that call.
        /// </summary>
        public OtherState state{ get; private set;}
        public WarningTextContrller warning_text_ctr{ get{ return warning_text_ctr_; } }
        public BuyHistoryObject buy_history_object{ get; private set; }
        public CharacterDetailController character_detail_contrller{ get; private set; }
        public SetBinderTexture binder_texture{ get{ return binder_texture_; } }
        public UITexture bg_texture{ get{ return bg_texture_; } }
        public CsLogController cs_log_controller{ get{ return cs_log_controller_; } }

        public override void Initialize()
        {
            base.Initialize ();
            // The pool lives until ChangeScene, which despawns everything and destroys
            // spawn_pool_.
            PoolCreate ("OtherController", gameObject);
            GameSystem.scene_manager.ActiveLoadingIcon (true);

            AtomAudioPlayer.PlayBGM ("BGM_OTHER");
            state = state_;
            
            //バインダーテクスチャ
            buy_history_object = CreateObject (buy_history_object_prefab_, transform);

            //キャラ詳細コントローラー
            character_detail_contrller = CreateObject (character_detail_contrller_prfab_, transform);
            // The new instance is initialized immediately, before anything else can use it.
            character_detail_contrller.Initialize ();

            //バインダーテクスチャの読込データをリストに追加
            BinderTextureLoadData data = new BinderTextureLoadData ();
            // This uses the history object created above, so that creation must come first.
            // Initialize must also run before TextureLoad, or the list is empty and only atlases
            // load.
            data.binder_texture_ = buy_history_object.binder_texture;
            data.texture_tag_name_ = "PARCHMENT_00";
            binder_load_data_.Add (data);

            GameSystem.header.PageTitleIdSet (Header.Header.PageTitle.Othet);
        }

        /// <summary>
        /// アトラス、テクスチャロード
        /// </summary>
        public IEnumerator TextureLoad()
        {
            foreach(var data in binder_load_data_)
            {
                // Yielding on StartCoroutine makes each texture finish loading before the next
                // starts. The callback applies the result and resizes the UITexture to
                // pixel-perfect.
                yield return StartCoroutine(
                    data.binder_texture_.LoadTexture (TextureList.GetFileName (data.texture_tag_name_), (p) => {
                        p.Apply ();
                        p.ui_tex.MakePixelPerfect ();
                    }));
            }
            // Atlases load only after every binder texture is done.
            yield return StartCoroutine (LoadAtlas ());
        }

        //画存在するUIスプライトのアトラスを設定
        public IEnumerator LoadAtlas()
        {
            // Scans every active UISprite in the scene. Only those with no atlas get
            // SetAtlasFromName, so sprites that already have an atlas keep it.
            List<UISprite> active_ui_sprites = new List<UISprite> (UnityEngine.Object.FindObjectsOfType<UISprite> ());
            List<UISprite> load_sprite_list = active_ui_sprites.FindAll (p => p.atlas == null);

            foreach (var ui_sprite in load_sprite_list)
            {
                ui_sprite.SetAtlasFromName ();
            }

            // Loads three atlas types one after another. OnDestroy destroys the same three.
            yield return StartCoroutine (GameSystem.atlas_controller.LoadTexture (AtlasController.TextureType.Battle));
            yield return StartCoroutine (GameSystem.atlas_controller.LoadTexture (AtlasController.TextureType.BattleEnd));
            yield return StartCoroutine (GameSystem.atlas_controller.LoadTexture (AtlasController.TextureType.BattleStart));
            // Waits one more frame before the coroutine ends.
            yield return 0;
        }

        /// <summary>
        /// Setting transform.parent keeps the clone's world scale, so localScale is reset to one to
        /// match the parent's scale.
        /// </summary>
        T CreateObject<T>(T prefab, Transform root) where T : MonoBehaviour
        {
            T obj = Instantiate(prefab) as T;
            obj.transform.parent = root;
            obj.transform.localScale = Vector3.one;

            return obj;
        }

        /// <summary>
        /// バインダー背景のアクティブを変更
        /// </summary>
        /// <param name="in_active">アクティブフラグ</param>
        public void ChangeBg(bool in_active)
        {
            // The texture stays active and is only made fully visible or fully transparent.
            if (in_active == true)
            {
                bg_texture_.alpha = 1f;
            } else
            {
                bg_texture_.alpha = 0f;
            }
        }

        public override void Final ()
        {
            base.Final ();
            button_list_object_ = null;
            move_animation_list_ = null;

            state_ = null;
        }

        public override void ChangeScene ()
        {
            base.ChangeScene ();

            //バインダーテクスチャの破棄
            if (buy_history_object != null)
            {
                // Set to null so a later ChangeScene skips this step.
                Destroy (buy_history_object);
                buy_history_object = null;
            }

            // Spawned objects are returned before the pool itself is destroyed just below.
            AllDespown ();
            //プールの破棄
            Destroy (spawn_pool_);
            spawn_pool_ = null;
        }

        void OnApplicationPause( bool pauseStatus )
        {
            // Pause handling runs only when the build does not connect to the kRelease server.
            if (GameConfig.ConnectReleaseServer != GameConfig.ConnectReleaseServerType.kRelease)
            {
                OtherPause( pauseStatus );
            }
        }

        void OtherPause( bool in_pause )
        {
            if(in_pause == false)
            {
                foreach (var check_state_name in check_state_name_list_)
                {
                    if (state_.mainState.state_machine.owner.current_state == check_state_name)
                    {
                        state_.SetState<OtherState.MainState>();
                        break;
                    }
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy ();

            // For each non-null entry, the mainTexture of both its texture_ and its binder
            // UITexture is set to null.
            for (int i = 0; i < binder_load_data_.Count; ++i)
            {
                if(binder_load_data_[i] != null)
                {
                    if(binder_load_data_[i].texture_ != null)
                    {
                        binder_load_data_[i].texture_.mainTexture = null;
                    }
                    
                    if(binder_load_data_[i].binder_texture_.ui_tex != null)
                    {
                        binder_load_data_[i].binder_texture_.ui_tex.mainTexture = null;
                    }
                }
            }
            
            //アトラス系破棄
            GameSystem.atlas_controller.DestroyTexture (AtlasController.TextureType.Battle);
            GameSystem.atlas_controller.DestroyTexture (AtlasController.TextureType.BattleEnd);
            GameSystem.atlas_controller.DestroyTexture (AtlasController.TextureType.BattleStart);
            
            // The header back button is set to null, so nothing from this scene stays assigned to
            // it.
            GameSystem.header.SetBackButton (null);
        }
    }
}
