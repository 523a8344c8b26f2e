// Stand-in for the CRI ADX2 sound plug-in (CriAtom, CriAtomEx, CriAtomExPlayer, CriAtomExPlayback,
// CriAtomExAcb, CriAtomEx3dSource), written from the callers in src/ (src/CRI/AtomAudioPlayer.cs,
// AtomAudioMixer.cs, src/Academy/Common/CRISoundManager.cs). Cue sheets and the ACF are read from
// their files (through a binder or from disk); playback is plain: a started cue plays through the
// frame it starts in and ends on a later frame, unless it loops, is paused or is stopped.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// キューシート（ACB）の中身：ファイル中の名前（NUL・改行区切りの文字列）をキュー名とする
/// </summary>
public class CriAtomExAcb
{
	List<string> cue_names_ = new List<string>();

	internal CriAtomExAcb(byte[] data)
	{
		foreach (var name in Encoding.UTF8.GetString(data).Split('\0', '\r', '\n'))
		{
			if (name.Length > 0 && !cue_names_.Contains(name)) cue_names_.Add(name);
		}
	}

	public bool Exists(string cueName)
	{
		return cue_names_.Contains(cueName);
	}

	public CriAtomEx.CueInfo[] GetCueInfoList()
	{
		var list = new CriAtomEx.CueInfo[cue_names_.Count];
		for (int i = 0; i < list.Length; i++)
		{
			// Cue ids here are only positions in the name list (0, 1, 2 and so on); in the CRI
			// plug-in each cue's id comes from its authoring data, so ids need not be consecutive.
			list[i].id = i;
			list[i].name = cue_names_[i];
		}
		return list;
	}
}

/// <summary>
/// 登録したキューシート
/// </summary>
public class CriAtomCueSheet
{
	public string name;
	public string acbFile;
	public string awbFile;
	public CriAtomExAcb acb;
}

/// <summary>
/// サウンドの設定とキューシートを持つコンポーネント
/// </summary>
public class CriAtom : MonoBehaviour
{
	public bool dontDestroyOnLoad;

	static Dictionary<string, CriAtomCueSheet> cue_sheets_ = new Dictionary<string, CriAtomCueSheet>();
	static Dictionary<string, float> category_volumes_ = new Dictionary<string, float>();

	static CriAtom() { Engine.OnReset(() => { cue_sheets_.Clear(); category_volumes_.Clear(); }); }

	public static CriAtomCueSheet AddCueSheet(string name, string acbFile, string awbFile, CriFsBinder binder = null)
	{
		var sheet = new CriAtomCueSheet { name = name, acbFile = acbFile, awbFile = awbFile };
		var data = CriFsBinder.ReadFile(binder, acbFile);
		if (data != null)
		{
			sheet.acb = new CriAtomExAcb(data);
		}
		else
		{
			Debug.LogWarning("[CRIWARE] ACB not found: " + acbFile);
		}
		cue_sheets_[name] = sheet;
		return sheet;
	}

	public static void RemoveCueSheet(string name)
	{
		cue_sheets_.Remove(name);
	}

	public static CriAtomExAcb GetAcb(string cueSheetName)
	{
		CriAtomCueSheet sheet;
		return cue_sheets_.TryGetValue(cueSheetName, out sheet) ? sheet.acb : null;
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		category_volumes_[name] = volume;
	}

	public static void SetCategoryVolume(int id, float volume)
	{
		// A volume set by id is stored under "#" plus the id, so GetCategoryVolume with the
		// category's name does not see it; in the CRI plug-in, the id and the name address the
		// same category.
		category_volumes_["#" + id] = volume;
	}

	public static float GetCategoryVolume(string name)
	{
		float volume;
		return category_volumes_.TryGetValue(name, out volume) ? volume : 1.0f;
	}
}

/// <summary>
/// ライブラリ全体の設定
/// </summary>
public static class CriAtomEx
{
	public enum SoundRendererType
	{
		Native,
	}

	public enum ResumeMode
	{
		PausedPlayback,
	}

	public struct CueInfo
	{
		public int id;
		public string name;
	}

	static byte[] acf_;

	static CriAtomEx() { Engine.OnReset(() => acf_ = null); }

