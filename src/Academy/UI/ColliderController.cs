/*
 * Tracks registered box colliders and enables only those whose flag equals 1, so layer steps
 * switch touch input between stacked layers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Academy.UI
{
	//!	@brief	コライダーコントローラクラス
	public class ColliderController : MonoBehaviour
	{

		/// <summary>
		/// Static, so every controller instance shares one list, and entries stay until removed.
		/// </summary>
		private static List<BoxColliderAddition> collider_list_ = new List<BoxColliderAddition>();
		/// all auth 1
		public void ResetColliderFlagAll(){

			// Returns every collider to the top layer with flag 1 and enables it.
			foreach(BoxColliderAddition str in ColliderController.collider_list_)
			{
				str.flag = 1;
				str.collider_.enabled = true;
			}
		}

		public void NextLayer(){

			foreach(BoxColliderAddition str in ColliderController.collider_list_)
			{
				// Each step doubles the flag, so a collider at 1 goes to 2 and is disabled;
				// BackLayer halves it, turning 2 back into 1 and enabling it.
				str.flag = str.flag << 1;
				if(str.flag == 1){
					str.collider_.enabled = true;
				} else {
					str.collider_.enabled = false;
				}
			}
		}

		public void BackLayer(){
			foreach(BoxColliderAddition str in ColliderController.collider_list_)
			{
				str.flag = str.flag >> 1;
				if(str.flag == 1){
					str.collider_.enabled = true;
				} else {
					str.collider_.enabled = false;
				}
			}
		}

		public void AddColliderList( BoxColliderAddition collider ) {
			ColliderController.collider_list_.Add(collider);
		} // void AddColliderList()

		public void RemoveColliderList( BoxColliderAddition collider ) {
			ColliderController.collider_list_.Remove(collider);
		} // void RemoveColliderList()
	} // class ColliderController
} // namespace Academy
