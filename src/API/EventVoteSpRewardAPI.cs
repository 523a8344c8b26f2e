/*
 * Sends a reward id to vote/getReward and hands the response to the shared base handling as an
 * EventSpecialBonus, the same response type GetEventSpecialBonusAPI uses. The constructor points
 * the base at the path and wires both callbacks, and GetRequestData runs AES() before reading
 * form.data.
 */
using UnityEngine;

namespace API
{
	public class EventVoteSpRewardAPI : APIBase<EventVoteSpRewardAPI.Request, EventSpecialBonus>
	{
		public const string RequestPoint = "vote/getReward";

		public EventVoteSpRewardAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			SetAPIPath(RequestPoint);
			complete = OnComplete;
			error = OnError;
		}
		//==============================================================================
		//	データ通信用の生データを返す
		//==============================================================================
		protected override byte[] GetRequestData()
		{
			// AES() runs before form.data is read, so the returned bytes reflect whatever it
			// prepares on form.
			AES();
			return form.data;
		}
		//==============================================================================
		//	通信完了時のコールバック
		//==============================================================================
		protected override void OnComplete(byte[] in_response)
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

		public class Request : BaseAPIRequest
		{
			public int rewardId;
		}
	}
}
