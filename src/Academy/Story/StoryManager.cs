/*
 * Coordinates a story scene's entry and exit. Static fields set by the calling scene choose the
 * chapter, part, prologue or event mode and the return scenes; the instance reads episode info and
 * restores or saves resume data through StoryExternalData. SetupCoroutine fetches story info when
 * a normal chapter and part are set. SetupStoryContinue then restores the saved position, sound
 * and choices when resuming from the title or returning from a battle, and clears the saved data
 * afterwards. SaveInterrupted writes the current text index, playing sound and scenario version so
 * a later entry can continue, and DeleteAllStoryResouceData removes downloaded story files and
 * save files.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Academy.Common;
using Academy.UI;

namespace Academy.Story
{
	/// <summary>ストーリー管理クラス</summary>
	public class StoryManager : BaseClass.StoryManagerBase
	{
		/// <summary>ストーリーコントロール</summary>
		private StoryController scene_controller_ = null;
		/// <summary>ストーリー情報</summary>
		private API.Episode api_episode_data_ = null;

		/// <summary>選択肢の結果</summary>
		private List<int> select_list_ = null;
		/// <summary>入力情報</summary>
		private List<InputText> input_list_ = null;
		/// <summary>再開時の読み込み位置</summary>
		private int continue_text_index_ = 0;
		/// <summary>比較分岐結果</summary>
		private int continue_choice_index_ = 0;
		/// <summary>入力結果</summary>
		private int continue_input_index_ = 0;

		#region Member

		/// <summary>選択肢の結果</summary>
		public List<int> select_list { get { return select_list_; } }
		/// <summary>入力情報</summary>
		public List<InputText> input_list { get { return input_list_; } }
		/// <summary>再開時の読み込み位置</summary>
		public int continue_text_index { get { return continue_text_index_; } set { continue_text_index_ = value; } }
		/// <summary>比較分岐結果</summary>
		public int continue_choice_index { get { return continue_choice_index_; } set { continue_choice_index_ = value; } }
		/// <summary>入力結果</summary>
		public int continue_input_index { get { return continue_input_index_; } set { continue_input_index_ = value; } }
		/// <summary>途中から再開しているかどうか</summary>
		public override bool is_continue_skipping { get { return continue_text_index_ > 0; } }

		/// <summary>ストーリー情報</summary>
		public API.Episode api_episode_data { get { return api_episode_data_; } }

		#endregion

		#region Static Member

		/// <summary>章番号</summary>
		private static int story_chapter_ = -1;
		/// <summary>話番号</summary>
		private static int story_part_ = -1;

		/// <summary>完了時の戻り先シーン</summary>
		private static int return_complete_ = -1;
		/// <summary>中断時の戻り先シーン</summary>
		private static int return_interrupt_ = -1;

		/// <summary>イベントストーリー</summary>
		private const int event_chapter_number_ = -1000;

		/// <summary>チュートリアルモード</summary>
		private static bool prologue_mode_ = false;
		/// <summary>タイトルからの再開</summary>
		private static bool resume_continue_ = false;
		/// <summary>戦闘突入</summary>
		private static bool battle_encounter_ = false;

        #endregion

        #region Static Property

        /// <summary>開始する章番号</summary>
        public static int chapter_number { get { return story_chapter_; } }
        /// <summary>開始する話番号</summary>
        public static int part_number { get { return story_part_; } }

        /// <summary>完了時の戻り先シーン</summary>
        public static int return_complete { get { return return_complete_; } }
        /// <summary>中断時の戻り先シーン</summary>
        public static int return_interrupt { get { return return_interrupt_; } }

        /// <summary>チュートリアル本モード</summary>
        public static bool is_tutorial_book { get { return (story_chapter_ == 0 && story_part_ <= 10); } }
        /// <summary>イベントストーリー</summary>
        public static bool is_special_story { get { return story_chapter_ == event_chapter_number_; } }

        /// <summary>チュートリアルモード</summary>
        public static bool is_prologue { get { return prologue_mode_; } }
		/// <summary>タイトルからストーリー再開の処理</summary>
        public static bool is_resume_continue { get { return resume_continue_; } set { resume_continue_ = value; } }
        /// <summary>戦闘突入の処理</summary>
        public static bool is_battle_encounter { get { return battle_encounter_; } set { battle_encounter_ = value; } }

        /// <summary>中断章番号</summary>
        public static int interrupted_chapter { get { return StoryExternalData.Instance.data.chapter; } }
		/// <summary>中断話番号</summary>
		public static int interrupted_part { get { return StoryExternalData.Instance.data.part; } }
		/// <summary>チュートリアル途中から始める時</summary>
		public static int tutorial_mode_read_index
		{
			// Write-only: sets the resume index directly and forces it to be used, like a positive
			// tutorial index read from the temp file.
			set
			{
				StoryExternalData.Instance.data.currentReadIndex = value;
				StoryExternalData.Instance.data.forceReadIndex = true;
			}
		}
		/// <summary>戦闘中断位置</summary>
		public static int interrupted_battle_read_index_ { get { return StoryExternalData.Instance.data.currentReadIndex; } }

        #endregion

        #region Static Function

        /// <summary>
        /// Loads saved data only if none is already in memory, since overwrite is off.
        /// </summary>
        public static void LoadStoryTempData()
        {
            StoryExternalData.Instance.Load(false);
        }

        /// <summary>ストーリーシーン入場情報セット</summary>
        public static void SetStoryNumber(int chapter, int part)
        {
            SetStoryNumber(chapter, part, false);
        }
        /// <summary>
        /// Every entry resets prologue mode and the battle flag; resume_continue decides whether
        /// setup restores saved data.
        /// </summary>
        public static void SetStoryNumber(int chapter, int part, bool resume_continue)
        {
			story_chapter_ = chapter;
			story_part_ = part;
			prologue_mode_ = false;

			resume_continue_ = resume_continue;
			battle_encounter_ = false;
        }
        /// <summary>戻り先シーン情報セット</summary>
        public static void SetReturnScene(SceneName complete, SceneName interrupt)
        {
			// Scene names are stored as their integer values; Final resets both to -1.
			return_complete_ = (Int32)complete;
			return_interrupt_ = (Int32)interrupt;
        }

		/// <summary>チュートリアルモード開始時</summary>
		public static void SetTutorialMode()
		{
			// The prologue always starts at chapter 1 part 1, and SetupCoroutine skips the story
			// info request in this mode.
			story_chapter_ = 1;
			story_part_ = 1;
			prologue_mode_ = true;

			resume_continue_ = false;
			battle_encounter_ = false;
		}
		/// <summary>イベントストーリー開始</summary>
		public static void SetSpecialEventStory(int part)
		{
			// Event stories use the fixed chapter -1000, which is_special_story checks; setup also
			// skips the info request for them.
			story_chapter_ = event_chapter_number_;
			story_part_ = part;
			prologue_mode_ = false;

			resume_continue_ = false;
			battle_encounter_ = false;
		}

        public static void DeleteAllStoryResouceData()
        {
            string install_path = CRI.BindModule.installTargetPath;
            DirectoryInfo install_directory_info = new DirectoryInfo(install_path);

            // Removes the story and LuaRoot directories recursively, then every install-path file
            // whose name starts with introduce_, special_ or story_.
            string story_path = System.IO.Path.Combine(install_path, "story");
            DirectoryInfo story_directory_info = new DirectoryInfo(story_path);
            if (story_directory_info.Exists)
            {
                story_directory_info.Delete(true);
            }

            string lua_path = System.IO.Path.Combine(install_path, "LuaRoot");
            DirectoryInfo lua_directory_info = new DirectoryInfo(lua_path);
            if (lua_directory_info.Exists)
            {
                lua_directory_info.Delete(true);
            }

            foreach (var file_info in install_directory_info.GetFiles("introduce_*"))
            {
                file_info.Delete();
            }

            foreach (var file_info in install_directory_info.GetFiles("special_*"))
            {
                file_info.Delete();
            }

            foreach (var file_info in install_directory_info.GetFiles("story_*"))
            {
                file_info.Delete();
            }

            {
                // Each name below also matches the story_* pattern above, so these files are
                // normally already removed by that loop.
                string temp_file_path = Path.Combine(CRI.BindModule.installTargetPath, "story_temp_main.bin");
                if (File.Exists(temp_file_path))
                {
                    File.Delete(temp_file_path);
                }
                temp_file_path = Path.Combine(CRI.BindModule.installTargetPath, "story_temp_btl.bin");
                if (File.Exists(temp_file_path))
                {
                    File.Delete(temp_file_path);
                }
                temp_file_path = Path.Combine(CRI.BindModule.installTargetPath, "story_data");
                if (File.Exists(temp_file_path))
                {
                    File.Delete(temp_file_path);
                }
            }

        }

        #endregion

        #region Function

        /// <summary>初期化</summary>
        public void Initialize(StoryController ctrl)
		{
            // Base initialization runs first, then the choice and input lists and the resume
            // indices are reset; SetupStoryContinue may replace them later.
            Initialize();

			scene_controller_ = ctrl;

			select_list_ = new List<int>();
			input_list_ = new List<InputText>();
			continue_text_index_ = 0;
			continue_choice_index_ = 0;
			continue_input_index_ = 0;
		}

		/// <summary>読み込みコルーチン</summary>
		public override IEnumerator SetupCoroutine()
		{
            yield return StartCoroutine(base.SetupCoroutine());

			// Info is requested only for a normal story with chapter and part both non-negative,
			// never for prologue or event stories.
			if (!prologue_mode_ && !is_special_story && story_chapter_ > -1 && story_part_ > -1)
			{
				yield return StartCoroutine(scene_controller_.StoryInfoAPI());
				// Polls each frame until at least one chapter is present in the shared list.
				while (AppGameData.temporary.story_chapter_info_list_.Count == 0)
				{
					yield return 0;
				}

				// ストーリー情報
				GetStoryInfo();
			}

			// Runs for every story type, after any info request.
			SetupStoryContinue();
		}
		/// <summary>シーン画面に切り替わった時</summary>
		public override void ChangeScene()
		{
            base.ChangeScene();
		}
		/// <summary>終了処理</summary>
		public override void Final()
		{
            base.Final();

			api_episode_data_ = null;

			// Clears the from-battle flag that SetupStoryContinue sets when the scene is entered
			// after a battle.
			AppGameData.temporary.is_from_battle_in_story_ = false;

			return_complete_ = -1;
			return_interrupt_ = -1;
		}

		/// <summary>選択された【ストーリー情報】を取得</summary>
		private void GetStoryInfo()
		{
			// Also returns early for a part of 0 or below; chapter -1 means no story was set.
			if (prologue_mode_ || story_chapter_ == -1 || story_part_ <= 0)
			{
				return;
			}
			// The chapter is matched by its displayed number and the episode by its id, not by
			// list position.
			API.Chapter chapter_data = AppGameData.temporary.story_chapter_info_list_.Find(p => p.chapterDisp == story_chapter_);
			// The part must not exceed the episode count (e.g. part 3 needs at least 3 episodes),
			// though the episode itself is then found by id.
			if (chapter_data != null && story_part_ - 1 < chapter_data.storys.Count)
			{
				api_episode_data_ = chapter_data.storys.Find(p => p.id == story_part_);
			}
			else
			{
				Debug.LogWarning("存在しない番号です.");
			}
		}

		/// <summary>中断データの保存</summary>
		/// <returns>保存前に同じ話のブックマークが存在していたか</returns>
		private bool SaveInterrupted(bool in_battle)
		{
			StoryExternalData temp_data = StoryExternalData.Instance;
			Data data = temp_data.data;
			// Checked before the fields below are overwritten, so it reports whether this same
			// chapter and part were already saved as a non-battle bookmark.
			bool bookmarked = temp_data.IsExistTBookmarkData(story_chapter_, story_part_);
			{
				// 切り替わるページの所までを残す
				data.chapter = story_chapter_;
				data.part = story_part_;

				// Saves the text window's current index, which setup later restores as
				// continue_text_index.
				data.currentReadIndex = scene_controller_.lua_controller.text_window.current_text_index;
				data.battleMode = in_battle;

				// BGM情報
				data.bgm.name = sound_manager_.GetPlayingBGMCueName();
				data.bgm.fadeTime = sound_manager_.GetPlayingBGMFadeOut();
				// Volumes are saved as integer percent with truncation; e.g. 0.755 gives 75.
				data.bgm.volume = (Int32)(sound_manager_.GetPlayingBGMVolume() * 100.0f);

				// ME情報
				data.me.name = sound_manager_.GetPlayingMECueName();
				data.me.fadeTime = sound_manager_.GetPlayingMEFadeOut();
				data.me.volume = (Int32)(sound_manager_.GetPlayingMEVolume() * 100.0f);

				// Lua バージョン
				ResourceManager.ResourceCode resource_code = new ResourceManager.ResourceCode();
				// The version comes from the first resource code containing story/event; if
				// GetResourceCode returns false, the previous luaVersion stays.
				string scenario_resource = resource_code_list.Find(s => s.Contains("story/event"));
				if (GetResourceCode(scenario_resource, ref resource_code))
				{
					data.luaVersion = resource_code.version;
				}

                // When seal_story_rate is set, saved choices and inputs are emptied before saving.
                if (scene_controller_.lua_controller.text_window.seal_story_rate)
                {
                    data.selectList.Clear();
                    data.inputList.Clear();
                }
                
                // Written only after every field is set; the returned bookmark flag still reflects
                // the state before this save.
                temp_data.Save();
			}

			return bookmarked;
		}
		/// <summary>戦闘以外の中断時</summary>
		public bool SaveInterrupted()
		{
			return SaveInterrupted(false);
		}
		/// <summary>戦闘開始直前の中断時</summary>
		public bool SaveInterruptedForBattle()
		{
			// Marks a battle entry so the next setup restores this save and flags the return from
			// battle.
			prologue_mode_ = false;
			resume_continue_ = false;
			battle_encounter_ = true;
			return SaveInterrupted(true);
		}

		/// <summary>選択肢情報の読み込み</summary>
		private void SetupStoryContinue()
		{
			// A battle return takes priority over a title resume, and each flag is cleared after
			// use.
			if (battle_encounter_)
			{
				_SetupStoryContinue();
				battle_encounter_ = false;

				AppGameData.temporary.is_from_battle_in_story_ = true;
			}
			else if (resume_continue_)
			{
				_SetupStoryContinue();
				resume_continue_ = false;
			}

			// Runs on every setup, so resume data is consumed once whether or not it matched this
			// story.
			StoryExternalData.Instance.ClearData();
		}
		/// <summary>再開データの読み込み処理</summary>
		private void _SetupStoryContinue()
		{
			StoryExternalData temp_data = StoryExternalData.Instance;
			Data data = temp_data.data;

			// Forces a fresh read from storage, replacing anything already in memory.
			temp_data.Load(true);
			// Saved data is applied only when it belongs to the story being entered.
			if (data.chapter == story_chapter_ && data.part == story_part_ && story_chapter_ > -1 && story_part_ > -1)
			{
				SoundData sound_data = null;

				sound_data = data.bgm;
				if (sound_data.name != string.Empty)
				{
					Debug.Log("SetupStoryContinue BGM[" + sound_data.name + "]");
					// The stored percent is turned back into a 0–1 volume; e.g. 75 gives 0.75.
					float vol = sound_data.volume * 0.01f;
					sound_manager_.PlayBGM(sound_data.name, 750, sound_data.fadeTime, vol);
				}

				sound_data = data.me;
				if (sound_data.name != string.Empty)
				{
					Debug.Log("SetupStoryContinue ME[" + sound_data.name + "]");
					float vol = sound_data.volume * 0.01f;
					sound_manager_.PlayBGM(sound_data.name, 750, sound_data.fadeTime, vol);
				}

				// テキスト切り替え位置
				continue_text_index_ = data.currentReadIndex;

				// 途中セーブデータ
				select_list_ = data.selectList;
				// Both lists are taken from the saved Data by reference, not copied.
				input_list_ = data.inputList;
			}
		}
        #endregion
    }
}
