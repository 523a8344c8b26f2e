/*
 * Shows one book on a shelf and handles presses on it. Initialize reads a BookData and the
 * chapter, then picks the book texture, the lock, new, bookmark, flash, headline and
 * episode-number displays. Click sends a press to one of three places: an OK popup for locked or
 * unreadable books, a resume-then-restart popup pair when a bookmark exists, or the Introduce or
 * Story scene. The popup callbacks share popup_result_: the play or cancel button of the bookmark
 * popup sets it, and OnCloseExistStoryPopup then reads it. Initialize must run before Click, Clear
 * or sprite_height, because it fetches sprite_ and button_.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.Story;
using Academy.Introduce;

namespace Academy.BookShelf
{
    public class BookObject : MonoBehaviour
    {
        private const string TextBankSceneName = "BookShelf";
        /// <summary>
        /// {0:00} pads to two digits, so category 3 gives "bookshelf_book_03".
        /// </summary>
        private const string BookTexName = "bookshelf_book_{0:00}";
        /// <summary>
        /// Filled with a value from the headline tables below, e.g. 5 gives "bookshelf_bktitle_05".
        /// </summary>
        private const string HeadlineTexName = "bookshelf_bktitle_{0:00}";

        [SerializeField]
        private BookData book_data;

        [SerializeField]
        private UISprite flash_;

        [SerializeField]
        private UISprite lock_;

        [SerializeField]
        private UISprite headline_;

        [SerializeField]
        private UISprite marking_;

        [SerializeField]
        private UISprite last_book_;

        [SerializeField]
        private GameObject new_obj_;

        [SerializeField]
        private Academy.Common.SpriteNumber adv_id_;

        private UISprite sprite_ = null;
        private Academy.UI.DecisionButton button_ = null;

        /// <summary>
        /// Set by ExistStoryPlay (true), ExistStoryCancel (false), FirstStoryPlay (true) and
        /// ReadStoryCancel (false). OnCloseExistStoryPopup reads it to decide whether to offer
        /// reading from the start.
        /// </summary>
        private bool popup_result_ = false;

        // チュートリアルの見出し番号
        private int[] TutorialHeadlineNum = new int[] {
            7, 6, 5, 4, 8
        };

        // 導入話の見出し番号
        private int[] IntroduceHeadlineNum = new int[] {
            3, 3, 2, 1
        };

        public BookData data
        {
            get { return book_data; }
        }

        /// <summary>
        /// Holds the chapter's display number (chapterDisp), not its id, once Initialize runs.
        /// Bookmark checks and story selection in Click use it.
        /// </summary>
        private int chapter = 3;
        public int chapter_disp
        {
            get { return chapter; }
        }

        public float sprite_height
        {
            get { return sprite_.height; }
        }

        /// <summary>
        /// chapterId is used to look up the chapter's episode list. chapterDisp is stored, and the
        /// value 0 marks the tutorial chapter, which gets headlines instead of episode numbers.
        /// </summary>
        public void Initialize(int chapterId, int chapterDisp, BookData in_book_data)
        {
            sprite_ = GetComponent<UISprite>();
            button_ = GetComponent<Academy.UI.DecisionButton>();
            button_.OutLayer();
            book_data = in_book_data;
            chapter = chapterDisp;

            // The tutorial chapter always uses texture 07. Other chapters use the category number
            // directly as the texture index.
            if (chapterDisp == 0)
                sprite_.spriteName = string.Format(BookTexName, 7);
            else
                sprite_.spriteName = string.Format(BookTexName, in_book_data.book_category);

            button_.SetDelegate(Click);

            // ギャラリー操作で栞が外されている場合があるので栞の存在チェックを行う
            StoryExternalData eternal_data = StoryExternalData.Instance;
            // marking_ must be set before the next line, because the new badge reads marking_'s
            // active state.
            marking_.gameObject.SetActive(eternal_data.IsExistTBookmarkData(chapterDisp, book_data.adv_id));

            // The new badge shows only for an Open book with no bookmark.
            new_obj_.SetActive(in_book_data.status == BookStatus.Open && marking_.gameObject.activeSelf == false);

            lock_.gameObject.SetActive(in_book_data.status == BookStatus.None);

            if (chapterDisp == 0)
            {
                // チュートリアルでは話数表示を行わない
                adv_id_.gameObject.SetActive(false);
                last_book_.gameObject.SetActive(false);
                flash_.gameObject.SetActive(false);

                // チュートリアルの場合は本の見出し番号を割り出す
                if (in_book_data.is_introduce == true)
                {
                    // 導入話の場合
                    int idx = in_book_data.adv_id - 11;
                    // Introduce books map to headlines by adv_id minus 11. For example, adv_id 12
                    // gives idx 1, headline 3 and sprite "bookshelf_bktitle_03". An idx past the
                    // four table entries hides the headline.
                    if (idx < IntroduceHeadlineNum.Length)
                    {
                        int hline_num = IntroduceHeadlineNum[idx];
                        headline_.spriteName = string.Format(HeadlineTexName, hline_num);
                        headline_.gameObject.SetActive(true);
                    }
                    else
                    {
                        headline_.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // チュートリアルの場合
                    int idx = in_book_data.adv_id - 1;
                    // Tutorial books map by adv_id minus 1. adv_id 1 gives headline 7, adv_id 5
                    // gives headline 8, and adv_id 6 or more hides the headline.
                    if (idx < TutorialHeadlineNum.Length)
                    {
                        // チュートリアルの見出し番号が決まっている場合は、それを使用する
                        int hline_num = TutorialHeadlineNum[idx];
                        headline_.spriteName = string.Format(HeadlineTexName, hline_num);
                        headline_.gameObject.SetActive(true);
                    }
                    else
                    {
                        headline_.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // 最終話かどうか
                // 章の最後の話数のidと本棚要素のidが等しい場合は最終話と判定する
                List<API.Episode> episodeList = AppGameData.temporary.story_chapter_info_list_.Find(p => p.id == chapterId).storys;
                API.Episode lastEpisode = episodeList[episodeList.Count - 1];
                bool isLastEpisode = lastEpisode.id == in_book_data.adv_id;

                // The final episode shows the last-book marker in place of its number.
                adv_id_.gameObject.SetActive(isLastEpisode == false);
                last_book_.gameObject.SetActive(isLastEpisode);

                headline_.gameObject.SetActive(false);
                // latest_flag is set by BookShelfList.Setup only on the first Open episode found,
                // so at most one book flashes.
                flash_.gameObject.SetActive(in_book_data.status == BookStatus.Open && in_book_data.latest_flag);

                adv_id_.SetNum(in_book_data.adv_id);
                adv_id_.SetColor(Color.white);
            }
        }

        /// <summary>
        /// Called by BookShelfObject.Delete before the book goes back to the pool.
        /// </summary>
        public void Clear()
        {
            button_.DelegateClear();
        }

        public void Click(int in_button)
        {
            // 押された時にフェード中だったら抜ける
            if (GameSystem.fade_controller.IsFade())
            {
                return;
            }

            BookCategory category = (BookCategory)book_data.book_category;

            // Locked books show an OK popup. The black backdrop goes on layer 300-1, just under
            // the popup's layer 300, and NonStoryPopupEnd removes it when the popup closes.
            if (category == BookCategory.ADV_LOCK ||
                category == BookCategory.BATTLE_LOCK)
            {
                GameTextBank.TextTable text_table = GameTextBank.GameTextList.GetTable(TextBankSceneName, "BOOKSHELF_LOCK_BOOK");
                string message = text_table.text;

                // フェードのスタート
                GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack, 0, 300 - 1, 0.7f);
                GameSystem.popup_manager.SetPopup(
                    0, // POP_STORY_OK
                    new Vector2(600, 350),
                    true,
                    false,
                    message,
                    null,
                    null,
                    null,
                    true,
                    300 + 0,    // 画面に表示するのは一番上にしてほしいとの要望より変更2014.1.7
                    NonStoryPopupEnd
                );
            }
            else if (category == BookCategory.ADV_NOT_READABLE ||
                     category == BookCategory.BATTLE_NOT_READABLE)
            {
                // Same popup as the locked case, with the not-readable message.
                GameTextBank.TextTable text_table = GameTextBank.GameTextList.GetTable(TextBankSceneName, "BOOKSHELF_NOT_READABLE_BOOK");
                string message = text_table.text;

                // フェードのスタート
                GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack, 0, 300 - 1, 0.7f);
                GameSystem.popup_manager.SetPopup(
                    0, // POP_STORY_OK
                    new Vector2(600, 350),
                    true,
                    false,
                    message,
                    null,
                    null,
                    null,
                    true,
                    300 + 0,    // 画面に表示するのは一番上にしてほしいとの要望より変更2014.1.7
                    NonStoryPopupEnd
                );
            }
            else
            {
                // Pushes the button layer for every readable book, including the paths that change
                // scene directly. ReadStoryCancel pops it back if the user declines both popups.
                GameSystem.button_controller.NextLayer();

                // ギャラリー操作で栞が外されている場合があるので栞の存在チェックを行う
                StoryExternalData eternal_data = StoryExternalData.Instance;

                // With a bookmark, a two-button popup opens. ExistStoryPlay or ExistStoryCancel
                // runs first, then OnCloseExistStoryPopup runs.
                if (eternal_data.IsExistTBookmarkData(chapter, book_data.adv_id) == true)
                {
                    string message = GameTextBank.GameTextList.GetTable(TextBankSceneName, "BOOKSHELF_EXIST_BOOK").text;

                    // フェードのスタート
                    GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack, 0, 300 - 1, 0.7f);
                    GameSystem.popup_manager.SetPopup(
                        0, // POP_STORY_OK
                        new Vector2(500, 300),
                        true,
                        true,
                        message,
                        ExistStoryPlay,
                        ExistStoryCancel,
                        null,
                        false,
                        300 + 0,    // 画面に表示するのは一番上にしてほしいとの要望より変更2014.1.7
                        OnCloseExistStoryPopup
                     );
                }
                else
                {
                    if (book_data.is_introduce == true)
                    {
                        // 導入話の場合
                        CRI.AtomAudioPlayer.StopBGM();
                        int chapter_id = chapter;
                        int adv_id = book_data.adv_id;
                        // Stores the display chapter and adv_id so
                        // BookShelfList.InitScrollPosition can scroll back to this book later.
                        AppGameData.temporary.last_select_book_data_ = new TemporaryLastBookData(chapter_id, adv_id);
                        
                        // Introduce ids are adv_id minus 10, so adv_id 11 opens introduce 1.
                        int intro_id = book_data.adv_id - 10;
                        IntroduceManager.SetId(intro_id);

                        GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Introduce);
                    }
                    else
                    {
                        CRI.AtomAudioPlayer.StopBGM();
                        int chapter_id = chapter;
                        int adv_id = book_data.adv_id;
                        AppGameData.temporary.last_select_book_data_ = new TemporaryLastBookData(chapter_id, adv_id);
                        // Without a bookmark, the story starts at this book's display chapter and
                        // adv_id.
                        StoryManager.SetStoryNumber(chapter_id, adv_id);
                        GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Story);
                    }
                }
            }
        }

        void NonStoryPopupEnd(int flag)
        {
            GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
        }


        /// <summary>
        /// Resumes from StoryManager's interrupted chapter and part, not from this book, passing
        /// true as the third argument. Setting popup_result_ true stops the close callback from
        /// offering a restart.
        /// </summary>
        void ExistStoryPlay(int flag)
        {
            popup_result_ = true;

            CRI.AtomAudioPlayer.StopBGM();

            // 中断話数配下にあるブックマークのあるページから開始
            int chapter_id = StoryManager.interrupted_chapter;
            int adv_id = StoryManager.interrupted_part;
            AppGameData.temporary.last_select_book_data_ = new TemporaryLastBookData(chapter_id, adv_id);
            StoryManager.SetStoryNumber(chapter_id, adv_id, true);

            GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Story);

            // フェードのストップ
            GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
        }

        /// <summary>
        /// Setting false makes OnCloseExistStoryPopup offer the read-from-start popup next.
        /// </summary>
        void ExistStoryCancel(int flag)
        {
            popup_result_ = false;
        }


        /// <summary>
        /// Runs after the bookmark popup closes. If Play was chosen it does nothing. Otherwise it
        /// opens a second popup without a close callback, so its Play and Cancel handlers do the
        /// cleanup. The black backdrop stays on between the two popups because BackOff is not
        /// called here.
        /// </summary>
        void OnCloseExistStoryPopup(int flag)
        {
            if (popup_result_ == false)
            {
                string message = GameTextBank.GameTextList.GetTable(TextBankSceneName, "READ_ALL_OVER_AGAIN").text;

                GameSystem.popup_manager.SetPopup(
                    0, // POP_STORY_OK
                    new Vector2(500, 300),
                    true,
                    true,
                    message,
                    FirstStoryPlay,
                    ReadStoryCancel,
                    null,
                    false,
                    300 + 0
                );
            }
        }

        /// <summary>
        /// Starts this book from its beginning, with no third argument, unlike ExistStoryPlay.
        /// </summary>
        void FirstStoryPlay(int flag)
        {
            popup_result_ = true;

            CRI.AtomAudioPlayer.StopBGM();

            int chapter_id = chapter;
            int adv_id = book_data.adv_id;
            AppGameData.temporary.last_select_book_data_ = new TemporaryLastBookData(chapter_id, adv_id);
            StoryManager.SetStoryNumber(chapter_id, adv_id);

            GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Story);

            // フェードのストップ
            GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
        }

        /// <summary>
        /// Undoes both the NextLayer from Click and the backdrop, ending the popup chain.
        /// </summary>
        void ReadStoryCancel(int flag)
        {
            popup_result_ = false;
            // ボタン押下のレイヤーを戻す
            GameSystem.button_controller.BackLayer();

            // フェードのストップ
            GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
        }
    }
}
