/*
 * Carries the arcana ids to post. The list starts empty rather than null, so the loops in
 * GetRequestData can read Count at once.
 */
using System.Collections.Generic;
using LitJson;
using API;

namespace API
{
public class DeckDecisionPost : BaseAPIRequest
{
	public List<int> arcanaId = new List<int>();
}
}
