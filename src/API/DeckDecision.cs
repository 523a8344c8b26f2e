/*
 * Deck-decision response that pairs a support deck, made of a helper arcana and friend data, with
 * the battle stack.
 */
using System;

namespace API
{
	[Serializable]
	public class DeckDecision : BaseAPIResponse
	{
		public SupportDeck deck;

		public BattleResponseV2 rv2;

		public int battlePlayerCount = 1;
	}

	[Serializable]
	public class SupportDeck
	{
		public BattleArcana help;

		public BattleFriendData friendData;
	}
}
