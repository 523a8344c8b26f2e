/*
 * Cleans up materials when a hierarchy is destroyed. DestroyStanby adds a new instance of this
 * component to every object under it that has a Renderer, ParticleSystem, UISprite or UITexture,
 * the object itself included, and records that component there. Each instance's OnDestroy then
 * releases what it recorded.
 */
using UnityEngine;

namespace Academy.Common
{
	public class AutoDestroyMaterial: MonoBehaviour
	{
		public AutoDestroyMaterial()
		{
		}

		public Renderer render{
			get;
			set;
		}

		public ParticleSystem particle{
			get;
			set;
		}

		public UISprite sprite{
			get;
			set;
		}

		public UITexture texture{
			get;
			set;
		}

		public void DestroyStanby()
		{
			foreach( var item in GetComponentsInChildren<Renderer>() )
			{
				var destroy_material = item.gameObject.AddComponent<AutoDestroyMaterial>();
				destroy_material.render = item;
			}

			foreach( var item in GetComponentsInChildren<ParticleSystem>() )
			{
				var destroy_material = item.gameObject.AddComponent<AutoDestroyMaterial>();
				destroy_material.particle = item;
			}

			foreach( var item in GetComponentsInChildren<UISprite>() )
			{
				var destroy_material = item.gameObject.AddComponent<AutoDestroyMaterial>();
				destroy_material.sprite = item;
			}

			foreach( var item in GetComponentsInChildren<UITexture>() )
			{
				var destroy_material = item.gameObject.AddComponent<AutoDestroyMaterial>();
				destroy_material.texture = item;
			}
		}

		void OnDestroy()
		{
			if( render != null && render.materials != null )
			{
				foreach( var item in render.materials )
				{
					// Passing true lets these materials be destroyed even when they are assets
					// rather than scene objects.
					DestroyImmediate( item, true );
				}
			}

			if( particle != null && particle.GetComponent<Renderer>().materials != null )
			{
				foreach( var item in particle.GetComponent<Renderer>().materials )
				{
					DestroyImmediate( item, true );
				}
			}

			// Sprites and textures are not destroyed; only their atlas or main texture reference
			// is cleared.
			if( sprite != null && sprite.material != null )
			{
				sprite.atlas = null;
				sprite = null;
			}

			if( texture != null && texture.material != null )
			{
				texture.mainTexture = null;
				texture = null;
			}
		}
	}
}
