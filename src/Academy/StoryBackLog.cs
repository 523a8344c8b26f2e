/*
 * Keeps a scrolling backlog of story text in a root panel that slides between its starting x
 * position (closed) and x = 0 (open). AddLog wraps incoming text into lines in log_list_ and
 * creates one TextWindowLine per line; when an opening slide finishes, SetupTextCoroutine waits
 * for those line objects, sets the scroll limits and draws the text. Slide and BeforeSlideSetup
 * turn off the surrounding buttons and colliders through StoryColliderEnabled, and OnSlideComplete
 * turns them back on. Update and LateUpdate keep the log camera, its StoryBacklogCameraLimit and
 * the clipping offset in step with the root while it is dragged or sliding.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Academy
{
		namespace Story
		{
				public class StoryBackLog : StoryTextLineBase
				{
						[SerializeField]
						private bool seal_log_;//!< 読み込みが終わるまでログに追加しない
						[SerializeField]
						private GameObject root_;//!< ルート
						[SerializeField]
						private AdvLuaController lua_ctrl_;//!< ストーリー読み込みコントローラ
						[SerializeField]
						private UISprite background_;//!< バックログ画面 背景
						[SerializeField]
						private Camera log_camera_;									//!< ログスクロールに使用するカメラ
						[SerializeField]
						private StoryBacklogCameraLimit log_camera_limit_;	//!< ログスクロールに使用するカメラの制限
						[SerializeField]
						private StoryBackLogDragSwitcher main_area_;//!< ログカメラスクロール判断領域
						[SerializeField]
						private TextWindowLine text_line_prefab_;//!< ログの一文
						[SerializeField]
						private UIPanel text_clipping_panel_;//!< switcherを包んでいるパネル
						[SerializeField]
						private UISlider slider_;
						[SerializeField]
						private StoryButtonTemplate return_scene_button_;//!< 元の画面に戻る
						[SerializeField]
						private StoryReturnToButton back_button_;//!< 現在開いているログブックを閉じる
						[SerializeField]
						private StoryAutoButton auto_button_;
						[SerializeField]
						private StoryLookAroundButton look_around_button_;
						[SerializeField]
						private TextWindow text_window_;//!< テキストウィンドウ本体
						[SerializeField]
						private StoryColliderEnabled collider_enabled_;
						public bool daily_print_open_;//!< ログブックが開いたことがあるかどうか
						/// <summary>
						/// Set in Start to the number of non-null UILabel components under the line
						/// prefab, inactive ones included; AddLog measures the free space on each
						/// line against it.
						/// </summary>
						private float max_str_size_;//!< ログの最大文字数
						private float last_limit_max_x_;//!< クリッピングパネル最後端の位置
						private float base_trans_pos_x_;//!< ログブックを初期状態にしたときの座標基準
						private Transform trans_root_;//!< root_のTransform
						private bool active_;//!< アクティブかどうか
						private bool swiping_;//!< ログがスワイプ中になっているかのフラグ
						private bool slide_active_;//!< ログが平行移動中になっているかのフラグ
						private bool force_visible_text_;//!< 強制的にログを可視化しているかのフラグ
						private bool last_look_around_enabled_;//!< ログを開く前の見回しボタンの有効状態
						private int current_text_index_;
						private Vector3 swipe_start_pos_;
						private int difference_count_;
						/// <summary>
						/// Wrapped lines, newest first: AddLog only ever appends to or inserts at
						/// index 0.
						/// </summary>
						private List<string> log_list_;//!< log用の文字列
						/** スライド中かどうか */
						public bool is_busy{ get { return slide_active_; } }
						/** ログが表示状態になっているか */
						public bool active{ get { return active_; } }
						/** スワイプ中かどうか */
						public bool is_swiping{ get { return swiping_; } }
						/** ログブックを初期状態にしたときの座標基準 */
						public float base_trans_pos_x{ get { return base_trans_pos_x_; } }
						/** ルートオブジェクト */
						public GameObject root{ get{ return root_; } }
						/** 背景オブジェクト */
						public UISprite background{ get{ return background_; } }
						/** ログに内容を追加する */
						public void AddLog ( string add_text )
						{
								// While sealed, text is dropped rather than queued.
								if( seal_log_ ) return;

								int index = 0;
								add_text = ConvertText ( add_text );
								while( index < add_text.Length )
								{
										string add_char = add_text.Substring ( index++, 1 );
										bool return_flag = string.Equals ( add_char, "\n" );
										// A character is appended to the newest line only if it is
										// not a newline, a line exists, and that line is not
										// already at max_str_size_; otherwise a new line is
										// started below.
										if( !return_flag && 0 < log_list_.Count && log_list_[0].Length != max_str_size_ )
										{
												if( IsLHW ( add_char ) )
												{
														// Each kind of character needs a different amount of
														// free space. With max_str_size_ = 10 and a
														// 9-character newest line, 1 remains: a character
														// passing IsLHW still fits, but one passing IsLEW
														// needs 3 and any other needs 2, so either of those
														// starts a new line.
														if( max_str_size_ - log_list_[0].Length >= 1.0f )
														{
																log_list_[0] += add_char;
																continue;
														}
												} else
												if( IsLEW ( add_char ) )
												{
														if( max_str_size_ - log_list_[0].Length >= 3.0f )
														{
																log_list_[0] += add_char;
																continue;
														}
												} else
												if( max_str_size_ - log_list_[0].Length >= 2.0f )
												{
														log_list_[0] += add_char;
														continue;
												}
										}

										// A newline becomes an empty line at index 0, and the
										// characters that follow are appended to it.
										if( return_flag ) add_char = string.Empty;
										log_list_.Insert ( 0, add_char );
										// Every new line gets a matching TextWindowLine one frame
										// later, so lines_ can lag behind log_list_ for a while.
										StartCoroutine ( CreateTextLine () );
								}
						}
						/** 表示形式に特化して表示しやすいように文字列を変換する */
						protected override string SimpleConvertText ( string text )
						{
								text = base.SimpleConvertText ( text );
								// Removes every match of regex_str_color_ after the base
								// conversion.
								return regex_str_color_.Replace ( text, string.Empty );
						}
						/** 文字表示に必要な処理を行う */
						IEnumerator SetupTextCoroutine ()
						{
								// Re-enabled by ProcessWasDraw once drawing has finished.
								back_button_.enabled_button = false;
								// Waits for CreateTextLine to catch up, showing the loading icon
								// in the meantime.
								if( log_list_.Count != lines_.Count )
								{
										GameSystem.scene_manager.ActiveLoadingIcon ( true );
										while( log_list_.Count != lines_.Count )
										{
												yield return 0;
										}
										GameSystem.scene_manager.ActiveLoadingIcon ( false );
								}
								current_text_index_ = 0;

								string text = string.Empty;
								// Takes no more entries than there are line objects, newest first,
								// and joins them with newlines; the trailing newline is removed
								// below.
								List<string> buffer = log_list_.GetRange ( 0, Mathf.Min ( log_list_.Count, lines_.Count ) );
								for( int i = 0; i < buffer.Count; i++ )
										text += buffer[i] + "\n";
								if( text.Length > 0 )
										text = text.Remove ( text.Length - 1, 1 );
								// The scroll limits and slider are reset before the text is drawn.
								SetupColliderSize ();
								yield return StartCoroutine ( ProcessDraw ( text ) );
						}
						IEnumerator CreateTextLine ()
						{
								TextWindowLine line = Instantiate<TextWindowLine> ( text_line_prefab_ ) as TextWindowLine;
								// The count is read before Add, so the names run LogLine 0, 1, 2
								// and so on.
								line.name = "LogLine " + lines_.Count;
								line.transform.parent = text_clipping_panel_.transform;
								// Placed at the panel origin with an identity transform;
								// ProcessPreDraw sets the real position later.
								line.transform.localPosition = Vector3.zero;
								line.transform.localRotation = Quaternion.identity;
								line.transform.localScale = Vector3.one;
								line.Setup ();
								lines_.Add ( line );
								yield return 0;
						}
						/** 表示内容をクリアする */
						public void Clear ()
						{
						}
						/** スライドする */
						public void Slide ( int flag )
						{
								Slide ( flag, false );
						}
						void Slide ( int flag, bool force_visible_text )
						{
								float now_trans_pos_x = trans_root_.localPosition.x;
								// Picks the target from the current x. With base 600 and flag 1
								// the threshold is 560, so a root at x = 500 opens to 0. With flag
								// 0 the threshold is 40, so the same root closes to 600.
								bool visible = now_trans_pos_x < Mathf.Abs ( base_trans_pos_x_ * flag - 40.0f );
								float goal_trans_pos_x = visible ? 0.0f : base_trans_pos_x_;
								// Ignored while a slide is running or the object is inactive, and
								// also when the log is already in the target state and at the
								// target position.
								if( slide_active_ || !gameObject.activeSelf || active_ == visible && now_trans_pos_x == goal_trans_pos_x )
								{
										if( active_ == visible && now_trans_pos_x == goal_trans_pos_x )
										{
												// Reaching the open position again restores the
												// scroll limit that Update overwrote during the
												// drag.
												if( goal_trans_pos_x != base_trans_pos_x_ )
														log_camera_limit_.limit_max_x = last_limit_max_x_;
												swiping_ = false;
										}
										return;
								}

								BeforeSlideSetup ( visible, force_visible_text );
								// Stops any running move tween on the root before starting a new
								// one.
								iTween.Stop ( root_, "move" );
								Hashtable arguments = new Hashtable ();
								arguments.Add ( "x", goal_trans_pos_x );
								arguments.Add ( "time", 0.2f );
								arguments.Add ( "islocal", true );
								arguments.Add ( "easetype", iTween.EaseType.easeOutQuart );
								// OnSlideComplete receives visible when the 0.2 s tween ends and
								// commits the new state.
								arguments.Add ( "oncomplete", "OnSlideComplete" );
								arguments.Add ( "oncompletetarget", gameObject );
								arguments.Add ( "oncompleteparams", visible );
								iTween.MoveTo ( root_, arguments );
						}
						/** スライドが始まる前に必要な設定に変更する */
						public void BeforeSlideSetup ( bool visible, bool force_visible_text )
						{
								if( !force_visible_text ) Clear ();
								// The look-around state is saved only when opening from closed, so
								// closing can restore it.
								if( !active_ && visible )
										last_look_around_enabled_ = look_around_button_.enabled_button;
								// Takes a snapshot of the registered colliders and disables them
								// without changing button flags; OnSlideComplete restores them
								// with Load(false).
								collider_enabled_.Save ( false, false );
								back_button_.enabled_button = false;
								return_scene_button_.enabled_button = false;
								auto_button_.enabled_button = false;
								look_around_button_.enabled_button = false;
								force_visible_text_ = force_visible_text;
								// Blocks drag forwarding by the switcher until the slide ends.
								main_area_.stop = true;
								slide_active_ = true;
						}
						/** スライドアニメーションが終わったときに呼ばれる */
						public void OnCloseLogComplete ()
						{
								// Runs the closed-state completion directly, with no tween.
								OnSlideComplete ( false );
						}
						/** スライドアニメーションが終わったときに呼ばれる */
						void OnSlideComplete ( bool visible )
						{
								bool last_state = active_;
								active_ = visible;
								swiping_ = false;
								slide_active_ = false;
								main_area_.stop = false;
								// Once set to true by an opening slide, it stays true.
								daily_print_open_ |= visible;
								collider_enabled_.Load ( false );

								if( visible )
								{
										text_window_.main_area_active = false;
										// When the slide was forced, the existing text is kept and
										// only the stored scroll limit is restored.
										if( !force_visible_text_ )
												StartCoroutine ( SetupTextCoroutine () );
										else log_camera_limit_.limit_max_x = last_limit_max_x_;

										// Buttons are only changed when the open state actually
										// flips.
										if( active_ != last_state )
										{
												back_button_.enabled_button = true;
												return_scene_button_.enabled_button = false;
												auto_button_.enabled_button = false;
												look_around_button_.enabled_button = false;
										}
								} else
								{
										text_window_.main_area_active = true;
										if( force_visible_text_ ) Clear ();
										// Lines the clip offset up with the panel again, which
										// undoes any camera scroll.
										float x = text_clipping_panel_.transform.localPosition.x * -1.0f;
										text_clipping_panel_.clipOffset = new Vector2 ( x, 0.0f );
										if( active_ != last_state )
										{
												return_scene_button_.enabled_button = true;
												auto_button_.enabled_button = true;
												look_around_button_.enabled_button = last_look_around_enabled_;
										}
										// Pairs with the SetAutoChangeResume(true) call made when
										// a swipe starts.
										lua_ctrl_.SetAutoChangeResume ( false );
								}
						}
						/** タップが可能なオブジェクトのサイズを設定する */
						void SetupColliderSize ()
						{
								int count = log_list_.Count;
								float default_font_size = text_line_prefab_.default_font_size;
								// Each line takes 1.2 times the font size. With size 30 and 20
								// lines: pitch 36, camera limit 36 × (20 − 13) = 252, content
								// width 36 × 20 − 6 = 714. With 13 lines or fewer the limit is 0.
								float font_gap = default_font_size * 0.2f;
								float total_font_size = default_font_size + font_gap;
								float total_font_size_sub = total_font_size * count - font_gap;
								log_camera_.transform.localPosition = Vector3.zero;
								last_limit_max_x_ = Mathf.Max ( total_font_size * ( count - 13 ), 0.0f );
								log_camera_limit_.limit_max_x = last_limit_max_x_;

								float x = text_clipping_panel_.transform.localPosition.x * -1.0f;
								text_clipping_panel_.clipOffset = new Vector2 ( x, 0.0f );
								// baseClipRegion.z is the clip width. Content wider than the clip
								// leaves no drag direction sealed; content that fits seals drag
								// target 0.
								if( text_clipping_panel_.baseClipRegion.z < total_font_size_sub )
								{
										main_area_.seal_drag_index = -1;
										slider_.value = 0.0f;
								} else
								{
										main_area_.seal_drag_index = 0;
										slider_.value = 0.0f;
								}
						}
						/** １行を描画する前に必要な初期化処理を行う */
						protected override IEnumerator ProcessPreDraw ( List<string> guaranty_text_line )
						{
								for( int i = 0; i < lines_.Count; i++ )
								{
										// Walks the lines in ring order from current_line_index_,
										// placing the i-th one at i × 1.2 × font size, then
										// empties and disables it.
										int line_index = ( current_line_index_ + i ) % lines_.Count;
										TextWindowLine line = lines_[line_index];
										float pos_x = line.default_font_size + line.default_font_size * 0.2f;
										line.transform.localPosition = new Vector3 ( pos_x * i, 0.0f, 0.0f );
										line.SetText ( string.Empty );
										line.enabled = false;
								}
								yield return 0;
						}
						/** 文字を描画した後に必要な処理を行う */
						protected override IEnumerator ProcessWasDraw ( int last_line_index )
						{
								// Turns back on the back button that SetupTextCoroutine turned
								// off.
								back_button_.enabled_button = true;
								yield return 0;
						}
						void OnPressLog ( int f )
						{
						}
						void OnReleaseLog ( int f )
						{
								// Releasing a drag of target 1 makes a forced slide with flag 0,
								// which keeps the current text.
								if( main_area_.drag_target_index == 1 ) Slide ( 0, true );
						}
						/** 初期化を行う */
						protected override void Start ()
						{
								base.Start ();
								main_area_.SetPressDelegate ( OnPressLog );
								main_area_.SetReleaseDelegate ( OnReleaseLog );
								back_button_.enabled_button = false;
								active_ = false;
								swiping_ = false;
								slide_active_ = false;
								force_visible_text_ = false;
								lump_draw_text = true;
								is_drawing_ = false;
								last_look_around_enabled_ = false;
								current_line_index_ = 0;
								current_text_index_ = 0;
								difference_count_ = 0;
								trans_root_ = root_.transform;
								// The closed position is the root's starting x; the open position
								// is 0.
								base_trans_pos_x_ = trans_root_.localPosition.x;
								List<UILabel> labels = new List<UILabel> ();
								text_line_prefab_.transform.GetComponentsInChildren<UILabel> ( true, labels );
								labels.RemoveAll ( delegate ( UILabel label ) { return label == null; } );
								max_str_size_ = labels.Count;
								log_list_ = new List<string> ();
								log_list_.Clear ();
								daily_print_open_ = false;
						}
						/** ルートの位置とログカメラを更新する */
						void Update ()
						{
								UpdateCheckSwipeLimit ();
								if( main_area_.pressed )
								{
										Vector3 pos = trans_root_.localPosition;
										// While the area is pressed, the root is kept between 0
										// (open) and base_trans_pos_x (closed).
										if( pos.x < 0.0f )
												pos.x = 0.0f;
										else if( pos.x > base_trans_pos_x )
												pos.x = base_trans_pos_x;
										trans_root_.localPosition = pos;
								}
								// While the root is dragged or sliding, the camera and its upper
								// limit follow the negated root x.
								if( main_area_.drag_target_index == 1 || is_busy )
								{
										log_camera_limit_.limit_max_x = trans_root_.localPosition.x * -1.0f;
										log_camera_.transform.localPosition = new Vector3 ( log_camera_limit_.limit_max_x, 0.0f, 0.0f );
								}
						}
						/* クリッピング位置をカメラの位置に合わせる */
						void LateUpdate ()
						{
								// At other times the clip offset follows the camera, clamped to
								// its limits and shifted by the panel's own position.
								if( log_camera_ != null && main_area_.drag_target_index != 1 && !is_busy )
								{
										float x = log_camera_.transform.localPosition.x;
										x = Mathf.Max ( x, log_camera_limit_.limit_min_x );
										x = Mathf.Min ( x, log_camera_limit_.limit_max_x );
										float x1 = text_clipping_panel_.transform.localPosition.x * -1.0f + x;
										text_clipping_panel_.clipOffset = new Vector2 ( x1, 0.0f );
								}
						}

						protected override void OnDestroy ()
						{
								base.OnDestroy ();
								root_ = null;
								lua_ctrl_ = null;
								background_ = null;
								log_camera_ = null;
								main_area_ = null;
								text_line_prefab_ = null;
								text_clipping_panel_ = null;
								slider_ = null;
								return_scene_button_ = null;
								back_button_ = null;
								auto_button_ = null;
								look_around_button_ = null;
								text_window_ = null;
								trans_root_ = null;
								log_list_.Clear ();
						}
						/** スワイプが始まったかの確認 */
						void UpdateCheckSwipeLimit ()
						{
								// Only checked while not swiping; OnSlideComplete or an early
								// return in Slide clears the flag.
								if( !swiping_ )
								{
										float pos_x = trans_root_.localPosition.x;
										// A swipe has started once the root leaves the rest
										// position for the current state: 0 when open,
										// base_trans_pos_x_ when closed.
										swiping_ = active_ ? pos_x != 0.0f : pos_x != base_trans_pos_x_;
										if( swiping_ )
												lua_ctrl_.SetAutoChangeResume ( true );
								}
						}
				}
		}
}
