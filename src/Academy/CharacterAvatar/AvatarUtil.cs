/*
 * Identifies the two mascot categories and folds both of them into Mascot_a when turning an
 * equipment category into an avatar category.
 */
namespace Academy.CharacterAvatar {
	public class AvatarUtil {
		public static bool IsMascotCategory(int category) {
			bool ret = false;
			switch (category) {
			case (int)AvatarCategory.Mascot_a:
			case (int)AvatarCategory.Mascot_b:
				ret = true;
				break;
			default:
				ret = false;
				break;
			}

			return ret;
		}

		// 渡された装備カテゴリーから、キャラクターアバターのカテゴリーを返す
		public static int GetAvatarCategory(int equip_category) {
			if (IsMascotCategory(equip_category)) {
				// マスコットの場合は外部アバター
				return (int)AvatarCategory.Mascot_a;
			} else {
				// Categories that are not mascots pass through unchanged.
				return equip_category;
			}
		}
	}
}
