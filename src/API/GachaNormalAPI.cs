/*
 * Draws from the normal gacha at gacha/normal, sending the count and type from GachaPostData, and
 * receives the drawn and owned arcana as NormalGachaData. GachaRareAPI shares the same request
 * class, but unlike it, OnComplete here updates no currency or header state after base.OnComplete.
 */
using System.Collections.Generic;
using UnityEngine;

using static Academy.ResourceManager;


namespace API
{
	public class GachaNormalAPI : APIBase<GachaPostData,NormalGachaData>
	{
		//	リクエストポイント
		public const string RequestPoint = "gacha/normal";
		
		//	コンストラクタ
		public GachaNormalAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			//	リクエストポイントを設定
			SetAPIPath(RequestPoint);
			
			//	デリゲートを登録
			complete = this.OnComplete;
			error = this.OnError;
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
		protected override void OnComplete( byte[] in_response )
		{
			base.OnComplete(in_response);
		}

		//==============================================================================
		//	通信エラー時のコールバック
		//==============================================================================
		protected override void OnError(ErrorData in_error_data)
		{
			base.OnError(in_error_data);
		}
	}

	public class NormalGachaData : BaseAPIResponse 
	{
		/// <summary>
		/// Arcana obtained by this draw.
		/// </summary>
		public List<ArcanaData> get_arcana;	
		/// <summary>
		/// Returned alongside get_arcana as UserArcanaData entries; no code here merges the two
		/// lists.
		/// </summary>
		public List<UserArcanaData> user_arcana;	
	}
}
