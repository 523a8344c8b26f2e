/*
 * An arcana button whose click only forwards to its registered delegate.
 */
using UnityEngine;

using Academy.Arcana;
using GameTextBank;

namespace Academy.Arcana
{
	public class ArcanaIcon : ArcanaButton
	{
		public override void Click()
		{
            CallDelegate();
		}
	}

}
