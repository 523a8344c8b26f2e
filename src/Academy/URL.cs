/*
 * Chooses one of two URL templates and one of two view types by the value of
 * GameConfig.ConnectReleaseServer, then fills the chosen template with string.Format.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Academy
{
	public class URL {
		public string key ;
		public string url ;
		public string url_review ;
		public enum ViewType {
			Webview = 0 ,
			Browser ,
			}
		public ViewType type ;
		public ViewType type_review ;

		public URL () {
		}

		/// <summary>
		/// URLを取得する
		/// </summary>
		public string GetURL (params object[] args) {
			// Only the value 0 selects url and type; any other value selects url_review and
			// type_review. GetViewType uses the same test, so the address and the view type always
			// match.
			if (GameConfig.ConnectReleaseServer == 0) {
				return GetFormat(url , args) ;
			} else {
				return GetFormat(url_review , args) ;
			}
		}

		/// <summary>
		/// URL遷移タイプLを取得する
		/// </summary>
		public ViewType GetViewType () {
			if (GameConfig.ConnectReleaseServer == 0) {
				return type ;
			} else {
				return type_review ;
			}
		}


		private string GetFormat(string format , params object[] args) {
			List<object> _args = new List<object>() ;

			// With no arguments, four fixed values fill placeholders {0} to {3}.
			if (args.Length > 0) {
				_args.AddRange(args);
			} else {
				_args.Add ("") ;
				_args.Add (80);
				_args.Add (GameConfig.UUID) ;
				_args.Add (2);
			}
			return string.Format(format, _args.ToArray()) ;
		}
	}
}
