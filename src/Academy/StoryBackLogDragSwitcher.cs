/*
 * Turns presses and drags on an area into drags of one of two targets, chosen by the horizontal
 * direction of the first movement. Press records the starting world point and sends OnPress to
 * both targets. OnDrag fixes the direction once the movement goes past permissible_range_, and
 * from then on forwards each delta to the chosen target only. Release resets the choice for the
 * next press.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Academy
{
		namespace Story
		{
				public class StoryBackLogDragSwitcher : StoryButtonTemplate
				{
						[SerializeField]
						private Camera camera_;
						[SerializeField]
						private List<StoryDragButton> target_list_ = new List<StoryDragButton> ( 2 );
						[SerializeField]
						private float permissible_range_ = 0.0001f;
						private Vector3 last_position_;
						private Vector2 drag_dir_;
						private int drag_target_index_;
						private int seal_drag_index_;
						private bool stop_;
						/// <summary>
						/// A sentinel meaning no press point has been recorded.
						/// </summary>
						private Vector3 invalid_position_ = new Vector3 ( -1000.0f, -1000.0f, -1000.0f );
						/** ドラッグの向き */
						public Vector3 drag_dir{ get { return drag_dir_; } }
						/** ドラッグの向きが確定した場合の、向きで算出されるターゲットのインデックス */
						public int drag_target_index{ get { return drag_target_index_; } }
						/** ドラッグできないターゲットのインデックス */
						public int seal_drag_index{ set { seal_drag_index_ = value; } }
						/** コライダーだけを止める */
						public bool stop{ set { stop_ = value; } }
						/** 領域をタッチする */
						public override void Press ()
						{
								base.Press ();
								// Converts the mouse position to world space so it can be compared
								// with later drag points.
								last_position_ = camera_.ScreenToWorldPoint ( Input.mousePosition );
								drag_dir_ = Vector2.zero;
								drag_target_index_ = -1;
								target_list_.ForEach ( btn => btn.SendMessage ( "OnPress", true ) );
						}
						/** 領域タッチをやめる */
						public override void Release ()
						{
								base.Release ();
								target_list_.ForEach ( btn => btn.SendMessage ( "OnPress", false ) );
								last_position_ = invalid_position_;
								drag_dir_ = Vector2.zero;
								drag_target_index_ = -1;
						}
						/** 初期化を行う */
						public override void Initialize ()
						{
								base.Initialize ();
								last_position_ = invalid_position_;
								drag_dir_ = Vector2.zero;
								drag_target_index_ = -1;
								seal_drag_index_ = -1;
						}
						/** ドラッグしている時に呼ばれる */
						void OnDrag ( Vector2 delta )
						{
								if( stop_ )
										return;

								// The target stays fixed for the rest of the press once it has
								// been chosen.
								if( drag_target_index_ == -1 )
								{
										if( last_position_ != invalid_position_ )
										{
												Vector3 pos_diff = camera_.ScreenToWorldPoint ( Input.mousePosition );
												if( drag_dir_.x == 0.0f )
												{
														float y = pos_diff.x - last_position_.x;
														// The sign of the world x movement gives the
														// direction; movement within ±permissible_range_
														// leaves it undecided.
														drag_dir_.x = y > permissible_range_ ? 1 : y < -permissible_range_ ? -1 : 0;
												}
										}

										if( drag_dir_.x != 0.0f )
										{
												// Clamping maps leftward (−1) to target 0 and
												// rightward (1) to target 1; rightward falls back to
												// 0 when target 0's drag_target already sits at
												// positive x.
												int drag_target_index = ( int )Mathf.Clamp ( drag_dir_.x, 0.0f, 1.0f );
												float pos_x = target_list_[0].drag_target.localPosition.x;
												if( drag_target_index == 1 && pos_x > 0.0f )
														drag_target_index = 0;
												drag_target_index_ = drag_target_index;
										}
								}
								// The sealed index receives no drags, and with the default −1
								// nothing is sealed.
								if( drag_target_index_ != -1 && drag_target_index_ != seal_drag_index_ )
								{
										target_list_[drag_target_index_].SendMessage ( "OnDrag", delta );
								}
						}
						/** 後始末を行う */
						public override void OnDestroy ()
						{
								base.OnDestroy ();
								target_list_.Clear ();
								camera_ = null;
						}
				}
		}
}
