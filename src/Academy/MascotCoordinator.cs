/*
 * Controls two mascot pictures: the right one for Mascot_a data and the left one for Mascot_b
 * data. It loads their textures from a bind and animates each with an idle sway that turns into a
 * jump when the mascot's button is pushed. Initialize must run first. It sets the timing values
 * and resets each side: hidden, button wired to PushMascot, rest position recorded.
 * LoadTextureMascot shows a side and starts MascotAnimation. Every start increments that side's
 * animation_idx_, so any loop from an earlier start stops itself. PushMascot only raises a flag,
 * which the running loop reads.
 */
using System.Collections;
using E = Academy.Common.CoroutineUtility;
using Academy.UI;
using Academy.MyRoom;

namespace Academy {
	public class MascotCoordinator : UnityEngine.MonoBehaviour {
		[UnityEngine.SerializeField]
		private MascotParams mascot_params_r_;
		[UnityEngine.SerializeField]
		private MascotParams mascot_params_l_;
		[UnityEngine.SerializeField]
		private MascotAnimationParams animation_;

		/// <summary>
		/// The value is stored as each button's return_flag and mapped back to a side in
		/// PushMascot.
		/// </summary>
		public enum MascotType {
			Right,
			Left
		}

		[System.Serializable]
		private class MascotParams {
			public UnityEngine.GameObject base_obj_;
			public UnityEngine.Transform root_trans_;
			public UITexture mascot_ui_tex_;
			public ButtonTemplate button_mascot_;
			[UnityEngine.TooltipAttribute("プログラムでセット")]
			public MascotType mascot_type_;
			[UnityEngine.TooltipAttribute("プログラムでセット")]
			public UnityEngine.Texture2D mascot_tex_;
			[UnityEngine.TooltipAttribute("プログラムでセット")]
			public bool is_commanded_jump_;
			[UnityEngine.TooltipAttribute("プログラムでセット")]
			public bool is_jumping_;
			/// <summary>
			/// This is a generation counter. A running loop keeps going only while the counter
			/// still equals the value it captured at its start.
			/// </summary>
			[UnityEngine.TooltipAttribute("プログラムでセット")]
			public int animation_idx_ = -1;
			/// <summary>
			/// This is the root's resting local position, taken in Initialize. It is restored after
			/// every jump.
			/// </summary>
			[UnityEngine.TooltipAttribute("プログラムでセット")]
			public UnityEngine.Vector3 default_root_posi_ = UnityEngine.Vector3.zero;
		}
		[System.Serializable]
		private class MascotAnimationParams {
			public float min_time_jump_;
			public float max_time_jump_;
			public float distance_jump_;

			public float min_angle_jump_tilt_;
			public float max_angle_jump_tilt_;

			public float min_time_idle_tilt_;
			public float max_time_idle_tilt_;
			public float angle_idle_tilt_;

			public float min_wait_idle_tile_;
			public float max_wait_idle_tile_;

			/// <summary>
			/// The curves are evaluated with normalized time from 0 to 1. They are not set in
			/// Initialize, so their values come from the serialized inspector data.
			/// </summary>
			public UnityEngine.AnimationCurve jump_up_curve_;
			public UnityEngine.AnimationCurve jump_down_curve_;
			public UnityEngine.AnimationCurve tilt_curve_;
		}

		/// <summary>
		/// These fixed values overwrite whatever was serialized.
		/// </summary>
		public void Initialize() {
			animation_.min_time_jump_ = 0.25f;
			animation_.max_time_jump_ = 1f;
			animation_.distance_jump_ = 100f;

			animation_.min_angle_jump_tilt_ = 5f;
			animation_.max_angle_jump_tilt_ = 10f;

			animation_.min_time_idle_tilt_ = 0.25f;
			animation_.max_time_idle_tilt_ = 0.5f;
			animation_.angle_idle_tilt_ = 2.5f;

			animation_.min_wait_idle_tile_ = 0.5f;
			animation_.max_wait_idle_tile_ = 2f;

			mascot_params_r_.mascot_type_ = MascotType.Right;
			InitializeMascotParams(mascot_params_r_);
			mascot_params_l_.mascot_type_ = MascotType.Left;
			InitializeMascotParams(mascot_params_l_);
		}

