/*
 * Holds story resume data in a lazily created singleton, saved and loaded under the name
 * story_data through ResumeBase. Load first tries a temporary story file in the install path and
 * copies its fields into data_. If that file is absent, throws while loading or has version 0, the
 * regular save is read instead, and a failed read resets to fresh defaults. A chapter of -1 means
 * no data, and the bookmark check treats data saved at a battle start as not a bookmark.
 */
using System.IO;
using System.Collections.Generic;
using static Academy.Common.ExternalData;
namespace Academy.Story
{
    [System.Serializable]
    public class SoundData
    {
        public string name = string.Empty;
        public int fadeTime = 0;
        /// <summary>
        /// Volume is stored as a percentage; StoryManager multiplies 0–1 volumes by 100 when saving
        /// and by 0.01 when restoring.
        /// </summary>
        public int volume = 100;
    }

    [System.Serializable]
    public class InputText
    {
        public bool sucsess = false;
        public string text = string.Empty;
        public InputText() { }
        public InputText(bool suc, string tex)
        {
            sucsess = suc;
            text = tex;
        }
    }

    [System.Serializable]
    public class Data : ParamBase
    {
        /// <summary>
        /// -1 marks the absence of saved data; IsExistTemporaryData and Load test for it.
        /// </summary>
        public int chapter = -1;
        public int part = -1;
        public int luaVersion = 0;
        public List<int> selectList = new List<int>();
        public List<InputText> inputList = new List<InputText>();
        /// <summary>
        /// Text index to resume from; when forceReadIndex is set it holds a forced index instead of
        /// the normal read position.
        /// </summary>
        public int currentReadIndex = 0;
        public SoundData bgm = new SoundData();
        public SoundData me = new SoundData();
        public bool forceReadIndex = false;		// チュートリアル戦闘など、ストーリー以外の情報で読み込み再開
        public bool battleMode = false;		// チュートリアル戦闘開始
    }

    /// <summary>ストーリーセーブクラス</summary>
    [System.Serializable]
    public class StoryExternalData : ResumeBase<Data>
    {
        /// <summary>保存データ</summary>
        private Data data_ = null;

        /// <summary>保存データ</summary>
        public Data data { get { return data_; } }

        /// <summary>インスタンス</summary>
        private static StoryExternalData instance_ = null;

        /// <summary>一時データが存在しているか?</summary>
        public bool IsExistTemporaryData() { return (data_.chapter != -1); }
        /// <summary>ブックマークデータが存在しているか?</summary>
        public bool IsExistTBookmarkData(int chapter, int part)
        {
            // A chapter or part of zero or below never matches a bookmark.
            if (chapter <= 0 || part <= 0)
            {
                return false;
            }
            return data_.chapter == chapter && data_.part == part && !data_.battleMode;
        }

        /// <summary>保存</summary>
        public void Save() { Save(this.data_); }
        /// <summary>読み込み</summary>
        public void Load(bool enabled_overwrite)
        {
            // Reads when overwrite is requested, or otherwise only while no chapter is loaded, so
            // an existing in-memory record is kept.
            if (enabled_overwrite || !enabled_overwrite && data_.chapter == -1)
            {
                // TEMP 読み込み
                string temp_file_path = Path.Combine(CRI.BindModule.installTargetPath, "story_temp_main.bin");
                if (File.Exists(temp_file_path))
                {
                    try // テンポラリファイルの形式が古いとき、Loadでコケるので応急処置。
                    {
                        StoryTempData temp_data = new StoryTempData("story_temp_main.bin");
                        temp_data.Load();
                        // A version of 0 counts as no usable temp data and falls through to the
                        // regular save.
                        if (temp_data.data_.version_ != 0)
                        {
                            data_.chapter = temp_data.data_.chapter_;
                            data_.part = temp_data.data_.part_;
                            data_.bgm.name = temp_data.data_.bgm_name_;
                            data_.bgm.fadeTime = temp_data.data_.bgm_fo_;
                            data_.bgm.volume = temp_data.data_.bgm_vol_;
                            data_.me.name = temp_data.data_.me_name_;
                            data_.me.fadeTime = temp_data.data_.me_fo_;
                            data_.me.volume = temp_data.data_.me_vol_;
                            data_.luaVersion = temp_data.data_.version_;
                            // A positive tutorial read index takes priority; e.g. a tutorial index
                            // of 5 and a read index of 12 give currentReadIndex 5 with
                            // forceReadIndex true.
                            data_.forceReadIndex = temp_data.data_.tutorial_mode_read_index_ > 0;
                            data_.currentReadIndex = data_.forceReadIndex ?
                                temp_data.data_.tutorial_mode_read_index_ :
                                temp_data.data_.read_index_;
                            data_.app_version = BuildSetting.GetVersion(false);
                            data.user_id = GameConfig.game_config_data != null ? GameConfig.UserID : string.Empty;

                            temp_data.Initialize();	// 読み込んだら削除
                            return;
                        }
                    }
                    catch { }
                }

                // SAVE 読み込み
                if (!Load(ref this.data_))
                {
                    // When the regular save cannot be read, stored data is cleared and a new Data
                    // is used.
                    ClearData();
                }
            }
        }

        protected override bool IsLoadable(Data out_data)
        {
            // Saved data is accepted only when its user ID check passes.
            return IsLoadableUserID(out_data);
        }

        /// <summary>データの初期化</summary>
        public void ClearData()
        {
            // Clears the stored save first, then resets the in-memory record to defaults with
            // chapter -1.
            Clear();
            data_ = new Data();
        }

        /// <summary>
        /// Private, so Instance is the only way to obtain the object.
        /// </summary>
        private StoryExternalData() : base("story_data")
        {
            data_ = new Data();
        }
        /// <summary>インスタンスの取得</summary>
        public static StoryExternalData Instance
        {
            get
            {
                if (instance_ == null)
                {
                    instance_ = new StoryExternalData();
                }
                return instance_;
            }
        }
    }
}
