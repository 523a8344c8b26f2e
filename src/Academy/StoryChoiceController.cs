/*
 * Shows a choice menu built from pre-made StoryChoiceItem objects. Initialize collects the items
 * and sorts them by id. AddItem fills them one at a time, and SetupChoice spaces the filled items
 * vertically and fades the panel in. Clicking an item calls OnChoice, which records the id, saves
 * it to StoryExternalData and fades the panel out. Other colliders stay disabled from Open until
 * Close ends.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Academy
{
		namespace Story
		{
				public class StoryChoiceController : MonoBehaviour
				{
						[SerializeField]
						private int[] button_position_y_;//!< ボタンの座標
						[SerializeField]
						private float[] button_back_scale_y_;//!< ボタンの後ろにあるスプライトの高さ
						[SerializeField]
						private string[] sprite_type_;//!< 選択肢ボタンの種類
						[SerializeField]
						private UIPanel panel_;//!< 動きを制御用パネル
						[SerializeField]
						private UISprite back_sprite_;//!< ボタンの背景
						[SerializeField]
						private GameObject root_;//!< ルート
						[SerializeField]
						private Transform item_parent_;//!< 選択肢の親
						[SerializeField]
						private float open_time_ = 0.5f;//!< 開くのにかかる時間
						[SerializeField]
						private float close_time_ = 0.5f;//!< 閉じるのにかかる時間
						[SerializeField]
						private StoryColliderEnabled collider_enabled_;
						private List<StoryChoiceItem> item_list_;//!< 選択肢リスト
						private int result_id_;//!< 結果のID
						private int item_size_;//!< リストのサイズ
						const int invalid_result_id_ = -1;//!< 無効なIDの値
						/** 表示中かどうか */
						public bool is_busy { get { return root_.activeSelf; } }
						/** 結果を返す */
						public int result_id { get { return result_id_; } }
						/** リストにアイテムを値を加える */
						public void AddItem ( string item_text, int color_type )
						{
								// Once every pre-made item is in use, further items are ignored.
								if( item_size_ >= item_list_.Count )
										return;

								StoryChoiceItem item = item_list_[item_size_];
								// color_type indexes sprite_type_, so it must be within that
								// array.
								item.Setup ( item_text, sprite_type_[color_type] );
								item_size_++;
						}
						/** 選択肢アイテムを準備する */
						public void SetupChoice ()
						{
								// With fewer than two items, no layout is done and nothing opens.
								if( item_size_ < 2 )
										return;
								
								int base_y = button_position_y_[item_size_ - 1];
								int total_size = base_y * 2;
								for( int i = 0; i < item_size_; i++ )
								{
										// Spreads the items evenly from +base_y down to −base_y.
										// With 3 items and base_y = 100: s = 0, 0.5, 1 gives y =
										// 100, 0, −100.
										float s = ( float )i / ( item_size_ - 1 );
										float pos_y = total_size - total_size * s - base_y;
										item_list_[i].transform.localPosition = new Vector3 ( 0.0f, pos_y, 0.0f );
								}
								// The background height is taken from the per-count table
								// button_back_scale_y_.
								back_sprite_.transform.localScale = new Vector3 ( 1, button_back_scale_y_[item_size_ - 1], 1 );
								StartCoroutine ( Open () );
						}
						IEnumerator Open ()
						{
								root_.SetActive ( true );
								// Disables the other colliders and updates their button flags;
								// Close restores them with Load().
								collider_enabled_.Save ( false );

								float elapsed = 0.0f;
								if( open_time_ > 0.0f )
								{
										while( elapsed < open_time_ )
										{
												elapsed += Time.deltaTime;
												panel_.alpha = Mathf.Min ( elapsed / open_time_, 1.0f );
												yield return 0;
										}
								} else
								{
										panel_.alpha = 1.0f;
										yield return 0;
								}

								// Buttons become clickable only after the fade-in, so a choice
								// can't be made partway through opening.
								foreach( StoryChoiceItem item in item_list_ )
								{
										item.ActiveItem ();
								}
						}
						IEnumerator Close ()
						{
								// Waits a fixed 0.3 s before fading out.
								yield return new WaitForSeconds ( 0.3f );

								float elapsed = 0.0f;
								if( close_time_ > 0.0f )
								{
										while( elapsed < close_time_ )
										{
												elapsed += Time.deltaTime;
												panel_.alpha = Mathf.Max ( 1.0f - elapsed / close_time_, 0.0f );
												yield return 0;
										}
								} else
								{
										panel_.alpha = 1.0f;
										yield return 0;
								}

								foreach( StoryChoiceItem item in item_list_ )
										item.gameObject.SetActive ( false );

								collider_enabled_.Load ();

								root_.SetActive ( false );
						}
						void OnChoice ( int choice_id )
						{
								result_id_ = choice_id;
								// Resetting the count lets the next AddItem start again from the
								// first item.
								item_size_ = 0;
								// 選択情報を保存
								StoryExternalData.Instance.data.selectList.Add ( choice_id );
								foreach( var item in item_list_ )
										item.DeactiveItem ();
								// Buttons are disabled before the fade so that a second click
								// can't run OnChoice again.
								StartCoroutine ( Close () );
						}
						/** 初期化を行う */
						public void Initialize ()
						{
								result_id_ = invalid_result_id_;
								item_size_ = 0;
								panel_.alpha = 0.0f;
								root_.SetActive ( false );
								item_list_ = new List<StoryChoiceItem> ();
								// Collects items under item_parent_, including inactive ones, then
								// drops null entries and sorts by ascending id.
								item_parent_.GetComponentsInChildren<StoryChoiceItem> ( true, item_list_ );
								item_list_.RemoveAll ( delegate ( StoryChoiceItem item )
								{
										return item == null;
								} );
								item_list_.Sort ( delegate ( StoryChoiceItem a, StoryChoiceItem b )
								{
										return a.id - b.id;
								} );

								foreach( StoryChoiceItem item in item_list_ )
								{
										// Every item reports its id to OnChoice and starts out
										// hidden.
										item.Initialize ( OnChoice );
										item.gameObject.SetActive ( false );
								}
						}

						void OnDestroy ()
						{
								button_position_y_ = null;
								button_back_scale_y_ = null;
								sprite_type_ = null;
								panel_ = null;
								back_sprite_ = null;
								root_ = null;
								item_parent_ = null;
								collider_enabled_ = null;
								item_list_.Clear ();
						}
				}
		}
}
