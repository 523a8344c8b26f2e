/*
 * Posts a battleId to battle/arcanaGetRoulette and parses a reply with a captureResult and two
 * arcana records. All handling beyond the shared base decrypt, parse and maintenance steps is left
 * to callers, which read data.
 */
using UnityEngine;


using Academy;
using Academy.GameData;


using API;

namespace API
{
	public class GetRoulettePost : BaseAPIRequest
	{
		public int battleId;
	}
	public class GetRouletteResponse : BaseAPIResponse
	{
		public int captureResult;
		/// <summary>
		/// Both arcana records are filled from nested JSON objects of the MixedArcanaData shape; a
		/// missing key leaves the field null.
		/// </summary>
		public MixedArcanaData getArcanaData;
		public MixedArcanaData mixedArcanaData;
	}
	public class MixedArcanaData
	{
		public int id;
		public int exp;
		public int evp;
		public int rank;
		public int suitId;
		public int number;
		public int lv;
		public int isEvolve;
		public string allDispRank;
	}

	public class BattleArcanaGetRouletteAPI : APIBase<GetRoulettePost,GetRouletteResponse>
	{
		public const string RequestPoint="battle/arcanaGetRoulette";
		public BattleArcanaGetRouletteAPI(UnityEngine.MonoBehaviour in_mono):base(in_mono)
		{
			//APIパスを指定
			SetAPIPath(RequestPoint);

			//エラー通知指定
			error = OnError;

			//完了通知指定
			complete = OnComplete;
		}
		
		protected override byte[] GetRequestData()
		{
			//暗号化
			AES();
			
			return form.data;
		}
		
		protected override void OnError( ErrorData in_error_data )
		{
			//エラー通知処理
			base.OnError( in_error_data );
		}

		protected override void OnComplete( byte[] in_response )
		{
			//エラーチェック+バージョンチェック+デシリアライズ
			base.OnComplete( in_response );

		}
	}
}
