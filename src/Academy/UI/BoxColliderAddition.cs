using UnityEngine;

namespace Academy.UI{
	/// <summary>
	/// box collider addition.
	/// </summary>
	public class BoxColliderAddition : MonoBehaviour {
		/// <summary>
		/// layerの管理フラグ.
		/// </summary>
		public int flag{ get; set; }

		/// <summary>
		/// コライダーオブジェクト.
		/// </summary>
		[SerializeField]
		public Collider collider_ = null;

		#region　コールバック系
		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake(){
			// Registered in Awake and removed in OnDestroy, so a disabled object stays in the
			// controller's list.
			GameSystem.collider_controller.AddColliderList( this );
		}


		/// <summary>
		/// Raises the enable event.
		/// </summary>
		void OnEnable(){
			// Enabling resets to the current layer bit and turns the collider on regardless of
			// previous layer shifts.
			flag = 0x01;
			collider_.enabled = true;
		}


		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		void OnDestroy(){
			GameSystem.collider_controller.RemoveColliderList( this );
		}
		#endregion
	}
}
