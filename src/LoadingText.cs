/*
 * Animates a label as "Loading" followed by zero to three dots, adding one dot every
 * now_loading_time_ seconds and then wrapping back to none. It restarts on each enable and stops
 * on disable.
 */
using System.Collections;

using StringBuilder = System.Text.StringBuilder;

public class LoadingText : UnityEngine.MonoBehaviour {
	//　定数
	private const string const_label_base_ = "Loading";
	private const string const_label_progress_ = ".";
	private const int const_label_progress_max_ = 4;

	[UnityEngine.SerializeField]
	private float now_loading_time_ = 0.5f;			//　ロード中表示間隔
	[UnityEngine.SerializeField]
	private UILabel now_loading_label_ = null;	//　ロード中表示ラベル

	private IEnumerator progress_;

	//-------------------------------------------------
	//　ラベルのセッティング
	private void SetTextProgress(int num) {
		string text = string.Empty;
		text += const_label_base_;

		// Insert with a count repeats the dot num times, so num 2 appends "..".
		text += new StringBuilder().Insert( 0, const_label_progress_, num );
		
		now_loading_label_.text = text;
	}

	//  ローディングの表示繰り返し
	private IEnumerator LabelProgress() {
		int i = 0;
		while ( true ) {
			SetTextProgress( i );
			yield return new UnityEngine.WaitForSeconds( now_loading_time_ );
			// The modulo by 4 keeps i within 0..3.
			i = ( i + 1 ) % const_label_progress_max_;				
		}
	}

	//-------------------------------------------------
	private void OnEnable() {
		if ( progress_ != null ) {
			// Stops any earlier run, so that only one loop updates the label and each enable
			// starts from no dots.
			StopCoroutine( progress_ );
		}
		progress_ = LabelProgress();
		StartCoroutine( progress_ );
	}
	private void OnDisable() {
		if ( progress_ != null ) {
			StopCoroutine( progress_ );
			progress_ = null;
		}
	}
	private void OnDestroy() {
		if ( progress_ != null ) {
			StopCoroutine( progress_ );
			progress_ = null;
		}

		now_loading_label_ = null;
	}
}
