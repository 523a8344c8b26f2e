/*
 * Keeps the image list parsed from JSON so that a texture path can be mapped to its subtype. Load
 * passes the JSON to Academy.TextureList and then rebuilds the local list, and IsExistTextureFile
 * searches that list by file name.
 */
using UnityEngine;
using System.Collections.Generic;

using LitJson;

namespace Academy.Loading
{
    /// <summary>
    /// 画像リスト(image_url_list)のテクスチャ情報
    /// タグとファイル名の対応はAcademy.TextureListにも渡す
    /// </summary>
    public static class TextureBank
    {
        public class TextureInfo : TexBindKey
        {
            /// <summary>0: 本体、それ以外はサブテクスチャの種類(0x20 イラスト、0x41 ジャケ、0x42 ミニgif)</summary>
            public int subtype;

            public string filekey { get { return file_name; } }
        }

        public static class TextureList
        {
            /// <summary>サブテクスチャが属するList番号</summary>
            public const int SUB_TEX_IDX = 1;

            static List<TextureInfo> list_ = new List<TextureInfo>();
            public static List<TextureInfo> list { get { return list_; } }

            public static void Load(string json)
            {
                // This runs before the local parse, so Academy.TextureList receives the JSON even
                // when JsonMapper fails below.
                Academy.TextureList.LoadTexList(json);

                // The list is cleared first, so a failed or null parse leaves it empty rather than
                // holding the previous load.
                list_.Clear();
                try
                {
                    List<TextureInfo> info_list = JsonMapper.ToObject<List<TextureInfo>>(json);
                    if (info_list != null) list_.AddRange(info_list);
                }
                catch (JsonException e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>画像リストのファイルか。indexはその種類(subtype)</summary>
        public static bool IsExistTextureFile(string path, out int index)
        {
            // The first exact file-name match wins; a miss gives false with index 0, the same
            // index a main texture reports.
            TextureInfo info = TextureList.list.Find(p => p.filekey == path);
            index = (info != null) ? info.subtype : 0;
            return info != null;
        }
    }
}
