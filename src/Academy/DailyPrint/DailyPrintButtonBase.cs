namespace Academy
{
	namespace DailyPrint
	{
		///<summary>プリントの課題ボタン</summary>
		public class DailyPrintButtonBase
		{
			///<summary>
			/// 課題のid (サーバーの challengeId、DailyPrint.PrintClearApi に渡す)。
			/// 他の呼び出しは数字で渡している (34 クラスメイト紹介、36・37 キャラクター詳細、39〜42 ストーリー)。
			///</summary>
			public enum button_id
			{
				kClassMembers = 35,
				kEventRankingDay = 38,
			}
		}
	}
}
