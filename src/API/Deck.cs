/*
 * Holds the four lists of battle arcana that DeckSelectData carries: best, help, recommend and
 * self.
 */
using System.Collections.Generic;
using LitJson;
using API;

namespace API
{
public class Deck
{
	public List<BattleArcana> best;
	public List<BattleArcana> help;
	public List<BattleArcana> recommend;
	public List<BattleArcana> self;
}
}
