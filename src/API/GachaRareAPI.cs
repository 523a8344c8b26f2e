/*
 * Draws from the rare gacha at gacha/rare, then copies the updated currency counts into the local
 * user. Amethyst is copied when GetAmethyst() is above -1, and moon shards when moonFragment is
 * non-negative. The header is refreshed between those two updates. RareGachaData extends
 * BuyAmethyst and uses -1 defaults to mark a field that was not supplied.
 */
using System.Collections.Generic;
using UnityEngine;

using Academy;
using static Academy.ResourceManager;


namespace API
{
	public class GachaRareAPI : APIBase<GachaPostData,RareGachaData>
	{
		//	リクエストポイント
		public const string RequestPoint = "gacha/rare";
		
		//	コンストラクタ
		public GachaRareAPI(MonoBehaviour in_mono) : base(in_mono)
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
			// 金額
			if( data.GetAmethyst() > -1 )
			{
				GameSystem.user.item_data.amethyst = data.GetAmethyst();
			}
			// SetData(false) runs whether or not amethyst changed, and before moon_shard is
			// updated below.
			GameSystem.header.SetData(false);
			// ムーンカケラ
			if( data.moonFragment >= 0 )
			{
				GameSystem.user.item_data.moon_shard = data.moonFragment;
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

	public class GachaPostData : BaseAPIRequest
	{
		public int cnt;
		public int type;
	}

	public class RareGachaData : BuyAmethyst 
	{
		public List<ArcanaData> get_arcana;	
		public List<UserArcanaData> user_arcana;
		/// <summary>
		/// The -1 default survives when the response omits the field, so OnComplete skips it; a
		/// value of 0 is still applied.
		/// </summary>
		public int moonFragment = -1;
		public int voteTicket = -1;
	}
}
