namespace Academy
{
	///<summary>プリントの課題 id (サーバーの challengeId、DailyPrint.PrintClearApi に渡す)</summary>
	public static class DailyPrintModule
	{
		public static class DailyPrint
		{
			///<summary>
			/// ショップ来店。シーン来店の課題は 6 召喚、8 アルカナ図鑑、10 マイレコード、11 イベントで、
			/// ショップはその間の空き番号 7。
			///</summary>
			public const int ShopStamp = 7;
		}
	}
}
