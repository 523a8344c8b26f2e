/*
 * Response shape whose data member maps a nested JSON object of user and contact fields. The
 * shared code, messages and maintenance fields come from BaseAPIResponse.
 */
using UnityEngine;
using LitJson;

namespace API
{
	/// <summary>
	/// for BRIDGE API response's data
	/// </summary>
	public class BRIDGEUserInformation : BaseAPIResponse
	{
		public class BRIDGEUser
		{
			/// <summary>
			/// nativeUserId and gameId have initializers, so they keep those values when the reply
			/// omits those keys; the other fields are left null or 0.
			/// </summary>
			public int nativeUserId = 3207638;
			public string mailaddressMobileCheckDate;
			public string hashTelNumber;
			public string androidRegistrationId;
			public int isInsiderUser;
			public string iosDeviceToken;
			public string daltalorIdUpdateAt;
			public string channel;
			public int deviceType;
			public string daltalorId;
			public string nativeTagName;
			public string mailaddressPc;
			public string mailaddressPcCheckDate;
			public int chargeMoneyThisMonth;
			public string mailaddressMobile;
			public string bridgeBirthYearMonth;
			public string nickName;
			public string lastChargeDate;
			public string inviteNativeUserId;
			public string thumbnailUrl;
			public int cesaLimitAge;
			public int gameId = 242;
			public string userId;
			public string sex;
			public string tagName;
			public string birthYearMonth;
			public int chargeMoneyTotal;
			public string introduction;
			public int userRank;
		}
		public BRIDGEUser data;
	}
}