		// 絵が無い状態に初期化する
		private void InitializeMascotParams(MascotParams mascot) {
			// 基本部分は初期化して
			mascot.base_obj_.SetActive(false);
			// The side's enum value travels with the button press, so the shared PushMascot
			// handler can tell the sides apart.
			mascot.button_mascot_.return_flag = (int)mascot.mascot_type_;
			mascot.button_mascot_.SetDelegate(PushMascot);

			if (mascot.mascot_tex_ != null) {
				UnityEngine.Object.Destroy(mascot.mascot_tex_);
				mascot.mascot_tex_ = null;
			}
			mascot.animation_idx_ = -1;
			// This must run while the root is at rest, because every jump returns the root to this
			// position.
			mascot.default_root_posi_ = mascot.root_trans_.localPosition;
			mascot.is_commanded_jump_ = false;
			mascot.is_jumping_ = false;

			// マイルーム専用無理やり初期化
			InitializeMascotParamsByMyRoom(mascot);
		}

		/// <summary>
		/// Only in the MyRoom scene does this attach a UIDragScrollView, so that a drag that starts
		/// on the mascot still scrolls MyRoomMenu's UIScrollView. An existing component is kept, so
		/// running it again adds no duplicate.
		/// </summary>
		private void InitializeMascotParamsByMyRoom(MascotParams mascot) {
			// 現在のシーンがマイルームじゃなかったら速攻で終わらせる
			if (GameSystem.scene_manager.current_scene_id != (int)Academy.Common.SceneName.MyRoom) {
				return;
			}

			// ロードすると描画更新できるのでUIDragScrollViewをアタッチして
			UIDragScrollView drag_scroll_view = mascot.mascot_ui_tex_.GetComponent<UIDragScrollView>();
			if (drag_scroll_view == null) {
				// 追加して
				drag_scroll_view = mascot.mascot_ui_tex_.cachedGameObject.AddComponent<UIDragScrollView>();
				// MyRoomMenuのUIScrollViewを設定する
				MyRoomMenu my_room_menu = UnityEngine.Object.FindObjectOfType<MyRoomMenu>();
				UIScrollView scroll_view = null;
				if (my_room_menu != null) {
					scroll_view = my_room_menu.GetComponent<UIScrollView>();
				}
				if (scroll_view != null) {
					drag_scroll_view.scrollView = scroll_view;
				} else {
					UnityEngine.Debug.LogWarning("Failed to get scroll view.", gameObject);
				}
			}
		}

		// CharacterIconよりマスコットテクスチャを落とす
		public IEnumerator LoadTextureMascot(CharacterAvatar.AvatarData data, CRI.BindModule bind) {
			// 引数チェック
			if (data == null) {
				UnityEngine.Debug.LogError("Data is null.");
				yield break;
			}

			// 右か左か区別する
			bool isLeft = false;
			// Mascot_a goes to the right side and Mascot_b goes to the left. Any other category is
			// rejected before either side is touched.
			if (data.avatar_category_id == (int)CharacterAvatar.AvatarCategory.Mascot_a) {
				isLeft = false;
			} else if (data.avatar_category_id == (int)CharacterAvatar.AvatarCategory.Mascot_b) {
				isLeft = true;
			} else {
				UnityEngine.Debug.LogError("Invalid category id.");
				yield break;
			}

			MascotParams mascot = isLeft ? mascot_params_l_ : mascot_params_r_;

			// 待機スクリーン演出などでもマスコット化する際の一時的な非表示用処理
			mascot.base_obj_.SetActive(false);

			// An inactive avatar leaves the side hidden.
			if (!data.avatar_active) {
				// アクティブなマスコットを持っていなければ終わり
				yield break;
			}

			// This uses the same pattern as GetResourcePath, but the category passes through
			// GetAvatarCategory. Mascot_b data therefore loads a file named with the Mascot_a
			// category.
			string file_name = string.Format("avatar_{0:0}{1:00}{2:000}{3:00}{4}.png"
				, data.avatar_sex, CharacterAvatar.AvatarUtil.GetAvatarCategory(data.avatar_category_id)
				, data.avatar_id, data.avatar_color_id, null);

			//マスコットのロード
			if (mascot.mascot_ui_tex_.mainTexture == null
				|| mascot.mascot_ui_tex_.mainTexture.name != file_name) {

				// テクスチャを取り替える
				yield return StartCoroutine(bind.LoadFile(this, file_name));
				if(! bind.load_files.ContainsKey(file_name))
				{
					UnityEngine.Debug.LogError(string.Format
						("Failed to load file({0})", file_name));
					// A missing file leaves the side hidden.
					yield break;
				}

				if (mascot.mascot_tex_ != null) {
					UnityEngine.Object.Destroy(mascot.mascot_tex_);
				}
				mascot.mascot_tex_ = new UnityEngine.Texture2D(
					0, 0, UnityEngine.TextureFormat.ARGB32, false);
				mascot.mascot_tex_.anisoLevel = 0;
				mascot.mascot_ui_tex_.mainTexture = mascot.mascot_tex_;
				mascot.mascot_ui_tex_.fixedAspect = true;
				// LoadImage must come before MakePixelPerfect, which sizes the widget from the
				// decoded image.
				mascot.mascot_tex_.LoadImage(bind.load_files[file_name]);
				mascot.mascot_ui_tex_.MakePixelPerfect();

				// ロードしたマスコットに合わせてコライダーも調整
				UnityEngine.BoxCollider box_collider = mascot.mascot_ui_tex_.GetComponent<UnityEngine.BoxCollider>();
				if (box_collider != null) {
					box_collider.size = new UnityEngine.Vector3(
						mascot.mascot_ui_tex_.width, mascot.mascot_ui_tex_.height, box_collider.size.z);
					// Setting the centre's y to half the height spans the box from 0 up to the
					// height. For example, a height of 200 gives a centre y of 100.
					box_collider.center = new UnityEngine.Vector3(box_collider.center.x
						, box_collider.size.y / 2, box_collider.center.z);
				}

				mascot.mascot_tex_.name = file_name;
				// The bytes are dropped from the bind once they are decoded.
				bind.RemoveFile(file_name);

				mascot.mascot_ui_tex_.mainTexture.name = file_name;
			}

			mascot.base_obj_.SetActive(true);

			// The animation is started without waiting for it, so this coroutine ends while the
			// animation keeps running.
			StartCoroutine(MascotAnimation(mascot));
		}

