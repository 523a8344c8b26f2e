// Stand-in for NGUI's UIScrollView, UIDragScrollView, UIDragObject, UICenterOnChild, SpringPanel and
// SpringPosition: written from the game's call sites. A scroll view moves its panel over the content of its
// widgets and keeps its scroll bars in step; springs move toward their target each frame. No touch input
// reaches the stand-in, so nothing is ever dragged.
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public bool iOSDragEmulation = true;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	public OnDragNotification onStoppedMoving;

	Transform mTrans;
	UIPanel mPanel;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }
	Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	internal bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
	internal bool canMoveVertically { get { return movement != Movement.Horizontal; } }

	/// <summary>Nothing is dragged in the stand-in.</summary>
	public bool isDragging { get { return false; } }

	/// <summary>Bounds (left, bottom, right, top) of the widgets under the scroll view, in its local space.</summary>
	Vector4 ContentBounds()
	{
		bool any = false;
		Vector4 b = new Vector4();
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			Vector3 pos = NGUITools.PositionIn(w.cachedTransform, cachedTransform);
			Vector3 scale = NGUITools.ScaleIn(w.cachedTransform, cachedTransform);
			Vector4 d = w.drawingDimensions;
			float x0 = pos.x + d.x * scale.x, x1 = pos.x + d.z * scale.x;
			float y0 = pos.y + d.y * scale.y, y1 = pos.y + d.w * scale.y;
			if (!any) { b = new Vector4(x0, y0, x1, y1); any = true; continue; }
			b = new Vector4(Mathf.Min(b.x, x0), Mathf.Min(b.y, y0), Mathf.Max(b.z, x1), Mathf.Max(b.w, y1));
		}
		return b;
	}

	/// <summary>Shows the start of the content: the left for horizontal, the top for vertical scrolling.</summary>
	public virtual void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
		SetDragAmount(0f, 0f, true);
	}

	/// <summary>Scrolls to x and y in 0..1 of the distance the content can scroll (0 = left / top).</summary>
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null) return;
		Vector4 clip = p.finalClipRegion;
		Vector4 b = ContentBounds();
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float left = b.x + hx, right = b.z - hx;
		float bottom = b.y + hy, top = b.w - hy;
		float ox = canMoveHorizontally ? Mathf.Lerp(left, right, x) : clip.x;
		float oy = canMoveVertically ? Mathf.Lerp(top, bottom, y) : clip.y;
		Move(new Vector3(clip.x - ox, clip.y - oy, 0f));
		if (updateScrollbars) UpdateScrollbars(false);
	}

	/// <summary>Moves the content by relative, the clip region the other way.</summary>
	public virtual void MoveRelative(Vector3 relative)
	{
		Move(relative);
		UpdateScrollbars(false);
	}

	void Move(Vector3 relative)
	{
		cachedTransform.localPosition = cachedTransform.localPosition + relative;
		UIPanel p = panel;
		if (p == null) return;
		Vector2 co = p.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		p.clipOffset = co;
	}

	/// <summary>Stops a spring moving the panel.</summary>
	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	/// <summary>Sets the scroll bars to where the panel shows the content.</summary>
	public virtual void UpdateScrollbars(bool recalculateBounds)
	{
		UIPanel p = panel;
		if (p == null) return;
		Vector4 clip = p.finalClipRegion;
		Vector4 b = ContentBounds();
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float left = b.x + hx, right = b.z - hx;
		float bottom = b.y + hy, top = b.w - hy;
		if (horizontalScrollBar != null && right > left)
			horizontalScrollBar.value = (clip.x - left) / (right - left);
		if (verticalScrollBar != null && top > bottom)
			verticalScrollBar.value = (top - clip.y) / (top - bottom);
	}

	/// <summary>Scroll bar handler: scrolls to the scroll bars' values.</summary>
	public void OnScrollBar()
	{
		float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
		float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
		SetDragAmount(x, y, false);
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UIDragObject : MonoBehaviour
{
	public Transform target;
	public bool restrictWithinPanel = false;
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;
	public OnCenterCallback onCenter;

	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	/// <summary>Springs the scroll view's panel until target sits in the middle of its clip region.</summary>
	public void CenterOn(Transform target)
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(transform);
		UIPanel p = sv != null ? sv.panel : NGUITools.FindInParents<UIPanel>(transform);
		if (p == null || target == null) return;
		Transform pt = p.cachedTransform;
		Vector4 clip = p.finalClipRegion;
		Vector3 offset = NGUITools.PositionIn(target, pt) - new Vector3(clip.x, clip.y, 0f);
		if (sv != null && !sv.canMoveHorizontally) offset.x = 0f;
		if (sv != null && !sv.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		mCenteredObject = target.gameObject;
		SpringPanel.Begin(p.cachedGameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
		if (onCenter != null) onCenter(mCenteredObject);
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	protected virtual void Update()
	{
		AdvanceTowardsPosition();
	}

	/// <summary>One frame's step toward target; the clip offset moves the other way. On arrival the spring
	/// stops, then onFinished and the scroll view's onStoppedMoving are called.</summary>
	protected virtual void AdvanceTowardsPosition()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - (float)Math.Exp(-strength * Time.deltaTime));
		bool arrived = Vector3.Distance(after, target) < 0.1f;
		if (arrived)
		{
			after = target;
			enabled = false;
		}
		t.localPosition = after;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null)
		{
			Vector2 co = p.clipOffset;
			co.x -= after.x - before.x;
			co.y -= after.y - before.y;
			p.clipOffset = co;
		}
		UIScrollView sv = GetComponent<UIScrollView>();
		if (sv != null) sv.UpdateScrollbars(false);
		if (!arrived) return;
		if (onFinished != null) onFinished();
		if (sv != null && sv.onStoppedMoving != null) sv.onStoppedMoving();
	}

	/// <summary>Starts (or restarts) the spring on go toward pos.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	/// <summary>One frame's step of the local position toward target; the spring stops on arrival.</summary>
	protected virtual void Update()
	{
		Transform t = transform;
		Vector3 after = Vector3.Lerp(t.localPosition, target, 1f - (float)Math.Exp(-strength * Time.deltaTime));
		if (Vector3.Distance(after, target) < 0.1f)
		{
			after = target;
			enabled = false;
		}
		t.localPosition = after;
	}
}
