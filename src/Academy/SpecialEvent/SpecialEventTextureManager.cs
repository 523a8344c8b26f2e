/*
 * Loads a serialized list of tag and binder pairs. Initialize resolves each tag to a file name
 * through TextureList and starts all loads at once as separate coroutines, without waiting for any
 * of them. The status properties report on the list as a whole.
 */
using UnityEngine;

namespace Academy.SpecialEvent
{
    /// <summary>
    /// キャラ共通画像の管理
    /// </summary>
    public class SpecialEventTextureManager : MonoBehaviour
    {
        [System.Serializable]
        private struct BinderFile
        {
            public string tag_;
            public Common.SetBinderTexture binder_;
        }
        [SerializeField] private System.Collections.Generic.List<BinderFile> binders_ = null;

        /// <summary>
        /// ロード済みテクスチャの取得
        /// </summary>
        public bool is_ready { get{ return(binders_.TrueForAll(p => p.binder_.Status == Common.SetBinderTexture.LoadStatus.Init  )); } }
        /// <summary>
        /// ready, loading and complete each require every binder to have that exact status, so a
        /// list with mixed statuses reports false for all three. is_error is true if any binder is
        /// in Error. For an empty list, the first three are true and is_error is false.
        /// </summary>
        public bool is_loading { get{ return(binders_.TrueForAll(p => p.binder_.Status == Common.SetBinderTexture.LoadStatus.Loading  )); } }
        public bool is_complete { get{ return(binders_.TrueForAll(p => p.binder_.Status == Common.SetBinderTexture.LoadStatus.End  )); } }
        public bool is_error { get{ return(!binders_.TrueForAll(p => p.binder_.Status != Common.SetBinderTexture.LoadStatus.Error )); } }

        /// <summary>
        /// 初期化
        /// </summary>
		public void Initialize()
		{
			// 登録された画像をすべてロード
			foreach(var i in binders_)
			{
				var file_name = TextureList.GetFileName(i.tag_);
				StartCoroutine(
					i.binder_.LoadTexture(file_name, p => { p.Apply(); } ));
			}
		}
		
		public void Final()
		{
			// Empties the list, so the status properties then describe an empty list.
			binders_.Clear();
		}
		
		/// <summary>
		/// セットアップ
		/// </summary>
		public void Setup()
		{
		}
	}
}
