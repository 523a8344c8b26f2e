/*
 * Keeps a process-wide src-to-dst string table loaded from a JSON array, answering plain lookups
 * and deriving an event number from a notice URL. LoadReplaceList must run first, because the
 * table starts empty and each load replaces it entirely.
 */
namespace Academy
{
    using System;
    using System.Collections.Generic;

    using LitJson;
    using UnityEngine;


    public class EventsReplaceList
    {
        static Dictionary<string, string> list = new Dictionary<string, string>();

        /// <summary>
        /// An unknown src returns string.Empty, never null. A null src makes the dictionary throw
        /// ArgumentNullException.
        /// </summary>
        public static string GetFileName(string src)
        {
            if (list.ContainsKey(src))
                return list[src];
            else
                return string.Empty;
        }

        /// <summary>
        /// Example: a URL ending '/news/12?page=1' loses its query, giving target '/12'. The first
        /// key containing "information" and '/12' whose value parses as an integer supplies the
        /// result, otherwise 0. A URL with no '/' makes Substring(-1) throw.
        /// </summary>
        public static Int32 GetEventNumber(string notice_url)
        {
            var index = notice_url.LastIndexOf("?");
            if (index > -1)
                notice_url = notice_url.Substring(0, index);
            index = notice_url.LastIndexOf("/");
            var target = notice_url.Substring(index);
            Debug.Log(target);
            Int32 count;
            var list_keys = new List<string>(list.Keys);
            var banner_list = list_keys.FindAll(p => p.Contains("information") == true);
            // A URL ending in '/information' names no single event, so the count of information
            // keys is returned instead.
            if (target == "/information")
            {
                Debug.LogWarning("cannot get events number in banner url!\n" + notice_url);
                return banner_list.Count;
            }
            if (banner_list != null)
            {
                foreach (var banner in banner_list)
                {
                    if (banner.Contains(target) && Int32.TryParse(list[banner], out count) == true) return count;
                }
            }
            return 0;
        }

        public static void LoadReplaceList(string json)
        {
            // Cleared before parsing, so JSON that fails to parse leaves the table empty. A
            // repeated src makes Add throw ArgumentException, which this handler does not catch.
            list.Clear();
            try
            {
                var data_list = JsonMapper.ToObject<WordBindKey[]>(json);
                if (data_list == null) return;
                for (int i = 0; i < data_list.Length; ++i)
                {
                    Debug.Log(data_list[i].src + "       " + data_list[i].dst);
                    list.Add(data_list[i].src, data_list[i].dst);
                }
            }
            catch(JsonException e)
            {
                Debug.LogException(e);
            }
        }
    }

    public class WordBindKey
    {
        public string src;
        public string dst;
    }
}