		private IEnumerator MascotAnimation(MascotParams mascot) {
			// ジャンプコマンドの初期化
			mascot.is_commanded_jump_ = false;
			mascot.is_jumping_ = false;

			mascot.root_trans_.localPosition = mascot.default_root_posi_;
			mascot.root_trans_.localEulerAngles = UnityEngine.Vector3.zero;

			// Incrementing the counter makes any older loop on this side fail its is_break check
			// on its next step.
			mascot.animation_idx_++;

			// 捕捉時に自身が非表示になったら, 別の場所から再生されたら
			// 存在しなくなったとき, アニメーションを止める処理
			int temp_animation_idx = mascot.animation_idx_;
			// The loop stops when the side is hidden or destroyed, or when a newer loop has
			// started.
			System.Func<bool> is_break = () => {
				if (mascot == null
					|| mascot.base_obj_ == null || !mascot.base_obj_.activeInHierarchy
					|| temp_animation_idx != mascot.animation_idx_) {
					return true;
				}

				return false;
			};
			// A jump command also stops a sway or a wait early, so the jump starts promptly.
			System.Func<bool> is_break_tilt = () => {
				if(is_break() || mascot.is_commanded_jump_) {
					return true;
				}
				return false;
			};

			// マスコットが見えなくなったら
			if (is_break()) {
				yield break;
			}

			bool is_left_idle_tilt = (UnityEngine.Random.value > 0.5f);
			float time_idle_tilt = 0;
			float angle_idle_tilt = 0;
			float left_angle_tilt = 0;
			float right_angle_tilt = 0;
			float wait_idle_tilt = 0;

			while (true) {
				if(is_break()) {
					yield break;
				}

				// まずは揺らぎ
				time_idle_tilt = UnityEngine.Random.Range(animation_.min_time_idle_tilt_, animation_.max_time_idle_tilt_);
				// The check avoids dividing by zero. The sway angle scales with its duration:
				// 0.375 s out of a maximum of 0.5 s gives 2.5 × 0.75 = 1.875 degrees.
				if (animation_.max_time_idle_tilt_ > 0) {
					angle_idle_tilt = animation_.angle_idle_tilt_ * (time_idle_tilt / animation_.max_time_idle_tilt_);
				}

				left_angle_tilt = UnityEngine.Random.Range(animation_.min_angle_jump_tilt_, animation_.max_angle_jump_tilt_);
				right_angle_tilt = UnityEngine.Random.Range(animation_.min_angle_jump_tilt_, animation_.max_angle_jump_tilt_);
				wait_idle_tilt = UnityEngine.Random.Range(animation_.min_wait_idle_tile_, animation_.max_wait_idle_tile_);

				yield return StartCoroutine(TiltAnimation(mascot, is_left_idle_tilt, time_idle_tilt, angle_idle_tilt, is_break_tilt));
				yield return StartCoroutine(E.WaitLoop(wait_idle_tilt, is_break_tilt));
				// Successive sways alternate between the two sides.
				is_left_idle_tilt = !is_left_idle_tilt;

				// The jump flag is read only here, after a sway and a wait, and only when no jump
				// is already running.
				if (!mascot.is_jumping_ && mascot.is_commanded_jump_) {
					mascot.is_commanded_jump_ = false;
					mascot.is_jumping_ = true;

					yield return StartCoroutine(JumpAnimation(mascot, is_break));

					mascot.is_jumping_ = false;
					// The pose is reset even when the jump was cut short.
					mascot.root_trans_.localPosition = mascot.default_root_posi_;
					mascot.root_trans_.localEulerAngles = UnityEngine.Vector3.zero;

					is_left_idle_tilt = (UnityEngine.Random.value > 0.5f);

					yield return StartCoroutine(E.WaitLoop(wait_idle_tilt, is_break_tilt));
				}

				// This yields one frame per pass, even when every duration is zero.
				yield return null;
			}
		}