	public static void RegisterAcf(CriFsBinder binder, string acfPath)
	{
		acf_ = CriFsBinder.ReadFile(binder, acfPath);
		if (acf_ == null)
		{
			Debug.LogWarning("[CRIWARE] ACF not found: " + acfPath);
		}
	}

	public static void UnregisterAcf()
	{
		acf_ = null;
	}
}

/// <summary>
/// 再生一回分の状態
/// </summary>
internal class CriAtomExPlaybackState
{
	public bool paused;
	public bool stopped;
}

/// <summary>
/// 再生一回分の操作（既定値は何も指さない）
/// </summary>
public struct CriAtomExPlayback
{
	internal CriAtomExPlaybackState state_;

	public void Stop()
	{
		if (state_ != null) state_.stopped = true;
	}

	public void Pause()
	{
		Pause(true);
	}

	public void Pause(bool sw)
	{
		if (state_ != null) state_.paused = sw;
	}

	public void Resume(CriAtomEx.ResumeMode mode)
	{
		if (state_ != null) state_.paused = false;
	}

	public bool IsPaused()
	{
		return state_ != null && state_.paused;
	}
}

/// <summary>
/// 3Dサウンドの音源（値のみ）
/// </summary>
public class CriAtomEx3dSource : IDisposable
{
	public void Dispose()
	{
	}
}

/// <summary>
/// キューの再生プレイヤー
/// </summary>
public class CriAtomExPlayer : IDisposable
{
	public enum Status
	{
		Stop,
		Prep,
		Playing,
		PlayEnd,
	}

	CriAtomExAcb acb_;
	string cue_name_;
	bool loop_;
	float volume_ = 1.0f;
	long start_time_;
	int fade_in_time_;
	int fade_out_time_;
	int fade_in_start_offset_;
	int fade_out_end_delay_;
	bool fader_;
	CriAtomEx.SoundRendererType renderer_type_;

	Status status_ = Status.Stop;
	int start_frame_;
	CriAtomExPlaybackState current_;
	List<CriAtomExPlaybackState> playbacks_ = new List<CriAtomExPlaybackState>();

	public void SetCue(CriAtomExAcb acb, string name)
	{
		acb_ = acb;
		cue_name_ = name;
	}

	public CriAtomExPlayback Start()
	{
		current_ = new CriAtomExPlaybackState();
		playbacks_.Add(current_);
		start_frame_ = Time.frameCount;
		// Start goes straight to Playing, whereas the CRI player passes through Prep while it
		// prepares the cue's data.
		status_ = Status.Playing;
		return new CriAtomExPlayback { state_ = current_ };
	}

	public void Stop()
	{
		foreach (var playback in playbacks_)
		{
			playback.stopped = true;
		}
		playbacks_.Clear();
		current_ = null;
		status_ = Status.Stop;
	}

	/// <summary>
	/// 最後の再生が止められたか、ループでなく開始フレームを過ぎたら再生終了
	/// </summary>
	public Status GetStatus()
	{
		if (status_ == Status.Playing && current_ != null)
		{
			if (current_.stopped || (!loop_ && !current_.paused && Time.frameCount > start_frame_))
			{
				current_.stopped = true;
				status_ = Status.PlayEnd;
			}
		}
		return status_;
	}

	public void SetVolume(float volume) { volume_ = volume; }
	public void Loop(bool sw) { loop_ = sw; }
	public void SetStartTime(long startTimeMs) { start_time_ = startTimeMs; }
	public void SetFadeInTime(int ms) { fade_in_time_ = ms; }
	public void SetFadeOutTime(int ms) { fade_out_time_ = ms; }
	public void SetFadeInStartOffset(int ms) { fade_in_start_offset_ = ms; }
	public void SetFadeOutEndDelay(int ms) { fade_out_end_delay_ = ms; }
	public void AttachFader() { fader_ = true; }
	public void DetachFader() { fader_ = false; }
	public void SetSoundRendererType(CriAtomEx.SoundRendererType type) { renderer_type_ = type; }

	/// <summary>設定を再生中の音に反映する（値のみなので何もしない）</summary>
	public void UpdateAll()
	{
	}

	public void Dispose()
	{
		Stop();
	}
}
