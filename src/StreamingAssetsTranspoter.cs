/*
 * Coroutines that copy files into Unity's persistent data path. The list routine reads
 * LuaRootList.txt from streaming assets and copies LuaRoot/<line> for each line. Each copy or
 * server download waits on a WWW request, and on error it logs and stops. Otherwise it hands the
 * bytes to a callback that creates the target folder and writes the file. These run as coroutines
 * on this component.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Text;

/// <summary>
/// Streamingassets transpoter.
/// </summary>
public class StreamingAssetsTranspoter : MonoBehaviour
{
	const string protocol = "";

	public delegate void OnCompleteCallback(byte[] data);

	public IEnumerator TransportFromLuaRootListToPersistentDataPath()
	{
		WWW www = new WWW(string.Empty + Application.streamingAssetsPath + "/" + "LuaRootList.txt");
		// Yielding 0 waits one frame between polls until the request finishes.
		while(!www.isDone)
		{
			yield return 0;
		}

		if(www.error != null)
		{
			Debug.LogError(www.url + " is Error = " + www.error);
			yield break;
		}

		MemoryStream stream = new MemoryStream(www.bytes);
		using(StreamReader reader = new StreamReader(stream, new System.Text.UTF8Encoding(false)))
		{
			www.Dispose();

			while(!reader.EndOfStream)
			{
				// Files are copied one after another, because this routine waits for each nested
				// coroutine; true admits only .bin-like extensions.
				yield return StartCoroutine(TransportToPersistentDataPath("LuaRoot/" + reader.ReadLine(), true));
			}
		}
		stream.Dispose();
	}

	public IEnumerator TransportToPersistentDataPath(string file_path, bool loadable_bin)
	{
		// When loadable_bin is true, only extensions containing "bin" pass, and otherwise only
		// those containing "lua"; other files are skipped without a log.
		if(loadable_bin && !Path.GetExtension(file_path).Contains("bin"))
		{
			yield break;
		}

		if(!loadable_bin && !Path.GetExtension(file_path).Contains("lua"))
		{
			yield break;
		}

		OnCompleteCallback callback = (byte[] data) =>
		{
			string file_path_tmp = persistentDataPath + "/" + file_path;
			// The prefix always adds a slash, so LastIndexOf finds one even when file_path has no
			// folder.
			string path_tmp = file_path_tmp.Substring(0, file_path_tmp.LastIndexOf("/"));

			if(!Directory.Exists(path_tmp))
			{
				Directory.CreateDirectory(path_tmp);
			}

			System.IO.File.WriteAllBytes(file_path_tmp, data);
		};

		yield return StartCoroutine(GetPersistentData(file_path, callback));
	}

	public IEnumerator TransportFromServer(string file_path)
	{
		OnCompleteCallback callback = (byte[] data) =>
		{
			string file_path_tmp = persistentDataPath + "/" + file_path;
			string path_tmp = file_path_tmp.Substring(0, file_path_tmp.LastIndexOf("/"));

			if(!Directory.Exists(path_tmp))
			{
				Directory.CreateDirectory(path_tmp);
			}

			System.IO.File.WriteAllBytes(file_path_tmp, data);
		};

		// Returns the download routine unstarted, so the caller must run it with StartCoroutine.
		return GetServerData(file_path, callback);
	}

	public IEnumerator GetPersistentData(string file_path, OnCompleteCallback callback)
	{
		Debug.Log(string.Empty + Application.streamingAssetsPath + "/" + file_path);
		WWW www = new WWW(string.Empty + Application.streamingAssetsPath + "/" + file_path);
		while(!www.isDone)
		{
			yield return 0;
		}

		// error is null on success, and the bytes are used only after this check.
		if(www.error != null)
		{
			Debug.LogError(www.url + " is Error = " + www.error);
			yield break;
		}

		callback(www.bytes);
		// errorでないなら メモリ解放
		www.Dispose();
	}

	public IEnumerator GetServerData(string file_path, OnCompleteCallback callback)
	{
		Debug.Log(serverRootDataPath + "/" + file_path);
		WWW www = new WWW(serverRootDataPath + "/" + file_path);
		while(!www.isDone)
		{
			yield return 0;
		}

		if(www.error != null)
		{
			Debug.LogError(www.url + " is Error = " + www.error);
			yield break;
		}

		callback(www.bytes);
		// errorでないなら メモリ解放
		www.Dispose();
	}

	public static string persistentDataPath
	{
		get { return Application.persistentDataPath; }
	}

	public static string serverRootDataPath
	{
		get { return "http://127.0.0.1:80"; }
	}
}
