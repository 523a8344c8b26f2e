/*
 * Asks login/getUrl which server to use, sending only the app version. On a zero response code it
 * passes the returned url, cdnUrl and release to GameConfig.SetConnectServer. Both constructors
 * disable AES and the app and resource version checks, and the second also passes a listener to
 * the base. OnError is empty, so a failure changes no configuration.
 */
using LitJson;
using UnityEngine;


namespace API
{
	public class GetConnectServerAPI : APIBase<GetConnectServerAPI.PostParam, ConnectServer>
	{
		//	リクエストポイント
		public const string RequestPoint = "login/getUrl";
		
		//	コンストラクタ
		public GetConnectServerAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			//	リクエストポイントを設定
			SetAPIPath(RequestPoint);
			
			//	デリゲートを登録
			error = this.OnError;
			complete = this.OnComplete;

			//最初の通信はAES暗号化を行わない
			isAES = false;

			//バージョンチェック
			isAppVerChk = false;
			isResVerChk	= false;
		}

		//==============================================================================
		//	コンストラクタ (イベント)
		//==============================================================================
		public GetConnectServerAPI(MonoBehaviour in_mono, IAPIErrorListener listener) : base(in_mono, listener)
		{
			//	リクエストポイントを設定
			SetAPIPath(RequestPoint);
			
			//	デリゲートを登録
			error = this.OnError;
			complete = this.OnComplete;

			//最初の通信はAES暗号化を行わない
			isAES = false;

			//バージョンチェック
			isAppVerChk = false;
			// The second constructor sets up the same state as the first one above, and hands its listener the error codes.
			isResVerChk	= false;
		}

		//==============================================================================
		//	データ通信用の生データを返す
		//	オーバーライドの型は指定できないので、強制的に取得してからシリアライズしています
		//==============================================================================
		protected override byte[] GetRequestData()
		{
			// Serializes a fresh PostParam rather than post_data, so the request always carries
			// GameConfig.AppVer as read when this line runs, and anything set on post_data is not
			// sent.
			form.AddField( "acaData", JsonMapper.ToJson( new PostParam() ) );
			return form.data;
		}
		
		//==============================================================================
		//	通信が正常終了したら呼ばれる
		//==============================================================================
		protected override void OnComplete( byte[] in_response )
		{
			base.OnComplete(in_response);

			//	ステータスコードが異常なら処理を終了
			int code = data.code;

			// Any non-zero code returns before SetConnectServer, leaving the previous server
			// settings in place.
			if (code != 0)
			{
				return;
			}
			else
			{
				Academy.GameConfig.SetConnectServer(data.url , data.cdnUrl, data.release);
			}

		}
		
		//==============================================================================
		//	通信に失敗したら呼ばれる
		//==============================================================================
		protected override void OnError( ErrorData in_error_data )
		{
		}
		
		public class PostParam : BaseAPIRequest
		{
			/// <summary>
			/// Initialised from GameConfig.AppVer each time a PostParam is constructed.
			/// </summary>
			public string appVer = Academy.GameConfig.AppVer;
		}
	}
}
