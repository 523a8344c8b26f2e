/*
 * Drives a wardrobe screen. It copies the user's worn avatar pieces into avatar_list_, builds a
 * parallel current_select_ from matching equipment, and lists the owned equipment of one category
 * chosen by a tab index. Both lists are indexed by EquipCategory value, and current_type_ picks
 * the slot that every edit touches. Tapping an entry updates current_select_, copies it into
 * avatar_list_ and refreshes the name, description, stat preview and decision button against the
 * state saved in OpenList. ReflectionAvatar posts the outfit to the server; on a zero result code
 * it redraws the textures and writes avatar_list_ back to the user.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Academy.CharacterAvatar;
using Academy.Equipment;
using Academy.Common;
using Academy.UI;
namespace Academy.MyRoom
{
	public class ChangeClothes : MonoBehaviour
	{
		/// <summary>
		/// Used by ChangePage as the list grid's cell height, so each entry is placed 70 units
		/// below the previous one.
		/// </summary>
		private const float list_object_space_ = 70f;
		private const int tag_back_depth_ = 3;
		private const int tag_fromt_depth_ = 11;
		/// <summary>
		/// NGUI color-tag prefixes wrapped around stat texts. GetColorCode picks tag_blue for a
		/// gain, tag_red for a loss and tag_brack otherwise. tag_end closes the color.
		/// </summary>
		private const string tag_brack = "[000000]";
		private const string tag_blue = "[00ffff]";
		private const string tag_red = "[ff0000]";
		private const string tag_end = "[-]";
		[SerializeField]
		private UISprite	title_sprite_;
		[SerializeField]
		private UILabel 	current_item_label_;
		[SerializeField]
		private Transform 	objs_parent_;
		[SerializeField]
		private UIGrid		list_grid_;
		[SerializeField]
		private Transform 	create_prefab_;
		[SerializeField]
		private UISlider	slider_;
		[SerializeField]
		private ButtonTemplate	desicion_button_;
		[SerializeField]
		private UILabel		none_data_label_;
		[SerializeField]
		private UILabel 	detile_label_;
		[SerializeField]
		private PageNumList	page_num_;
		[SerializeField]
		private UICenterOnChild center_child_;
		[SerializeField]
		private List<ParameterText> params_ = new List<ParameterText>();
		[SerializeField]
		private List<Transform> item_status_list_ = new List<Transform>();
		[SerializeField]
		private GameObject frame_obj_;
		/// <summary>
		/// Base sprite names. SetDecisionButton and SerCurrentType append a digit to them; for
		/// example decision_sprite_name plus 2 gives "my_decision_02".
		/// </summary>
		private string decision_sprite_name = "my_decision_0";
		private string title_sprite_name = "my_listtitle_0";
		private MyRoomManager manager_;
		/// <summary>
		/// EquipCategory value of the slot being edited. It is set by SerCurrentType or
		/// MufflerSetChange, and it is used directly as an index into avatar_list_ and
		/// current_select_.
		/// </summary>
		private int current_type_;

		/// <summary>
		/// Order matters: SetCurrentItemName builds one stat row per member in this order, and the
		/// rows are matched to params_ by position.
		/// </summary>
		public enum ParameterType {
			MP,
			Agi,
			Prophecy,
			Protection,
		}
		/// <summary>
		/// Tab indexes passed to OpenList and ChangePage. SerCurrentType maps each index to an
		/// EquipCategory; the mapping does not follow the member names, and tabs 7 and 8 have no
		/// member here.
		/// </summary>
		private enum TitleNumber {
			Cane,
			Cloak,
			Cloth,
			Shoes,
			Accessory,
			MascotR,
			MascotL
		}
		
		public MyRoomManager manager
		{
			get{
				return manager_;
			}
			set{
				manager_ = value;
			}
		}
		/// <summary>
		/// One on-screen stat row: a root object plus labels for the stat name, the current total
		/// and the previewed total.
		/// </summary>
		[System.Serializable]
		public class ParameterText
		{
			public GameObject	main_obj;
			public UILabel		name;
			public UILabel		before;
			public UILabel		after;
		}
		/// <summary>
		/// Display strings for one stat row. after_state is the signed change, and its sign decides
		/// how the "after" label is styled.
		/// </summary>
		[System.Serializable]
		public class ParameterTextData
		{
			public string 	name;
			public string	before;
			public string	after;
			public int		after_state;
		}
		
		/// <summary>
		/// Preview of one stat. before is the user's current total, current_value is what the worn
		/// piece contributes, and next_value minus remove_value is what the candidate piece would
		/// contribute. Example for MP: total 120, worn piece 10, candidate 25, remove 5 gives next
		/// 20, after = 120 - 10 + 20 = 130 and after_state 10, colored with tag_blue. An unknown
		/// type leaves the name empty and before at 0.
		/// </summary>
		public static ParameterTextData GetParameterText(int current_value, int next_value, int type, int remove_value = 0)
		{
			ParameterTextData param_text = new ParameterTextData();
			next_value -= remove_value;
			string text_name = string.Empty;
			int before = 0;

			switch((int)type) {
			case (int)ParameterType.MP:
				text_name = "最大MP：";
				before = GameSystem.user.GetTotalMP();
				break;
			case (int)ParameterType.Agi:
				text_name = "素早さ：";
				before = GameSystem.user.GetTotalSpeed();
				break;
			case (int)ParameterType.Prophecy:
				text_name = "予知力：";
				before = GameSystem.user.GetTotalProphecy();
				break;
			case (int)ParameterType.Protection:
				text_name = "神加護：";
				before = GameSystem.user.GetTotalProtection();
				break;
			}

			int after = before - current_value + next_value;
			//文字色
			string string_color = GetColorCode(next_value - current_value);
			//パラメーター
			param_text.name = string.Format("{0}{1}{2}", tag_brack, text_name, tag_end);
			//現在
			param_text.before = string.Format("{0}{1}{2}", tag_brack, before, tag_end);
			//変更後
			param_text.after = string.Format("{0}{1}{2}", string_color, after, tag_end);
			//ステータス状態
			param_text.after_state = next_value - current_value;
			return param_text;
		}
		
		/// <summary>
		/// Picks the color tag from the sign of a stat change: positive gives tag_blue, negative
		/// gives tag_red, zero gives tag_brack.
		/// </summary>
		public static string GetColorCode(int value)
		{
			if (value > 0)
			{
				return tag_blue;
			}
			else if (value < 0)
			{
				return tag_red;
			}
			return tag_brack;
		}

		public List<AvatarData> avatar_list
		{
			get{
				return avatar_list_;
			}
		}

		private bool is_loading_;
		public bool is_loading
		{
			get{
				return is_loading_;
			}
		}
		private bool is_load_error_;
		public bool is_load_error
		{
			get{
				return is_load_error_;
			}
			set{
				is_load_error_ = value;
			}
		}
		/// <summary>
		/// True when the slot being edited is cloth. For cloth and hair, "nothing worn" is stored
		/// as the body category with id 0, not id -1.
		/// </summary>
		private bool is_cloth
		{
			get{
				return current_type_ == (int)EquipCategory.cloth;
			}
		}
		private bool is_hair
		{
			get{
				return current_type_ == (int)EquipCategory.hair;
			}
		}

		//アバター
		private List<AvatarData> avatar_list_ = new List<AvatarData>();
		/// <summary>
		/// Pooled list entries created by CreateList, destroyed by AllDespawn. take_off_button_ is
		/// kept out of this list, so it survives page changes.
		/// </summary>
		private List<Transform> create_obj_list_ = new List<Transform>();
		private List<ChangeClothesObject> obj_list_ = new List<ChangeClothesObject>();
		/// <summary>
		/// Equipment usable by the user's sex, filled by LoadData. current_set_data_list_ is the
		/// subset for the open tab.
		/// </summary>
		private List<EquipmentData> equipment_data_list_ = new List<EquipmentData>();
		private List<EquipmentData> current_set_data_list_ = new List<EquipmentData>();
		private int	current_tag_ = -1;
		/// <summary>
		/// Per-slot selection resolved to real equipment data. avatar_id -1 means nothing is
		/// matched for that slot.
		/// </summary>
		private List<AvatarData> current_select_ = new List<AvatarData>();
		/// <summary>
		/// The running texture-build coroutine. LoadTxture stops it before starting a new one, and
		/// MakeFinish clears it.
		/// </summary>
		private System.Collections.IEnumerator make_tex;
		private class SaveAvater
		{
			public int	avatar_id;
			public int	avatar_color_id;
			public int	avatar_category_id;
		}
		/// <summary>
		/// Snapshot of the edited slot taken in OpenList. IsChange, AvaterResetClothes and the
		/// "currently worn" checks compare against it.
		/// </summary>
		private SaveAvater save_avater_data_ = new SaveAvater();

		/// <summary>
		/// Entry point for showing a tab. It re-copies the user's pieces so earlier unsaved edits
		/// are dropped, then rebuilds current_select_, builds the list and records the snapshot.
		/// </summary>
		public void OpenList(int category)
		{
			//コピー作成
			avatar_list_ = new List<AvatarData>();
			// Copies field by field into new AvatarData objects, so edits to avatar_list_ do not
			// write into GameSystem.user.avatar.avatars.
			for (int i = 0; i < GameSystem.user.avatar.avatars.Count; i++) {
				AvatarData data = new AvatarData();
				data.avatar_category_id = GameSystem.user.avatar.avatars [i].avatar_category_id;
				data.avatar_id = GameSystem.user.avatar.avatars [i].avatar_id;
				data.avatar_color_id = GameSystem.user.avatar.avatars [i].avatar_color_id;
				avatar_list_.Add(data);
			}
			SetCurrentSelect();

			//表示タグの設定
			current_tag_ = category;
			// Must run before the snapshot below, because ChangePage sets current_type_, the index
			// the snapshot reads.
			ChangePage(current_tag_);
			
			//現在の装着情報の保存
			save_avater_data_.avatar_category_id = avatar_list_[(int)current_type_].avatar_category_id;
			save_avater_data_.avatar_color_id = avatar_list_[(int)current_type_].avatar_color_id;
			save_avater_data_.avatar_id = avatar_list_[(int)current_type_].avatar_id;

			//現在の装飾表示
			SetCurrentItemName();
			//決定ボタンを反映
			SetDecisionButton();
			//ページ番号初期化
			page_num_.SetPageNum(0, false);
			//装備とアイテム欄のセンタリング
			center_child_.springStrength = 100.0f;
			center_child_.CenterOn(item_status_list_[0]);
			center_child_.springStrength = 8.0f;
		}

		//変更が行われたかどうか
		public bool IsChange()
		{
			bool is_result = save_avater_data_.avatar_category_id != avatar_list_[(int)current_type_].avatar_category_id || save_avater_data_.avatar_color_id != avatar_list_[(int)current_type_].avatar_color_id || save_avater_data_.avatar_id != avatar_list_[(int)current_type_].avatar_id;
			return is_result;
		}

		/// <summary>
		/// Clears the edited slot. Most slots get id -1; cloth and hair fall back to body category,
		/// id 0, color 0. The result is pushed into avatar_list_ through SetID.
		/// </summary>
		public void AvaterRemove()
		{
			current_select_[(int)current_type_].avatar_id = -1;
			if (is_cloth || is_hair) {
				current_select_[(int)current_type_].avatar_category_id = (int)EquipCategory.body;
				current_select_[(int)current_type_].avatar_id = 0;
				current_select_[(int)current_type_].avatar_color_id = 0;
			}
			SetCurrentItemName();
			SetID(current_select_[(int)current_type_]);
		}
		
		//服のみは元に戻したいのでここに
		public void AvaterResetClothes()
		{
			if (save_avater_data_.avatar_id != avatar_list_[(int)current_type_].avatar_id 
			    || save_avater_data_.avatar_color_id != avatar_list_[(int)current_type_].avatar_color_id) {
				
				avatar_list_[(int)current_type_].avatar_id = save_avater_data_.avatar_id;
				avatar_list_[(int)current_type_].avatar_color_id = save_avater_data_.avatar_color_id;
				
				current_select_[(int)current_type_].avatar_id = save_avater_data_.avatar_id;
				current_select_[(int)current_type_].avatar_category_id = save_avater_data_.avatar_category_id;
				current_select_[(int)current_type_].avatar_color_id = save_avater_data_.avatar_color_id;
			}
		}

		//マスコットが両方とも同じ物かを判定する
		private bool IsSameMascot()
		{
			// Only mascot slots can clash. A match counts only when at least one side has an id of
			// 0 or more, so two empty sides (both -1) are not "the same". Both the selection and
			// the working list are checked.
			if (AvatarUtil.IsMascotCategory(current_type_)) {
				//別サイドをチェック
				int other = OtherMascotType();
				if ((current_select_[(int)current_type_].avatar_id >= 0 || current_select_[other].avatar_id >= 0) 
				    && current_select_[(int)current_type_].avatar_id == current_select_[other].avatar_id)
				{
					return true;
				}
				if ((avatar_list_[(int)current_type_].avatar_id >= 0 || avatar_list_[other].avatar_id >= 0) 
				    && avatar_list_[(int)current_type_].avatar_id == avatar_list_[other].avatar_id)
				{
					return true;
				}
			}
			return false;
		}
		
		//反対サイドのマスコットのカテゴリを返す
		private int OtherMascotType()
		{
			return current_type_ == (int)EquipCategory.MascotR ? (int)EquipCategory.MascotL : (int)EquipCategory.MascotR;
		}
		
		//マスコットが相対となる物がないかをチェックする
		public void CheckSameMascot()
		{
			if (IsSameMascot()) {
				int other = OtherMascotType();
				avatar_list_[other].avatar_id = -1;
				current_select_[other].avatar_id = -1;
			}
		}
		
		//マフラーを着けるかどうか
		public void MufflerSetChange()
		{
			current_type_ = (int)EquipCategory.muffler;
			bool is_no_muffler = !GameSystem.user.avatar.muffler;
			if (is_no_muffler) {
				AvaterRemove();
			} else {
				current_select_[(int)current_type_].avatar_sex = GameSystem.user.parameter.sex;
				current_select_[(int)current_type_].avatar_category_id = (int)EquipCategory.muffler;
				current_select_[(int)current_type_].avatar_id = GameSystem.user.avatar.class_color;
				current_select_[(int)current_type_].avatar_color_id = 0;
			}
			SetID(current_select_[(int)current_type_]);
		}
		
		/// <summary>
		/// Called through Invoke from ChangePage, after the grid has had time to lay out. Setting
		/// 0.0001 first makes the following 0 a real change even when the value was already 0, so
		/// the list scroll resets to the top.
		/// </summary>
		private void ActiveSlider()
		{
			slider_.enabled = true;
			objs_parent_.gameObject.SetActive(true);
			slider_.value = 0.0001f;
			slider_.value = 0.0f;
		}
		
		/// <summary>
		/// Maps current_tag_ to the EquipCategory edited and to the title sprite. The digit
		/// appended follows the case. For example tag 3 selects cloth and "my_listtitle_02"; tags 0
		/// and 2 append nothing. An unmapped tag logs a warning and leaves current_type_ unchanged.
		/// </summary>
		private void SerCurrentType()
		{
			string sprite_name = title_sprite_name;
			
			switch((int)current_tag_) {
			case (int)TitleNumber.Cane:
				current_type_ = (int)EquipCategory.hair;
				break;
			case (int)TitleNumber.Cloak:
				current_type_ = (int)EquipCategory.hat;
				sprite_name += 0;
				break;
			case (int)TitleNumber.Cloth:
				current_type_ = (int)EquipCategory.cloak;
				break;
			case (int)TitleNumber.Shoes:
				current_type_ = (int)EquipCategory.cloth;
				sprite_name += 2;
				break;
			case (int)TitleNumber.Accessory:
				current_type_ = (int)EquipCategory.Shoes;
				sprite_name += 1;
				break;
			case (int)TitleNumber.MascotR:
				current_type_ = (int)EquipCategory.accessory;
				sprite_name += 3;
                break;
			case (int)TitleNumber.MascotL:
				current_type_ = (int)EquipCategory.cane;
				sprite_name += 4;
				break;
			case 7:
				current_type_ = (int)EquipCategory.MascotR;
				sprite_name += 5;
				break;
			case 8:
				current_type_ = (int)EquipCategory.MascotL;
				sprite_name += 6;
				break;
			default:
				Debug.LogWarning("Not Data");
				break;
			}
			title_sprite_.spriteName = sprite_name;
		}
		
		private ChangeClothesObject take_off_button_;
		
		/// <summary>
		/// Rebuilds the entries for one category. The take-off button is created once, when first
		/// needed, and reused.
		/// </summary>
		private void CreateList(List<EquipmentData> datas)
		{
			//一旦削除
			AllDespawn();

			//外すボタンを生成
			if (take_off_button_ == null) {
				Transform obj1 = CreateObject();
				take_off_button_ = obj1.GetComponent<ChangeClothesObject>();
				take_off_button_.SetNoneData();
				take_off_button_.SetClothesDelegate(PushClothesButton);
			}

			//装着データ
			AvatarData avater = current_select_[(int)current_type_];
			List<ChangeClothesObject> select_datas = obj_list_.
				Where(d => d.equipment_data.sex == GameSystem.user.parameter.sex).
					Where(d => d.equipment_data.category == avater.avatar_category_id).
						Where(d => d.equipment_data.id == avater.avatar_id).
							Where(d => d.equipment_data.color == avater.avatar_color_id).ToList();
			
			// With no owned pieces, a message replaces the list and both the take-off button and
			// the slider are hidden.
			if (datas.Count <= 0) {
				//データがない
				none_data_label_.text = "着替えがありません";
				take_off_button_.gameObject.SetActive(false);
				slider_.gameObject.SetActive(false);
			} else {
				take_off_button_.gameObject.SetActive(true);
				//何も装着されていなかったら
				if (select_datas.Count == 0) {
					take_off_button_.SetCurrentSelect(true);
				} else {
					take_off_button_.SetCurrentSelect(false);
				}
				slider_.gameObject.SetActive(true);
			}

			//データがある場合
			if (datas.Count > 0) {
				none_data_label_.text = string.Empty;
			}
			
			//髪の毛とカバンの場合はデフォを削除
			if (datas.Count > 0) {
				if (is_cloth || is_hair) {
					datas.RemoveAt(0);
				}
			}
			
			//装備の所持数だけ回す
			for (int i = 0; i < datas.Count; ++i) {
				Transform obj = CreateObject();
				create_obj_list_.Add(obj);
				ChangeClothesObject obj_script = obj.GetComponent<ChangeClothesObject>();
				obj_script.SetData(datas[i], current_type_);
				obj_script.SetCurrentSelect(this, current_type_);
				obj_script.SetClothesDelegate(PushClothesButton);
				obj_list_.Add(obj_script);
			}
			//選択情報をセットしたら現在の名前も表示する
			if (select_datas.Count > 0) {
				SetCurrentItemName();
			}
		}

		/// <summary>
		/// Order: the tab sets current_type_, the filtered data builds the list, and the list is
		/// hidden while the grid repositions. ActiveSlider shows it again 0.01 s later.
		/// </summary>
		private void ChangePage(int flag)
		{
			//現在の選択値を選択する
			current_tag_ = flag;
			//変更する値を指定する
			SerCurrentType();
			// Compares against AvatarUtil.GetAvatarCategory of the slot rather than the slot value
			// itself, because list data and slot indexes use that mapping.
			current_set_data_list_ = equipment_data_list_.Where(d => d.category == AvatarUtil.GetAvatarCategory(current_type_)).ToList();
			//データを生成
			CreateList(current_set_data_list_);
			//背景のサイズを変更する
			list_grid_.cellHeight = list_object_space_;
			list_grid_.enabled = true;
			slider_.enabled = false;
			objs_parent_.gameObject.SetActive(false);
			//装着している状態を表示する
			SetCurrentItemName();
			Invoke("ActiveSlider", 0.01f);
		}
		
		/// <summary>
		/// Sprite suffix 2 with the collider on when IsChange is true; suffix 3 with the collider
		/// off otherwise. Any exception during the update is caught and ignored.
		/// </summary>
		private void SetDecisionButton()
		{
			try {
				if (IsChange()) {
					desicion_button_.ui_sprite.spriteName = decision_sprite_name + 2;
					desicion_button_.collider.enabled = true;
				} else {
					desicion_button_.ui_sprite.spriteName = decision_sprite_name + 3;
					desicion_button_.collider.enabled = false;
				}
			} catch {
			}
		}

		/// <summary>
		/// Tap handler shared by every entry and the take-off button. An entry with a negative id,
		/// or the entry already selected for the user's sex, clears the slot (so tapping a
		/// selection again toggles it off). Anything else becomes the selection. The selection is
		/// then pushed into avatar_list_ and every display is refreshed.
		/// </summary>
		private void PushClothesButton(EquipmentData equipment)
		{
			bool is_remove_button = equipment.id < 0;
			bool is_same_data = GameSystem.user.parameter.sex == equipment.sex 
				&& current_select_[(int)current_type_].avatar_category_id == equipment.category 
					&& current_select_[(int)current_type_].avatar_id == equipment.id 
						&& current_select_[(int)current_type_].avatar_color_id == equipment.color;
			if (is_same_data || is_remove_button) {
				//データの初期化
				current_select_[(int)current_type_].avatar_id = -1;
				//髪の毛とカバンの場合はデフォを削除
				if (is_cloth || is_hair) {
					current_select_[(int)current_type_].avatar_category_id = (int)EquipCategory.body;
					current_select_[(int)current_type_].avatar_id = 0;
					current_select_[(int)current_type_].avatar_color_id = 0;
				}
			} else {
				//ちゃんと装着者と同じ性別の物かを探して
				current_select_[(int)current_type_].avatar_sex = equipment.sex;
				current_select_[(int)current_type_].avatar_category_id = equipment.category;
				current_select_[(int)current_type_].avatar_id = equipment.id;
				current_select_[(int)current_type_].avatar_color_id = equipment.color;
			}
			
			SetCurrentItemName();
			SetID(current_select_[(int)current_type_]);
			SetDecisionButton();
			SetItemSelect();
			for (int i = 0; i < obj_list_.Count; i++) {
				obj_list_[i].SetCurrentSelect(this, current_type_);
			}
		}
		
		/// <summary>
		/// Highlights an entry only when it is the current selection and is not the piece saved at
		/// OpenList, so re-picking the original piece shows no "new" mark.
		/// </summary>
		private void SetItemSelect()
		{
			foreach(ChangeClothesObject data in obj_list_) {
				//選択中かどうか
				bool is_select = 
					GameSystem.user.parameter.sex == data.equipment_data.sex 
						&& AvatarUtil.GetAvatarCategory(current_select_[(int)current_type_].avatar_category_id) == data.equipment_data.category 
							&& current_select_[(int)current_type_].avatar_id == data.equipment_data.id 
								&& current_select_[(int)current_type_].avatar_color_id == data.equipment_data.color;
				//現在装着されているかどうか
				bool is_current_equip = 
					GameSystem.user.parameter.sex == data.equipment_data.sex 
						&& AvatarUtil.GetAvatarCategory(save_avater_data_.avatar_category_id) == data.equipment_data.category 
							&& save_avater_data_.avatar_id == data.equipment_data.id 
								&& save_avater_data_.avatar_color_id == data.equipment_data.color;
				//押さないと現在装着されているかどうか
				bool is_select_new_data = is_select && !is_current_equip;
				data.SetCurrentSelect(is_select_new_data);
			}
		}
		
		//装着しているデータの名前をセットする
		private void SetCurrentItemName()
		{
			string equip_name = string.Empty;
			string explanation = "未設定";
			detile_label_.alignment = NGUIText.Alignment.Center;
			//装着しているデータ
			AvatarData avater = current_select_[(int)current_type_];

			//装着しているデータと同じものをリストから探す
			List<ChangeClothesObject> select_datas = obj_list_.
				Where(d => d.equipment_data.sex == GameSystem.user.parameter.sex).
					Where(d => d.equipment_data.category == AvatarUtil.GetAvatarCategory(avater.avatar_category_id)).
						Where(d => d.equipment_data.id == avater.avatar_id).
							Where(d => d.equipment_data.color == avater.avatar_color_id).ToList();
			//最初に装着しているデータを取得
			List<EquipmentData> first_avater_data = AppGameData.temporary.equipment_data_list.
				Where(d => d.category == AvatarUtil.GetAvatarCategory(save_avater_data_.avatar_category_id)).
					Where(d => d.sex == GameSystem.user.parameter.sex).
						Where(d => d.id == save_avater_data_.avatar_id).
							Where(d => d.color == save_avater_data_.avatar_color_id).ToList();

			//装着しているデータ
			EquipmentData equip;
			EquipmentData none_equip = new EquipmentData();
			//当たるものがあれば
			if (first_avater_data.Count > 0) {
				equip = first_avater_data[0];
			} else {
				equip = new EquipmentData();
			}
			
			int other_data_type;
			// If the other mascot side currently wears the same piece as the selection, that
			// side's stats are passed as remove_value. Equipping here clears the other side, so
			// its bonus leaves the total. Example: mp 5 selected while the other side's mp 5 is
			// worn gives a net candidate of 0.
			if (AvatarUtil.IsMascotCategory(current_type_)) {
				other_data_type = current_type_ == (int)EquipCategory.MascotR ? (int)EquipCategory.MascotL : (int)EquipCategory.MascotR;
				var other_current_equip = GameSystem.user.GetEquipData(other_data_type);
				if (select_datas.Count > 0) {
					if (other_current_equip.id >= 0 || select_datas[0].equipment_data.id >= 0) {
						if (other_current_equip.id == select_datas[0].equipment_data.id) {
							none_equip = other_current_equip;
						}
					}
				}
			}
			
			//パラメーターデータ
			List<ParameterTextData> param_data = new List<ParameterTextData>();
			
			//装着データがあった場合
			if (select_datas.Count > 0) {
				if (take_off_button_ != null) {
					take_off_button_.SetCurrentSelect(false);
				}
				frame_obj_.SetActive(true);
				equip_name = select_datas[0].equipment_data.name;
				explanation = select_datas[0].equipment_data.description;
				detile_label_.alignment = NGUIText.Alignment.Left;
				param_data.Add(GetParameterText(equip.mp, select_datas[0].equipment_data.mp, (int)ParameterType.MP, none_equip.mp));
				param_data.Add(GetParameterText(equip.agi, select_datas[0].equipment_data.agi, (int)ParameterType.Agi, none_equip.agi));
				param_data.Add(GetParameterText(equip.propecy, select_datas[0].equipment_data.propecy, (int)ParameterType.Prophecy, none_equip.propecy));
				param_data.Add(GetParameterText(equip.protection, select_datas[0].equipment_data.protection, (int)ParameterType.Protection, none_equip.protection));
			} else {
				if (take_off_button_ != null) {
					take_off_button_.SetCurrentSelect(true);
				}
				frame_obj_.SetActive(false);
				param_data.Add(GetParameterText(equip.mp, 0, (int)ParameterType.MP, none_equip.mp));
				param_data.Add(GetParameterText(equip.agi, 0, (int)ParameterType.Agi, none_equip.agi));
				param_data.Add(GetParameterText(equip.propecy, 0, (int)ParameterType.Prophecy, none_equip.propecy));
				param_data.Add(GetParameterText(equip.protection, 0, (int)ParameterType.Protection, none_equip.protection));
			}
			
			//パラメーター表示
			for (int i = 0; i < params_.Count; ++i) {
				params_[i].main_obj.SetActive(true);
				params_[i].name.text = param_data[i].name;
				params_[i].before.text = param_data[i].before;
				params_[i].after.text = param_data[i].after;
				if (param_data[i].after_state > 0) {
					params_[i].after.gameObject.SetActive(true);
					params_[i].after.color = new Color(0.0f, 1.0f, 1.0f);
					params_[i].after.effectStyle = UILabel.Effect.Outline8;
					params_[i].after.effectColor = new Color(0.25f, 0.25f, 0.25f, 1.0f);
					params_[i].after.effectDistance = new Vector2(2.0f, 2.0f);
				} else if (param_data[i].after_state < 0) {
					params_[i].after.gameObject.SetActive(true);
					params_[i].after.color = new Color(0.63f, 0.0f, 0.0f);
					params_[i].after.effectStyle = UILabel.Effect.Outline8;
					params_[i].after.effectColor = new Color(0.75f, 0.7f, 0.7f, 1.0f);
					params_[i].after.effectDistance = new Vector2(1.0f, 1.0f);
				} else {
					params_[i].after.gameObject.SetActive(false);
				}
			}
			
			//装着データの名前を代入
			current_item_label_.text = equip_name;
			//装着データの説明を代入
			detile_label_.text = explanation;
		}
		
		//IDを変更する
		private void SetID(AvatarData avater)
		{
			//初期位置
			int id = -1;
			//カラー
			int color_id = 0;
			
			if (avater.avatar_id >= 0) {
				id = avater.avatar_id;
				color_id = avater.avatar_color_id;
			}
			
			avatar_list_[(int)current_type_].avatar_id = id;
			avatar_list_[(int)current_type_].avatar_color_id = color_id;

			SetDecisionButton();
		}

		//アバター反映
		public IEnumerator ReflectionAvatar(bool change_muffler)
		{
			is_loading_ = true;
			//全アバター読み込み
			yield return GameSystem.instance.StartCoroutine(DecisionAvater(change_muffler));
			is_loading_ = false;
		}

		//全アバター読み込み
		private IEnumerator SetAllTexture()
		{
			for (int i = 0; i < avatar_list_.Count; ++i) {
				int category = avatar_list_[i].avatar_category_id;
				int id = avatar_list_[i].avatar_id;
				int color = avatar_list_[i].avatar_color_id;
				yield return StartCoroutine(LoadTxture(category, id, color));
			}
		}
		
		//アバターを反映
		private IEnumerator LoadTxture(int place, int id, int color)
		{
			Debug.Log("id: " + place + id + color);
			GameSystem.button_controller.NextLayer(); 
			//テクスチャーを変更する
			AvatarData avatar_data = new AvatarData();
			avatar_data.avatar_sex = GameSystem.user.parameter.sex;
			avatar_data.avatar_category_id = place;
			avatar_data.avatar_id = id;
			avatar_data.avatar_color_id = color;
			manager.avater_view_.avatar.SetAvatarData(avatar_data);
			//テクスチャーを作成する
			if (make_tex != null) {
				StopCoroutine(make_tex);
				make_tex = null;
			}
			manager_.avater_view_.load_icon.SetActive(true);
			make_tex = manager.avater_view_.avatar.MakeTex(MakeFinish);
			yield return StartCoroutine(make_tex);
			GameSystem.button_controller.BackLayer();
		}

		//マスコットアバターのテクスチャーを変更する
		private IEnumerator LoadTextureMascot(int category, int id, int color)
		{
			GameSystem.button_controller.NextLayer();
			//テクスチャーを変更する
			AvatarData avatar_data = new AvatarData();
			avatar_data.avatar_sex = GameSystem.user.parameter.sex;
			avatar_data.avatar_category_id = category;
			avatar_data.avatar_id = id;
			avatar_data.avatar_color_id = color;
			manager.avater_view_.avatar.SetAvatarData(avatar_data);
			//テクスチャーを作成する
			if (make_tex != null) {
				StopCoroutine(make_tex);
				make_tex = null;
			}
			manager_.avater_view_.load_icon.SetActive(true);
			make_tex = manager.avater_view_.avatar.MakeTex(MakeFinish);
			yield return StartCoroutine(make_tex);
			GameSystem.button_controller.BackLayer();
		}

		/// <summary>
		/// Builds the request from avatar_list_. The eight categories are always sent in the fixed
		/// order below, and each is resolved to equip_id by matching id, category, sex and color; a
		/// slot with no match sends 0.
		/// </summary>
		private IEnumerator DecisionAvater(bool change_muffler)
		{
			//値を反映
			API.UpdateTitleAPI titleapi = new API.UpdateTitleAPI (this);
			API.TitleData data = new API.TitleData();
			List<int> equips = new List<int>();
			int[] avatar_num = new int[]{
				(int)EquipCategory.hat
				, (int)EquipCategory.cloak
				, (int)EquipCategory.cloth
				, (int)EquipCategory.Shoes
				, (int)EquipCategory.accessory
				, (int)EquipCategory.cane
				, (int)EquipCategory.MascotR
				, (int)EquipCategory.MascotL
			};
			
			foreach(int i in avatar_num) {
				List<Academy.Equipment.EquipmentData> equipment = this.equipment_data_list_.Where(da => da.id == avatar_list_[i].avatar_id).Where(da => da.category == AvatarUtil.GetAvatarCategory(avatar_list_[i].avatar_category_id)).Where(da => da.sex == GameSystem.user.parameter.sex).Where(da => da.color == avatar_list_[i].avatar_color_id).ToList();
				int equip_id = 0;
				if (equipment.Count > 0) {
					equip_id = equipment.First().equip_id;
				}
				//マスコットのサイドが変わったらマスコットを除去する
				if (AvatarUtil.IsMascotCategory(current_type_) && AvatarUtil.IsMascotCategory(i) && equip_id > 0) {
					if (avatar_list_[(int)EquipCategory.MascotR].avatar_id == avatar_list_[(int)EquipCategory.MascotL].avatar_id && i != current_type_){
						equip_id = 0;
					}
				}
				equips.Add(equip_id);
			}
			data.equip = equips;
			if (!change_muffler) {
				data.mufflerFlag = -1;
			}
			// The mufflerFlag sent follows the user's current muffler setting: 1 when on, 0 when
			// off.
			if (GameSystem.user.avatar.muffler) {
				data.mufflerFlag = 1;
			} else {
				data.mufflerFlag = 0;
			}
			titleapi.SetPostParam(data);
			if (change_muffler) {
				data.equip.Clear();
			}
			yield return StartCoroutine(titleapi.RequestToPost());
			// Result code: 0 is success. The server's code or the error code is used when present,
			// and -1 when neither exists.
			int code = 0;
			if (titleapi == null) {
				code = -1;
			} else if (titleapi.data != null) {
				code = titleapi.data.code;
			}  else if (titleapi.error_data != null) {
				code = titleapi.error_data.code;
			} else {
				code = -1;
			}
			// On success: resolve the mascot clash, redraw the edited slot (and the other mascot
			// side), then hand avatar_list_ itself to the user. Later OpenList calls make a fresh
			// copy, so this shared reference is not edited further through OpenList.
			if (code == 0) {
				//マスコットの競合をチェック
				CheckSameMascot();
				//テクスチャー再描き
				yield return StartCoroutine(LoadTxture(current_type_, avatar_list_[(int)current_type_].avatar_id, avatar_list_[(int)current_type_].avatar_color_id));
				if (AvatarUtil.IsMascotCategory(current_type_)) {
					int other = OtherMascotType();
					yield return StartCoroutine(LoadTxture(other, avatar_list_[other].avatar_id, avatar_list_[other].avatar_color_id));
				}
				yield return true;
				//パラメーターを更新
				GameSystem.user.avatar.avatars = avatar_list_;
				is_load_error_ = false;
			} else {
				//マフラーの場合は戻す
				if (change_muffler) {
					GameSystem.user.avatar.muffler = !GameSystem.user.avatar.muffler;
				}
				//アイコンの更新を行う
				manager_.myroom_menu_.myroom_coordination.MufflerIconActive();
				//エラーコードを出力してコードに合わせて再通信処理へ
				OpenErrorPop(code);
				is_load_error_ = true;
			}
		}

		//エラーPOPを開く
		private void OpenErrorPop(int code)
		{
			StartCoroutine(WaitOpenPop(code));
		}
		
		/// <summary>
		/// Waits 0.8 s before showing the error popup for the code; closing it calls
		/// AvatarErrorEnd.
		/// </summary>
		private IEnumerator WaitOpenPop(int code)
		{
			yield return new WaitForSeconds((float)0.8);
			API.ErrorCodeList.ErrorCodePopup(code, 100, AvatarErrorEnd, null, 100);
		}

		private void AvatarErrorEnd(int flag)
		{
			StartCoroutine(WaitErrorEnd());
		}
		
		/// <summary>
		/// Waits one frame before resetting every button flag.
		/// </summary>
		private IEnumerator WaitErrorEnd()
		{
			yield return true;
			GameSystem.button_controller.ResetButtonFlagAll();
		}

		/// <summary>
		/// Completion callback passed to MakeTex. It releases make_tex so the next LoadTxture does
		/// not stop a finished coroutine.
		/// </summary>
		private void MakeFinish()
		{
			make_tex = null;
			manager_.avater_view_.load_icon.SetActive(false);
		}
		
		//コンテンツを生成
		private Transform CreateObject()
		{
			Transform obj = GameSystem.scene_controller.PoolObjectCreate(create_prefab_);
			obj.parent = objs_parent_;
			return obj;
		}
		
		//すべてのコンテンツを削除
		private void AllDespawn()
		{
			for (int i = 0; i < create_obj_list_.Count; ++i) {
				Destroy(create_obj_list_[i].gameObject);
			}
			create_obj_list_.Clear();
			obj_list_.Clear();
		}

		//装備データを格納
		private void LoadData()
		{
			// Keeps pieces for the user's sex, plus those whose sex field is 3.
			equipment_data_list_ = AppGameData.temporary.equipment_data_list.Where(da => da.sex == GameSystem.user.parameter.sex || da.sex == 3).ToList();
		}

		private bool IsMascotCategory(int category)
		{
			if (category == (int)EquipCategory.MascotR || category == (int)EquipCategory.MascotL) {
				return true;
			}
			return false;
		}

		//装着中の選択を作り直す
		private void SetCurrentSelect()
		{
			current_select_.Clear();
			for (int i = 0; i < avatar_list_.Count; i++) {
				var equips = equipment_data_list_.Where(da => da.id == avatar_list_[i].avatar_id).Where(da => da.category == AvatarUtil.GetAvatarCategory(avatar_list_[i].avatar_category_id)).Where(da => da.sex == GameSystem.user.parameter.sex).Where(da => da.color == avatar_list_[i].avatar_color_id).ToList();
				AvatarData avater_data = new AvatarData();
				avater_data.avatar_id = -1;
				if (equips.Count > 0) {
					avater_data.avatar_sex = equips [0].sex;
					avater_data.avatar_category_id = equips [0].category;
					avater_data.avatar_id = equips [0].id;
					avater_data.avatar_color_id = equips [0].color;
				}
				current_select_.Add(avater_data);
			}
		}

		/// <summary>
		/// LoadData must run before SetCurrentSelect, because the selection lookup reads
		/// equipment_data_list_. The page indicator is set up for two pages, one per
		/// item_status_list_ entry.
		/// </summary>
		private void Start()
		{
			LoadData();

			avatar_list_ = new List<AvatarData>();

			for (int i = 0; i < GameSystem.user.avatar.avatars.Count; i++) {
				AvatarData data = new AvatarData();
				data.avatar_category_id = GameSystem.user.avatar.avatars [i].avatar_category_id;
				data.avatar_id = GameSystem.user.avatar.avatars [i].avatar_id;
				data.avatar_color_id = GameSystem.user.avatar.avatars [i].avatar_color_id;
				avatar_list_.Add(data);
			}
			SetCurrentSelect();

			page_num_.Initialize(2);
			page_num_.SetPageNum(0, false);
			page_num_.IconSpriteSet(3);
			page_num_.SetArrowDelegate(LeftArrowButton, RightArrowButton);

			center_child_.onCenter = OnCenter;
		}

		/// <summary>
		/// The arrow buttons jump to status page 0 or 1; item_status_list_ needs at least two
		/// entries.
		/// </summary>
		private void LeftArrowButton(int flag)
		{
			page_num_.SetPageNum(0, false);
			center_child_.CenterOn(item_status_list_[0]);
		}

		private void RightArrowButton(int flag)
		{
			page_num_.SetPageNum(1, false);
			center_child_.CenterOn(item_status_list_[1]);
		}

		/// <summary>
		/// Keeps the page indicator in step with whichever child the centering lands on, matched by
		/// object name.
		/// </summary>
		private void OnCenter(GameObject go)
		{
			if (go.name == "params") {
				page_num_.SetPageNum(0, false);
			} else if (go.name == "paramsText") {
				page_num_.SetPageNum(1, false);
			}
			StartCoroutine(RedisplayItemStatus());
		}

		/// <summary>
		/// One second after centering, each active status panel and the list root are turned off
		/// and on again, re-running their enable handling. Inactive panels are left as they are.
		/// </summary>
		private IEnumerator RedisplayItemStatus()
		{
			yield return new WaitForSeconds(1.0f);
			foreach (var in_data in item_status_list_) {
				if (in_data == null || in_data.gameObject == null || !in_data.gameObject.activeSelf) continue;
				in_data.gameObject.SetActive(false);
				in_data.gameObject.SetActive(true);
			}
			if (objs_parent_.gameObject.activeSelf) {
				objs_parent_.gameObject.SetActive(false);
				objs_parent_.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Clears the decision button's delegates and drops every reference and list held by this
		/// component.
		/// </summary>
		void OnDestroy()
		{
			desicion_button_.DelegateClear();
			title_sprite_ = null;
			current_item_label_ = null;
			objs_parent_ = null;
			list_grid_ = null;
			create_prefab_ = null;
			slider_ = null;
			params_.Clear();
			params_ = null;
			desicion_button_ = null;
			none_data_label_ = null;
			detile_label_ = null;
			center_child_ = null;
			item_status_list_.Clear();
			item_status_list_ = null;
			frame_obj_ = null;
			manager_ = null;
			create_obj_list_.Clear();
			create_obj_list_ = null;
			obj_list_.Clear();
			obj_list_ = null;
			equipment_data_list_ = null;
			current_set_data_list_ = null;
			current_select_.Clear();
			current_select_ = null;
			avatar_list_ = null;
			make_tex = null;
			save_avater_data_ = null;
			take_off_button_ = null;
		}
	}
}
