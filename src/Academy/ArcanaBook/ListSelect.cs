/*
 * Drives the category menu of the arcana book. Each time it is enabled it rebinds the four
 * category buttons and the header back button. It shows a category button only when the player has
 * something in that category, and it sets the badge counts. Picking a category switches the
 * launcher information page, opens the book's card list for that type and hides the menu. When
 * select_skip_flag is false, showing the menu also runs a daily print check while button input is
 * moved to the next layer.
 */
using UnityEngine;
using System.Collections;
using Academy.UI;
using Academy;

namespace Academy.ArcanaBook {

	/// <summary>
	/// リスト選択画面
	/// </summary>
	public class ListSelect : MonoBehaviour
	{
		[SerializeField]
		private Academy.UI.ButtonTemplate		mini_arcana_button_;
		[SerializeField]
		private Academy.Common.BadgeNum		mini_arcana_badge_;
		[SerializeField]
		private Academy.UI.ButtonTemplate		sp_mini_arcana_button_;
		[SerializeField]
		private Academy.Common.BadgeNum		sp_mini_arcana_badge_;

		[SerializeField]
		private Academy.UI.ButtonTemplate		big_arcana_button_;
		[SerializeField]
		private Academy.Common.BadgeNum		big_arcana_badge_;
		[SerializeField]
		private Academy.UI.ButtonTemplate		sp_big_arcana_button_;

		[SerializeField]
		private ArcanaBook 	arcana_book_;

		/// <summary>
		/// True by default, which skips the print check in ButtonListActive.
		/// </summary>
		private bool	select_skip_flag_ = true;

		public bool select_skip_flag{ set{select_skip_flag_ = value;}get{return select_skip_flag_; }}
		/// <summary>
		/// Back action supplied by BackButtonDelegate; it is null until that call.
		/// </summary>
		private ButtonTemplate.DelegateFlag	back_delegate_;

        /// <summary>
        /// Card-list types the menu can open, fixed at the values 0 to 3.
        /// </summary>
        public enum SelectArcanaType
        {
            Minor = 0,
            SpMinor = 1,
            Major = 2,
            SpMajor = 3,
        }
        
		public void ButtonListActive( bool active )
		{
			this.gameObject.SetActive( active );
		
			if( active == true )
			{
				if( select_skip_flag_ == false )
				{
					StartCoroutine( PrintClearApi() );
				}
			}
		}

		/// <summary>
		/// Besides storing the back action, this binds the category buttons and sets up the header
		/// back button at once, as OnEnable does.
		/// </summary>
		public void BackButtonDelegate( ButtonTemplate.DelegateFlag back_delegate )
		{
			back_delegate_ = back_delegate;

			mini_arcana_button_.SetDelegate(  MinorArcanaButton );
			sp_mini_arcana_button_.SetDelegate(  SpMinorArcanaButton );
			big_arcana_button_.SetDelegate(  MajorArcanaButton );
			sp_big_arcana_button_.SetDelegate( SpMajorArcanaButton );

			GameSystem.header.SetBackButton( back_delegate_ );
			GameSystem.header.BackButtonAnimation( true );

		}

		/// <summary>
		/// Runs on every activation, so bindings, button visibility and badges are refreshed
		/// whenever the menu reappears; the header gets whatever back_delegate_ holds at that
		/// moment.
		/// </summary>
		private void OnEnable()
		{
			mini_arcana_button_.SetDelegate(  MinorArcanaButton );
			sp_mini_arcana_button_.SetDelegate(  SpMinorArcanaButton );
			big_arcana_button_.SetDelegate(  MajorArcanaButton );
			sp_big_arcana_button_.SetDelegate( SpMajorArcanaButton );

			GameSystem.header.SetBackButton( back_delegate_ );
			GameSystem.header.BackButtonAnimation( true );

			ArcanaTypeButtonSet();
		}

		private IEnumerator PrintClearApi()
		{
			// Moves button handling to the next layer while the print API runs; PrintCheckEnd
			// restores it through BackLayer once the print scene reports back.
			GameSystem.button_controller.NextLayer();
			
			yield return StartCoroutine (GameSystem.daily_print.PrintClearApi( 8 ) ); 
			
			GameSystem.daily_print.InScene( PrintCheckEnd );
		}
		
		private void PrintCheckEnd()
		{
			GameSystem.button_controller.BackLayer();
		}

