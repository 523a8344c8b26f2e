using UnityEngine;
using Academy.UI;
using API;
using Academy.GameData;

namespace Academy.Other
{
	/// <summary>
	/// Holds the menu button references and the option menu. There is no logic here; presumably
	/// they are assigned in the inspector.
	/// </summary>
	public class OtherButtonList : MonoBehaviour
	{
		/// <summary>
		/// お知らせへのボタン
		/// </summary>
		[SerializeField]
		ButtonTemplate notice_button_;

		[SerializeField]
		ButtonTemplate school_guidanec_;

		/// <summary>
		/// オプションボタン
		/// </summary>
		[SerializeField]
		ButtonTemplate option_button_;

		[SerializeField]
		ButtonTemplate contact_button_;

		/// <summary>
		/// バックアップボタン
		/// </summary>
		[SerializeField]
		ButtonTemplate	back_up_button_;
		/// <summary>
		/// 称号ボタン
		/// </summary>
		[SerializeField]
		ButtonTemplate	title_button_;		
		/// <summary>
		/// プロフィールボタン
		/// </summary>
		[SerializeField]
		ButtonTemplate	profile_button_;
		/// <summary>
		/// 購入ボタン
		/// </summary>
		[SerializeField]
		ButtonTemplate	buy_history_button_;

		/// <summary>
		/// オプションメニュー
		/// </summary>
		[SerializeField]
		OptionMenu		option_menu_;		
	}
}
