/*
 * Shows one classroom member as an icon with name, degree, level, contribution, an introduction
 * balloon, a friend mark and an avatar texture. Init stores the member data, binds the button to
 * hand that data to the push callback, hides the balloon, fills the labels via UpdateParam and
 * restarts the avatar loading coroutine. The component is disabled in Awake and enabled again by
 * Init; Apply applies the texture and disables it again. OpneBalloon and CloseBalloon scale the
 * balloon in 0.1 seconds, and OnDestroy stops the coroutine and clears references, delegates and
 * tween callbacks.
 */
using UnityEngine;
using System.Collections;
using Academy.Common;
using Academy.UI;
using API;

namespace Academy.ClassRoom {
	public class CharaIconObject : MonoBehaviour {
		public delegate void PushMember(ClassRoomInformationData.UserData param);
		[SerializeField]
		private UILabel					name_					= null;
		[SerializeField]
		private UILabel					degree_					= null;
		[SerializeField]
		private UILabel					lv_						= null;
		[SerializeField]
		private UILabel					contribution_			= null;
		[SerializeField]
		private UILabel					contribution_title_		= null;
		[SerializeField]
		private ButtonTemplate			button_					= null;
		[SerializeField]
		private GameObject				balloon_bg_				= null;
		[SerializeField]
		private UILabel					balloon_				= null;
		[SerializeField]
		private UISprite				friend_sprite_			= null;
		[SerializeField]
		private SetBinderTexture		set_binder_texture_		= null;
		[SerializeField]
		private UISprite				back_ground_sprite_		= null;

		protected TweenScale			tween_scale				= null;
		private	IEnumerator				enumerator_				= null;
		private bool					is_max_contribution		= false;
		private readonly string			CONTRIBUTION_COLOR		= "[000000]";
		private readonly string			MAX_CONTRIBUTION_COLOR	= "[ff0000]";
		public ClassRoomInformationData.UserData	member_param { get; private set; }
		public IEnumerator enumerator { get { return enumerator_; } }