		private void ArcanaTypeButtonSet()
		{
			// Minor arcana are always offered; the protection variant is offered only when the
			// player possesses one.
			mini_arcana_button_.gameObject.SetActive(true);
			sp_mini_arcana_button_.gameObject.SetActive(false);
			if( GameSystem.arcana_manager.IsPossessProtectionArcana() )
			{
				sp_mini_arcana_button_.gameObject.SetActive(true);
			}

			big_arcana_button_.gameObject.SetActive(false);
			// The major button appears when any entry has an arcanaId other than -1; an empty list
			// leaves it hidden.
			for( int cnt = 0; cnt < AppGameData.temporary.major_arcana_list.Count; cnt++ )
			{
				if( AppGameData.temporary.major_arcana_list[cnt].arcanaId != -1 )
				{
					big_arcana_button_.gameObject.SetActive(true);
					break;
				}
			}

			sp_big_arcana_button_.gameObject.SetActive(false);
			// The special major list follows the same rule, but its entries are compared directly.
			for( int cnt = 0; cnt < AppGameData.temporary.sp_major_arcana_list.Count; cnt++ )
			{
				if( AppGameData.temporary.sp_major_arcana_list[cnt] != -1 )
				{
					sp_big_arcana_button_.gameObject.SetActive(true);
					break;
				}
			}

			BadgeDataSet();
		}

		private void MinorArcanaButton( int flag )
		{
			// Each category handler works in the same order: it sets the launcher page, opens the
			// card list for its type, then hides this menu.
			GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.CausativeArcana );
			arcana_book_.arcana_card_list.ArcanaCardListActive( SelectArcanaType.Minor );
			ButtonListActive( false );
		}

		private void SpMinorArcanaButton( int flag )
		{
			GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.ProtectionArcana );
			arcana_book_.arcana_card_list.ArcanaCardListActive( SelectArcanaType.SpMinor );
			ButtonListActive( false );
		}

		private void MajorArcanaButton( int flag )
		{
			GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.BigArcana );
			arcana_book_.arcana_card_list.ArcanaCardListActive( SelectArcanaType.Major );
			ButtonListActive( false );
		}

		private void SpMajorArcanaButton( int flag )
		{
			GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.BigVariationArcana );
			arcana_book_.arcana_card_list.ArcanaCardListActive( SelectArcanaType.SpMajor );
			ButtonListActive( false );
		}

		private void BadgeDataSet()
		{
			// A badge shows only for a non-zero count; the special major category has no badge.
			if( GameSystem.arcana_manager.GetMinorArcanaBadgeNum() != 0 )
			{
				mini_arcana_badge_.BadgeActiveSet( true );
				mini_arcana_badge_.BadgeNumSet( GameSystem.arcana_manager.GetMinorArcanaBadgeNum() );
			}
			else
			{
				mini_arcana_badge_.BadgeActiveSet( false );
			}

			if( GameSystem.arcana_manager.GetProtectionMinorArcanaBadgeNum() != 0 )
			{
				sp_mini_arcana_badge_.BadgeActiveSet( true );
				sp_mini_arcana_badge_.BadgeNumSet( GameSystem.arcana_manager.GetProtectionMinorArcanaBadgeNum() );
			}
			else
			{
				sp_mini_arcana_badge_.BadgeActiveSet( false );
			}

			if( GameSystem.arcana_manager.GetMajorArcanaBadgeNum() != 0 )
			{
				big_arcana_badge_.BadgeActiveSet( true );
				big_arcana_badge_.BadgeNumSet( GameSystem.arcana_manager.GetMajorArcanaBadgeNum() );
			}
			else
			{
				big_arcana_badge_.BadgeActiveSet( false );
			}
		}

		public void SkipArcanaType()
		{
			// Opens the minor list directly, bypassing the menu, but sets the general ArcanaBook
			// information page instead of CausativeArcana.
			GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.ArcanaBook );
			arcana_book_.arcana_card_list.ArcanaCardListActive( SelectArcanaType.Minor );
			ButtonListActive( false );
		}

		public void SkipBackButton()
		{
			// BackButtonDelegate must have been called first; 0 is passed as the flag.
			back_delegate_( 0 );
		}

		private void OnDestroy()
		{
			mini_arcana_button_ = null;
			sp_mini_arcana_button_ = null;
			big_arcana_button_ = null;
			sp_big_arcana_button_ = null;
			arcana_book_ = null;
			back_delegate_ = null;
		}
	}
}
