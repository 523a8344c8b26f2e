using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace Academy.Loading
{
    /// <summary>
    /// インストール済みの画像を優先度付きで先読みしておく
    /// </summary>
    public static class ImagePackage
    {
        static Dictionary<string, CacheTexture> cache_list_ = new Dictionary<string, CacheTexture>();

        /// <summary>画像を読み込む。読み込み済みなら優先度だけ上げる。インストールされていなければ何もしない</summary>
        public static void Load(string path, CacheTexture.Priority priority)
        {
            CacheTexture cache;
            if (cache_list_.TryGetValue(path, out cache))
            {
                if (priority > cache.priority) cache.priority = priority;
                return;
            }

            string file_path = Path.Combine(CRI.BindModule.installTargetPath, path);
            if (!File.Exists(file_path)) return;

            Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            texture.LoadImage(File.ReadAllBytes(file_path));
            cache_list_.Add(path, new CacheTexture(texture, priority));
        }
    }
}
