/*
 * Opens and closes a pull-down by scaling a background with a ScaleCurveAnimation while resizing
 * the panel's clip region to match. Open and Close choose a row of the clip and softness tables
 * through index_ and enable Update, which copies the animation's progress into the clip every
 * frame. When the animation reports completion, the end state is applied and Update is switched
 * off again.
 */
using Academy.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Academy.Birthday {
	public class PullDownAnimation : MonoBehaviour {
		[SerializeField]
		UIPanel ui_panel_;					// uipanel

		[SerializeField]
		ScaleCurveAnimation back_ground_scale_move_;	// 背景のスケールアニメーション

		/// <summary>
		/// Row 0 is used while opening, and row 1 while closing and once closed, so both lists need
		/// at least two entries.
		/// </summary>
		[SerializeField]
		List<AnimationData> clip_height_list_ = new List<AnimationData>();

		[SerializeField]
		List<AnimationData> softness_height_list_ = new List<AnimationData>();

		int index_;
		bool is_close_ = true;


		/// <summary>
		/// 閉じているかどうか
		/// </summary>
		public bool is_close {
			get {
				return is_close_;
			}
		}


		[Serializable]
		public class AnimationData {
			public float scale_;
			public float height_;
		}


		/// <summary>
		/// 開く
		/// </summary>
		public void Open() {
			// Open is ignored while already open or opening, and Close likewise ignores a closed
			// pull-down.
			if( !is_close_ ) {
				return;
			}

			enabled = true;
			is_close_ = false;
			index_ = 0;

			back_ground_scale_move_.PlayScaleAimation( 1, () => {
				enabled = false;
				UpdatePullDownAnimation( 1 );
			}, 0 );
		}


		/// <summary>
		/// 閉じる
		/// </summary>
		public void Close( Action in_end ) {
			if( is_close_ ) {
				return;
			}

			enabled = true;
			is_close_ = true;
			index_ = 1;

			back_ground_scale_move_.PlayScaleAimation( 0, () => {
				// The callback is invoked without a null check, so callers must pass one.
				in_end();
				in_end = null;
				enabled = false;
				NowClose();
			}, 0 );
		}


		/// <summary>
		/// アニメーションせずに閉じた状態にする
		/// </summary>
		public void NowClose() {
			is_close_ = true;
			index_ = 1;
			UpdatePullDownAnimation( 1 );
			ui_panel_.RebuildAllDrawCalls();
			ui_panel_.Refresh();
		}


		/// <summary>
		/// アニメーションの更新
		/// </summary>
		/// <param name="in_bunshi">分子</param>
		void UpdatePullDownAnimation( float in_bunshi ) {
			// Clip height is scale_ plus height_ times the progress value; with scale_ 20, height_
			// 200 and progress 0.5 the height is 120.
			ui_panel_.baseClipRegion = new Vector4( 0, 0, 142, clip_height_list_[index_].scale_ + (clip_height_list_[index_].height_ * in_bunshi) );
			ui_panel_.clipSoftness = new Vector2( 4, softness_height_list_[index_].scale_ + (softness_height_list_[index_].height_ * in_bunshi) );
			
		}


		// Update is called once per frame
		void Update() {
			// Runs only between an Open or Close call and the end of its animation.
			UpdatePullDownAnimation( back_ground_scale_move_.bunshi );
		}


		void Awake() {
			enabled = false;
		}
	}
}
