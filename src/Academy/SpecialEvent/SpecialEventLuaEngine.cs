/*
 * Loads and runs one Lua settings script for a special event and reports when that script's thread
 * has finished. Initialize must run first: it stores the event number and creates the relay
 * engine, and InitLua reads both to find the script, decrypt it and start its thread. Once the
 * thread ends, OnEndThread sets is_ready. SetupSetting builds settings that carry only the
 * controller's event number, with an empty title and background, null characters, arcana list and
 * button, and both flags false. Finalize destroys the relay engine before dropping the references.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using NLuaHelper.CSharp;

namespace Academy.SpecialEvent
{
    public class SpecialEventLuaEngine : LuaThreadController
    {
        /// <summary>
        /// Two-digit, zero-padded file name: event 3 gives "event_setting_data_03.lua", event 12
        /// gives "event_setting_data_12.lua", and numbers of 100 or more keep all their digits.
        /// </summary>
        const string lua_format_ = "event_setting_data_{0:00}.lua";
        private SpecialEventController controller_;
        private NLuaHelper.CSharp.SpecialEventLuaEngine relay_lua_engine_;
        private SpecialEventSettingData settings_;
        /// <summary>
        /// Set in Initialize and used by InitLua to pick the script file.
        /// </summary>
        private int event_number_;

        /// <summary>
        /// 準備ができているか
        /// </summary>
        private bool is_ready_ = false;

        /// <summary>
        /// 準備ができているか
        /// </summary>
        public bool is_ready { get { return is_ready_; } }

        /// <summary>
        /// 前回イベントの更新データ
        /// </summary>
        /// <returns></returns>
        public SpecialEventSettingData SetupSetting()
        {
            // Only the event number comes from the controller, and it is read from the controller
            // rather than from event_number_.
            var event_no = this.controller_.event_number;
            string title = string.Empty;
            string back = string.Empty;
            SettingCharaData leftChara = null;
            SettingCharaData rightChara = null;
            List<ArcanaInfo> arcanaInfo = null;
            bool spPrintFlag = false;
            bool festivalFlag = false;
            SettingButton button = null;

            return new SpecialEventSettingData(event_no, title, back,
                                               leftChara, rightChara,
                                               arcanaInfo,
                                               spPrintFlag,
                                               festivalFlag, button);
        }


        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(int event_number)
        {
            this.controller_ = (SpecialEventController)GameSystem.scene_controller;
            // The relay engine wraps this instance and is passed to the Lua thread in InitLua, so
            // it must exist before that call.
            this.relay_lua_engine_ = new NLuaHelper.CSharp.SpecialEventLuaEngine(this);
            this.event_number_ = event_number;
        }

        /// <summary>
        /// 開放処理
        /// </summary>
        public void Finalize()
        {
            // Destroy runs before the references are cleared so the relay engine is released while
            // it is still reachable.
            this.relay_lua_engine_.Destroy();

            this.controller_ = null;
            this.relay_lua_engine_ = null;
        }

        /// <summary>
        /// シーンが変更された
        /// </summary>
        public void ChangeScene()
        {
        }

        /// <summary>
        /// 設定
        /// </summary>
        public System.Collections.IEnumerator Setup(SpecialEventSettingData settings)
        {
            this.settings_ = settings;

            // Yields once so callers can run this with StartCoroutine.
            yield return 0;
        }

        protected override void UnityClassesToLoad()
        {
            base.UnityClassesToLoad();

            lua.Require<NLuaGlue.CSharp.SpecialEventLuaEngine>();
        }

        protected override void InitLua(string lua_path)
        {
            // Ignores the path passed in and builds the script path from the event number and the
            // install directory.
            lua_path = string.Format(lua_format_, this.event_number_);
            lua_path = CRI.BindModule.installTargetPath + lua_path;

            if (File.Exists(lua_path))
            {
                string str = string.Empty;

                using (var file = new Encryption.SecureFile())
                {
                    byte[] data;
                    // The file is read through SecureFile, and the bytes it returns are decoded as
                    // UTF-8 text.
                    file.Load(lua_path, null, out data);

                    if (data != null)
                    {
                        str = Encoding.UTF8.GetString(data);
                    }
                }

                // An empty or unreadable file only logs a warning, so no thread starts and
                // is_ready stays false.
                if (0 < str.Length)
                {
                    // 指定したLuaは手動で解放する
                    this.DoPlayThreadFromString(lua_path, str, relay_lua_engine_);
                }
                else
                {
                    UnityEngine.Debug.LogWarning("is empty text : " + lua_path);
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning("is not found : " + string.Format(lua_format_, this.event_number_));
            }
        }

        protected override void OnEndThread()
        {
            base.OnEndThread();
            UnityEngine.Debug.Log("OnEndThread");
            // Marks the engine as ready only after the base class has handled the end of the
            // thread.
            is_ready_ = true;
        }

        /// <summary>
        /// Overrides the base Start with an empty body, so no base Start logic runs for this
        /// component.
        /// </summary>
        protected override void Start()
        {
        }

        /// <summary>
        /// 更新
        /// </summary>
        void Update()
        {
        }
    }
}
