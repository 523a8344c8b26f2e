/*
 * Opens a native session by posting the device UUID, device type, native token and, when present,
 * an existing session id to native/session. It then stores the returned shared security key and
 * session id in GameConfig. Unlike most calls, it sets its path with SetBRIAPIPath, turns isAES
 * off, and builds a raw UTF-8 JSON body itself instead of returning form.data. The session id it
 * saves is what GetMasterDataAPI's PostParam later reads from GameConfig.NativeSessionId.
 */
using LitJson;
using System.Text;
using UnityEngine;



namespace API
{
    public class GatewayNativeSessionCreateAPI : APIBase<
        NativeSessionCreateData, NativeSessionData>
    {
        //	リクエストポイント
        public const string RequestPoint = "native/session";

        //	コンストラクタ
        public GatewayNativeSessionCreateAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            //	リクエストポイントを設定
            SetBRIAPIPath(RequestPoint);

            //	デリゲートを登録
            error = this.OnError;
            complete = this.OnComplete;

			//最初の通信はAES暗号化を行わない
			isAES      = false;
		}

        //==============================================================================
        //	データ通信用の生データを返す
        //	オーバーライドの型は指定できないので、強制的に取得してからシリアライズしています
        //==============================================================================
        protected override byte[] GetRequestData()
        {
            JsonData requestJson = new JsonData();
            // UUID is taken from GameConfig at send time, not from post_data.UUID.
            requestJson["UUID"] = Academy.GameConfig.UUID;
            requestJson["deviceType"] = Academy.GameConfig.DeviceType;
            requestJson["nativeToken"] = post_data.nativeToken;
            // The key is left out only for an empty string; a null nativeSessionId is not equal to
            // string.Empty, so it passes this test and is assigned to the key.
            if(post_data.nativeSessionId != string.Empty)
            {
                requestJson["nativeSessionId"] = post_data.nativeSessionId;
            }
			
            //	シリアライズして最後にString型でキャストしておくと便利です
            string encJsonString = requestJson.ToJson();
            return Encoding.UTF8.GetBytes(encJsonString);
        }


        //==============================================================================
        //	通信が正常終了したら呼ばれる
        //==============================================================================
        protected override void OnComplete( byte[] in_response )
        {
            //	情報を記録
            base.OnComplete(in_response);
            // Both values are read from data only after base.OnComplete has processed the
            // response.
            Academy.GameConfig.SetSharedSecurityKey(data.sharedSecurityKey);
            Academy.GameConfig.NativeSessionId = data.nativeSessionId;
        }

        //==============================================================================
        //	通信に失敗したら呼ばれる
        //==============================================================================
        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
        }
    }



    public class NativeSessionCreateData : BaseAPIRequest
    {
        public string UUID;
        public string nativeToken;
        public string nativeSessionId;
    }

    /// <summary>
    /// APIから返ってくるデータのモデルクラス
    /// </summary>
    public class NativeSessionData : BaseAPIResponse
    {
        public string nativeSessionId;
        public string sharedSecurityKey; //双方向チップ用共有鍵
    }
}
