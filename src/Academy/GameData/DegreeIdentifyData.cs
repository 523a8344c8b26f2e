/*
 * Serializable list of degree entries, each with name, reading, conditions, explanation,
 * consonant_id and sort_id; the strings start empty rather than null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Academy.GameData
{
	[Serializable]
	public class DegreeDataList
	{
		public List<DegreeData> data;
	}
	
	[Serializable]
	public class DegreeData
	{
		public int id;
		public string name = string.Empty;
		public string reading = string.Empty;
		public string conditions = string.Empty;
		public string explanation = string.Empty;
		public int consonant_id;
        public int sort_id;
	}
}
