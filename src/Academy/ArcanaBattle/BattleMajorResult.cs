/*
 * Shows the end-of-battle result table. Preparation moves every row off-screen and creates a new
 * MajorResultData. The caller fills result_data and calls SetData to copy the values into the
 * rows' sprite numbers, then MoveStart darkens the background and slides the rows in one after
 * another. The last row's tween ends in MoveEnd, which enables the shared screen button. Tapping
 * it runs PushSkipButton, which disables the button, removes the dark background, hides this panel
 * and calls push_end.
 */
using System;
using UnityEngine;
using System.Collections;
using Academy.Common;
using Academy.UI;

namespace Academy.ArcanaBattle
{
	[RequireComponent(typeof(UIPanel))]
	[AddComponentMenu("ArcanaBattle/BattleMajorResult")]
	public class BattleMajorResult : BattleObjectBase
	{
		/// <summary>
		/// A plain holder that only SetData reads; each field is 0 until the caller sets it.
		/// </summary>
		public class MajorResultData
		{
			public int total_damage;
			public int discovery;
			public int subjugation;
			public int personal_point;
			public int personal_point_total;
			public int time_bonus;
			public int class_point;
			public int class_point_total;
			public int activebattle_bonus;
		}
		
		[SerializeField]
		private MoveObject total_damage_ = null;
		[SerializeField]
		private MoveObject discovery_ = null;
		[SerializeField]
		private MoveObject subjugation_ = null;
		[SerializeField]
		private MoveObject personal_ = null;
		[SerializeField]
		private MoveObject personal_total_ = null;
		[SerializeField]
		private MoveObject time_point_ = null;
		[SerializeField]
		private MoveObject class_point_ = null;
		[SerializeField]
		private MoveObject class_point_total_ = null;
		[SerializeField]
		private GameObject line_obj_ = null;
		[SerializeField]
		private MoveObject activebattle_ = null;
		
		/// <summary>
		/// PushSkipButton calls this with no null check, so it must be assigned before the button
		/// can be tapped.
		/// </summary>
		public PushDelegate push_end
		{
			get;
			set;
		}
		
		public MajorResultData result_data
		{
			get;
			set;
		}
		
		public override void Preparation( ArcanaBattleController in_controller )
		{
			base.Preparation(in_controller);
			
			result_data = new MajorResultData();
			
			// Rows start at local x -900 and tween to x 0. line_obj_ is not moved here, so it
			// starts wherever the scene places it.
			Vector3 pos = new Vector3(-900.0f, 0.0f, 0.0f);
			total_damage_.main_obj.transform.localPosition = pos;
			discovery_.main_obj.transform.localPosition = pos;
			subjugation_.main_obj.transform.localPosition = pos;
			personal_.main_obj.transform.localPosition = pos;
			personal_total_.main_obj.transform.localPosition = pos;
			time_point_.main_obj.transform.localPosition = pos;
			class_point_.main_obj.transform.localPosition = pos;
			class_point_total_.main_obj.transform.localPosition = pos;

			activebattle_.main_obj.transform.localPosition = pos;

			
		}
		
		/// <summary>
		/// Reads result_data, which Preparation creates, so this must run after Preparation and
		/// after the caller fills the values.
		/// </summary>
		public void SetData()
		{
			total_damage_.number.SetNum(result_data.total_damage);
			discovery_.number.SetNum(result_data.discovery);
			subjugation_.number.SetNum(result_data.subjugation);
			personal_.number.SetNum(result_data.personal_point);
			personal_total_.number.SetNum(result_data.personal_point_total);
			time_point_.number.SetNum(result_data.time_bonus);
			class_point_.number.SetNum(result_data.class_point);
			class_point_total_.number.SetNum(result_data.class_point_total);
			activebattle_.number.SetNum(result_data.activebattle_bonus);
		}
		
		public void MoveStart()
		{
			GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 10, 10, 0.7f, 0);
			
