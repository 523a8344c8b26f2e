/*
 * Draws a card as back, front, arcana and frame sprites inside its own clipping panel. Set
 * depth_offset first, then call Entry to assign atlases, stack the depths and size the panel.
 * Setup then binds the card data and shows the face, and Open and Close flip between face and
 * back.
 */
using UnityEngine;

namespace Academy
{
	[RequireComponent( typeof(UIPanel) )]
	public class ArcanaCardObject : MonoBehaviour, Academy.Interface.IObject
	{
		public virtual void Entry()
		{
			Close();
			
			back_sprite_.atlas  = card_atlas_;
			front_sprite_.atlas = card_atlas_;
			frame_sprite_.atlas = card_atlas_;
			arcana_sprite_.atlas = arcana_atlas_;
			
			// Depths run back, front, arcana, frame from the offset upward, so with offset 10 the
			// frame at 13 draws over the arcana at 12.
			back_sprite_.depth	 = DepthOffset(0);
			front_sprite_.depth  = DepthOffset(1);
			frame_sprite_.depth  = DepthOffset(3);
			arcana_sprite_.depth = DepthOffset(2);
			
			back_sprite_.MakePixelPerfect();
			front_sprite_.MakePixelPerfect();
			frame_sprite_.MakePixelPerfect();
			arcana_sprite_.MakePixelPerfect();

			ui_panel_.depth = depth_offset_;
			ui_panel_.clipping  = UIDrawCall.Clipping.SoftClip;
			// The clip rectangle is twice the front sprite's right and top drawing edges, so a
			// sprite drawn from -60 to 60 across gives a width of 120.
			ui_panel_.SetRect( 0f, 0f, front_sprite_.drawingDimensions[2] * 2, front_sprite_.drawingDimensions[3] * 2 );
		}
		
		public virtual void Exit()
		{
		}
		
		public virtual void Reset()
		{
			// Only the panel depth is restored here; the sprite depths keep the values Entry gave
			// them.
			ui_panel_.depth = depth_offset_;
		}
		
		public virtual void Setup( GameData.UserCardData in_card_data )
		{
			arcana_card_data_		= in_card_data;

			back_sprite_.enabled	= false;
			front_sprite_.enabled	= true;
			frame_sprite_.enabled	= true;			
			arcana_sprite_.enabled	= true;
		}

		public virtual void Open()
		{
			back_sprite_.enabled  = false;
			front_sprite_.enabled = true;
			frame_sprite_.enabled = true;
			arcana_sprite_.enabled= true;
		}
		
		public virtual void Close()
		{
			back_sprite_.enabled  = true;
			front_sprite_.enabled = false;
			frame_sprite_.enabled = false;
			arcana_sprite_.enabled= false;
		}
		
		protected int DepthOffset( int in_offset )
		{
			return in_offset + depth_offset_;
		}
		
		public GameData.UserCardData arcana_card_data
		{
			get{
				return arcana_card_data_;
			}
		}
		
		public int depth_offset
		{
			get{
				return depth_offset_;
			}
			set{
				depth_offset_ = value;
			}
		}

		[SerializeField] private UIPanel	ui_panel_;
		[SerializeField] private UIAtlas	card_atlas_;
		[SerializeField] private UIAtlas	arcana_atlas_;
		[SerializeField] private UISprite	back_sprite_;
		[SerializeField] private UISprite	front_sprite_;
		[SerializeField] private UISprite	frame_sprite_;
		[SerializeField] private UISprite	arcana_sprite_;
		[SerializeField] private GameData.UserCardData arcana_card_data_;
		[SerializeField] private int		depth_offset_ = 0;
	}
}
