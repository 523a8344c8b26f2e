using System.Collections.Generic;
using LitJson;
using Academy.Arcana;
using static Academy.GameSystem;

namespace API
{
	/// <summary>
	///  Arcana Seals > Individual Confirmation and Summonning > CMD Selection > OK。
	/// サーバーにアルカナ召喚結果を取得する通信クラス。
	/// </summary>
	public class SummonAPI : APIBase< SummonRequestData, SummonResponseData>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="API.SummonAPI"/> class.
		/// </summary>
		/// <param name="in_mono">Mono.</param>
		public SummonAPI( UnityEngine.MonoBehaviour in_mono ) : base(in_mono)
		{
			//是否启用服务器模式
			isLocal = true;
			//设置服务器请求地址
			SetAPIPath("http://192.168.0.1/summon");
			//设置请求错误时的回调方法
			error = OnError;
			//设置服务器回复时的回调方法
			complete = OnComplete;
		}
			

		/// <summary>
		/// The request is always built with summon_id 0 and summon_num 5, whatever the caller
		/// intends.
		/// </summary>
		protected override byte[] GetRequestData()
		{
			SummonRequestData request = new SummonRequestData ();
			request.summon_id = 0;
			request.summon_num = 5;
			return this.PackCode (request);
		}

		/// <summary>
		/// HostServer mode (no call　if NetWork。　is used)
		/// HostServerモード。（ローカルモード。通信しないときに使われる。）
		/// </summary>
		/// <returns>The host server.</returns>
		/// <param name="in_post_data">In_post_data.</param>
		protected override byte[] LocalHostServer (byte[] in_post_data)
		{
			// In local mode this stands in for the server: it decodes the packed request and
			// answers with a fixed two-card list.
			SummonRequestData request = this.UnpackedCode<SummonRequestData> (in_post_data);
			UnityEngine.Debug.Log ("summon_id:" + request.summon_id);

			SummonResponseData response =  new SummonResponseData();
			response.get_arcana_list = new List<BaseArcanaData> ();

			// Two entries are required here because OnComplete reads indexes 0 and 1.
			response.get_arcana_list.Add (new BaseArcanaData () { id = 0, suit = 9 });
			response.get_arcana_list.Add (new BaseArcanaData () { id = 2, suit = 9 });

			return this.PackCode (response);
		}
		
		/// <summary>
		///  OnComplet create data from byte [].
		///  通信できた後の処理。結果入手後実行。
		/// </summary>
		/// <param name="_response">_response.</param>
		protected override void OnComplete( byte[] _response )
		{
			base.OnComplete(_response);
			// This assumes at least two arcana in the response; a shorter list throws on the index
			// access.
			UnityEngine.Debug.Log ((int)data.get_arcana_list [0].suit + "  " + (int)data.get_arcana_list [0].id);
			UnityEngine.Debug.Log ((int)data.get_arcana_list [1].suit + "  " + (int)data.get_arcana_list [1].id);
		}
	}
}
