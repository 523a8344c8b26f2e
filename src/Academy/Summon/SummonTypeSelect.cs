/*
 * Drives the summon type selection screen. It shows the normal summon area only when the user
 * holds summon tickets, and builds a carousel of special banners (limited, oracle, Artemis) from
 * the gacha list and the banner info. Tapping a banner passes its type as an int flag back to
 * AccountingSummonButton, which opens the matching summon popup after finding gacha data or
 * checking moon shards. Update advances the carousel every 10 seconds unless a banner is held, and
 * OnCenter keeps the description, frame, page number and index in step. Initialize must run first
 * because it sets the manager and creates the banners that later steps iterate.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using API;
using Academy.UI;
using Academy.Common;
using Academy.Popup;

namespace Academy.Summon
{
	public class SummonTypeSelect : MonoBehaviour
	{
		[SerializeField]
		NormalSummonParam normal_summon_param_ = new NormalSummonParam();

		[SerializeField]
		SpecialSummonParam special_summon_param_ = new SpecialSummonParam();

		IEnumerator download_tex_enumerator_;

		SummonManager manager_;

		/// <summary>
		/// Banner info entries of this type with a non-empty summon path are the ones used here, by
		/// three separate filters.
		/// </summary>
		const int BannerInfoTypeSummon = 5;//バナー情報::サマン

		/// <summary>
		/// toggle_count_ is the index of the centred banner, toggle_timer_ counts seconds since the
		/// last change, and toggle_flag_ is true while a banner is pressed, which pauses
		/// auto-advance.
		/// </summary>
		int toggle_count_;
		float toggle_timer_;
		bool toggle_flag_;

		/********************************
		  	PUBLIC METHODS
		********************************/
		//初期化
		public void Initialize( SummonManager manager )
		{
			// Only the first manager is kept; later calls don't replace it.
			if ( manager_ == null )
				manager_ = manager;

			transform.localScale = Vector3.one;

			// Banners must exist before SummonButtonDelegate and page_num_.Initialize, which both
			// use banner_list_.
			CreateSpBanner();

			SummonButtonDelegate();

			// Hidden when the ticket count is zero or below; OnEnable repeats this check.
			if ( GameSystem.user.item_data.summon_ticket <= 0 )
				NormalSummonActive( false );
			else
				NormalSummonActive( true );

			special_summon_param_.center_child_.onCenter = OnCenter;
			special_summon_param_.page_num_.Initialize( special_summon_param_.banner_list_.Count );
			special_summon_param_.page_num_.SetPageCountSpriteActive( false );
			special_summon_param_.page_num_.SetArrowDelegate( LeftArrowButton, RightArrowButton );

			//バナー情報のファイル整理
			SettingBannerInfo();
		}



		//大元のオブジェクト アクティブの設定
		public void TypeSelectActive( bool active )
		{
			gameObject.SetActive ( active );
		}



		//通常召喚のベースオブジェクト アクティブの設定
		public void NormalSummonActive( bool active )
		{
			normal_summon_param_.summon_base_.SetActive( active );
		}

		/// <summary>
		/// 特別召喚ボタン用処理
		/// </summary>
		void CreateSpBanner()
		{
			//期間限定召喚生成
			CreateLimitedSummonBanner();

			//神託の間召喚生成
			CreateOracleSummonBanner();

			SummonSpBanner banner = null;

			// Creation order (limited, oracle, Artemis) sets carousel order, since each banner is
			// placed at its list index. Artemis always uses id 7.
			banner = special_summon_param_.CreateSpBanner( 7, SummonSpBanner.SummonBannerType.kSummonKindArtemis );

			banner.SetSprite();
		}

		/// <summary>
		/// 神託の間召喚生成処理
		/// </summary>
		void CreateOracleSummonBanner()
		{
			SummonSpBanner banner = null;

			// Each URL query is split on '&' and '='; for example "?summon_id=2&x=1" gives
			// {summon_id: "2", x: "1"}. A banner is made for summon_id 2, or for a URL with no
			// key=value pairs, and the loop stops at the first banner created.
			List<BannerInformationData> l = GameSystem.user.banner_info.FindAll( p => p.type == BannerInfoTypeSummon && !string.IsNullOrEmpty( p.summon ) );
			foreach( var d in l )
			{
				Uri uri = new Uri( d.url );
				string[] qs = uri.Query.Replace( "?", string.Empty ).Split( new char[]{ '&' } );
				Dictionary<string, string> dic = new Dictionary<string, string>();

				foreach( string query in qs )
				{
					if( query.Contains( "=" ) )
					{
						string[] q = query.Split( new char[]{ '=' } );
						dic.Add( q[ 0 ], q[ 1 ] );
					}
				}

				int id;
				if( dic.ContainsKey( "summon_id" ) && int.TryParse( dic[ "summon_id" ], out id ) )
				{
					if( id == 2 )
					{
						banner = special_summon_param_.CreateSpBanner( id, SummonSpBanner.SummonBannerType.kSummonKindOracle );
						if( banner != null )
						{
							banner.SetTexture( d.summon, null );
							break;
						}
					}
				}
				else if( dic.Count == 0 )
				{
					banner = special_summon_param_.CreateSpBanner( 2, SummonSpBanner.SummonBannerType.kSummonKindOracle );
					if( banner != null )
					{
						banner.SetTexture( d.summon, null );
						break;
					}
				}
			}

			// Without a matching banner info, the oracle banner uses its built-in sprite instead
			// of a downloaded texture.
			if( banner == null )
			{
				banner = special_summon_param_.CreateSpBanner( 2, SummonSpBanner.SummonBannerType.kSummonKindOracle );
				if( banner != null )
				{
					banner.SetSprite();
				}
			}
		}

		/// <summary>
		/// 期間限定召喚生成
		/// </summary>
		void CreateLimitedSummonBanner()
		{
			// The first gacha with limitedGacha 1 is used. A limited banner appears only if some
			// banner info URL has a summon_id equal to that gacha's id; otherwise none is created.
			GachaListData gachaData;
			//限定召喚
			gachaData = manager_.gacha_list_api_data.gachaList.Find( p => p.limitedGacha == 1 );

			if( gachaData != null )
			{
				SummonSpBanner banner = null;

				List<BannerInformationData> list = GameSystem.user.banner_info.FindAll( p => p.type == BannerInfoTypeSummon && !string.IsNullOrEmpty( p.summon ) );
				foreach( var d in list )
				{
					Uri uri = new Uri( d.url );
					string[] qs = uri.Query.Replace( "?", string.Empty ).Split( new char[]{ '&' } );
					Dictionary<string, string> dic = new Dictionary<string, string>();

					foreach( string query in qs )
					{
						if( query.Contains( "=" ) )
						{
							string[] q = query.Split( new char[]{ '=' } );
							dic.Add( q[ 0 ], q[ 1 ] );
						}
					}

					int id;
					if( dic.ContainsKey( "summon_id" ) && int.TryParse( dic[ "summon_id" ], out id ) )
					{
						if( gachaData.id == id )
						{
							banner = special_summon_param_.CreateSpBanner( id, SummonSpBanner.SummonBannerType.kSummonKindLimited );
							if( banner != null )
							{
								banner.SetTexture( d.summon, null );
								break;
							}
						}
					}
				}
			}
		}

		//ボタンのデリゲート設定
		void SummonButtonDelegate()
		{
			normal_summon_param_.summon_button_.SetDelegate( NormarSummonButton );

			for( int i = 0; i < special_summon_param_.banner_list_.Count; i++ )
			{
				// The banner type cast to int is the flag that AccountingSummonButton casts back
				// to choose its branch.
				special_summon_param_.banner_list_[ i ].SetDelegate( ( int )special_summon_param_.banner_list_[ i ].summon_type, AccountingSummonButton );
				special_summon_param_.banner_list_[ i ].SetPressDelegate( AccountingSummonPress );
				special_summon_param_.banner_list_[ i ].SetReleaseDelegate( AccountingSummonRelease );
			}
		}





		/********************************
			PRIVATE METHODS
		********************************/

		//通常召喚ボタン順呼び出し
		void NormarSummonButton( int flag )
		{
			//マルセイユのステージ開始 召喚
			manager_.summon_marseille_popup.NormalSummonSelect();
		}

		/// <summary>
		/// 会計ボタンコールバック
		/// </summary>
		/// <param name="flag">会計の値</param>
		void AccountingSummonButton( int flag )
		{
			// Oracle uses the first gacha with rareGacha 1 and limited the first with limitedGacha
			// 1; if none is found, an error is logged and nothing opens.
			GachaListData data = null;
			switch( (SummonSpBanner.SummonBannerType)flag )
			{
			case SummonSpBanner.SummonBannerType.kSummonKindOracle:
			case SummonSpBanner.SummonBannerType.kSummonKindLimited:
				{
					switch( (SummonSpBanner.SummonBannerType)flag )
					{
					case SummonSpBanner.SummonBannerType.kSummonKindOracle:
						data = manager_.gacha_list_api_data.gachaList.Find( p => p.rareGacha == 1 );
						break;
					case SummonSpBanner.SummonBannerType.kSummonKindLimited:
						data = manager_.gacha_list_api_data.gachaList.Find( p => p.limitedGacha == 1 );
						break;
					}

					if( data == null )
					{
						Debug.LogError( "Can't find data." );
						return;
					}

					manager_.summon_marseille_popup.AccountingSummonSelect( data );
				}
				break;
			case SummonSpBanner.SummonBannerType.kSummonKindArtemis:
				if( SummonMoonShardCheck() )
				{
					manager_.summon_marseille_popup.ArtemisSummonSelect();
				}
				else
				{
					string text = GameTextBank.GameTextList.GetTable( "Summon", "ARTEMIS_TEXT_01" ).text;
					// Dims the screen behind a message popup; NonArtemisSummon removes the dimming
					// when the popup calls back.
					GameSystem.fade_controller.BackOn( FadeController.BackType.kBlack, 0, 299, 0.7f );
					//消費魂が足りない。
					GameSystem.popup_manager.SetPopup(
						(int)Academy.Popup.PopupManager.PopupID.Default
						, new Vector2( 600.0f, 300.0f )
						, true
						, false
						, text
						, null
						, null
						, null
						, true
						, 300
						, NonArtemisSummon
						, new Color()
						, new Vector3()
					);
				}
				break;
			}
		}

		/// <summary>
		/// 会計ボタン長押し処理
		/// </summary>
		void AccountingSummonPress()
		{
			// Holding a banner pauses auto-advance, and the timer starts again from 0 after
			// release.
			toggle_timer_ = 0.0f;
			toggle_flag_ = true;
		}

		/// <summary>
		/// 会計ボタン離し処理
		/// </summary>
		void AccountingSummonRelease()
		{
			toggle_flag_ = false;
		}

		/// <summary>
		/// 女神の加護召喚の確認
		/// </summary>
		void NonArtemisSummon( int flag )
		{
			GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );
		}

		/// <summary>
		/// 加護召喚確認
		/// </summary>
		/// <returns><c>true</c>, if there are enough moon shards, <c>false</c> otherwise.</returns>
		bool SummonMoonShardCheck()
		{
			// Artemis summon needs at least 12 moon shards.
			if( GameSystem.user.item_data.moon_shard >= 12 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		//センターにあったか
		void OnCenter( GameObject go )
		{
			// Limited banners reuse the oracle description but use frame 3. toggle_count_ is set
			// to the centred banner's index so the arrows and auto-advance continue from it. The
			// timer resets even when the object has no banner.
			SummonSpBanner banner = go.GetComponent<SummonSpBanner>();
			if( banner != null )
			{
				if( banner.summon_type == SummonSpBanner.SummonBannerType.kSummonKindArtemis )
				{
					special_summon_param_.descriptions_.ShowArtemisUI();
					special_summon_param_.frame_sprite_.spriteName = "summon_frame_7";
				}
				else if( banner.summon_type == SummonSpBanner.SummonBannerType.kSummonKindOracle )
				{
					//神訳のは趣が異なっている
					special_summon_param_.descriptions_.ShowOracleUI();
					special_summon_param_.frame_sprite_.spriteName = "summon_frame_2";
				}
				else
				{
					special_summon_param_.descriptions_.ShowOracleUI();
					special_summon_param_.frame_sprite_.spriteName = "summon_frame_3";
				}

				toggle_count_ = special_summon_param_.banner_list_.FindIndex( p => p == banner );
				special_summon_param_.page_num_.SetPageNum( toggle_count_, false );
			}
			toggle_timer_ = 0.0f;
		}

		//左矢印ボタン
		void LeftArrowButton( int flag )
		{
			// Unlike Update, no wrap-around is applied here, so the index must stay within
			// banner_list_.
			toggle_count_--;
			special_summon_param_.center_child_.CenterOn( special_summon_param_.banner_list_[ toggle_count_ ].transform );
		}

		//右矢印ボタン
		void RightArrowButton( int flag )
		{
			toggle_count_++;
			special_summon_param_.center_child_.CenterOn( special_summon_param_.banner_list_[ toggle_count_ ].transform );
		}

		/// <summary>
		/// バナー情報設定
		/// </summary>
		void SettingBannerInfo()
		{
			//現コンテンツのファイル名リスト
			List<string> filelist = new List<string>();

			// Builds the file names still referenced (the file part of each summon path, made
			// valid with "_"), then deletes every other file in the summon banner folder.
			List<BannerInformationData> info_list = GameSystem.user.banner_info.FindAll( p => p.type == BannerInfoTypeSummon && !string.IsNullOrEmpty( p.summon ) );

			foreach( var d in info_list )
			{
				filelist.Add( FileUtility.GetValidFileName( Path.GetFileName( d.summon ), "_" ) );
			}

			//サモン用フォルダの余分なファイルを削除
			FileUtility.DeleteFileNotInList( PathManager.BannerSummonDirPath, filelist );
		}





		/********************************
		  	UNITY EVENT
		********************************/
		void Update() 
		{
			// For example, with 3 banners at index 2, after 10 seconds the index becomes 3, which
			// is past the last index (2), so it wraps to 0.
			if( toggle_flag_ )
				return;
			
			toggle_timer_ += Time.deltaTime;
			if( toggle_timer_ >= 10.0f )
			{
				toggle_timer_ = 0.0f;
				toggle_count_++;

				if( toggle_count_ > special_summon_param_.banner_list_.Count - 1 )
					toggle_count_ = 0;

				special_summon_param_.center_child_.CenterOn( special_summon_param_.banner_list_[ toggle_count_ ].transform );
			}
		}

		//--------------------------------------------------
		void OnEnable()
		{
			// Runs each time the screen is shown: auto-advance restarts, ticket visibility is
			// refreshed, and the counters are redrawn.
			toggle_timer_ = 0.0f;
			toggle_flag_ = false;
			if( GameSystem.user.item_data.summon_ticket <= 0 )
				NormalSummonActive( false );
			else
				NormalSummonActive( true );
			special_summon_param_.descriptions_.SetSummonCounter();
			special_summon_param_.descriptions_.SetMoonShardNum();
		}

		void OnDestroy()
		{
			// Clears the button delegate and references; SpecialSummonParam.Destroy also destroys
			// the instantiated banners.
			normal_summon_param_.summon_base_ = null;
			normal_summon_param_.summon_button_.DelegateClear();
			normal_summon_param_.summon_button_ = null;
			normal_summon_param_ = null;

			special_summon_param_.Destroy();
			special_summon_param_ = null;

			download_tex_enumerator_ = null;

			manager_ = null;
		}






		//ガチャ用情報をまとめるクラス
		[System.Serializable]
		class NormalSummonParam
		{
			public GameObject summon_base_;
			public ButtonTemplate summon_button_;
		}

		//スペシャル召喚用情報をまとめるクラス
		[System.Serializable]
		class SpecialSummonParam
		{
			[SerializeField]
			SummonSpBanner banner_prefab_;

			public SummonDescriptions descriptions_;
			public UISprite frame_sprite_;

			public UIScrollView scroll_view_;
			public UIGrid grid_;
			public UICenterOnChild center_child_;

			public PageNumList page_num_;

			[System.NonSerialized]
			public List<SummonSpBanner> banner_list_ = new List<SummonSpBanner>();

			/// <summary>
			/// Returns null when a banner of the same type exists, so there is at most one per
			/// type. Each new banner is named and positioned by its list index before the grid
			/// repositions it with 586-unit cells.
			/// </summary>
			public SummonSpBanner CreateSpBanner(
				int summon_id
			,	SummonSpBanner.SummonBannerType type
			)
			{
				//既に同じTypeのバナーが生成されていると、その場で終了
				if( banner_list_.Exists( p => p.summon_type == type ) )
					return null;

				SummonSpBanner banner = Instantiate( banner_prefab_ ) as SummonSpBanner;
				banner.name = "SummonSpBanner" + banner_list_.Count.ToString();

				Transform trans = banner.transform;
				trans.parent = grid_.transform;
				trans.localPosition = Vector3.right * banner_list_.Count;
				trans.localRotation = Quaternion.identity;
				trans.localScale = Vector3.one;

				banner.summon_id = summon_id;
				banner.summon_type = type;

				banner.SetScrollView( scroll_view_ );
				banner.InitializeBinder();

				grid_.cellWidth = 586.0f;
				grid_.AddChild( trans );
				grid_.Reposition();

				banner_list_.Add( banner );

				return banner;
			}

			public void Destroy()
			{
				banner_prefab_ = null;
				descriptions_ = null;
				frame_sprite_ = null;
				scroll_view_ = null;
				center_child_ = null;
				page_num_ = null;
				for( var i = 0; i < banner_list_.Count; i++ )
				{
					if(banner_list_[i] != null)
					{
						// Skips banners Unity already reports as destroyed, since a destroyed
						// object compares equal to null.
						UnityEngine.Object.Destroy( banner_list_[ i ].gameObject );
					}
				}
				banner_list_ = null;
			}
		}

		//バナー用情報をまとめるクラス
		[System.Serializable]
		class BannerParam
		{
			public GameObject banner_obj_;
			public UISprite banner_sprite_;
			public UISprite frame_sprite_;
			public UISprite summon_text_sprite_;
			public UITexture banner_texture_;
			public GameObject load_icon_;
		}
	}
}
