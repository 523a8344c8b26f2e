using UnityEngine;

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

		[SerializeField] private UIInfo[] ui_info_ = new UIInfo[] { new UIInfo(), new UIInfo() };
		[SerializeField] private string cri_cue_;		//	写真の入っているCPK名
		[SerializeField] private string icon_name_;		//	写真の名前(バインドの識別名になる)

		private CharacterAvatar.AvatarData[] avatar_data_ = new CharacterAvatar.AvatarData[2];

		public UIInfo[] ui_info { get { return ui_info_; } }
		public string cri_cue { get { return cri_cue_; } set { cri_cue_ = value; } }
		public string icon_name { get { return icon_name_; } set { icon_name_ = value; } }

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
				yield return StartCoroutine(in_bind.BindCpk(this, CRI.BindModule.installTargetPath, in_bind.cpk_name));
			}

			string file_name = in_avatar.GetResourcePath();
			yield return StartCoroutine(in_bind.LoadFile(this, file_name));

			byte[] bytes;
			if (in_bind.load_files.TryGetValue(file_name, out bytes))
			{
				Texture2D tex = new Texture2D(0, 0, TextureFormat.ARGB32, false);
				tex.LoadImage(bytes);
				in_icon.mainTexture = tex;
			}
			else
			{
				Debug.LogWarning(string.Format("{0} : Failed to load icon({1}).", in_bind.id, file_name));
			}

			if (in_end != null)
			{
				in_end();
			}
		}
	}
}
