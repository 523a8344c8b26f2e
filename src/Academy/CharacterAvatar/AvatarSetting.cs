using System.Collections.Generic;
using UnityEngine;

namespace Academy.CharacterAvatar {
	/// <summary>
	/// 部位テクスチャの描き込み設定 (AvatarData.GetSetting).
	/// A part texture is laid out on the whole avatar canvas (CharacterCoordinator.TexPack's
	/// tex_config, 630 x 1024, is the canvas), so a part has one area: the canvas, measured from the top.
	/// Mascots are drawn by MascotCoordinator beside the avatar, so they have no area on it.
	/// </summary>
	public class AvatarSetting {
		private List<Rect> area_list_ = new List<Rect>();

		public AvatarSetting(bool in_on_canvas) {
			if (in_on_canvas) {
				area_list_.Add(new Rect(0, 0, 630, 1024));
			}
		}

		/// <summary>
		/// 描き込む範囲のリスト
		/// </summary>
		public List<Rect> GetAreaList() {
			return area_list_;
		}
	}
}
