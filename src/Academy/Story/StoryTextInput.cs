/*
 * Runs the short text-answer prompt inside a story: it shows a question panel, collects up to ten
 * characters from the on-screen keyboard, sends the answer through the story controller and
 * records the outcome in the shared story data. Initialize must come first to hook up the two
 * buttons. After that, ActiveInput opens the panel, the text button opens the keyboard, EndInput
 * receives the typed text and the decision button submits it. A failed request reopens the
 * keyboard, while a successful one closes the panel and stores the answer together with whether
 * the response was 1.
 */
namespace Academy.Story
{
	using Academy.UI;
	using Common;
	using System.Collections;
	using UnityEngine;

	public class StoryTextInput : MonoBehaviour
	{
		[SerializeField]
		private GameObject				root_				= null;
		[SerializeField]
		private InputKeyBoard			keyboard_			= null;
		[SerializeField]
		private UILabel					question_label_		= null;
		[SerializeField]
		private UILabel					input_label_		= null;
		[SerializeField]
		private SetBinderTexture		question_texture_	= null;
		[SerializeField]
		private DecisionButton			text_button_		= null;
		[SerializeField]
		private DecisionButton			decision_button_	= null;
		[SerializeField]
		private MoveCurveAnimation		move_animation_		= null;
		[SerializeField]
		private StoryColliderEnabled	collider_enabled_	= null;


		private string				prev_input_text_	= string.Empty;
		/// <summary>
		/// True only when the last successful submission came back with response 1.
		/// </summary>
		private bool				success_			= false;

		private int					question_id_		= 0;

		// --=========--

		public bool is_busy
		{
			get
			{
				// Busy exactly while the panel root is active.
				return root_.activeSelf;
			}
		}

		public bool success
		{
			get
			{
				return success_;
			}
		}

		public string prev_input_text
		{
			get
			{
				return prev_input_text_;
			}
		}

		public void ActiveInput(int question_id, string question, bool start_input)
		{
			// Shows the same placeholder text that EndInput uses for an empty answer.
			input_label_.text = "１０文字以内";
			question_id_ = question_id;

			root_.SetActive(true);
			// The background loads in its own coroutine, so the panel is shown before the question
			// appears.
			StartCoroutine(LoadQuestionBackground(question));

			text_button_.collider.enabled = true;
			text_button_.flag = 1;
			// Saved with false here and restored by Load in DeactiveInput; the two calls must stay
			// paired.
			collider_enabled_.Save(false);

			if(start_input)
			{
				StartInput(1);
			}
		}

		public void DeactiveInput()
		{
			root_.SetActive(false);
			text_button_.collider.enabled = false;
			text_button_.flag = 0;

			decision_button_.collider.enabled = false;
			decision_button_.flag = 0;
			// The decision button stays fully hidden until a non-empty answer exists.
			decision_button_.gameObject.SetActive(false);

			collider_enabled_.Load();
		}

		private void StartInput(int f)
		{
			OpenKeyBoard(prev_input_text_);
		}

		private void EndInput(string in_input_text)
		{
			// Empty input shows the placeholder but stores nothing, so the decision button stays
			// hidden.
			bool input_empty = in_input_text.Length == 0;
			if(input_empty == true)
			{
				in_input_text = "１０文字以内";
			}

			// Longer input keeps only its first ten characters, so a twelve-character answer is
			// cut to ten before it is shown and stored.
			in_input_text = in_input_text.Length <= 10 ? in_input_text : in_input_text.Substring(0, 10);
			prev_input_text_ = input_empty == false ? in_input_text : string.Empty;



			input_label_.text = in_input_text;

			text_button_.collider.enabled = true;
			text_button_.flag = 1;

			decision_button_.collider.enabled = !input_empty;
			// flag is set even for empty input, but the collider and the object stay off.
			decision_button_.flag = 1;

			decision_button_.gameObject.SetActive(!input_empty);
		}

