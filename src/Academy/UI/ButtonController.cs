using UnityEngine;
using System.Collections.Generic;
using System;

namespace Academy.UI{
	/// <summary>
	/// Button controller.
	/// </summary>
	public class ButtonController : MonoBehaviour {
		/// <summary>
		/// Decide flag: the value a decision hands its delegate, as Popup's OK button hands 1.
		/// </summary>
		public enum DecideFlag {
			YES = 1,
		}

		//コライダーリスト
		private List<ButtonTemplate> button_list_ = new List<ButtonTemplate>();


		/// <summary>
		/// Resets the button flag all.
		/// </summary>
		public void ResetButtonFlagAll(){
			foreach( ButtonTemplate button in button_list_ ){
				button.flag = 0x01;
				button.ColliderActive();
			}
		}


		/// <summary>
		/// Outs the button flag all.
		/// </summary>
		public void OutButtonFlagAll(){
			foreach( ButtonTemplate button in button_list_ ){
				button.flag = 0;
				button.ColliderActive();
			}
		}


		/// <summary>
		/// Nexts the layer.
		/// </summary>
		public void NextLayer(){
			foreach( ButtonTemplate button in button_list_ ){
				// Shifting moves buttons one layer back: a button at 1 becomes 2 and is disabled,
				// while buttons enabled after this call start at 1 and stay clickable.
				button.flag = button.flag << 1;
				button.ColliderActive();
			}
		}


		/// <summary>
		/// Backs the layer.
		/// </summary>
		public void BackLayer(){
			foreach( ButtonTemplate button in button_list_ ){
				// Shifting back restores buttons at 2 to 1; a button at 1 drops to 0 and stays off
				// until reset.
				button.flag = button.flag >> 1;
				button.ColliderActive();
			}
		}


		/// <summary>
		/// Adds the button list.
		/// </summary>
		public void AddButtonList( ButtonTemplate button ){
			if( !button_list_.Contains( button ) ){
				button_list_.Add( button );
			}
		}


		/// <summary>
		/// Removes the button list.
		/// </summary>
		public void RemoveButtonList( ButtonTemplate button ){
			if( button_list_.Contains( button ) ){
				button.SetDelegate( null );
				button.SetAtlas( null );
				button_list_.Remove( button );
				button = null;
			}
		}


		/// <summary>
		/// Removes all button.
		/// </summary>
		public void RemoveAllButton( ){
			// Clears delegates and atlases but keeps the buttons registered.
			foreach( ButtonTemplate button in button_list_ ){
				button.SetDelegate( null );
				button.SetAtlas( null );
			}
		}
	}
}
