/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace AppPurchase {
	public class AppStorePurchase : MonoBehaviour { }
	
}
