/*
 * Shows a confirm popup with OK and cancel buttons, one of several backgrounds and optional
 * amethyst counts, and reports the pressed button through a callback. Initialize must run first:
 * it wires both buttons to OnButton, caches their parent transforms, hides every background and
 * hides the popup. Setup places the buttons, picks the background and shows the popup, and
 * VisibleAmethyst fills the counts. A press sends the button's flag to the callback and hides the
 * popup. Release drops all references, so it must come last.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.UI;

namespace Academy
{
	namespace MyRoom
	{
		/// <summary>
		/// Selectables popup
		/// </summary>
		public class MyRoomSpecialEventSelectables : MonoBehaviour
		{
			/// <summary>
			/// Each value is also an index into back_sprite_list_; Setup receives it as an int.
			/// </summary>
			public enum BackType
			{
				kBackTypeDefault = kBackTypePop,
				kBackTypePop = 0,
				kBackTypeBlack,
			}

			/// <summary>
			/// Pairs a background sprite with the transform whose world position the button row
			/// moves to when that background is chosen.
			/// </summary>
			[System.Serializable]
			private struct BackObject
			{
				public UISprite	back_sprite_;
				public Transform button_pos_base_trans_;
			}


			[SerializeField] private UIPanel				panel_;
			[SerializeField] private DecisionButton			ok_button_;
			[SerializeField] private DecisionButton			cancel_button_;
			[SerializeField] private Transform				button_pos_y_trans_;
			[SerializeField] private Transform				left_trans_;
			[SerializeField] private Transform				right_trans_;
			[SerializeField] private UILabel				now_amethyst_label_;
			[SerializeField] private UILabel				use_amethyst_label_;
			[SerializeField] private List<BackObject>		back_sprite_list_;

			private Transform			ok_parent_trans_;
			private Transform			cancel_parent_trans_;
			private GameObject			now_amethyst_parent_obj_;
			private GameObject			use_amethyst_parent_obj_;
			private ButtonTemplate.DelegateFlag	callback_button_;			///<コールバック
			private BackType			current_back_type_;

			/// <summary>
			/// 忙しい
			/// </summary>
			public bool is_busy
			{
				// Initialize and OnButton deactivate the object and Setup activates it, so this
				// reads true while the popup is open.
				get { return gameObject.activeSelf; }
			}
			/// <summary>
			/// パネルの深さ値を取得/設定
			/// </summary>
			public int panel_depth
			{
				set { panel_.depth = value; }
				get { return panel_.depth; }
			}

			/// <summary>
			/// 初期化
			/// </summary>
			public void Initialize()
			{
				// These flags are what OnButton receives and passes to the Setup callback: 1 for
				// OK, 0 for cancel.
				ok_button_.return_flag = 1;
				cancel_button_.return_flag = 0;

				ok_button_.SetDelegate		( OnButton );
				cancel_button_.SetDelegate	( OnButton );

				// Setup moves these parents, not the buttons themselves, between the left and
				// right anchors.
				ok_parent_trans_	= ok_button_.transform.parent;
				cancel_parent_trans_= cancel_button_.transform.parent;
				now_amethyst_parent_obj_ = now_amethyst_label_.transform.parent.gameObject;
				use_amethyst_parent_obj_ = use_amethyst_label_.transform.parent.gameObject;


				foreach( BackObject b in back_sprite_list_ ){
					b.back_sprite_.gameObject.SetActive(false);
				}


				gameObject.SetActive(false);
			}

			/// <summary>
			/// ボタン
			/// </summary>
			private void OnButton( int flag )
			{
				//フラグによる戻り値を送る
				if( callback_button_ != null ){
					callback_button_(flag);
				}

				//自身を閉じる
				gameObject.SetActive(false);
			}
			/// <summary>
			/// セットアップ
			/// </summary>
			/// <param name="reverse">If set to <c>true</c> reverse.</param>
			public void Setup( bool reverse, int back_type, ButtonTemplate.DelegateFlag callback )
			{
				//コールバック設定
				callback_button_ = callback;


				//レイヤーへ更新
				ok_button_.ResetLayer();
				cancel_button_.ResetLayer();


				//親オブジェクトはLeftかRightに移動
				ok_parent_trans_.parent		= ( reverse == false ) ? right_trans_ : left_trans_;
				cancel_parent_trans_.parent	= ( reverse == false ) ? left_trans_ : right_trans_;


				//相対位置を０にしておく(親オブジェクトの影響を受けないように)
				ok_parent_trans_.localPosition		= Vector3.zero;
				cancel_parent_trans_.localPosition	= Vector3.zero;


				// Only the sprite whose index equals back_type stays shown; back_type must be a
				// valid index into back_sprite_list_, or the lookup below throws.
				for( int i = 0;i < back_sprite_list_.Count;i ++ ){
					BackObject	b = back_sprite_list_[i];

					b.back_sprite_.gameObject.SetActive((int)back_type == i);
				}

				button_pos_y_trans_.position = back_sprite_list_[back_type].button_pos_base_trans_.position;
				current_back_type_ = (BackType)back_type;

				//起こす
				gameObject.SetActive(true);
			}
			/// <summary>
			/// 現在のアメジストの表示
			/// </summary>
			/// <param name="use_num">0以下で停止</param>
			public void VisibleAmethyst( bool now_visible, int use_num )
			{
				// The held count is read from the user's item data at call time, so calling again
				// refreshes it.
				if(now_visible == true){
					int amethyst = GameSystem.user.item_data.amethyst;
					now_amethyst_label_.text = amethyst.ToString();
				}
				// With use_num of 0 or less, the label text is left as it was and only its parent
				// is hidden.
				if(0 < use_num){
					use_amethyst_label_.text = use_num.ToString();
				}
				now_amethyst_parent_obj_.SetActive(now_visible);
				use_amethyst_parent_obj_.SetActive(0 < use_num);
			}
			/// <summary>
			/// 削除処理
			/// </summary>
			public void Release()
			{
				// After this the fields are null, so no other method may be called.
				ok_button_.DelegateClear();
				cancel_button_.DelegateClear();

				panel_ = null;
				ok_button_ = null;
				cancel_button_ = null;
				now_amethyst_label_ = null;
				use_amethyst_label_ = null;
				ok_parent_trans_ = null;
				cancel_parent_trans_ = null;
				now_amethyst_parent_obj_ = null;
				use_amethyst_parent_obj_ = null;
				callback_button_ = null;
			}
		}
	}
}
