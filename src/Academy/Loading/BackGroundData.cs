/*
 * Spots story background textures by the story/background/ prefix and reports list number 0xFF for
 * them; any other path gives false and index 0.
 */
namespace Academy.Loading
{
    /// <summary>
    /// ストーリー背景のテクスチャ(story/background/)
    /// </summary>
    public static class BackGroundData
    {
        public const string Directory = "story/background/";
        /// <summary>背景が属するList番号</summary>
        public const int ListIndex = 0xFF;

        /// <summary>背景のファイルか。indexは背景のList番号</summary>
        public static bool IsExistTextureFile(string path, out int index)
        {
            // Only a leading prefix counts, so "a/story/background/x.png" does not match.
            bool exist = path.StartsWith(Directory);
            index = exist ? ListIndex : 0;
            return exist;
        }
    }
}
