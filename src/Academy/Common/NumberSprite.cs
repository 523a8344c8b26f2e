/*
 * Draws a non-negative integer as a row of pooled digit sprites, each named by a prefix plus one
 * digit character. SetNum grows the row through CreateNumObj, assigns each sprite its digit, and
 * pads or trims the row when the number is shorter than it. It then calls SortNum to lay the row
 * out and Refresh to resize the sprites. num_sprite_ and sprite_list_ receive the same sprites in
 * the same order, with index 0 as the rightmost, least significant digit, and Despown returns
 * every sprite to the pool chosen by system_obj_ and resets the digit state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Academy.Common
{
	public class NumberSprite : MonoBehaviour
	{
//************************************
//Member Field.
//************************************
		public bool																			is_check																= false;
		public bool																			is_battle																= false;

		[SerializeField]
		private Transform																	sprite_obj_;
		[SerializeField]
		private SortType																	sort_type_																= SortType.Center;
		[SerializeField]
		private bool																		system_obj_																= false;
		[SerializeField]
		private string																		num_																	= string.Empty;
		/// <summary>
		/// Extra horizontal gap added between neighbouring sprites by SortNum and
		/// AlignmentAddObject.
		/// </summary>
		[SerializeField]
		private float																		space_;

		/// <summary>
		/// Depth given to each newly created sprite; SetDepth updates it together with every
		/// existing sprite.
		/// </summary>
		[SerializeField]
		private int																			depth_;
		/// <summary>
		/// Only its sign is read: above zero, SetNum pads a shorter number with zero sprites
		/// instead of removing the surplus ones.
		/// </summary>
		[SerializeField]
		[Range(0, 8)]
		private int																			limit_digit_;
		[SerializeField]
		private bool																		num_comma_;

		/// <summary>
		/// When set, Start shows start_num_ without any outside call to SetNum.
		/// </summary>
		[SerializeField]
		private bool																		start_play_;
		[SerializeField]
		private int																			start_num_;

		/// <summary>
		/// スプライト名。
		/// </summary>
		[SerializeField]
		private string																		sprite_name_															= string.Empty;

		/// <summary>
		/// 数字スプライトリスト。
		/// </summary>
		private List<UISprite>																num_sprite_																= new List<UISprite>();

		/// <summary>
		/// ","スプライトリスト。	
		/// </summary>
		private List<UISprite>																comma_sprite_															= new List<UISprite>();

		/// <summary>
		/// スプライトリスト。
		/// </summary>
		private List<UISprite>																sprite_list_															= new List<UISprite>();

		/// <summary>
		/// 記号スプライト番号。
		/// </summary>
		private enum Bymbol
		{
			Comma 					= 10,
			Point 					= 11,
		}

		/// <summary>
		/// 並び順。
		/// </summary>
		[System.Serializable]
		private enum SortType
		{
			Center,
			Left,
			Right,
		}

		int current_digit_ = 0;
		int before_digit_ = 0;

//************************************
//Method.
//************************************

		/// <summary>
		/// 数字設定。
		/// </summary>
		/// <param name="num">数値。</param>
		public void SetNum( int num )
		{
			//符号を除く。
			num_str = Mathf.Abs( num ).ToString();

			current_digit_ = num_str.Length;

			//桁数分のスプライトを作成。
			while( num_sprite_.Count < num_str.Length ) { CreateNumObj(); }

			//スプライト名設定。
			for( int i = 0; i < num_sprite_.Count; ++i )
			{
				// i walks from the most significant digit, whose sprite sits at the far end of the
				// list because index 0 is rightmost; with three sprites, i = 0 addresses sprite 2.
				int num_index = ( num_sprite_.Count - i ) - 1;

				//自動０生成設定。
				if( ( num_str.Length < ( num_sprite_.Count - i ) ) && ( limit_digit_ > 0 ) )
				{
					// Example with limit_digit_ above zero, two sprites left from a two-digit
					// value and num 7: i = 0 finds 1 < 2, so num_str becomes 07 and sprite 1 shows
					// 0, then i = 1 shows 7 on sprite 0.
					num_str = "0" + num_str;
					num_sprite_[num_index].spriteName = sprite_name_ + num_str[i];
				}
				else
				if( ( num_str.Length < ( num_sprite_.Count ) ) && ( limit_digit_ <= 0 ) )
				{
					// With commas the surplus sprite keeps the bare prefix name and a zero is
					// prefixed so the string stays aligned with the row.
					if( num_comma_ )
					{
						num_sprite_[num_index].spriteName = sprite_name_;
						num_str = "0" + num_str;
					}
					else
					{
						//余分なスプライトを破棄。
						UISprite sprite = num_sprite_[num_index];
						num_sprite_.Remove( sprite );
						sprite_list_.Remove( sprite );
						if( system_obj_ ){ GameSystem.system_pool_manager.PoolDespown( sprite.transform ); }
						else{ GameSystem.scene_controller.PoolDespown( sprite.transform ); }
						// Removing shrinks the list, so i steps back to revisit the same position;
						// with three sprites and num 7, the two leftmost are removed in turn and
						// sprite 0 shows 7.
						--i;
					}
				}
				else
				{
					num_sprite_[num_index].spriteName = sprite_name_ + num_str[i];
				}
			}
			// SortNum places every sprite from its width and runs after any removals, so only the
			// trimmed row is laid out.
			SortNum();

			before_digit_ = current_digit_;

			num_ = num_str;
			Refresh();
		}

		/// <summary>
		/// 現在の数値取得。
		/// </summary>
		/// <returns>数値。</returns>
		public int GetNum()
		{
			// Leading zeros are accepted by int.Parse, so 07 yields 7; Despown sets num_str to
			// null, so this expects a SetNum since then.
			return int.Parse(num_str);
		}

		/// <summary>
		/// depth設定。
		/// </summary>
		/// <param name="depth">スプライトのdepth値。</param>
		public void SetDepth( int depth )
		{
			depth_ = depth;
			foreach( UISprite sprite in sprite_list_ )
			{
				sprite.depth = depth;
			}
		}

		/// <summary>
		/// alpha値設定。
		/// </summary>
		/// <param name="alpha">設定alpha値。</param>
		public void SetAlpha( float alpha )
		{
			foreach( UISprite sprite in sprite_list_ )
			{
				sprite.alpha = alpha;
			}
		}

		/// <summary>
		/// color設定。	
		/// </summary>
		/// <param name="color">color値。</param>
		public void SetColor( Color color )
		{
			foreach( UISprite sprite in sprite_list_ )
			{
				sprite.color = color;
			}
		}

		/// <summary>
		/// スプライト名設定。	
		/// </summary>
		/// <param name="sprite_name">スプライト名。</param>
		public void SetSpriteName( string sprite_name )
		{
			// Only stored; sprites take the new name on the next SetNum or CreateNumObj.
			sprite_name_ = sprite_name;
		}

		/// <summary>
		/// 末尾ポジション取得。	
		/// </summary>
		/// <returns>末尾ポジション。</returns>
		public Vector3 EndPositon()
		{
			// Index 0 is the first sprite created, which SortNum places rightmost; the list must
			// hold at least one sprite.
			return sprite_list_[0].transform.localPosition;
		}

		/// <summary>
		/// スプライトsize設定。
		/// </summary>
		/// <param name="in_w">w。</param>
		/// <param name="in_h">h。</param>
		public void SetSpriteSize( int in_w, int in_h )
		{
			foreach( UISprite sprite in sprite_list_ )
			{
				sprite.SetDimensions( in_w, in_h );
			}
			// Widths changed, so the row is laid out again.
			SortNum();
		}

		/// <summary>
		/// ポジション初期化。	
		/// </summary>
		public void AlignmentSprites()
		{
			foreach( UISprite sprite in num_sprite_ )
			{
				// Positions come back with the next SortNum, which runs inside SetNum and
				// SetSpriteSize.
				sprite.transform.localPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// スプライト情報refresh
		/// </summary>
		public void Refresh()
		{
			foreach( UISprite sprite in num_sprite_ )
			{
				sprite.MakePixelPerfect();
			}
			foreach( UISprite sprite in sprite_list_ )
			{
				sprite.MakePixelPerfect();
			}
		}

		/// <summary>
		/// 削除。
		/// </summary>
		public void Despown()
		{
			// Each sprite goes back to the pool CreateNumObj took it from, selected by
			// system_obj_.
			for( int i = 0; i < num_sprite_.Count; ++i )
			{
				if( system_obj_ )
				{
					GameSystem.system_pool_manager.PoolDespown( num_sprite_[i].transform );
				}
				else
				{
					GameSystem.scene_controller.PoolDespown( num_sprite_[i].transform );
				}
			}

			for( int i = 0; i < sprite_list_.Count; ++i ){sprite_list_[i].gameObject.SetActive( false );}

			// The lists are cleared only after both loops above have used them.
			sprite_list_.Clear();
			num_sprite_.Clear();

			num_str = null;
			current_digit_ = 0;
			before_digit_ = 0;
		}

		/// <summary>
		/// 数字object作成。	
		/// </summary>
		private void CreateNumObj()
		{
			Transform prefab = null;
			if( !system_obj_ )
			{
				prefab = GameSystem.scene_controller.PoolObjectCreate( sprite_obj_ );
			}
			else
			{
				prefab = GameSystem.system_pool_manager.PoolObjectCreate( sprite_obj_ );
			}
			// Kept inactive while parent, layer, name and depth are set, and switched on at the
			// end.
			prefab.gameObject.SetActive( false );
			prefab.gameObject.layer = gameObject.layer;

			prefab.parent = this.transform;
			prefab.localScale = Vector3.one;

			UISprite sprite = prefab.GetComponent<UISprite>();
			sprite.spriteName = sprite_name_ + 0;
			sprite.depth = depth_;
			sprite.MakePixelPerfect();
			// Positioned before being added to num_sprite_, because AlignmentAddObject uses the
			// current count to find the previous sprite.
			AlignmentAddObject( sprite );
			num_sprite_.Add( sprite );
			sprite_list_.Add( sprite );

			prefab.gameObject.SetActive( true );
		}

		/// <summary>
		/// Lays the row out right to left: sprite 0 is centred at minus half its width, and each
		/// later sprite steps left by half the previous width, half its own and space_; with
		/// num_comma_, positions where i % 4 is 3 or 0 use a third of the width instead of a half.
		/// </summary>
		private void SortNum()
		{
			float before_width = 0f;
			Vector3 pos = Vector3.zero;

			float total_width = 0;

			for( int i = 0; i < sprite_list_.Count; ++i )
			{
				if( i == 0 )
				{
					total_width = sprite_list_[i].width;
					pos.x = -( sprite_list_[i].width / 2 );
				}
				else
				{
					if( num_comma_ && ( ( i % 4 == 3 ) || ( i % 4 == 0 ) ) )
					{
						total_width += ( sprite_list_[i].width / 3 ) + space_;
						pos.x -= ( ( before_width / 2 ) + ( sprite_list_[i].width / 3 ) + space_ );
					}
					else
					{
						total_width += sprite_list_[i].width + space_;
						pos.x -= (before_width / 2) + (sprite_list_[i].width / 2) + space_;
					}
				}

				sprite_list_[i].transform.localPosition = pos;
				before_width = sprite_list_[i].width;
			}

			// Example: three sprites 20 wide, space_ 2, no commas give centres -10, -32, -54 and
			// total_width 64; Right keeps these so the right edge sits at zero, Left adds 64, and
			// Center adds 32, giving 22, 0, -22.
			if( sort_type_ == SortType.Left )
			{
				for( int i = 0; i < sprite_list_.Count; ++i )
				{
					Vector3 add = sprite_list_[i].transform.localPosition;
					add.x += total_width;
					sprite_list_[i].transform.localPosition = add;
				}
			}

			if( sort_type_ == SortType.Center )
			{
				for( int i = 0; i < sprite_list_.Count; ++i )
				{
					Vector3 add = sprite_list_[i].transform.localPosition;
					add.x += ( total_width / 2 );
					sprite_list_[i].transform.localPosition = add;
				}
			}
		}

		/// <summary>
		/// 数字位置設定。
		/// </summary>
		/// <param name="sprite">数字sprite。</param>
		private void AlignmentAddObject( UISprite sprite )
		{
			Vector3 sprite_pos = Vector3.zero;

			//ポジション設定
			//1つ目の位置設定。
			if( num_sprite_.Count == 0 )
			{
				// The first sprite starts one full width left of the origin; SortNum later
				// replaces this position.
				sprite_pos.x = -sprite.width;

				sprite.transform.localPosition = sprite_pos;
				return;
			}

			sprite_pos = sprite.transform.localPosition;
			sprite_pos.x -= ( sprite_list_[num_sprite_.Count - 1].width / 2 ) + ( sprite.width / 2 ) + space_;
			sprite.transform.localPosition = sprite_pos;
		}

		string num_str;

		void Start()
		{
			if( start_play_ )
			{
				SetNum( start_num_ );
			}
		}
		/// <summary>
		/// サイズ調整
		/// </summary>
		void OnEnable()
		{
			// Sprites are resized to their native pixel size each time the object is enabled
			// again.
			foreach (UISprite sprite in num_sprite_)
			{
				sprite.MakePixelPerfect();
			}
		}
	}
}
