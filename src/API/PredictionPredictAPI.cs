/*
 * Submits an answer to a prediction mail at "prediction/predict". It packs the PostParam fields
 * into a JSON object stored under "data", and on a zero reply code it pushes the returned PP
 * figures into the game header.
 */
using UnityEngine;
using System;
using LitJson;
using Academy;

namespace API
{
    /// <summary>
    /// 予言メール回答
    /// </summary>
    public class PredictionPredictAPI
        : APIBase<PredictionPredictAPI.PostParam, UserInfoPpData>
    {
        public const string RequestPoint = "prediction/predict";

        public PredictionPredictAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            SetAPIPath(RequestPoint);

            error = OnError;
            complete = OnComplete;

        }

        protected override byte[] GetRequestData()
        {
            AES((p) =>
            {
                JsonData data = new JsonData();
                data.SetJsonType(JsonType.Object);
                // friendId is sent only when it is positive, and otherwise the key is left out.
                // For example, friendId 12 adds "friendId":12, while friendId 0 adds nothing.
                if (post_data.friendId > 0) data["friendId"] = post_data.friendId;
                data["predictionId"] = post_data.predictionId;
                data["answerId"] = post_data.answerId;
                data["investmentAmount"] = post_data.investmentAmount;
                data["savedBattleId"] = post_data.savedBattleId;
                data["confidentFlag"] = post_data.confidentFlag;
                p["data"] = data;
            });

            return form.data;
        }

        protected override void OnComplete(byte[] in_response)
        {
            base.OnComplete(in_response);
            // data is read only after base.OnComplete has run. The header update is skipped for
            // any non-zero code, so PP values from such a reply never reach the header.
            if (data.code == 0)
            {
                GameSystem.header.ApiPpDataSet(data.pp, data.ppRecoveryTime, data.onePpRecoveryTime);
            }
        }

        #region 予言パラメータ

        public class PostParam : BaseAPIRequest
        {
            public int predictionId;
            public int answerId;
            public int friendId;
            public int confidentFlag;
            public int investmentAmount;
            public int savedBattleId;
        }

        #endregion
    }

}
