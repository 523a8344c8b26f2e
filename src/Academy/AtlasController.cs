/*
 * Loads atlas textures on demand into a serialized list of materials indexed by TextureType.
 * LoadTexture asks GetFileName for a file. An empty answer means the slot already has a texture,
 * or has just been given its partner's texture, so nothing is fetched. Otherwise the coroutine
 * waits for the binder to load the file. It then decodes the file into a new texture, assigns it,
 * removes the file from the binder and refreshes the root UI panel. DestroyTexture releases the
 * texture of one slot, and DestroyAllTexture does so for every slot.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Academy
{
	//!	@brief	アトラスコントローラ
	public class AtlasController : MonoBehaviour
	{
		//!	@brief	テクスチャ種
		public enum TextureType
		{
			Shop,	//!<	販売アイテム
			Number,	//!<	数字
			Header,	//!<	ヘッダー画像
			DailyPrint,	//!<	日替わり結果
			Birthday,	//!<	誕生日
			ArcanaAttr, //!<	アルカナカード属性
			ArcanaCommon, //!<	アルカナ登録
			ArcanaCard,	//!<	アルカナカード
			ArcanaCardMono, //!<	アルカナカードモノクロ
			Divination, //!<	予言祭
			NoticeInfo, //!<	お知らせ
			Battle, //!<	バトルカット
			BattleEnd, //!<	バトル終了
			BattleStart, //!<	バトル開始
		} // enum TextureType

		/// <summary>
		/// Must hold one material per TextureType value, in enum order, because every lookup
		/// indexes it with the cast enum value; a shorter list throws on access.
		/// </summary>
		[SerializeField] private List<Material> materials = new List<Material>();

		//! @brief	テクスチャの読み込み
		public IEnumerator LoadTexture(TextureType type)
		{
			string file_name = GetFileName(type);
			if (!string.IsNullOrEmpty(file_name))
			{
				// テクスチャを生成して貼る
				Texture2D tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				// The image bytes are read from load_files only after this coroutine finishes,
				// since the binder loads the file during it.
				yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
				tex.LoadImage(GameSystem.binder.load_files[file_name]);
				tex.wrapMode = TextureWrapMode.Clamp;
				tex.name = file_name;
				tex.Apply(false);
				this.materials[(int)type].mainTexture = tex;
				// テクスチャの読み込み終了
				GameSystem.binder.RemoveFile(file_name);
				GameSystem.ui_root.GetComponent<UIPanel>().Refresh();
			}
			else
			{
				yield return true;
			}
		} // IEnumerator LoadTexture()

		public void DestroyTexture(TextureType type)
		{
			DestroyTexture((int)type);
		} // void DestroyTexture()

		public void DestroyTexture(int type)
		{
			// Empty slots are skipped.
			if (this.materials[type].mainTexture != null)
			{
				UnityEngine.Object.Destroy(this.materials[type].mainTexture);
			}
		} // void DestroyTexture()

		public void DestroyAllTexture()
		{
			for (int i = 0; i < this.materials.Count; ++i)
			{
				DestroyTexture(i);
			}
		} // void DestroyAllTexture()

		private string GetFileName(TextureType type)
		{
			// An already loaded slot yields an empty name, which LoadTexture treats as nothing to
			// load.
			if (this.materials[(int)type].mainTexture != null)
			{
				return string.Empty;
			}

			string name;
			switch (type)
			{
			case TextureType.Shop:          name = "AMETHYST_BUY"; break;
			case TextureType.Number:        name = "NUMBER"; break;
			case TextureType.Header:        name = "HEADER"; break;
			case TextureType.DailyPrint:    name = "DAILYPRINT"; break;
			case TextureType.Birthday:      name = "BIRTHDAY"; break;
			case TextureType.ArcanaAttr:    name = "ARCANA_ATTR"; break;
			case TextureType.ArcanaCommon:  name = "ARCANA_COMMON"; break;
			case TextureType.ArcanaCard:
				// ArcanaCard and ArcanaCardMono load the same file. If the partner slot already
				// holds it, the texture is shared instead of loaded again; for example, loading
				// ArcanaCardMono after ArcanaCard copies ArcanaCard's texture.
				if (this.materials[(int)TextureType.ArcanaCardMono].mainTexture == null)
				{
					name = "ARCANA_CARD";
				}
				else
				{
					this.materials[(int)TextureType.ArcanaCard].mainTexture = this.materials[(int)TextureType.ArcanaCardMono].mainTexture;
					return string.Empty;
				}
				break;
			case TextureType.ArcanaCardMono:
				if (this.materials[(int)TextureType.ArcanaCard].mainTexture == null)
				{
					name = "ARCANA_CARD";
				}
				else
				{
					this.materials[(int)TextureType.ArcanaCardMono].mainTexture = this.materials[(int)TextureType.ArcanaCard].mainTexture;
					return string.Empty;
				}
				break;
			case TextureType.Divination:    name = "DIVINATION"; break;
			case TextureType.NoticeInfo:    name = "NOTICEINFO"; break;
			case TextureType.Battle:        name = "BATTLE_COMMON"; break;
			case TextureType.BattleEnd:     name = "BATTLE_END"; break;
			case TextureType.BattleStart:   name = "BATTLE_START"; break;
			default: Debug.LogError("none type"); return string.Empty;
			}
			
			// Maps the key name to the actual file name through TextureList.
			return TextureList.GetFileName(name);
		} // string GetFileName()
	} // class AtlasController
} // namespace Academy
