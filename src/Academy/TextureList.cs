/*
 * Maps texture tag names to file names from a JSON array of tag_name/file_name pairs. LoadTexList
 * replaces the whole table, and GetFileName returns string.Empty for an unknown tag.
 */
namespace Academy
{
    using System.Collections.Generic;

    using LitJson;
    using UnityEngine;


    public class TextureList
    {
        static Dictionary<string, string> list = new Dictionary<string, string>();

        public static string GetFileName(string key)
        {
            if (list.ContainsKey(key))
                return list[key];
            else
                return string.Empty;
        }

        public static void LoadTexList(string json)
        {
            // Cleared before parsing, so JSON that fails to parse is only logged and leaves no
            // entries. A repeated tag_name throws ArgumentException out of this method.
            list.Clear();
            try
            {
                var tex_list = JsonMapper.ToObject<TexBindKey[]>(json);
                Debug.Log(tex_list.Length);
                if (tex_list == null) return;
                for (int i = 0; i < tex_list.Length; ++i)
                {
                    Debug.Log(tex_list[i].tag_name + "       " + tex_list[i].file_name);
                    list.Add(tex_list[i].tag_name, tex_list[i].file_name);
                }
            }
            catch (JsonException e)
            {
                Debug.LogException(e);
            }
        }
    }

    public class TexBindKey
    {
        public string tag_name;
        public string file_name;
    }
}
