/*
 * Draws one chapter shelf. BookShelfData holds the chapter's display number, id, title, the reward
 * fields it inherits, and its BookData list. Initialize sizes the shelf sprite by rows of books
 * and fills the plates and labels, with chapter 0 getting a reduced tutorial layout. It then
 * spawns one BookObject per BookData through the controller's pool into the grid. Awake must cache
 * sprite_ before Initialize, and Delete returns the books to the pool in reverse order.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using GameTextBank;
using Academy.Common;
using PathologicalGames;

namespace Academy.BookShelf
{

    [Serializable]
    public class BookShelfData : API.ItemReward
    {
        public int chapterDisp;
        public int chapterId;
        public string chapterTitle;
        public List<BookData> book_list = new List<BookData>();
    }

    public class BookShelfObject : MonoBehaviour
    {
        /// <summary>
        /// Four books per row; the height formula in Initialize uses the same literal 4.
        /// </summary>
        public const int BookShelfHorizontalMax = 4;
        private const string TextBankSceneName = "BookShelf";
        private const string TextBankChapterName = "BOOKSHELF_CHAPTER";
        private const string TextBankChapterTutorialName = "BOOKSHELF_CHAPTER_TUTORIAL";
        private const string TextBankTitleName = "BOOKSHELF_TITLE";
        private const string TextBankBonusName = "BOOKSHELF_BONUS";
        /// <summary>
        /// Shelf height is BookShelfRackSize_Min plus BookShelfRackSize per row. For example, 5
        /// books give ceil(1.25) = 2 rows and 171 + 334 = 505.
        /// </summary>
        private const int BookShelfRackSize = 167;
        private const int BookShelfRackSize_Min = 171;

        [SerializeField]
        private UIGrid book_root_;
        [SerializeField]
        private UILabel chapter_label_;
        [SerializeField]
        private UILabel title_label_;
        [SerializeField]
        private UILabel bonus_label_;
        [SerializeField]
        private UILabel quantity_label_;
        [SerializeField]
        private UISprite reward_sprite_;
        [SerializeField]
        private UISprite top_plate_sprite_;
        [SerializeField]
        private UISprite btm_plate_sprite_;
        [SerializeField]
        private BookShelfData bool_shelf_data_;

        private UISprite sprite_ = null;

        public BookShelfData bool_shelf_data
        {
            get { return bool_shelf_data_; }
        }

        public List<BookObject> book_list
        {
            // Rebuilt from the grid's children on each access, so it reflects books added or
            // removed since.
            get { return book_root_.GetChildList().ConvertAll(p => p.GetComponent<BookObject>()); }
        }

        public float sprite_height
        {
            get { return sprite_.height; }
        }

        BookShelfController controller_;

        public void Initialize(BookShelfController ctrl, Transform prefab, BookShelfData in_data)
        {
            Reposition();

            controller_ = ctrl;

            bool_shelf_data_ = in_data;
            // The row count rounds up, so an empty list gives only the 171 base height.
            int attachHeight = BookShelfRackSize_Min + (BookShelfRackSize * Mathf.CeilToInt(bool_shelf_data.book_list.Count / 4f));
            sprite_.SetDimensions(sprite_.width, attachHeight);

            // The tutorial chapter hides the reward, quantity and bottom plate, uses the raw title
            // and no chapter label, and gets a narrower top plate.
            if (in_data.chapterDisp == 0)
            {
                // チュートリアルの場合は報酬、報酬名、本の数は表示しないようにする
                bonus_label_.gameObject.SetActive(false);
                quantity_label_.gameObject.SetActive(false);
                reward_sprite_.gameObject.SetActive(false);
                btm_plate_sprite_.gameObject.SetActive(false);

                title_label_.text = in_data.chapterTitle;
                chapter_label_.text = string.Empty;
                top_plate_sprite_.spriteName = "bookshelf_plate_01";
                top_plate_sprite_.width = 276;
                top_plate_sprite_.height = 48;
            }
            else
            {
                bonus_label_.gameObject.SetActive(true);
                quantity_label_.gameObject.SetActive(true);
                // The reward icon shows only when rewardType is 1.
                reward_sprite_.gameObject.SetActive(in_data.rewardType == 1);
                btm_plate_sprite_.gameObject.SetActive(true);

                title_label_.text = string.Format(GameTextBank.GameTextList.GetTable(TextBankSceneName, TextBankTitleName).text, in_data.chapterTitle);
                chapter_label_.text = string.Format(GameTextBank.GameTextList.GetTable(TextBankSceneName, TextBankChapterName).text, in_data.chapterDisp);
                bonus_label_.text = string.Format(GameTextBank.GameTextList.GetTable(TextBankSceneName, TextBankBonusName).text, GameTextBank.GameTextList.ItemName(in_data.rewardType));
                quantity_label_.text = string.Format("{0}こ", in_data.rewardQuantity);
                top_plate_sprite_.spriteName = "bookshelf_plate_00";
                top_plate_sprite_.width = 484;
                top_plate_sprite_.height = 48;
            }

            for (int n = 0; n < bool_shelf_data.book_list.Count; ++n)
            {
                // Books are spawned and added to the grid in BookData order, each given the
                // chapter's id and display number.
                Transform book_tran = controller_.PoolObjectCreate(prefab);
                BookObject book_ob = book_tran.GetComponent<BookObject>();
                book_tran.localScale = Vector3.one;
                book_ob.Initialize(in_data.chapterId, in_data.chapterDisp, bool_shelf_data.book_list[n]);
                book_root_.AddChild(book_tran);
            }
        }
        public void Reposition()
        {
            // Called before the grid is filled and again from BookShelfList.ResetPosition; Update
            // also re-enables the grid every frame.
            book_root_.enabled = true;
        }
        public void Update()
        {
            book_root_.enabled = true;
        }

        /// <summary>
        /// Works from the last book back. It clears each book's button delegate, removes the book
        /// from the grid and despawns it, then waits until it is destroyed or inactive before the
        /// next one.
        /// </summary>
        public IEnumerator Delete()
        {
            List<Transform> book_shift_list = book_root_.GetChildList();
            for (int n = book_shift_list.Count - 1; n >= 0; --n)
            {
                BookObject book_obj = book_shift_list[n].GetComponent<BookObject>();
                book_obj.Clear();
                book_root_.RemoveChild(book_shift_list[n]);
                controller_.PoolDespown(book_shift_list[n]);
                    
                do
                {
                    yield return 0;
                }
                while (book_shift_list[n] != null && book_shift_list[n].gameObject.activeSelf == true);
            }
            book_root_.enabled = true;
        }

        void Awake()
        {
            sprite_ = this.gameObject.GetComponent<UISprite>();
        }
    }
}
