/*
 * Asks common/ppRecover to recover PP. On a zero result code, it updates the header's amethyst
 * count, the PP and recovery timers and the user's maximum PP, then refreshes the header. The
 * request carries PPRecoverPost, and the reply is RecoverData, which extends BuyAmethyst and
 * supplies the amethyst balance through GetAmethyst.
 */
using LitJson;
using System;
using UnityEngine;
using Academy;

#pragma warning disable 0414
#pragma warning disable 0219
#pragma warning disable 0169
#pragma warning disable 0108
namespace API
{
    /// <summary>
    /// PP回復用Api通信クラス
    /// </summary>
    public class PPRecoverAPI : APIBase<PPRecoverPost, RecoverData>
    {
        public const string RequestPoint = "common/ppRecover";

        /// <summary>
        /// インスタンス作成
        /// </summary>
        /// <param name="in_mono">通信処理を行うためのMonoBehaviour</param>
        /// <returns>インスタンス</returns>
        public PPRecoverAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            SetAPIPath( RequestPoint );

            complete = OnComplete;
            error = OnError;
        }

        protected override byte[] GetRequestData()
        {
            AES();
            return form.data;
        }

        protected override void OnComplete( byte[] in_response )
        {
            base.OnComplete( in_response );

            // Updates run only on a zero code. SetData(false) is called last, after the amethyst,
            // PP and maximum PP values are written.
            if( data.code == 0 )
            {
                GameSystem.user.header_data.user_item_.amethyst = data.GetAmethyst();
                GameSystem.header.ApiPpDataSet( data.pp, data.ppRecoveryTime, data.onePpRecoveryTime );
                GameSystem.user.parameter.max_pp = data.maxPp;
                GameSystem.header.SetData( false );
            }
        }

        /// <summary>
        /// エラー の処理
        /// </summary>
        protected override void OnError( ErrorData in_error_data )
        {
            base.OnError( in_error_data );
        }
    }

    /// <summary>
    /// PP回復時の送信データ
    /// </summary>
    [ Serializable ]
    public class PPRecoverPost : BaseAPIRequest
    {
        /// <summary>
        /// Sent with the request as an int field.
        /// </summary>
        public int isCheck;
    }

    /// <summary>
    /// PP回復時の返答データ
    /// </summary>
    [ Serializable ]
    public class RecoverData : BuyAmethyst
    {
        public int pp;
        public int maxPp;
        public int recoverPp;
        public int ppRecoveryTime;
        public int onePpRecoveryTime;
    }
}
