/*
 * Loads up to two avatar pictures, left "name_l" and right "name_r", from a CPK bind and places
 * them on UITextures. SetCRI goes through the slots in order. For each slot it creates a
 * BindModule named after icon_name and the key, then waits on UpdateIcon for each slot that has an
 * avatar. UpdateIcon binds the CPK if one is named, loads the avatar's texture file, and decodes
 * the bytes into a new texture. The completion callback is given only to the last slot, so it runs
 * once, after every earlier load has finished.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Academy
{
	public partial class CharacterIconBindLoad : UnityEngine.MonoBehaviour
	{
		public System.Collections.IEnumerator SetCRI(System.Action in_end)
		{
			List<string> key_name_list = new List<string>()
			{
				"name_l",
				"name_r",
			};

			// Each pair carries its index, which also indexes ui_info and avatar_data. Both arrays
			// therefore need at least as many entries as there are keys.
			var ei =  key_name_list.Select((value, index) => new { value, index }).GetEnumerator();
			while(ei.MoveNext())
			{
				int i = ei.Current.index;
				string key_name = ei.Current.value;

				// This is true only for the final key (index 1 of 2).
				bool is_end = (ei.Current.index == (key_name_list.Count - 1)) ? true : false;

				// A module is created even for a slot that is skipped below.
				this.ui_info[i].cri_bind = new CRI.BindModule(this.cri_cue);

				if ((this.icon_name != null) && (this.avatar_data[i] != null))
				{
					this.ui_info[i].cri_bind.id = string.Format("{0}_{1}", this.icon_name, key_name);

					if (is_end)
					{
						yield return StartCoroutine(UpdateIcon(
							this.avatar_data[i],
							this.ui_info[i].icon,
							this.ui_info[i].cri_bind,
							in_end
						));
					}
					else
					{
						yield return StartCoroutine(UpdateIcon(
							this.avatar_data[i],
							this.ui_info[i].icon,
							this.ui_info[i].cri_bind
						));
					}
				} else {
					// When the last slot is skipped, the callback is invoked here directly, so it
					// still fires exactly once.
					if (is_end && in_end != null)
					{
						in_end();
					}
				}
			}
		}
	}
}

namespace Academy
{
	public partial class CharacterIconBindLoad : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// 写真一枚分の表示先 (左 "name_l"、右 "name_r")
		/// </summary>
		[System.Serializable]
		public class UIInfo
		{
			public UITexture icon;						//	写真を表示するテクスチャ
			[System.NonSerialized]
			public CRI.BindModule cri_bind;				//	写真を読むバインド(SetCRIで作る)
		}

		/// <summary>
		/// The two entries match the two keys in SetCRI.
		/// </summary>
		[SerializeField] private UIInfo[] ui_info_ = new UIInfo[] { new UIInfo(), new UIInfo() };
		[SerializeField] private string cri_cue_;		//	写真の入っているCPK名
		[SerializeField] private string icon_name_;		//	写真の名前(バインドの識別名になる)

		/// <summary>
		/// The getter returns this same array, so callers fill slots by assigning elements. A slot
		/// left null is not loaded.
		/// </summary>
		private CharacterAvatar.AvatarData[] avatar_data_ = new CharacterAvatar.AvatarData[2];

		public UIInfo[] ui_info { get { return ui_info_; } }
		public string cri_cue { get { return cri_cue_; } }
		public string icon_name { get { return icon_name_; } }

		/// <summary>
		/// 写真にするアバター (左、右)。nullの所は読まない
		/// </summary>
		public CharacterAvatar.AvatarData[] avatar_data { get { return avatar_data_; } }

		/// <summary>
		/// アバターの写真をバインドから読み込んでiconに貼る
		/// The bind's CPK (if it names one) is bound from the install folder first; a picture that
		/// cannot be read leaves the icon as it is. in_end, if given, is called at the end either way.
		/// </summary>
		public System.Collections.IEnumerator UpdateIcon(CharacterAvatar.AvatarData in_avatar, UITexture in_icon, CRI.BindModule in_bind, System.Action in_end = null)
		{
			if (!string.IsNullOrEmpty(in_bind.cpk_name))
			{
				// The CPK must be bound before LoadFile can find the file inside it.
				yield return StartCoroutine(in_bind.BindCpk(this, CRI.BindModule.installTargetPath, in_bind.cpk_name));
			}

			string file_name = in_avatar.GetResourcePath();
			// LoadFile places the read bytes in load_files, keyed by file name.
			yield return StartCoroutine(in_bind.LoadFile(this, file_name));

			byte[] bytes;
			if (in_bind.load_files.TryGetValue(file_name, out bytes))
			{
				// The 0×0 size is provisional, because LoadImage resizes the texture to the
				// decoded image.
				Texture2D tex = new Texture2D(0, 0, TextureFormat.ARGB32, false);
				tex.LoadImage(bytes);
				in_icon.mainTexture = tex;
			}
			else
			{
				// On failure the icon keeps its previous texture.
				Debug.LogWarning(string.Format("{0} : Failed to load icon({1}).", in_bind.id, file_name));
			}

			if (in_end != null)
			{
				in_end();
			}
		}
	}
}