		public void Init(bool in_max, ClassRoomInformationData.UserData param, PushMember push) {
			member_param = param;
			//貢献度最高表示するかどうか
			is_max_contribution = in_max;
			//押すとデータを渡す
			button_.return_flag = (int)member_param.userId;
			// The lambda ignores the button's value and passes the member_param property as it
			// stands at press time.
			button_.SetDelegate((int value)=>{
				push(member_param);
			});
			balloon_bg_.transform.localScale = Vector3.zero;
			UpdateParam();

			// Stops the previous load so an icon re-initialized with new data does not run two
			// loads at once.
			if(enumerator_ != null) {
				StopCoroutine(enumerator_);
				enumerator_ = null;
			}
			//生徒画像の読み込み
			if(set_binder_texture_.ui_tex != null) {
				// The file name joins sex and iconSrc, so sex 2 with iconSrc "x" gives "2x.png";
				// without a ui_tex, enumerator_ stays null.
				enumerator_ = set_binder_texture_.LoadTexture(member_param.sex.ToString() + member_param.iconSrc + ".png", (p)=>{ p.Apply();} );
			}
			this.enabled = true;
			StartCoroutine(enumerator_);
		}
		/// 値を更新
		public void UpdateParam() {
			name_.text					= member_param.userName;
			degree_.text				= member_param.degreeName;
			lv_.text 					= GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_02").text + member_param.level.ToString();
			// The black color tag is the default; the [-] closes the color so only the title is
			// tinted.
			contribution_title_.text 	= CONTRIBUTION_COLOR + GameTextBank.GameTextList.GetTable ("ClassRoom", "CLASS_ROOM_TEXT_01").text + "[-]";
			contribution_title_.gameObject.SetActive(true);



			// A rate above 0 is shown with one decimal place and a % sign, in red for both title
			// and value when in_max is set; 0 or less hides the title and empties the value.
			float contribution_rate = System.Convert.ToSingle(member_param.degreeOfContribution);
			if(contribution_rate > 0) {
				if(is_max_contribution == true) {
					contribution_title_.text = MAX_CONTRIBUTION_COLOR + GameTextBank.GameTextList.GetTable ("ClassRoom", "CLASS_ROOM_TEXT_01").text + "[-]";
					contribution_.text 		= MAX_CONTRIBUTION_COLOR + Utility.ToRoundDown(contribution_rate, 1).ToString("0.0") + "%[-]";
				} else {
					contribution_.text 		= CONTRIBUTION_COLOR + Utility.ToRoundDown(contribution_rate, 1).ToString("0.0") + "%[-]";
				}
			} else {
				contribution_title_.gameObject.SetActive(false);
				contribution_.text = string.Empty;
			}
			//フキダシは7文字で改行
			balloon_.text				= Academy.Common.Utility.SevenCharsThreeLines(member_param.introduction);
			//フレンド表示
			friend_sprite_.gameObject.SetActive(member_param.isFriend);
			//画像変更
			if(member_param.userId == GameSystem.user.parameter.user_id) {
				back_ground_sprite_.spriteName = "classroom_player_02";
			} else {
				back_ground_sprite_.spriteName = "classroom_player_00";
			}
			back_ground_sprite_.width	= 141;
			back_ground_sprite_.height	= 212;
		}
		/// フキダシを開く
		public void OpneBalloon() {
			// Scales x and y from 0 to 1 once over 0.1 seconds; CloseBalloon runs the same tween
			// in reverse, and ResetBalloon snaps to zero with no tween.
			tween_scale = UITweener.Begin<TweenScale>(balloon_bg_, 0.1f);
			tween_scale.style = UITweener.Style.Once;
			tween_scale.from.y = 0;
			tween_scale.from.x = 0;
			tween_scale.to.y = 1;
			tween_scale.to.x = 1;
			tween_scale.enabled = true;
		}
		/// フキダシを閉じる
		public void CloseBalloon() {
			tween_scale = UITweener.Begin<TweenScale>(balloon_bg_, 0.1f);
			tween_scale.style = UITweener.Style.Once;
			tween_scale.from.y = 1;
			tween_scale.from.x = 1;
			tween_scale.to.y = 0;
			tween_scale.to.x = 0;
			tween_scale.enabled = true;
		}
		/// フキダシを閉じる
		public void ResetBalloon() {
			balloon_bg_.transform.localScale = Vector3.zero;
		}
		/// 起動
		void Awake()
		{
			//起動時は無効にしておく
			this.enabled = false;
		}
		/// 破棄
		void OnDestroy()
		{
			name_					= null;
			degree_					= null;
			lv_						= null;
			contribution_			= null;
			balloon_bg_				= null;
			balloon_				= null;
			friend_sprite_			= null;
			back_ground_sprite_		= null;


			if(this.set_binder_texture_ != null && this.set_binder_texture_.ui_tex != null)
			{
				this.set_binder_texture_.ui_tex.mainTexture = null;
				Destroy(this.set_binder_texture_.ui_tex.mainTexture);
				this.set_binder_texture_.ui_tex = null;
			}
			if(this.button_ != null)
			{
				this.button_.DelegateClear();
				this.button_ = null;
			}
			if(this.tween_scale != null)
			{
				// Entries of the last tween's onFinished list are nulled before the tween
				// reference is dropped.
				for(int i = 0; i<this.tween_scale.onFinished.Count; i++) {
					this.tween_scale.onFinished[i] = null;
				}
				this.tween_scale = null;
			}
			if(this.enumerator_ != null)
			{
				StopCoroutine(enumerator_);
				this.enumerator_ = null;
			}
		}

		private void Apply() {
			// Applies the loaded texture and then disables this component, undoing the enable done
			// in Init.
			set_binder_texture_.Apply();
			this.enabled = false;
		}
	}
}
