// Stand-in for NGUI's UIPanel (the widgets' container that clips and draws them) and UIDrawCall (its clipping
// modes): holds its values; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] int mSortingOrder = 0;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }
	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }

	/// <summary>Offset of the clip region, moved by scroll views as the panel's position moves.</summary>
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

	/// <summary>Clip region (centre x, centre y, width, height) before the offset.</summary>
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }

	/// <summary>Clip region after the offset; without clipping, the whole view.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			Vector2 size = GetViewSize();
			if (mClipping == UIDrawCall.Clipping.None) return new Vector4(0f, 0f, size.x, size.y);
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
		}
	}

	public float height { get { return GetViewSize().y; } }

	/// <summary>Size of what the panel shows: its clip region, or the screen when it does not clip.</summary>
	public Vector2 GetViewSize()
	{
		if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		return new Vector2(Screen.width, Screen.height);
	}

	public override void SetRect(float x, float y, float width, float height)
	{
		mClipRange = new Vector4(x + width * 0.5f, y + height * 0.5f, width, height);
	}

	/// <summary>NGUI rebuilds its draw calls here; the stand-in draws nothing.</summary>
	public void Refresh() { }

	/// <summary>NGUI rebuilds its draw calls here; the stand-in draws nothing.</summary>
	public void RebuildAllDrawCalls() { }
}

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
}
