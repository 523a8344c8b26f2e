/*
 * Drives the bookshelf scene as a chain of nested states that all use the outer BookShelfState as
 * owner. InitState loads the atlas, object pool, list and background. LoadAPI then fetches story
 * data, retrying after an error popup. Next, MainStoryState or TutorialState fills the shelf list
 * and hands over to MainState, which plays the entry fade, shows queued reward and character
 * popups, rebuilds the opened character list and finally re-enables input. Chapter data, pending
 * rewards, unlock lists and the remembered book selection are shared through
 * AppGameData.temporary.
 */
using API;
using FSM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Academy.Header;
using GameTextBank;
using Academy.UI;
using Academy.Common;
using static Academy.UI.ButtonTemplate;
using Academy.Launcher;
using CRI;

namespace Academy.BookShelf
{
  public class BookShelfState : StateMachine<BookShelfState>
  {
    /// <summary>
    /// Set to -1 before each story request and to the response code once the request succeeds or
    /// fails.
    /// </summary>
    private int story_info_api_error_code_ = -1;

    [SerializeField]
    BookShelfController controller_;
    [SerializeField]
    BookShelfList book_shelf_list;
    [SerializeField]
    Academy.Common.BadgeNum badge_num;
    [SerializeField]
    StoryReadPopup popup;
    [SerializeField]
    DecisionButton latest_part_button;
    [SerializeField]
    DecisionButton tutorial_page_button;
    [SerializeField]
    DecisionButton story_page_button;
    [SerializeField]
    SetBinderTexture background;

    /// <summary>
    /// Full type name of this class, used as the key of the controller's object pool in
    /// InitPoolAsync.
    /// </summary>
    public string PoolName { get { return GetType().ToString(); } }

    protected override void onAwake()
    {
      // Nested states reach the serialized fields through state_machine.owner, so the owner must
      // be set here before onStart enters the first state.
      SetOwner(this);
    }

    protected override void onStart()
    {
      GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.BookShelf);
      GameSystem.header.SetBackButton(BackButton);
      GameSystem.launcher.time_line.ResetAll();
      // The launcher gets one line of bookshelf timeline text for the story page; InitState later
      // calls the same method without the list.
      List<string> letter = new List<string>();
      letter.Add(GameTextList.GetTable("BookShelf", "BOOK_SHELF_TIME_LINE").text);
      GameSystem.launcher.ChangeLauncherInformation(global::Academy.Launcher.Launcher.InfomationPage.Story, letter);
      SetState<InitState>();
    }

    protected override void onUpdate()
    {
      // Per-frame hook of whichever state is current; the states here do their work in coroutines
      // and leave OnProc empty or calling the base.
      mainState.OnProc();
    }

    protected override void onRelease()
    {
      base.onRelease();
      // Moving to Story or Introduce keeps the last selected book so returning reopens the same
      // tab; any other destination resets it to (-1, -1), which LoadAPI.NextState treats as main
      // story because the chapter is not 0.
      switch( GameSystem.scene_manager.next_scene_id ) 
      {
      case (int)SceneName.Story:
      case (int)SceneName.Introduce:
        break;
      default:
        AppGameData.temporary.last_select_book_data_ = new TemporaryLastBookData( -1, -1 );
        break;
      }
      // The scroll-fix flag never survives leaving the scene, whichever tab set it.
      AppGameData.temporary.fix_book_shelf_scroll_ = false;
    }

    void BackButton(int flag)
    {
      // ResetBackButton runs only after the hide animation finishes, while the scene change is
      // requested straight away.
      GameSystem.header.BackButtonAnimation(false, () => {
        GameSystem.header.ResetBackButton();
      });
      GameSystem.scene_manager.NextScene((int)SceneName.MyRoom);
    }

    void RefreshBadge()
    {
      List<API.Chapter> chapter_list = AppGameData.temporary.story_chapter_info_list_;
      // Only chapters whose chapterDisp is not 0 are counted, so tutorial chapters never add to
      // the badge; for example, three unread episodes across main chapters show 3, and none hides
      // the badge.
      IEnumerable<Episode> story_list = chapter_list.Where(p => p.chapterDisp != 0).SelectMany(p => p.storys);
      int alert_count = story_list.Where(ep => ep.status == (int)Episode.KidokuFlag.kNotRead).Count();
      badge_num.BadgeActiveSet(alert_count > 0);
      badge_num.BadgeNumSet(alert_count);
    }

