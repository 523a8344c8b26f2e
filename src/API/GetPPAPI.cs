/*
 * Polls /user/getPp and copies the returned PP state into the client. Current and maximum PP go to
 * GameSystem.user.parameter, PP and the recovery timers go to the header's display, and the
 * recovery value goes to AppGameData.temporary. GetUserInfoAPI shares the UserUpdate response, but
 * unlike it, this class also stores maxPp and passes the server's onePpRecoveryTime to the header
 * unchanged.
 */
using LitJson;
using UnityEngine;
using Academy;


namespace API
{
    /// <summary>
    /// PP取得API
    /// </summary>
    public class GetPPAPI : APIBase<BaseAPIRequest, UserUpdate>
    {
        //	リクエストポイント
        public const string RequestPoint = "/user/getPp";

        //	コンストラクタ
        public GetPPAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            //	リクエストポイントを設定
            SetAPIPath(RequestPoint);
			
            //	デリゲートを登録します
            complete = OnComplete;
            error = OnError;
        }

        //==============================================================================
        //	データ通信用の生データを返す
        //==============================================================================
        protected override byte[] GetRequestData()
        {
            AES();

            return form.data;
        }

        //==============================================================================
        //	通信完了時のコールバック
        //==============================================================================
        protected override void OnComplete(byte[] in_response)
        {
            base.OnComplete(in_response);

            // ユーザーダータの更新
            if (data.user_info != null)
            {
                // All updates are skipped when user_info is null, which leaves the previous PP
                // values in place.
                GameSystem.user.parameter.pp = (int)(data.user_info.pp);
                GameSystem.user.parameter.max_pp = (int)(data.user_info.maxPp);
                // The header receives pp, the total recovery time and the per-point recovery time,
                // each narrowed with an (int) cast.
                GameSystem.header.ApiPpDataSet((int)(data.user_info.pp),
                    (int)(data.user_info.ppRecoveryTime), (int)(data.user_info.onePpRecoveryTime));
                AppGameData.temporary.pp_recovery = data.user_info.ppRecovery;
            }
        }

        //==============================================================================
        //	通信エラー時のコールバック
        //==============================================================================
        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
        }
    }
}
