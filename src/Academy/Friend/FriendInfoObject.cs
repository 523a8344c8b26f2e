/*
 * Fills a classmate detail panel and builds that classmate's avatar texture. Preparation wires the
 * detail, avatar, zoom and friend buttons and starts the coordinator's bind load. Callers then
 * fill the labels through SetDegreeName, SetContributionName and SetClassGoal, and run LoadResorce
 * as a coroutine to turn the equipment in class_mate_data into coordinator avatar entries before
 * the texture is made. Tapping the small avatar opens a zoomed copy behind a fade and a new button
 * layer, and tapping the zoomed one closes it and undoes both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Academy.Friend
{
	public class FriendInfoObject : FriendObjectBase
	{
		/// <summary>
		/// Groups the inspector references for the classmate half of the panel so they serialize as
		/// one block.
		/// </summary>
		[System.Serializable]
		public class FriendDataObj{
			//---------------------------------------
			// クラスメイトデータ
			//---------------------------------------
			// 詳細ボタン
			public UI.ButtonTemplate 			detile_button_;
			// 稀人アバター
			public UITexture 					avater_tex_;
			// 稀人アバター決定ボタン
			public UI.ButtonTemplate 			avater_decision_button_;

			/// <summary>
			/// Filled in list order by SetDegreeName, one label per degree entry.
			/// </summary>
			public List<UILabel> 	degree_label_list_ 			 = new List<UILabel>();
			/// <summary>
			/// Fixed slot order used by SetContributionName: 0 wand, 1 overcoat, 2 wear, 3 shoes, 4
			/// accessory, so it needs at least five labels.
			/// </summary>
			public List<UILabel> 	Coordination_label_list_	 = new List<UILabel>();

			// 已に友達ラベル
			public GameObject				already_friend_obj_;
			// 申請ボタン
			public GameObject				friend_button_obj_;

			/// <summary>
			/// Rank and contribution labels written by SetClassGoal.
			/// </summary>
			public ClassGoalData			class_goal_data_;

			// 貢献度アイコン
			public UISprite					friend_icon_sprite_;

		}

		[System.Serializable]
		public class ClassGoalData{
			public UILabel					degree_of_contribution_label_;
			public UILabel					degree_point_;
		}

		//---------------------------------------
		// 総合戦績詳細へ遷移するボタン処理
		//---------------------------------------
		public FriendObjectBase.PushDelegate push_detail_button{ get; set; }

		//---------------------------------------
		// 稀人設定
		//---------------------------------------
		[SerializeField]
		private FriendDataObj				friend_data_param_ = new FriendDataObj();

		[SerializeField]
		private GameObject					param_base_obj_;

		[SerializeField]
		private GameObject					friend_chara_obj_;

		[SerializeField]
		private UILabel						friend_chara_name_;

		[SerializeField]
		private GameObject					zoom_avater_obj_;

		[SerializeField]
		private Common.ZoomObjectController	zoom_obj_ctl_;

		[SerializeField]
		private UI.ButtonTemplate			friend_button_;

		[SerializeField]
		private CharacterCoordinator		coordinator_;

		[SerializeField]
		private Common.MoveCurveAnimation	friend_window_move_;

		[SerializeField]
		private Common.MoveCurveAnimation	friend_avater_move_;

		/// <summary>
		/// Running texture build from the coordinator, kept so a new LoadResorce call can stop the
		/// previous build before starting its own.
		/// </summary>
		private System.Collections.IEnumerator 	make_tex_;

		public FriendObjectBase.PushDelegate push_friend_button{ get; set; }

		public Common.MoveCurveAnimation friend_window_move{
			get{ return this.friend_window_move_; }
		}

		public Common.MoveCurveAnimation friend_avater_move{
			get{ return this.friend_avater_move_; }
		}

		/// <summary>
		/// Source of the equipment read by LoadResorce, so it must be set before that coroutine
		/// starts.
		/// </summary>
		public API.ClassMateData class_mate_data{
			get;
			set;
		}

		//---------------------------------------
		// 準備
		//---------------------------------------
		public override void Preparation( FriendController in_controller ){
			base.Preparation( in_controller );

			//-----------------------------------
			// クラスメイト処理
			//-----------------------------------
			this.friend_data_param_.detile_button_.SetDelegate( this.ClassmateDetailButton );
			// The avatar and zoom buttons form a pair that opens and closes the zoomed view; see
			// AvaterClickEvent and ZoomAvaterClickEvent.
			this.friend_data_param_.avater_decision_button_.SetDelegate( this.AvaterClickEvent );
			this.zoom_obj_ctl_.decision_button.SetDelegate( this.ZoomAvaterClickEvent );

			//-----------------------------------
			// 友達処理
			//-----------------------------------
			this.friend_button_.SetDelegate( this.PushFriendButton );
			// The coordinator is initialised and its bind load started here, before LoadResorce
			// queues avatar data on it.
			this.coordinator_.Init( false );
			this.StartCoroutine( this.coordinator_.LoadBind() );
		}

		//---------------------------------------
		// 友達名設定
		//---------------------------------------
		private void SetFriendName( string in_friend_name ) {
			// クラスメイト設定
			this.friend_chara_name_.text = in_friend_name;
		}

		//---------------------------------------
		// 役職名設定
		//---------------------------------------
		public void SetDegreeName( List<API.ClassMateData.DegreeData> in_degree_list ) {
			// 初期化
			foreach( UILabel label in this.friend_data_param_.degree_label_list_ ) {
				// Every label is blanked first, so when the list is shorter than the labels, the
				// leftover labels show nothing rather than the previous classmate's text.
				label.text = string.Empty;
			}

			// 役職設定
			{
				// 役職数分
				int count = 0;
				foreach( API.ClassMateData.DegreeData list in in_degree_list ) {
					// count walks the labels in step with the degrees, so the degree list must not
					// hold more entries than there are labels.
					this.friend_data_param_.degree_label_list_[count].text = list.degreeName;
					count++;
				}
			}
		}

		//---------------------------------------
		// 貢献度名設定
		//---------------------------------------
		public void SetContributionName( API.ClassMateData.EquipmentsData in_equipment ) {
			// 初期化
			foreach( UILabel label in this.friend_data_param_.Coordination_label_list_ ) {
				// Blanked first so a missing slot or a null equipment object leaves empty text
				// instead of stale names.
				label.text = string.Empty;
			}

			if( in_equipment == null ) {
				return;
			}

			// Each slot is written only when that item exists; the label index follows the fixed
			// slot order rather than the order of these checks.
			if( in_equipment.wand != null ) {
				// 杖
				this.friend_data_param_.Coordination_label_list_[ 0 ].text = in_equipment.wand.equipName;
			}

			if( in_equipment.wear != null ) {
				// 上着
				this.friend_data_param_.Coordination_label_list_[ 2 ].text = in_equipment.wear.equipName;
			}

			if( in_equipment.overcoat != null ) {
				// ローブ
				this.friend_data_param_.Coordination_label_list_[ 1 ].text = in_equipment.overcoat.equipName;
			}

			if( in_equipment.shoes != null ) {
				// 靴
				this.friend_data_param_.Coordination_label_list_[ 3 ].text = in_equipment.shoes.equipName;
			}

			if( in_equipment.accessory != null ) {
				// アクセサリー
				this.friend_data_param_.Coordination_label_list_[ 4 ].text = in_equipment.accessory.equipName;
			}
		}

		//---------------------------------------
		// アバターリセット
		//---------------------------------------
		public void AvaterReset() {
			// Copies the panel avatar texture into the zoom view and puts the small avatar back to
			// 0.8 scale.
			this.zoom_obj_ctl_.ui_texture.mainTexture = this.friend_data_param_.avater_tex_.mainTexture;
			this.friend_data_param_.avater_tex_.transform.localScale = new Vector3( 0.8f, 0.8f, 0.8f );
		}

		//---------------------------------------
		// 初期化
		//---------------------------------------
		public IEnumerator LoadResorce( int in_class_color, API.FriendInformationData.FriendListData in_friend_list_data, CharacterCoordinator.MakeFinish in_make_finish ) {
			// Only the sex is read from the friend list entry; all equipment comes from
			// class_mate_data.
			int sex = ( int )in_friend_list_data.charaMakeData.sex;
			// face and hair are read below without null checks, so both must be present.
			API.ClassMateData.EquipmentsData equipment = this.class_mate_data.equipments;
			// Base entry for category 0 with id 0, set for the sex before any part is layered on.
			this.coordinator_.SetAvatarData( new Academy.CharacterAvatar.AvatarData{ 
				avatar_sex			= sex, 
				avatar_category_id	= 0,
				avatar_id			= 0,
				avatar_color_id		= 0
			});

			//---------------------------------------
			// マフラー
			//---------------------------------------
			this.coordinator_.SetAvatarData( new Academy.CharacterAvatar.AvatarData{ 
				avatar_sex			= sex, 
				avatar_category_id	= 7,
				avatar_id			= GameSystem.user.avatar.muffler == true ? in_class_color : -1,
				avatar_color_id		= 0
			});

			// Missing wear falls back to id 1, while other missing slots pass -1; see
			// SetAvaterData for how 1 and -1 are handled.
			this.SetAvaterData( 
				sex, 
				equipment.face.equipId, 
				Academy.CharacterAvatar.AvatarCategory.head );

			this.SetAvaterData( 
				sex, 
				equipment.hair.equipId, 
				Academy.CharacterAvatar.AvatarCategory.hair );

			this.SetAvaterData( 
				sex, 
				equipment.wear == null ? 1 : equipment.wear.equipId, 
				Academy.CharacterAvatar.AvatarCategory.cloth );

			this.SetAvaterData( 
				sex, 
				equipment.overcoat == null ? -1 : equipment.overcoat.equipId, 
				Academy.CharacterAvatar.AvatarCategory.cloak );

			this.SetAvaterData( 
				sex, 
				equipment.shoes == null ? -1 : equipment.shoes.equipId, 
				Academy.CharacterAvatar.AvatarCategory.Shoes );

			this.SetAvaterData( 
				sex, 
				equipment.hat == null ? -1 : equipment.hat.equipId, 
				Academy.CharacterAvatar.AvatarCategory.hat );

			this.SetAvaterData( 
				sex, 
				equipment.wand == null ? -1 : equipment.wand.equipId, 
				Academy.CharacterAvatar.AvatarCategory.cane );

			this.SetAvaterData( 
				sex, 
				equipment.accessory == null ? -1 : equipment.accessory.equipId, 
				Academy.CharacterAvatar.AvatarCategory.accessory );

			this.SetAvaterData(
				sex, 
				equipment.mascotR == null ? -1 : equipment.mascotR.equipId,
				Academy.CharacterAvatar.EquipCategory.MascotR );

			this.SetAvaterData(
				sex, 
				equipment.mascotL == null ? -1 : equipment.mascotL.equipId,
				Academy.CharacterAvatar.EquipCategory.MascotL );

			// Stops any earlier build so two MakeTex coroutines never write the same coordinator
			// texture at once.
			if( this.make_tex_ != null ) {
				this.StopCoroutine( this.make_tex_ );
				this.make_tex_ = null;
			}
			this.make_tex_ = this.coordinator_.MakeTex( in_make_finish );
			// Yielding on the started coroutine makes callers of LoadResorce wait until the
			// texture build and in_make_finish are done.
			yield return this.StartCoroutine( this.make_tex_ );
		}
		
		//---------------------------------------
		// アバターデータ変更
		//---------------------------------------
		private void SetAvaterData( int in_sex, int in_avater_id, Academy.CharacterAvatar.AvatarCategory in_category ) {
			// Both enum overloads only cast the category to int, so head, hair and the rest and
			// the mascot slots share one code path.
			this.SetAvaterData( in_sex, in_avater_id, ( int )in_category );
		}
		
		private void SetAvaterData( int in_sex, int in_avater_id, Academy.CharacterAvatar.EquipCategory in_category ) {
			this.SetAvaterData( in_sex, in_avater_id, ( int )in_category );
		}

		/// <summary>
		/// Id 0 is skipped entirely; 1 and negatives such as -1 go to the coordinator unchanged
		/// with colour 0; any id above 1 is split by AvaterIdSplit into element 0 as the part id
		/// and element 1 as the colour id.
		/// </summary>
		private void SetAvaterData( int in_sex, int in_avater_id, int in_category ) {
			// 設定NONEの場合処理しない
			if( in_avater_id == 0 ) {
				return;
			}

			// 暫定
			if( in_avater_id <= 1 ) {
				// キャラ性別と部位種類だけ設定
				this.coordinator_.SetAvatarData( new Academy.CharacterAvatar.AvatarData{ 
					avatar_sex			= in_sex, 
					avatar_category_id	= in_category,
					avatar_id			= in_avater_id,
					avatar_color_id		= 0
				});
			} else {
				int[] avater_id = Academy.Common.Utility.AvaterIdSplit( in_avater_id );

				this.coordinator_.SetAvatarData( new Academy.CharacterAvatar.AvatarData{ 
					avatar_sex			= in_sex, 
					avatar_category_id	= in_category,
					avatar_id			= avater_id[ 0 ],
					avatar_color_id		= avater_id[ 1 ]
				});
			}
		}

		//---------------------------------------
		// 貢献度、貢献度ﾎﾟｲﾝﾄ設定
		//---------------------------------------
		public void SetClassGoal( API.ClassMateData in_class_mate_data ) {

			// クラス目標ﾎﾟｲﾝﾄ
			this.friend_data_param_.class_goal_data_.degree_of_contribution_label_.text = in_class_mate_data.privateRank.ToString() + "位";
			// For example privateRank 3 and contribution 120 show as "3位" and "120pt".
			this.friend_data_param_.class_goal_data_.degree_point_.text = in_class_mate_data.contribution.ToString() + "pt";
		}

		/// <summary>
		/// The button flag is ignored, and push_detail_button must be assigned before the button is
		/// pressed.
		/// </summary>
		private void ClassmateDetailButton( int flag ) {
			this.push_detail_button();
		}

		private void PushFriendButton( int in_flag ) {
			this.push_friend_button();
		}
		#region 継承メソッド
		/// <summary>
		/// Does nothing and does not call base.Hide, so the panel keeps its state whatever
		/// hide_status is passed.
		/// </summary>
		public override void Hide ( HideStates hide_status )
		{
		}
		#endregion

		/// <summary>
		/// Only flag 0 opens the zoom; NextLayer here is paired with BackLayer in
		/// ZoomAvaterClickEvent.
		/// </summary>
		private void AvaterClickEvent( int in_flag ) {
			if( in_flag == 0 )
			{
				GameSystem.fade_controller.FadeOn( 1, 0.7f );
				GameSystem.button_controller.NextLayer();	// 戻るボタン用
				this.zoom_obj_ctl_.gameObject.SetActive(true);
				this.friend_chara_obj_.SetActive( false );
			}
		}
		
		private void ZoomAvaterClickEvent( int in_flag ) {
			if( in_flag == 0 ) {
				GameSystem.fade_controller.FadeOff();
				GameSystem.button_controller.BackLayer();
				this.friend_chara_obj_.SetActive( true );
				this.zoom_obj_ctl_.gameObject.SetActive(false);
				// The zoom controller's position is reset after hiding, so the next open starts
				// from its default position.
				this.zoom_obj_ctl_.RestPosition();
			}
		}

		private void FriendStatusSwitch() {
		}

	}
}
