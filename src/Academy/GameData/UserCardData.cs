/*
 * Serializable record holding only a card's instance id string.
 */
namespace Academy.GameData
{
	[System.Serializable]
	public class UserCardData
	{
		public string	instance_id;			//!<	カードインスタンスID
	} // class UserCardData
} // namespace Academy
