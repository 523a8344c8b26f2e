/*
 * Subclasses UISlider, overriding OnStart only to call the base version, so it starts exactly as
 * UISlider does.
 */
using UnityEngine;

public class CustomUISlider : UISlider
{
	protected override void OnStart()
	{
		base.OnStart();
	}
}
