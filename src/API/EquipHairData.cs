/*
 * Serializable hair shop entry with amethyst and gold prices and a sell time string.
 */
using System;

namespace API
{
	[Serializable]
	public class EquipHairData
	{
		public int buyAmethyst;

		public int buyGold;

		public int id;

		public string name;

		public int newFlag;

		public string sellTime;
		
		public string description;
	}
}
