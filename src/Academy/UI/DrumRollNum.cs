/*
 * One digit reel of a drum roll. Its child transforms are the reel faces, taken in hierarchy
 * order, and each face's name is parsed as the digit it shows, so the names must match their child
 * index. reel_center_ centers the reel on a face, and NumSet, ReelNumMove and GetCenterNum all
 * work through it.
 */
using UnityEngine;

namespace Academy.UI {
public class DrumRollNum : MonoBehaviour {
	[SerializeField]
	private UICenterOnChild reel_center_;
	private Transform[] reel_transform_;

	/// <summary>
	/// Built lazily on first access, which also hooks reel_center_.onFinished.
	/// </summary>
	public Transform[] reel_transform {
		get {
			if(reel_transform_ == null) {
				SetReel();
			}
			return reel_transform_;
		}
	}

	public void NumSet(int num, bool is_fast = false) {
		if(!is_fast) {
			reel_center_.CenterOn(reel_transform[num]);
		}
		else {
			// A very large spring strength makes the centering effectively instant. The original
			// strength is restored right afterwards so that later moves still animate.
			float back_spring_strength = reel_center_.springStrength;
			reel_center_.springStrength = 100000000.0f;
			reel_center_.CenterOn(reel_transform[num]);
			reel_center_.springStrength = back_spring_strength;
		}
	}

	public int GetCenterNum() {
		// Returns 0 when nothing is centered, so an unsettled reel reads as zero.
		if(reel_center_.centeredObject == null) {
			return 0;
		}
		return(int.Parse(reel_center_.centeredObject.name));
	}

	public void ReelNumMove(bool up_move) {

		int target_num = int.Parse(reel_center_.centeredObject.name);
		if(up_move) {
			target_num += 1;
			// Wraps around the reel. With 10 faces, moving up from 9 goes to 0, and moving down
			// from 0 goes to 9.
			if(target_num >= reel_transform.Length ) {
				target_num = 0;
			}
		}
		else {
			target_num -= 1;
			if(target_num < 0) {
				target_num = reel_transform.Length - 1;
			}
		}

		reel_center_.CenterOn(reel_transform[target_num]);
	}

	public void CenterFinished() {
		reel_center_.enabled = true;
	}

	private void SetReel() {
		int count = 0;
	    reel_transform_ = new Transform[transform.childCount];
		foreach(Transform child in transform) {
			reel_transform_[count] = child;
			count += 1;
		}
		// Re-enables the centering component after each move, undoing any disabling done while
		// scrolling.
		reel_center_.onFinished = CenterFinished;
	}
}
}
