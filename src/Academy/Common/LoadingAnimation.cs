/*
 * Drives a loading overlay: fades its panels in and out, rotates a card with eased motion, reveals
 * card elements one by one and cycles info captions. Visible is the entry point. It runs the fade
 * and caption coroutines on the MonoBehaviour passed in, so they follow that object's lifetime. On
 * the first show the fade waits until the card texture manager reports completion, and only after
 * that does Update start rotating the card.
 */
namespace Academy.Common {
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;
	using UnityEngine.SceneManagement;

	using Academy.SpecialEvent;
	using Academy.TouchEffect;

	public class LoadingAnimation : MonoBehaviour {
		//　定数
		private const string const_label_base_ = "Loading";
		private const string const_label_progress_ = ".";
		private const int const_label_progress_max_ = 4;
		[SerializeField]
		private UIProgressBar progress_prefab_ = null; //　プログレスバー
		[SerializeField]
		private GameObject normal_icon_ = null; // アイコン

		[SerializeField]
		private Transform loading_transfrom_ = null; //　ロード中表示UItransformup
		[SerializeField]
		private Transform card_transfrom_ = null;	//  回転transform
		[SerializeField]
		private List<UIPanel> panel_list_ = null;	//  全体のアルファ値変更用
		[SerializeField]
		private float rotate_time_ = 2.0f;			//  回転速度
		[SerializeField]
		private UITexture card_background_f_ = null;	//  表面背景
		[SerializeField]
		private UITexture card_background_b_ = null;	//  裏面背景

		[SerializeField]
		private UITexture[] card_elements_ = null;	//  回転時に表示するオブジェクト
		[SerializeField]
		private UILabel label_info_ = null;	//  任意の背景用ラベル
		[SerializeField]
		private string[] info_wards_ = null;//  任意の背景文言

		[SerializeField]
		private SpecialEventTextureManager card_tex_manager_ = null;

		private UIProgressBar progress_bar_ = null; //　プログレスバー
		
		//  任意の背景文言のローテ用
		private int info_order_index_ = 0;

		//  オブジェクトの表示管理
		private int order_index_;
		private List<int> default_panel_depth_;		//  デフォルト値
		private UITexture[] orders_;

		private float elapse_time_;

		private bool card_complete_;

		private Coroutine visible_coroutine_;
		private Coroutine info_coroutine_;

		//  カード生成待機中の背景表示状態
		private bool card_background_hidden_;
		/// <summary>
		/// Enabled states of both card backgrounds, saved while they are hidden during the texture
		/// wait, so that an interrupting Visible call can restore them.
		/// </summary>
		private bool last_background_f_;
		private bool last_background_b_;

		public float progress_value {
			get { return progress_bar_.value; }
			set { progress_bar_.value = value; }
		}
		public bool visible_progress_icon {
			get { return progress_bar_.gameObject.activeSelf; }
			set { normal_icon_.SetActive( !value ); progress_bar_.gameObject.SetActive( value ); }
		}

		//  表示中であるか
		public bool busy {
			// True only mid-fade, when some panel's alpha is strictly between 0 and 1; a fully
			// shown or fully hidden overlay returns false.
			get { return panel_list_.Find( i=> i.alpha > 0 && i.alpha < 1 ) != null; }
		}

		public void SetDepth( int depth ) {
			for ( int i = 0; i < panel_list_.Count; i++ ) {
				panel_list_[i].sortingOrder = depth;
			}
		}
		public void ResetDepth() {
			for ( int i = 0; i < panel_list_.Count; i++ ) {
				// Uses the depths captured in Start, matched by index, so panel_list_ must keep
				// its order and size after Start.
				panel_list_[i].sortingOrder = default_panel_depth_[i];
			}
		}

		public void Visible(MonoBehaviour mono, bool visible) {
			// A new call cancels the running fade. If that fade was in the texture wait, the
			// hidden backgrounds are restored before the new fade starts.
			if ( visible_coroutine_ != null ) {
				mono.StopCoroutine( visible_coroutine_ );
				visible_coroutine_ = null;
			}
			if ( card_background_hidden_ ) {
				card_background_f_.enabled = last_background_f_;
				card_background_b_.enabled = last_background_b_;
				card_background_hidden_ = false;
			}

			TouchEffectController.SetActive( !visible );
			visible_coroutine_ = mono.StartCoroutine( VisibleCoroutine( visible ) );

			if ( info_coroutine_ != null ) {
				mono.StopCoroutine( info_coroutine_ );
				info_coroutine_ = null;
			}
			if ( visible ) {
				// Captions start at a random index. info_wards_ must not be empty, because the
				// caption coroutine indexes it directly.
				info_order_index_ = Random.Range( 0, info_wards_.Length);
				info_coroutine_ = mono.StartCoroutine( VisibleInfoCoroutine() );
			}
		}
		
