/*
 * Posts a friend request id to /friend/agree to accept it, and expects only the common
 * BaseAPIResponse fields back. Construction sets the path and binds complete and error to
 * overrides that defer entirely to APIBase, and GetRequestData calls AES() before returning
 * form.data.
 */
using UnityEngine;

namespace API
{
	/// <summary>
	/// 承認
	/// </summary>
	public class FriendApprovalAPI : APIBase<FriendApprovalAPI.PostData, BaseAPIResponse>
	{
		//	リクエストポイント
		private const string RequestPoint = "/friend/agree";
		
		//	コンストラクタ
		public FriendApprovalAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			//	リクエストポイントを設定
			SetAPIPath(RequestPoint);

			//	デリゲートを登録します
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
		protected override void OnComplete(byte[] in_response)
		{
			// No response fields beyond the base ones are read here, so success handling is
			// whatever base.OnComplete does.
			base.OnComplete(in_response);
		}
		
		//==============================================================================
		//	通信エラー時のコールバック
		//==============================================================================
		protected override void OnError(ErrorData in_error_data)
		{
			base.OnError(in_error_data);
		}
		
		public class PostData : BaseAPIRequest
		{
			/// <summary>
			/// Held as a string; its format is set by whoever fills it and is not checked here.
			/// </summary>
			public string friendRequestId;	//フレンドリクエストID
		}
	}
}
