/*
 * Loads a banner image from the CDN path through a binder into a texture made in Awake; Apply then
 * uploads it and shows it on the UITexture. With load_on_start_ set, Start does both for the
 * serialized file name.
 */
using UnityEngine;
using System.Collections;
using System;
using CRI;

namespace Academy.Common
{
	public class BannerLoadObject : MonoBehaviour 
	{
		[SerializeField] private bool	load_on_start_ = false;
		[SerializeField] private string file_name_;
		private IEnumerator	enumerator_;
		private Texture2D	texture_;

		public UITexture		ui_texture { get; set; }
		public BindModule		binder { get; set; }
		
		public IEnumerator LoadBannerTexture( string in_file_name, Action action )
		{
			yield return StartCoroutine( LoadBannerTexture( GameSystem.binder, in_file_name, action ) );
		}
		
		public IEnumerator LoadBannerTexture( BindModule in_binder, string in_file_name, Action action )
		{
			binder	   = in_binder;
			file_name_ = in_file_name;
			// The texture stays hidden until Apply sets alpha back to 1.
			ui_texture.alpha = 0;

			string l_full_file_name = GameConfig.CDNServerPath + file_name_;
			yield return StartCoroutine(binder.LoadFile(GameSystem.instance,l_full_file_name));
			
			// LoadImage resizes the 1x1 texture from Awake to the decoded image, and the binder's
			// copy of the bytes is then removed.
			texture_.LoadImage( binder.load_files[l_full_file_name] );
			binder.RemoveFile( l_full_file_name );

			action.Invoke();
		}
		
		public void Apply()
		{
			texture_.Apply();
			ui_texture.mainTexture = texture_;
			ui_texture.MakePixelPerfect();
			ui_texture.alpha = 1;
		}
		
		void Awake()
		{
			texture_ = new Texture2D(1,1,TextureFormat.ARGB32,false);
			ui_texture = GetComponent<UITexture>();
		}

		void OnDestroy()
		{
			Destroy( texture_ );
		}
		
		void Start()
		{
			if( load_on_start_ == true )
			{
				StartCoroutine( LoadBannerTexture(file_name_, Apply ) );
			}
		}
	}
}
