/*
 * Downloads master data from master/getData, asking for the "resource" set and including the
 * native session id, and receives a list of ResourceCode entries in MastarData. Both constructors
 * turn off the resource version check, and the second passes an IAPIErrorListener to the base. The
 * body is built by serializing a fresh PostParam into the acaData form field instead of calling
 * AES(). OnError is empty, so failures here skip the base error handling.
 */
using LitJson;
using System.Collections.Generic;

using UnityEngine;

using static Academy.ResourceManager;


namespace API
{
    public class GetMasterDataAPI : APIBase<BaseAPIRequest, MastarData>
    {
        //	リクエストポイント
        public const string RequestPoint = "master/getData";

        //	コンストラクタ
        public GetMasterDataAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            //	リクエストポイントを設定
            SetAPIPath(RequestPoint);
			
            //	デリゲートを登録
            error = this.OnError;
            complete = this.OnComplete;

			//リソースのバージョンチェックを行わないようにする
			isResVerChk = false;
		}

        //==============================================================================
        //	コンストラクタ (エラーハンドリングにマスターはいるので、listenerを入れておく。)
        //==============================================================================
        public GetMasterDataAPI(MonoBehaviour in_mono, IAPIErrorListener listener) : base(in_mono, listener)
        {
            //	リクエストポイントを設定
            SetAPIPath(RequestPoint);
			
            //	デリゲートを登録
            error = this.OnError;
            complete = this.OnComplete;

			//リソースのバージョンチェックを行わないようにする
			isResVerChk = false;
		}

        //==============================================================================
        //	データ通信用の生データを返す
        //	オーバーライドの型は指定できないので、強制的に取得してからシリアライズしています
        //==============================================================================
        protected override byte[] GetRequestData()
        {
            // A new PostParam is built on each call, so nativeSessionId reflects
            // GameConfig.NativeSessionId at send time, which GatewayNativeSessionCreateAPI sets on
            // success; post_data is not used.
            form.AddField("acaData", JsonMapper.ToJson(new PostParam()));
            return form.data;
        }

        //==============================================================================
        //	通信に失敗したら呼ばれる
        //==============================================================================
        protected override void OnError(ErrorData in_error_data)
        {
        }

        //==============================================================================
        //	通信が正常終了したら呼ばれる
        //==============================================================================
        protected override void OnComplete(byte[] in_response)
        {
            //	情報を記録
            base.OnComplete(in_response);
        }

        public class PostParam : BaseAPIRequest
        {
            //双方向暗号化用
			public string nativeSessionId = Academy.GameConfig.NativeSessionId ?? string.Empty;
            //マスターデータ
            public string names = "resource";
        };
    }

	public class MastarData : BaseAPIResponse 
    {
		//リソース
		public List<ResourceCode> resource;
    }
}