		private void OnDecision(int f)
		{
			// Turned off at once so a second tap cannot submit twice; after a failed request it
			// stays off until EndInput runs again.
			decision_button_.collider.enabled = false;
			decision_button_.flag = 0;
			StartCoroutine(OnDecisionCoroutine());
		}

		private IEnumerator OnDecisionCoroutine()
		{
			yield return new WaitForSeconds(0.2f);
			StartCoroutine(StoryAnswerAPI());
		}

		private IEnumerator StoryAnswerAPI()
		{
			GameSystem.scene_manager.ActiveLoadingIcon(true);

			StoryController ctrl = (StoryController)GameSystem.scene_controller;
			// The two-int OnDecisionCoroutine overload is passed in as the result callback.
			yield return StartCoroutine(ctrl.StoryAnswerAPI(question_id_, prev_input_text_, OnDecisionCoroutine));
		}

		private void OnDecisionCoroutine(int code, int response)
		{
			GameSystem.scene_manager.ActiveLoadingIcon(false);

			// Code 0 counts as success; any other code reopens the keyboard with the previous
			// answer and records nothing.
			switch(code)
			{
			case 0:	// success
				DeactiveInput();
				success_ = (1 == response);
				break;
			default:
				StartInput(1);
				return;
			}

			// Only successful requests add an entry to the shared input list.
			var data = new InputText(success_, prev_input_text_);
			StoryExternalData.Instance.data.inputList.Add(data);
		}

		private void OpenKeyBoard(string default_text)
		{
			var data = new InputKeyBoard.InputKeyBoardData();
			data.messge_text_ = default_text;
			data.keyboard_type_ = TouchScreenKeyboardType.Default;
			data.autocorrection_ = true;
			data.multiline_ = false;

			input_label_.text = default_text;

			keyboard_.InputStart(data, EndInput);
			
			// The text button stays off while the keyboard is open, and EndInput turns it back on.
			text_button_.collider.enabled = false;
			text_button_.flag = 0;
		}

		/// <summary>
		/// 回答問題の背景
		/// </summary>
		private IEnumerator LoadQuestionBackground(string question)
		{
			// A null or empty question skips the texture load and leaves both the label and the
			// background hidden.
			bool question_enabled = !string.IsNullOrEmpty(question);

			// ロード中は表示しない
			if(question_enabled == true)
			{
				question_label_.enabled = false;
				question_texture_.ui_tex.enabled = false;
				var load = question_texture_.LoadTexture(TextureList.GetFileName("PAPER_FOR_STORY"), (p) =>
				{
					p.Apply();
				});
				yield return StartCoroutine(load);
				// After the load coroutine ends, this loop still waits until the texture status
				// reaches End.
				while(question_texture_.Status != SetBinderTexture.LoadStatus.End)
				{
					yield return true;
				}
			}
			yield return 0;

			question_label_.enabled = question_enabled;
			question_texture_.ui_tex.enabled = question_enabled;
			question_label_.text = question;
		}

		// --=========--

		public void Initialize()
		{
			GameSystem.button_controller.RemoveButtonList(text_button_);
			// Both buttons are taken out of the global button list and driven only by their
			// delegates.
			text_button_.SetDelegate(new DecisionButton.DelegateFlag(StartInput));

			GameSystem.button_controller.RemoveButtonList(decision_button_);
			decision_button_.SetDelegate(new DecisionButton.DelegateFlag(OnDecision));

			// The stored answer is cleared only here and on empty input, so a new prompt without a
			// new Initialize opens the keyboard with the last answer.
			prev_input_text_ = string.Empty;

			DeactiveInput();
		}

		void OnDestroy()
		{
			text_button_.DelegateClear();
			decision_button_.DelegateClear();
			root_ = null;
			keyboard_ = null;
			question_label_ = null;
			input_label_ = null;
			question_texture_ = null;
			text_button_ = null;
			decision_button_ = null;
			move_animation_ = null;
			collider_enabled_ = null;
		}
	}
}
