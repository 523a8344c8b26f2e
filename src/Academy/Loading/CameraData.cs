/*
 * Spots camera textures by a camera/ folder at the start of the path or after any slash and
 * reports 0x0F for them; others give false and 0.
 */
namespace Academy.Loading
{
    /// <summary>
    /// カメラ(写真)のテクスチャ(パスにcameraフォルダを含む)
    /// </summary>
    public static class CameraData
    {
        public const string Directory = "camera/";
        /// <summary>カメラが属するList番号</summary>
        public const int ListIndex = 0x0F;

        /// <summary>カメラのファイルか。indexはカメラのList番号</summary>
        public static bool IsExistTextureFile(string path, out int index)
        {
            // For example, "chara/camera/a.png" matches through "/camera/", but "mycamera/a.png"
            // does not.
            bool exist = path.StartsWith(Directory) || path.Contains("/" + Directory);
            index = exist ? ListIndex : 0;
            return exist;
        }
    }
}
