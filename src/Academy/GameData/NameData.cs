/*
 * An id paired with a display name; Temporary keeps a list of these as card property names.
 */
using UnityEngine;

namespace Academy.GameData
{
	public class NameData
	{
		public int id;
		public string name;
	}
}
