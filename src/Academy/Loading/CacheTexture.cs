/*
 * Holds only the Priority enum: Low 0, Middle 1, High 2, by declaration order.
 */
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
    }
}