			// Each of the ten tweens lasts 0.3 s and starts 0.3 s after the one before, at delays
			// 0, 0.3, … 2.7. The last row, class point total, lands at 3.0 s. Rows appear in a
			// different order from the fields: the active-battle bonus comes third.
			float delay = 0.0f;
			float to_time = 0.3f;

			SetTween(total_damage_.main_obj, to_time, delay);
			delay += to_time;
			
			SetTween(discovery_.main_obj, to_time, delay);
			delay += to_time;
			
			SetTween(activebattle_.main_obj, to_time, delay);
			delay += to_time;

			SetTween(subjugation_.main_obj, to_time, delay);
			delay += to_time;
			
			SetTween(personal_.main_obj, to_time, delay);
			delay += to_time;
			
			SetTween(personal_total_.main_obj, to_time, delay);
			delay += to_time;
			
			SetTween(line_obj_, to_time, delay);
			delay += to_time;
			
			SetTween(time_point_.main_obj, to_time, delay);
			delay += to_time;
			
			SetTween(class_point_.main_obj, to_time, delay);
			delay += to_time;
			
			SetTween(class_point_total_.main_obj, to_time, delay, true);
			delay += to_time;
		}
		
		/// <summary>
		/// Moves obj to local x 0. The start of every tween calls StartPlaySe on this object, so
		/// each row plays a sound, and only the is_finish tween calls MoveEnd. iTween finds both
		/// methods by name.
		/// </summary>
		private void SetTween(GameObject obj, float to_time, float delay_time, bool is_finish=false)
		{
			Hashtable hash = new Hashtable();
			hash.Add("islocal", true);
			hash.Add("x", 0);
			hash.Add("delay",  delay_time);
			hash.Add("time", to_time);
			hash.Add("onstart",  "StartPlaySe");
			hash.Add("onstarttarget",  this.gameObject);
			hash.Add("easetype", iTween.EaseType.easeOutQuart);

			if ( is_finish == true )
			{
				hash.Add("oncomplete",  "MoveEnd");
				hash.Add("oncompletetarget",  this.gameObject);
			}
			
			iTween.MoveTo(obj, hash);
		}

		void StartPlaySe()
		{
			CRI.AtomAudioPlayer.Play("ANSWER_ODDS_BAR", false, false);
		}
		
		
		void MoveEnd()
		{
			//ボタンを有効にする
			if ( battle_.screen_button != null )
			{
				// Earlier delegates are cleared first, so only PushSkipButton handles the tap.
				battle_.screen_button.DelegateClear();
				battle_.screen_button.SetDelegate(PushSkipButton);
				battle_.screen_button.gameObject.SetActive(true);
			
			
				var collider = battle_.screen_button.gameObject.transform.GetComponent<BoxCollider>();
			
				if( collider )
				{
					collider.enabled = true;
				}
			}
		}
		
		void PushSkipButton(Int32 flag)
		{

			if ( battle_.screen_button != null )
			{

				// The button is cleared and deactivated before push_end runs, so a second tap
				// cannot call it again.
				battle_.screen_button.DelegateClear();

				battle_.screen_button.gameObject.SetActive(false);


				var collider = battle_.screen_button.gameObject.transform.GetComponent<BoxCollider>();

				if( collider )
				{
					collider.enabled = false;
				}
			}

			GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
			
			Hide(HideStates.Hide);
			
			push_end();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			total_damage_ = null;
			discovery_ = null;
			subjugation_ = null;
			personal_ = null;
			personal_total_ = null;
			time_point_ = null;
			class_point_ = null;
			class_point_total_ = null;
			line_obj_ = null;
			activebattle_ = null;
		}

		
		/// <summary>
		/// Pairs a row object that is moved with the sprite number it shows.
		/// </summary>
		[System.Serializable]
		private class MoveObject
		{
			public GameObject main_obj;
			public SpriteNumber number;
		}
	}
}
