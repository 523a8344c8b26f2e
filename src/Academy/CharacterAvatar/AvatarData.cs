/*
 * AvatarID keeps an avatar's sex, category, item and colour codes and turns them to and from a
 * fixed eight-digit resource ID. AvatarData adds to it the texture file names, the part-suffix
 * table for each category, a drawing setting and a two-byte form. An item id below zero marks the
 * avatar as inactive, and then GetResourceID returns null.
 */
using LitJson;

namespace Academy.CharacterAvatar {
	[System.Serializable]
	public class AvatarData : AvatarID {
		public const int AvatarTexPartsMax = 18;

		//0,null :表面テクスチャ
		//1,"_back" : 背面
		//1,"_shadow" : かげのはいりかた
		private readonly string[][] avatar_name_list = new string[][]{
				new string[]{ null }, //head
				new string[]{ null }, //ornament
				new string[]{ null, "_back" }, //hair
				new string[]{ null }, //dress
				new string[]{ null, "_shadow" }, //neck
				new string[]{ null }, //neck_a
				new string[]{ null, "_shadow" }, //neck_b
				new string[]{ null }, //neck_c
				new string[]{ null }, //arm_L
				new string[]{ null }, //arm_R
				new string[]{ null }, //wrist_L
				new string[]{ null }, //wrist_R
				new string[]{ null }, //leg
				new string[]{ null }, //Mascot_a
				new string[]{ null }, //Mascot_b
		};

		public AvatarData() {}

		public AvatarData(string resource_id) : base(resource_id) {}

		public int avatar_sex {
			get { return _sex; }
			set { _sex = value; }
		}

		public bool avatar_active
		{
			get
			{
				return (avatar_id >= 0) ? true : false;
			}
		}

		public EquipCategory avatar_category
		{
			get
			{
				return (EquipCategory)avatar_category_id;
			}
		}

		public string[] GetAvatarPartsNames() {
			return avatar_name_list [avatar_category_id];
		}

		/// <summary>
		/// 表面テクスチャのファイル名 (CharacterCoordinator.AvatarTexName の形)
		/// </summary>
		public string GetResourcePath() {
			// The {4} argument is null and formats as empty text. For example, sex 1, category 2,
			// id 5 and colour 3 give "avatar_10200503.png".
			return string.Format("avatar_{0:0}{1:00}{2:000}{3:00}{4}.png", avatar_sex, avatar_category_id, avatar_id, avatar_color_id, null);
		}

		/// <summary>
		/// 奥行きテクスチャのファイル名 (CharacterCoordinator.AvatarDepthName の形)
		/// </summary>
		public string GetResourceDepthPath() {
			return string.Format("avatar_{0:0}{1:00}{2:000}{3:00}{4}_depth.png", avatar_sex, avatar_category_id, avatar_id, avatar_color_id, null);
		}

		/// <summary>
		/// 描き込み設定
		/// </summary>
		public AvatarSetting GetSetting() {
			// Mascot categories get false and all other categories get true.
			return new AvatarSetting(!AvatarUtil.IsMascotCategory(avatar_category_id));
		}

		public byte[] Getbytes()
		{
			// Convert.ToByte throws OverflowException for values outside 0..255, including the
			// inactive id -1.
			byte[] bytes = new byte[]
			{
				System.Convert.ToByte (avatar_id),
				System.Convert.ToByte (avatar_color_id)
			};
			return bytes;
		}


	}

	[System.Serializable]
	public class AvatarID
	{
		public int avatar_category_id;
		public int avatar_id;
		public int avatar_color_id;
		protected int _sex;

		public AvatarID() {}

		public AvatarID(int sex, int in_avatar_category_id) {
			_sex = sex;
			avatar_category_id = in_avatar_category_id;
			// An id of -1 leaves the new avatar inactive until a real id is assigned.
			avatar_id = -1;
			avatar_color_id = 0;
		}

		public AvatarID(string resource_id) {
			SetResourceID(resource_id);
		}

		public bool active
		{
			get
			{
				return (avatar_id >= 0) ? true : false;
			}
		}

		public string GetResourceID() {
			if (!active) {
				return null;
			}
			return string.Format("{0:0}{1:00}{2:000}{3:00}", _sex, avatar_category_id, avatar_id, avatar_color_id);
		}

		public void SetResourceID(string id) {
			// The fields are read from fixed digit positions: "10200503" gives sex 1, category 2,
			// id 5 and colour 3. A shorter string or non-digit text throws.
			_sex = int.Parse(id.Substring(0, 1));
			avatar_category_id = int.Parse(id.Substring(1, 2));
			avatar_id = int.Parse(id.Substring(3, 3));
			avatar_color_id = int.Parse(id.Substring(6, 2));
		}
	}
}
