/*
 * Shows a reward popup for either a class change or a rank result, filled from a user ranking log.
 * Initialize hides the popup and wires the OK button to CloseStart. OpenStart refuses while the
 * popup is active; otherwise it dims the background, pushes a button layer, fills one of two
 * panels, activates itself, loads the binder textures in order, and then scales the panel in over
 * 0.3 seconds. CloseStart pushes a second layer while the panel scales out, and Close then lifts
 * the dimming, pops both layers and deactivates the popup. Every text comes from the "Popup" text
 * table through string.Format.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


namespace Academy
{
	public class RewardPopup : MonoBehaviour
	{
		[SerializeField]
		private UI.ButtonTemplate ok_button_ = null;
		[SerializeField]
		private GameObject scaling_obj_ = null;
		[SerializeField]
		private UITexture base_texture_ = null;
		[SerializeField]
		private UITexture frame_texture_ = null;
		[SerializeField]
		private RewardUIClassChange reward_ui_class_change_ = null;
		[SerializeField]
		private RewardUIRank reward_ui_rank_ = null;
		/// <summary>
		/// Each tag is resolved to a file name through TextureList and loaded in array order.
		/// </summary>
		[SerializeField]
		private BinderFile[] binders_ = null;
        [SerializeField]
        private AndroidBackKey android_back_key_ = null;

		/// <summary>
		/// Text bank table name used for every lookup in this popup.
		/// </summary>
		public const string SceneNamePopup = "Popup";

		/// <summary>
		/// Selects which panel SetRewardUI fills and shows.
		/// </summary>
		public enum RewardType
		{
			ClassChange,
			Rank
		}

		[System.Serializable]
		private class RewardUIClassChange
		{
			public GameObject present_obj_ = null;
			public UILabel term_rank_title_ = null;
			public UILabel term_rank_ = null;
			public UISprite term_rank_underline_ = null;
			public UILabel term_present_title_ = null;
			public UILabel term_present_ = null;
			public UILabel class_title_ = null;
			public UILabel class_name_ = null;
			public UISprite class_icon_ = null;
			public UILabel class_rank_id_present_title_ = null;
			public UILabel class_rank_id_present_ = null;
		}

		[System.Serializable]
		private class RewardUIRank
		{
			public GameObject present_obj_ = null;
			public UILabel class_rank_title_ = null;
			public UILabel class_rank_ = null;
			public UISprite class_rank_underline_ = null;
			public UILabel class_rank_present_title_ = null;
			public UILabel class_rank_present_ = null;
			public UILabel private_rank_title_ = null;
			public UILabel private_rank_ = null;
			public UISprite private_rank_underline_ = null;
			public UILabel private_rank_present_title_ = null;
			public UILabel private_rank_present_ = null;
		}

		[System.Serializable]
		private struct BinderFile
		{
			public string tag_;
			public Common.SetBinderTexture binder_;
		}


		/// <summary>
		/// Must be called before OpenStart so that the OK button runs CloseStart.
		/// </summary>
		public void Initialize()
		{
			gameObject.SetActive(false);
			ok_button_.SetDelegate(this.CloseStart);
		}

		public bool IsOpen()
		{
			return gameObject.activeSelf;
		}

		/// <summary>
		/// Returns false while the popup is active, so a second OpenStart cannot push an extra
		/// layer or start a second load.
		/// </summary>
		public bool CanOpen()
		{
			if (true == gameObject.activeSelf)
			{
				return false;
			}

			return true;
		}

        public void OpenStart(RewardType reward_type, API.UserRankingLogData user_ranking_log)
		{
			if (false == CanOpen())
			{
				Debug.LogWarning("Can't open.");
				return;
			}

            // The Android back key presses the OK button, so it closes the popup the same way.
            android_back_key_.SetSendMessageObject(ok_button_.gameObject, "OnClick");
			GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0, 201, 0.7f, 0);

			// Popped by Close together with the layer pushed in CloseStart.
			GameSystem.button_controller.NextLayer();

            // Texts are set before activation so the popup never shows stale values.
            SetRewardUI(reward_type, user_ranking_log);
			gameObject.SetActive(true);

			// Unity cannot start a coroutine on an inactive object, so this must follow
			// SetActive(true).
			StartCoroutine(LoadBaseTexture());
		}

		private IEnumerator LoadBaseTexture()
		{
			// The base texture stays invisible until every binder texture has loaded.
			base_texture_.alpha = 0f;

			foreach (BinderFile binder in binders_)
			{
				string filename = TextureList.GetFileName(binder.tag_);
				// Each load is awaited before the next one starts; its callback applies the loaded
				// texture.
				yield return StartCoroutine(binder.binder_.LoadTexture(filename, (Common.SetBinderTexture p) =>
				{
					p.Apply();
				}, null));
			}

			base_texture_.alpha = 1f;

			// おもちゃ箱的なアレの始め
			Vector3 scale = Vector3.one;
			// The panel starts at zero scale and grows to 1 over 0.3 seconds with a quintic
			// ease-out.
			scale.x = 0;
			scale.y = 0;
			scaling_obj_.transform.localScale = scale;
			Hashtable table = new Hashtable();

			float delay = 0.0f;

			table.Clear();
			table.Add("x", 1.0f);
			table.Add("y", 1.0f);
			table.Add("delay", delay);
			table.Add("time", 0.3f);
			table.Add("easetype", iTween.EaseType.easeOutQuint);
			iTween.ScaleTo(scaling_obj_, table);

			// 0.3は開いていく時間
			Invoke("Open", 0.3f + delay);
		}

		/// <summary>
		/// Runs when the opening tween ends; the body is empty.
		/// </summary>
		private void Open()
		{
		}

		private void CloseStart(int flag)
		{
            android_back_key_.SetSendMessageObject(null, "OnClick");
			// This extra layer blocks input during the closing tween; Close pops it together with
			// the one from OpenStart.
			GameSystem.button_controller.NextLayer();

			Hashtable table = new Hashtable();

			float delay = 0.0f;

			table.Clear();
			table.Add("x", 0.0f);
			table.Add("y", 0.0f);
			table.Add("delay", delay);
			table.Add("time", 0.3f);
			table.Add("easetype", iTween.EaseType.easeOutQuint);
			iTween.ScaleTo(scaling_obj_, table);

			// 0.3は閉じていく時間
			Invoke("Close", 0.3f + delay);
		}

		private void Close()
		{
			GameSystem.fade_controller.BackOff(UI.FadeController.BackType.kBlack);
			GameSystem.button_controller.BackLayer();
			GameSystem.button_controller.BackLayer();

			// The tween is stopped before the object is deactivated.
			iTween.Stop(scaling_obj_);
			gameObject.SetActive(false);
		}

        private void SetRewardUI(RewardType reward_type, API.UserRankingLogData user_ranking_log)
		{
			// Both panels are hidden first so only the selected one shows; any other type leaves
			// both hidden.
			reward_ui_class_change_.present_obj_.SetActive(false);
			reward_ui_rank_.present_obj_.SetActive(false);
			
			switch (reward_type)
			{
			case RewardType.ClassChange:
				SetRewardUIClassChange(user_ranking_log);
				break;

			case RewardType.Rank:
				SetRewardUIRank(user_ranking_log);
				break;
			}
		}

        private void SetRewardUIClassChange(API.UserRankingLogData user_ranking_log)
		{
			// 学期ランキング
            int term_rank = user_ranking_log.graduatingClass - 1;
			reward_ui_class_change_.term_rank_title_.text = string.Format(GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_TERM_RANK_TITLE_TEXT").text, (term_rank > 0) ? term_rank.ToString("#,0") : "-");
			reward_ui_class_change_.term_rank_.text = string.Format(GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_TERM_RANK_TEXT").text, (user_ranking_log.termRank > 0) ? user_ranking_log.termRank.ToString("#,0") : "-");
			reward_ui_class_change_.term_present_title_.text = GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_TERM_PRESENT_TITLE_TEXT").text;
			reward_ui_class_change_.term_present_.text = string.Format(GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_TERM_PRESENT_TEXT").text, user_ranking_log.termRankPresent);

			// クラス
			reward_ui_class_change_.class_title_.text = string.Format(GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_CLASS_TITLE_TEXT").text, (user_ranking_log.graduatingClass > 0) ? user_ranking_log.graduatingClass.ToString("#,0") : "-");
			reward_ui_class_change_.class_name_.text = string.Format(GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_CLASS_NAME_TEXT").text, GetClassId());
			reward_ui_class_change_.class_rank_id_present_title_.text = GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_CLASS_RANK_ID_PRESENT_TITLE_TEXT").text;
			reward_ui_class_change_.class_rank_id_present_.text = string.Format(GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_CLASS_RANK_ID_PRESENT_TEXT").text, user_ranking_log.classRankIdPresent);
			// IDは何だかThe周囲と扱いが異なるので-1する
            reward_ui_class_change_.class_icon_.spriteName = "classroom_rankIcon" + (user_ranking_log.nowClassRankId - 1).ToString("D2");
			reward_ui_class_change_.class_icon_.MakePixelPerfect();

			// Runs after the text is set because the underline width depends on the printed text
			// size.
			ChangeUnderlineSize(reward_ui_class_change_.term_rank_, reward_ui_class_change_.term_rank_underline_);

			reward_ui_class_change_.present_obj_.SetActive(true);
		}

        private void SetRewardUIRank(API.UserRankingLogData user_ranking_log)
		{
			// 同クランランキング
            int class_rank = user_ranking_log.graduatingClass - 1;
			reward_ui_rank_.class_rank_title_.text = string.Format(GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_CLASS_RANK_TITLE_TEXT").text, (class_rank > 0) ? class_rank.ToString("#,0") : "-");
			reward_ui_rank_.class_rank_.text = string.Format(GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_CLASS_RANK_TEXT").text, (user_ranking_log.classRank > 0) ? user_ranking_log.classRank.ToString("#,0") : "-");
			reward_ui_rank_.class_rank_present_title_.text = GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_CLASS_RANK_PRESENT_TITLE_TEXT").text;
			reward_ui_rank_.class_rank_present_.text = string.Format(GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_CLASS_RANK_PRESENT_TEXT").text, user_ranking_log.classRankPresent);

			// 研究室ランキング
            int private_rank = user_ranking_log.graduatingClass - 1;
			reward_ui_rank_.private_rank_title_.text = string.Format(GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_PRIVATE_RANK_TITLE_TEXT").text, (private_rank > 0) ? private_rank.ToString("#,0") : "-");
			reward_ui_rank_.private_rank_.text = string.Format(GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_PRIVATE_RANK_TEXT").text, (user_ranking_log.privateRank > 0) ? user_ranking_log.privateRank.ToString("#,0") : "-");
			reward_ui_rank_.private_rank_present_title_.text = GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_PRIVATE_RANK_PRESENT_TITLE_TEXT").text;
			reward_ui_rank_.private_rank_present_.text = string.Format(GameTextBank.GameTextList.GetTable(SceneNamePopup, "CLASS_CHANGE_PRIVATE_RANK_PRESENT_TEXT").text, user_ranking_log.privateRankPresent);

			ChangeUnderlineSize(reward_ui_rank_.class_rank_, reward_ui_rank_.class_rank_underline_);
			ChangeUnderlineSize(reward_ui_rank_.private_rank_, reward_ui_rank_.private_rank_underline_);

			reward_ui_rank_.present_obj_.SetActive(true);
		}

		/// <summary>
		/// Returns the user's class name with "組" removed and spaces trimmed, or "-" when the name
		/// is null or empty.
		/// </summary>
		private string GetClassId()
		{
			string class_name = GameSystem.user.parameter.class_name;

			if (string.IsNullOrEmpty(class_name))
			{
				return "-";
			}

			return class_name.Replace("組", string.Empty).Trim();
		}

		private void ChangeUnderlineSize(UILabel label, UISprite underline)
		{
			// Width is the printed text width plus 20, truncated to int, and the height is kept;
			// for example, 120.6 gives 140.
			underline.SetDimensions((int)label.printedSize.x + 20, underline.height);
		}

		/// <summary>
		/// Destroy on these references removes the UITexture components, not their GameObjects.
		/// </summary>
		void OnDestroy()
		{
			if (base_texture_ != null)
			{
				Destroy(base_texture_);
				base_texture_ = null;
			}
			if (frame_texture_ != null)
			{
				Destroy(frame_texture_);
				frame_texture_ = null;
			}
		}
	}
}
