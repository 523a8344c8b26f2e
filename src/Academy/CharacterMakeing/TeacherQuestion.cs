/*
 * Drives the first teacher's question window: a label, a next button and optional YES/NO buttons
 * whose text and visibility an outside caller changes step by step. Preparation binds the next
 * button to PushOkButton, which only forwards the press to the caller's push_ok_button delegate.
 * It also puts localized text into the first question string. The two counters and the question
 * list are exposed without checks so the caller can track progress through the questions.
 * OnDestroy releases the texture and clears every button delegate.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Academy.CharacterMakeing
{
	///初代教師の質問ウィンドウ
	public class TeacherQuestion : CharacterMakeingObjectBase {
		///問いかけ表示用ラベル
		[SerializeField]
		private UILabel question_text_			= null;
		///次へボタン
		[SerializeField]
		private UI.DecisionButton next_button_	= null;
		///YESボタン
		[SerializeField]
		private UI.DecisionButton yes_button_	= null;
		///NOボタン
		[SerializeField]
		private UI.DecisionButton no_button_	= null;
		///ウィンドウ移動アニメーション
		[SerializeField]
		private Common.MoveCurveAnimation move_animation_	= null;
		///背景オブジェクト
		[SerializeField]
		private GameObject window_object_					= null;
		///次へボタン(左上)移動アニメーション
		[SerializeField]
		private Common.MoveCurveAnimation next_button_move_animation_ = null;
		///質問リスト
		[SerializeField]
		private List<QuestionData> question_list_				= new List<QuestionData>();
		///画像用テクスチャ変数
		[SerializeField]
		private UITexture texture_ = null;

		///先生の質問カウンター
		private int teacher_question_counter_ = 0;
		///質問文カウンター
		private int quest_text_counter_ 	= 0;

		///呼出元に呼び出し命令を出したことを伝えるデリゲート変数
		public PushDelegate push_ok_button { get;  set; }

		///先生の質問カウンターアクセサ
		public int teacher_question_counter {
			// Plain storage with no range check; nothing in this class reads either counter.
			get { return teacher_question_counter_; }
			set { teacher_question_counter_ = value; }
		}
		///質問文カウンター
		public int quest_text_counter {
			get { return quest_text_counter_; }
			set { quest_text_counter_ = value; }
		}
		///質問リストアクセサ
		public List<QuestionData> question_list {
			get { return question_list_; }
		}
		///ウィンドウの移動アニメーションアクセサ
		public Common.MoveCurveAnimation move_animation {
			get { return move_animation_; }
		}
		///NEXTボタン用のアニメーションアクセサ
		public Common.MoveCurveAnimation next_button_move_animation {
			get { return next_button_move_animation_; }
		}
		///ウィンドウのオブジェクトアクセサ
		public GameObject window_object {
			get { return window_object_; }
		}

		/////////////////////////////////////////////////
		//初期化処理
		/////////////////////////////////////////////////
		public override void Preparation(CharacterMakeingController in_controller) {
			base.Preparation (in_controller);
			//OKボタンのデリゲート登録
			next_button_.SetDelegate(PushOkButton);
			// Needs question_list_ to hold at least one entry with at least one string, set in the
			// inspector, or indexing throws; only that first string is replaced with localized
			// text.
			question_list_[0].question_text_list_[0] = GameTextBank.GameTextList.GetTable("CharacterMake", "CHARACTER_MAKE_TEXT_01").text;
		}
		/// <summary>
		/// Empty override that does not call base.Hide, so no base show or hide behaviour runs for
		/// this window.
		/// </summary>
		public override void Hide (HideStates hide_status) { }
		/////////////////////////////////////////////////
		//
		//セットやゲットやアクセサ
		//
		/////////////////////////////////////////////////
		///質問ラベルに文字を代入
		public void SetQuestionText(string in_text) {
			// The label is reset to a fixed 393 x 128 size each time text is set, so earlier
			// resizing does not carry over.
			question_text_.width	= 393;
			question_text_.height	= 128;
			question_text_.text 	= in_text;
		}
		///Nextボタンのアクティブを変更
		public void SetNextButtonActive(bool in_active) { next_button_.gameObject.SetActive(in_active); }
		///YESボタンのアクティブを変更
		public void SetYesButton(bool in_active, UI.ButtonTemplate.DelegateFlag in_action = null) {
			// Visibility and handler are set together, so a caller hiding the button can pass only
			// false and the default null handler.
			yes_button_.gameObject.SetActive(in_active);
			yes_button_.SetDelegate(in_action);
		}
		///Noボタンのアクティブを変更
		public void SetNoButton(bool in_active, UI.ButtonTemplate.DelegateFlag in_action = null) {
			no_button_.gameObject.SetActive(in_active);
			no_button_.SetDelegate(in_action);
		}
		/////////////////////////////////////////////////
		//
		//プッシュボタン
		//
		/////////////////////////////////////////////////
		///OKボタンが押された時の呼出先を知らせる
		private void PushOkButton(int in_flag) {
			// A press that comes before the caller assigns push_ok_button is ignored rather than
			// throwing.
			if(push_ok_button != null){
				push_ok_button();
			}
		}
		/// 破棄
		void OnDestroy()
		{
			// Clears the displayed texture reference before destroying the UITexture component
			// itself.
			if( this.texture_ != null)
			{
				this.texture_.mainTexture = null;
				Destroy(this.texture_); 
				this.texture_ = null;
			}
			if(this.next_button_ != null)
			{
				// Each button's delegates are cleared so no handler of this window outlives it.
				this.next_button_.DelegateClear();
				this.next_button_ = null;
			}
			if(this.yes_button_ != null)
			{
				this.yes_button_.DelegateClear();
				this.yes_button_ = null;
			}
			if(this.no_button_ != null)
			{
				this.no_button_.DelegateClear();
				this.no_button_ = null;
			}
			if(this.push_ok_button != null)
			{
				this.push_ok_button = null;
			}

		}
		/////////////////////////////////////////////////
		//
		// データクラス
		//
		/////////////////////////////////////////////////
		[System.Serializable]
		public class QuestionData {
			/// <summary>
			/// Applied to the list so each question string is edited as multi-line text in the
			/// inspector.
			/// </summary>
			[Multiline]
			///質問内容のリスト
			public List<string> question_text_list_ = new List<string>();
		}
	}
}
