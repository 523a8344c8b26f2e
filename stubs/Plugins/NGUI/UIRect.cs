// Stand-in for NGUI's UIRect, UIWidget, UIBasicSprite, UISprite and UITexture (the drawn widgets):
// plain holders of their values, written from the game's call sites; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	GameObject mGo;
	Transform mTrans;

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public abstract float alpha { get; set; }

	/// <summary>The UIRoot above this rect, if any.</summary>
	public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(cachedTransform); } }

	public virtual void SetRect(float x, float y, float width, float height) { }

	/// <summary>NGUI refreshes a rect here each frame; the stand-in has nothing to refresh.</summary>
	public void Update() { }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected Texture mTexture;
	[SerializeField] protected Material mMat;
	float mAspectRatio = 1f;

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public int width { get { return mWidth; } set { mWidth = value; } }
	public int height { get { return mHeight; } set { mHeight = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	public virtual Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public virtual Material material { get { return mMat; } set { mMat = value; } }

	public float aspectRatio
	{
		get { return mHeight != 0 ? (float)mWidth / mHeight : mAspectRatio; }
		set { mAspectRatio = value; }
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	/// <summary>Corners (left, bottom, right, top) of the widget around its pivot, in local units.</summary>
	public Vector4 drawingDimensions
	{
		get
		{
			Vector2 p = PivotOffset(mPivot);
			float x0 = -p.x * mWidth;
			float y0 = -p.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	/// <summary>The panel this widget is drawn by: the nearest UIPanel above it.</summary>
	public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(cachedTransform); } }

	public void SetDimensions(int w, int h)
	{
		mWidth = w;
		mHeight = h;
	}

	public override void SetRect(float x, float y, float width, float height)
	{
		Vector2 p = PivotOffset(mPivot);
		mWidth = Mathf.FloorToInt(width + 0.5f);
		mHeight = Mathf.FloorToInt(height + 0.5f);
		Vector3 pos = cachedTransform.localPosition;
		pos.x = x + p.x * width;
		pos.y = y + p.y * height;
		cachedTransform.localPosition = pos;
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		cachedTransform.localPosition = new Vector3(Mathf.Floor(pos.x + 0.5f), Mathf.Floor(pos.y + 0.5f), pos.z);
	}

	/// <summary>NGUI redraws a changed widget; the stand-in draws nothing.</summary>
	public void MarkAsChanged() { }

	/// <summary>Share of the width and height that lies left of and below the pivot.</summary>
	static Vector2 PivotOffset(Pivot pv)
	{
		float x = (pv == Pivot.TopLeft || pv == Pivot.Left || pv == Pivot.BottomLeft) ? 0f
			: (pv == Pivot.TopRight || pv == Pivot.Right || pv == Pivot.BottomRight) ? 1f : 0.5f;
		float y = (pv == Pivot.BottomLeft || pv == Pivot.Bottom || pv == Pivot.BottomRight) ? 0f
			: (pv == Pivot.TopLeft || pv == Pivot.Top || pv == Pivot.TopRight) ? 1f : 0.5f;
		return new Vector2(x, y);
	}
}

public class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected Flip mFlip = Flip.Nothing;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
	public Flip flip { get { return mFlip; } set { mFlip = value; } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	/// <summary>The game's own field: name of the scene atlas (SceneAtlasManager) this sprite takes, or empty.</summary>
	public string exAtlasName = string.Empty;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIBasicSprite
{
	[SerializeField] bool mFixedAspect = false;

	public bool fixedAspect { get { return mFixedAspect; } set { mFixedAspect = value; } }

	/// <summary>Takes the size of its texture, as NGUI does.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex != null)
		{
			mWidth = tex.width;
			mHeight = tex.height;
		}
	}
}
