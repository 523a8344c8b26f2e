/*
 * Sends one encrypted JSON request to the game server and turns the reply into a typed response
 * object. Subclasses set the path and the complete and error delegates in their constructors, and
 * build the body in GetRequestData, usually by calling AES and returning form.data. RequestToPost
 * is a coroutine that posts the body and waits up to TIMEOUTWAITMAX seconds through
 * TimerModule.Timer. It then calls either error, with a locally built code -1 response, or
 * complete, with the raw bytes. The base OnComplete path then decrypts and parses the reply
 * through ErrorCheck and DeSerialize, and applies the maintenance rule.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Security.Cryptography;

using Academy;

namespace API
{
	public abstract class APIBase<IN_TYPE, OUT_TYPE> : TimerModule, APIInterface
		where IN_TYPE : BaseAPIRequest, new()
		where OUT_TYPE : BaseAPIResponse
	{
		/// <summary>
		/// Counted in real seconds by TimerModule.Timer, so a request is abandoned 60 seconds after
		/// it starts.
		/// </summary>
		public const float TIMEOUTWAITMAX = 60f;	//タイムアウト時間（端末通信）

		//リクエストフォーム
		protected WWWForm form = null;
		/// <summary>
		/// エラーチェック無し
		/// </summary>
		protected bool isLocal = false;

		//エラー受け取り用デリゲート
		public delegate void Error( ErrorData in_error_data );
		/// <summary>
		/// Called by RequestToPost on offline, timeout or transport failure; when it is null the
		/// call is skipped but data still gets the code -1 response.
		/// </summary>
		protected Error error = null;

		//ロード完了通知用デリゲート
		public delegate void Complete( byte[] response_data );
		/// <summary>
		/// Called by RequestToPost only after a transfer with no error and no timeout, with the
		/// raw, still encrypted body.
		/// </summary>
		protected Complete complete = null;

		//MonoBehaviour
		private MonoBehaviour _mono = null;
		/// <summary>
		/// Hosts the Timer coroutine that RequestToPost yields on, so it must stay active for the
		/// whole request.
		/// </summary>
		private MonoBehaviour mono_{ get { return _mono; } set{ _mono = value; } }

		//要求先API
		private string _api_path = string.Empty;
		public string api_path { get { return _api_path; } private set { _api_path = value; } }

		//送信データ
		private IN_TYPE _post_data = null;
		public IN_TYPE post_data { get { return _post_data; } private set { _post_data = value; } }

		//取得データ
		private OUT_TYPE _data = null;
		public OUT_TYPE data { get { return _data; } private set { _data = value; } }

		//タイムアウト通知
		private bool _isTimeout = false;
		public bool isTimeout { get{ return _isTimeout; } private set{ _isTimeout = value; } }

		//エラーデータ
		private ErrorData _errorData = null;
		public ErrorData error_data { get { return _errorData; } private set { _errorData = value; } }

		//タイムアウト通知コルーチン変数
		protected IEnumerator time_out_module = null;

		//ヘッダデータ
		protected Dictionary<string, string> header = null;

		//受信データ格納
		private byte[] response_data_ = null;

		//送信データ格納
		private byte[] request_data_ = null;

		//送信データ生成（継承先で実装する）
		protected abstract byte[] GetRequestData();

		//暗号化有無
		protected bool isAES = true;

		//バージョンチェック有無
		protected bool isAppVerChk = true;
		/// <summary>
		/// When true, AES adds androidResVer from GameConfig to the envelope; isAppVerChk likewise
		/// adds androidAppVer.
		/// </summary>
		protected bool isResVerChk = true;

		//====================================================================================
		//コンストラクタ
		//====================================================================================
		public APIBase( MonoBehaviour in_mono )
		{
			// post_data starts as an empty IN_TYPE and form as an empty WWWForm; the subclass
			// constructor then sets the path and the delegates.
			mono_ = in_mono;
			post_data = new IN_TYPE();
			form = new WWWForm();
		}

		public APIBase( MonoBehaviour in_mono, IAPIErrorListener listener )
		{
			mono_ = in_mono;
			// listener_ receives every non-success code from ErrorCheck; the one-argument
			// constructor leaves it null, and then no one is notified.
			listener_ = listener;
			post_data = new IN_TYPE();
			form = new WWWForm();
		}

		//====================================================================================
		//データ送信
		//====================================================================================
		//送信
		public IEnumerator RequestToPost()
		{
			// Reset so that a timeout from an earlier call on this instance does not carry into
			// this one.
			isTimeout = false;

			//ネットワークダウン時のチェック
			if( !Utility.IsNetworkConnecting() )
			{
				// The offline reply is built as BaseAPIResponse and round-tripped through JSON, so
				// OUT_TYPE gets code -1 and the message while its own fields keep their defaults.
				try
				{
					//ヴァーチャルコール
					BaseAPIResponse tmpInfo = new BaseAPIResponse();
					tmpInfo.code = -1;
					tmpInfo.messages = new string[1] { "Network offline" };
					string tmpJso = JsonMapper.ToJson(tmpInfo);
					data = JsonMapper.ToObject<OUT_TYPE>(tmpJso);
				}
				catch(JsonException e)
				{
					Debug.LogException(e);
				}
				if(error != null)
				{
					ErrorData errData = new ErrorData();
					errData.code = -1;
					errData.messages = new string[1] { "Network offline" };
					error_data = errData;
					error(error_data);
				}
				// When offline, nothing is sent and complete is never called.
				yield break;
			}
			
			//送信データ生成
			request_data_ = GetRequestData();

			//debug
			Debug.Log( api_path );

			//WWWインスタンス生成
			WWW www = new WWW( api_path, request_data_, header );

			//タイムアウトコルーチン
			time_out_module = Timer( www, TIMEOUTWAITMAX, result=>{ isTimeout = result; } );

			//コルーチン待機
			yield return mono_.StartCoroutine( time_out_module );
			// Timer has finished here: either the download is done, or 60 real seconds passed and
			// the callback set isTimeout to true.
			time_out_module = null;

			//エラーチェック
			if( www.error != null || isTimeout)
			{
				//エラー通知
				string msg = string.Empty;
				// A timeout takes precedence over a transport error when the message is chosen.
				if(isTimeout)
				{
					msg = "TimeOut";
				}
				else if(www.error != null)
				{
					Debug.LogWarning( www.error );
					
					if(!String.IsNullOrEmpty(www.text))Debug.Log( www.text );
					msg = www.error;
				}
				// Same local code -1 response as the offline case, carrying msg (for example
				// "TimeOut").
				try
				{
					//ヴァーチャルコール
					BaseAPIResponse tmpInfo = new BaseAPIResponse();
					tmpInfo.code = -1;
					tmpInfo.messages = new string[1] { msg };
					string tmpJso = JsonMapper.ToJson(tmpInfo);

					data = JsonMapper.ToObject<OUT_TYPE>(tmpJso);
				}
				catch(JsonException e)
				{
					Debug.LogException(e);
				}
				
				if(error != null)
				{
					ErrorData errData = new ErrorData();
					errData.code = -1;
					errData.messages = new string[1] { www.error };
					error_data = errData;
					error(error_data);
				}

				// A timed-out WWW may still be running, so it is handed to GameSystem.instance,
				// where AboutRequest waits for it and disposes it; without a GameSystem it is
				// disposed at once.
				if( isTimeout )
				{
					GameSystem tmpSys = GameSystem.instance;
					if( tmpSys != null )
					{
						www.InitWWW( ("API About Request Finished : " + www.url), null, null );
						tmpSys.StartCoroutine( AboutRequest( www ) );
					}
					else
					{
						www.Dispose();
					}
				}
				else
				{
					www.Dispose();
				}
			}
			//DLエラーが無い場合
			else
			{
				//debug
				Debug.Log( www.text );
				//コンプリート呼び出し
				response_data_ = www.bytes;
				// The body is passed on undecoded; subclass OnComplete overrides decrypt and parse
				// it through ErrorCheck and DeSerialize.
				complete( response_data_ );

				www.Dispose();
			}

			www = null;
		}
		/// <summary>
		/// Polls once per frame until the abandoned request ends, logs its url with the error or
		/// else the body, and then disposes it.
		/// </summary>
		private IEnumerator AboutRequest( WWW www )
		{
			while( !www.isDone )
			{
				yield return (int)0;
			}

			Debug.LogWarning( (www.url + "\n" + (www.error ?? www.text)) );

			www.Dispose();
			www = null;
		}

		//====================================================================================
		//エラーチェック
		//====================================================================================
		protected bool ErrorCheck ( byte[] in_response )
		{
			//デシリアライズ
			if ( data == null ) DeSerialize ( in_response );

			//エラー通知
			if (data.code != (int)AcademyDefine.ERROR_CODE.SUCCESS
				&& listener_ != null )
			{
				listener_.onErrorNitification( data.code );
			}

			// Returns true whatever the code; failures reach callers through listener_ and
			// data.code. Deserializing happens only while data is still null.
			return true;
		}

		//====================================================================================
		//送信パラメータ設定
		//====================================================================================
		public void SetPostParam( IN_TYPE in_post_param )
		{
			// Replaces the empty IN_TYPE made by the constructor; call it before RequestToPost,
			// because GetRequestData reads post_data when the request starts.
			post_data = in_post_param;
		}

		//エラーコンプリート
		protected virtual void OnError ( ErrorData in_error_data ) { }

		//ロードコンプリート
		protected virtual void OnComplete ( byte[] in_response )
		{
			//エラー有無のチェック
			ErrorCheck ( in_response );

			//メンテナンスフラグ
			AppGameData.temporary.is_maintenance |= ( data.maintenance != (int)AcademyDefine.MAINTENANCE_FLAG.OFF );

			//メンテナンス中にメンテ画面以外に時はエラーにする
			if( AppGameData.temporary.is_maintenance &&
				(GameSystem.scene_manager.current_scene_id != (int)Academy.Common.SceneName.Boot) )
			{
				// The |= keeps is_maintenance true once any reply reports maintenance. Outside the
				// Boot scene this overwrites the server's code, so later checks see
				// IN_MAINTENANCE.
				data.code = (int)AcademyDefine.ERROR_CODE.IN_MAINTENANCE;
			}
			//バージョンチェック
			VersionCheck ();
		}

		//データ型に即したインスタンスを取得する（データ取得無く生成）
		private T _instance<T>() where T : BaseAPIResponse, new()
		{
			return new T();
		}

		//バージョンチェック
		private void VersionCheck () { }

		//ローカルサーバ返答用（継承先で実装する）
		protected virtual byte[] LocalHostServer ( byte[] in_request_data ) { return null; }

		//====================================================================================
		//暗号化
		//====================================================================================
		protected void AES ( Action<JsonData> mapping = null )
		{
			// Wraps post_data in a Request envelope with sessionId (empty when
			// GameConfig.SessionID is null) and deviceType, then serializes it and parses it back
			// into a JsonData tree that can be edited.
			Request req = new Request( isAppVerChk, isResVerChk );
			req.data = post_data;

			Debug.Log( api_path + "  " + JsonMapper.ToJson(post_data) );
			var tmpJson = JsonMapper.ToJson ( req );
			JsonData tmpData = null;

			try
			{
				tmpData = JsonMapper.ToObject ( tmpJson );
			}
			catch(JsonException e)
			{
				Debug.LogException(e);
			}

			// mapping runs before the version fields are added and before encryption, so whatever
			// it puts under data is what gets encrypted.
			if ( mapping != null ) mapping ( tmpData );

			//バージョンチェック有無
			if ( isAppVerChk ) tmpData["androidAppVer"] = GameConfig.AppVer;
			if ( isResVerChk ) tmpData["androidResVer"] = GameConfig.game_config_data.resVer;

			Debug.Log ( "acaData:" + this.api_path + "  " + tmpData["data"].ToJson() );
			// Length > 2 leaves an empty data object unencrypted; for example a BaseAPIRequest
			// with no fields serializes to "{}", which is 2 characters.
			if ( isAES && tmpData["data"].ToJson().Length > 2 )
			{
				string tmpOrg = tmpData["data"].ToJson();
				var tmpAES = new Encryption.AES ();
				tmpAES.defaultPaddingMode = PaddingMode.Zeros;

				// Key material is characters 0–15 and 16–31 of GameConfig.SharedSecurityKey;
				// DeSerialize uses the same split, so the two must stay in step.
				tmpAES.SetAesKey( GameConfig.SharedSecurityKey.Substring( 0, 16 ), GameConfig.SharedSecurityKey.Substring( 16, 16 ) );
				// Only the data member is replaced by the ciphertext; sessionId, deviceType and
				// the version fields stay readable.
				tmpData["data"] = tmpAES.Encrypt( System.Text.Encoding.UTF8.GetBytes( tmpOrg ) );
			}

			Debug.Log ( "acaData:" + this.api_path + "  " + tmpData["data"].ToJson() );
			// The whole envelope is posted as the single form field acaData, which the
			// GetRequestData overrides read back through form.data.
			form.AddField ( "acaData", tmpData.ToJson() );
		}

		//オブジェクト型をByte配列に変換
		protected byte[] PackCode( object in_pack_data )
		{
			// Returns the UTF-8 bytes of the LitJson text; UnpackedCode does the reverse.
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding ( "utf-8" );

			string txt = JsonMapper.ToJson ( in_pack_data );
			return enc.GetBytes ( txt );
		}

		//BYTE配列をClassに詰める
		protected TYPE UnpackedCode<TYPE>( byte[] in_byte_data ) where TYPE : class
		{
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding ( "utf-8" );

			string text = enc.GetString ( in_byte_data );
			return JsonMapper.ToObject<TYPE>( text );
		}

		//AuthServerのAPI
		protected void SetAPIPath( string in_path )
		{
			// Joins with one slash: server path S and "battle/end" give "S/battle/end".
			api_path = string.Format( "{0}/{1}", GameConfig.APIServerPath, in_path );
		}

		protected void SetBRIAPIPath( string in_path )
		{
			// Same join as SetAPIPath, but against GameConfig.BRIDGE_Gateway.
			api_path = string.Format( "{0}/{1}", GameConfig.BRIDGE_Gateway, in_path );//bridge
		}

		//エラーヘッダの受け取り先
		protected IAPIErrorListener listener_{ get; set; }

		public void DeSerialize()
		{
			// Parses again the last successful body that RequestToPost stored.
			DeSerialize( response_data_ );
		}

		public void DeSerialize( byte[] in_response_data )
		{
			// Pipeline: when isAES is set, UTF-8 text is Base64-decoded and AES-decrypted; then
			// zero bytes are dropped, empty arrays are trimmed depending on the type, and the JSON
			// is mapped to OUT_TYPE.
			byte[] processed = in_response_data;
			String cipherText = null;

			//暗号化あり
			if( isAES )
			{
				//byteをstringにして、base64デコード
				cipherText = System.Text.Encoding.UTF8.GetString( in_response_data );
				// The body must be Base64 text; otherwise Convert.FromBase64String throws
				// FormatException, which is not caught here.
				in_response_data = Convert.FromBase64String( cipherText );

				Encryption.AES AES = new Encryption.AES();
				AES.defaultPaddingMode = PaddingMode.Zeros;
				AES.SetAesKey( GameConfig.SharedSecurityKey.Substring( 0, 16 ), GameConfig.SharedSecurityKey.Substring( 16, 16 ) );
				processed = AES.Decrypt( in_response_data );

				AES.Dispose();
				AES = null;
			}
			// Zero bytes are dropped by splitting the dash-separated hex and skipping every "00".
			// This removes the PaddingMode.Zeros padding and also any zero byte inside the text.
			// For example, 7B-7D-00-00 leaves 7B 7D, which is "{}".
			string hexBuff = BitConverter.ToString(processed);
			System.Collections.Generic.List<byte> byteBuff = new System.Collections.Generic.List<byte>();
			string[] hexToByte = hexBuff.Split ( new char[] {'-'} );
			foreach ( string buff in hexToByte )
			{
				if ( buff != "00" )
				{
					byteBuff.Add ( Convert.ToByte ( buff, 16 ) );
				}
			}

			cipherText = System.Text.Encoding.UTF8.GetString( byteBuff.ToArray () );

			byteBuff.Clear();
			byteBuff = null;
			//デコードワークコード
			//デコードのためにデータ生成時の修正
			switch ( this.GetType ().ToString () )
			{
				case "API.BattleStartAPI": do { } while ( Make ( ref cipherText ) );
					break;
				case "BattleEndResumeAPIv2":
					break;
				case "API.BattleStartResumeAPI":
					break;
				case "API.HundreadDaysMissionAPI":
					do { } while ( Make ( ref cipherText ) );
					break;

				case "API.LapisInsursnceAPI":
					do { } while ( Make ( ref cipherText ) );
					break;

				case "API.DeckDecisionAPI":
					break;

				case "API.BattleEndAPIv2":
					break;

				case "API.BattleContinueAPI":
					break;
				case "SavedBattleAllDeadAPI":
					break;
				case "API.BattleGetProphecy":
					Debug.Log ( "====> getProphecy." );
					break;
				default:
					do { } while ( Make ( ref cipherText ) );
					break;
				
			}
			Debug.Log ( cipherText );

			try
			{
				// On a JsonException, data keeps its previous value, which is null on a first
				// parse.
				data = JsonMapper.ToObject<OUT_TYPE>( cipherText );
			}
			catch(JsonException e)
			{
				Debug.LogException(e);
			}
		}

		/// <summary>
		/// デコード工程で生成されていないデータのトリム処理
		/// </summary>
		/// <param name="out_text"></param>
		/// <returns></returns>
		private bool Make ( ref string out_text )
		{
			// Removes one empty array together with its key and the comma before it; the caller
			// loops until this returns false.
			char[] split = out_text.ToCharArray();

			int length = split.Length - 1;
			// Scans from the end; i stops at 1, so i - 1 stays in range.
			for ( int i = length; i > 0; i-- )
			{
				
				if ( split[i] == ']' && split[i - 1] == '[' )
				{
					for ( int j = i; j >= 0; j-- )
					{
						if ( split[j] == ',' )
						{
							// Cuts from the comma through the ']': {"a":1,"b":[]} becomes {"a":1}.
							// An empty array with no comma before it, as in {"b":[]}, is left
							// alone, and the scan goes on to earlier positions.
							out_text = out_text.Remove ( j, i - j + 1 );
							return true;
						}
					}
				}
			}

			return false;
		}
		//====================================================================================
		//リクエストデータクラス
		//====================================================================================
		public class Request
		{
			/// <summary>
			/// Envelope that AES serializes; data is set to post_data, and later replaced by
			/// mapping or by the ciphertext.
			/// </summary>
			public string sessionId { get; private set; }
			public int deviceType;
			public object data;

			public Request( bool isAppVerChk, bool isResVerChk )
			{
				sessionId = GameConfig.SessionID ?? string.Empty;
				deviceType = GameConfig.DeviceType;
			}
		}
	}
}
