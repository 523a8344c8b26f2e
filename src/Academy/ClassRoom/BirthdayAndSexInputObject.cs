/*
 * Embeds the sex and birthday page in the classroom: Preparation instantiates the prefab as a
 * child, parks it off screen and prepares it with a null controller. On Display, Hide fades in the
 * background, shifts this container slightly down and starts the page's move animation; on Hide it
 * fades out.
 */
using UnityEngine;
using Academy.CharacterMakeing;

namespace Academy.ClassRoom {
	/// <summary>
	/// クラスルーム内の生誕と性別入力
	/// </summary>
	public class BirthdayAndSexInputObject : ClassRoomObjectBase {
		/// 生誕と性別入力プレハブ
		[SerializeField]
		private UserSexAndBirthday		user_sex_and_birthday_prefab_	= null;
		/// 生誕と性別入力アクセサ
		public UserSexAndBirthday user_sex_and_birthday { get; private set; }

		/////////////////////////////////////////////////
		//初期化処理
		/////////////////////////////////////////////////
		public override void Preparation(ClassRoomController in_controller) {
			base.Preparation (in_controller);
			//インスタンス化
			user_sex_and_birthday = Instantiate(user_sex_and_birthday_prefab_) as UserSexAndBirthday;
			// The parent is set first so the scale and position that follow are relative to this
			// object.
			user_sex_and_birthday.transform.parent = transform;
			user_sex_and_birthday.transform.localScale = Vector3.one;
			//初回は画面外に移動
			user_sex_and_birthday.transform.localPosition = new Vector3(-650, 0, 0);
			// No CharacterMakeingController exists here, so null is passed on to the page's base
			// Preparation.
			user_sex_and_birthday.Preparation(null);
		}

		public override void Hide(HideStates hide_status) {
			base.Hide (hide_status);
			switch(hide_status) {
				case HideStates.Display:
					GameSystem.fade_controller.FadeOn();
					//ウィンドウを中央から少しずらす
					transform.localPosition = new Vector3(0, -40, 0);
					// Argument 1 is passed to the page's move animation, which starts from the x =
					// -650 position set above.
					user_sex_and_birthday.move_animation.StartAnimation(1);
					break;
				case HideStates.Hide:
					GameSystem.fade_controller.FadeOff();
					break;
			}
		}
	}
}
