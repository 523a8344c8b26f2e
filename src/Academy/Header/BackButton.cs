/*
 * Back button in the header whose Click override is empty.
 */
using UnityEngine;
using Academy.UI;

namespace Academy.Header {
public class BackButton : ButtonTemplate {
	public override void Click() {
	}
}
}