    public class InitState : StateModule
    {
      public override void OnEnter()
      {
        // All buttons stay disabled from here until MainState re-enables them at the end of its
        // popup sequence.
        GameSystem.button_controller.OutButtonFlagAll();
        state_machine.StartCoroutine( InitPoolAsync() );
        AtomAudioPlayer.PlayBGM("BGM_BOOKSHELF");
        GameSystem.launcher.ChangeLauncherInformation(global::Academy.Launcher.Launcher.InfomationPage.Story);
      }

      public override void OnProc()
      {
      }

      public override void OnExit()
      {
      }

      IEnumerator InitPoolAsync()
      {
        var owner = state_machine.owner;
        GameSystem.header.BackButtonAnimation(false);
        // Heavy loading starts only after the back button has finished hiding.
        while( GameSystem.header.BackButtonAnimaIsMove() ) { yield return null; }
        // jsonデータの読込をあとにして先に他の準備処理を進める.(重いんで、)
        yield return state_machine.StartCoroutine( owner.controller_.LoadAtlas() );
        while( GameSystem.header.BackButtonAnimaIsMove() ) { yield return 0; }

        // The pool is created only after the atlas coroutine has completed.
        owner.controller_.PoolCreate(owner.PoolName, owner.controller_.gameObject); //普通にcontrollerを呼び出し。
        owner.book_shelf_list.Initialize();

        IEnumerator load = owner.background.LoadTexture(TextureList.GetFileName("BOOKSHELF_BG"), (SetBinderTexture p) => {
          p.Apply();
        });
        yield return state_machine.StartCoroutine(load);
        // Waiting on Status as well as the load coroutine ensures the background has reached End
        // before the story request begins.
        while (owner.background.Status != SetBinderTexture.LoadStatus.End) { yield return true; }
        state_machine.SetState<LoadAPI>();
      }
    }

    public class LoadAPI : StateModule
    {
      public override void OnEnter()
      {
        GameSystem.button_controller.OutButtonFlagAll();
        StoryInfoAPI();
      }

      public override void OnExit()
      {
      }

      void StoryInfoAPI()
      {
        state_machine.owner.story_info_api_error_code_ = -1;
        GameSystem.scene_manager.ActiveLoadingIcon(true);
        // The request coroutine runs on the state machine and reports back through RequestSuccess
        // or RequestFailure below.
        API.StoryInfoAPI api = new API.StoryInfoAPI(state_machine);
        state_machine.StartCoroutine(Request<BaseAPIRequest, API.StoryList>( api ));
      }

      protected override void RequestSuccess(BaseAPIResponse in_response)
      {
        base.RequestSuccess(in_response);
        GameSystem.scene_manager.ActiveLoadingIcon(false);
        state_machine.owner.story_info_api_error_code_ = in_response.code;
        NextState();
      }

      protected override void RequestFailure(BaseAPIResponse in_response)
      {
        base.RequestFailure(in_response);
        GameSystem.scene_manager.ActiveLoadingIcon(false);
        state_machine.owner.story_info_api_error_code_ = in_response.code;
        // The screen is dimmed behind the error popup; OnCloseErrorPopup raises it again and
        // repeats the request, so a failing request loops until it succeeds.
        GameSystem.fade_controller.FadeOn(0, GameSystem.fade_controller.FadeAlpha());
        ErrorCodeList.ErrorCodePopup(in_response.code, 400, null, OnCloseErrorPopup);
      }

      void NextState()
      {
        // Chooses the tab: a remembered chapter 0 reopens the tutorial list, while any other
        // chapter (including the -1 reset value) or no data opens the main story list.
        TemporaryLastBookData v = AppGameData.temporary.last_select_book_data_;
        if (v != null) 
        {
          if (v.chapter != 0) 
          {
            state_machine.SetState<MainStoryState>();
          }
          else 
          {
            state_machine.SetState<TutorialState>();
          }
        } 
        else 
        {
          state_machine.SetState<MainStoryState>();
        }

      }

      void OnCloseErrorPopup(int f)
      {
        GameSystem.fade_controller.FadeOn(100, GameSystem.fade_controller.FadeAlpha());
        StoryInfoAPI();
      }
    }

    public class MainState : StateModule
    {
      public override void OnEnter()
      {
        state_machine.owner.book_shelf_list.InitScrollPosition();
        GameSystem.scene_manager.ActiveLoadingIcon(false); //ローディングしているかどうか
        state_machine.StartCoroutine(LoadSync());
      }

      public override void OnProc()
      {
      }

      public override void OnExit()
      {
      }

