/*
 * Shows one arcana card on screen: its image, the background, frame, rank and weekday sprites, an
 * optional level badge and an optional weekday effect. Each public entry point picks which
 * ArcanaData sets the decorations and which one sets the image. SetFlame fills the decorations at
 * once, and the image loads later in the LoadTexture coroutine. Loads can overlap, so
 * load_request_ lets only the newest one apply its result. The card owns the Texture2D it makes
 * from the loaded file and destroys it on reload, on ReverseArcanaCard and in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Academy {
	namespace Arcana {
		public class ArcanaCard : MonoBehaviour {

			[SerializeField]
			protected UITexture	arcana_tex_ = null;
			public UITexture arcana_tex { get { return arcana_tex_; } }

			[SerializeField]
			protected UISprite bg_sprite_ = null;

			[SerializeField]
			protected UISprite frame_sprite_ = null;

			[SerializeField]
			protected UISprite rank_sprite_ = null;

			[SerializeField]
			protected UISprite week_sprite_ = null;

			[SerializeField]
			protected GameObject lv_obj_ = null;

			[SerializeField]
			protected Common.SpriteNumber lv_number_ = null;

			[SerializeField]
			protected GameObject week_effect_ = null;

			private const string bg_name_ = "arcana_cardbg_";
			private const string frame_name_ = "arcana_cardf_";
			private const string rank_name_ = "card_rank_";
			private const string week_name_ = "week_";
			
			/// <summary>
			/// The only texture this card creates and must destroy. Its name also serves as a cache
			/// key, so asking again for the image already shown loads nothing.
			/// </summary>
			protected Texture2D load_texture_ = null;

			private float? lv_base_x_ = null;

			/// <summary>
			/// Goes up by one with each LoadTexture call. A load whose number no longer matches has
			/// been replaced by a newer one and drops its result.
			/// </summary>
			private int load_request_ = 0;

			public void PossessionArcanaCard(int arcana_id) {
				
				// Uses the suit's entry in arcana_list, not the data stored under arcana_id
				// itself.
				ArcanaData arcana_data = GameSystem.arcana_manager.arcana_list[GameSystem.arcana_manager.GetSuit(arcana_id)];

				PossessionArcanaCard(arcana_data);
			}

			public void PossessionArcanaCard(ArcanaData arcana_data) {
				SetFlame(arcana_data);
				SetActiveWeekEffect(true, arcana_data);
				// Runs on the scene controller rather than on this card, so the load keeps going
				// even if the card is disabled or destroyed.
				GameSystem.scene_controller.StartCoroutine(LoadTexture(arcana_data, false));
            }

			public void LockArcanaCard(int lock_arcana_id) {
				
				ArcanaData lock_arcana_data = GameSystem.arcana_manager.GetArcanaData(lock_arcana_id);	
				ArcanaData default_arcana_data = GameSystem.arcana_manager.arcana_list[GameSystem.arcana_manager.GetSuit(lock_arcana_id)];
				
				// Frame, level and weekday come from the suit's default entry, but the image comes
				// from lock_arcana_id's own data.
				SetFlame(default_arcana_data);
				SetActiveWeekEffect(true, default_arcana_data);

				GameSystem.scene_controller.StartCoroutine(LoadTexture(lock_arcana_data, true));
			}

			public void ViewArcanaCard(int arcana_id) {
				
				ArcanaData arcana_data = GameSystem.arcana_manager.GetArcanaData(arcana_id);

				SetFlame(arcana_data);
				SetActiveWeekEffect(true, arcana_data);

				GameSystem.scene_controller.StartCoroutine(LoadTexture(arcana_data, true));
			}

			public void SetArcanaCard(ArcanaData arcana_data) {

				if(arcana_data == null) {
					ReverseArcanaCard();
				}
				else {
					SetFlame(arcana_data);
					SetActiveWeekEffect(true, arcana_data);

					if(arcana_data.dispRank > 0) {
						// The image id is built from the dispRank of the suit's arcana_list entry,
						// not from arcana_data. For example, if that entry's dispRank is 3, the
						// image is card 2 of the suit, while the frame still shows arcana_data.
						int arcana_id = GameSystem.arcana_manager.GetID(arcana_data.suit, GameSystem.arcana_manager.arcana_list[arcana_data.suit].dispRank-1);
						ArcanaData lock_arcana_data = GameSystem.arcana_manager.GetArcanaData(arcana_id);
					
						GameSystem.scene_controller.StartCoroutine(LoadTexture(lock_arcana_data, true));
					}
					else {
						GameSystem.scene_controller.StartCoroutine(LoadTexture(arcana_data, true));
					}
				}
			}
			
			public void ReverseArcanaCard() {

				DestroyTexture();
				// Shows the card back and hides every decoration, including the weekday effect.
				arcana_tex_.mainTexture = GameSystem.arcana_manager.GetCardDefaultTexture();

				bg_sprite_.gameObject.SetActive(false);
				frame_sprite_.gameObject.SetActive(false);
				rank_sprite_.gameObject.SetActive(false);
				week_sprite_.gameObject.SetActive(false);

				if(lv_obj_ != null){ 
					lv_obj_.SetActive(false);
				}

				SetActiveWeekEffect(false, null);
			}

			public void DestroyTexture() {
				
				if(load_texture_ != null) {
					Destroy(load_texture_);
					load_texture_ = null;
				}
			}

			public List<UISprite> GetSprites() {
				
				// Always four entries in this fixed order. After OnDestroy they are null.
				List<UISprite> sprites_ = new List<UISprite>();
				
				sprites_.Add(bg_sprite_);
				sprites_.Add(frame_sprite_);
				sprites_.Add(rank_sprite_);
				sprites_.Add(week_sprite_);
				
				return sprites_;
			}

			public void SetActiveWeekEffect(bool active, ArcanaData arcana) {

				if(week_effect_ == null) {
					return;
				}

				if(active && arcana != null) {
					// DayOfWeek counts Sunday as 0 through Saturday as 6, read from the local
					// clock. The check runs only when this is called, so the effect does not
					// change by itself at midnight.
					week_effect_.SetActive(arcana.week_type == (int)DateTime.Now.DayOfWeek);
				}
				else {
					week_effect_.SetActive(false);
				}
			}

			public void ArcanaTextureAlpha(float alpha) {
				// Only the card image fades. The frame sprites keep their own alpha.
				arcana_tex_.alpha = alpha;
			}

			private void SetFlame(ArcanaData arcana_data) {
				// Sprites hidden by ReverseArcanaCard are shown again here.
				bg_sprite_.gameObject.SetActive(true);
				frame_sprite_.gameObject.SetActive(true);
				rank_sprite_.gameObject.SetActive(true);
				week_sprite_.gameObject.SetActive(true);

				if(GameSystem.arcana_manager.IsSPArcana(arcana_data.rank)) {
					//SPはBGとフレームを特別なものにする
					bg_sprite_.spriteName = string.Format("{0}{1,0:D2}", bg_name_, 3);
					frame_sprite_.spriteName = string.Format("{0}{1,0:D2}", frame_name_, 3);
					//SPの表示ランク
					rank_sprite_.spriteName = string.Format("{0}{1,0:D2}", rank_name_, 9);
				}
				else {
					bg_sprite_.spriteName = string.Format("{0}{1,0:D2}", bg_name_, arcana_data.rank);
					frame_sprite_.spriteName = string.Format("{0}{1,0:D2}", frame_name_, arcana_data.rank);
					rank_sprite_.spriteName = string.Format("{0}{1,0:D2}", rank_name_, arcana_data.rank);
				}

				week_sprite_.spriteName = string.Format("{0}{1,0:D2}", week_name_, arcana_data.week_type);
				
				if(lv_obj_ != null) {
					lv_obj_.SetActive(true);
					lv_number_.SetNum(arcana_data.level);
					// One less than the digit count: level 7 gives 0, and level 45 gives 1.
					int ketai = arcana_data.level.ToString().Length - 1;
					Vector3 vector = lv_obj_.transform.localPosition;
					if(lv_base_x_ == null) {
						lv_base_x_ = vector.x;
					}
					// Shifts the level badge left 10 units per extra digit, e.g. level 123 has 3
					// digits, so x moves by -20. The shift is measured from the badge's original
					// position, so repeated calls give the same result.
					vector.x = lv_base_x_.Value - (ketai * 10);
					lv_obj_.transform.localPosition = vector;
				}
			}


			private IEnumerator LoadTexture(ArcanaData arcana_data, bool lock_arcana) {

				string name = GameSystem.arcana_manager.GetArcanaCardSpriteName(arcana_data.id);
				string sprite_name = "ArcanaBookCard " + name;
				// Counted before the cache check, so even a cache hit replaces any load still
				// running.
				int request = ++load_request_;

				//テスクチャ未ロードまたは違うテクスチャのとき
				if(load_texture_ == null || !string.Equals(load_texture_.name, sprite_name)) {

					//タロット非表示
					arcana_tex_.gameObject.SetActive(false);

					//テクスチャ削除
					DestroyTexture();

					// Waits until the binder has finished. A successful load leaves the bytes in
					// load_files under name.
					yield return GameSystem.scene_controller.StartCoroutine(GameSystem.binder.LoadFile(GameSystem.scene_controller, name));

					if(!GameSystem.binder.load_files.ContainsKey(name)) {
						Debug.LogError(string.Format("Failed to load file({0})", name));
						// The image stays hidden, because it was hidden before the load began.
						yield break;
					}

					// A newer load takes over and removes its own file, which may be this one. A card
					// destroyed meanwhile shows nothing, and its file is removed here.
					if(request != load_request_) {
						yield break;
					}
					if(arcana_tex_ == null) {
						GameSystem.binder.RemoveFile(name);
						yield break;
					}

					// タロットの画像作成
					load_texture_ = new Texture2D(0, 0, TextureFormat.ARGB32, false);
					load_texture_.name = sprite_name;
					load_texture_.LoadImage(GameSystem.binder.load_files[name]);
					load_texture_.Apply(true, true);//読み取り不能と急速実行中のメモリを解放

					//タロットにテクスチャを設定
					arcana_tex_.mainTexture = load_texture_;

					//タロット再表示
					arcana_tex_.gameObject.SetActive(true);

					//ファイル破棄
					GameSystem.binder.RemoveFile(name);
				}
				else {
					// The right texture is already shown, so only one frame passes.
					yield return null;
				}
			}

			/// <summary>
			/// LoadTexture can outlive this component. Setting arcana_tex_ to null below is what
			/// makes a pending load stop at its null check and remove its file.
			/// </summary>
			public void OnDestroy() {
				DestroyTexture();
				//テクスチャの参照を切る(Resourcesなどから取るのでDestroyする必要なし)
				arcana_tex_ = null;
				bg_sprite_ = null;
				frame_sprite_ = null;
				rank_sprite_ = null;
				week_sprite_ = null;
				lv_obj_ = null;
				lv_number_ = null;
			}
		}
	}
}
