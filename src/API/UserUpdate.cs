/*
 * Reply type wrapping a UserInfo, a UserInformation subtype that adds nothing.
 */
using UnityEngine;
using LitJson;
using Academy;
using static Academy.GameSystem;
using Academy.GameData;

namespace API
{
	public class UserUpdate : BaseAPIResponse
	{
		// - ユーザー情報
		public UserInfo user_info;	
	}
	
	public class UserInfo : UserInformation
	{
	}
}
