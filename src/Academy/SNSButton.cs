/*
 * Button that shares a message to Facebook, Twitter or LINE, or opens a retweet, according to the
 * serialized type. Click raises the button controller's layer and asks the CsLog controller to
 * start a logged connection with a per-type number and cs_log_param_. The callback lowers the
 * layer again and opens a share URL built from URLList. For Facebook the callback instead starts a
 * coroutine that initializes the SDK when needed and shares a link with the stored text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using Facebook.Unity;
using Academy.CsLog;
using Academy.UI;

namespace Academy
{
	/// <summary>
	/// SNSボタンコントローラー
	/// </summary>
	public class SNSButton : Academy.UI.ButtonTemplate
	{
	    #region SNSType
	    public enum SNSType
	    {
	        Facebook,
	        Twitter,
	        Line,
			Twitter_Retweet,
	    }

	    #endregion

		[SerializeField]
		private CsLog.CsLogController cs_log_controller_;
		/// <summary>
		/// Passed with every CsLog connection and set from outside through cs_log_param.
		/// </summary>
		private int cs_log_param_;

	    #region serializedField
		/// <summary>
		/// SNS種類 Facebook Twitter Line
		/// </summary>
		[SerializeField]
	    private SNSType type = SNSType.Twitter;

		/// <summary>
		/// Tweet identifier placed into the retweet URL.
		/// </summary>
		[SerializeField]
		private string tweetId = string.Empty;

		/// <summary>
		/// シェアするテキストメッセージ
		/// </summary>
		[SerializeField]
	    private string text = string.Empty;
	    #endregion

	    #region properties
	    public SNSType snsType
	    {
	        get{ return type; }
			set{ type = value; }
	    }

	    #endregion
		public int cs_log_param { set { cs_log_param_ = value; } }

		public void SetTweetID( string id  )
		{
			tweetId = id;
		}

		/// <summary>
		/// テキストメッセージをセットします。
		/// </summary>
		/// <param name="msg">投稿するメッセージ</param>
		public void SetText( string msg )
		{
			text = msg;
		}

	    #region methods
		/// <summary>
		/// タップ処理
		/// </summary>
	    public override void Click()
	    {
	        base.Click();
			// Each branch's callback calls BackLayer to undo this.
			GameSystem.button_controller.NextLayer();

	        switch ( type )
	        {
	            //Facebookの場合
	            case SNSType.Facebook:
					cs_log_controller_.CsLogConnectionStart( ()=>
					{
						GameSystem.button_controller.BackLayer();
						StartCoroutine( this.StartUpFacebook() );
					}, 77, cs_log_param_ );
					break;

				//Twitterの場合
				case SNSType.Twitter:
					cs_log_controller_.CsLogConnectionStart( () =>
					{
						URL tweetUrl = URLList.GetUrl( "Twitter_Tweet" );
						GameSystem.button_controller.BackLayer();
						// The text is percent-escaped as UTF-8 before being placed in the tweet
						// URL.
						string url = tweetUrl.GetURL( WWW.EscapeURL( text, Encoding.UTF8 ) );
						if( tweetUrl.GetViewType() == URL.ViewType.Browser )
						{
							Application.OpenURL( url );
						}
						else
						{
							Application.OpenURL( url );
						}

					}, 76, cs_log_param_ );
					break;
				case SNSType.Twitter_Retweet:
					cs_log_controller_.CsLogConnectionStart( () =>
					{
						GameSystem.button_controller.BackLayer();
						URL retweetUrl = URLList.GetUrl( "Twitter_Retweet" );
						// Unlike the tweet branch, the id and text go to GetURL without escaping.
						string url = retweetUrl.GetURL( tweetId, text );
						if( retweetUrl.GetViewType() == URL.ViewType.Browser )
						{
							Application.OpenURL( url );
						}
						else
						{
							Application.OpenURL( url );
						}
					}, 76, cs_log_param_ );
					break;
				case SNSType.Line:
					cs_log_controller_.CsLogConnectionStart( () =>
					{
						GameSystem.button_controller.BackLayer();
						URL url = URLList.GetUrl("Line");
						string line_url = url.GetURL(text);
						if( url.GetViewType() == URL.ViewType.Browser )
						{
							// The string goes through Uri so AbsoluteUri yields its normalized
							// form; an unparseable string throws UriFormatException here.
							Application.OpenURL( new Uri( line_url ).AbsoluteUri );
						}
						else
						{
							Application.OpenURL( new Uri( line_url ).AbsoluteUri );
						}

					}, 78, cs_log_param_ );
					break;
	        }
	    }
		#region FB
		/// <summary>
		/// FacebookのSDKを利用した起動処理
		/// </summary>
	    private IEnumerator StartUpFacebook()
	    {
	        if ( !FB.IsInitialized )
	        {
				// OnInitComplete runs either as the Init callback or directly when the SDK is
				// already initialized, so the share happens in both cases.
				FB.Init( this.OnInitComplete );
	        }
	        else
	        {
	            OnInitComplete();
	        }
	        yield return null;
	    }

		/// <summary>
		/// FB初期化完了コールバック
		/// </summary>
	    private void OnInitComplete()
		{
			URL linkUrl = URLList.GetUrl( "FaceBookShareLink" );
			Uri url = new	Uri( linkUrl.GetURL() );

			// ShareCallback turns the screen back to portrait when the share finishes.
			FB.ShareLink( url, text, String.Empty, null, this.ShareCallback );
	    }

		/// <summary>
		/// Facebookログイン結果コールバック
		/// </summary>
		/// <param name="result"></param>
	    private void LoginCallback( ILoginResult result )
	    {
	        Debug.Log( "Error:" + result.Error );

			if (!FB.IsLoggedIn)
			{
				FB.Mobile.ShareDialogMode = ShareDialogMode.WEB;
			}

	        // Cancelled or failed logins stop here without sharing.
	        if ( result.Cancelled || result.Error != null )
				return;

			FB.Mobile.ShareDialogMode = ShareDialogMode.WEB;

			Uri url = new Uri( "http://www.studio.example/" );
			Uri contentURI = url;
		

			FacebookDelegate<IShareResult> ShareCallback = this.ShareCallback;
			FB.FeedShare(
				string.Empty,
				contentURI,
				string.Empty,
				string.Empty,
				text,
				null,
				string.Empty,
				ShareCallback
			);
			return;
	    }

		/// <summary>
		/// アプリからシェアしたときのコールバック
		/// </summary>
		/// <param name="result"></param>
		private void AppCallback( IGraphResult result )
	    {
			Screen.orientation = ScreenOrientation.Portrait;
	    }

		/// <summary>
		/// アプリリクエストのコールバック
		/// </summary>
		/// <param name="result"></param>
	    private void AppRequestCallback( IAppRequestResult result )
	    {
			Screen.orientation = ScreenOrientation.Portrait;
	    }

		/// <summary>
		/// 共有した時のコールバック
		/// </summary>
		/// <param name="result"></param>
	    private void ShareCallback( IShareResult result )
	    {
			Screen.orientation = ScreenOrientation.Portrait;
	    }

		#endregion

		//Start処理
		/// <summary>
		///  CsLogController取得
		/// </summary>
		private void Start()
		{
			// Overwrites any inspector value with the first CsLogController found in the scene.
			cs_log_controller_ = FindObjectOfType<CsLogController>();
		}
	    #endregion

	}
}
