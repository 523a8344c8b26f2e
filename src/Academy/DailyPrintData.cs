/*
 * Holds an id and an integer clear value for one print.
 */
using UnityEngine;




namespace Academy
{
	namespace DailyPrint
	{
		/// <summary>
		/// プリントのデータ
		/// </summary>
		public class DailyPrintData
		{
			public int id;
			public int clear;
		}
	}
}
