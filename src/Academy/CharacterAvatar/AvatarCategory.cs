namespace Academy.CharacterAvatar {
	// PROVISIONAL (lead): declared so that the build can show every file's errors; issue 12 settles the
	// order from the callers (AvatarData.avatar_name_list puts Mascot_a at 13 and Mascot_b at 14).
	public enum AvatarCategory {
		head,
		ornament,
		hair,
		body,
		cloth,
		cloak,
		cane,
		Shoes,
		accessory,
		muffler,
		hat,
		student,
		Mascot_a = 13,
		Mascot_b = 14,
	}

	// PROVISIONAL (lead): see above; ShopCoordinateBuyMenu needs Item == 14.
	public enum EquipCategory {
		head,
		hair,
		face,
		eye,
		body,
		cloth,
		cloak,
		cane,
		Shoes,
		accessory,
		muffler,
		hat,
		MascotL,
		MascotR,
		Item,
		material,
		max,
	}
}
