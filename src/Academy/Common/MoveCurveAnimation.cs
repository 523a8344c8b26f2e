/*
 * Moves the object's local position toward a chosen point of point_list_, using the curve's value
 * to blend from the position held when StartAnimation is called. The component is enabled only
 * while moving. A non-looping run stops at the curve's last key time, snaps to the full target and
 * calls the end callback. A looping run goes on until StopLoopAnimation.
 */
namespace Academy.Common {
	using System.Collections.Generic;
	using UnityEngine;

	using Action = System.Action;

	public class MoveCurveAnimation : MonoBehaviour {
		public enum MoveType {
			kNone = 0,
			kVertical = 1,
			kHorizontal = 2,
		}
		///<summary>表示・非表示の移動先 (point_list_ の番号、StartAnimation にそのまま渡す)</summary>
		public static class DisplayMode {
			public const int show = 0;
			public const int hide = 1;
		}
		///<summary>予言画面の移動先 (point_list_ の番号)：戻るボタンは kUp・kDown、ジャンは kSitStateMoveA・kUpStateMoveA</summary>
		public enum eType {
			kUp = 0,
			kDown = 1,
			kSitStateMoveA = 0,
			kUpStateMoveA = 1,
		}
		[SerializeField]
		private AnimationCurve animation_ = null;
		[SerializeField]
		private List<Vector3> point_list_ = new List<Vector3>();
		[SerializeField]
		private MoveType move_type_ =  MoveType.kNone;
		[SerializeField]
		private bool is_auto_ = false;
		[SerializeField]
		private bool is_loop_ = false;

		//　座標系はローカル

		//　アニメーションのスタート時のTransform情報
		private Vector3 from_position_ = Vector3.zero;
		//　アニメーションシーケンス則に対する座標変化量
		private Vector3 to_position_ = Vector3.zero;
		//　アニメーションするための時間計測用
		private float timer_ = 0;
		//　アニメーションの終了時間
		private float end_time_ = 0;
		//　アニメーション分子
		private float bunshi_ = 0;

		private Action animation_end_ = null;

		//----- プロパティ -----
		//　アニメーション分子取得
		public float current_timer{ get{ return bunshi_; } }
		//　アニメーションタイプ情報
		public MoveType move_type{ set{ move_type_ = value; } }

		//----- Public Function -----
		//　スタート時のTransform情報を取得
		public void StartAnimation( int in_index, Action in_end = null ) {
			// An index outside point_list_ returns without changing any state. The curve needs at
			// least one key for end_time_.
			if( point_list_.Count <= 0 || point_list_.Count <= in_index ){ return; }

			//　Transform情報初期化
			from_position_ = transform.localPosition;
			end_time_ = animation_[ animation_.length - 1 ].time;

			//　変化量に応じて結果を更新する
			var target_position = point_list_[ in_index ];
			switch( move_type_ ){
				case MoveType.kNone: default: {
					to_position_ = target_position;
					break;
				}
				case MoveType.kVertical: {
					// Vertical keeps the current x and horizontal keeps the current y; kNone takes
					// the whole target.
					to_position_ = new Vector3( from_position_.x, target_position.y, target_position.z );
					break;
				}
				case MoveType.kHorizontal: {
					to_position_ = new Vector3( target_position.x, from_position_.y, target_position.z );
					break;
				}
			}

			timer_ = 0;
			bunshi_ = 0;

			//　ループしなければ終了通知をセットする
			if( !is_loop_ ){
				// Only non-looping runs store in_end; in loop mode the earlier callback stays.
				animation_end_ = null;
				animation_end_ = in_end;
			}
			enabled = true;
		}

		//　ループ中に操作する場合、停止指示来たら座標を任意に決める
		public void StopLoopAnimation( Vector3 in_stop_position ) {
			if( !is_loop_ ){ return; }
			transform.localPosition = in_stop_position;
			timer_ = 0;
			bunshi_ = 0;

			animation_end_ = null;
			enabled = false;
		}

		//　座標を1つずつはっきりさせておく為、render系列で処理を書く
		public void SetPoint( int in_index, Vector3 in_position ) {
			// Takes effect on the next StartAnimation, because the target is computed there.
			point_list_[ in_index ] = in_position;
		}

		//----- Private Function -----
		private void UpdateAnimation() {
			timer_ += Time.smoothDeltaTime;
			bunshi_ = animation_.Evaluate( timer_ );

			//　シーケンス終了
			if ( end_time_ <= timer_ ) {
				timer_ = 0;
				bunshi_ = 1f;

				// The blend vector has z 0, so z stays at from_position_.z: from (0,0,5) to
				// (10,20,9) at 0.5 gives (5,10,5).
				transform.localPosition = from_position_ + Vector3.Scale( to_position_ - from_position_, new Vector3( bunshi_, bunshi_ ) );


				// The callback is copied first because disabling runs OnDisable, which clears
				// animation_end_. The callback may start a new run.
				var end = animation_end_;
				enabled = false;
				if( end != null ){
					end();
				}
				return;
			}
			transform.localPosition = from_position_ + Vector3.Scale( to_position_ - from_position_, new Vector3( bunshi_, bunshi_ ) );
		}
		//　ループ中の場合シーケンスの終了を無視する
		private void UpdateLoopAnimation() {
			timer_ += Time.smoothDeltaTime;
			// Nothing ends the loop here; the curve's own wrap mode decides what a timer_ past the
			// last key returns.
			bunshi_ = animation_.Evaluate( timer_ );
			transform.localPosition = from_position_ + Vector3.Scale( to_position_ - from_position_, new Vector3( bunshi_, bunshi_ ) );
		}

		//----- MonoBehaviour -----
		private void Awake() {
			// Stays disabled until StartAnimation, so Update runs only while a move is active.
			enabled = false;
			if( is_auto_ ){
				StartAnimation( 0 );
			}
		}

		private void Update () {
			if( is_loop_ ){
				UpdateLoopAnimation();
			} else {
				UpdateAnimation();
			}
		
		}
		private void OnDisable() {
			animation_end_ = null;
		}
		private void OnDestroy() {
			animation_end_ = null;
		}
	}
}
