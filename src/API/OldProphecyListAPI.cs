/*
 * Fetches the list of past predictions from /prediction/oldList. The body is built through AES
 * with no extra parameters, and the reply is parsed into OldAnswerData by base.OnComplete, which
 * is all OnComplete does here.
 */
using LitJson;
using UnityEngine;

#pragma warning disable 0414
#pragma warning disable 0219
#pragma warning disable 0169
#pragma warning disable 0108
namespace API
{
    /// <summary>
    /// 過去の予言一覧取得用クラス
    /// </summary>
    public class OldProphecyListAPI : APIBase<BaseAPIRequest, OldAnswerData>
    {
        public const string RequestPoint = "/prediction/oldList";

        /// <summary>
        /// インスタンス作成
        /// </summary>
        /// <param name="in_mono">通信処理を行うためのMonoBehaviour</param>
        /// <returns>インスタンス</returns>
        public OldProphecyListAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            SetAPIPath( RequestPoint );
            error = OnError;
            // No OnError override exists in this class, so error is bound to the base class's
            // OnError.
            complete = OnComplete;
        }

        public class PostParam : BaseAPIRequest
        {
        }

        protected override byte[] GetRequestData()
        {
            AES();
            return form.data;
        }

        protected override void OnComplete( byte[] in_response )
        {
            base.OnComplete( in_response );
        }
    }
}
