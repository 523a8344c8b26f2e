/*
 * Refreshes the local user from /user/updateInfo. Level, PP, amethyst and gold are copied into
 * GameSystem.user, the header's PP display is reset, and the recovery value goes to
 * AppGameData.temporary. It shares the UserUpdate response with GetPPAPI but does not update max
 * PP. It also replaces the server's per-point recovery time with the client's own value before
 * passing it on.
 */
using LitJson;
using UnityEngine;
using Academy;


namespace API
{
    /// <summary>
    /// ユーザー情報取得API
    /// </summary>
    public class GetUserInfoAPI : APIBase<BaseAPIRequest, UserUpdate>
    {
        //	リクエストポイント
        public const string RequestPoint = "/user/updateInfo";

        //	コンストラクタ
        public GetUserInfoAPI(MonoBehaviour in_mono) : base(in_mono)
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

            // ユーザーデータの更新
            if (data.user_info != null)
            {
                // Nothing is updated when user_info is null.
                GameSystem.user.parameter.level = (int)(data.user_info.level);
                GameSystem.user.parameter.pp = (int)(data.user_info.pp);
                GameSystem.user.item_data.amethyst = (int)(data.user_info.amethyst);
                // The response's gold field feeds the money slot.
                GameSystem.user.item_data.money = (int)(data.user_info.gold);
                // Overwrites the response field with the locally held one_pp_recovery_time_, so
                // the header call below receives the client value; this assignment must stay
                // before ApiPpDataSet for that to hold.
                data.user_info.onePpRecoveryTime = (uint)GameSystem.user.parameter.one_pp_recovery_time_;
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
