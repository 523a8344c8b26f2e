/*
 * Controls the arcana book screen: its selection panel, its card list, and the detail views it
 * exposes to other components. At start it loads every binder texture in sequence, keeping both
 * panels active but fully transparent while doing so, and then hides them. The show and hide
 * methods switch panels and update the launcher information page. IconEffect turns each icon's
 * effect on or off by its on-screen height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Academy.Common;

namespace Academy.ArcanaBook
{
    // 「Arcana」の本を実装するクラス
    public class ArcanaBook : MonoBehaviour
    {
        // アルカナが消える上端の位置(中央寄せ)
        public const float ARCANA_ICON_UP_LIMIT = 335.0f;
        // アルカナが消える下端の位置(中央寄せ)
        public const float ARCANA_ICON_BOTTOM_LIMIT = -200.0f;
        /// <summary>
        /// The selection panel, which SelectListActive shows or hides.
        /// </summary>
        [SerializeField]
        private GameObject select_arcana_object_;
        /// <summary>
        /// The arcana list panel, which ArcanaListActive shows or hides.
        /// </summary>
        [SerializeField]
        private GameObject arcana_list_object_;

        [SerializeField]
        private UITexture select_arcana_tex_;

        [SerializeField]
        private UITexture arcana_list_tex_;

        [SerializeField]
        private ListSelect list_select_;
        public ListSelect list_select
        {
            get { return list_select_; }
        }

        [SerializeField]
        private ArcanaCardList arcana_card_list_;
        public ArcanaCardList arcana_card_list
        {
            get { return arcana_card_list_; }
        }

        [SerializeField]
        private ArcanaDetileView arcana_detile_view_;
        public ArcanaDetileView arcana_detile_view
        {
            get { return arcana_detile_view_; }
        }

        [SerializeField]
        private MajorArcanaDetileView major_arcana_detile_view_;
        public MajorArcanaDetileView major_arcana_detile_view
        {
            get { return major_arcana_detile_view_; }
        }
        /// <summary>
        /// Pairs a texture tag with the binder that loads it; TextureList resolves the tag to a
        /// file name.
        /// </summary>
        [Serializable]
        private struct BinderFile
        {
            public string tag_;
            public SetBinderTexture binder_;
        }
        /// <summary>
        /// Binders load in list order, one at a time.
        /// </summary>
        [SerializeField]
        private List<BinderFile> binders_;

        #region 「MonoBehaviour」の実装

        void Start()
        {
            // Loading starts at Start, so both panels stay transparent until every texture has
            // finished.
            StartCoroutine(LoadArcanaBookTexture());
        }

        #endregion
        // アルカナの本の一括ロード
        System.Collections.IEnumerator LoadArcanaBookTexture()
        {
            // The panels are active during loading and made invisible with alpha 0, then
            // deactivated and set back to opaque.
            select_arcana_object_.SetActive(true);
            arcana_list_object_.SetActive(true);
            select_arcana_tex_.alpha = 0;
            arcana_list_tex_.alpha = 0;

            foreach (var file in binders_)
            {
                string filename = TextureList.GetFileName(file.tag_);
                // Each load is awaited before the next one starts, and Apply is called on every
                // loaded result.
                yield return StartCoroutine(file.binder_.LoadTexture(filename,
                    (p) =>
                    {
                        p.Apply();
                    }
                                                                       ));
            }

            select_arcana_object_.SetActive(false);
            arcana_list_object_.SetActive(false);
            select_arcana_tex_.alpha = 1;
            arcana_list_tex_.alpha = 1;
            // The header back-button animation is stopped only after all loading is done.
            GameSystem.header.BackButtonAnimation(false);
        }
        // 選択画面の表示、非表示の管理
        public void SelectListActive(bool active)
        {
            if(active)
            {
                // Showing the panel switches the launcher to CausativeArcana, and hiding it
                // switches back to MyRoom.
                GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.CausativeArcana, null);
            }
            else
            {
                GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.MyRoom, null);
            }
            select_arcana_object_.SetActive(active);
        }
        // アルカナリストの表示、非表示の管理
        public void ArcanaListActive(bool active)
        {
            arcana_list_object_.SetActive(active);

        }

        // アルカナアイコンのエフェクトを管理する(エフェクトを管理するアルカナアイコンのUIPanelとエフェクトを管理するアルカナアイコンのList<ArcanaIcon>をパラメータにとる)
        public void IconEffect(UIPanel arcana_ui_panel, List<ArcanaIcon> arcana_icon_list)
        {
            // A null panel or list makes the call a no-op.
            if(arcana_ui_panel == null || arcana_icon_list == null)
            {
                return;
            }
            foreach (var icon in arcana_icon_list)
            {
                // Visibility uses the panel's y plus the icon's y. Example: 100 + 250 = 350 is
                // above 335, so the effect is off. -50 + -100 = -150 lies inside the limits, so it
                // is on. Exactly 335 or -200 stays on.
                if (arcana_ui_panel.transform.localPosition.y + icon.transform.localPosition.y > ARCANA_ICON_UP_LIMIT
                    || arcana_ui_panel.transform.localPosition.y + icon.transform.localPosition.y < ARCANA_ICON_BOTTOM_LIMIT)
                {
                    icon.SetActiveWeekEffect(false);
                }
                else
                {
                    icon.SetActiveWeekEffect(true);
                }

            }

        }

        #region 「MonoBehaviour」の実装

        void OnDestroy()
        {
            if (arcana_detile_view_ != null)
            {
                // The detail view gets DestroyData before its reference is dropped; the other
                // fields are only set to null.
                arcana_detile_view_.DestroyData();
                arcana_detile_view_ = null;
            }

            select_arcana_object_ = null;
            arcana_list_object_ = null;
            list_select_ = null;
            arcana_card_list_ = null;
            major_arcana_detile_view_ = null;
            select_arcana_tex_ = null;
            arcana_list_tex_ = null;
        }

        #endregion
    } // ArcanaBook
} // Academy.ArcanaBook
