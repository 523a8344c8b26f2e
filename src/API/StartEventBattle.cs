/*
 * API call that starts an event battle and stores the result code on the arcana manager for both
 * errors and completions. On a zero code it applies the chosen payment locally, then hands the
 * response to BattleStartAPI's battle setup.
 */
using Academy;
using UnityEngine;

namespace API
{
	public class StartEventBattleAPI : APIBase<EventBattlePost, EventBattleResponse>
	{
		public const string RequestPoint = "/battle/eventBattleStart";

		public StartEventBattleAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			SetAPIPath(RequestPoint);
			complete = OnComplete;
			error = OnError;
		}

		protected override byte[] GetRequestData()
		{
			AES();
			return form.data;
		}

		protected override void OnError(ErrorData in_error_data)
		{
			base.OnError(in_error_data);
			GameSystem.arcana_manager.error_code = error_data.code;
		}
		
		protected override void OnComplete(byte[] in_response)
		{
			base.OnComplete(in_response);

			GameSystem.arcana_manager.error_code = data.code;
			// This code only clears the enemy-data loading flag and sets up no battle.
			if (data.code == 30014)
			{
				GameSystem.arcana_manager.is_enemy_data_loading = false;
			}
			else if (data.code == 0)
			{
				// Ticket payment deducts 5 only when at least 5 are held, so 7 becomes 2 but 4
				// stays 4.
				if (post_data.useType == 1 && GameSystem.user.item_data.event_battle_ticket >= 5)
				{
					GameSystem.user.item_data.event_battle_ticket -= 5;
				}
				// Amethyst payment replaces the header balance with the returned value, and a
				// value still at its -1 default leaves the balance unchanged.
				if (post_data.useType == 2 && data.amethyst > -1)
				{
					GameSystem.user.header_data.user_item_.amethyst = data.amethyst;
					GameSystem.header.SetData();
				}

				BattleStartAPI.OnAPICompleteBattleSetting(data, null);
			}
		}
	}

	public class EventBattlePost : BaseAPIRequest
	{
		public uint eventFlag;
		public uint useType;

		/// <summary>
		/// useType: 1 pays with tickets, 2 with amethyst (OnComplete).
		/// </summary>
		public enum EStoneType
		{
			ETICKET_TYPE = 1,
			ESTONE_TYPE = 2,
		}
	}
	
	public class EventBattleResponse : BattleStartData
	{
		public int amethyst = -1;
	}
}
