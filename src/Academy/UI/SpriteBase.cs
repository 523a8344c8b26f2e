/*
 * A base for sprite-backed components. It finds the UISprite on this transform the first time it
 * is needed, if none was assigned, and lets callers set the depth, sprite name and atlas. A null
 * atlas is ignored.
 */
using UnityEngine;

namespace Academy.UI
{
	public class SpriteBase : MonoBehaviour
	{
		[SerializeField]
		protected UISprite	ui_sprite_;
		
		public	UISprite ui_sprite
		{
			get
			{
				if( ui_sprite_ == null )
				{
					ui_sprite_ = transform.GetComponent<UISprite>();
				}

				return ui_sprite_;
			}
		}

		public void SpriteDepth ( int depth )
		{
			ui_sprite.depth = depth;
		}

		public void SetSprite( string sprite_name )
		{
			ui_sprite.spriteName = sprite_name;
		}

		public void SetAtlas( UIAtlas atras)
		{
			if ( atras != null )
			{
				ui_sprite.atlas = atras;
			}
		}
	}
}
