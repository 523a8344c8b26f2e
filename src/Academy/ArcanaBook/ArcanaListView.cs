/*
 * Builds a scrolling grid of arcana icons from GameSystem.arcana_manager.arcana_list, placing
 * pooled icons in rows of 14 and optionally adding a column of pooled number sprites.
 * CreateArcanaList looks up the grid, scroll view and panel components the first time they are
 * needed, then builds the icons only while none exist. DespownArcanaList returns every pooled
 * object and empties the lists, so the next CreateArcanaList builds the grid again.
 * ArcanaButtonSetDelegate and ScrollHeightSet rely on the buttons and components that
 * CreateArcanaList sets up, so they must be called after it.
 */
using System.Collections.Generic;
using UnityEngine;
using Academy.UI;
using Academy.Arcana;

namespace Academy.ArcanaBook
{
    public class ArcanaListView : MonoBehaviour
    {
        // アルカナアイコンのPrehub
        [SerializeField]
        private Transform card_icon_;

        //列の親のPrehub
        [SerializeField]
        private Transform line_object_;

        //アルカナ番号のPrehub
        [SerializeField]
        private Transform arcana_number_;

        //アルカナのオブジェクト親
        [SerializeField]
        private Transform arcana_;

        //アルカナ番号の親オブジェクト親
        [SerializeField]
        private Transform number_;

        //アルカナ列のグリッド
        //アルカナ番号目列のグリッド
        private UIGrid arcana_grid_;
        /// <summary>
        /// Filled from number_ in CreateArcanaList but not read anywhere else in this class.
        /// </summary>
        private UIGrid number_grid_;
        /// <summary>
        /// Scroll view and panel are taken from this object in CreateArcanaList; ScrollHeightSet
        /// throws if it runs before them.
        /// </summary>
        private UIScrollView scroll_view_;
        private UIPanel ui_panel_;

        /// <summary>
        /// The row currently being filled; it persists between loop iterations so that icons 1 to
        /// 13 of each block go into the row made at that block's first index.
        /// </summary>
        private Transform line_trans_;
        /// <summary>
        /// The single row that holds the number sprites. DespownArcanaList despawns it on its own
        /// because it is in none of the lists.
        /// </summary>
        private Transform num_line_trans_;

        //配置しているアルカナリスト
        private List<ArcanaData> arcana_list_ = new List<ArcanaData>();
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

