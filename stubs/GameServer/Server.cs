// Stand-in for the game's server: a plain HTTP server on loopback that answers the endpoints the
// client's jobs call, in the client's envelope and encryption (AES-128-CBC, zero padding, base64),
// keeping a little state per user. It serves its CDN files from the folder "cdn" beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public partial class Server : IDisposable
	{
		/// <summary>The key handed out by native/session: IV = [0,16), key = [16,32).</summary>
		public const string SharedSecurityKey = "0123456789abcdef0123456789abcdef";

		readonly HttpListener listener_ = new HttpListener();
		readonly Dictionary<string, Func<JsonObject, JsonObject>> routes_ = new Dictionary<string, Func<JsonObject, JsonObject>>();
		readonly HashSet<string> plain_ = new HashSet<string>();
		Thread thread_;

		public int port { get; private set; }
		public string base_url { get { return "http://127.0.0.1:" + port; } }
		public string cdn_root { get; set; }
		/// <summary>Every path asked, in order.</summary>
		public List<string> requests { get; } = new List<string>();
		/// <summary>CDN files the routes generate, by path under cdn/ (before the folder's files).</summary>
		readonly Dictionary<string, byte[]> cdn_files_ = new Dictionary<string, byte[]>();

		public Server()
		{
			cdn_root = Path.Combine(AppContext.BaseDirectory, "cdn");
			Plain("login/getUrl", q => new JsonObject { ["url"] = base_url, ["cdnUrl"] = base_url + "/cdn", ["release"] = 1 });
			// Each job's endpoints sit in a file of their own (Routes*.cs), in a method whose name starts with "Routes".
			foreach (var m in typeof(Server).GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
			{
				if (m.Name.StartsWith("Routes") && m.GetParameters().Length == 0) m.Invoke(this, null);
			}
		}

		/// <summary>The request's decrypted data (an empty object when it sent none).</summary>
		static JsonObject Data(JsonObject q) { return q["data"] as JsonObject ?? new JsonObject(); }

		/// <summary>An encrypted endpoint: the handler gets the request (its data decrypted) and returns the endpoint's fields.</summary>
		void Route(string path, Func<JsonObject, JsonObject> handler)
		{
			routes_[path] = handler;
		}

		/// <summary>Starts listening on 127.0.0.1 (a free port when 0) and returns the port.</summary>
		public int Start(int in_port = 0)
		{
			if (in_port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				in_port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			port = in_port;
			listener_.Prefixes.Add(base_url + "/");
			listener_.Start();
			thread_ = new Thread(Loop) { IsBackground = true };
			thread_.Start();
			return port;
		}

		public void Dispose()
		{
			if (listener_.IsListening) listener_.Stop();
			listener_.Close();
		}

		void Plain(string path, Func<JsonObject, JsonObject> handler)
		{
			routes_[path] = handler;
			plain_.Add(path);
		}

		void Loop()
		{
			while (listener_.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener_.GetContext(); }
				catch (Exception) { return; }
				try { Answer(ctx); }
				catch (Exception) when (!listener_.IsListening) { return; }	// stopped under a request: no one waits for it
				catch (Exception e)
				{
					Console.Error.WriteLine("GameServer: " + e);
					// The client may have gone, and the response with it.
					try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { }
				}
			}
		}

		void Answer(HttpListenerContext ctx)
		{
			// Half the client's paths start with '/', so addresses carry '//'.
			string path = string.Join("/", ctx.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries));
			byte[] body = null;
			if (path.StartsWith("cdn/"))
			{
				string file = Path.Combine(cdn_root, path.Substring(4));
				if (!cdn_files_.TryGetValue(path.Substring(4), out body) && File.Exists(file)) body = File.ReadAllBytes(file);
			}
			else if (routes_.TryGetValue(path, out var handler))
			{
				JsonObject answer = handler(ReadRequest(ctx.Request));
				answer["code"] ??= 0;
				answer["maintenance"] = 0;
				// The client deletes each bare "[]" with the field before it (APIBase.Make): empty lists go out as "[ ]".
				string json = answer.ToJsonString().Replace("[]", "[ ]");
				body = Encoding.UTF8.GetBytes(plain_.Contains(path) ? json : Encrypt(json));
			}
			// Listed once its handler has run, so that whoever sees a path listed sees what it did.
			lock (requests) requests.Add(path);
			if (body == null) { ctx.Response.StatusCode = 404; ctx.Response.Close(); return; }
			ctx.Response.StatusCode = 200;
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}

		/// <summary>The request as JSON: the form field acaData (its data decrypted when it is a string), or a raw JSON body.</summary>
		static JsonObject ReadRequest(HttpListenerRequest request)
		{
			if (!request.HasEntityBody) return new JsonObject();
			string text;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
			if (text.StartsWith("acaData="))
			{
				text = WebUtility.UrlDecode(text.Substring("acaData=".Length));
			}
			var json = JsonNode.Parse(text) as JsonObject ?? new JsonObject();
			if (json["data"] is JsonValue v && v.TryGetValue(out string cipher))
			{
				json["data"] = JsonNode.Parse(Decrypt(cipher));
			}
			return json;
		}

		static Aes Cipher()
		{
			var aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.Zeros;
			aes.IV = Encoding.UTF8.GetBytes(SharedSecurityKey.Substring(0, 16));
			aes.Key = Encoding.UTF8.GetBytes(SharedSecurityKey.Substring(16, 16));
			return aes;
		}

		static string Encrypt(string json)
		{
			using var aes = Cipher();
			byte[] plain = Encoding.UTF8.GetBytes(json);
			return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
		}

		static string Decrypt(string base64)
		{
			using var aes = Cipher();
			byte[] cipher = Convert.FromBase64String(base64);
			return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length)).TrimEnd('\0');
		}
	}
}
