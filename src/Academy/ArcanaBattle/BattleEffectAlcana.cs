/*
 * Card-shaped battle effect built on ArcanaButton: after its texture loads it hides itself, and
 * SetDieMode shows or hides a darkened defeated card at a given position. Play grows the card and
 * fades it out through iTween, and FadeOut fades it over about two seconds. Play's iTween
 * callbacks reach AlphaUpdate and End by method name, so renaming either breaks the effect.
 * Position, scale and activation go through the cached this_object and this_transform.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.Arcana;

namespace Academy.ArcanaBattle
{
    [AddComponentMenu("ArcanaBattle/BattleEffectAlcana")]
	public class BattleEffectAlcana : ArcanaButton
	{
		#region Serialized Field
		[SerializeField]
		private AnimatedAlpha alpha_;
		#endregion
		
		#region Filed

		private GameObject this_object_;

		private Transform this_transform_;

		/// <summary>
		/// True after SetDieMode(true, ...) until a later SetDieMode(false, ...).
		/// </summary>
		private bool is_set_die_ = false;

		/// <summary>
		/// Card sprites recoloured by SetDieMode; they are filled from card.GetSprites() only when
		/// is_card is true, and otherwise the previous list is reused.
		/// </summary>
		private List<UISprite> sprites = new List<UISprite>();
		#endregion

		#region Property
		public bool is_set_die
		{
			get
			{
				return is_set_die_;
			}
		}

		public UITexture arcana_texture
		{
			get;
			set;
		}

		public override void TextureLoadEnd()
		{
			base.TextureLoadEnd();
			// Starts inactive once the texture is ready, so a later Play or SetDieMode(true, ...)
			// call is what shows it.
			this.this_object.SetActive( false );
		}

		public void SetAlpha( float value )
		{
			alpha_.alpha = value;
		}

		/// <summary>
		/// 直接GameObjectを取得する為の専用Property
		/// </summary>
		/// <value>The object.</value>
		public GameObject this_object
		{
			get
			{
				// Fetched once and cached, then cleared again in OnDestroy.
				if( this_object_ == null )
				{
					this_object_ = this.gameObject;
				}
				
				return this_object_;
			}
		}
		/// <summary>
		/// 遅延を軽減する為のTransformProperty
		/// </summary>
		/// <value>The transform.</value>
		public Transform this_transform
		{
			get
			{
				if( this_transform_ == null )
				{
					this_transform_ = this.transform;
				}
				
				return this_transform_;
			}
		}
		#endregion
		
		#region Public Function

		public void SetDieMode(bool die, Vector3 pos, bool is_card = true)
		{
			// Falls back to the base texture_ when no arcana_texture has been assigned.
			if(arcana_texture == null)
			{
				arcana_texture = this.texture_;
			}

			if(is_card)
			{
				sprites = this.card.GetSprites();
			}

			is_set_die_ = die;
			if(die)
			{
				// Defeated mode stops running tweens, blackens the texture, sets alpha 0.5,
				// disables this component and hides the card sprites by clearing their colour; the
				// other branch restores white, alpha 0 and an inactive object.
				iTween.Stop(this_object);

				arcana_texture.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
				alpha_.alpha = 0.5f;

				this_transform.localScale = Vector3.one;

				this.enabled = false;
				this_object.SetActive( true );

				for(int i = 0; i < sprites.Count; i++)
				{
					sprites[i].color = Color.clear;
				}
			}
			else
			{
				arcana_texture.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				alpha_.alpha = 0.0f;
				
				this_transform.localScale = Vector3.one;

				this.enabled = true;
				this_object.SetActive( false );

				for(int i = 0; i < sprites.Count; i++)
				{
					sprites[i].color = Color.white;
				}
			}
			// Both modes move the object to pos in world space.
			this_transform.position = pos;
		}

		public void Play( float time, float to_scale, float delay = 0.01f )
		{
			this_object.SetActive(true);

			// 初期化しちゃわないと意味不明
			alpha_.alpha = 1.0f;
			// Alpha and scale are reset first, so a Play started during another effect begins from
			// a full, unscaled card.
			this_transform.localScale = Vector3.one;

			// 拡大
			Hashtable scale_hash = new Hashtable();
			scale_hash.Add("x", to_scale);
			scale_hash.Add("y", to_scale);
			scale_hash.Add("delay", delay);
			scale_hash.Add("time", time);
			scale_hash.Add("islocal", true);
			scale_hash.Add("easetype", iTween.EaseType.easeOutQuad);
			// Grows the local x and y scale to to_scale with an ease-out curve over time seconds
			// after delay.
			iTween.ScaleTo(this_object, scale_hash);

			scale_hash.Clear();
			// 消える
			scale_hash.Add("from", 0);
			scale_hash.Add("to", 1);
			scale_hash.Add("delay", delay);
			scale_hash.Add("time", time);
			scale_hash.Add("onupdate", "AlphaUpdate");
			scale_hash.Add("oncomplete", "End" );
			// ValueTo drives a value from 0 to 1 over the same time and delay, calling AlphaUpdate
			// each step so alpha goes from 1 to 0, then calls End.
			iTween.ValueTo(this_object, scale_hash);
		}

		/// <summary>
		/// Alpha0.0までα値を下げる
		/// </summary>
		public IEnumerator FadeOut()
		{
			// アルカナの暗転
		    arcana_texture.color = new Color( 0.5f, 0.5f, 0.5f, 1.0f );

			float time_alpha = 0.0f;
			// Alpha変数
			float default_alpha = alpha_.alpha;
			while(alpha_ != null && alpha_.alpha > 0.0f)
			{
				// Time.deltaTimeが2.0秒で消えるよう変化させる
				time_alpha += Time.deltaTime / 2.0f;

				// Alpha is 1 minus the square of elapsed seconds divided by 2, so it is 0.75 after
				// 1 second and reaches 0 at 2 seconds; the loop also ends once alpha_ is null
				// after OnDestroy.
				alpha_.alpha = 1.0f - time_alpha * time_alpha;

				yield return true;
			}
		}
		#endregion
		
		#region Private Function
		
		/// <summary>
		/// ITween用終了ステート
		/// </summary>
		private void End()
		{
			// Runs when the fade tween completes: the object is deactivated and its scale reset
			// for the next Play.
			this.gameObject.SetActive( false );
			this_transform.localScale = Vector3.one;
			iTween.Stop( this.gameObject );
		}

		/// <param name="time">Time.</param>
		private void AlphaUpdate( float time )
		{
			alpha_.alpha = 1.0f - time;
		}
		#endregion

        #region OnDestroy
        /// <summary>
        /// 破棄直前の呼び出し処理
        /// </summary>
        public override void OnDestroy()
        {
            this.StopCoroutine("FadeOut");
            base.OnDestroy();

		    alpha_ = null;

            this_object_ = null;
            this_transform_ = null;

			sprites.Clear();
        }
        #endregion
	}
}
