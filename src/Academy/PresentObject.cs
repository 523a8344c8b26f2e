/*
 * Shows one row of the present list: SetData fills the title, message and date from server data
 * and wires the receive button, SetReceived swaps that button for a received stamp, and a press
 * reports the present id and the row itself to push_select.
 */
using UnityEngine;

namespace Academy{
	namespace Other{ 
		public class PresentObject : MonoBehaviour {
			public delegate void PushDelegate( int id, PresentObject obj );
			
			[SerializeField] UILabel title_;
			[SerializeField] UILabel message_;
			[SerializeField] UILabel time_;
			[SerializeField] UI.ButtonTemplate get_button_;
			[SerializeField] GameObject geted_stamp_;
			
			enum PresentType{
				None = 0,
				Amethyst = 1,
				Gold = 2,
				Arcana = 3,
				Equipment = 4,
				Item = 5
			}

			API.PresentListData present_data_;
			/// <summary>
			/// Received state that PresentBox reads for the badge count and the all-get button.
			/// </summary>
			bool is_resaved_ = false;
			
			public PushDelegate push_select{get; set;}
			public API.PresentListData present_data{ get { return this.present_data_; }}
			public bool is_received { get { return this.is_resaved_; }}
			
			public void SetData( API.PresentListData present_data ){
				present_data_ = present_data;
				get_button_.SetDelegate( PushSelect );
				get_button_.ResetLayer();

				title_.text = present_data_.title;
				message_.text = present_data_.message;
				// The date follows a localized prefix and is written as year/month/day without
				// zero padding.
				time_.text = GameTextBank.GameTextList.GetTable("Present", "ITEMTYPE_01").text + 
                                 present_data_.presentDate.Year + "/" + 
                                 present_data_.presentDate.Month + "/" + 
                                 present_data_.presentDate.Day;
			}
			
			/// <summary>
			/// Received rows hide the button and show the stamp, and unreceived rows do the
			/// reverse, so exactly one of the two is visible.
			/// </summary>
			public void SetReceived( bool received ){
				get_button_.gameObject.SetActive( !received );
				geted_stamp_.SetActive( received );
				is_resaved_ = received;
			}
			
			private  void PushSelect( int flag ){
				// push_select must be set before any press; PresentBox assigns it right after
				// SetData.
				this.push_select(this.present_data_.presentId,this);
			}

            private void OnDestroy()
            {
                this.get_button_.DelegateClear();
                this.push_select = null;
                title_ = null;
                message_ = null;
                time_ = null;
                get_button_ = null;
                geted_stamp_ = null;
                present_data_ = null;
            }
		}
	}
}
