/*
 * Drives the room's outfit screens, where a panel of category buttons and a clothes-changing panel
 * take turns sliding horizontally with iTween. Each slide names the method to run on completion on
 * this object, so one step starts the next. The flow runs OutCoordination, then InChangeClothes,
 * then SetBackKey, and then either select (curtain and avatar reload) or cancel; both end in
 * InCoordination and then MoveCoordinationEnd. NextLayer and BackLayer calls bracket the steps to
 * lock input. The avatar labels are rebuilt from the user's equipped items at start and on every
 * return.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Academy.UI;
using Academy.Common;
using Academy.Equipment;
using Academy.CharacterAvatar;
using Academy.MyRoom;

namespace Academy.MyRoom
{
	public class MyRoomCoordination : MonoBehaviour {
		/// <summary> コーディネート選択オブジェクト </summary>
		[SerializeField]
		private GameObject set_coordination_object_;
		/// <summary>着せ替え設定オブジェクト</summary>
		[SerializeField]
		private GameObject change_clothes_obj_;
		/// <summary>着せ替え設定時の×ボタン</summary>
		[SerializeField]
		private ButtonTemplate close_button_;
		/// <summary>着せ替え設定時の〇ボタン</summary>
		[SerializeField]
		private ButtonTemplate select_button_;
		/// <summary>着せ替え設定</summary>
		[SerializeField]
		private ChangeClothes change_clothes_;
		[System.Serializable]
		private class AvatarLabels {
			/// <summary>杖</summary>
			public UILabel cane;
			/// <summary>衣装</summary>
			public UILabel cloth;
			/// <summary>上着</summary>
			public UILabel cloak;
			/// <summary>くつ（なわとび）</summary>
			public UILabel shoes;
			/// <summary>アクセサリー（無し）</summary>
			public UILabel accessory;
			/// <summary>ペット（モンスター）右手</summary>
			public UILabel mascotR;
			/// <summary>ペット（モンスター）左手</summary>
			public UILabel mascotL;
		}
		/// <summary>アバター情報</summary>
		[SerializeField]
		private AvatarLabels avatar_labels_;
		/// <summary>コーディネートボタンのリスト</summary>
		[SerializeField]
		private ButtonTemplate[] coordination_button_list_;
		/// <summary>マフラーボタン</summary>
		[SerializeField]
		private ButtonTemplate muffler_button_;
		/// <summary>マフラーのオブジェクト</summary>
		[SerializeField]
		private GameObject muffler_obj_;
		/// <summary>幕のオブジェクト</summary>
		[SerializeField]
		private Transform curtain_trans_;
		/// <summary>幕のアンカー</summary>
		[SerializeField]
		private Transform curtain_anchor_;
		/// <summary>アンドロイドキー</summary>
		[SerializeField]
		private AndroidBackKey android_back_key_;
		/// <summary>移動にかかる時間</summary>
		[SerializeField]
		private float move_time_ = 0.5f;
		private MyRoomManager manager_;
		/// <summary>
		/// Reused iTween argument table; every slide clears it first, so it only ever holds the
		/// arguments of the latest slide.
		/// </summary>
		private Hashtable table_ = new Hashtable();
		/// <summary>
		/// Extra distance on top of 320 for each slide. A slide in moves +382 and a slide out moves
		/// -382, so an out/in pair brings a panel back to its start.
		/// </summary>
		private float move_merge_ = 62f;

		/// <summary>
		/// Category index handed to ChangeClothes.OpenList; OpenCategorySet sets it from the
		/// pressed button.
		/// </summary>
		private int select_category_;
		/// <summary>
		/// Created by the first OnCurtainLoad and reused after that.
		/// </summary>
		private Curtain curtain_;

		/// <summary>
		/// Must run before any button is pressed, because later slides and GetAvatarName read
		/// manager_. Each coordination button gets its array index as the flag passed to
		/// OutCoordination.
		/// </summary>
		public void Initialize(MyRoomManager manager, MyRoomMenu myroom_menu) {
			manager_ = manager;
			for(int i = 0; i < coordination_button_list_.Length; ++i) {
				coordination_button_list_[i].return_flag = i;
				coordination_button_list_[i].SetDelegate(OutCoordination);
			}

			close_button_.SetDelegate(OutChangeCancelClothes);
			select_button_.SetDelegate(OutChangeClothes);
			change_clothes_.manager = manager;
			SetAvatarLabels();
			muffler_button_.SetDelegate(MufflerSetButton);
			muffler_obj_.SetActive(GameSystem.user.avatar.muffler);
		}

		/// <summary>
		/// コーディネートの動きを止める
		/// </summary>
		/// <param name='active'>
		/// Active.
		/// </param>
		public void ActiveSetCoordination(bool active) {
			set_coordination_object_.SetActive(active);
		}

		/// <summary>
		/// コーディネートのセットしたオブジェクトを動かす
		/// </summary>
		/// <param name="in_check">In check.</param>
		/// <param name="target_obj">Target object.</param>
		public void MoveSetCoordination(bool in_check, GameObject target_obj = null, string end_method = "") {
			table_.Clear();
			if(target_obj == null) {
				if(in_check) {
					table_.Add("oncompletetarget", gameObject);
					table_.Add("oncomplete", "MoveCoordinationEnd");
				}
			}

			if(target_obj == null) {
				target_obj = set_coordination_object_;
			}

			if(in_check) {
				table_.Add("x", target_obj.transform.localPosition.x + 320f + move_merge_);
			}
			else {
				table_.Add("x", target_obj.transform.localPosition.x - 320f - move_merge_);
			}

			if(end_method != string.Empty) {
				table_.Add("oncompletetarget", gameObject);
				table_.Add("oncomplete", end_method);
				table_.Add("oncompleteparams", in_check);
			}
			table_.Add("time", move_time_);
			table_.Add("islocal", true);
			table_.Add("easetype", iTween.EaseType.easeOutQuart);
			iTween.MoveTo(target_obj, table_);
		}

		/// <summary>
		/// Toggles both the button component and its collider for each coordination button; for the
		/// muffler button only the component is toggled.
		/// </summary>
		public void ButtonEnableActive(bool active) {
			for(int i =0; i < coordination_button_list_.Length; ++i) {
				coordination_button_list_[i].enabled = active;
				coordination_button_list_[i].collider.enabled = active;
			}
			muffler_button_.enabled = active;
		}

		public void MufflerIconActive() {
			muffler_obj_.SetActive(GameSystem.user.avatar.muffler);
		}

		/// <summary>
		/// Runs when the coordination panel finishes sliding back in. After a load error NextLayer
		/// is skipped, and DailyPrintUpdate then clears the error instead of showing the print.
		/// </summary>
		private void MoveCoordinationEnd() {
			if(!change_clothes_.is_load_error) {
				GameSystem.button_controller.NextLayer();
			}
			StartCoroutine(DailyPrintUpdate());
		}

		/// <summary>
		/// Shows the daily print, waits one frame per check until it reports is_end, then resets
		/// all button flags.
		/// </summary>
		private IEnumerator DailyPrintUpdate() {
			if(!change_clothes_.is_load_error) {
				GameSystem.daily_print.InScene(null);

				while(!GameSystem.daily_print.is_end) {
					yield return null;
				}
				GameSystem.button_controller.ResetButtonFlagAll();
			}
			else {
				// Cleared here so the next return to this panel takes the normal path.
				change_clothes_.is_load_error = false;
			}
		}


		/// <summary>
		/// Ends both the select and cancel paths. It slides the category panel and the degree panel
		/// back in, re-enables the page arrows, hides the clothes panel and refreshes the labels,
		/// which may now show a new outfit.
		/// </summary>
		private void InCoordination() {
			MoveSetCoordination(true, set_coordination_object_, "MoveCoordinationEnd");
			manager_.myroom_menu_.myroom_degree.MoveSetDegree(true);
			manager_.myroom_menu_.page_num_list.SetArrowColliderActive(true);
			change_clothes_obj_.SetActive(false);
			SetAvatarLabels();
		}

		private void InChangeClothes() {
			// The back key is routed to the close button only from SetBackKey, once this panel has
			// arrived.
			MoveSetCoordination(true, change_clothes_obj_, "SetBackKey");
			change_clothes_.OpenList(select_category_);
		}

		private void SetBackKey() {
			android_back_key_.SetSendMessageObject(close_button_.gameObject, "OnClick");
		}

		/// <summary>
		/// Called with the pressed button's index. It locks input, chooses the category, slides the
		/// category and degree panels out and shows the clothes panel; the clothes panel's own
		/// slide starts from InChangeClothes once the first slide ends.
		/// </summary>
		private void OutCoordination(int flag) {
			GameSystem.button_controller.NextLayer();
			OpenCategorySet(flag);
			MoveSetCoordination(false, set_coordination_object_, "InChangeClothes");
			manager_.myroom_menu_.myroom_degree.MoveSetDegree(false);
			manager_.myroom_menu_.page_num_list.SetArrowColliderActive(false);
			change_clothes_obj_.SetActive(true);
		}

		private void OutChangeClothes(int flag) {
			// Detaches the back key from the close button before leaving the clothes panel.
			android_back_key_.SetSendMessageObject(null, "OnClick");
			GameSystem.button_controller.BackLayer();
			StartCoroutine(ChangeingClothes());
		}

		private void OutChangeCancelClothes(int flag) {
			android_back_key_.SetSendMessageObject(null, "OnClick");
			change_clothes_.AvaterResetClothes();
			MoveSetCoordination(false, change_clothes_obj_, "InCoordination");
		}

		/// <summary>
		/// The clothes panel starts sliding out only after the curtain and avatar reload have
		/// finished.
		/// </summary>
		private IEnumerator ChangeingClothes() {
			yield return StartCoroutine(OnCurtainLoad(false));
			GameSystem.button_controller.BackLayer();
			MoveSetCoordination(false, change_clothes_obj_, "InCoordination");
		}

		private IEnumerator OnCurtainLoad( bool change_muffler) {
			// On first use, takes a curtain from the pool, parents it under the anchor with zero
			// position and unit scale, and gives its panel depth 10.
			if(curtain_ == null) {
				Transform obj = GameSystem.scene_controller.PoolObjectCreate(curtain_trans_);
				obj.parent = curtain_anchor_;
				obj.localPosition = Vector3.zero;
				obj.localScale = Vector3.one;
				curtain_ = obj.GetComponent<Curtain>();
				curtain_.panel.depth = 10;
			}

			// With no change the curtain never plays and the coroutine ends at once. Otherwise the
			// curtain plays, the avatar is reloaded once it stops, and it plays again. Each wait
			// yields one frame per check, and input stays locked throughout.
			if(change_clothes_.IsChange()) {
				GameSystem.button_controller.NextLayer();
				curtain_.CurtainMoveStart();
				while(curtain_.is_playing) {
					yield return true;
				}
				StartCoroutine(change_clothes_.ReflectionAvatar(change_muffler));
				while(change_clothes_.is_loading) {
					yield return true;
				}

				curtain_.CurtainMoveStart();
				while(curtain_.is_playing) {
					yield return true;
				}
				GameSystem.button_controller.BackLayer();
			}
		}

		/// <summary>
		/// Fills each label with the equipped item's name, or with the slot's type name when no
		/// equipment entry matches.
		/// </summary>
		private void SetAvatarLabels() {
			avatar_labels_.cane.text = GetAvatarName(10, avatar_labels_.cane);
			avatar_labels_.cloth.text = GetAvatarName(5, avatar_labels_.cloth);
			avatar_labels_.cloak.text = GetAvatarName(6, avatar_labels_.cloak);
			avatar_labels_.shoes.text = GetAvatarName(8, avatar_labels_.shoes);
			avatar_labels_.accessory.text = GetAvatarName(11, avatar_labels_.accessory);
			avatar_labels_.mascotR.text = GetAvatarName(12, avatar_labels_.mascotR);
			avatar_labels_.mascotL.text = GetAvatarName(13, avatar_labels_.mascotL);
		}

		/// <summary>
		/// category indexes GameSystem.user.avatar.avatars. A match needs the equipment id, the
		/// mapped category and the color all equal to the equipped data. The label starts grey and
		/// centred with the slot's type text; a match replaces the text with the first hit's name,
		/// left-aligned, in cream with a dark brown outline.
		/// </summary>
		private string GetAvatarName(int category, UILabel text_label) {
			AvatarData data = GameSystem.user.avatar.avatars[category];

			List<EquipmentData> list = AppGameData.temporary.equipment_data_list.Where(da => da.id == data.avatar_id).ToList();
			list = list.Where(da => da.category == AvatarUtil.GetAvatarCategory(category)).ToList();
			list = list.Where(da => da.color == data.avatar_color_id).ToList();
			string text = string.Empty;

			text_label.color = new Color(0.827f, 0.827f, 0.827f);
			text_label.effectColor = new Color(0.227f, 0.227f, 0.227f);
			text_label.alignment = NGUIText.Alignment.Center;
			switch(category) {
			case 10://杖
				GameTextBank.TextTable cane_text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "EQUIP_TYPE_01");
				text = cane_text.text;
				break;
			case 5://衣装
				GameTextBank.TextTable clothes_text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "EQUIP_TYPE_03");
				text = clothes_text.text;
				break;
			case 6://上着
				GameTextBank.TextTable cloak_text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "EQUIP_TYPE_02");
				text = cloak_text.text;
				break;
			case 8://くつ
				GameTextBank.TextTable shoes_text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "EQUIP_TYPE_04");
				text = shoes_text.text;
				break;
			case 11://アクセサリー
				GameTextBank.TextTable accessory_text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "EQUIP_TYPE_05");
				text = accessory_text.text;
				break;
			case 12://ペット右手
				GameTextBank.TextTable mascotr_text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "EQUIP_TYPE_06");
				text = mascotr_text.text;
				break;
			case 13://ペット左手
				GameTextBank.TextTable mascotl_text = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "EQUIP_TYPE_07");
				text = mascotl_text.text;
				break;
			// For other categories the text stays empty unless an item matches.
			default:
				break;
			}

			if(list.Count > 0) {
				text = list[0].name;
				text_label.alignment = NGUIText.Alignment.Left;
				text_label.color = new Color(1f, 0.976f, 0.803f);
				text_label.effectColor = new Color(0.301f, 0.105f, 0.007f);
			}

			return text;
		}

		/// <summary> コーディネートカテゴリのセット </summary>
		/// <param name="category">コーディネートのカテゴリ</param>
		private void OpenCategorySet(int category) {
			// Maps the button index to a list category: 0 to 1, 1 to 4, 2 to 3, 3 to 5, 4 to 6, 5
			// to 7 and 6 to 8. Any other index logs a warning and leaves the previous
			// select_category_ in place.
			switch(category) {
				case 0://帽子
					select_category_ = 1;
					break;
				case 1://エアーカッター
					select_category_ = 4;
					break;
				case 2://なわとび
					select_category_ = 3;
					break;
				case 3://服
					select_category_ = 5;
					break;
				case 4://ペット
					select_category_ = 6;
					break;
				case 5://モンスターR
					select_category_ = 7;
					break;
				case 6://モンスターL
					select_category_ = 8;
					break;
				default:
					Debug.LogWarning("Not Data");
					break;
			}
		}

		/// <summary>
		/// The NextLayer here is released by the BackLayer in MufflerChange once the curtain
		/// finishes.
		/// </summary>
		private void MufflerSetButton(int flag) {
			GameSystem.button_controller.NextLayer();
			StartCoroutine(MufflerChange());
		}

		/// <summary>
		/// Toggles the stored muffler flag and its icon before the reload. It then passes true to
		/// OnCurtainLoad so the avatar reload covers the muffler. After a load error the daily
		/// print is skipped.
		/// </summary>
		private IEnumerator MufflerChange() {
			GameSystem.user.avatar.muffler = !GameSystem.user.avatar.muffler;
			manager_.myroom_menu_.myroom_coordination.MufflerIconActive();
			change_clothes_.MufflerSetChange();

			yield return StartCoroutine(OnCurtainLoad(true));

			GameSystem.button_controller.BackLayer();//カーテンが終わるの待ち

			if(!change_clothes_.is_load_error) {
				GameSystem.button_controller.NextLayer();
				GameSystem.daily_print.InScene(null);

				while(!GameSystem.daily_print.is_end) {
					yield return null;
				}
				GameSystem.button_controller.ResetButtonFlagAll();
			}
		}

		/// <summary>
		/// Releases the curtain textures if a curtain was made, detaches every button delegate and
		/// drops all references.
		/// </summary>
		private void OnDestroy() {
			if(curtain_ != null) {
			curtain_.OnDestroyTexture();
			}
			close_button_.DelegateClear();
			select_button_.DelegateClear();
			muffler_button_.DelegateClear();
			for(int i = 0; i < coordination_button_list_.Length; ++i){
				coordination_button_list_[i].DelegateClear();
			}
			set_coordination_object_ = null;
			change_clothes_obj_ = null;
			close_button_ = null;
			select_button_ = null;
			change_clothes_ = null;
			avatar_labels_ = null;
			coordination_button_list_ = null;
			muffler_button_ = null;
			muffler_obj_ = null;
			curtain_trans_ = null;
			curtain_anchor_  = null;
			android_back_key_ = null;
			manager_ = null;
			table_ = null;
			curtain_ = null;
		}
	}
}
