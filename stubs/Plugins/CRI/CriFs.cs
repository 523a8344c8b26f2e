// Stand-in for the CRI File System plug-in (CriFsBinder, CriFsUtility and its requests), written
// from the callers in src/ (src/CRI/BindModule.cs): binding, loading and installing do the real
// file and HTTP work. A stand-in CPK is a zip archive whose entry names are the file names it holds.
// URLs go through UnityEngine.WWW, so the engine stand-in's host map (UNITY_WWW_HOSTS) applies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

/// <summary>
/// ファイルを探す先（ディレクトリ・ファイル・CPK）の集まり
/// </summary>
public class CriFsBinder : IDisposable
{
	/// <summary>一つのバインド</summary>
	internal class Binding
	{
		public uint id;
		public CriFsBinder owner;
		public string path;
		public int priority;
		public bool is_directory;
		public HashSet<string> cpk_entries;		//CPKの場合のみ
	}

	static uint next_id_ = 1;
	static Dictionary<uint, Binding> bindings_ = new Dictionary<uint, Binding>();

	static CriFsBinder() { Engine.OnReset(() => { next_id_ = 1; bindings_.Clear(); }); }

	internal static uint Add(CriFsBinder owner, string path, bool is_directory, HashSet<string> cpk_entries)
	{
		var binding = new Binding { id = next_id_++, owner = owner, path = path, is_directory = is_directory, cpk_entries = cpk_entries };
		bindings_.Add(binding.id, binding);
		return binding.id;
	}

	public static void Unbind(uint bindId)
	{
		bindings_.Remove(bindId);
	}

	public static void SetPriority(uint bindId, int priority)
	{
		Binding binding;
		if (bindings_.TryGetValue(bindId, out binding))
		{
			binding.priority = priority;
		}
	}

	/// <summary>
	/// バインドした中からファイルを読む（優先度の高い順、同じならバインド順）。無ければnull
	/// </summary>
	internal byte[] Read(string name)
	{
		name = name.Replace('\\', '/');
		var list = new List<Binding>();
		foreach (var binding in bindings_.Values)
		{
			if (binding.owner == this) list.Add(binding);
		}
		list.Sort((a, b) => a.priority != b.priority ? b.priority.CompareTo(a.priority) : a.id.CompareTo(b.id));
		foreach (var binding in list)
		{
			if (binding.cpk_entries != null)
			{
				if (binding.cpk_entries.Contains(name))
				{
					using (var zip = ZipFile.OpenRead(binding.path))
					using (var stream = zip.GetEntry(name).Open())
					using (var bytes = new MemoryStream())
					{
						stream.CopyTo(bytes);
						return bytes.ToArray();
					}
				}
			}
			else if (binding.is_directory)
			{
				var path = Path.Combine(binding.path, name);
				if (File.Exists(path)) return File.ReadAllBytes(path);
			}
			else if (Path.GetFileName(binding.path) == name && File.Exists(binding.path))
			{
				return File.ReadAllBytes(binding.path);
			}
		}
		return null;
	}

	/// <summary>
	/// パスをファイルとして解決する：バインダが在って相対パスならバインド先から、それ以外はファイルから
	/// （相対パスはStreamingAssets基準）。無ければnull
	/// </summary>
	internal static byte[] ReadFile(CriFsBinder binder, string path)
	{
		if (binder != null && !Path.IsPathRooted(path))
		{
			return binder.Read(path);
		}
		if (!Path.IsPathRooted(path))
		{
			path = Path.Combine(CriWare.streamingAssetsPath, path);
		}
		return File.Exists(path) ? File.ReadAllBytes(path) : null;
	}

	public void Dispose()
	{
		var ids = new List<uint>();
		foreach (var binding in bindings_.Values)
		{
			if (binding.owner == this) ids.Add(binding.id);
		}
		foreach (var id in ids)
		{
			Unbind(id);
		}
	}
}

/// <summary>
/// 非同期リクエストの基底
/// </summary>
public class CriFsRequest : IDisposable
{
	protected bool done_;
	/// <summary>URLから取りに行っている間のWWW</summary>
	protected WWW www_;

	/// <summary>
	/// Work happens only when isDone or progress is read, so a request nobody polls never moves;
	/// the CRI plug-in advances its requests every frame on its own.
	/// </summary>
	public bool isDone { get { if (!done_) Update(); return done_; } }
	public string error { get; protected set; }

	/// <summary>進める（完了したらdone_を立てる）</summary>
	protected virtual void Update()
	{
	}

	protected void Done(string in_error)
	{
		error = in_error;
		done_ = true;
	}

	public virtual void Stop()
	{
		if (www_ != null)
		{
			www_.Dispose();
			www_ = null;
		}
		if (!done_) Done("stopped");
	}

	public Coroutine WaitForDone(MonoBehaviour mb)
	{
		return mb.StartCoroutine(CheckDone());
	}

	IEnumerator CheckDone()
	{
		while (!isDone)
		{
			yield return null;
		}
	}

	public virtual void Dispose()
	{
		Stop();
	}

	/// <summary>URLならWWWで取りに行く</summary>
	internal static bool IsUrl(string path)
	{
		return path.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
			|| path.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
			|| path.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
	}
}