		//  全体のアルファ値を変更
		private IEnumerator VisibleCoroutine(bool visible) {
			const float time = 0.2f;
			float elapse = 0;

			//  初回表示時はカード生成待機
			if ( visible && !card_complete_ ) {
				// Runs only until the first completed wait, since card_complete_ is never cleared.
				// It yields one frame before the wait and one after it.
				gameObject.SetActive( true );

				//  生成中のちらつき防止
				last_background_f_ = card_background_f_.enabled;
				last_background_b_ = card_background_b_.enabled;
				card_background_f_.enabled = false;
				card_background_b_.enabled = false;
				card_background_hidden_ = true;
				yield return 0;

				while ( !card_tex_manager_.is_complete ) {
					yield return 0;
				}

				//  生成後のちらつき防止
				card_background_f_.enabled = last_background_f_;
				card_background_b_.enabled = last_background_b_;
				card_background_hidden_ = false;

				card_complete_ = true;
				yield return 0;
			}

			if ( visible ) {
				gameObject.SetActive( true );
				// Alpha is elapse/0.2, and elapse always starts at 0. A fade therefore takes 0.2
				// seconds, and an interrupted fade restarts its ramp instead of continuing from
				// the current alpha.
				while ( panel_list_.Find( i=> i.alpha < 1 ) != null ) {
					elapse += Time.deltaTime;
					foreach ( var panel in panel_list_ ) {
						panel.alpha = 1*(elapse/time);
					}
					yield return 0;
				}
			} else {
				while ( panel_list_.Find( i=> i.alpha > 0 ) != null ) {
					elapse += Time.deltaTime;
					foreach ( var panel in panel_list_ ) {
						panel.alpha = 1-1*(elapse/time);
					}
					yield return 0;
				}
				gameObject.SetActive( false );
			}
		}

		//  任意背景文言ローテーションコルーチン
		private IEnumerator VisibleInfoCoroutine() {
			const float speed = 0.5f;
			const float keep_time = 2.0f;
			const float wait_time = 0.5f;
			float elapse = 0;

			// One caption cycle is a 0.5 s fade in, a 2 s hold, a 0.5 s fade out and a 0.5 s wait,
			// 3.5 s in all. activeSelf is checked only between cycles.
			while ( gameObject.activeSelf ) {
				label_info_.text = info_wards_[info_order_index_];
				info_order_index_ = ( info_order_index_ + 1 ) % info_wards_.Length;

				//  フェードイン
				elapse = 0;
				while ( label_info_.alpha < 1 ) {
					elapse += Time.deltaTime;
					label_info_.alpha = 1 * ( elapse / speed );
					yield return 0;
				}
				//  表示キープ
				elapse = 0;
				while ( elapse < keep_time ) {
					elapse += Time.deltaTime;
					yield return 0;
				}
				//  フェードアウト
				elapse = 0;
				while ( label_info_.alpha > 0 ) {
					elapse += Time.deltaTime;
					label_info_.alpha = 1 - 1 * ( elapse / speed );
					yield return 0;
				}
				//  ウェイト
				elapse = 0;
				while ( elapse < wait_time ) {
					elapse += Time.deltaTime;
					yield return 0;
				}
			}
			//  コルーチン強制終了の破綻防止
			yield return 0;
			// Clears its own handle when it ends by itself, so that Visible does not stop a
			// coroutine that has already finished.
			info_coroutine_ = null;
		}


