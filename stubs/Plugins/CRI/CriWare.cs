// Stand-in for the CRIWARE plug-in's common parts (CriWare, CriWareInitializer, CriFsConfig), written
// from the callers in src/ (src/CRI/BindModule.cs, src/Academy/GameSystem.cs): plain, they hold the
// file-system settings that BindModule reads.
using UnityEngine;

/// <summary>
/// CRIWARE共通
/// </summary>
public static class CriWare
{
	/// <summary>CRIが相対パスの基準にするStreamingAssetsのパス</summary>
	public static string streamingAssetsPath
	{
		get { return Application.streamingAssetsPath; }
	}
}

/// <summary>
/// ファイルシステムの設定
/// </summary>
[System.Serializable]
public class CriFsConfig
{
	public int numberOfLoaders = 16;
	public int numberOfBinders = 8;
	public int numberOfInstallers = 2;
	public int installBufferSize = 4096;
}

/// <summary>
/// ライブラリ初期化コンポーネント
/// </summary>
public class CriWareInitializer : MonoBehaviour
{
	public CriFsConfig fileSystemConfig = new CriFsConfig();

	/// <summary>ライブラリの初期化（設定を持つだけなので何もしない）</summary>
	public void Initialize()
	{
	}
}
