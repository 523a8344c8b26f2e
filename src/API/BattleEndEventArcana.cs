/*
 * Serializable record of one arcana's stats, skills, suit and rank as reported at the end of a
 * battle event.
 */
using System;
using System.Collections.Generic;

namespace API
{
	[Serializable]
	public class BattleEndEventArcana
	{
		public int arcanaId;

		public int number;

		public int type;

		public string name;

		public int upsideDownFlag;

		/// <summary>
		/// Starts at -1 rather than 0 on a fresh instance.
		/// </summary>
		public int id = -1;

		public int captureRate;

		public uint maxHp;

		public uint pow;

		public uint def;

		public uint speed;

		public uint beauty;

		public string actionCount;

		public List<int> skills = new List<int>();

		public uint totalEval;

		public int suit;

		public int rank;
	}
}
