/*
 * Runs the character-creation scene. Initialize instantiates the teacher question, clothes change,
 * name input, sex select and sex-and-birthday step objects through CreateObject, which parents
 * each under this transform and records it in object_list_. It then prepares the steps, calls Hide
 * on them, initializes the avatar coordinator and starts the book rotation. Steps reach shared
 * state through the controller they receive in Preparation: the avatar pieces, the shared buttons,
 * the creation data and the sound manager. ChangeScene tears down every recorded object, while
 * OnDisable releases button delegates, the avatar texture and coordinator, and stops the music.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameTextBank;

namespace Academy {
	namespace CharacterMakeing {
		//---------------------------------------
		//! @brief キャラクター作成
		//---------------------------------------
		public class CharacterMakeingController : Common.SceneControllerBase {
			[SerializeField] private TeacherQuestion teacher_question_prefab_ = null;	// 教師からの質問
			public TeacherQuestion teacher_question { get; private set; }
			[SerializeField] private ChangeOfClothes change_of_clothes_prefab_ = null;	// 着替え
			public ChangeOfClothes change_of_clothes { get; private set; }
			[SerializeField] private UserNameInput user_name_input_prefab_ = null;	// ユーザー名入力
			public UserNameInput user_name_input { get; private set; }
			[SerializeField] private SelectSex select_sex_prefab_ = null;	// 性別選択
			public SelectSex select_sex { get; private set; }
			[SerializeField] private UserSexAndBirthday user_sex_and_birthday_prefab_ = null;	// 性別誕生日
			public UserSexAndBirthday user_sex_and_birthday { get; private set; }
			[SerializeField]
			private Academy.UI.DecisionButton back_button_ = null;
			[SerializeField]
			private Academy.UI.DecisionButton next_button_ = null;
			[SerializeField]
			private Academy.UI.DecisionButton sex_and_birthday_button_ = null;
			[SerializeField]
			private Academy.UI.DecisionButton small_next_button_ = null;
			[SerializeField]
			private Academy.Common.MoveCurveAnimation next_button_animation_ = null;
			[SerializeField]
			private Academy.Common.MoveCurveAnimation sex_and_birthday_animation_ = null;
			[SerializeField]
			private Academy.Common.MoveCurveAnimation small_next_animation_ = null;
			[SerializeField]
			private Academy.Common.MoveCurveAnimation back_button_animation_ = null;
			[SerializeField]
			private UISprite next_sprite_ = null;
			[SerializeField]
			private UISprite ok_sprite_ = null;

			/// <summary>
			/// Groups the avatar's scene pieces so they can be wired in the inspector as one field:
			/// the coordinator that builds it, the texture it is drawn into, the move and scale
			/// animations used by the zoom methods, and the tap button.
			/// </summary>
			[Serializable]
			public class AvaterData {
				public CharacterCoordinator character_coordinator_;
				public UITexture texture_;
				public Academy.Common.MoveCurveAnimation move_animation_;
				public Academy.CharacterAvatar.AvatarData avater_data_;
				public Academy.UI.DecisionButton avater_touch_;
				public Academy.Common.ScaleCurveAnimation scale_animation_;
			}

			[SerializeField] private AvaterData avater_data_;	// アバターデータ
			public AvaterData avater_data { get { return avater_data_; } }

			[SerializeField] private List<UISprite> contrller_sprite_list_ = new List<UISprite>();	// コントローラーのUISprite

			[SerializeField] private CharacterMakeingState main_state_ = null;	// キャラクターメイキングのステ−
			public CharacterMakeingState main_state { get { return main_state_; } }

			[SerializeField]
			private Academy.ArcanaBook.BackRotation back_rotation_;	// 本の回転

			/// <summary>
			/// Every object made by CreateObject, in creation order; ChangeScene clears delegates,
			/// closes and destroys each entry.
			/// </summary>
			private List<CharacterMakeingObjectBase> object_list_ = new List<CharacterMakeingObjectBase>();

			/// <summary>
			/// Player choices gathered during creation: the name and the index of each chosen hair,
			/// face and eye part, starting at empty and 0.
			/// </summary>
			public class CharacterMakeingData {
				public string user_name_ = string.Empty;
				public int part_hair_ = 0;
				public int part_face_ = 0;
				public int part_eye_ = 0;
			}

			/// <summary>
			/// The integer values matter: SelectSex stores the cast value (1 or 2) in the user
			/// parameter sex.
			/// </summary>
			public enum SexType : int {
				kMan = 1,
				kWoman = 2
			}

			private CharacterMakeingData character_makeing_data_ = new CharacterMakeingData();	// キャラクターのデータ

			public string native_token { get; set; }	// ネイティブ通信トークン

			public CharacterMakeingData character_makeing_data {
				get { return character_makeing_data_; }
				set { character_makeing_data_ = value; }
			}

			public bool is_avater_load { get; set; }	// アバターローディングフラグ

			[SerializeField]
			private Academy.Common.CRISoundManager sound_manager_ = null;
			public Academy.Common.CRISoundManager sound_manager { get { return sound_manager_; } }

			[SerializeField]
			private UISprite title_sprite_ = null;	// タイトル

			// 初期化
			public override void Initialize() {
				base.Initialize();
				PoolCreate(this.GetType().ToString(), this.gameObject, true);

				// Each CreateObject call also appends to object_list_, so the loop below sees
				// exactly these four objects.
				teacher_question = CreateObject(teacher_question_prefab_, transform);
				change_of_clothes = CreateObject(change_of_clothes_prefab_, transform);
				user_name_input = CreateObject(user_name_input_prefab_, transform);
				select_sex = CreateObject(select_sex_prefab_, transform);

				// Depth for the first object's panels; the base then rises by one for each
				// following object.
				int depth = 3;
				foreach (var x in object_list_) {
					x.Preparation(this);
					x.SetPanelDepth(depth);
					// Each step starts hidden; for SelectSex this call does nothing because its
					// Hide is empty, and UserNameInput deactivates its whole GameObject.
					x.Hide(CharacterMakeingObjectBase.HideStates.Hide);
					depth += 1;
				}

				// Created after the loop, so it is prepared and hidden but gets no SetPanelDepth
				// call; CreateObject still adds it to object_list_, so ChangeScene tears it down
				// too.
				user_sex_and_birthday = CreateObject(user_sex_and_birthday_prefab_, transform);
				user_sex_and_birthday.Preparation(this);
				user_sex_and_birthday.Hide(CharacterMakeingObjectBase.HideStates.Hide);

				// The coordinator is initialized here, before LoadAvaterResource or LoadAvaterBind
				// use it.
				avater_data_.character_coordinator_.Init(false);

				back_rotation_.RotationStart();
			}

			[SerializeField] private AndroidBackKey android_back_key_ = null;	// アンドロイドバックキー
			public AndroidBackKey android_back_key { get { return android_back_key_; } }

			//! オブジェクト生成
			public T CreateObject<T>(T prefab, Transform root)
			where T : CharacterMakeingObjectBase {
				// Assigning transform.parent keeps the world transform and adjusts local scale to
				// match, so the next line resets the local scale to one under the new parent.
				T obj = Instantiate(prefab) as T;
				obj.transform.parent = root;
				obj.transform.localScale = Vector3.one;
				object_list_.Add(obj);
				return obj;
			}

			//! シーン切り替え
			public override void ChangeScene() {
				base.ChangeScene();

				main_state_ = (null);

				// CharacterMakeingObject.
				for (int i = 0; i < object_list_.Count; ++i) {
					// Delegates are cleared and Close is called before Destroy, so each object
					// drops its references to buttons and to this controller first.
					object_list_[i].AllDelegateClear();
					object_list_[i].Close();
					UnityEngine.Object.Destroy(object_list_[i]);
				}

				//無いやつはしまっておく
				AllDespown();
			}

			//!@brief Scene終了
			public void OnDisable() {
				// Each button's delegates are cleared and the reference dropped; the null checks
				// let this run when a field was never wired or was already released.
				if (back_button_ != null) {
					back_button_.DelegateClear();
					back_button_ = null;
				}

				if (next_button_ != null) {
					next_button_.DelegateClear();
					next_button_ = null;
				}

				if (sex_and_birthday_button_ != null) {
					sex_and_birthday_button_.DelegateClear();
					sex_and_birthday_button_ = null;
				}

				if (small_next_button_ != null) {
					small_next_button_.DelegateClear();
					small_next_button_ = null;
				}

				if (avater_data_ != null) {
					if (avater_data_.texture_ != null) {
						// Destroys the texture assigned to the avatar UITexture, then clears the
						// slot so the widget does not keep a destroyed texture.
						Destroy(avater_data_.texture_.mainTexture);
						avater_data_.texture_.mainTexture = null;
					}

					if (avater_data_.avater_touch_ != null) {
						avater_data_.avater_touch_.DelegateClear();
						avater_data_.avater_touch_ = null;
					}

					if (avater_data_.character_coordinator_ != null) {
						// Dispose runs before the component is destroyed and the field is cleared.
						avater_data.character_coordinator_.Dispose();
						UnityEngine.Object.Destroy(avater_data.character_coordinator_);
						avater_data_.character_coordinator_ = null;
						Debug.LogWarning("************* character_coordinator_.Dispose() !!! ***************");
					}
				}

				sound_manager.StopBGM(0);

				sound_manager_ = null;
			}

			[MultilineAttribute]
			[SerializeField]
			string warning_text_ = string.Empty;

			//! @brief 警告文取得
			public string warning_text { get { return warning_text_; } }

			//! @brief アバターロード
			public System.Collections.IEnumerator LoadAvaterResource(CharacterCoordinator.MakeFinish in_make_finish) {
				// Not an iterator, so DefalutAvatar runs at the moment of the call; only the
				// MakeTex enumerator it returns waits for the caller to run it, and in_make_finish
				// is handed on to MakeTex.
				avater_data_.character_coordinator_.DefalutAvatar();
				return avater_data_.character_coordinator_.MakeTex(in_make_finish);
			}

			//! @brief アバター読み込み
			public System.Collections.IEnumerator LoadAvaterBind() {
				// Returns the coordinator's LoadBind enumerator without running it; the caller
				// must iterate it, for example as a coroutine.
				return avater_data_.character_coordinator_.LoadBind();
			}

			//! @brief アバターの表示切り替え
			public void SetAvaterActive(bool in_active) {
				avater_data.texture_.gameObject.SetActive(in_active);
			}

			//! @brief アバターの移動
			public void SetAvaterPosition(float in_x, float in_y) {
				avater_data.texture_.transform.localPosition = new Vector3(in_x, in_y, 0.0f);
			}

			//! @brief アバターの拡縮
			public void SetAvaterLoaclScale(float in_w, float in_h) {
				// The z scale is set to 0; only x and y come from the arguments.
				avater_data.texture_.transform.localScale = new Vector3(in_w, in_h, 0.0f);
			}

			//! @brief アバターのサイズ変更
			public void SetAvaterScale(int in_w, int in_h) {
				// Changes the widget's pixel dimensions, unlike SetAvaterLoaclScale, which changes
				// the transform scale.
				avater_data.texture_.SetDimensions(in_w, in_h);
			}

			//! @brief 戻るボタンのイベント設定
			public void SetBackButton(bool in_active, Academy.UI.ButtonTemplate.DelegateFlag in_method = null) {
				// Routes the Android back key to an OnClick message on the back button, so the
				// hardware key triggers the same delegate as a tap.
				android_back_key_.SetSendMessageObject(back_button_.gameObject, "OnClick");
				back_button_.SetDelegate(in_method);
				// Animation index 0 when inactive and 1 when active; the other button setters use
				// the same mapping.
				back_button_animation_.StartAnimation(in_active == false ? 0 : 1);
			}

			//! @brief 次へボタンのイベント設定
			public void SetNextButton(bool in_active, Academy.UI.ButtonTemplate.DelegateFlag in_method = null, bool in_gray = false) {
				next_button_.SetDelegate(in_method);
				next_button_animation_.StartAnimation(in_active == false ? 0 : 1);
				// Gray shows the disabled sprite and turns the collider off so taps are ignored;
				// otherwise the normal sprite and the collider return.
				if (in_gray) {
					next_sprite_.spriteName = "Charam_btn_01";
					next_button_.collider.enabled = false;
				} else {
					next_sprite_.spriteName = "Charam_btn_00";
					next_button_.collider.enabled = true;
				}
			}

			//! @brief スモールOkボタンのイベント設定
			public void SetSmallNextButton(bool in_active, Academy.UI.ButtonTemplate.DelegateFlag in_method = null, bool in_gray = false) {
				small_next_button_.SetDelegate(in_method);
				small_next_animation_.StartAnimation(in_active == false ? 0 : 1);
				// Only the sprite changes here; the collider is left as it is.
				if (in_gray) {
					ok_sprite_.spriteName = "charam_btn_03";
				} else {
					ok_sprite_.spriteName = "charam_btn_02";
				}
			}

			//! @brief 性別誕生日ボタンのイベント設定
			public void SetSexAndBirthdayButton(bool in_active, Academy.UI.ButtonTemplate.DelegateFlag in_method = null) {
				sex_and_birthday_button_.SetDelegate(in_method);
				sex_and_birthday_animation_.StartAnimation(in_active == false ? 0 : 1);
			}

			//! @brief アバターの拡大処理
			public void AvaterCenterZoom(bool in_is_zoom) {
				// Zooming in plays scale 1 and move index 3, zooming out plays scale 0 and move 1;
				// no end callback is passed, so is_avater_move_ is not changed.
				if (in_is_zoom == true) {
					avater_data.scale_animation_.PlayScaleAimation(1);	// 拡大
					avater_data.move_animation_.StartAnimation(3);
				} else {
					avater_data.scale_animation_.PlayScaleAimation(0);	// 縮小
					avater_data.move_animation_.StartAnimation(1);
				}
			}

			// アバターをタップしたとき
			private void AvaterZoom(int in_flag) {
				// Stays true until the move animation calls AvaterZoomMoveEnd, so callers can wait
				// on is_avater_move.
				is_avater_move_ = true;
				// in_flag 0 zooms in with move index 2 and sets return_flag to 1; any other value
				// zooms out with move 1 and sets it back to 0, so the flag records which way the
				// next tap should go.
				if (in_flag == 0) {
					avater_data_.scale_animation_.PlayScaleAimation(1);	// 拡大
					avater_data_.move_animation_.StartAnimation(2, AvaterZoomMoveEnd);
					avater_data_.avater_touch_.return_flag = 1;
				} else {
					avater_data_.scale_animation_.PlayScaleAimation(0);	// 縮小
					avater_data_.move_animation_.StartAnimation(1, AvaterZoomMoveEnd);
					avater_data_.avater_touch_.return_flag = 0;
				}
			}

			//! @brief アバターの部ちパーツ選択用の拡縮
			//!	@param[in] in_zoom_type 0：通常 1:パーツ選択
			public void AvaterZoomOn(int in_zoom_type = 0) {
				// 0 hooks the normal zoom and 1 the parts-selection zoom; any other value leaves
				// the current delegate in place.
				switch (in_zoom_type) {
				case 0:
					avater_data_.avater_touch_.SetDelegate(AvaterZoom);
					break;

				case 1:
					avater_data_.avater_touch_.SetDelegate(PartsTypeSelectAvaterZoom);
					break;

				default:
					break;
				}
			}

			//! @brief アバター拡張機能OFF
			public void AvaterZoomOff() {
				// With the delegate cleared, avatar taps do nothing.
				avater_data_.avater_touch_.SetDelegate(null);
			}

			// アバターをパーツ編集画面で起動
			private void PartsTypeSelectAvaterZoom(int in_flag) {
				is_avater_move_ = true;
				// Same toggle as AvaterZoom, but zooming in uses move index 4.
				if (in_flag == 0) {
					avater_data_.scale_animation_.PlayScaleAimation(1);	// 拡大
					avater_data_.move_animation_.StartAnimation(4, AvaterZoomMoveEnd);
					avater_data_.avater_touch_.return_flag = 1;
				} else {
					avater_data_.scale_animation_.PlayScaleAimation(0);	// 縮小
					avater_data_.move_animation_.StartAnimation(1, AvaterZoomMoveEnd);
					avater_data_.avater_touch_.return_flag = 0;
				}
			}

			//! @brief アバターの表示位置移動終了
			private bool is_avater_move_ = false;
			public bool is_avater_move { get { return is_avater_move_; } }
			private void AvaterZoomMoveEnd() {
				is_avater_move_ = false;
			}

			//! @brief アトラス取得
			public System.Collections.IEnumerator LoadAtlas() {
				// FindObjectsOfType returns only active objects, so sprites under inactive
				// objects, such as a hidden UserNameInput, are not given an atlas here.
				List<UISprite> active_ui_sprites = new List<UISprite>(FindObjectsOfType<UISprite>());

				// Only sprites that have no atlas yet get one by name.
				foreach (var ui_sprite in active_ui_sprites.FindAll(p => p.atlas == null)) {
					ui_sprite.SetAtlasFromName();
				}
				// Because this is an iterator, nothing above runs until the caller starts
				// enumerating it; it yields once after the loop.
				yield return 0;
			}

			//! @brief ストーリーデータ消去
			public void ClearStoryData(int code) {
				// Only the four listed codes clear the shared story data; any other code does
				// nothing.
				switch (code) {
				case 20111:
				case 20112:
				case 20113:
				case 20041:
					Academy.Story.StoryExternalData.Instance.ClearData();
					break;
				}
			}
		}
	}
	
}