        public void CreateArcanaList(bool num_create)
        {
            // Fetched only while the list is empty, so later calls keep the list taken the first
            // time; an empty manager list is fetched again on every call.
            if (arcana_list_.Count == 0)
            {
                //表示するアルカナリストを取得
                arcana_list_ = GameSystem.arcana_manager.arcana_list;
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
            if (ui_panel_ == null)
            {
                //パネルを取得
                ui_panel_ = transform.GetComponent<UIPanel>();
            }

            // Creation is skipped while icons exist; DespownArcanaList clears the icon list, so
            // despawning allows a rebuild.
            if (arcana_icon_list_.Count == 0)
            {
                //アルカナリスト作成
                ArcanaList();

                // The number column is built only with the icons, so passing true on a call where
                // icons already exist adds no numbers.
                if (num_create)
                {
                    //アルカナ列の番号作成
                    ArcanaNumber();
                }
            }
        }

        //スクロールビューを上にセット
        public void ScrollHeightSet(Vector2 clip_size)
        {
            // The clip region is centred on the panel origin with width clip_size.x and height
            // clip_size.y; the scroll view is then reset to fit the new region.
            ui_panel_.baseClipRegion = new Vector4(0.0f, 0.0f, clip_size.x, clip_size.y);
            scroll_view_.ResetPosition();
        }

        //ボタンのデリゲートを設定
        public void ArcanaButtonSetDelegate(int button_id, ButtonTemplate.DelegateFlag mathod)
        {
            // button_id is a position in creation order, which matches the index into arcana_list_
            // because CreateArcanaList adds one button per entry.
            arcana_icon_button_list_[button_id].SetDelegate(mathod);
        }

        //アルカナリスト取得
        public int GetArcanaListCount()
        {
            // Counts data entries, not spawned icons, so the value is non-zero even after
            // DespownArcanaList.
            return arcana_list_.Count;
        }

        //アルカナリスト削除
        public void DespownArcanaList()
        {
            //削除
            for (int i = 0; i < line_trans_list_.Count; i++)
            {
                // Rows, icons and numbers are returned to the system pool; the icons are children
                // of rows but are despawned separately.
                GameSystem.system_pool_manager.PoolDespown(line_trans_list_[i]);
            }
            for (int i = 0; i < arcana_trans_list_.Count; i++)
            {
                GameSystem.system_pool_manager.PoolDespown(arcana_trans_list_[i]);
            }
            for (int i = 0; i < arcana_num_list_.Count; i++)
            {
                GameSystem.system_pool_manager.PoolDespown(arcana_num_list_[i]);
            }

            // Null until ArcanaNumber has run at least once, which happens only when num_create
            // was true.
            if (num_line_trans_ != null)
            {
                GameSystem.system_pool_manager.PoolDespown(num_line_trans_);
            }

            line_trans_list_.Clear();
            arcana_trans_list_.Clear();
            arcana_num_list_.Clear();
            arcana_icon_list_.Clear();
            arcana_icon_button_list_.Clear();
            arcana_grid_list_.Clear();
        }

        //リスト作成
        private void ArcanaList()
        {
            // The root scale is forced to one before children are added, so every pooled child's
            // scale of one keeps its original size.
            gameObject.transform.localScale = Vector3.one;

            //アルカナの配置
            for (int i = 0; i < arcana_list_.Count; i++)
            {
                //14個毎に列を作り、その中にアイコンを配置
                if (i % 14 == 0)
                {
                    // A new row starts at every multiple of 14; with 30 entries rows start at 0,
                    // 14 and 28, and the last row holds 2 icons.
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
                // The entry may be null; the icon is still created and initialised, so empty slots
                // keep their place in the grid.
                icon.Initialize(arcana_list_[i], false,false);
                arcana_icon_list_.Add(icon);

                // A null entry gives the button a return_flag of -1, while a filled entry stores
                // its suit.
                var is_info_exists = arcana_list_[i] != null;
                var button = arcana_icon.GetComponent<ButtonTemplate>();

                if (is_info_exists)
                { button.return_flag = arcana_list_[i].suit; }
                else
                { button.return_flag = -1; }

                arcana_icon_button_list_.Add(button);
            }

            //アルカナ列をグリッド
            arcana_grid_.Reposition();

            //スクロールビューを一番上にセット
            scroll_view_.ResetPosition();

            //個別のアルカナ列をグリッド
            for (int i = 0; i < arcana_grid_list_.Count; i++)
            {
                // Each row lays out its own icons after the outer grid has placed the rows.
                arcana_grid_list_[i].Reposition();
            }
        }

        //アルカナ番号の作成
        private void ArcanaNumber()
        {
            // Only the list is emptied here; any number objects from an earlier build are
            // despawned by DespownArcanaList.
            arcana_num_list_.Clear();

            // The number column reuses the row prefab, but its ArcanaIconLine component sets the
            // layout instead of the row's UIGrid.
            num_line_trans_ = GameSystem.system_pool_manager.PoolObjectCreate(line_object_);
            num_line_trans_.parent = number_;
            num_line_trans_.localScale = Vector3.one;

            var num_grid = num_line_trans_.GetComponent<ArcanaIconLine>();

            //アルカナの配置
            for (int i = 0; i < arcana_list_.Count / 4; i++)
            {
                //アルカナアイコン作成
                var num_number = GameSystem.system_pool_manager.PoolObjectCreate(arcana_number_);
                num_number.parent = num_line_trans_;
                num_number.localScale = Vector3.one;

                //スプライト変更
                UISprite number_sprite = num_number.GetComponent<UISprite>();
                // The index is padded to two digits, so i = 0 selects "arcanalist_icon_number_01"
                // and i = 13 selects "arcanalist_icon_number_14".
                number_sprite.spriteName = "arcanalist_icon_number_" + string.Format("{0:D2}", i + 1);

                arcana_num_list_.Add(num_number);
            }

            // The numbers are arranged vertically with the values shown, then the column is placed
            // at the origin of number_.
            num_grid.LineGridSetting(0.0f,160.0f, UIGrid.Arrangement.Vertical, 0);
            num_line_trans_.localPosition = Vector3.zero;
        }
    }
}
