/*
 * Fills one schedule row from a server schedule entry: a date and time taken from one of the
 * entry's Unix timestamps, and a status shown either as a label or as one of several sprites.
 * SetActiveSchedule swaps between the filled row and an empty placeholder, and SetLabelColor
 * recolours every label in label_list_.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.Common;

namespace Academy
{
	namespace ClassRoom
	{
		public class ScheduleItem
		: MonoBehaviour
		{
			#region SerializeField

			[SerializeField]
			private GameObject root_object_ = null;

			[SerializeField]
			private GameObject none_object_ = null;

			[SerializeField]
			private GameObject about_object_ = null;

			[SerializeField]
			private UILabel year_label_ = null;

			[SerializeField]
			private UILabel month_label_ = null;

			[SerializeField]
			private UILabel day_label_ = null;

			[SerializeField]
			private UILabel time_label_ = null;

			[SerializeField]
			private UILabel minute_label_ = null;

			[SerializeField]
			private UILabel status_label_ = null;

			[SerializeField]
			private UISprite status_sprite_ = null;

			[SerializeField]
			private List<UILabel> label_list_ = new List<UILabel>();

			#endregion // SerializeField
			
			#region Method

			public void SetActiveSchedule(bool in_active)
			{
				if(in_active)
				{
					root_object_.SetActive(true);
					none_object_.SetActive(false);
				}
				else
				{
					root_object_.SetActive(false);
					none_object_.SetActive(true);
				}
			}

			public void SetScheduleData(API.ClassRoomInformationData.SchedulesData in_schedule_data)
			{
				// With a found user id of -1, an end time at or before the current time shows the
				// start time with the over sprite. Otherwise the blur time is shown, together with
				// the about object and the status label.
				if(in_schedule_data.foundUserId == -1)
				{//発見者が存在しない(抗争完了)

					if(in_schedule_data.endTime <= in_schedule_data.nowTime)
					{//終了時刻の場合

						ConvertUnixTime(in_schedule_data.startTime);
						about_object_.SetActive(false);
						status_sprite_.gameObject.SetActive(true);
						status_label_.gameObject.SetActive(false);
						status_sprite_.spriteName = "classroom_snbjugationover";
					}
					else
					{
						ConvertUnixTime(in_schedule_data.blurTime);
						about_object_.SetActive(true);
						status_sprite_.gameObject.SetActive(false);
						status_label_.gameObject.SetActive(true);
					}
				}
				else
				{
					ConvertUnixTime(in_schedule_data.startTime);
					about_object_.SetActive(false);
					status_sprite_.gameObject.SetActive(true);
					status_label_.gameObject.SetActive(false);
					status_sprite_.spriteName = "classroom_invation";

					// The KO check comes before the end-time check, so a KO result wins even after
					// the end time; when neither applies, the sprite set just above stays.
					if(in_schedule_data.koUserId != -1)
					{//撃破者が存在する(抗争結果)
						status_sprite_.spriteName = "classroom_snbjugationsuccess";
					}
					else if(in_schedule_data.endTime <= in_schedule_data.nowTime)
					{//終了時刻を過ぎている(抗争完了)
						status_sprite_.spriteName = "classroom_snbjugationover";
					}
				}

				// Resizes the sprite to fit whichever sprite name was just set.
				status_sprite_.MakePixelPerfect();
			}

			public void SetLabelColor(Color in_color)
			{
				foreach(var label in label_list_)
				{
					label.color = in_color;
				}
			}

			/// <summary>
			/// Adds the seconds to UNIX_EPOCH and converts the result to local time. Minutes are
			/// padded to two digits (5 becomes "05"); the other fields are not padded.
			/// </summary>
			private void ConvertUnixTime(uint in_unix_time)
			{
				var l_convert_time = TimeUtility.UNIX_EPOCH.AddSeconds(in_unix_time).ToLocalTime();

				year_label_.text = l_convert_time.Year.ToString();
				month_label_.text = l_convert_time.Month.ToString();
				day_label_.text = l_convert_time.Day.ToString();
				time_label_.text = l_convert_time.Hour.ToString();
				minute_label_.text = l_convert_time.Minute.ToString("D2");
			}

			public void OnDestroy()
			{
				root_object_ = null;
				none_object_ = null;
				about_object_ = null;
				year_label_ = null;
				month_label_ = null;
				day_label_ = null;
				time_label_ = null;
				minute_label_ = null;
				status_label_ = null;
				status_sprite_ = null;
				label_list_.Clear();
				label_list_ = null;
			}
			
			#endregion // Method
		}
	}
}
