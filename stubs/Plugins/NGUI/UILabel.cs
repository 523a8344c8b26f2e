// Stand-in for NGUI's UILabel (a text widget): holds its text and settings; nothing is drawn, so the
// printed size is measured from the text (a full-width character is fontSize wide, others half).
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	// NGUI's markup: colours [rrggbb]/[rrggbbaa]/[-], styles [b] [i] [u] [s] [sub] [sup] [c], links [url=…].
	static readonly Regex sMarkup = new Regex(@"\[(-|[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8}|/?[bisuc]|/?sub|/?sup|url=[^\]]*|/url)\]");
	static readonly Regex sUrl = new Regex(@"\[url=([^\]]*)\]");

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Font mTrueTypeFont;
	[SerializeField] UIFont mFont;
	[SerializeField] FontStyle mFontStyle;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] Vector2 mEffectDistance = Vector2.one;
	[SerializeField] bool mApplyGradient = false;
	[SerializeField] Color mGradientTop = Color.white;
	[SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
	[SerializeField] bool mEncoding = true;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
	public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; } }
	public UIFont bitmapFont { get { return mFont; } set { mFont = value; } }
	public FontStyle fontStyle { get { return mFontStyle; } set { mFontStyle = value; } }
	public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
	public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
	public Vector2 effectDistance { get { return mEffectDistance; } set { mEffectDistance = value; } }
	public bool applyGradient { get { return mApplyGradient; } set { mApplyGradient = value; } }
	public Color gradientTop { get { return mGradientTop; } set { mGradientTop = value; } }
	public Color gradientBottom { get { return mGradientBottom; } set { mGradientBottom = value; } }
	public bool supportEncoding { get { return mEncoding; } set { mEncoding = value; } }
	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; } }

	/// <summary>Size of the text as printed: the widest line and the number of lines, without markup.</summary>
	public Vector2 printedSize
	{
		get
		{
			string shown = mEncoding ? sMarkup.Replace(mText, "") : mText;
			float widest = 0f;
			string[] lines = shown.Split('\n');
			foreach (string line in lines)
			{
				float w = 0f;
				foreach (char c in line) w += c < 0x80 ? mFontSize * 0.5f : mFontSize;
				if (w > widest) widest = w;
			}
			return new Vector2(widest, lines.Length * mFontSize);
		}
	}

	/// <summary>The link under a point. Nothing is laid out, so this is the text's first [url=…] link, or null.</summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		Match m = sUrl.Match(mText);
		return m.Success ? m.Groups[1].Value : null;
	}
}
