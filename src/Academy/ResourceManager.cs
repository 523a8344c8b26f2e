/*
 * Holds the per-file resource table (name, version, AES IV and key, security flag, OS, size) and
 * reads installed encrypted text files with those keys. It also caches audio assets per ACB cue
 * and keeps named lists of binding rules. SetResourceCode must run before any member that reads
 * resource_code_list, which stays null until then. The caches and the rule table are static and
 * shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LitJson;

using UnityEngine;

using Encryption;


namespace Academy
{
    public class ResourceManager
    {
        public const string ResourceListFileName = "resource_list";

        /// <summary>
        /// Set only by the constructor. init_vector and pass_key are the strings GetDecryptCodeData
        /// passes to AES.SetAesKey for this file.
        /// </summary>
        public struct ResourceCode
        {
            public string file_name { get; private set; }
            public int version { get; private set; }
            public string init_vector { get; private set; }
            public string pass_key { get; private set; }
            public bool security { get; private set; }
            public int os { get; private set; }
            public long size { get; private set; }

            public ResourceCode(string in_file_name, int in_version, string in_iv, string in_key, bool in_security, int in_os, long in_size)
            {
                file_name = in_file_name;
                version = in_version;
                init_vector = in_iv;
                pass_key = in_key;
                security = in_security;
                os = in_os;
                size = in_size;
            }
        }


        public static Dictionary<string, ResourceCode> resource_code_list_;
        public static Dictionary<string, ResourceCode> resource_code_list
        {
            get
            {
                return resource_code_list_;
            }
        }

        // インストール済みのテキストを読み込んで返す
        public static string GetDecryptCodeData(string code_name)
        {
            string json = null;
            ResourceCode res_code;
            // An unknown code_name returns null without touching the disk.
            if (resource_code_list.TryGetValue(code_name, out res_code))
            {
                using (SecureFile file = new SecureFile())
                {
                    AES aes = new AES();
                    aes.SetAesKey( res_code.init_vector, res_code.pass_key );

                    Byte[] bytes;
                    // Decrypts with this entry's keys. A missing file or a failed decryption
                    // leaves the loaded data null, so GetText and this method return null.
                    file.Load(CRI.BindModule.installTargetPath, code_name, aes, out bytes);
                    aes.Dispose();

                    // Read as UTF-16 (Encoding.Unicode), the SecureFile.GetText default.
                    json = file.GetText();
                }
            }

            return json;
        }

        public static void SetResourceCode(Dictionary<string, ResourceCode> list)
        {
            // Copies the caller's dictionary, so later edits to it do not change the table.
            resource_code_list_ = new Dictionary<string, ResourceCode>(list);
        }

        /// <summary>
        /// チュートリアル用背景(story/background/story2_bg_NN.png)のリソース名
        /// </summary>
        public static List<string> tutorial_background
        {
            get
            {
                // Rebuilt on every access. The order follows dictionary enumeration, not the NN
                // suffix.
                return resource_code_list.Keys.Where((p) => p.StartsWith("story/background/story2_bg_")).ToList();
            }
        }

        static Dictionary<string, CacheAudioAsset> audio_asset_list_ = new Dictionary<string, CacheAudioAsset>();

        /// <summary>
        /// acbのキューの音声アセット(初めて聞かれた時に作る)
        /// </summary>
        public static CacheAudioAsset GetAudioAsset(string acb_name, string cue_name)
        {
            // The key is acb_name + "/" + cue_name. The first request creates the asset, and later
            // requests return that same instance.
            string key = acb_name + "/" + cue_name;
            CacheAudioAsset asset;
            if (!audio_asset_list_.TryGetValue(key, out asset))
            {
                asset = new CacheAudioAsset(acb_name, cue_name);
                audio_asset_list_.Add(key, asset);
            }
            return asset;
        }

        public static class BindRule
        {
            public const string Avatar  = "rule_avatar";
            public const string Bustup  = "rule_bustup";
            public const string Arcana  = "rule_arcana";
            public const string Sound   = "rule_sound";
            public const string Texture = "rule_texture";

            static Dictionary<string, List<string>> rule_list = new Dictionary<string, List<string>>();

            public static void Init()
            {
                // Clearing first lets Init run again, since AddRule uses Add, which throws on a
                // name that is already registered.
                rule_list.Clear();
                AddRule(Avatar);
                AddRule(Bustup);
                AddRule(Arcana);
                AddRule(Sound);
                AddRule(Texture);
            }

            public static void SetRule(string rule_name, List<string> list)
            {
                if (!rule_list.ContainsKey(rule_name))
                {
                    AddRule(rule_name);
                }
                // Stores a new list without null or empty entries, so the caller's list is not
                // kept. An unknown rule name is registered first.
                rule_list[rule_name] = list.Where((p) => (p != null && p != string.Empty)).ToList();
            }

            public static List<string> GetRule(string rule_name)
            {
                List<string> list;
                if (!rule_list.TryGetValue(rule_name, out list))
                {
                    // An unknown rule gives null. A known rule returns the stored list itself, so
                    // changes made by the caller alter the rule.
                    return null;
                }
                return list;
            }

            public static List<string> GetRuleNameList()
            {
                // Returns a snapshot copy of the names.
                return rule_list.Keys.ToList();
            }

            private static void AddRule(string rule_name)
            {
                rule_list.Add(rule_name, new List<string>());
            }
        }
    }
}
