/*
 * Serializable record of the device's identity and pending purchases, which GameConfig writes to
 * and reads from the save file.
 */
using Encryption;
using System.Collections.Generic;
using Academy;

namespace Academy
{
	//!	@brief	ゲーム外部設定
	public class GameConfigData
	{
		public class PurchaseParameter
		{
			//!	@brief	コンストラクタ
			public PurchaseParameter(){}
			public string product_id;
			public string bridge_trans_id;
			public GooglePurchase purchase;
		}
	
		public string	user_id;					//!<	ユーザーID
		public string	uuid;						//!<	UUID
		public string	resourceCode;				//!<	リソースコード
		public long		resVer;						//!<	リソースバージョン
		public string	pushObjectId;				//!<	RAPIO→ONE通知ID
		public string	frend_code;					//!<	フレンド申請コード
	
	
		/// <summary>
		/// Starts empty rather than null, so entries can be added to a new record at once.
		/// </summary>
		public List<PurchaseParameter>	purchase_trans_list = new List<PurchaseParameter>();
		
		public GameConfigData()
		{
		}
	
		/// <summary>
		/// Clears the identity fields and resource version but leaves purchase_trans_list
		/// untouched.
		/// </summary>
		public void Reset()
		{
			user_id	     = null;
			uuid         = null;
			resourceCode = null;
			resVer 		 = 0;
			pushObjectId = null;
			frend_code = null;
		}
	} // class GameConfigData
} // namespace Academy
