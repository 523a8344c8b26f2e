/*
 * Sets up the summon scene by spawning its views from serialized prefab transforms through the
 * scene controller's pools. It keeps each view's component behind a read-only property. Initialize
 * spawns five views but not the type selector, which needs a separate CreateTypeSelectPrefab call.
 * That call must come before SummonReset or DespownSummonPrefab, since both use
 * summon_type_select_. DespownSummonPrefab stops the effect view's effects and returns all six
 * views to their pools. After spawning, Initialize also assigns atlases to any scene sprites that
 * lack one.
 */
using UnityEngine;
using Academy.Common;
using Academy.UI;

namespace Academy.Summon
{
    public class SummonManager : ManagerBase<SummonController>
    {
        /// <summary>
        /// Table name for the scene's text lookups, the same "Summon" table the rate popups read.
        /// </summary>
        private const string TextBankSceneName_ = "Summon";

        [SerializeField]
        private Transform summon_type_select_trans_;
        [SerializeField]
        private Transform summon_maeseille_popup_trasn_;
        [SerializeField]
        private Transform summon_effect_trans_;
        [SerializeField]
        private Transform summon_arcana_data_trans_;
        [SerializeField]
        private Transform summon_list_view_trans_;
        [SerializeField]
        private Transform arcana_mixid_trans_;
        [SerializeField]
        private SummonProbabilityPop probability_pop_;

        private SummonTypeSelect summon_type_select_;
        public SummonTypeSelect summon_type_select { get { return this.summon_type_select_; } }

        private SummonMarseillePopup summon_marseille_popup_;
        public SummonMarseillePopup summon_marseille_popup { get { return this.summon_marseille_popup_; } }

        private SummonEffectView summon_effect_view_;
        public SummonEffectView summon_effect_view { get { return this.summon_effect_view_; } }

        private SummonArcanaDataSet summon_arcana_data_;
        public SummonArcanaDataSet summon_arcana_data { get { return this.summon_arcana_data_; } }

        private SummonArcanaListView summon_list_view_;
        public SummonArcanaListView summon_list_view { get { return this.summon_list_view_; } }

        private Academy.ArcanaMixed.ArcanaMixedControl arcana_mixid_;
        public Academy.ArcanaMixed.ArcanaMixedControl arcana_mixid { get { return this.arcana_mixid_; } }

        public string TextBankSceneName { get { return TextBankSceneName_; } }

        private API.GachaList gacha_list_api_data_ = new API.GachaList();
        /// <summary>
        /// Starts as an empty GachaList, so it is non-null until a caller assigns null.
        /// </summary>
        public API.GachaList gacha_list_api_data { get { return this.gacha_list_api_data_; } set { this.gacha_list_api_data_ = value; } }

        public SummonProbabilityPop probability_pop { get { return this.probability_pop_; } }

        public override void Initialize(SummonController controller)
        {
            // Runs first, because the later steps use transform_ and scene_controller_, which this
            // class never assigns.
            base.Initialize(controller);

            this.transform_.localScale = Vector3.one;

            CreateMaeseillePrefab();
            CreateSummonEffectPrefab();
            CreateSummonArcanaDataPrefab();
            CreateSummonArcanaListPrefab();
            CreateArcanaMixidPrefab();

            // FindObjectsOfType returns only active objects. Running this after the views are
            // spawned covers their sprites too, and each sprite with a null atlas resolves one
            // from its name.
            var list =
                new System.Collections.Generic.List<UISprite>(FindObjectsOfType<UISprite>());
            foreach (var item in list.FindAll(
                delegate (UISprite p)
                    { return p.atlas == null; }
                )) { item.SetAtlasFromName(); }

        }

        public void DespownSummonPrefab()
        {
            // The effect view clears its effects before its transform goes back to the pool.
            this.summon_effect_view_.EffectDespown();

            // Throws if CreateTypeSelectPrefab was never called, since summon_type_select_ is then
            // null.
            scene_controller_.PoolDespown(this.summon_type_select_.transform);
            scene_controller_.PoolDespown(this.summon_marseille_popup_.transform);
            scene_controller_.PoolDespown(this.summon_effect_view_.transform);
            scene_controller_.PoolDespown(this.summon_arcana_data_.transform);
            scene_controller_.PoolDespown(this.summon_list_view_.transform);
            scene_controller_.PoolDespown(this.arcana_mixid_.transform);
        }

        public void SummonReset()
        {
            // Shows the type selector again and resets the Marseille popup.
            this.summon_type_select.TypeSelectActive(true);
            this.summon_marseille_popup.MarseillePopupReset();
        }

        public void CreateTypeSelectPrefab()
        {
            // Each create method follows the same steps: register a pool for the prefab, spawn one
            // instance, and take its component. Most then pass this manager to the view's
            // Initialize.
            PathologicalGames.PrefabPool new_pool = new PathologicalGames.PrefabPool(this.summon_type_select_trans_);
            scene_controller_.PrefabPoolCreate(new_pool);

            this.summon_type_select_ = scene_controller_.PoolObjectCreate(this.summon_type_select_trans_).GetComponent<SummonTypeSelect>();
            this.summon_type_select_.Initialize(this);
        }
        private void CreateMaeseillePrefab()
        {
            PathologicalGames.PrefabPool new_pool = new PathologicalGames.PrefabPool(this.summon_maeseille_popup_trasn_);
            scene_controller_.PrefabPoolCreate(new_pool);

            this.summon_marseille_popup_ = scene_controller_.PoolObjectCreate(this.summon_maeseille_popup_trasn_).GetComponent<SummonMarseillePopup>();
            this.summon_marseille_popup_.Initialize(this);
        }
        private void CreateSummonEffectPrefab()
        {
            PathologicalGames.PrefabPool new_pool = new PathologicalGames.PrefabPool(this.summon_effect_trans_);
            scene_controller_.PrefabPoolCreate(new_pool);

            this.summon_effect_view_ = scene_controller_.PoolObjectCreate(this.summon_effect_trans_).GetComponent<SummonEffectView>();
            this.summon_effect_view_.Initialize(this);
        }
        private void CreateSummonArcanaDataPrefab()
        {
            PathologicalGames.PrefabPool new_pool = new PathologicalGames.PrefabPool(this.summon_arcana_data_trans_);
            scene_controller_.PrefabPoolCreate(new_pool);

            // This view gets no Initialize call here.
            this.summon_arcana_data_ = scene_controller_.PoolObjectCreate(this.summon_arcana_data_trans_).GetComponent<SummonArcanaDataSet>();
        }
        private void CreateSummonArcanaListPrefab()
        {
            PathologicalGames.PrefabPool new_pool = new PathologicalGames.PrefabPool(this.summon_list_view_trans_);
            scene_controller_.PrefabPoolCreate(new_pool);

            this.summon_list_view_ = scene_controller_.PoolObjectCreate(this.summon_list_view_trans_).GetComponent<SummonArcanaListView>();
            this.summon_list_view_.Initialize(this);
        }
        private void CreateArcanaMixidPrefab()
        {
            PathologicalGames.PrefabPool new_pool = new PathologicalGames.PrefabPool(this.arcana_mixid_trans_);
            scene_controller_.PrefabPoolCreate(new_pool);

            this.arcana_mixid_ = scene_controller_.PoolObjectCreate(this.arcana_mixid_trans_).GetComponent<Academy.ArcanaMixed.ArcanaMixedControl>();
            // The spawned instance's scale is forced to one after it comes from the pool.
            this.arcana_mixid_.gameObject.transform.localScale = Vector3.one;
        }
    }
}
