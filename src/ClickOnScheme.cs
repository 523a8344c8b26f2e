using Academy;
using UnityEngine;

/// <summary>
/// Add it to any label -- if it contains a link, it will get clicked on.
/// </summary>

[RequireComponent(typeof(BoxCollider))]
public class ClickOnScheme : MonoBehaviour
{
	UILabel lbl;

	void Start ()
	{
		lbl = GetComponent<UILabel>();
	}

	void OnClick ()
	{
		// Uses the world position of NGUI's last hit to find the link under the touch.
		string url = lbl.GetUrlAtPosition(UICamera.lastWorldPosition);
		Debug.Log("Clicked on: " + url);
		Application.OpenURL(url);
	}
}
