// Stands in for Unity's WWW and WWWForm over HttpClient. `file://` URLs and plain local paths read local files; a
// request for a host named in the setting UNITY_WWW_HOSTS ("host=127.0.0.1:port;...") goes to that loopback address;
// localhost/127.0.0.1 go as they are; any other host fails at once as on an offline device (error set, no bytes).
// A request goes out when the next frame starts and is done in that frame (Engine.Step waits for its answer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client_ = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

		string url_;
		volatile bool done_;
		int start_frame_;
		string error_;
		byte[] bytes_;
		Task task_;
		HttpRequestMessage request_;

		public WWW(string url) { InitWWW(url, null, null); }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) { Start(url, postData, headers); }

		///<summary>(Re)starts the request; headers come as name, value, name, value...</summary>
		public void InitWWW(string url, byte[] postData, string[] iHeaders)
		{
			Dictionary<string, string> headers = null;
			if (iHeaders != null)
			{
				headers = new Dictionary<string, string>();
				for (int i = 0; i + 1 < iHeaders.Length; i += 2) headers[iHeaders[i]] = iHeaders[i + 1];
			}
			Start(url, postData, headers);
		}

		public string url { get { return url_; } }
		///<summary>As in Unity, a request is done at the earliest in the frame after the one it started in, however
		/// fast the loopback answers.</summary>
		public bool isDone { get { return done_ && Time.frameCount > start_frame_; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? error_ : null; } }
		public byte[] bytes { get { return isDone ? bytes_ ?? new byte[0] : new byte[0]; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		public void Dispose() { }

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			var sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(((int)b).ToString("x2"));
			}
			return sb.ToString();
		}

		// --- the request ---

		void Start(string url, byte[] postData, Dictionary<string, string> headers)
		{
			url_ = url;
			start_frame_ = Time.frameCount;
			done_ = false;
			error_ = null;
			bytes_ = null;
			string local = LocalPath(url);
			if (local != null)
			{
				try { bytes_ = File.ReadAllBytes(local); }
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { error_ = "Couldn't open file " + local; }
				done_ = true;
				return;
			}
			string target = MapUrl(url);
			if (target == null)
			{
				error_ = "Unable to resolve host";
				done_ = true;
				return;
			}
			var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target);
			string contentType = "application/x-www-form-urlencoded";
			if (headers != null)
				foreach (var h in headers)
				{
					if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
					else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
			}
			request_ = request;
			task_ = null;
			lock (Engine.requests_) Engine.requests_.Add(this);
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await client_.SendAsync(request).ConfigureAwait(false))
				{
					bytes_ = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if ((int)response.StatusCode >= 400) error_ = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is IOException)
			{
				error_ = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
				bytes_ = null;
			}
			finally { done_ = true; }
		}

		static string LocalPath(string url)
		{
			if (url == null) return null;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return Uri.UnescapeDataString(url.Substring(7));
			if (url.IndexOf("://", StringComparison.Ordinal) < 0 && Path.IsPathRooted(url)) return url;
			return null;
		}

		///<summary>The address a request really goes to, or null for a host the device cannot reach.</summary>
		static string MapUrl(string url)
		{
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https")) return null;
			if (uri.Host == "localhost" || uri.Host == "127.0.0.1") return url;
			string map = Environment.GetEnvironmentVariable("UNITY_WWW_HOSTS") ?? "";
			foreach (string entry in map.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = entry.IndexOf('=');
				if (eq <= 0) continue;
				string host = entry.Substring(0, eq).Trim();
				if (!string.Equals(host, uri.Host, StringComparison.OrdinalIgnoreCase) && !string.Equals(host, uri.Authority, StringComparison.OrdinalIgnoreCase)) continue;
				return "http://" + entry.Substring(eq + 1).Trim() + uri.PathAndQuery;
			}
			return null;
		}

		///<summary>Sends the requests the last frame made and lets them finish before the next frame, so a frame-counted
		/// timeout sees a loopback answer and the server answers only between frames.</summary>
		internal static void WaitInFlight()
		{
			WWW[] pending;
			lock (Engine.requests_)
			{
				Engine.requests_.RemoveAll(w => w.done_);
				pending = Engine.requests_.ToArray();
			}
			foreach (WWW w in pending)
				if (w.task_ == null && w.request_ != null) { w.task_ = w.Send(w.request_); w.request_ = null; }
			foreach (WWW w in pending)
			{
				try { w.task_?.Wait(TimeSpan.FromSeconds(30)); } catch (AggregateException) { }
			}
		}
	}

	///<summary>Fields sent url-encoded (application/x-www-form-urlencoded).</summary>
	public sealed class WWWForm
	{
		readonly StringBuilder data_ = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (data_.Length > 0) data_.Append('&');
			data_.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value ?? ""));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(data_.ToString()); } }
	}
}
