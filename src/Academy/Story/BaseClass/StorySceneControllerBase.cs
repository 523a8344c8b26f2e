/*
 * Runs a story scene. It wires the return button and Android back key, restores missing sprite
 * atlases, and then sets up the story manager and the Lua controller in that order before enabling
 * the return button. Every frame it moves the background by the scroll view's x offset and moves
 * the character root by 0.75 of that. ScrollTo moves the scroll view at once or through an iTween
 * value tween. OnScrollUpdate turns the tween's cumulative values into per-frame steps.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using LitJson;
using Academy;
using Academy.Common;
using Academy.UI;
using API;
using Academy.Story;
using static Academy.ResourceManager;


namespace Academy.Story.BaseClass
{
	public class StorySceneControllerBase : SceneControllerBase
	{
		public const float characters_distance_rate_ = 0.75f;
		/// <summary>
		/// Sentinel meaning "no scroll target". ScrollTo ignores any request whose x equals it
		/// exactly.
		/// </summary>
		public const float invalid_scroll_target_x_ = 2000;

		[SerializeField]
		protected StoryManagerBase manager_;
		public StoryManagerBase manager { get { return manager_; } }

		[SerializeField]
		protected AdvLuaController lua_controller_;
		public AdvLuaController lua_controller { get { return lua_controller_; } }

		[SerializeField]
		LoadingAnimation loading_animation_;
		public LoadingAnimation loading_animation { get { return loading_animation_; } }

		[SerializeField]
		UIScrollView scroll_;
		public UIScrollView scroll { get { return scroll_; } }
		public Vector2 default_scroll_size { get { return default_scroll_size_; } }

		[SerializeField]
		AdvBackground background_;
		public AdvBackground background { get { return background_; } }

		[SerializeField]
		StoryButtonTemplate return_button_;
		public StoryButtonTemplate return_button { get { return return_button_; } }

		StoryObjectBase return_button_object_;
		public StoryObjectBase return_button_object { get { return return_button_object_; } }

		protected Transform back_transform_;

		[SerializeField]
		Transform characters_root_transform_;
		public Transform characters_root_transform { get { return characters_root_transform_; } }
		// =========================

		Transform scroll_transform_;

		/// <summary>
		/// Initialize, which Start calls, captures these baselines before the first Update reads
		/// them.
		/// </summary>
		Vector3		default_back_position_		= Vector3.zero;
		Vector2		default_scroll_size_		= Vector2.zero;
		public float scroll_target_x { get { return scroll_target_x_; } }
		public bool scroll_center { get { return scroll_center_; } }
		public bool scrolling { get { return scrolling_; } }

		//  キャラクターをタッチしたとき、
		//  最初に選んだキャラクターに関係がないキャラクターなら
		//  立ち絵を切り替えないように、
		//  もっとも最初に選んだキャラクターのIDをもっておく変数
		int attention_character_id_;
		public int attention_character_id {
			get { return attention_character_id_;  }
			set { attention_character_id_ = value; }
		}

		/// <summary>
		/// Last cumulative tween value seen by OnScrollUpdate. ScrollTo resets it to 0 so that each
		/// new tween's steps start from zero.
		/// </summary>
		float	prev_scroll_amount_x_		= 0;
		float	scroll_target_x_			= invalid_scroll_target_x_;
		bool	scroll_center_				= false;
		bool	scrolling_					= false;

		[SerializeField]
		AndroidBackKey back_key_;

		/// <summary>
		/// Records the background's start position and the scroll panel's view size, clears the
		/// scroll state, routes the back key to the return button's OnClick, and then hands off to
		/// SetupCoroutine.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			GameSystem.scene_manager.ActiveLoadingIcon (true);
			back_key_.SetSendMessageObject(return_button_.gameObject, "OnClick");

			//  背景手前の物体位置
			back_transform_				= background_.transform;
			default_back_position_		= back_transform_.localPosition;

			//  スクロールプレート位置クラス
			scroll_transform_			= scroll_.transform;
			default_scroll_size_		= scroll_.GetComponent<UIPanel>().GetViewSize();

			attention_character_id_		= -1;

			prev_scroll_amount_x_		= 0;
			scroll_target_x_			= invalid_scroll_target_x_;
			scroll_center_				= false;

			scrolling_					= false;

			StartCoroutine( SetupCoroutine() );
		}

		/// <summary>
		/// The return button stays disabled and invisible while the manager sets up and then the
		/// Lua controller does. The Lua controller receives this controller only after the
		/// manager's setup has finished.
		/// </summary>
		public virtual IEnumerator SetupCoroutine()
		{
			yield return StartCoroutine( LoadAtlas() );

			//  通常　戻る
			return_button_.SetDelegate(OnReturnSceneButton);
			return_button_.enabled_button = false;
			return_button_object_ = return_button_.GetComponent<StoryObjectBase>();
			return_button_object_.alpha = 0;

			yield return StartCoroutine( manager_.SetupCoroutine() );

			lua_controller_.Initialize( this );
			yield return StartCoroutine( lua_controller_.SetupCoroutine() );

			//  ボタンを有効に
			return_button_.enabled_button = true;
			return_button_object_.alpha = 1;

			scroll_.gameObject.SetActive( false );
		}

		/// <summary>
		/// Nulling lua_controller_ stops OnDisable from calling Final a second time. The manager is
		/// finalized last.
		/// </summary>
		public override void Final()
		{
			base.Final();

			lua_controller_.Final();
			lua_controller_ = null;

			if( back_key_ != null )
				back_key_.SetSendMessageObject( null, "OnClick" );
			back_key_ = null;

			scroll_ = null;
			background_ = null;
			return_button_ = null;
			characters_root_transform_ = null;
			return_button_object_ = null;

			back_transform_ = null;
			scroll_transform_ = null;

			manager_.Final();
			manager_ = null;
		}

		/// <summary>
		/// Each step of the return path is virtual. By default it ends at the scene stored as
		/// before_scene_id.
		/// </summary>
		protected virtual void OnReturnSceneButton( int flag )
		{
			ReturnScene();
		}
		public virtual void ReturnScene()
		{
			GotoNextScene();
		}
		public virtual void GotoNextScene()
		{
			//  前のシーンに飛ぶ
			GameSystem.scene_manager.NextScene( GameSystem.scene_manager.before_scene_id );
		}

		public virtual void OnEndThread()
		{
		}

		public virtual void OnProcessWasTextDraw()
		{
		}

		/// <summary>
		/// Restores the atlas by name on every active UISprite that has none, then yields one
		/// frame.
		/// </summary>
		IEnumerator LoadAtlas()
		{
			List<UISprite> active_ui_sprites = new List<UISprite>( FindObjectsOfType<UISprite>() );
			foreach( UISprite ui_sprite in active_ui_sprites.FindAll( p => p.atlas == null ) )
				ui_sprite.SetAtlasFromName();

			yield return 0;
		}

		/// <summary>
		/// The percent step cancels out, so the background x becomes its start x plus the scroll
		/// view's local x. The character root x is then 0.75 of the background x. For example, a
		/// start of 0 and a scroll x of 100 give a background x of 100 and a character x of 75.
		/// </summary>
		protected virtual void UpdateScroll()
		{
			Vector3 position;

			float temp_num = default_scroll_size_.x / 2;

			//  移動値割合計算
			float scroll_position_percent;
			position = scroll_transform_.localPosition;
			scroll_position_percent = position.x / temp_num;

			//  背景位置
			position				= back_transform_.localPosition;
			position.x				= default_back_position_.x + (scroll_position_percent * temp_num);
			back_transform_.localPosition	= position;

			//  キャラ位置
			position						= characters_root_transform_.localPosition;
			position.x						= back_transform_.localPosition.x * characters_distance_rate_;
			characters_root_transform_.localPosition	= position;
		}

		/// <summary>
		/// Looks up T on this same GameObject and returns null if it isn't attached.
		/// </summary>
		public T GetDerived<T>() where T : StorySceneControllerBase  // ここだけStorySceneControllerBase
		{
			return gameObject.GetComponent<T>();
		}

		public T GetDerivedManager<T>() where T : StoryManagerBase
		{
			return manager_.gameObject.GetComponent<T>();

		}

		/// <summary>
		/// The target is position_x × -1.3333334, with about -240 more when center is false, so x
		/// 100 gives -373.33. It is then clamped to half the view width, or to half of (width −
		/// 200) when centered. curve_level indexes a 15-entry list at curve_level + 7, so -7 gives
		/// easeInOutSine and 0 gives linear. Values outside -7..7 throw.
		/// </summary>
		public void ScrollTo( float position_x, float time, bool center, int curve_level )
		{
			if( position_x == invalid_scroll_target_x_ )
				return;

			float adjust_resolution = 1.3333334f;
			Vector3 position		= scroll_.transform.localPosition;

			prev_scroll_amount_x_	= 0;
			scroll_target_x_		= position_x;
			scroll_center_			= center;

			scrolling_ = true;

			if( center ) {
				position.x = position_x * -adjust_resolution;
			} else {
				position.x	 = position_x * -adjust_resolution;
				position.x	+= (-180 * adjust_resolution);//  キャラ枚数を移動幅度は、180（長さ）基準だから、バグ的になる。
			}
            float _center = (!center) ? default_scroll_size_.x : (default_scroll_size_.x - 200) ;
            _center /= 2;

            if (position.x > _center)
            {
                position.x = _center;
            }
            else
            if (position.x < -_center)
            {
                position.x = -_center;
            }

            // A zero time, or continuous skipping, applies the whole distance in a single
            // OnScrollUpdate call and completes at once.
            if ( time > 0.0f && !manager_.is_continue_skipping )
            {
                //  カーブをイージングされる
                List<iTween.EaseType> ease_type_list = new List<iTween.EaseType>();
                ease_type_list.Add(iTween.EaseType.easeInOutSine);
                ease_type_list.Add(iTween.EaseType.easeOutExpo);
                ease_type_list.Add(iTween.EaseType.easeOutQuint);
                ease_type_list.Add(iTween.EaseType.easeOutQuart);
                ease_type_list.Add(iTween.EaseType.easeOutCubic);
                ease_type_list.Add(iTween.EaseType.easeOutQuad);
                ease_type_list.Add(iTween.EaseType.easeOutSine);
                ease_type_list.Add(iTween.EaseType.linear);
                ease_type_list.Add(iTween.EaseType.easeInSine);
                ease_type_list.Add(iTween.EaseType.easeInQuad);
                ease_type_list.Add(iTween.EaseType.easeInCubic);
                ease_type_list.Add(iTween.EaseType.easeInQuart);
                ease_type_list.Add(iTween.EaseType.easeInQuint);
                ease_type_list.Add(iTween.EaseType.easeInExpo);
                ease_type_list.Add(iTween.EaseType.linear);

                iTween.EaseType ease_type = (ease_type_list[curve_level + ease_type_list.Count / 2]);

                //  移動させます
                iTween.Stop(gameObject, "value");

                // The tween runs from 0 to the remaining x distance. iTween calls OnScrollUpdate
                // and OnScrollComplete by name on this GameObject.
                Hashtable ht_array = new Hashtable();
                ht_array.Add("from", 0f);
                ht_array.Add("to", (position - scroll_transform_.localPosition).x);
                ht_array.Add("time", time);
                ht_array.Add("onupdate", "OnScrollUpdate");
                ht_array.Add("oncomplete", "OnScrollComplete");
                ht_array.Add("easetype", ease_type);

                iTween.ValueTo(gameObject, ht_array);
            }
            else
            {
                // 移動中(ｱﾆﾒｰｼｮﾝ中)は、ここには来ない

                OnScrollUpdate((position - scroll_transform_.localPosition).x);
                OnScrollComplete();
            }
        }
        /// <summary>
        /// The values arrive as cumulative totals from 0, so the previous value is subtracted. For
        /// example, values of 10 and then 25 move the scroll by 10 and then by 15.
        /// </summary>
        void OnScrollUpdate( float value )
        {
            var temp_delta = value - prev_scroll_amount_x_;
            prev_scroll_amount_x_ = value;

            Vector3 temp_pos = Vector3.zero;
            temp_pos.x = temp_delta;
            scroll_.MoveRelative(temp_pos);
        }
        void OnScrollComplete()
        {
            scrolling_ = false;
        }

		/// <summary>
		/// Searches only direct children of the root and returns the first match by id, or null.
		/// </summary>
		public AdvCharacter FindCharacter( int target_id )
		{
			AdvCharacter character = null;
			foreach( Transform child in characters_root_transform ) {
				character = child.GetComponent<AdvCharacter>();
				if( character != null && character.id == target_id )
					return character;
			}

			return null;
		}

		/// <summary>
		/// Includes inactive characters and sorts them by sprite_priority, highest first. On a
		/// distance tie IndexOf returns the first, so the higher priority wins. With no characters,
		/// Min throws.
		/// </summary>
		public AdvCharacter FindNearCharacter( float position_x )
		{
			List<AdvCharacter> char_list = new List<AdvCharacter>();
			characters_root_transform.GetComponentsInChildren( true, char_list );
			char_list.RemoveAll( i => (i == null) );
			char_list.Sort(  ( a, b ) => 
							{
								return b.sprite_priority - a.sprite_priority;
							} );

			List<float> distance_list = char_list.ConvertAll( i => { return Mathf.Abs( i.transform.localPosition.x - position_x ); } );
			return char_list[distance_list.IndexOf( distance_list.Min() )];

		}

		/// <summary>
		/// Returns the first hit in descending priority order, skips characters without a sprite,
		/// and returns null if nothing is hit.
		/// </summary>
		public AdvCharacter GetTouchCharacter( Vector3 touch_pos )
		{
			List<AdvCharacter> char_list = new List<AdvCharacter>();
			characters_root_transform.GetComponentsInChildren( true, char_list );
			char_list.RemoveAll( i => (i == null) );
			char_list.Sort( ( a, b ) => 
							{
								return b.sprite_priority - a.sprite_priority;
							} );

			Vector3 root_position = characters_root_transform.localPosition;
			foreach( var character in char_list ) {
				if( character.exist_sprite == false )
					continue;
				
				// The box centre is the character's local position plus the root's, plus the
				// collider centre, with size and centre scaled by localScale. touch_pos must
				// therefore be in the root's parent space.
				Vector3 collider_size		= character.transform.localPosition + root_position;
				Vector3 collider_scale		= Vector3.Scale( character.collider.size, character.collider.transform.localScale );
				Vector3 collider_offset		= Vector3.Scale( character.collider.center, character.collider.transform.localScale );

				float upper					= collider_size.y + collider_scale.y / 2 + collider_offset.y;
				float lower					= collider_size.y - collider_scale.y / 2 + collider_offset.y;

				float left					= collider_size.x - collider_scale.x / 2 + collider_offset.x;
				float right					= collider_size.x + collider_scale.x / 2 + collider_offset.x;

				if( touch_pos.y <= upper && touch_pos.y >= lower && touch_pos.x <= right && touch_pos.x >= left ) {
					return character;
				}
			}

			return null;
		}

		/// <summary>
		/// CheckAPIRequested reports its result synchronously. On success, the manager fetches the
		/// file with an empty resource list. Otherwise a new copy of this coroutine is started and
		/// this one ends.
		/// </summary>
		public IEnumerator GetStoryDataAPI( string file_name, IEnumerator callback )
		{
			int code = -1;

			bool is_api_success = false;
			CheckAPIRequested( code, () => { is_api_success = true; }
								   , ( int f ) => { is_api_success = false; } );
			if( is_api_success == true ) {
				//  ファイル取得してない時には、
				//  取得しにいく処理。
				IEnumerator func = manager_.OnCompleteDownloadList( file_name, new List<ResourceCode>(), callback );
				yield return StartCoroutine( func );
			} else {
				StartCoroutine( GetStoryDataAPI( file_name, callback ) );
			}
		}

		/// <summary>
		/// Code 0 fades to clear, resets the loading animation's depth and calls the success
		/// callback. Any other code sets the depth to 0 and shows that code's error popup with
		/// error_callback.
		/// </summary>
		public void CheckAPIRequested( int code, System.Action sucsess_callback, ButtonTemplate.DelegateFlag error_callback )
		{
			GameSystem.scene_manager.ActiveLoadingIcon( false );

			if( code == 0 ) {
				GameSystem.fade_controller.FadeOn( 100, GameSystem.fade_controller.FadeAlpha(), Color.clear );
				loading_animation.ResetDepth();
				sucsess_callback();
			} else {
				GameSystem.fade_controller.FadeOn( 0, GameSystem.fade_controller.FadeAlpha(), Color.clear );
				loading_animation.SetDepth( 0 );
				ErrorCodeList.ErrorCodePopup( code, 501, null, error_callback, 100 );
			}
		}

		void Start()
		{
			Initialize();
		}
		/// <summary>
		/// Final clears lua_controller_, so Final runs at most once.
		/// </summary>
		void OnDisable()
		{
			if( lua_controller_ != null ) {
				Final();
			}
		}
		public override void OnDestroy()
		{
			base.OnDestroy();
		}
		public override void ChangeScene()
		{
			manager_.ChangeScene();
			base.ChangeScene();
		}
		protected virtual void Update()
		{
			UpdateScroll();
		}
	}
}
