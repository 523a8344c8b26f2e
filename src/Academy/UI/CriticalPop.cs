/*
 * Shows a pop-up in two stages. PlayPop activates the object and starts ScaleStart, whose legacy
 * clip drives anim_tween_value_ along anima_curve_; Update copies that value into the uniform
 * scale every frame. After 0.15 s, MoveStart runs an iTween value from 1 to 0 whose LabelUpdate
 * callbacks set anima_alpha_'s alpha, and End then stops the tween and destroys the object.
 */
using UnityEngine;
using CRI;
using System.Collections;

namespace Academy.UI{
public class CriticalPop : MonoBehaviour {
	public float anim_tween_value_;
	[SerializeField]
	private AnimationCurve anima_curve_;
	[SerializeField]
	private AnimatedAlpha anima_alpha_;
	private AnimationClip anima_clip_;
	private float delay_time = 0.0f;

	private Animation animation_ = new Animation();
	private float life_time = 1.0f;
	public void PlayPop() {
		//ダメージ演出が時間差で出るようにする
		gameObject.SetActive(true);
		ScaleStart();
		// Invoke looks up MoveStart by name, so renaming that method silently drops the fade and
		// the self-destruct.
		Invoke("MoveStart",0.15f);
	}

	public void SetSize(float size = 1.0f){
		anima_alpha_.transform.localScale = Vector3.one * size;
	}

	public void MoveStart() {
		Hashtable tweenParams = new Hashtable();
        tweenParams.Add("from",1);
        tweenParams.Add("to",0);
        tweenParams.Add("time", life_time);
        tweenParams.Add("delay", delay_time);
		tweenParams.Add("onupdate", "LabelUpdate");
        tweenParams.Add("oncomplete", "End");
		tweenParams.Add("oncompletetarget", gameObject);
        tweenParams.Add("easetype", iTween.EaseType.easeOutCubic);
        iTween.ValueTo(gameObject, tweenParams);
	}

	public void ScaleStart() {
		if(anima_curve_ == null) {
			return;
		}

		if(!animation_) {
			animation_ = gameObject.AddComponent<Animation>();
		}

		anim_tween_value_ = 0.0f;

		anima_clip_ = new AnimationClip();
		anima_clip_.legacy = true;
		// The empty path and the field name bind the curve to anim_tween_value_ on this component,
		// so renaming that public field stops the scale animation without any error.
		anima_clip_.SetCurve(string.Empty, typeof(CriticalPop), "anim_tween_value_", anima_curve_);
		animation_.AddClip(anima_clip_, "Move");					
		animation_.Play("Move");

	}

	private void End() {
		iTween.Stop(gameObject);
		Destroy(gameObject);
	}

	private void LabelUpdate(float value) {
		anima_alpha_.alpha = value;
	}

	void Update() {
		// Runs every frame even when no clip is playing, so the scale follows whatever
		// anim_tween_value_ holds, including the 0 set by ScaleStart.
		var value = Vector3.one * anim_tween_value_;
		transform.localScale = value;
	}
}
}
