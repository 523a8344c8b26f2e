/*
 * Front controller for the arcana mix screens. ArcanaMixedStart and ArcanaRankUpStart push a
 * button layer, show the black background, set every listed panel to the given depth and hand off
 * to the mix or rank-up production. They pass this object along so the productions can reach the
 * shared ArcanaEvpUp, the background and the depth setters. The black background also serves as
 * the busy marker: ArcanaMixidEndCheck reports a production as running for as long as it is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.UI;
using Academy.Summon;

namespace Academy.ArcanaMixed
{
    public class ArcanaMixedControl : MonoBehaviour
    {
        /*フィールド変数*/

        [SerializeField]
        private ArcanaEvpUp arcana_evp_up_;
        [SerializeField]
        private ArcanaMixidProduction mixid_production_;
        [SerializeField]
        private ArcanaRankUpProduction rankup_production_;
        [SerializeField]
        private ArcanaViewBase arcana_data_view_;
        [SerializeField]
        private List<UIPanel> panel_;
        [SerializeField]
        private UIPanel arcana_panel_;
        [SerializeField]
        private GameObject back_object_;
        [SerializeField]
        private Transform suit_obj_;
        [SerializeField]
        private Academy.Common.EffectDepthSet back_flash_depth_;
        /*プロパティ*/
        
        public ArcanaEvpUp arcana_evp_up
        {
            // Exposes the shared gain bar so the mix production can start it and read its flags.
            get { return arcana_evp_up_; }
        }

        /*関数*/

        //変化スタート
        public void ArcanaMixedStart(int arcana_id, List<int> mixid_arcana_id_list, UserSummonArcanaData result_arcana_data, int panel_depth = 10, ButtonTemplate.DelegateFlag method = null)
        {
            // Each start pushes a button layer; the mix production pops it with BackLayer before
            // handing over or finishing.
            GameSystem.button_controller.NextLayer();

            back_flash_depth_.ReSetSortingOrder(1);

            BlackBackActive(true);

            // panel_depth defaults to 10; the mix production keeps it for the rank-up hand-off and
            // its effect depths.
            for (int i = 0; i < panel_.Count; ++i)
            {
                panel_[i].depth = panel_depth;
            }

            arcana_data_view_.ArcanaViewPanelDepth(panel_depth, 1);

            mixid_production_.ArcanaMixidStart(this, arcana_id, mixid_arcana_id_list, result_arcana_data, panel_depth, method);
        }

        public void SetArcanaPanelDepth(int panel_depth)
        {
            arcana_panel_.depth = panel_depth;
        }

        public void SetArcanaViewPanelDepth(int panel_depth)
        {
            arcana_data_view_.ArcanaViewPanelDepth(panel_depth, 1);
        }

        public void ArcanaMixidTextureDestroy()
        {
            mixid_production_.ArcanaTextureDestroy();
        }

        public void ArcanaRankUpStart(int arcana_id, int panel_depth = 10, ButtonTemplate.DelegateFlag method = null)
        {
            GameSystem.button_controller.NextLayer();

            BlackBackActive(true);

            for (int i = 0; i < panel_.Count; ++i)
            {
                panel_[i].depth = panel_depth;
            }
            rankup_production_.ArcanaRankUpStart(this, arcana_id, method);
        }

        public void BlackBackActive(bool active)
        {
            back_object_.SetActive(active);
        }

        //黒背景が表示されていたら演出中　されていなかったら終了
        public bool ArcanaMixidEndCheck()
        {
            return back_object_.activeSelf;
        }

        public void SetSuitPosition(Vector3 pos)
        {
            suit_obj_.localPosition = pos;
        }
    }
}
