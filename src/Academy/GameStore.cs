/*
 * Opens the app's store page by putting GameConfig's store code into the store's details URL
 * format.
 */
using System;
using UnityEngine;

namespace Academy
{
	//!	@brief	ゲームストアの表示
	public static class GameStore
	{
		//!	@brief	URLの取得
	 	private static string GetURLFomat()
	 	{
			return "market://details?id={0}";
		} // string GetURLFomat

		//!	@brief	ストアの表示
		public static void Open()
		{
			Application.OpenURL( String.Format( GetURLFomat(), GameConfig.StoreCode ) );
		} // void Open()
	} // class GameStore
} // namespace Academy
