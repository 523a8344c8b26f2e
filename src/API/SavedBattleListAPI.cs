/*
 * API call to savedBattle/list that sends a bare BaseAPIRequest and reads a SavedBattle.
 * GetRequestData runs AES and returns form.data.
 */
using Academy;
using LitJson;
using UnityEngine;

namespace API
{
	public class SavedBattleListAPI : APIBase<BaseAPIRequest, SavedBattle>
	{
		public const string RequestPoint = "savedBattle/list";

		public SavedBattleListAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			SetAPIPath(RequestPoint);
			error = OnError;
			complete = OnComplete;
		}

		protected override byte[] GetRequestData()
		{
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

		/// <summary>
		/// Ignores its flag and always moves to the MyRoom scene.
		/// </summary>
		private void PushErrorEnd(int flag)
		{
			GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.MyRoom);
		}
	}
}
