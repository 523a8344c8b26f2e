using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Blocking HTTP POST client built on HttpWebRequest. Request() blocks the calling thread until the
/// response arrives or the timeout passes.
/// </summary>
public class WWWClient : IDisposable
{
	#region Constant
		/// <summary>
		/// Time-out 
		/// </summary>
		public const int Timeout = 5000000;

		/// <summary>
		/// Request method of method type "POST".
		/// </summary>
		public const string ReqMethodPOST = "POST";
	#endregion

	#region Private member
		/// <summary>
		/// Instance of HttpWebRequest class
		/// </summary>
		private HttpWebRequest req = null;

		/// <summary>
		/// Extension for the target URI
		/// </summary>
		private string address = string.Empty;

		/// <summary>
		/// POST parameter
		/// </summary>
		private byte[] post_data = null;
	#endregion

	#region Property (Byte)
		/// <summary>
		/// Response body decoded as UTF-8; it stays null if the request failed.
		/// </summary>
		public string text {
			get;
			private set;
		}
		
		public byte[] bytes {
			get;
			private set;
		}

		/// <summary>
		/// Set only on a WebException; it stays null on success.
		/// </summary>
		public string error {
			get;
			private set;
		}
	#endregion

	#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="WWWClient"/> class.
		/// </summary>
		/// <param name="address">Address.</param>
		/// <param name="post">Post.</param>
		public WWWClient(string address, UnityEngine.WWWForm post)
		{
			this.req = (HttpWebRequest)WebRequest.Create(address);
			this.req.Method = WWWClient.ReqMethodPOST;
			this.req.ReadWriteTimeout = WWWClient.Timeout;
			this.req.Timeout = WWWClient.Timeout;
			this.req.ContentType = "application/x-www-form-urlencoded";
			
			this.SetPostParam(post);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="WWWClient"/> class.
		/// </summary>
		/// <param name="address">Address.</param>
		/// <param name="post">Post.</param>
		public WWWClient(string address, Dictionary<string, string> post)
		{
			this.req = (HttpWebRequest)WebRequest.Create(address);
			this.req.Method = WWWClient.ReqMethodPOST;
			this.req.ReadWriteTimeout = WWWClient.Timeout;
			this.req.Timeout = WWWClient.Timeout;
			this.req.ContentType = "application/x-www-form-urlencoded";
			
			this.SetPostParam(post);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="WWWClient"/> class.
		/// </summary>
		/// <param name="address">Address.</param>
		/// <param name="post">Post.</param>
		public WWWClient(string address, byte[] post)
		{
			this.req = (HttpWebRequest)WebRequest.Create(address);
			this.req.Method = WWWClient.ReqMethodPOST;
			this.req.ReadWriteTimeout = WWWClient.Timeout;
			this.req.Timeout = WWWClient.Timeout;
			this.req.ContentType = "application/x-www-form-urlencoded";
			
			this.SetPostParam(post);
		}
	#endregion
	
	#region Method
		/// <summary>
		/// Sets the POST parameter.
		/// </summary>
		/// <param name="table">Table.</param>
		public void SetPostParam(Dictionary< string, string > table)
		{
			// 送信するPOSTデータを文字列として取得
			string post_original = string.Empty;
			foreach( string key in table.Keys )
			{
				// Each pair becomes "key=value &", so {a:1,b:2} gives "a=1 &b=2 &". Keys and
				// values are not URL-encoded.
				post_original += string.Format("{0}={1} &", key, table[key]);
			}

			// ASCII encoding turns any non-ASCII character into '?'.
			this.post_data = System.Text.Encoding.ASCII.GetBytes(post_original);

			// ContentLength must match the bytes written in Request(), or the write fails.
			this.req.ContentLength = this.post_data.Length;
		}
		
		/// <summary>
		/// Sets the POST parameter.
		/// </summary>
		/// <param name="table">Table.</param>
		public void SetPostParam(UnityEngine.WWWForm table)
		{
			this.SetPostParam(table.data);
		}
		
		/// <summary>
		/// Sets the POST parameter.
		/// </summary>
		/// <param name="table">Table.</param>
		public void SetPostParam(byte[] table)
		{
			this.post_data = table;
			this.req.ContentLength = table.Length;
		}
		
		/// <summary>
		/// Request this instance.
		/// </summary>
		public void Request()
		{
            // The validator is installed only if none is set, and is cleared after the request.
            // Because ServicePointManager is process-wide, this affects every concurrent request.
            if (ServicePointManager.ServerCertificateValidationCallback == null)
            {
                ServicePointManager.ServerCertificateValidationCallback
                    = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            }
            try {

				using ( Stream stream = req.GetRequestStream() )
				{
					stream.Write(post_data, 0, post_data.Length);
					stream.Close();
				}
				
				var res = req.GetResponse();
				using ( Stream stream = res.GetResponseStream() )
				using ( MemoryStream ms = new MemoryStream() )
				{
                    //執行成功時のストリーム
					stream.CopyTo(ms);
					// The bytes hold the raw body; the text is decoded from them as UTF-8.
					bytes = ms.ToArray();
					using ( StreamReader sr = new StreamReader(new MemoryStream(bytes), Encoding.UTF8) )
					{
						text = sr.ReadToEnd();
					}

                    res.Close();
					stream.Close();
				}
            }
			catch (WebException exc) {
				
				// HTTPエラーコードが400系応答の場合
				if ( exc.Status == WebExceptionStatus.ProtocolError ) {
					HttpWebResponse res = (HttpWebResponse)exc.Response;
					
					this.error = string.Format("{0}:{1}", res.StatusCode, res.StatusDescription );
					Debug.LogError(res.ResponseUri);
					Debug.LogError(error);
					res.Close();
				}else{
					this.error = exc.Message;
					Debug.LogError(error);
				}
            }
            // Reached whether the request succeeded or threw a WebException. Any other exception
            // type skips this reset.
            ServicePointManager.ServerCertificateValidationCallback = null;

        }
	#endregion
	
	#region Disposable
		public void Dispose()
		{
			// Only drops the references; the request object itself needs no disposal.
			this.post_data = null;
			this.req = null;
		}	
	#endregion
}
