/*
 * Sets the attached label to "ver." plus the build version, drawn in white, on Awake.
 */
using UnityEngine;
using Academy;

namespace Academy
{
public class AppVer : MonoBehaviour {

	private UILabel	label_;

	void Awake() {
		label_ = GetComponent<UILabel>();
		label_.text = "ver." + BuildSetting.GetVersion();
		label_.color = new Color(1f, 1f, 1f);
	}
}
} // namespace Academy
