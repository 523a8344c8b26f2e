/*
 * Moves the my-room avatar and the scene background every frame from two inputs: the menu's
 * horizontal position and the gyro offsets that back_gyro reports. Initialize must run before the
 * first Update, because it stores manager_ and the starting positions that AvaterMove offsets
 * from.
 */
using UnityEngine;

namespace Academy
{
	namespace MyRoom
	{
		public class MyRoomAvaterView : MonoBehaviour
		{
			[SerializeField] GameObject					avater_object_;
			[SerializeField] CharacterCoordinator		avatar_;
			[SerializeField] GameObject					load_icon_;
			[SerializeField] UITexture					base_avater_tex_;
			private Vector3 default_avater_pos_ = Vector3.zero;
			private Vector3 default_back_pos_ = Vector3.zero;

			private MyRoomManager manager_;

			public CharacterCoordinator avatar { get { return avatar_; } }

			public GameObject load_icon { get { return load_icon_; } }

			public UITexture avater_tex { get { return base_avater_tex_; } }

			public void Initialize(MyRoomManager manager)
			{
				manager_ = manager;
				default_avater_pos_ = avater_object_.transform.localPosition;
				// Registers the avatar transform as back_gyro slot 1. AvaterMove reads that slot's
				// offset for the avatar and slot 0's offset for the background.
				manager_.scene_controller_.back_gyro.SpriteSet(1, avater_object_.transform);
				default_back_pos_ = manager_.scene_controller_.back_trans.localPosition;
				load_icon_.SetActive(false);
			}

			void AvaterMove()
			{
				float avater_move = 0f;
				float touch_move = manager_.scene_controller_.back_gyro.GyroMoveNum(1);
				// Menu x is scaled so that 640 units equal 1. At x = 320, the avatar shifts 140
				// (280 × 0.5) and the background shifts 30 (60 × 0.5), before the gyro offsets are
				// added.
				avater_move = manager_.myroom_menu_.transform.localPosition.x / 640f;

				Vector3 avater_pos = new Vector3(default_avater_pos_.x + (280f * avater_move) + touch_move, default_avater_pos_.y, 0f);
				avater_object_.transform.localPosition = avater_pos;
				// The background's y and z are fixed at 0, and its x is passed through GetToX for
				// slot 0.
				manager_.scene_controller_.back_trans.localPosition = new Vector3(manager_.scene_controller_.back_gyro.GetToX(
					0, default_back_pos_.x + (avater_move * 60f) + manager_.scene_controller_.back_gyro.GyroMoveNum(0)), 0f, 0f);
			}

			void Update()
			{
				AvaterMove();
			}

			void OnDestroy()
			{
				avater_object_ = null;
				// Dispose runs on the avatar before Destroy removes the component.
				avatar_.Dispose();
				Destroy(avatar_);
				avatar_ = null;

				load_icon_ = null;
				base_avater_tex_ = null;
				manager_ = null;
			}
		}
	}
}
