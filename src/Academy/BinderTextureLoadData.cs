/*
 * Serializable record tying a SetBinderTexture and a UITexture to a tag name, empty by default.
 */
using UnityEngine;
using Academy;
using Academy.Common;

namespace Academy
{
	[System.Serializable]
	public class BinderTextureLoadData
	{
		public SetBinderTexture	binder_texture_;
		public UITexture	texture_;
		public string		texture_tag_name_ = string.Empty;
	}
}
