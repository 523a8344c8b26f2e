/*
 * Sets up one icon in the major arcana list: it picks the suit and frame sprites for the icon
 * style, shows or hides the NEW mark, and loads the card image from the binder into a texture it
 * owns. Empty slots and minor arcana ids get no frame, no NEW mark and no image.
 */
using UnityEngine;
using Academy.Arcana;
using API;

namespace Academy.ArcanaBook
{
	/// <summary>
	/// 大アルカナ画面リストのアイコン.
	/// </summary>
	public class MajorArcanaIcon : MonoBehaviour
	{
		[SerializeField] UITexture arcana_tex_;
		[SerializeField] UISprite arcana_suit_sprite_;
		[SerializeField] UISprite arcana_frame_;
		[SerializeField] GameObject new_obj_;
		private Texture2D load_texture_;

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="arcana_data">アルカナデータ.</param>
		/// <param name="suit_num">スートナンバー.</param>
		/// <param name="type">種類.</param>
		public void Initialize(BigArcanaData arcana_data, int suit_num, int type)
		{
			// For style 0 the suit sprite is "suit_a_" plus the suit number padded to two digits,
			// so 3 gives "suit_a_03". Style 1 uses "suit_b_", and any other style leaves both
			// sprites unchanged.
			if (type == 0) {
				arcana_suit_sprite_.spriteName = string.Format("suit_a_{0,0:D2}", suit_num);
				arcana_frame_.spriteName = "arcana_majorcardf_00";
			} else if (type == 1) {
				arcana_suit_sprite_.spriteName = string.Format("suit_b_{0,0:D2}", suit_num);
				arcana_frame_.spriteName = "arcana_majorcardf_01";
			}

			arcana_suit_sprite_.MakePixelPerfect();

			// An id of -1 marks an empty slot; such slots and minor arcana ids stop here without
			// loading a texture.
			if (arcana_data.arcanaId == -1 || GameSystem.arcana_manager.IsMinorArcana(arcana_data.arcanaId)) {
				arcana_frame_.gameObject.SetActive(false);
				new_obj_.SetActive(false);
				return;
			}

			// Only an isNew of exactly 1 shows the NEW mark.
			if (arcana_data.isNew == 1) {
				new_obj_.SetActive(true);
			} else {
				new_obj_.SetActive(false);
			}

			arcana_frame_.gameObject.SetActive(true);

			StartCoroutine(LoadTexture(arcana_data.arcanaId));
		}

		/// <summary>
		/// テクスチャのバインド.
		/// </summary>
		/// <returns>コルーチン.</returns>
		/// <param name="arcana_id">アルカナID.</param>
		private System.Collections.IEnumerator LoadTexture(int arcana_id)
		{
			string bind_name = GameSystem.arcana_manager.GetArcanaCardSpriteName(arcana_id);
			// The file load itself runs on the scene controller while this coroutine waits for it.
			yield return GameSystem.scene_controller.StartCoroutine(GameSystem.binder.LoadFile(this, bind_name));

			string name = GameSystem.arcana_manager.GetArcanaCardSpriteName(arcana_id);
			// Destroying the previous texture first means re-initializing an icon does not keep
			// the old one alive.
			DestroyTexture();
			load_texture_ = new Texture2D(0, 0, TextureFormat.ARGB32, false);
			load_texture_.name = "ArcanaBookCard " + name;

			// On a failed load the new empty texture is kept but never assigned, and the next
			// DestroyTexture releases it.
			if (GameSystem.binder.load_files.ContainsKey(name) == false) {
				Debug.LogError(string.Format("Failed to load file({0})", name));
				yield break;
			}

			load_texture_.LoadImage(GameSystem.binder.load_files[name]);

			arcana_tex_.mainTexture = load_texture_;
		}

		/// <summary>
		/// テクスチャの破棄.
		/// </summary>
		private void DestroyTexture()
		{
			// Destroys the owned texture and detaches it from the widget; this is called both
			// before each reload and on destroy.
			Destroy(load_texture_);
			arcana_tex_.mainTexture = null;
		}

		/// <summary>
		/// 破棄時に呼ばれる関数.
		/// </summary>
		private void OnDestroy()
		{
			DestroyTexture();
		}
	}
}
