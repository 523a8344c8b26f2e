/*
 * Indexes URL entries from a JSON array by their key field. Each LoadURLList call rebuilds the
 * table from scratch.
 */
namespace Academy
{
    using System.Collections.Generic;

    using LitJson;
    using UnityEngine;


    public class URLList
    {
        static Dictionary<string, URL> list = new Dictionary<string, URL>();

        public static URL GetUrl(string key)
        {
            // A missing key throws KeyNotFoundException rather than returning a default.
            return list[key];
        }

        public static void LoadURLList(string json)
        {
            list.Clear();
            try
            {
                var temp_list = JsonMapper.ToObject<URL[]>(json);
                Debug.Log(temp_list.Length);
                if (temp_list == null) return;
                for (int i = 0; i < temp_list.Length; ++i)
                {
                    list.Add(temp_list[i].key, temp_list[i]);
                }
            }
            catch (JsonException e)
            {
                Debug.LogException(e);
            }
        }
    }
}