		//  中身回転時に呼ぶ表示処理
		private void SetVisibleElement() {
			// The order is shuffled once per reveal cycle by swapping each slot with a random
			// slot.
			if ( orders_ == null ) {
				//  配列数
				int max = card_elements_.Length;
				orders_ = new UITexture[max];
				//  全表示オブジェクト情報を配列上にコピー
				System.Array.Copy( card_elements_, orders_, max );

				//  オブジェクトをランダムで配列変更
				for ( int i = 0; i < max; i++ ) {
					UITexture swap_texture = orders_[i];
					int swap_index = Random.Range( 0, max );
					orders_[i] = orders_[swap_index];
					orders_[swap_index] = swap_texture;
				}
			}

			//  オブジェクトを1枚ずつ表示する
			if ( order_index_ < orders_.Length ) {
				orders_[order_index_].enabled = true;
				order_index_++;
			} else {
				//  全表示し終えたら非表示、表示管理配列を破棄
				for ( int i = 0; i < orders_.Length; i++ ) {
					orders_[i].enabled = false;
				}
				orders_ = null;
				order_index_ = 0;
			}
		}
		
		//  Quad
		private float TweenEaseInOutQuad( float start, float end, float value ) {
			// Eases over value 0..1, speeding up in the first half and slowing in the second. With
			// 0 to 360, value 0.25 gives 45, 0.5 gives 180 and 0.75 gives 315.
			value /= 0.5f;
			end -= start;
			if ( value < 1 ) return end * 0.5f * value * value + start;
			value--;
			return -end * 0.5f * ( value * ( value - 2 ) - 1 ) + start;
		}

		//-------------------------------------------------
		private void Awake() {
			// The progress bar is a runtime copy placed under loading_transfrom_ with an identity
			// local transform; OnDestroy destroys this copy.
			progress_bar_ = Instantiate( progress_prefab_ ) as UIProgressBar;
			progress_bar_.name = progress_prefab_.name;
			progress_bar_.transform.parent = loading_transfrom_;
			progress_bar_.transform.localPosition = Vector3.zero;
			progress_bar_.transform.localRotation = Quaternion.identity;
			progress_bar_.transform.localScale = Vector3.one;
		}
		private void Start() {
			for( int i = 0; i < card_elements_.Length; i++ ) {
				card_elements_[i].enabled = false;
			}
			default_panel_depth_ = panel_list_.ConvertAll( i=> i.sortingOrder );
			visible_progress_icon = true;
			// Starts the texture generation that the first Visible(true) waits for.
			card_tex_manager_.Initialize();
		}

		//  回転更新
		private void Update() {
			if( card_complete_ ) {
				UpdateRotateCard();
			}
		}
		private void UpdateRotateCard() {
			elapse_time_ += Time.deltaTime;
			if ( elapse_time_ >= rotate_time_ ) {
				// Subtracting instead of zeroing keeps the overshoot: with rotate_time_ 2, an
				// elapse of 2.1 leaves 0.1.
				elapse_time_ -= rotate_time_;
			}
			float rate = elapse_time_ / rotate_time_;
			float angle = TweenEaseInOutQuad(0f, 360f, rate);

			Quaternion rotation = card_transfrom_.localRotation;

			Vector3 euler_angle = rotation.eulerAngles;
			euler_angle.y = angle;
			rotation.eulerAngles = euler_angle;

			card_transfrom_.localRotation = rotation;



			//  裏表判定
			bool last = card_background_b_.enabled;
			// The back is shown while the angle is between 90 and 270. Each front-to-back turn,
			// once per rotation, reveals the next element.
			card_background_b_.enabled = (euler_angle.y > 90 && euler_angle.y < 270);
			//  裏表が変わったタイミングでObjectを順次表示する
			if ( !last && card_background_b_.enabled ) { SetVisibleElement(); }
		}

		//  破棄
		private void OnDestroy() {
			iTween.Stop( card_transfrom_.gameObject );

			if ( progress_bar_ != null ) {
				Destroy( progress_bar_.gameObject );
			}
			progress_bar_ = null;
			progress_prefab_ = null;

			normal_icon_ = null;
			loading_transfrom_ = null;
			card_transfrom_ = null;
			card_background_b_ = null;

			card_elements_ = null;
			orders_ = null;

			label_info_ = null;
			info_wards_ = null;

			if ( visible_coroutine_ != null ) { visible_coroutine_ = null; }
			if ( info_coroutine_ != null ) { info_coroutine_ = null; }

			panel_list_.Clear();
			default_panel_depth_.Clear();

			card_tex_manager_.Final();
		}
	}
}
