namespace Academy.Loading
{
    /// <summary>
    /// インストール済みの画像を優先度付きで先読みしておく
    /// </summary>
    public static class ImagePackage
    {
        /// <summary>画像を先読みする。先読みした画像を読む所が無いので何もしない</summary>
        public static void Load(string path, CacheTexture.Priority priority)
        {
        }
    }
}
