/*
 * Drives the title download gauge. Every frame, Update reads progress.value and writes the
 * percentage as a whole-number label and a one-digit decimal label. It also turns the needle and
 * switches to the finished look once the value reaches 1. LoadingText cycles "Download" with
 * growing dots every 0.5 s.
 */
using UnityEngine;
using System.Collections;

namespace Academy
{

public class TitleProgress : MonoBehaviour
{

	// 内容物
	[SerializeField]
	private UIProgressBar progress;
	[SerializeField]
	private UILabel top_label;
	[SerializeField]
	private UILabel bottom_label;
	[SerializeField]
	private UISprite light;
	[SerializeField]
	private UISprite gauge_core;
	[SerializeField]
	private Transform needle;
	[SerializeField]
	private UILabel loading_text;

	void Start()
	{
		StartCoroutine(LoadingText());
		Finish(false);
	}

	// UI制御
	void Update()
	{
		// After scaling, a value of 45.6 shows "45" on the top label and "6" on the bottom label.
		float value = progress.value * 100;
		value = Utility.ToRoundDown(value, 1);
		top_label.text = Mathf.FloorToInt(value).ToString();
		bottom_label.text = string.Format("{0:0}", (int)(value * 10 % 10));
		// The needle turns -360 degrees across 0 to 100 percent.
		needle.localRotation = Quaternion.AngleAxis(-(progress.value * 360), Vector3.forward);
		Finish(progress.value >= 1.0f);
	}

	void Finish(bool isFinish)
	{
		light.gameObject.SetActive(isFinish);
		// Swaps the gauge sprite, the light and the loading text between their finished and
		// in-progress states.
		gauge_core.spriteName = isFinish ? "title_gauge_01" : "title_gauge_02";
		loading_text.alpha = isFinish ? 0 : 1;
		if (isFinish == true)
		{
			top_label.text = "100.0";
			needle.localRotation = Quaternion.AngleAxis(0, Vector3.forward);
			StopCoroutine(LoadingText());
			loading_text.text = string.Empty;
		}
	}

	IEnumerator LoadingText()
	{
		int count = 0;
		const int max = 4;
		string[] list = new string[max]{
			"Download",
			"Download.",
			"Download..",
			"Download...",
		};
		loading_text.text = list[count];
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			count++;
			// count wraps modulo 4, so the dots run 0 to 3 and then start again.
			count %= max;
			loading_text.text = list[count];
		}
	}
}
}
