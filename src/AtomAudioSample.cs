/*
 * Loads the sound data when the scene starts and offers one test button. Start waits on
 * LoadAtomData, which binds two CPK archives from StreamingAssets, gives each a priority and loads
 * the ACF, the BGM ACB/AWB and the SE ACB through the bind module, one after another. Only after
 * all loads have finished does it register the ACF with AtomAudioPlayer and add the "se" cue
 * sheet. The Load button then lists that sheet's cue names and plays one cue through a free effect
 * slot.
 */
using UnityEngine;
using System.Collections;

public class AtomAudioSample : MonoBehaviour {
    private const string BindFileName00 = "initial.cpk";
    private const string BindFileName01 = "extension.cpk";
    private const string AcfFileName = "SoundConfig.acf";
    private const string BGMAcbFileName = "bgm.acb";
    private const string BGMAwbFileName = "bgm.awb";
    private const string SEAcbFileName = "se.acb";
    
	/// <summary>
	/// Created in Awake, so it already exists when Start's coroutine first uses it.
	/// </summary>
	private CRI.BindModule binder_;


#warning サンプルコードはシーン内のinactiveなオブジェクトにscriptが付いているので，OnDisableを呼んでしまいます．
#warning enableな状態でシーンアクティベートしてください．
	private CRI.AtomAudioMixer mixer;
	
	// Use this for initialization

	void Awake()
	{
		binder_ = new CRI.BindModule();
		
	}
		
	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine, so the scene keeps running while the loads
	/// proceed.
	/// </summary>
	private IEnumerator Start() {
		yield return StartCoroutine(LoadAtomData());
	}
	
	private void OnGUI()
	{
        if(GUILayout.Button("Load"))
        {
            var acb = CRI.AtomAudioPlayer.GetAcb("se");
            // The "se" sheet is added only at the end of LoadAtomData, so this check covers a
            // click that comes before loading has finished.
            if (acb == null) return;
            foreach (var p in acb.GetCueInfoList())
            {
                Debug.Log(p.name);
            }
            CRI.AtomAudioPlayer.PlayOnce("se", "common_cansel");
        }
	}


	private IEnumerator LoadAtomData()
	{
		// Each yield waits for the inner coroutine to finish, so the binds and loads below run
		// strictly in this order.
		yield return StartCoroutine(binder_.BindCpk(this, CRI.BindModule.streamingAssetPath, BindFileName01, false));
		binder_.SetPriority(BindFileName01, 1);

        yield return StartCoroutine(binder_.BindCpk(this, CRI.BindModule.streamingAssetPath, BindFileName00, false));
		binder_.SetPriority(BindFileName00, 0);

		yield return StartCoroutine(binder_.LoadFile(this, AcfFileName));
		yield return StartCoroutine(binder_.LoadFile(this, BGMAcbFileName));
		yield return StartCoroutine(binder_.LoadFile(this, BGMAwbFileName));
		yield return StartCoroutine(binder_.LoadFile(this, SEAcbFileName));
		// _registerAcf also creates the SoundSpeaker object and its playback slots, and it stores
		// the binder that the two-argument _setSheetData on the next line reads, so these two
		// calls must stay in this order.
		CRI.AtomAudioPlayer._registerAcf(binder_.binder, AcfFileName);
		CRI.AtomAudioPlayer._setSheetData("se", SEAcbFileName);
	}
}
