/*
 * Serializable record of a user's name and numeric id, with a parameterless constructor.
 */
using UnityEngine;

namespace Academy.GameData
{
	[System.Serializable]
	public class UserAccountData
	{
		public string	user_name;
		public int		userId;

		//!	@brief		コンストラクタ
		public UserAccountData()
		{
		}
	} // class UserAccountData
} // namespace Academy