		private IEnumerator TiltAnimation(MascotParams mascot
			, bool is_left, float time, float angle_tilt, System.Func<bool> is_break) {
			UnityEngine.Vector3 from_angle = mascot.root_trans_.localEulerAngles;
			float from_angle_z = mascot.root_trans_.localEulerAngles.z;
			// localEulerAngles reports 0 to 360. A value such as 357.5 becomes -2.5, so the
			// interpolation runs the short way around to the target.
			if (from_angle_z > 180f) {
				from_angle_z = from_angle_z - 360f;
			}
			float to_angle_z = (is_left) ? angle_tilt : -angle_tilt;

			float diff_angle_z = to_angle_z - from_angle_z;

			float timer = 0f;
			while (true) {
				if(is_break()) {
					yield break;
				}

				if (timer >= time) {
					break;
				}
				// The loop exits once the timer reaches the duration. The last angle applied is
				// therefore the curve's value just before time 1.
				mascot.root_trans_.localEulerAngles = new UnityEngine.Vector3(from_angle.x, from_angle.y, from_angle_z + diff_angle_z * animation_.tilt_curve_.Evaluate(timer / time));
				timer += UnityEngine.Time.deltaTime;
				yield return null;
			}
		}

		private IEnumerator JumpAnimation(MascotParams mascot, System.Func<bool> is_break) {
			if(is_break()) {
				yield break;
			}

			// For example, a jump of 0.5 s against a maximum of 1 s gives a height of 100 × 0.5 =
			// 50, reached in 0.25 s and left in another 0.25 s.
			float time_jump = UnityEngine.Random.Range(animation_.min_time_jump_, animation_.max_time_jump_);
			float half_time_jump = time_jump / 2;
			float distance_jump = 0f;
			if (animation_.max_time_jump_ > 0) {
				distance_jump = animation_.distance_jump_ * (time_jump / animation_.max_time_jump_);
			}

			float left_angle_tilt_ = UnityEngine.Random.Range(animation_.min_angle_jump_tilt_, animation_.max_angle_jump_tilt_);
			float right_angle_tilt_ = UnityEngine.Random.Range(animation_.min_angle_jump_tilt_, animation_.max_angle_jump_tilt_);

			// ジャンプはつまる所位置と角度による移動
			// つまり位置角度によるアニメーションを同時にやればよい

			// 傾きはじめ
			StartCoroutine(TiltMoveAnimation(mascot, true, half_time_jump, left_angle_tilt_, is_break));
			// 上昇
			yield return StartCoroutine(JumpMoveAnimation(mascot, true, half_time_jump, distance_jump, is_break));
			if(is_break()) {
				yield break;
			}

			// The descent tilts in the opposite direction.
			StartCoroutine(TiltMoveAnimation(mascot, false, half_time_jump, right_angle_tilt_, is_break));
			yield return StartCoroutine(JumpMoveAnimation(mascot, false, half_time_jump, distance_jump, is_break));
			if(is_break()) {
				yield break;
			}

			// 原状回復させて終了
			mascot.root_trans_.localPosition = mascot.default_root_posi_;
			mascot.root_trans_.localEulerAngles = UnityEngine.Vector3.zero;
		}