      /// <summary>
      /// Runs strictly in sequence: back button settles, fade in, back button shows, daily print
      /// ends, then the popups; each wait blocks the next step.
      /// </summary>
      IEnumerator LoadSync()
      {
        while( GameSystem.header.BackButtonAnimaIsMove() ) { yield return null; }

        GameSystem.fade_controller.FadeIn();
        while( GameSystem.fade_controller.IsFade() ) { yield return null; }

        GameSystem.header.BackButtonAnimation(true);
        while( GameSystem.header.BackButtonAnimaIsMove() ) { yield return null; }
        GameSystem.daily_print.InScene();
        while (!GameSystem.daily_print.is_end) { yield return true; }
        {
          List<API.Reward> v = AppGameData.temporary.story_chapter_reward_temp_list_;
          // Each reward gets its own popup, and the loop waits for it to close before showing the
          // next; recompleted rewards pass false and get the re-completion text without the
          // reward.
          if (v.Count > 0)
          {
            foreach (API.Reward reward in v)
            {
              BookShelfData data = new BookShelfData();
              data.chapterDisp = reward.chapter;
              data.rewardName = reward.rewardName;
              data.rewardQuantity = reward.rewardQuantity;
              data.rewardType = reward.rewardType;
              // The title is looked up with chapterDisp - 1, so chapter 3 asks for entry 2.
              data.chapterTitle = state_machine.owner.book_shelf_list.GetCapterTitle(data.chapterDisp - 1);
              state_machine.owner.popup.ReadPopupActive(data, !reward.recompleted);
              while(state_machine.owner.popup.is_active_popup) { yield return 0; }
            }
            // The list is cleared only after every popup has closed, so each reward is shown once.
            AppGameData.temporary.story_chapter_reward_temp_list_.Clear();
          }
        }

        // A popup is shown only for ids not already in the open list; that list is not updated
        // inside this loop, so the check compares against ids recorded before this pass.
        foreach (int id in AppGameData.temporary.open_character_introduce_temp_list_)
        {
          bool is_exist = AppGameData.temporary.open_character_introduce_list_.Contains(id);
          if (!is_exist)
          {
            state_machine.owner.popup.CharacterOpenActive(id);
            while (state_machine.owner.popup.is_active_popup) { yield return 0; }
          }
        }
        AppGameData.temporary.open_character_introduce_temp_list_.Clear();
        List<string> opened_character_list_ = new List<string>();
        List<API.Chapter> chapters = AppGameData.temporary.story_chapter_info_list_;

        // Rebuilds the open list from every open episode's comma-separated openCharacter ids; for
        // example, "3,5" adds 3 and 5 unless already present, and int.Parse throws on an entry
        // that is not a number.
        foreach (API.Chapter chapter in chapters)
        {
          foreach (API.Episode story in chapter.storys)
          {
            if (story.status == (int)API.Episode.OpenFlag.kOpen &&
               !string.IsNullOrEmpty(story.openCharacter))
            {
              var id_list = story.openCharacter.Split(',');
              foreach (var str_id in id_list)
              {
                int id = int.Parse(str_id);
                if (!AppGameData.temporary.open_character_introduce_list_.Contains(id))
                {
                  AppGameData.temporary.open_character_introduce_list_.Add(id);
                }
              }
            }
          }
        }
        // Keeps the ids in ascending order whatever order the chapters arrived in.
        AppGameData.temporary.open_character_introduce_list_.Sort();

        // Input is re-enabled only once the major arcana window finishes, or at once when there is
        // no alert.
        if (GameSystem.instance.major_arcana_arert.CheckAlert())
        {
          GameSystem.instance.major_arcana_arert.OpenWindow(OnEndAnimMajorArcanaArert);
        }
        else
        {
          OnEndAnimMajorArcanaArert();
        }
      }

      void OnEndAnimMajorArcanaArert()
      {
        GameSystem.button_controller.ResetButtonFlagAll();
      }
    }

    public class MainStoryState : StateModule
    {
      public override void OnEnter()
      {
        GameSystem.button_controller.OutButtonFlagAll();
        // The loading icon stays on until OnExit, which also resets the shelf position.
        GameSystem.scene_manager.ActiveLoadingIcon(true);
        state_machine.StartCoroutine(Count());
      }

      public override void OnProc()
      {
        base.OnProc();
      }

      public override void OnExit()
      {
        GameSystem.scene_manager.ActiveLoadingIcon(false);
        state_machine.owner.book_shelf_list.ResetPosition();
      }

      void TutorialPage(int flag)
      {
        // Marks the scroll position as fixed while on the tutorial tab; StoryPage clears it again.
        AppGameData.temporary.fix_book_shelf_scroll_ = true;
        GameSystem.fade_controller.FadeOut(1000, 1f, 0.3f);
        GameSystem.button_controller.OutButtonFlagAll();
        GameSystem.header.BackButtonAnimation(false);
        state_machine.SetState<TutorialState>();
      }

