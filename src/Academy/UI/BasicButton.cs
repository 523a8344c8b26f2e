/*
 * A button whose click, after the base handling, sends each configured event's method name to its
 * target with obj as the argument, in list order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Academy.UI
{
	[System.Serializable]
	public class ButtonEvent
	{
		public GameObject target = null;
		public string method	 = null;
		public UnityEngine.Object obj = null;
	}

	public class BasicButton : Academy.UI.ButtonTemplate
	{
		[SerializeField]
		private List<Academy.UI.ButtonEvent> event_list = new List<Academy.UI.ButtonEvent>();

		public override void Click()
		{
			base.Click();

			foreach( var item in event_list )
			{
				item.target.SendMessage( item.method, item.obj );
			}
		}
	}
}