		// ジャンプに合わせて傾ける アニメーション
		private IEnumerator TiltMoveAnimation(MascotParams mascot, bool is_left, float half_time_jump
			, float angle_tilt, System.Func<bool> is_break) {
			bool is_peak = false;
			// The tilt reaches its target at a quarter of the full jump and returns toward zero by
			// the half.
			float time_peak = half_time_jump / 2f;
			UnityEngine.Vector3 from_angle = mascot.root_trans_.localEulerAngles;
			float from_angle_z = mascot.root_trans_.localEulerAngles.z;
			if (from_angle_z > 180f) {
				from_angle_z = from_angle_z - 360f;
			}
			float to_angle_z = (is_left) ? angle_tilt : -angle_tilt;

			float diff_angle_z = to_angle_z - from_angle_z;

			float timer = 0f;
			while (true) {
				if(is_break()) {
					yield break;
				}

				if (timer >= half_time_jump) {
					break;
				}
				if (!is_peak && timer >= time_peak) {
					// 折り返し地点かどうか
					is_peak = true;
				}
				if (!is_peak) {
					mascot.root_trans_.localEulerAngles = new UnityEngine.Vector3(from_angle.x, from_angle.y, from_angle_z + diff_angle_z * animation_.tilt_curve_.Evaluate(timer / time_peak));
				} else {
					// After the peak the angle goes from the target toward 0: a curve value of 1
					// gives 0 degrees.
					mascot.root_trans_.localEulerAngles = new UnityEngine.Vector3(from_angle.x, from_angle.y, to_angle_z - to_angle_z * animation_.tilt_curve_.Evaluate((timer - time_peak) / time_peak));
				}
				timer += UnityEngine.Time.deltaTime;
				yield return null;
			}
		}

		// ジャンプする アニメーション
		private IEnumerator JumpMoveAnimation(MascotParams mascot, bool is_up, float half_time_jump, float distance, System.Func<bool> is_break) {
			UnityEngine.Vector3 jumped_pos = new UnityEngine.Vector3(mascot.default_root_posi_.x, mascot.default_root_posi_.y + distance, mascot.default_root_posi_.z);
			// The rise moves from the rest position to the raised position, and the fall moves
			// back again.
			UnityEngine.Vector3 from = (is_up) ? mascot.default_root_posi_ : jumped_pos;
			UnityEngine.Vector3 to = (is_up) ? jumped_pos : mascot.default_root_posi_;

			float rate = 0f;
			float timer = 0f;
			// lerpは上昇アニメと落下アニメで再生スピードが変わるから
			while (true) {
				if(is_break()) {
					yield break;
				}

				if (timer >= half_time_jump) {
					break;
				}
				if(is_up) {
					// Clamping keeps a curve that overshoots from moving the root past either end
					// point.
					rate = UnityEngine.Mathf.Clamp01(animation_.jump_up_curve_.Evaluate(timer / half_time_jump));
				} else {
					rate = UnityEngine.Mathf.Clamp01(animation_.jump_down_curve_.Evaluate(timer / half_time_jump));
				}
				mascot.root_trans_.localPosition = UnityEngine.Vector3.Lerp(from, to, rate);
				timer += UnityEngine.Time.deltaTime;
				yield return null;
			}
		}

		// マスコットが表示されていれば アニメーション開始する
		private void CheckStartAnimation(MascotParams mascot) {
			// The animation restarts only for a side that is shown and has a loaded texture.
			if (mascot == null
				|| mascot.base_obj_ == null || !mascot.base_obj_.activeSelf
				|| mascot.mascot_tex_ == null ) {
				return;
			}

			StartCoroutine(MascotAnimation(mascot));
		}

		private void PushMascot(int in_flag) {
			MascotParams mascot = null;
			switch ((MascotType)in_flag) {
			case MascotType.Right:
				mascot = mascot_params_r_;
				break;
			case MascotType.Left:
				mascot = mascot_params_l_;
				break;
			default:
				UnityEngine.Debug.LogWarningFormat("Invalid flag({0})", in_flag);
				return;
			}

			// The running MascotAnimation loop reads this flag after its current sway and wait.
			mascot.is_commanded_jump_ = true;
		}

		private void OnEnable() {
			CheckStartAnimation(mascot_params_r_);
			CheckStartAnimation(mascot_params_l_);
		}

		public void Dispose() {
			System.Collections.Generic.List<MascotParams> list = new System.Collections.Generic.List<MascotParams>();
			list.Add(mascot_params_r_);
			list.Add(mascot_params_l_);

			foreach (MascotParams mascot in list) {
				// Once these references are cleared, Initialize and LoadTextureMascot would
				// dereference null until the fields are assigned again.
				mascot.base_obj_ = null;
				mascot.root_trans_ = null;
				mascot.mascot_ui_tex_ = null;
				if (mascot.mascot_tex_ != null) {
					UnityEngine.Object.Destroy(mascot.mascot_tex_);
					mascot.mascot_tex_ = null;
				}
				if (mascot.button_mascot_ != null) {
					mascot.button_mascot_.DelegateClear();
					mascot.button_mascot_ = null;
				}
				
			}

			list.Clear();
			list = null;

			UnityEngine.Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
	}
}
