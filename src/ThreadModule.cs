using System;
using System.Threading;

/// <summary>
/// Threadを管理するクラスの親
/// </summary>
public class ThreadModule : IDisposable {
	// スレッド
	private Thread _th;

	/// <summary>
	/// コンストラクタに処理のメソッドを入れておく
	/// </summary>
	public ThreadModule(ThreadStart thread)
	{
		_th = new Thread(thread);
	}

	/// <summary>
	/// 優先度
	/// </summary>
	public ThreadPriority priority
	{
		get	{ return _th.Priority; }
		set { _th.Priority = value; }
	}

	/// <summary>
	/// スレッドが走っているかどうか調べるメソッド
	/// </summary>
	public bool isAlive
	{
		get { return _th.IsAlive; }
	}

	/// <summary>
	/// スレッドの状態
	/// </summary>
	public ThreadState state
	{
		get { return _th.ThreadState; }
	}

	/// <summary>
	/// スレッドをスタートさせる
	/// </summary>
	public void Start()
	{
		_th.Start();
	}

	/// <summary>
	/// スレッドの終了を待つ
	/// </summary>
	public void Join()
	{
		_th.Join();
	}

	/// <summary>
	/// スレッドを中止する
	/// </summary>
	public void Abort()
	{
		// Thread.Abort is not supported on every runtime and may throw
		// PlatformNotSupportedException.
		_th.Abort();
	}
	
    /// <summary>
    /// スレッドを中止して破棄する
    /// </summary>
	public void Dispose()
	{
		// After Dispose the thread is null, so any further member call throws
		// NullReferenceException.
		_th.Abort();
		_th = null;
	}
}
