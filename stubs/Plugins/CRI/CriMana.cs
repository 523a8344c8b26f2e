// Stand-in for the CRI Sofdec2 movie plug-in (CriManaPlayer), written from the callers in src/
// (src/CRI/ManaMoviePlayer.cs and the battle and arcana-book views). SetFile checks that the movie
// file is there (through a binder or on disk); playback is plain: a movie plays through the frame
// it starts in and ends on a later frame, unless it loops.
using UnityEngine;

/// <summary>
/// 動画プレイヤー
/// </summary>
public class CriManaPlayer : MonoBehaviour
{
	public enum Status
	{
		Stop,
		Playing,
		PlayEnd,
	}

	public enum SetMode
	{
		New,
		/// <summary>ファイルを設定してすぐ再生する</summary>
		LOAD_AND_START,
		READ_FROM_FILE,
	}

	public bool loop;
	public float speed = 1.0f;
	public bool flipTopBottom;
	public bool flipLeftRight;
	public Material movieMaterial { get; private set; }

	string file_;
	Status status_ = Status.Stop;
	int start_frame_;

	/// <summary>
	/// 動画ファイルを設定する。ファイルが無ければfalse
	/// </summary>
	public bool SetFile(CriFsBinder binder, string moviePath, SetMode setMode = SetMode.New)
	{
		bool found = binder != null && !System.IO.Path.IsPathRooted(moviePath)
			? binder.Read(moviePath) != null
			: System.IO.File.Exists(System.IO.Path.IsPathRooted(moviePath) ? moviePath : System.IO.Path.Combine(CriWare.streamingAssetsPath, moviePath));
		if (!found)
		{
			Debug.LogWarning("[CRIWARE] movie not found: " + moviePath);
			return false;
		}
		file_ = moviePath;
		if (setMode == SetMode.LOAD_AND_START)
		{
			Play();
		}
		return true;
	}

	public void Prepare()
	{
		if (movieMaterial == null)
		{
			movieMaterial = new Material(Shader.Find("Unlit/Texture"));
		}
	}

	public void Play()
	{
		if (file_ == null)
		{
			return;
		}
		Prepare();
		start_frame_ = Time.frameCount;
		status_ = Status.Playing;
	}

	public void Stop()
	{
		status_ = Status.Stop;
	}

	/// <summary>一時停止は無いので常にfalse</summary>
	public bool IsPaused()
	{
		return false;
	}

	public Status GetStatus()
	{
		if (status_ == Status.Playing && !loop && Time.frameCount > start_frame_)
		{
			status_ = Status.PlayEnd;
		}
		return status_;
	}
}
