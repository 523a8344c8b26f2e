/*
 * Shows the arcana_manager entries from index 56 onward as rows of 14 pooled icons, hides some
 * columns, dims later icons and adds a column of numbers 01 to 11. CardListActive activates the
 * page, which fires OnEnable so the header back button and title are set, then builds the grid
 * once and attaches the tap delegates. A tapped icon sends its suit to the book's detail view and
 * hides the page, header and launcher. The back button only hides the page, so the icons stay
 * spawned and are reused the next time the page opens. Update passes the panel and the icons to
 * the book's IconEffect every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Academy.UI;
using Academy.Arcana;
using Academy.Header;
using Academy.Launcher;

namespace Academy.ArcanaBook
{
    public class SpMinorArcanaList : MonoBehaviour
    {
        [SerializeField]
        private ArcanaBook arcana_book_;

        [SerializeField]
        private GameObject scroll_bar_object_;

        [SerializeField]
        private GameObject back_obj_;

        [SerializeField]
        private Transform card_icon_;

        [SerializeField]
        private Transform line_object_;

        [SerializeField]
        private Transform arcana_number_;

        [SerializeField]
        private Transform arcana_;

        [SerializeField]
        private Transform number_;

        [SerializeField]
        private UIScrollView scroll_view_;

        [SerializeField]
        private UIPanel arcana_list_panel_;

        /// <summary>
        /// Taken from arcana_ and number_ on first build; number_grid_ is not read after that.
        /// </summary>
        private UIGrid arcana_grid_;
        private UIGrid number_grid_;
        /// <summary>
        /// The row currently being filled while icons are placed, and the single row holding the
        /// number sprites.
        /// </summary>
        private Transform line_trans_;
        private Transform num_line_trans_;

        //配置しているアルカナリスト
        private List<ArcanaData> arcana_data_list_ = new List<ArcanaData>();
        //列のTransform
        private List<Transform> line_trans_list_ = new List<Transform>();
        //アルカナアイコン列のTransform
        private List<Transform> arcana_trans_list_ = new List<Transform>();
        //アルカナ列番号リスト
        private List<Transform> arcana_num_list_ = new List<Transform>();
        //アルカナアイコンリスト
        private List<ArcanaIcon> arcana_icon_list_ = new List<ArcanaIcon>();
        //アルカナアイコンのボタンリスト
        private List<ButtonTemplate> arcana_icon_button_list_ = new List<ButtonTemplate>();
        //列のグリッドリスト
        private List<UIGrid> arcana_grid_list_ = new List<UIGrid>();
        /// <summary>
        /// SoorTextSet writes to indexes 0 to 3, so this list needs at least four labels.
        /// </summary>
        [SerializeField]
        private List<UILabel> soot_label_list_;

        //カードリストを表示
        public void CardListActive()
        {
            gameObject.SetActive(true);
            back_obj_.SetActive(true);
            CreateArcanaList();
            // The delegates are attached again on every opening, including openings that reuse
            // existing icons.
            ArcanaSetDelegate();

            scroll_bar_object_.SetActive(true);
        }

        /// <summary>
        /// Calls ArcanaCardSet on each icon already built; before the first build the list is empty
        /// and nothing happens.
        /// </summary>
        public void ArcanaCardReset()
        {
            for (int i = 0; i < arcana_icon_list_.Count; i++)
            {
                arcana_icon_list_[i].ArcanaCardSet();
            }
        }

        private void CreateArcanaList()
        {
            // Fetched only while empty, so later calls keep the list taken the first time.
            if (arcana_data_list_.Count == 0)
            {
                //表示するアルカナリストを取得
                arcana_data_list_ = GameSystem.arcana_manager.arcana_list;
            }

            if (arcana_grid_ == null)
            {
                //列グリッドの位置調整
                arcana_grid_ = arcana_.GetComponent<UIGrid>();
            }
            if (number_grid_ == null)
            {
                //番号グリッドの位置調整
                number_grid_ = number_.GetComponent<UIGrid>();
            }
            if (scroll_view_ == null)
            {
                //スクロールビューを取得
                scroll_view_ = transform.GetComponent<UIScrollView>();
            }
            if (arcana_list_panel_ == null)
            {
                //パネルを取得
                arcana_list_panel_ = transform.GetComponent<UIPanel>();
            }

            // The icons, numbers and label text are set up only while no icons exist; because
            // BackButton despawns nothing, this happens on the first opening only.
            if (arcana_icon_list_.Count == 0)
            {
                //アルカナリスト作成
                ArcanaIconListCreate();

                //アルカナ列の番号作成
                ArcanaNumber();
                SoorTextSet();
            }
        }

        //ボタンのデリゲートを設定
        private void ArcanaButtonSetDelegate(int button_id, ButtonTemplate.DelegateFlag mathod)
        {
            // button_id indexes the button list, which starts at data index 56, so the id is the
            // data index minus 56.
            arcana_icon_button_list_[button_id].SetDelegate(mathod);
        }

        //アルカナ用のデリゲートを設定
        private void ArcanaSetDelegate()
        {
                // With 70 entries this attaches delegates to buttons 0 to 13, one for each spawned
                // icon.
                for (int i = 56; i < arcana_data_list_.Count; i++)
                {
                    ArcanaButtonSetDelegate(i-56, ArcanaDelegate);
                }
        }

        private void ArcanaDelegate(int flag)
        {
            // A return_flag of -1 comes from a null entry, so tapping an empty slot does nothing.
            if (flag == -1) { return; }

            // The flag is the entry's suit, copied into return_flag when the icon was created.
            arcana_book_.arcana_detile_view.Initialize(flag, ListSelect.SelectArcanaType.SpMinor, arcana_book_);

            // The page, its background, the header and the launcher are all hidden while the
            // detail view is shown.
            gameObject.SetActive(false);
            back_obj_.SetActive(false);
            GameSystem.header.HeaderActiveNonDisable(false);
            GameSystem.launcher.LauncherActiveNonDisable(false);
        }

        //アルカナリスト作成
        private void ArcanaIconListCreate()
        {
            // The root scale is forced to one before children are added, so each pooled child's
            // scale of one keeps its original size.
            gameObject.transform.localScale = Vector3.one;

            //アルカナの配置
            for (int i = 56; i < arcana_data_list_.Count; i++)
            {
                //14個毎に列を作り、その中にアイコンを配置
                if (i % 14 == 0)
                {
                    line_trans_ = GameSystem.system_pool_manager.PoolObjectCreate(line_object_);
                    var grid = line_trans_.GetComponent<UIGrid>();
                    line_trans_.parent = arcana_;
                    line_trans_.localScale = Vector3.one;
                    line_trans_list_.Add(line_trans_);

                    arcana_grid_list_.Add(grid);
                }

                //アルカナアイコン作成
                var arcana_icon = GameSystem.system_pool_manager.PoolObjectCreate(card_icon_);
                arcana_icon.parent = line_trans_;
                arcana_icon.localScale = Vector3.one;
                arcana_trans_list_.Add(arcana_icon);
                ArcanaIcon icon = arcana_icon.GetComponent<ArcanaIcon>();
                icon.Initialize(arcana_data_list_[i], false, false);
                arcana_icon_list_.Add(icon);

                var is_info_exists = arcana_data_list_[i] != null;
                var button = arcana_icon.GetComponent<ButtonTemplate>();

                if (is_info_exists)
                { button.return_flag = arcana_data_list_[i].suit; }
                else
                { button.return_flag = -1; }

                // Every icon starts fully opaque; the alpha may be lowered further down.
                icon.ArcanaTextureAlpha(1.0f);

                arcana_icon_button_list_.Add(button);

                // The column is i % 14. Column 0 passes (0 % 11 == 0), and columns 11, 12 and 13
                // pass through their own modulus, while columns 1 to 10 fail all three tests; so
                // columns 0, 11, 12 and 13 are hidden.
                if ((i % 14 % 11 == 0) || (i % 14 % 12 == 0) || (i % 14 % 13 == 0))
                {
                    arcana_icon.gameObject.SetActive(false);
                }

                // Index 56 is column 0 of the first row, which was just hidden, so this icon alone
                // is shown again.
                if (i == 56)
                {
                    arcana_icon.gameObject.SetActive(true);
                }

                // From index 67 onward every icon is set to alpha 0.004, which covers every icon
                // of each later row.
                if (i >= 56 + 11)
                {
                    icon.ArcanaTextureAlpha(0.004f);
                }
            }

            //アルカナ列をグリッド
            arcana_grid_.Reposition();

            //個別のアルカナ列をグリッド
            for (int i = 0; i < arcana_grid_list_.Count; i++)
            {
                // Each row lays out its own icons after the outer grid has placed the rows; the
                // scroll view is reset only after both steps.
                arcana_grid_list_[i].Reposition();
            }

            //スクロールビューを一番上にセット
            scroll_view_.ResetPosition();

        }

        //アルカナの番号設置
        private void ArcanaNumber()
        {
            // Only the list is emptied; this method runs only on the first build, so no earlier
            // numbers are left to return.
            arcana_num_list_.Clear();

            num_line_trans_ = GameSystem.system_pool_manager.PoolObjectCreate(line_object_);
            num_line_trans_.parent = number_;
            num_line_trans_.localScale = Vector3.one;

            var num_grid = num_line_trans_.GetComponent<ArcanaIconLine>();

            //アルカナの配置
            for (int i = 0; i < 14; i++)
            {
                // The loop stops at 11, so only numbers 01 to 11 are created.
                if (i >= 11) { break; }

                //アルカナアイコン作成
                var num_number = GameSystem.system_pool_manager.PoolObjectCreate(arcana_number_);
                num_number.parent = num_line_trans_;
                num_number.localScale = Vector3.one;

                //スプライト変更
                UISprite number_sprite = num_number.GetComponent<UISprite>();
                // The index is padded to two digits: i = 0 gives "arcanalist_icon_number_01" and i
                // = 10 gives "arcanalist_icon_number_11".
                number_sprite.spriteName = "arcanalist_icon_number_" + string.Format("{0:D2}", i + 1);

                arcana_num_list_.Add(num_number);
            }

            // The numbers are arranged vertically with the values shown, and the column is placed
            // at the origin of number_.
            num_grid.LineGridSetting(0.0f,160.0f, UIGrid.Arrangement.Vertical, 0);
            num_line_trans_.localPosition = Vector3.zero;
        }

        //学祖生徒が未実装の時テキストを変える処理
        private void SoorTextSet()
        {
            // Label 0 gets fixed text and labels 1 to 3 are hidden.
            soot_label_list_[0].text = "天使";
            soot_label_list_[1].gameObject.SetActive(false);
            soot_label_list_[2].gameObject.SetActive(false);
            soot_label_list_[3].gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            // Runs on every activation, including the first one in CardListActive, so the header
            // back button always points here while the page is visible.
            GameSystem.header.SetBackButton(BackButton, 0);
            GameSystem.header.BackButtonAnimation(true);

            GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.SpMinorArcana);
        }

        //戻るボタンのデリゲート
        private void BackButton(int flag)
        {
            GameSystem.header.BackButtonAnimation(false);

            // Unlike the major arcana page, nothing is despawned here, so the icon list stays
            // filled and the next opening skips the rebuild.
            gameObject.SetActive(false);
            back_obj_.SetActive(false);
            arcana_book_.list_select.ButtonListActive(true);

            GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.ArcanaBook);
        }

        void Update()
        {
            // Runs every frame while the page is active, including before the first build, when
            // the icon list is still empty.
            arcana_book_.IconEffect(arcana_list_panel_, arcana_icon_list_);
        }

        private void OnDestroy()
        {
            // OnDestroy drops references and empties the lists, but it returns none of the pooled
            // objects.
            arcana_book_ = null;
            scroll_bar_object_ = null;
            back_obj_ = null;
            card_icon_ = null;
            line_object_ = null;
            arcana_number_ = null;
            arcana_ = null;
            number_ = null;
            scroll_view_ = null;
            arcana_list_panel_ = null;
            arcana_grid_ = null;
            number_grid_ = null;
            line_trans_ = null;
            num_line_trans_ = null;
            arcana_data_list_ = null;

            line_trans_list_.Clear();
            arcana_trans_list_.Clear();
            arcana_num_list_.Clear();
            arcana_icon_list_.Clear();
            arcana_icon_button_list_.Clear();
            arcana_grid_list_.Clear();
        }
    }
}
