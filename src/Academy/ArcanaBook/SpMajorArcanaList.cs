/*
 * Shows a fixed page of 22 major arcana icons, each taken from the scene controller's pool and
 * given a new, empty BigArcanaData and its index. CardListActive activates the page, which fires
 * OnEnable so the header back button and page title are set, then builds the icons. The back
 * button reverses this: it despawns the icons, hides the page, shows the list selection buttons
 * again and restores the ArcanaBook title.
 */
using Academy.ArcanaBook;
using Academy.Header;
using Academy.UI;
using System.Collections.Generic;
using UnityEngine;

namespace Academy.ArcanaBook
{
    public class SpMajorArcanaList : MonoBehaviour
    {
        [SerializeField]
        private Transform arcana_icon_;

        [SerializeField]
        private ArcanaBook arcana_book_;

        [SerializeField]
        private GameObject back_obj_;

        [SerializeField]
        private UIScrollView arcana_scroll_view_;

        [SerializeField]
        private UIGrid arcana_list_grid_;

        [SerializeField]
        private Transform arcana_list_trans_;

        /// <summary>
        /// Icons from the last build. They are despawned on back, and the list is emptied at the
        /// start of the next build.
        /// </summary>
        private List<Transform> arcana_trans_list_ = new List<Transform>();

        //カードリストを表示
        public void CardListActive()
        {
            gameObject.SetActive(true);
            back_obj_.SetActive(true);
            ArcanaIconListCreate();
        }

        private void OnEnable()
        {
            // The header's back button now calls this page's BackButton; OnEnable runs on each
            // activation, before CardListActive builds the icons.
            GameSystem.header.SetBackButton(BackButton, 0);
            GameSystem.header.BackButtonAnimation(true);

            GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.SpMajorArcana);
        }

        private void BackButton(int flag)
        {
            GameSystem.header.BackButtonAnimation(false);

            ArcanaIconListDespown();

            gameObject.SetActive(false);
            back_obj_.SetActive(false);
            arcana_book_.list_select.ButtonListActive(true);

            GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.ArcanaBook);
        }

        private void ArcanaIconListCreate()
        {
            arcana_trans_list_.Clear();

            // The count of 22 is fixed, and the loop index becomes the icon's number passed to
            // Initialize.
            for (int i = 0; i < 22; i++)
            {
                var arcana_icon = GameSystem.scene_controller.PoolObjectCreate(arcana_icon_);
                arcana_icon.parent = arcana_list_trans_;
                arcana_icon.localScale = Vector3.one;

                // Switching the pooled icon off and back on makes its OnEnable run even if the
                // pool returned it already active.
                arcana_icon.gameObject.SetActive(false);
                arcana_icon.gameObject.SetActive(true);
                arcana_trans_list_.Add(arcana_icon);

                MajorArcanaIcon major_arcana_icon = arcana_icon.GetComponent<MajorArcanaIcon>();
                // Each icon gets a newly created BigArcanaData rather than data fetched from a
                // manager.
                API.BigArcanaData arcana_data = new API.BigArcanaData();

                major_arcana_icon.Initialize(arcana_data, i, 1);
            }

            // The grid is laid out before the scroll view is reset, so the reset uses the final
            // size of the content.
            arcana_list_grid_.Reposition();
            arcana_scroll_view_.ResetPosition();
        }

        private void ArcanaIconListDespown()
        {
            // The list is not cleared here, but ArcanaIconListCreate clears it before it adds new
            // icons.
            for (int i = 0; i < arcana_trans_list_.Count; i++)
            {
                GameSystem.scene_controller.PoolDespown(arcana_trans_list_[i]);
            }
        }

        private void OnDestroy()
        {
            // OnDestroy only drops the serialized references; it despawns nothing.
            arcana_icon_ = null;
            arcana_book_ = null;
            back_obj_ = null;
            arcana_scroll_view_ = null;
            arcana_list_grid_ = null;
            arcana_list_trans_ = null;
        }
    }
}
