/*
 * API call to savedBattle/save that sends one id and receives saved battle data, following the
 * same flow as the other savedBattle calls: set the path and callbacks, run AES, return form.data.
 * SavedBattleData holds an array of SmallArcana, each with an icon id, a capture percent and a
 * savedAt int.
 */
using Academy;
using UnityEngine;

namespace API
{
	public class SavedBattleSaveAPI : APIBase<BattleSavePost, BattleSaveResponse>
	{
		public const string RequestPoint = "savedBattle/save";

		public SavedBattleSaveAPI(MonoBehaviour in_mono) : base(in_mono)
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
	}

	public class BattleSavePost : BaseAPIRequest
	{
		public int id;
	}

	public class BattleSaveResponse : BaseAPIResponse
	{
		public SavedBattleData savedBattle;
	}

	public class SavedBattleData
	{
		public SmallArcana[] smallArcanas;
	}

	public class SmallArcana
	{
		public int iconId;

		public int capturePercent;

		public int savedAt;
	}
}
