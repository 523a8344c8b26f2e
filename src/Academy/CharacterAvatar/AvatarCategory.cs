namespace Academy.CharacterAvatar {
	/// <summary>
	/// アバターの部位カテゴリー: the avatar_category_id of an AvatarData as CharacterCoordinator,
	/// MascotCoordinator and the profile avatars draw it. Outside the mascots it is numbered like
	/// EquipCategory (AvatarUtil.GetAvatarCategory hands other ids through unchanged).
	/// Values inferred from the callers:
	/// - hair 2, head 3 (the face equipment goes here), cloth 5, cloak 6, Shoes 8, hat 9, cane 10,
	///   accessory 11, Mascot_a 12, Mascot_b 13: API.LoginUserDataAPI.SetEquipmentsData puts hair,
	///   face, wear, overcoat, shoes, hat, wand, accessory, mascotR and mascotL at these ids,
	///   MyRoomCoordination.SetAvatarLabels reads cane 10, cloth 5, cloak 6, shoes 8, accessory 11,
	///   mascotR 12, mascotL 13, and CharacterDetailAvater treats category 5 with id 1 as the
	///   default cloth;
	/// - muffler 7: LoginUserDataAPI and FriendInfoObject set the muffler at 7;
	/// - Mascot_a 12 / Mascot_b 13: LoginUserDataAPI keeps 12 and 13 as mascot ids
	///   (IsMascotCategory), MascotCoordinator shows Mascot_a on the right (mascotR = 12);
	/// - body 0: the base body with id 0, as CharacterCoordinator.DefalutAvatar starts at 0 (BASE);
	/// - ornament 1, student 4: the two ids left; AvatarData.avatar_name_list labels row 1 ornament.
	/// </summary>
	public enum AvatarCategory {
		body = 0,
		ornament = 1,
		hair = 2,
		head = 3,
		student = 4,
		cloth = 5,
		cloak = 6,
		muffler = 7,
		Shoes = 8,
		hat = 9,
		cane = 10,
		accessory = 11,
		Mascot_a = 12,
		Mascot_b = 13,
	}

	/// <summary>
	/// 装備カテゴリー: the slot index of UserParameter.avatar.avatars and the category that an equip
	/// id carries in its digits 1-2 (ShopCoordinateBuyMenu.ApiEquipmentData). Values inferred from
	/// the callers:
	/// - hair 2, face 3, cloth 5, cloak 6, muffler 7, Shoes 8, hat 9, cane 10, accessory 11,
	///   MascotR 12, MascotL 13: API.LoginUserDataAPI.SetEquipmentsData and
	///   MyRoomCoordination.SetAvatarLabels (as for AvatarCategory above);
	/// - Item 14: GameSystem.SetUserData makes ids 0-14 and skips Item, so the slot list keeps
	///   index = id, and ShopCoordinateBuyMenu gives skill items category 14 and lists them by Item;
	/// - material = Item: ShopCoordinateList draws those skill items (category 14) with the
	///   material icons coloured by skill colour;
	/// - body 0, eye 1, head 4: the ids left; body is the base drawn with id 0 (ChangeClothes falls
	///   back to body id 0, CharacterCoordinator.DefalutAvatar sets BASE 0 then EYE 1);
	/// - max: past the last category, used as "none selected".
	/// ChangeClothes named these slots AvatarUtil.Category (Hair, Eara, Back, Zubon, Boots, Accessory,
	/// WeaponL, MascotR, MascotL, Muffler, Body); it now uses this enum, by meaning: Eara hat (head
	/// wear), Back cloak, Zubon cloth (its is_cloth), Boots Shoes, WeaponL cane (the wand).
	/// </summary>
	public enum EquipCategory {
		body = 0,
		eye = 1,
		hair = 2,
		face = 3,
		head = 4,
		cloth = 5,
		cloak = 6,
		muffler = 7,
		Shoes = 8,
		hat = 9,
		cane = 10,
		accessory = 11,
		MascotR = 12,
		MascotL = 13,
		Item = 14,
		material = Item,
		max,
	}
}
