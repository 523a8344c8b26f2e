/*
 * Adds drag handling to the story button on top of a required UIDragObject. While the button is
 * pressed, Update turns the frame-to-frame change of the pointer's world position into a per-axis
 * direction of -1, 0 or 1. It also clamps the drag target's local position to a min/max box. Press
 * records the start position, Release marks it invalid and applies the clamp once more. Initialize
 * must run before the forwarding properties are used.
 */
using UnityEngine;
using Academy.UI;

namespace Academy.Story 
{
	//!< ドラッグ機能付きの汎用のボタンコンポーネント.
	[RequireComponent(typeof(UIDragObject))]
	public class StoryDragButton : StoryButtonTemplate 
	{
		[SerializeField]
		private float permissible_range_ = 0.0001f;		// ドラッグ方向の判定有効範囲.
		[SerializeField]
		private bool use_drag_dir_ = false;			// ドラッグ方向を利用するかのフラグ.
		[SerializeField]
		private Camera camera_ = null;				// ワールド座標を利用するためのカメラ.
		[SerializeField]
		private bool use_drag_limit_ = false;
		[SerializeField]
		private Vector3 drag_min_limit_position_;	// ドラッグ開始最小値.
		[SerializeField]
		private Vector3 drag_max_limit_position_;	// ドラッグ開始最大値.

		private UIDragObject drag_obj_ = null;

		/// <summary>
		/// Marker for no recorded position; UpdateDragDir does nothing while last_position_ equals
		/// it.
		/// </summary>
		private Vector3 invalid_position_ = new Vector3(-1000.0f, -1000.0f, -1000.0f);

		private Vector3 last_position_ = Vector3.zero;	// 以前のドラッグ位置.

		private Vector3 drag_dir_ = Vector3.zero;	// ドラッグした方向.
												// 移動はXのみ(1.0, 0.0, 0.0) ...右
												// 移動はYのみ(0.0, 1.0, 0.0) ...上
												// 移動はZのみ(0.0, 0.0, 1.0) ...奥
												// 負の値の場合は逆に(-1.0, 0.0, 0.0) ...左 というように動きます.


		// プロパティ.
		public Vector3 drag_dir { get { return drag_dir_; } }
		public Vector3 drag_min_limit_position { get { return drag_min_limit_position_; } set { drag_min_limit_position_ = value; } }
		public Vector3 drag_max_limit_position { get { return drag_max_limit_position_; } set { drag_max_limit_position_ = value; } }
		/// <summary>
		/// These forward to the UIDragObject fetched in Initialize.
		/// </summary>
		public bool drag_obj_enabled { get { return drag_obj_.enabled; } set { drag_obj_.enabled = value; } }
		public bool drag_obj_keep_visible { get { return drag_obj_.restrictWithinPanel; } set { drag_obj_.restrictWithinPanel = value; } }
		public Transform drag_target { get { return drag_obj_.target; } set { drag_obj_.target = value; } }

		public override void Press()
		{
			base.Press();

			if(use_drag_dir_)
			{
				// 押した場合はその時点のドラッグ位置にセットして、離すまで固定する.
				last_position_ = camera_.ScreenToWorldPoint(Input.mousePosition);
			}
		}

		public override void Release()
		{
			base.Release();

			UpdateMovementLimit();	// ドラッグが無い場合、移動制限の更新ができないため.

			if(use_drag_dir_)
			{
				last_position_ = invalid_position_;
			}
		}

		public override void Initialize()
		{
			base.Initialize();
			
			// ドラッグオブジェクトの取得.
			drag_obj_ = GetComponent<UIDragObject>();

			last_position_ = invalid_position_;
			drag_dir_ = Vector3.zero;
		}

		/// <summary>
		/// Direction is updated before the clamp each frame.
		/// </summary>
		private void Update()
		{
			UpdateDragDir();

			UpdateMovementLimit();
		}

		//!< ドラッグ方向の更新.
		private void UpdateDragDir()
		{
			// ドラッグ方向を使う場合に処理を行う.
			if(use_drag_dir_ && pressed && last_position_ != invalid_position_)
			{
				Vector3 now_pos = camera_.ScreenToWorldPoint(Input.mousePosition);

				float x_dir = now_pos.x - last_position_.x;
				float y_dir = now_pos.y - last_position_.y;
				float z_dir = now_pos.z - last_position_.z;

				// 少し丸める.
				drag_dir_.x = (x_dir > permissible_range_) ? 1 : ((x_dir < -permissible_range_) ? -1 : 0);
				drag_dir_.y = (y_dir > permissible_range_) ? 1 : ((y_dir < -permissible_range_) ? -1 : 0);
				drag_dir_.z = (z_dir > permissible_range_) ? 1 : ((z_dir < -permissible_range_) ? -1 : 0);

				// 更新.
				last_position_ = now_pos;
			}
		}

		//!< ドラッグする対象の移動制限の更新.
		private void UpdateMovementLimit()
		{
			// 指が触れていて、ドラッグの対象移動制限の更新.
			if(use_drag_limit_ && pressed)
			{
				// ドラッグに関連したコンポーネント.
				if(drag_target == null)
				{
					return;
				}

				// 制限.
				Vector3 position = drag_target.localPosition;
				// Each axis is clamped on its own; with limits -100 to 100, x = 120 becomes 100.
				if(position.x < drag_min_limit_position_.x)
				{
					position.x = drag_min_limit_position_.x;
				}
				else
				if(position.x > drag_max_limit_position_.x)
				{
					position.x = drag_max_limit_position_.x;
				}

				if(position.y < drag_min_limit_position_.y)
				{
					position.y = drag_min_limit_position_.y;
				}
				else
				if(position.y > drag_max_limit_position_.y)
				{
					position.y = drag_max_limit_position_.y;
				}

				if(position.z < drag_min_limit_position_.z)
				{
					position.z = drag_min_limit_position_.z;
				}
				else
				if(position.z > drag_max_limit_position_.z)
				{
					position.z = drag_max_limit_position_.z;
				}

				drag_target.localPosition = position;
			}
		}

		public override void OnDestroy() 
		{
			base.OnDestroy();
			camera_ = null;
			drag_obj_ = null;
		}
	} // class StoryDragButton.
} // namespace Story.
