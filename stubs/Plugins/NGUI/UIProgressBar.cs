// Stand-in for NGUI's UIProgressBar, UISlider, UIToggle, UIButtonColor, UIButton and UIButtonScale (the
// controls): written from the game's call sites. They hold their values and call their EventDelegates when the
// value changes or, for buttons and toggles, when the object gets the "OnClick" message.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public delegate void OnDragFinished();

	public Transform thumb;
	public OnDragFinished onDragFinished;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected UIWidget mBG;
	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;

	public UIWidget backgroundWidget { get { return mBG; } set { mBG = value; } }
	public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; } }

	/// <summary>Value in 0..1; a change fills the foreground and calls onChange.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			ForceUpdate();
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>Alpha of the bar's widgets.</summary>
	public float alpha
	{
		get
		{
			if (mFG != null) return mFG.alpha;
			if (mBG != null) return mBG.alpha;
			return 1f;
		}
		set
		{
			if (mFG != null) mFG.alpha = value;
			if (mBG != null) mBG.alpha = value;
			if (thumb != null)
			{
				UIWidget w = thumb.GetComponent<UIWidget>();
				if (w != null) w.alpha = value;
			}
		}
	}

	protected void Start()
	{
		OnStart();
		ForceUpdate();
	}

	protected virtual void OnStart() { }

	/// <summary>Shows the value: a sprite foreground is filled to it.</summary>
	public virtual void ForceUpdate()
	{
		UIBasicSprite sprite = mFG as UIBasicSprite;
		if (sprite != null) sprite.fillAmount = mValue;
	}
}

public class UISlider : UIProgressBar { }

public class UIToggle : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mIsActive = false;

	public bool value { get { return mIsActive; } set { Set(value); } }

	/// <summary>Sets the state; a change calls onChange.</summary>
	public void Set(bool state)
	{
		if (mIsActive == state) return;
		mIsActive = state;
		EventDelegate.Execute(onChange);
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}
}

public class UIButtonColor : UIWidgetContainer { }

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>A click calls onClick while the button is enabled.</summary>
	protected virtual void OnClick()
	{
		if (enabled) EventDelegate.Execute(onClick);
	}
}

public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;

	Vector3 mScale;
	bool mStarted;

	/// <summary>Scales the target to pressed while pressed and back when released.</summary>
	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (tweenTarget == null) tweenTarget = transform;
		if (!mStarted)
		{
			mStarted = true;
			mScale = tweenTarget.localScale;
		}
		TweenScale.Begin(tweenTarget.gameObject, duration, isPressed ? Vector3.Scale(mScale, pressed) : mScale);
	}
}
