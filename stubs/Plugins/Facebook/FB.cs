// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB and the result interfaces), written from
// the caller in src/ (src/Academy/SNSButton.cs). Plain: there is no Facebook here; Init completes at
// once, nobody is logged in, and a share ends as a dialog the user closed.
using System;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum ShareDialogMode
	{
		DEFAULT,
		WEB,
	}

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	/// <summary>閉じられた共有ダイアログの結果</summary>
	internal class ShareResult : IShareResult
	{
		public string Error { get { return null; } }
		public bool Cancelled { get { return true; } }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return false; } }

		static FB() { UnityEngine.Engine.OnReset(() => { IsInitialized = false; Mobile.ShareDialogMode = default(ShareDialogMode); }); }

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
		{
			if (callback != null) callback(new ShareResult());
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			if (callback != null) callback(new ShareResult());
		}

		public static class Mobile
		{
			public static ShareDialogMode ShareDialogMode { get; set; }
		}
	}
}
