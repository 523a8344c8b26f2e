using UnityEngine;
using Academy;
using static Academy.Sound.SoundNameList;

namespace Academy.UI{
	/// <summary>
	/// Button template.
	/// </summary>
	public class ButtonTemplate : SpriteBase {
		public delegate void DelegateFlag( int flag );
		public delegate void PushDelegate ();

		/// <summary>
		/// Layer bit: 1 is the current layer and the only value that allows clicks and an enabled
		/// collider.
		/// </summary>
		public int flag { get; set; }
		public int return_flag { get; set; }

		[SerializeField]
		protected SoundList sound_id_;
		[SerializeField]
		private bool on_click_sound_ = false;
		[SerializeField]
		private float scale_size_ = 0.9f;

		[SerializeField]
		private UIButtonScale click_scale_ = null;
		[SerializeField]
		private bool on_scale_ = false;


		//ボタンに渡された関数
		private DelegateFlag call_flag_ = null;
		private PushDelegate call_press_ = null;
		private PushDelegate call_release_ = null;

		private Collider collider_ = null;
		public Collider collider{ get{ return collider_; } } 

		private bool press_ = false;

		protected string defolt_sprite_name_;


		protected Academy.Common.GameData.ButtonTag tag_;


		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public virtual void Initialize(){
		}


		#region コールバック系
		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		public virtual void OnDestroy(){
			GameSystem.button_controller.RemoveButtonList( this );
			DelegateClear();
			collider_ = null;
			call_flag_ = null;
			call_press_ = null;
			call_release_ = null;
			defolt_sprite_name_ = null;
			ui_sprite_ = null;
		}


		/// <summary>
		/// Raises the enable event.
		/// </summary>
		public virtual void OnEnable(){
			ResetLayer();
		}


		/// <summary>
		/// 押下時
		/// </summary>
		public virtual void Press(){
			if(call_press_ != null){ call_press_(); }
		}


		/// <summary>
		/// 押下解除時
		/// </summary>
		public virtual void Release(){
			if( call_release_ != null ){ call_release_(); }
		}

		/// <summary>
		/// クリック
		/// </summary>
		public virtual void Click(){

		}

		public void OnPress(){
			// Toggled before the activity check so the press state stays paired even when a press
			// is ignored on an inactive layer.
			press_ = !press_;
			if (!IsActiveButton()) {
				return;
			}
			if( press_ == true ) {
				Press ();
			} else {
				Release ();
			}
		}

		/// <summary>
		/// Ignored on other layers and during a fade; Click runs before the sound, and unlisted
		/// sound ids play nothing.
		/// </summary>
		protected void OnClick(){
			if (!IsActiveButton()) {
				return;
			}
			Click ();
			if( on_click_sound_ == true ){
				switch( sound_id_ ){
				case SoundList.Se_00:
					CRI.AtomAudioPlayer.Play("se_i_v1","common_cansel");
					break;
				case SoundList.Se_01:
					CRI.AtomAudioPlayer.Play("se_i_v1","common_select");
					break;
				case SoundList.Se_02:
					CRI.AtomAudioPlayer.Play("se_i_v1","common_decide");
					break;
				case SoundList.Se_106:
					CRI.AtomAudioPlayer.Play(CRI.AtomAudioPlayer.GetSheetName( "adv_ward" ), "adv_ward"); 
					break;
				}
			}
		}
		#endregion

		/// <summary>
		/// Sets the delegate.
		/// </summary>
		public void SetDelegate( DelegateFlag method ){
			call_flag_ = method;
		}


		/// <summary>
		/// Sets the press delegate.
		/// </summary>
		public void SetPressDelegate( PushDelegate press_method ){
			call_press_ = press_method;
		}


		/// <summary>
		/// Sets the release delegate.
		/// </summary>
		public void SetReleaseDelegate( PushDelegate release_method ){
			call_release_ = release_method;
		}


		/// <summary>
		/// Gets the delegate.
		/// </summary>
		public DelegateFlag GetDelegate(){
			return call_flag_;
		}


		/// <summary>
		/// Calls the delegate.
		/// </summary>
		public void CallDelegate(){
			if( call_flag_ != null )
				call_flag_( return_flag );
		}


		/// <summary>
		/// Delegates the clear.
		/// </summary>
		public void DelegateClear(){
			call_flag_ = null;
			call_press_ = null;
			call_release_ = null;
		}


		/// <summary>
		/// 活性化.
		/// </summary>
		public void ColliderActive(){
			if( collider_ == null ){
				return;
			}
			if( flag == 0x01 ){//current LAYER
				collider_.enabled = true;
			}else{
				collider_.enabled = false;
			}
		}


		/// <summary>
		/// Resets the layer.
		/// </summary>
		public void ResetLayer(){
			flag = 0x01;
			ColliderActive();
		}


		/// <summary>
		/// Nexts the layer.
		/// </summary>
		public void NextLayer(){
			flag <<= 1;
			ColliderActive();
		}


		/// <summary>
		/// Backs the layer.
		/// </summary>
		public void BackLayer(){
			flag >>= 1;
			ColliderActive();
		}


		/// <summary>
		/// Outs the layer.
		/// </summary>
		public void OutLayer(){
			flag = 0;
			ColliderActive();
		}


		/// <summary>
		/// Activeds the click scale.
		/// </summary>
		public void ActiveClickScale( bool active ){
			on_scale_ = active;
			if( click_scale_ == null ){
				click_scale_ = this.gameObject.AddComponent<UIButtonScale>();
				click_scale_.hover = Vector3.one;
				click_scale_.pressed = new Vector3( scale_size_ , scale_size_ , scale_size_ );
				click_scale_.duration = 0.1f;
			}
			click_scale_.enabled = active;
		}
		
		/// <summary>
		/// ボタンをアクティブにできるかどうか
		/// </summary>
		private bool IsActiveButton(){
			if ( flag == 0x01 && !GameSystem.fade_controller.IsFade()) {
				return true;
			}
			return false;
		}

		void Awake(){
			// Registers before caching the collider, so a layer change reaching this button before
			// the cache just returns from ColliderActive.
			GameSystem.button_controller.AddButtonList( this );
			collider_ = transform.GetComponent<Collider>(); //cache this

			ActiveClickScale( on_scale_ );

			Initialize();
		}
	}
}