/// <summary>
/// ファイル読み込みリクエスト
/// </summary>
public class CriFsLoadFileRequest : CriFsRequest
{
	CriFsBinder binder_;
	string path_;

	public byte[] bytes { get; private set; }

	internal CriFsLoadFileRequest(CriFsBinder binder, string path)
	{
		binder_ = binder;
		path_ = path;
		if (IsUrl(path)) www_ = new WWW(path);
	}

	protected override void Update()
	{
		if (www_ != null)
		{
			if (!www_.isDone) return;
			if (string.IsNullOrEmpty(www_.error)) bytes = www_.bytes;
			Done(string.IsNullOrEmpty(www_.error) ? null : www_.error);
			www_.Dispose();
			www_ = null;
			return;
		}
		try
		{
			bytes = CriFsBinder.ReadFile(binder_, path_);
			Done(bytes == null ? "file not found: " + path_ : null);
		}
		catch (Exception e)
		{
			Done(e.Message);
		}
	}
}

/// <summary>
/// バインドリクエスト
/// </summary>
public class CriFsBindRequest : CriFsRequest
{
	internal enum Kind { Cpk, Directory, File }

	public uint bindId { get; private set; }

	internal CriFsBindRequest(CriFsBinder binder, string path, Kind kind)
	{
		// Binding finishes inside the constructor, so the request is already done when BindCpk,
		// BindDirectory or BindFile returns; the CRI plug-in binds asynchronously.
		try
		{
			if (kind == Kind.Cpk)
			{
				//CPK（zip）の中身の名前を覚えておく
				var entries = new HashSet<string>();
				using (var zip = ZipFile.OpenRead(path))
				{
					foreach (var entry in zip.Entries)
					{
						entries.Add(entry.FullName.Replace('\\', '/'));
					}
				}
				bindId = CriFsBinder.Add(binder, path, false, entries);
			}
			else if (kind == Kind.Directory ? Directory.Exists(path) : File.Exists(path))
			{
				bindId = CriFsBinder.Add(binder, path, kind == Kind.Directory, null);
			}
			else
			{
				Done("not found: " + path);
				return;
			}
			Done(null);
		}
		catch (Exception e)
		{
			Done(e.Message + ": " + path);
		}
	}
}

/// <summary>
/// インストール（コピーまたはダウンロードして保存）リクエスト
/// </summary>
public class CriFsInstallRequest : CriFsRequest
{
	CriFsBinder binder_;

	public string sourcePath { get; private set; }
	public string destinationPath { get; private set; }
	public float progress { get { if (!done_) Update(); return done_ ? 1.0f : www_ != null ? www_.progress : 0.0f; } }

	internal CriFsInstallRequest(CriFsBinder binder, string src_path, string dst_path)
	{
		binder_ = binder;
		sourcePath = src_path;
		destinationPath = dst_path;
		if (IsUrl(src_path)) www_ = new WWW(src_path);
	}

	protected override void Update()
	{
		byte[] data = null;
		if (www_ != null)
		{
			if (!www_.isDone) return;
			string www_error = www_.error;
			if (string.IsNullOrEmpty(www_error)) data = www_.bytes;
			www_.Dispose();
			www_ = null;
			if (data == null)
			{
				Done(www_error);
				return;
			}
		}
		try
		{
			if (data == null)
			{
				// A local source is copied whole within one poll, so the first read of progress
				// already gives 1.0, where the plug-in reports progress during the install.
				data = CriFsBinder.ReadFile(binder_, sourcePath);
				if (data == null)
				{
					Done("file not found: " + sourcePath);
					return;
				}
			}
			var dir = Path.GetDirectoryName(destinationPath);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllBytes(destinationPath, data);
			Done(null);
		}
		catch (Exception e)
		{
			Done(e.Message);
		}
	}
}

/// <summary>
/// ファイルシステムの入口
/// </summary>
public static class CriFsUtility
{
	public static CriFsLoadFileRequest LoadFile(string path, int readUnitSize)
	{
		// readUnitSize is ignored here, while the CRI plug-in reads the file in units of that
		// size.
		return new CriFsLoadFileRequest(null, path);
	}

	public static CriFsLoadFileRequest LoadFile(CriFsBinder binder, string path, int readUnitSize)
	{
		return new CriFsLoadFileRequest(binder, path);
	}

	public static CriFsBindRequest BindCpk(CriFsBinder targetBinder, string srcPath)
	{
		return new CriFsBindRequest(targetBinder, srcPath, CriFsBindRequest.Kind.Cpk);
	}

	public static CriFsBindRequest BindDirectory(CriFsBinder targetBinder, string srcPath)
	{
		return new CriFsBindRequest(targetBinder, srcPath, CriFsBindRequest.Kind.Directory);
	}

	public static CriFsBindRequest BindFile(CriFsBinder targetBinder, string srcPath)
	{
		return new CriFsBindRequest(targetBinder, srcPath, CriFsBindRequest.Kind.File);
	}

	public static CriFsInstallRequest Install(CriFsBinder srcBinder, string srcPath, string dstPath)
	{
		return new CriFsInstallRequest(srcBinder, srcPath, dstPath);
	}
}
