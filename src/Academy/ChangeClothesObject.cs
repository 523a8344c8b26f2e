/*
 * Shows one entry in the dress-up list: an equipment name, a check mark, and up to params_.Count
 * stat rows that compare the item with what the user has equipped in a given category. Callers
 * fill the entry with SetData or SetNoneData, mark it with either SetCurrentSelect overload, and
 * give it a delegate through SetClothesDelegate that Click calls with the held EquipmentData.
 * Update sets the button's collider to fixed values every frame.
 */
using Academy.Equipment;
using System.Collections.Generic;
using UnityEngine;

namespace Academy
{
	namespace MyRoom
	{
		public class ChangeClothesObject : Academy.UI.ButtonTemplate
		{
			// 着せ替え
			// ============================= 定数 =============================
			private const float collider_size_x = 270.0f;		// ボタン判定範囲の幅
			private const float collider_size_y = 70.0f;			// ボタン判定範囲の高さ
			private const float collider_center_x = -22.0f;		// ボタン判定範囲の中心X座標
			private const float collider_center_y = -17.0f;		// ボタン判定範囲の中心Y座標

			// ============================= クラス宣言 =============================
			public delegate void ClothesDelegate(EquipmentData equipment);

			// ============================= 変数 =============================
			[SerializeField] private UILabel equipment_name_ = null;
			[SerializeField] private BoxCollider box_collider_ = null;							// ボタン判定領域
			[SerializeField] private List<ChangeClothes.ParameterText> params_
				= new List<ChangeClothes.ParameterText>();										// パラメータリスト
			[SerializeField] private UISprite check_ = null;
			private EquipmentData data_;													// データ
			public EquipmentData equipment_data { get { return data_; } }
			private ClothesDelegate clothes_delegate_ = null;

			public override void Click()
			{
				// Passes this entry's data to the handler that SetClothesDelegate stored last,
				// including the id -1 entry that SetNoneData builds.
				clothes_delegate_(data_);
			}

			public void SetClothesDelegate(ClothesDelegate method)
			{
				clothes_delegate_ = method;
			}

			// 着せ替え 装備の情報設定
			public void SetData(EquipmentData data, int category)
			{
				data_ = data;
				// SetData always resets the name colour to black, so a caller that wants this
				// entry highlighted must call SetCurrentSelect(true) afterwards.
				SetCurrentSelect(false);
				equipment_name_.text = data_.name;
				// category is the slot whose equipped item the stats are compared against, and it
				// is passed separately from data.category.
				SetParameterTextList(category);
			}

			// 現在選択中のオブジェクトかどうか
			public void SetCurrentSelect(ChangeClothes change_clothe, int current_type)
			{
				// Both categories go through GetAvatarCategory before they are compared, and the
				// check mark is shown only when the mapped category, the id and the color all
				// match avatar_list[current_type].
				CharacterAvatar.AvatarCategory category = (CharacterAvatar.AvatarCategory)CharacterAvatar.AvatarUtil.GetAvatarCategory(change_clothe.avatar_list[current_type].avatar_category_id);
				CharacterAvatar.AvatarCategory data_category = (CharacterAvatar.AvatarCategory)CharacterAvatar.AvatarUtil.GetAvatarCategory(data_.category);
				if (data_category != category ||
					change_clothe.avatar_list[current_type].avatar_id != data_.id ||
					change_clothe.avatar_list[current_type].avatar_color_id != data_.color)
				{
					check_.alpha = 0.0f;
				}
				else
				{
					check_.alpha = 1.0f;
				}
			}

			// 着せ替え 装備無しのときの情報設定
			public void SetNoneData()
			{
				data_ = new EquipmentData();
				data_.sex = 0;		// 全身アバターがないので装備なしのデータは男女しか出来ない
				data_.category = 0;
				// An id of -1 marks the remove-equipment entry, and the mascot comparison in
				// SetParameterTextList treats a negative id as an empty slot.
				data_.id = -1;
				data_.color = 0;
				data_.name = "（はずす）";
				SetCurrentSelect(false);
				equipment_name_.text = data_.name;
				// A new EquipmentData has every stat at zero, so no rows are added and every
				// parameter row ends up hidden.
				SetParameterTextList(data_.category);
				check_.alpha = 0;
			}

