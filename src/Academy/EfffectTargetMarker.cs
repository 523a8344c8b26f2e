/*
 * Caches its own Transform in Awake through a property that hides Component.transform.
 */
using UnityEngine;

namespace Academy
{
	/// <summary> エフェクトをつけるターゲットのマーカーとして </summary>
	public class EfffectTargetMarker : MonoBehaviour
	{
		public new Transform transform
		{ get; private set; }

		void Awake ()
		{
			transform = base.transform;
		}
	}
} //namespace Academy
