// Stands in for Unity's Application, Resources and PlayerPrefs: paths from the settings UNITY_PERSISTENT_DATA_PATH and
// UNITY_STREAMING_ASSETS_PATH (read on each access), LoadLevelAsync through the scenes a host registered with
// Engine.RegisterScene (else an empty scene), Resources.Load through Engine.RegisterResource (else null), and
// PlayerPrefs kept in a file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public sealed class Application
	{
		static string FromSetting(string variable, string fallback)
		{
			string v = Environment.GetEnvironmentVariable(variable);
			string path = string.IsNullOrEmpty(v) ? Path.Combine(Directory.GetCurrentDirectory(), fallback) : Path.GetFullPath(v);
			return path.Replace('\\', '/').TrimEnd('/');
		}

		public static string persistentDataPath
		{
			get
			{
				string p = FromSetting("UNITY_PERSISTENT_DATA_PATH", "persistent");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string streamingAssetsPath { get { return FromSetting("UNITY_STREAMING_ASSETS_PATH", "StreamingAssets"); } }

		/// <summary>
		/// Always true here, whereas Unity reports false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		/// <summary>
		/// Fixed at a local-area connection, whereas Unity reports the device's actual network
		/// state, including NotReachable.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string loadedLevelName { get { return Engine.LoadedScene; } }

		///<summary>Opening a browser is the device's: the stand-in logs the address.</summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.LoadScene(levelName); }

		///<summary>Sends OnApplicationQuit to every behaviour; the host decides when to stop stepping.</summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.SendToAll("OnApplicationQuit");
		}
	}

	public sealed class Resources
	{
		public static Object Load(string path) { return Engine.FindResource(path); }
		/// <summary>
		/// Hands back an operation that is already done, with progress 1, and unloads nothing;
		/// Unity frees unreferenced assets and finishes over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { progress_ = 1f, done_ = true }; }
	}

	public sealed class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";
		static Dictionary<string, object> values_;
		static string loaded_from_;

		static Dictionary<string, object> Values()
		{
			string file = Application.persistentDataPath + "/" + FileName;
			if (values_ != null && loaded_from_ == file) return values_;
			values_ = new Dictionary<string, object>();
			loaded_from_ = file;
			if (File.Exists(file))
				foreach (string line in File.ReadAllLines(file))
				{
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					string key = Encoding.UTF8.GetString(Convert.FromBase64String(p[1]));
					if (p[0] == "i") values_[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
					else if (p[0] == "f") values_[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
					else values_[key] = Encoding.UTF8.GetString(Convert.FromBase64String(p[2]));
				}
			return values_;
		}

		/// <summary>
		/// Every set writes the whole file at once through Save, and DeleteKey does the same; Unity
		/// keeps changes in memory until Save is called or the application quits.
		/// </summary>
		static void Set(string key, object value) { Values()[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue) { return Values().TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void DeleteKey(string key) { if (Values().Remove(key)) Save(); }

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var pair in Values())
			{
				string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = pair.Value is string s ? Convert.ToBase64String(Encoding.UTF8.GetBytes(s)) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				sb.Append(kind).Append('\t').Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(pair.Key))).Append('\t').Append(value).Append('\n');
			}
			File.WriteAllText(loaded_from_, sb.ToString());
		}

		internal static void Unload() { values_ = null; loaded_from_ = null; }
	}
}

namespace UnityEngine.SceneManagement
{
	///<summary>src only names this namespace in using lines; the type gives the namespace a presence.</summary>
	internal static class SceneManagementNamespace { }
}