			private void SetParameterTextList(int category)
			{
				List<ChangeClothes.ParameterTextData> list = new List<ChangeClothes.ParameterTextData>();

				// 選択中の装備の情報
				EquipmentData current_data = GameSystem.user.GetEquipData(category);

				EquipmentData combination_data = new EquipmentData();
				if (CharacterAvatar.AvatarUtil.IsMascotCategory(category))
				{
					// For a mascot category the other mascot slot is checked. For example, when
					// category is Mascot_a, Mascot_b is read, and if it holds id 5 while this item
					// is id 5, that slot's stats are passed as the combination values.
					int sub_category = (category == (int)CharacterAvatar.AvatarCategory.Mascot_a) ?
										(int)CharacterAvatar.AvatarCategory.Mascot_b : (int)CharacterAvatar.AvatarCategory.Mascot_a;
					EquipmentData sub_current_data = GameSystem.user.GetEquipData(sub_category);
					// When both ids are negative, nothing is combined. In every case other than a
					// matching id, combination_data keeps zero stats.
					if (sub_current_data.id >= 0 || data_.id >= 0)
					{
						if (sub_current_data.id == data_.id)
						{
							combination_data = sub_current_data;
						}
					}
				}
				// Only stats above zero get a row, in the order MP, Agi, Prophecy, Protection. Row
				// positions therefore shift with the item: one with only agi and protection fills
				// rows 0 and 1.
				if (data_.mp > 0) list.Add(ChangeClothes.GetParameterText(current_data.mp, data_.mp, (int)ChangeClothes.ParameterType.MP, combination_data.mp));
				if (data_.agi > 0) list.Add(ChangeClothes.GetParameterText(current_data.agi, data_.agi, (int)ChangeClothes.ParameterType.Agi, combination_data.agi));
				if (data_.propecy > 0) list.Add(ChangeClothes.GetParameterText(current_data.propecy, data_.propecy, (int)ChangeClothes.ParameterType.Prophecy, combination_data.propecy));
				if (data_.protection > 0) list.Add(ChangeClothes.GetParameterText(current_data.protection, data_.protection, (int)ChangeClothes.ParameterType.Protection, combination_data.protection));

				for (int i = 0; i < params_.Count; ++i)
				{
					// Rows past the end of list are hidden, and list entries beyond params_.Count
					// are not shown.
					if (list.Count <= i)
					{
						params_[i].main_obj.SetActive(false);
					}
					else
					{
						params_[i].main_obj.SetActive(true);
						params_[i].name.text = list[i].name;	
						params_[i].after.text = list[i].after;
						params_[i].before.text = list[i].before;

						// after_state picks the style: above zero gives cyan with a 2-pixel dark
						// grey outline, below zero gives dark red with a 1-pixel light outline,
						// and zero gives plain white with no effect.
						if (list[i].after_state > 0)
						{
							params_[i].after.color = new Color(0f/255f, 255f/255f, 255f/255f, 255f/255f);
							params_[i].after.effectStyle = UILabel.Effect.Outline8;
							params_[i].after.effectColor = new Color(64f/255f, 64f/255f, 64f/255f, 255f/255f);
							params_[i].after.effectDistance = new Vector2(2,2);
						}
						else if (list[i].after_state < 0)
						{
							params_[i].after.color = new Color(160f/255f, 0f/255f, 0f/255f, 255f/255f);
							params_[i].after.effectStyle = UILabel.Effect.Outline8;
							params_[i].after.effectColor = new Color(191f/255f, 178f/255f, 178f/255f, 255f/255f);
							params_[i].after.effectDistance = new Vector2(1,1);
						}
						else
						{
							params_[i].after.color = new Color(255f/255f, 255f/255f, 255f/255f, 255f/255f);
							params_[i].after.effectStyle = UILabel.Effect.None;
						}
					}
				}
			}

			public void SetCurrentSelect(bool select)
			{
				// Only the name colour changes here. The check mark is set by the other overload.
				if (select)
				{
					equipment_name_.color = Color.red;
				}
				else
				{
					equipment_name_.color = Color.black;
				}
			}

			// 更新処理
			void Update()
			{
				Vector3 size = new Vector3(collider_size_x, collider_size_y, 0f);
				Vector3 center = new Vector3(collider_center_x, collider_center_y, 0f);

				box_collider_.size = size;
				box_collider_.center = center;
			}

			public override void OnDestroy()
			{
				base.OnDestroy();
				equipment_name_ = null;
				box_collider_ = null;

				params_.Clear();
				params_ = null;
				check_ = null;
				data_ = null;
				clothes_delegate_ = null;
			}
		}
	}
}
