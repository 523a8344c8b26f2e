/*
 * API call to the shop item list endpoint with an empty request. On a zero result code, OnComplete
 * replaces each null list in ShopGetItemList (equipment, hair, skill and user skill items) with an
 * empty list. Code reading the response can then iterate all four lists without null checks.
 */
using Academy;
using UnityEngine;

namespace API
{
	public class ShopGetItemAPI : APIBase<ShopGetItemAPI.PostParam, ShopGetItemList>
	{
		/// <summary>
		/// Unlike the other endpoints here, this path begins with a slash.
		/// </summary>
		public const string RequestPoint = "/shop/getItem";

		public ShopGetItemAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			SetAPIPath(RequestPoint);
			complete = OnComplete;
			error = OnError;
		}

		protected override byte[] GetRequestData()
		{
			AES();
			return form.data;
		}

		protected override void OnComplete(byte[] in_response)
		{
			base.OnComplete(in_response);

			if (data.code == 0)
			{
				if (data.equip == null)
				{
					data.equip = new System.Collections.Generic.List<EquipListsData>();
				}

				if (data.hair == null)
				{
					data.hair = new System.Collections.Generic.List<EquipHairData>();
				}

				if (data.skill == null)
				{
					data.skill = new System.Collections.Generic.List<EquipSkillData>();
				}

				if (data.userSkillItem == null)
				{
					data.userSkillItem = new System.Collections.Generic.List<EquipUserSkillItem>();
				}
			}
		}

		protected override void OnError(ErrorData in_error_data)
		{
			base.OnError(in_error_data);
		}
		
		public class PostParam : BaseAPIRequest
		{
		}

	}

	
}
