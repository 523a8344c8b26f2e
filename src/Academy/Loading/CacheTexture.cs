using UnityEngine;

namespace Academy.Loading
{
    /// <summary>
    /// ImagePackageが先読みしたテクスチャ
    /// </summary>
    public class CacheTexture
    {
        /// <summary>先読みの優先度</summary>
        public enum Priority
        {
            Low,
            Middle,
            High,
        }

        public Texture2D texture { get; private set; }
        public Priority priority;

        public CacheTexture(Texture2D in_texture, Priority in_priority)
        {
            texture = in_texture;
            priority = in_priority;
        }
    }
}
