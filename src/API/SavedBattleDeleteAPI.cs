/*
 * API call to savedBattle/delete that sends one id. The constructor sets the path and callbacks,
 * and GetRequestData runs AES, then returns form.data.
 */
using Academy;
using UnityEngine;

namespace API
{
	public class SavedBattleDeleteAPI : APIBase<SavedBattleDeletePost, BaseAPIResponse>
	{
		public const string RequestPoint = "savedBattle/delete";

		public SavedBattleDeleteAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			SetAPIPath(RequestPoint);
			error = OnError;
			complete = OnComplete;
		}

		protected override byte[] GetRequestData()
		{
			// AES is called here without the JSON-building callback used by SavedBattleAllDeadAPI.
			AES();
			return form.data;
		}

		protected override void OnError(ErrorData in_error_data)
		{
			base.OnError(in_error_data);
		}
		
		protected override void OnComplete(byte[] in_response)
		{
			base.OnComplete(in_response);
		}
	}

	public class SavedBattleDeletePost : BaseAPIRequest
	{
		public int id;
	}
}
