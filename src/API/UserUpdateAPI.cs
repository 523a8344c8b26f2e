using UnityEngine;
using LitJson;
using Academy;

namespace API
{
	/// <summary>
	/// UserSexAndBirthdayAPI.
	/// </summary>
	public class UserUpdateAPI : APIBase<BaseAPIRequest, TodayFortuneData> 
	{
		/// <summary>
		/// REQUESTPOINT.
		/// </summary>
		public const string RequestPoint = "/user/updateInfo";

		/// <summary>
		/// 0 and an empty string mean "not set". They decide which keys GetRequestData sends.
		/// </summary>
		private int userSex = 0;
		private string userBirthday = string.Empty;
		private string introduction = string.Empty;


		/// <summary>
		/// Initializes a new instance of the <see cref="API.UserUpdateAPI"/> class.
		/// </summary>
		/// <param name="_MonoBehaviour"> MonoBehaviour. </ param>
		public UserUpdateAPI( MonoBehaviour _MonoBehaviour ) : base(_MonoBehaviour)
		{
			SetAPIPath(RequestPoint);

			complete = OnComplete;
			error = OnError;
		}
		
		/// <summary>
		/// GetRequestData.
		/// </summary>
		/// <returns> byte[] data. </ returns>
		protected override byte[] GetRequestData()
		{
			AES((p) => {
				var data = new JsonData();
				data.SetJsonType(JsonType.Object);
				// userSex is sent only when it is non-zero.
				if (userSex != 0)
				{
					data["userSex"] = userSex;
				}
				// If a birthday is set, only sex and birthday are sent. Otherwise the user's own name
				// and the introduction are sent instead, so the two updates never go out together.
				if (userBirthday != string.Empty)
				{
					data["userBirthday"] = userBirthday;
				}
				else
				{
					data["name"] = GameSystem.user.parameter.user_name;
					data["introduction"] = introduction;
				}
				p["data"] = data;
			});
			return form.data;
		}
		
		/// <summary>
		/// Act when Complete.
		/// </summary>
		/// <returns>  </ returns>
		/// <param name="_response"> _response. </ param>
		protected override void OnComplete(byte[] _response)
		{
			base.OnComplete(_response);

			// Only the daily fortune is taken from the response; it is stored only when present.
			if (data.today_fortune != null)
			{
				Academy.GameData.DailyFortuneData fortune_data = new Academy.GameData.DailyFortuneData();
				// The id, position and rewardRank fields are cast to int when stored.
				fortune_data.id = (int)data.today_fortune.id;
				fortune_data.number = data.today_fortune.number;
				fortune_data.arcanaName = data.today_fortune.arcanaName;
				fortune_data.position = (int)data.today_fortune.position;
				fortune_data.keyword = data.today_fortune.keyword;
				fortune_data.detail = data.today_fortune.detail;
				fortune_data.rewardRank = (int)data.today_fortune.rewardRank;
				fortune_data.poComment = data.today_fortune.poComment;
				Academy.AppGameData.temporary.daily_fortune = fortune_data;
			}
		}
		
		/// <summary>
		/// Act on Error.
		/// </summary>
		/// <returns>  </ returns>
		/// <param name="_ErrorData"> _ErrorData. </ param>
		protected override void OnError(ErrorData _error_data)
		{
			base.OnError(_error_data);
		}

		/// <summary>
		/// Update SexAndBirthday.
		/// </summary>
		public void UpdateSexAndBirthday(int in_sex, string in_birthday) {
			userSex = in_sex;
			userBirthday = in_birthday;
		}

		public void UpdateIntroduction(string in_introduction) {
			introduction = in_introduction;
		}
		
		/// <summary>
		/// Post data.
		/// </summary>
		public class PostParam : BaseAPIRequest
		{
			public int userSex;
			public string userBirthday;
			public string introduction;
		}
	}
}
