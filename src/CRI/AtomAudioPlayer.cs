/*
 * Gives the game a static front end to the Atom library. _registerAcf builds a persistent
 * SoundSpeaker object holding AtomMixerMax effect slots and one separate BGM slot, adds a CriAtom
 * component if the scene has none, and registers the ACF. Cue sheets are then added and removed by
 * name, and their names are kept in cue_sheet_list_. SetSoundData fills two maps from JSON, one
 * from cue to sheet and one from tag to cue, and the tag-based play methods resolve tag to cue to
 * sheet through them. An effect play takes the first slot in PlayEnd; when none is free, the play
 * is dropped. Call _registerAcf first, then add sheets, then call SetSoundData before any
 * tag-based call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CRI
{
    public static class AtomAudioPlayer
    {
        //現在見つかっている不具合として、AtomMixerが指定個数を超えると再生しきれない可能性あり
        public const int AtomMixerMax = 15;//これ以上はUpdateAll時に落ちる可能性あり、オブジェクトの再利用も可
        /// <summary>
        /// Set only when _registerAcf gets a non-null binder. The two-argument _setSheetData passes
        /// it on.
        /// </summary>
        public static CriFsBinder binder_ { get; private set; }
        /// <summary>
        /// 音を管理するゲームオブジェクト
        /// </summary>
        static GameObject sound_speaker = null;

        /// <summary>
        /// 保持したサウンドデータリスト
        /// </summary>
        static List<string> cue_sheet_list_ = new List<string>();
        /// <summary>
        /// 再生ミキサー
        /// </summary>
        static List<AtomAudioMixer> mixer_list = new List<AtomAudioMixer>();
        /// <summary>
        /// BGM再生用のサウンドミキサー
        /// </summary>
        static AtomAudioMixer play_bgm_ = null;

        /// <summary>
        /// Cue名とシート名の対応リスト
        /// </summary>
        static Dictionary<string, string> sound_list = new Dictionary<string, string>();

        /// <summary>
        /// ゲーム内タグとCue名の対応リスト
        /// </summary>
        static Dictionary<string, string> sound_key_list = new Dictionary<string, string>();

        static List<ADXFileGroup> adx_file_group_list = new List<ADXFileGroup>();
        public static Dictionary<string, string> SoundKeyList { get { return sound_key_list; } }
        public static List<ADXFileGroup> ADXFileGroupList { get { return adx_file_group_list; } }

        /// <summary>
        /// Set by _registerAcf and never cleared here. AllPause does nothing until it is set.
        /// </summary>
        public static bool isInit { get; private set; }

        /// <summary>
        /// ADXの連番リスト(SetSoundData)が登録されているか
        /// </summary>
        public static bool IsUseADX()
        {
            return adx_file_group_list.Count > 0;
        }

        public static void _registerAcf(CriFsBinder in_binder, string in_acf_file_path)
        {
            // Each call creates a new object and appends another 15 slots to mixer_list, so it
            // pairs with one _unregisterAcf.
            sound_speaker = new GameObject("SoundSpeaker");
            UnityEngine.Object.DontDestroyOnLoad(sound_speaker);//登録と同時にDontDestroyに移動する
            // An existing CriAtom in the scene is reused. One created here is marked to survive
            // scene loads like the speaker.
            if (UnityEngine.Object.FindObjectOfType<CriAtom>() == null)
            {
                var atom = sound_speaker.AddComponent<CriAtom>();
                atom.dontDestroyOnLoad = true;
            }
            // Each slot is a separate AtomAudioMixer component on the same object, and its Awake
            // creates its own player.
            for (var i = 0; i < AtomMixerMax; ++i)
            {
                var mixer = sound_speaker.AddComponent<AtomAudioMixer>();
                mixer_list.Add(mixer);
            }
            play_bgm_ = sound_speaker.AddComponent<AtomAudioMixer>();
            // With a null binder, RegisterAcf reads the path without a binder and binder_ keeps
            // its previous value.
            if (in_binder == null)
            {
                CriAtomEx.RegisterAcf(null, in_acf_file_path);
            }
            else
            {
                binder_ = in_binder;
                CriAtomEx.RegisterAcf(binder_, in_acf_file_path);
            }
            isInit = true;
        }
        public static void _unregisterAcf()
        {
            // Only the effect slots are destroyed one by one; destroying the GameObject also
            // removes the BGM slot and the CriAtom component. The mixer list is emptied; the other
            // lists and isInit are not reset.
            foreach (var mixer in mixer_list)
            {
                //単純に破棄するだけ
                UnityEngine.GameObject.Destroy(mixer);
            }
            mixer_list.Clear();
            //同様に破棄
            UnityEngine.GameObject.Destroy(sound_speaker);

            //初期化
            CriAtomEx.UnregisterAcf();
        }

        /// <summary>
        /// Uses the binder stored by _registerAcf, so this must be called after it.
        /// </summary>
        public static void _setSheetData(string in_sheet_name, string in_acb_path)
        {
            _setSheetData(in_sheet_name, in_acb_path, null, binder_);
        }

        public static void _setSheetData(string in_sheet_name, string in_acb_path, string in_awb_path, CriFsBinder in_binder)
        {
            // The name is appended even if already listed. _delSheetData's List.Remove drops only
            // the first matching entry.
            var sheet = CriAtom.AddCueSheet(in_sheet_name, in_acb_path, in_awb_path, in_binder);
            Debug.Log(string.Format("sheetName:{0}  acbFile:{1}  awbFile:{2}",sheet.name,sheet.acbFile,sheet.awbFile));
            cue_sheet_list_.Add(sheet.name);
        }

        public static void _setSheetData(string in_sheet_name, string in_acb_path, CriFsBinder in_binder)
        {
            var sheet = CriAtom.AddCueSheet(in_sheet_name, in_acb_path, null, in_binder);
            Debug.Log(string.Format("sheetName:{0}  acbFile:{1}  awbFile:{2}", sheet.name, sheet.acbFile, sheet.awbFile));
            cue_sheet_list_.Add(sheet.name);
        }

        /// <summary>
        /// 指定した音データを削除
        /// </summary>
        public static void _delSheetData(string in_sheet_name)
        {
            CriAtom.RemoveCueSheet(in_sheet_name);
            cue_sheet_list_.Remove(in_sheet_name);
        }

        /// <summary>
        /// 再生中の音を含むすべての音データを削除
        /// </summary>
        public static void _delSheetDataAll()
        {
            // Removes every sheet name added through _setSheetData, including sheets whose cues
            // are still playing.
            foreach (var sheet_name in cue_sheet_list_)
            {
                CriAtom.RemoveCueSheet(sheet_name);
            }
            cue_sheet_list_.Clear();
        }

        public static void SetVolume(int category_id, float volume)
        {
            CriAtom.SetCategoryVolume(category_id, volume);
        }
        public static void SetVolume(string category, float volume)
        {
            CriAtom.SetCategoryVolume(category, volume);
        }
        public static float GetVolume(string category)
        {
            return CriAtom.GetCategoryVolume(category);
        }

        public static CriAtomExAcb GetAcb(string sheet_name)
        {
            return CriAtom.GetAcb(sheet_name);
        }

        /// <summary>
        /// The dictionary indexers throw KeyNotFoundException for a tag missing from
        /// sound_key_list, or a cue missing from sound_list.
        /// </summary>
        public static void PlayBGM(string tag_name, bool loop = true)
        {
            // Starts the track only when it differs from the current BGM cue or the slot has
            // finished playing, so asking for the same tag while it plays does not restart it.
            // StopBGM and StopAll clear cueName so the same tag can be started again afterwards.
            if (play_bgm_.cueName != sound_key_list[tag_name] || play_bgm_.isPlaying == AtomAudioMixer.PlayStatus.PlayEnd)
            {
                // BGM always plays on play_bgm_, so it never takes one of the pooled effect slots.
                play_bgm_.Play(sound_list[sound_key_list[tag_name]], sound_key_list[tag_name], false, loop);
            }
        }

        public static void PlayOnce(string sheet_name, string cue_name, bool low_play = false)
        {
            Play(sheet_name, cue_name, low_play, false);
        }
        /// <summary>
        /// Returns silently when all slots are busy.
        /// </summary>
        public static void PlayOnce(string tag_name, bool low_play = false)
        {
            var mixer = GetMixer();
            if (mixer == null)
            {
                return;
            }
            mixer.Play(sound_list[sound_key_list[tag_name]], sound_key_list[tag_name], low_play);
        }

        /// <summary>
        /// Returns a default playback when all slots are busy; otherwise it returns the handle the
        /// slot started.
        /// </summary>
        public static CriAtomExPlayback Play(string tag_name, bool loop = false, bool low_play = false)
        {
            var mixer = GetMixer();
            if (mixer == null)
            {
                return new CriAtomExPlayback();
            }
            return mixer.Play(GetSheetName(sound_key_list[tag_name]), sound_key_list[tag_name], low_play, loop);
        }

        public static CriAtomExPlayback Play(string sheet_name, string cue_name, bool low_play = false, bool loop = false)
        {
            var mixer = GetMixer();
            if (mixer == null)
            {
                return new CriAtomExPlayback();
            }
            return mixer.Play(sheet_name, cue_name, low_play, loop);
        }

        public static AtomAudioMixer GetMixer()
        {
            // Returns the first free slot in list order. For example, if slots 0 and 1 are Playing
            // and slot 2 is PlayEnd, slot 2 is chosen. It returns null when all 15 are busy, and a
            // slot in PlayWait counts as busy.
            return mixer_list.Where(p => p.isPlaying == AtomAudioMixer.PlayStatus.PlayEnd).FirstOrDefault();
        }

        public static AtomAudioMixer GetBGMMixer()
        {
            return play_bgm_;
        }

        public static void StopAll()
        {
            // CompelStop rebuilds each busy slot's player, so all of them are free when this
            // returns.
            foreach (var mixer in mixer_list.Where(p => p.isPlaying != AtomAudioMixer.PlayStatus.PlayEnd))
            {
                mixer.CompelStop();
            }
            play_bgm_.CompelStop();
            play_bgm_.cueName = string.Empty;
        }

        public static void StopSe()
        {
            foreach (var mixer in mixer_list.Where(p => p.isPlaying != AtomAudioMixer.PlayStatus.PlayEnd))
            {
                mixer.CompelStop();
            }
        }
        public static void StopBGM()
        {
            play_bgm_.CompelStop();
            play_bgm_.cueName = string.Empty;
        }

        /// <summary>
        /// 全ての再生を一時停止または再開する
        /// </summary>
        /// <param name="sw"></param>
        public static void AllPause(bool sw)
        {
            if (!isInit)
                return;//初期化前は何もしない
            // Pauses or resumes the last handle of the BGM slot and of each effect slot, whether
            // or not that handle is still sounding.
            var temp = play_bgm_.playback;//止めたいプレイバック情報を渡す
            temp.Pause(sw);//trueで停止、flaseで再開
            foreach (var mixer in mixer_list)
            {
                mixer.playback.Pause(sw);
            }
        }

        /// <summary>
        /// サウンドリストの設定
        /// keyの値の設定
        /// </summary>
        public static void SetSoundData(string sound_list_json,string sound_tag_json,string adx_file_group_json)
        {
            Debug.Log(adx_file_group_json);
            // All three collections are cleared before parsing. If one JSON string fails to parse,
            // its collection stays empty while the others still load.
            sound_list.Clear();
            sound_key_list.Clear();
            adx_file_group_list.Clear();
            try
            {
                System.Text.StringBuilder log = new System.Text.StringBuilder();
                // Expects a JSON array of objects with sheet_name and cue_name. A repeated cue
                // name keeps its first sheet and logs an error. For example, cue "a" in sheets
                // "se" and then "bgm" maps to "se".
                var json = LitJson.JsonMapper.ToObject<List<CueData>>(sound_list_json);
                foreach (var ssd in json)
                {
                    log.AppendLine(string.Format("Sheet:{0}  cue:{1}", ssd.sheet_name, ssd.cue_name));
                    if (sound_list.ContainsKey(ssd.cue_name))
                    {
                        Debug.LogError("Already : " + ssd.cue_name);
                        continue;
                    }
                    sound_list.Add(ssd.cue_name, ssd.sheet_name);
                }
                Debug.Log(log.ToString());
            }
            catch (LitJson.JsonException e)
            {
                Debug.LogException(e);
            }

            try
            {
                System.Text.StringBuilder log = new System.Text.StringBuilder();
                // The same CueData shape is reused here with sheet_name holding the tag. For
                // example, {"sheet_name":"title","cue_name":"bgm_title"} maps the tag title to cue
                // bgm_title. A repeated tag keeps its first cue.
                var json = LitJson.JsonMapper.ToObject<List<CueData>>(sound_tag_json);
                foreach (var ssd in json)
                {
                    log.AppendLine(string.Format("Sheet:{0}  cue:{1}", ssd.sheet_name, ssd.cue_name));
                    if (sound_key_list.ContainsKey(ssd.sheet_name))
                    {
                        Debug.LogError("Already Tag Name : " + ssd.sheet_name);
                        continue;
                    }
                    sound_key_list.Add(ssd.sheet_name, ssd.cue_name);
                }
                Debug.Log(log.ToString());
            }
            catch(LitJson.JsonException e)
            {
                Debug.LogException(e);
            }

            //ADXの連番リストの登録
            try
            {

                // Replaces the whole list. On a parse error the list stays empty from the Clear
                // above, so IsUseADX returns false.
                adx_file_group_list=LitJson.JsonMapper.ToObject<List<ADXFileGroup>>(adx_file_group_json);
            }
            catch(LitJson.JsonException e)
            {
                Debug.LogException(e);
            }
            
        }

        //内部依存
        #region
        //保持しているサウンドデータからCue名でCue情報が格納されているsheet名を返す
        //事前にsetSoundData を呼び出す必要がある
        public static string GetSheetName(string cue_name)
        {
            // Throws KeyNotFoundException when the cue is not in the map SetSoundData built.
            Debug.Log("Call Cue Name :" + cue_name);
            return sound_list[cue_name];
        }

        /// <summary>
        /// One shape shared by both JSON lists; its meaning depends on which list it comes from.
        /// </summary>
        public struct CueData
        {
            public string sheet_name;
            public string cue_name;

        }

        //ADXフォルダ名の名前加工用
        public struct ADXFileGroup
        {
            /// <summary>
            /// LitJson fills these fields by matching JSON keys to field names, so renaming a field
            /// changes the expected JSON.
            /// </summary>
            public string acb;
            public string awb;
            /// <summary>ファイルグループ名(SEで始まればSE)</summary>
            public string file_group_name;
            /// <summary>このグループで使うキューシート</summary>
            public List<SheetName> used_sheet_list;

            public struct SheetName
            {
                public string file_name;
                public string real_name;
            }
        }
        #endregion
    }
}
