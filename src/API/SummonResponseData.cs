using System.Collections.Generic;
using API;
using LitJson;
using Academy.Arcana;

namespace API
{
	/// <summary>
	/// Receiving Globilize Data
	/// 受信用のJson抽象クラス名
	/// </summary>
	public class SummonResponseData :  BaseAPIResponse
	{
		/// <summary>
		/// Arcana obtained from the summon.
		/// </summary>
		public List<BaseArcanaData> get_arcana_list;
	}
}
