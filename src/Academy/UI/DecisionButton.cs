/*
 * Button whose Click only calls the inherited CallDelegate.
 */
using UnityEngine;

namespace Academy.UI {
public class DecisionButton : ButtonTemplate {
	public override void Click() {
		CallDelegate();
	}
}
}
