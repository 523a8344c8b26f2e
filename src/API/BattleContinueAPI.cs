/*
 * Posts an arcana id to battle/continue and parses the reply into BattleContinueResponse. Only the
 * shared base steps run on completion, so callers read data afterwards.
 */
using UnityEngine;

using Academy;
using Academy.GameData;




namespace API
{
	//リクエスト
	public class BattleContinuePost : BaseAPIRequest
	{
		//アルカナID
		public int arkanaId;
	}

	//レスポンス
	public class BattleContinueResponse : BaseAPIResponse
	{
		/// <summary>
		/// Filled from the nested battleResponse object of the reply.
		/// </summary>
		public AmethystData				battleResponse;

		/// <summary>
		/// Starts as an empty list, so when the reply has no skillItem key, callers see an empty
		/// list rather than null.
		/// </summary>
		public System.Collections.Generic.List<SkillItem>		skillItem = new System.Collections.Generic.List<SkillItem>();
	}

    public class BattleContinueAPI : APIBase<BattleContinuePost, BattleContinueResponse>
    {
        public const string RequestPoint = "battle/continue";
		public BattleContinueAPI(UnityEngine.MonoBehaviour in_mono):base(in_mono)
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
