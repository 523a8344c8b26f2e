/*
 * Shows one story background texture and animates it. LoadTexture asks the story manager for an
 * encrypted image, and OnLoadCompletedTexture swaps it in; background_id_ holds -1 in between, so
 * is_loading reports the wait. FadeIn and FadeOut tween the texture alpha through iTween, and
 * Shake tweens the texture's own GameObject. Each of these sets a flag that its completion
 * callback clears. When the manager is continue-skipping, the end state is applied at once and the
 * flag clears immediately.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

namespace Academy.Story
{
	public class AdvBackground : MonoBehaviour
	{
		[SerializeField] private UITexture					texture_;
		[SerializeField] private BaseClass.StoryManagerBase manager_;

		private const int		invalid_id_							= -1;
		/// <summary>
		/// With id 7, the {0:00} format gives story_bg_07.png; regex_bg_id_ later reads these
		/// digits back from the loaded path.
		/// </summary>
		private const string	resouces_background_path_ = "story/background/story_bg_{0:00}.png";

		private Regex			regex_bg_id_				= new Regex("story_bg_(?<id>\\d+)");
		private bool			is_fading_					= false;
		private bool			is_shaking_					= false;
		private int				background_id_;
		private GameObject		texture_gameobject_			= null;

		public bool				is_loading					{ get { return background_id_ == invalid_id_; } }
		public bool				is_shaking					{ get { return is_shaking_; } }
		public bool				is_fading					{ get { return is_fading_; } }
		

		public void LoadTexture(int id)
		{
			// Asking again for the id already shown does nothing. Any other id marks the component
			// as loading until the callback runs.
			if (background_id_ != id)
			{
				background_id_ = invalid_id_;

				string installTablePath	= CRI.BindModule.installTargetPath;
				string path = string.Format(resouces_background_path_, id);
				manager_.LoadEncryptTextureData(installTablePath, path, OnLoadCompletedTexture);
			}
		}

		private void OnLoadCompletedTexture(string path, Texture texture)
		{
			// The old texture is destroyed before the new one is assigned, so a load does not keep
			// the previous texture alive.
			DestroyResouce();

			texture_.mainTexture	= texture;
			texture_.height			= texture.height;

			// The id comes from the returned path, not from the request:
			// story/background/story_bg_07.png yields the group "07" and so 7, which ends
			// is_loading.
			background_id_	= int.Parse(regex_bg_id_.Match(path).Groups["id"].Value);
		}

		public void SetVisible(bool visible)
		{
			texture_gameobject_.SetActive(visible);
		}

		public void FadeIn()
		{
			if (manager_.is_continue_skipping == false)
			{
				is_fading_ = true;
				// Stopping every tween on this object first keeps an earlier fade from writing
				// alpha alongside the new one. Starting from the current alpha lets a reversed
				// fade continue smoothly over the same 0.8 seconds.
				iTween.Stop(gameObject);
				
				var ht = new Hashtable ();
				ht.Add ("from",			texture_.alpha);
				ht.Add ("to",			1.0f);
				ht.Add ("time",			0.8f);
				ht.Add ("onupdate",		"OnFade");
				ht.Add ("oncomplete",	"OnCompleteFade");

				iTween.ValueTo (gameObject, ht);
			}
			else
			{
				OnFade(1.0f);
				OnCompleteFade();
			}
		}

		public void FadeOut()
		{
			if (manager_.is_continue_skipping == false)
			{
				is_fading_ = true;
				iTween.Stop(gameObject);

				var ht = new Hashtable ();
				ht.Add ("from",			texture_.alpha);
				ht.Add ("to",			0.0f);
				ht.Add ("time",			0.8f);
				ht.Add ("onupdate",		"OnFade");
				ht.Add ("oncomplete",	"OnCompleteFade");
				
				iTween.ValueTo (gameObject, ht);
			}
			else
			{
				OnFade(0.0f);
				OnCompleteFade();
			}
		}
		
		private void OnFade(float value)
		{
			texture_.alpha = value;
		}

		private void OnCompleteFade()
		{
			is_fading_ = false;
		}

		public void Shake(int shake_type, float shake_power, float shake_time)
		{
			if (manager_.is_continue_skipping == false)
			{
				if (shake_type == 0)
				{
					return;
				}

				is_shaking_ = true;
				iTween.Stop(texture_gameobject_);

				var ht = new Hashtable();
				switch (shake_type)
				{
					//上下
					case 1:	ht.Add ("y",	shake_power);
							break;

					//左右
					case 2: ht.Add ("x",	shake_power);
							break;
					
					//上下左右
					case 3:	ht.Add ("x",	shake_power);
							ht.Add ("y",	shake_power);
							break;
				}

				ht.Add ("time",				shake_time);
				ht.Add ("islocal",			true);
				ht.Add ("oncomplete",		"OnEndShake");
				// The shake moves the texture's GameObject, but oncompletetarget sends OnEndShake
				// back to this component, where the flag lives.
				ht.Add ("oncompletetarget",	gameObject);
				ht.Add ("looptype",			iTween.LoopType.none);

				iTween.ShakePosition (texture_gameobject_, ht);
			}
			else
			{
				OnEndShake();
			}
		}

		private void OnEndShake()
		{
			is_shaking_ = false;
		}

		void Start()
		{
			// texture_gameobject_ is set only here, so SetVisible and Shake must be called after
			// Start.
			background_id_			= invalid_id_;
			texture_gameobject_		= texture_.gameObject;
			is_fading_				= false;
			is_shaking_				= false;
		}

		void OnDestroy()
		{
			DestroyResouce();
			texture_				= null;
			manager_				= null;
			texture_gameobject_		= null;
		}
		
		private void DestroyResouce()
		{
			if (texture_.mainTexture != null)
			{
				UnityEngine.GameObject.Destroy(texture_.mainTexture);
				texture_.mainTexture = null;
			}
		}
	}
}
