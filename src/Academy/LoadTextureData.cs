/*
 * Serializable pair of a UITexture and a tag name, empty by default.
 */
using UnityEngine;
using Academy;
using Academy.Common;

namespace Academy
{
	[System.Serializable]
	public class LoadTextureData
	{
		public UITexture	texture_;
		public string		tag_name_ = string.Empty;
	}
}
