/*
 * Abstract base for character detail panels, each supplying Initialize, called after creation, and
 * Release.
 */
using UnityEngine;

namespace Academy.CharacterDetail
{
    public abstract class CharacterDetailBase:MonoBehaviour
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// 破棄
        /// </summary>
        public abstract void Release();
    }
}
