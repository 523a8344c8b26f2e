/*
 * Builds and lays out the scrollable bookshelf. Initialize registers prefab pools for shelves and
 * books with the controller, so it must run before Setup. Setup turns the API chapter list into
 * BookShelfData and BookData, spawns one BookShelfObject per chapter, and records the first Open
 * episode for the latest-read button. InitScrollPosition, used after Setup, moves the slider to a
 * chosen book. Clear despawns shelves one by one as a coroutine.
 */
using Academy;
using API;
using CRI;
using GameTextBank;
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Academy.BookShelf
{
    public class BookShelfList : MonoBehaviour
    {
        /// <summary>
        /// Indexed by position in the chapter list given to Setup, and read by GetCapterTitle.
        /// </summary>
        List<string> chapter_title_ = new List<string>();

        [Serializable]
        public class StoryDebugParam
        {
            public int chapter_ = 0;
            public int story_ = 0;
        }

        /// <summary>
        /// Ticking this in the inspector sends one debug read-complete request from Update, then
        /// resets it.
        /// </summary>
        [SerializeField]
        private bool debug_open_ = false;
        [SerializeField]
        private StoryDebugParam debug_param_ = new StoryDebugParam();

        [SerializeField]
        private BookShelfController controller_;
        [SerializeField]
        private UIPanel panel_;
        [SerializeField]
        private UISlider slider_;
        [SerializeField]
        private BookShelfObject book_shelf_prefab_;
        [SerializeField]
        private BookObject book_prefab_;
        [SerializeField]
        private Academy.UI.ButtonTemplate latest_read_button_;

        private List<BookShelfObject> book_shelf_list = new List<BookShelfObject>();

        private PrefabPool book_shelf_prefab_pool_;
        private PrefabPool book_prefab_pool_;

        /// <summary>
        /// These hold 1-based positions (i+1, j+1) of the first Open episode, not ids. Both stay -1
        /// when Setup finds none.
        /// </summary>
        int latest_chapter_num_ = 0;
        int latest_story_num_ = 0;
        bool latest_check_ = false;

        public void Initialize()
        {
            book_shelf_prefab_pool_ = new PrefabPool(book_shelf_prefab_.transform);
            book_shelf_prefab_pool_.cullDespawned = true;
            book_shelf_prefab_pool_.cullAbove = 1;
            book_shelf_prefab_pool_.cullDelay = 0;
            // Shelves and books are then created through controller_.PoolObjectCreate in Setup and
            // BookShelfObject.Initialize.
            controller_.PrefabPoolCreate(book_shelf_prefab_pool_);

            book_prefab_pool_ = new PrefabPool(book_prefab_.transform);
            book_prefab_pool_.cullDespawned = true;
            book_prefab_pool_.cullAbove = 0;
            book_prefab_pool_.cullDelay = 0;
            controller_.PrefabPoolCreate(book_prefab_pool_);

            GameSystem.header.PageTitleIdSet(Academy.Header.Header.PageTitle.BookShelf);

            latest_read_button_.SetDelegate(LatestReadButton);
        }

        /// <summary>
        /// Works from the last shelf back. It waits for each shelf's Delete coroutine, which
        /// despawns its books, then despawns the shelf and waits frame by frame until it is
        /// destroyed or inactive.
        /// </summary>
        public IEnumerator Clear()
        {
            for (int i = book_shelf_list.Count - 1; i >= 0; --i)
            {
                yield return StartCoroutine(book_shelf_list[i].Delete());
                controller_.PoolDespown(book_shelf_list[i].transform);
                do
                {
                    yield return 0;
                }
                while (book_shelf_list[i] != null && book_shelf_list[i].gameObject.activeSelf == true);
            }

            book_shelf_list.Clear();

            ResetPosition();
        }

        public void Setup(List<API.Chapter> chapter_list, bool tutorial)
        {
            // flag stays true until the first Open episode across all chapters, in order. Books up
            // to and including that one are readable; later Open books are readable only if they
            // are tutorial or introduce books.
            bool flag = true;
            latest_chapter_num_ = -1;
            latest_story_num_ = -1;

            chapter_title_.Clear();

            GetComponent<UITable>().Reposition();
            for (int i = 0; i < chapter_list.Count; ++i)
            {
                Transform tran = controller_.PoolObjectCreate(book_shelf_prefab_.transform);
                tran.parent = this.transform;
                tran.localScale = Vector3.one;
                BookShelfObject ob = tran.GetComponent<BookShelfObject>();

                BookShelfData bool_shelf_data = new BookShelfData();
                bool_shelf_data.chapterId = chapter_list[i].id;
                bool_shelf_data.chapterDisp = chapter_list[i].chapterDisp;
                bool_shelf_data.chapterTitle = chapter_list[i].chapterTitle;
                bool_shelf_data.rewardName = chapter_list[i].rewardName;
                bool_shelf_data.rewardType = chapter_list[i].rewardType;
                bool_shelf_data.rewardQuantity = chapter_list[i].rewardQuantity;

                chapter_title_.Add(chapter_list[i].chapterTitle);

                for (int j = 0; j < chapter_list[i].storys.Count; ++j)
                {
                    Episode apiEpisode = chapter_list[i].storys[j];

                    BookData book_data = new BookData();
                    book_data.adv_id = apiEpisode.id;
                    book_data.status = (BookStatus)apiEpisode.status;
                    book_data.latest_flag = false;
                    // Only chapter 0 has tutorial or introduce books. With the limit 10, adv_id 10
                    // is tutorial and adv_id 11 is introduce.
                    book_data.is_tutorial = (bool_shelf_data.chapterDisp == 0) && (book_data.adv_id <= controller_.tutorial_limit) ? true : false;
                    book_data.is_introduce = (bool_shelf_data.chapterDisp == 0) && (book_data.adv_id > controller_.tutorial_limit) ? true : false;
                    // can_read is computed before flag is cleared below, so the latest Open
                    // episode itself counts as readable.
                    book_data.can_read = (flag || book_data.is_tutorial || book_data.is_introduce);

                    // Compares the raw API status with 1 and records the first such episode as the
                    // latest.
                    if (apiEpisode.status == 1 && flag)
                    {
                        flag = false;
                        book_data.latest_flag = true;
                        latest_chapter_num_ = i + 1;
                        latest_story_num_ = j + 1;
                        latest_check_ = true;
                    }

                    BookType battleType = (BookType)apiEpisode.battleFlag;

                    // The category comes from book type and status. For example, Battle with Open
                    // status and can_read false gives BATTLE_NOT_READABLE. Combinations not listed
                    // leave book_category at its default 0.
                    switch (battleType)
                    {
                        case BookType.ADV:
                            switch (book_data.status)
                            {
                                case BookStatus.None:
                                    book_data.book_category = (int)BookCategory.ADV_LOCK;
                                    break;
                                case BookStatus.Open:
                                    if (book_data.can_read)
                                        book_data.book_category = (int)BookCategory.ADV_OPEN;
                                    else
                                        book_data.book_category = (int)BookCategory.ADV_NOT_READABLE;
                                    break;
                                case BookStatus.ReadEnd:
                                    book_data.book_category = (int)BookCategory.ADV_OPEN;
                                    break;
                            }
                            break;

                        case BookType.Battle:
                            switch (book_data.status)
                            {
                                case BookStatus.None:
                                    book_data.book_category = (int)BookCategory.BATTLE_LOCK;
                                    break;
                                case BookStatus.Open:
                                    if (book_data.can_read)
                                        book_data.book_category = (int)BookCategory.BATTLE_OPEN;
                                    else
                                        book_data.book_category = (int)BookCategory.BATTLE_NOT_READABLE;
                                    break;
                                case BookStatus.ReadEnd:
                                    book_data.book_category = (int)BookCategory.BATTLE_OPEN;
                                    break;
                            }
                            break;
                    }

                    bool_shelf_data.book_list.Add(book_data);
                }
                ob.Initialize(controller_, book_prefab_.transform, bool_shelf_data);
                book_shelf_list.Add(ob);
            }

            // With no latest episode, the button gets another sprite and loses its BoxCollider.
            if (latest_chapter_num_ == -1 && latest_story_num_ == -1)
            {
                latest_read_button_.SetSprite("bookshelf_btn_02");
                Destroy(latest_read_button_.gameObject.GetComponent<BoxCollider>());
            }
            Debug.LogWarning("latest_chapter_num_ = " + latest_chapter_num_);
            Debug.LogWarning("latest_story_num_ = " + latest_story_num_);

            ResetPosition();
        }

        /// <summary>
        /// Re-enables every shelf's grid first, then lays out the table and resets the scroll view.
        /// </summary>
        public void ResetPosition()
        {
            book_shelf_list.ForEach(p =>
            {
                p.Reposition();
            });

            GetComponent<UITable>().Reposition();
            GetComponent<UIScrollView>().ResetPosition();
        }

        /// <summary>
        /// Picks the target book in three steps: the last selected book, then the first Open book
        /// on any shelf, then the last ReadEnd book on the last shelf. It then moves the slider to
        /// it. It returns at once when fix_book_shelf_scroll_ is set.
        /// </summary>
        public void InitScrollPosition()
        {
            BookObject at_target = null;
            TemporaryLastBookData last_data = AppGameData.temporary.last_select_book_data_;

            if (AppGameData.temporary.fix_book_shelf_scroll_ == true)
            {
                return;
            }

            foreach (var book_shelf in book_shelf_list)
            {
                // last_data.chapter holds a display chapter number, so it is matched against
                // chapterDisp.
                if (book_shelf.bool_shelf_data.chapterDisp == last_data.chapter)
                {
                    at_target = book_shelf.book_list.Find(p => p.data.adv_id == last_data.adv_id);

                    if (at_target != null)
                    {
                        Debug.LogFormat("Scroll prev target : {0}_{1}",at_target.chapter_disp,at_target.data.adv_id);
                        break;
                    }
                }
            }

            if (at_target == null)
            {
                book_shelf_list.ForEach(p =>
                {
                    if (at_target == null)
                    {
                        at_target = p.book_list.Find(p2 => p2.data.status == BookStatus.Open);
                    }
                });

                if (at_target != null)
                {
                    Debug.LogFormat("Scroll first not read : {0}_{1}",at_target.chapter_disp,at_target.data.adv_id);
                }
            }

            if (at_target == null)
            {
                // Assumes at least one shelf exists when neither earlier search found a book.
                at_target = book_shelf_list[book_shelf_list.Count - 1].book_list.FindLast(p => p.data.status == BookStatus.ReadEnd);

                if (at_target != null)
                {
                    Debug.LogFormat("Scroll last readed : {0}_{1}",at_target.chapter_disp,at_target.data.adv_id);
                }
            }

            // The scrollable height is the sum of the shelf heights minus the panel's clip height.
            // The target y is the book's local y plus its grid's and shelf's y, plus its height.
            // For example, shelves totalling 3000 with a 1000 panel give 2000, and a target y of
            // -500 gives a slider value of 0.25.
            if (at_target != null)
            {
                float all_height = 0f;
                // ConvertAll is used here only for its summing side effect.
                book_shelf_list.ConvertAll(p => all_height += p.sprite_height);
                float panel_height = panel_.baseClipRegion.w;
                all_height -= panel_height;
                float target_y = 0f;
                target_y += at_target.transform.localPosition.y;
                target_y += at_target.transform.parent.localPosition.y;
                target_y += at_target.transform.parent.parent.localPosition.y;
                target_y += at_target.sprite_height;

                float pos_parcent = Mathf.Max(Mathf.Abs(target_y) / all_height, 0);
                slider_.value = pos_parcent;
            }
        }

        /// <summary>
        /// capter_num is a zero-based index in Setup's chapter order.
        /// </summary>
        public string GetCapterTitle(int capter_num)
        {
            return chapter_title_[capter_num];
        }

        /// <summary>
        /// Clears its own delegate first, then passes the 1-based chapter and story positions saved
        /// by Setup.
        /// </summary>
        private void LatestReadButton(int flag)
        {
            latest_read_button_.SetDelegate(null);
			Story.StoryManager.SetStoryNumber(latest_chapter_num_, latest_story_num_);
			GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Story);
        }

        // デバック
        void Update()
        {
            if (debug_open_)
            {
                debug_open_ = false;

                StartCoroutine(DebugApiStoryOpen());
            }
        }

        // 初期化
        void OnDisable()
        {
            // Drops the prefab, button and pool references and empties both lists.
            book_shelf_prefab_ = null;
            book_prefab_ = null;
            latest_read_button_ = null;
            book_shelf_prefab_pool_ = null;
            book_prefab_pool_ = null;

            chapter_title_.Clear();
            book_shelf_list.Clear();
        }

        /// <summary>
        /// Posts debug_param_'s chapter and story to StoreReadCompleteAPI and waits for the request
        /// to finish.
        /// </summary>
        IEnumerator DebugApiStoryOpen()
        {
            API.StoreReadCompleteAPI api = new API.StoreReadCompleteAPI(this);
            API.StoreReadCompleteAPI.PostData param = new API.StoreReadCompleteAPI.PostData();
            param.chapter = debug_param_.chapter_;
            param.story = debug_param_.story_;
            api.SetPostParam(param);
            yield return StartCoroutine(api.RequestToPost());
            api = null;
        }
    }
}
