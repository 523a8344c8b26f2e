/*
 * Shows one story picture as an NGUI UITexture inside a clipping UIPanel. Initialize must be
 * called first; the texture load waits until it has set the manager and game object. Loading
 * replaces and destroys the old texture, sizes the widget and sets a full clip if none is set.
 * alpha_ keeps the base alpha that every fade value multiplies, and Fade runs an iTween value
 * tween through OnFade and OnCompleteFade, or jumps to the end while skipping.
 */
using System;
using UnityEngine;
using System.Collections;
using Academy.Story.BaseClass;

namespace Academy
{
	namespace Story
	{
		public class AdvPictureObject : MonoBehaviour
		{
			const string resouces_picture_path_ = "story/picture/{0:00}.png";
			[SerializeField]
			protected UIPanel panel_ = null;
			[SerializeField]
            protected UITexture 	texture_ = null;
			StoryManagerBase manager_ = null;
			GameObject gameobject_ = null;
			/// <summary>
			/// A sentinel meaning "no clip set"; SetClipRect stores it without changing the panel.
			/// </summary>
			readonly Rect invalid_rect_ = new Rect(-1f, -1f, -1f, -1f);
			Rect clipping_rect_;
			bool exist_texture_ = false;
			
			bool is_fading_		= false;
			float alpha_ = 0;
			
			/// <summary>
			/// ロード中か
			/// </summary>
			public bool is_loading
			{
				get { return exist_texture_ == false; }
			}
			
			public bool is_fading
			{
				get { return is_fading_; }
			}
			
			public void LoadTexture(string filename, int index)
			{
				StartCoroutine(LoadTextureCoroutine(filename, index));
			}

			private IEnumerator LoadTextureCoroutine(string filename, int index)
			{
				exist_texture_ = false;
				while (this.gameobject_ == null) yield return 0;
				// The caller's index becomes the widget depth, which sets draw order among
				// pictures.
				texture_.depth = index;
				var dir  = CRI.BindModule.installTargetPath;
				var file = string.Format(resouces_picture_path_, filename); 
				this.manager_.LoadEncryptTextureData(dir, file, OnLoadCompletedTexture);
			}
			
			/// <summary>
			/// 読み込み完了処理  
			/// </summary>
			/// <param name="texture"></param>
			private void OnLoadCompletedTexture(string path, Texture texture)
			{
				DestroyResouce();
				this.texture_.mainTexture = texture;
				texture_.width = texture.width;
				texture_.height = texture.height;
				// A full-size clip is applied only if no clip was set, so an earlier SetClipRect
				// call is kept.
				if (this.clipping_rect_ == invalid_rect_)
				{
					SetClipRect(new Rect(0f, 0f, texture.width, texture.height));
				}
				this.alpha_ = texture_.alpha;
				this.exist_texture_ = true;
			}
			
			/// <summary>
			/// 非表示設定
			/// </summary>
			public void SetVisible(bool visible)
			{
				this.texture_.gameObject.SetActive(visible);
			}
			
			/// <summary>
			/// カラー設定
			/// </summary>
			/// <param name="color"></param>
			public void SetColor(Color color)
			{
				float temp_alpha = this.texture_.alpha;
				this.texture_.color = color;
				this.texture_.alpha = temp_alpha;
			}
			
			/// <summary>
			/// アルファ設定
			/// </summary>
			/// <param name="alpha"></param>
			public void SetAlpha(float alpha)
			{
				this.texture_.alpha = alpha;
				this.alpha_ = alpha;
			}
			
			/// <summary>
			/// クリッピング設定
			/// </summary>
			/// <param name="rect"></param>
			public void SetClipRect(Rect rect)
			{
				if (rect != invalid_rect_)
				{
					var width  = this.texture_.width;
					var height = this.texture_.height;

					var offset = Vector2.zero;
					// Turns a top-left rect into a centered panel offset; a 400x300 texture
					// clipped to (50,20,200,100) gives x -50 and y 80.
					offset.x = (width - rect.width)/-2f + rect.x;
					offset.y = (height - rect.height)/2f - rect.y;
					panel_.clipOffset = offset;

					var cr = panel_.baseClipRegion;
					cr.z = rect.width;
					cr.w = rect.height;
					panel_.baseClipRegion = cr;
				}
				this.clipping_rect_ = rect;
			}

			public void ResetClipRect()
			{
				if (this.texture_.mainTexture != null)
				{
					SetClipRect(new Rect(0f, 0f, this.texture_.width, this.texture_.height));
				}
				else
				{
					SetClipRect(invalid_rect_);
				}
			}

			/// <summary>
			/// フェード設定
			/// </summary>
			/// <param name="from_alpha"></param>
			/// <param name="to_alpha"></param>
			/// <param name="fade_time"></param>
			public void Fade(float from_alpha , float to_alpha , float fade_time)
			{
				if (!this.manager_.is_continue_skipping)
				{
					this.is_fading_ = true;
					// If a tween is running, the fade starts from the current alpha so the change
					// does not jump.
					from_alpha = iTween.Count(this.gameobject_) <= 0 ? from_alpha : this.texture_.alpha;
					iTween.Stop(this.gameobject_);
					if (to_alpha > 0f)
					{
						SetVisible(true);
					}
					// Every fade value multiplies the base alpha_, so a fade to 1 returns to the
					// alpha set by SetAlpha.
					this.texture_.alpha = this.alpha_ * from_alpha;
					Hashtable table = new Hashtable();
					table.Add("from", from_alpha);
					table.Add("to", to_alpha);
					table.Add("time", fade_time);
					table.Add("onupdate", "OnFade");
					table.Add("oncomplete", "OnCompleteFade");
					iTween.ValueTo(this.gameobject_, table);
				}
				else
				{
					// While skipping, the final alpha is applied at once and the fade flag is
					// cleared.
					iTween.Stop(this.gameobject_);
					OnFade(to_alpha);
					OnCompleteFade();
				}
			}
			
			void OnFade(float value)
			{
				this.texture_.alpha = this.alpha_ * value;
			}
			
			void OnCompleteFade()
			{
				this.is_fading_ = false;
			}

			public void Initialize(StoryPictureManager pic_manager,StoryManagerBase scene_manager)
			{
				this.manager_		= scene_manager;
				this.gameobject_	= this.gameObject;
				ResetClipRect();
				this.is_fading_ 	= false;
			}

			void OnDestroy()
			{
				DestroyResouce();
				this.panel_ = null;
				this.texture_ = null;
				this.manager_ = null;
				this.gameobject_ = null;
			}

			void DestroyResouce()
			{
				if (this.texture_.mainTexture != null)
				{
					// The previous texture is destroyed whenever it is replaced or this object is
					// destroyed.
					Destroy(this.texture_.mainTexture);
					this.texture_.mainTexture = null;
				}
			}
		}
	}
}
