/*
 * Shows the friend list for one tab. Preparation initialises the list with the item template and
 * loads the three empty-list messages. CreateFriendList stores the given list, turns the slider
 * and drag scrolling on only when there are more entries than fit on screen, sorts in place by
 * sort_type_, and has FriendList build the items. ClearList despawns the items and resets the
 * scroll position, and SetNoFriendText picks one of the loaded messages by the constants.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Academy.Friend
{
	public class FriendListObject : FriendObjectBase
	{
		// 1画面自分含み最大4人。3人分下にスクロールさせる
		private const int scroll_friend_count_ = 3;

		// 空リストの文言 (SetNoFriendText の番号; FRIEND_TEXT_01..03 をタブ順 フレンド・承認待ち・申請中 に持つ)
		public const int DO_NOT_HAVE_A_FRIEND = 0;
		/// <summary>
		/// Used as indexes into no_friend_list_text_, matching FRIEND_TEXT_01..03 loaded in
		/// Preparation.
		/// </summary>
		public const int APPLICATION_PENDING = 1;
		public const int REQUEST_NO_TEXT = 2;

		/// <summary>
		/// Cast to int and compared against sort_type_; any other value leaves the list unsorted.
		/// </summary>
		public enum SortType
		{
			kLevel,      //レベル順
			kLogin,      //ログイン順
			kHitRate     //予言的中率順
		}

		//-----------------------------------
		// クラスメイト変数
		//-----------------------------------
		[SerializeField]
		private FriendList				friend_list_;

		[SerializeField]
		private GameObject				no_friend_text_object_;

		[SerializeField]
		private FriendItem				friend_item_master_;

		[SerializeField]
		private CharacterIconBindLoad	character_icon_bind_load_;

		[SerializeField]
		private UILabel					no_friend_text_;

		[SerializeField]
		private GameObject				slider_;

		[SerializeField,Multiline]
		private List<string>			no_friend_list_text_ = new List<string>();

		private List<FriendData>		friend_data_list_ = new List<FriendData>();

		private int						sort_type_;

		public List<FriendData> friend_data_list{
			get{ return this.friend_data_list_; }
		}

		public FriendList friend_list{
			get{ return this.friend_list_; }
		}

		public GameObject no_friend_text_object{
			get{ return this.no_friend_text_object_; }
		}

		public CharacterIconBindLoad character_icon_bind_load{
			get{ return this.character_icon_bind_load_; }
		}

		public UILabel no_friend_text{
			get{ return this.no_friend_text_; }
		}

		public int sort_type{
			get{ return sort_type_; }
			set{ sort_type_ = value; }
		}

		#region 継承メソッド
		public override void Preparation( FriendController in_controller ){
			base.Preparation( in_controller );

			this.friend_list_.Init<FriendItem>( this.friend_item_master_ );

			// Writes by index, so the serialized no_friend_list_text_ must already hold at least
			// three entries; index i gets FRIEND_TEXT_0 followed by i+1.
			for( int i = 0; i < 3; i++ ){
				this.no_friend_list_text_[ i ] = GameTextBank.GameTextList.GetTable( "Friend" , "FRIEND_TEXT_0" + (i+1).ToString() ).text;
			}

		}

		public override void Hide ( HideStates hide_status ){
			base.Hide( hide_status );

			// マスクが変形してしまうため
			this.transform.localPosition = Vector3.zero;
		}
		#endregion

		public void SetNoFriendText( int in_index ){
			this.no_friend_text_.text = this.no_friend_list_text_[ in_index ];
		}

		public void SetActiveSlider( bool in_active ) {
			this.slider_.SetActive( in_active );
		}

		//--------------------------------
		// クラスメイトリスト生成
		//--------------------------------
		public void CreateFriendList( List<FriendData> in_friend_data_list ) {
			// エラー対策
			if( in_friend_data_list == null ) {
				this.slider_.SetActive( false );
				this.friend_list_.ui_scroll_view.enabled = false;
				return;
			}
			// The caller's list object is kept and sorted in place, so the caller sees the new
			// order too; on a null list the previous data is kept.
			this.friend_data_list_ = in_friend_data_list;

			// ﾘｽﾄ数3人以内の場合、activeオフ、ドラッグでスクロールしないようにする
			if( this.friend_data_list_.Count <= scroll_friend_count_ ) {

				// With 3 or fewer entries everything fits, so dragging is off; 4 or more turns it
				// on.
				this.slider_.SetActive( false );
				this.friend_list_.ui_scroll_view.enabled = false;

			} else {
				this.slider_.SetActive( true );
				this.friend_list_.ui_scroll_view.enabled = true;
			}

			switch ( sort_type_ )
			{
			case (int)SortType.kLevel:
				// Higher level first; for levels 10 and 7, b - a is -3, so the level 10 entry goes
				// first.
				this.friend_data_list_.Sort( ( a, b ) =>
					{ 
						return ( int )( b.level - a.level );
					} 
				);
				break;

			case (int)SortType.kLogin:
				// Larger lastLoginDate values come first.
				this.friend_data_list_.Sort( ( a, b ) =>
				                             { 
					return ( int )( b.lastLoginDate - a.lastLoginDate );
				} 
				);
				break;
			case (int)SortType.kHitRate:
				this.friend_data_list_.Sort( ( a, b ) =>
				{
					// A friend with no predictions counts as 0 rather than dividing by zero.
					float a_hit_rate = a.friendInfo.totalPrediction <= 0 ? 0 : (float)a.friendInfo.hittimes / a.friendInfo.totalPrediction;
					float b_hit_fate = b.friendInfo.totalPrediction <= 0 ? 0 : (float)b.friendInfo.hittimes / b.friendInfo.totalPrediction;
					float result = b_hit_fate - a_hit_rate;

					// Mapped to -1, 0 or 1 so small fractions are not cut to 0 by an int cast; for
					// a at 3/4 and b at 1/2, result is -0.25, so a goes first.
					if( result > 0 )
					{
						return 1;
					}
					else if( result < 0 )
					{
						return -1;
					}
					else
					{
						return 0;
					}
				} 
				);
				break;
			}

			// Items are built only after sorting, in the sorted order.
			this.friend_list_.CreateList( this.friend_data_list_ );
		}
		
		//--------------------------------
		// リストクリア
		//--------------------------------
		public void ClearList() {
			this.friend_list_.AllDespown();

			// リスト位置を移動させる
			this.friend_list_.transform.localPosition = Vector2.zero;
			// Together with the zeroed local position, this puts the list back at its top.
			this.friend_list_.ui_panel.clipOffset = new Vector2( 0.0f, 20.0f );
		}
	}
}
