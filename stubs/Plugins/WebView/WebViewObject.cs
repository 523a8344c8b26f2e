// Stand-in for the unity-webview plug-in (WebViewObject), written from the callers in src/
// (src/Academy/WebViewController.cs overrides LoadURL, so it stays virtual). Plain: there is no
// browser; the view holds its URL, margins and visibility.
using System;
using UnityEngine;

/// <summary>
/// ウェブビュー
/// </summary>
public class WebViewObject : MonoBehaviour
{
	Action<string> callback_;
	string url_;
	int left_, top_, right_, bottom_;
	bool visibility_;

	/// <summary>cbはページのJavaScriptから送られたメッセージを受け取る</summary>
	public void Init(Action<string> cb)
	{
		callback_ = cb;
	}

	public virtual void LoadURL(string url)
	{
		url_ = url;
	}

	public void EvaluateJS(string js)
	{
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		left_ = left;
		top_ = top;
		right_ = right;
		bottom_ = bottom;
	}

	public void SetVisibility(bool v)
	{
		visibility_ = v;
	}

	public void RemoveAllCookies()
	{
	}
}
