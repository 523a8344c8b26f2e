/*
 * Shows a popup with a character image and a message chosen by the selected prophecy's allowed
 * prediction count. Initialize sets the text and hides everything; SpecialPopupView dims the
 * screen, slides the panel in, scales the balloon up and only then enables the close button. The
 * character texture loads once the panel is active, and closing pops the button layer and removes
 * the dim.
 */
using System.Collections;
using Academy.Common;
using Academy.UI;
using Academy.ProphecyList;
using GameTextBank;
using UnityEngine;
using Academy.GameData;

namespace Academy.Prophecy
{
	public class ProphecySpecialPopup : MonoBehaviour
	{
		[SerializeField]
		GameObject base_object_;

		[SerializeField]
		ButtonTemplate close_button_;

		[SerializeField]
		UILabel jyan_label_;

		[SerializeField]
		SetBinderTexture jean_binder_;

		[SerializeField]
		AnimationCurve jyan_move_curve_;

		[SerializeField]
		GameObject ballon_obj_;

		[SerializeField]
		MoveCurveAnimation move_curve_;

		[SerializeField]
		ScaleCurveAnimation scale_curve_;

		public void Initialize()
		{
			// Exactly one allowed prediction picks the _07 text; any other count picks the _09
			// text.
			if(ProphecyListUtil.GetPredictionPossibleCnt(AppGameData.temporary.select_prophecy_data) == 1)
			{
				jyan_label_.text = GameTextList.GetTable("Prophecy", "PROPHECY_JAN_TEXT_07").text;
			}
			else
			{

				jyan_label_.text = GameTextList.GetTable("Prophecy", "PROPHECY_JAN_TEXT_09").text;
			}

			close_button_.SetDelegate(PopupCloseButton);
			// Kept disabled until the balloon animation ends in CloseButtonOn, so the popup cannot
			// be closed mid-animation.
			close_button_.enabled = false;
			base_object_.SetActive(false);
		}

		public void SpecialPopupView()
		{
			GameSystem.button_controller.ResetButtonFlagAll();

			GameSystem.button_controller.NextLayer();

			GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 101, 0.7f, 0);

			// Starts 1000 units to the right so the move curve slides it into view.
			base_object_.transform.localPosition = new Vector3(1000f, 0f, 0f);
			base_object_.SetActive(true);

			move_curve_.StartAnimation(0, BallonPopZoom);

			StartCoroutine(LoadTexture());
		}

		private IEnumerator LoadTexture()
		{
			do
			{
				// Loops until base_object_ is active before loading the texture.
				yield return 0;
			}
			while(!base_object_.activeSelf);

			yield return StartCoroutine(jean_binder_.LoadTexture(TextureList.GetFileName("TEACHER_JEAN"), delegate(SetBinderTexture p) { p.Apply(); }));
		}

		private void BallonPopZoom()
		{
			ballon_obj_.transform.localScale = Vector3.zero;

			scale_curve_.PlayScaleAimation(0, CloseButtonOn);
		}

		private void CloseButtonOn()
		{
			close_button_.enabled = true;
		}

		private void PopupCloseButton(int flag)
		{
			GameSystem.button_controller.BackLayer();
			base_object_.SetActive(false);
			GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
		}
	}
}
