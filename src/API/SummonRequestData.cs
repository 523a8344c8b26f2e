using System;
using API;
using LitJson;

namespace API
{
	/// <summary>
	/// Request Json Class Name
	/// リクエストデータのクラス名
	/// </summary>
	public class SummonRequestData : BaseAPIRequest
	{	
		/// <summary>
		/// Request Data Parameter
		/// リクエストデータパラメーター
		/// </summary>
		public Int32 summon_id;
		
		/// <summary>
		/// Number of summons requested in one call.
		/// </summary>
		public Int32 summon_num;
	}
}