      IEnumerator Count()
      {
        yield return new WaitForSeconds(0.4f); // 0.4の時間はwaitで回す

        // Main story tab: the tutorial button is wired and shown, and the story button is hidden
        // with no delegate, so only the other tab can be picked.
        state_machine.owner.tutorial_page_button.SetDelegate(TutorialPage);
        state_machine.owner.story_page_button.DelegateClear();
        state_machine.owner.tutorial_page_button.gameObject.SetActive(true);
        state_machine.owner.latest_part_button.gameObject.SetActive(true);
        state_machine.owner.story_page_button.gameObject.SetActive(false);
        state_machine.owner.tutorial_page_button.OutLayer();
        state_machine.owner.latest_part_button.OutLayer();
        state_machine.owner.story_page_button.OutLayer();

        // Old entries are fully cleared before Setup refills the list.
        IEnumerator clear = state_machine.owner.book_shelf_list.Clear();
        yield return state_machine.StartCoroutine(clear);

        List<API.Chapter> chapter_list = AppGameData.temporary.story_chapter_info_list_;
        // Only chapters whose chapterDisp is not 0 are passed; the false flag selects the
        // non-tutorial setup.
        state_machine.owner.book_shelf_list.Setup(chapter_list.Where(p => p.chapterDisp != 0).ToList(), false); // mainstoryの場合

        state_machine.owner.RefreshBadge();

        // A one-second pause comes before the title is set and MainState takes over.
        yield return new WaitForSeconds(1f);
        GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.BookShelf);
        state_machine.SetState<MainState>();
      }
    }

    public class TutorialState : StateModule
    {
      public override void OnEnter()
      {
        GameSystem.button_controller.OutButtonFlagAll();
        GameSystem.scene_manager.ActiveLoadingIcon(true);
        state_machine.StartCoroutine(Count());
      }

      public override void OnProc()
      {
        base.OnProc();
      }

      public override void OnExit()
      {
        GameSystem.scene_manager.ActiveLoadingIcon(false);
        state_machine.owner.book_shelf_list.ResetPosition();
      }

      void StoryPage(int flag)
      {
        AppGameData.temporary.fix_book_shelf_scroll_ = false;
        GameSystem.fade_controller.FadeOut(1000, 1f, 0.3f);
        GameSystem.button_controller.OutButtonFlagAll();
        GameSystem.header.BackButtonAnimation(false);
        state_machine.SetState<MainStoryState>();
      }

      IEnumerator Count()
      {
        yield return new WaitForSeconds(0.4f);

        // Builds new Chapter objects that copy the tutorial chapters' fields and get a fresh
        // storys list holding the same Episode objects. The list given to Setup is therefore
        // separate from the shared chapter list, while the episodes stay shared.
        List<API.Chapter> list = new List<API.Chapter>();
        List<API.Chapter> chapter_list = AppGameData.temporary.story_chapter_info_list_;
        List<API.Chapter> tutorial_chapters = chapter_list.FindAll(p => p.chapterDisp == 0);
        foreach( API.Chapter mm in tutorial_chapters ) 
        {
          API.Chapter chapter = new API.Chapter();
          chapter.id = mm.id;
          chapter.chapterDisp = mm.chapterDisp;
          chapter.rewardType = mm.rewardType;
          chapter.chapterTitle = mm.chapterTitle;
          chapter.rewardQuantity = mm.rewardQuantity;
          chapter.storys = new List<API.Episode>();
          for (int i = 0; i < mm.storys.Count; ++i) 
          {
            chapter.storys.Add(mm.storys[i]);
          }
          list.Add(chapter);
        }
        state_machine.owner.tutorial_page_button.DelegateClear();
        // Mirror of MainStoryState: the story button is wired and shown, and the tutorial and
        // latest part buttons are hidden.
        state_machine.owner.story_page_button.SetDelegate(StoryPage);
        state_machine.owner.tutorial_page_button.gameObject.SetActive(false);
        state_machine.owner.latest_part_button.gameObject.SetActive(false);
        state_machine.owner.story_page_button.gameObject.SetActive(true);
        state_machine.owner.tutorial_page_button.OutLayer();
        state_machine.owner.latest_part_button.OutLayer();
        state_machine.owner.story_page_button.OutLayer();

        IEnumerator clear = state_machine.owner.book_shelf_list.Clear();
        yield return state_machine.StartCoroutine(clear);

        state_machine.owner.book_shelf_list.Setup(list, true);

        yield return new WaitForSeconds(1f);
        // The header title switches to Tutorial here; MainStoryState sets it back to BookShelf.
        GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.Tutorial);
        state_machine.SetState<MainState>();

      }
    }
  }
}
