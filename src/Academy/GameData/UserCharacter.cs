/*
 * Serializable record with a single sex field that defaults to 1.
 */
namespace Academy.GameData
{
	[System.Serializable]
	public class UserCharacter
	{
		public int	        sex = 1;
	} // class UserCharacter
} // namespace Academy
