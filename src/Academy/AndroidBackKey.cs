/*
 * Lets the back key act as a click: after SetSendMessageObject registers a target and a message
 * name, each Escape press in Update sends that message to the target while it is active.
 */
using UnityEngine;

namespace Academy
{
	public class AndroidBackKey : MonoBehaviour
	{
		public AndroidBackKey()
		{
		}

		public void SetSendMessageObject( GameObject in_send_message_object = null, string in_send_message = "OnClick" )
		{
			send_message_object_ = in_send_message_object;
			send_message_ = in_send_message;
		}

		void Update()
		{
			if( Input.GetKeyDown(KeyCode.Escape) == true )
			{
				if( send_message_object_ != null && 
					send_message_object_.activeSelf == true )
				{
					var button = send_message_object_.GetComponent<Academy.UI.ButtonTemplate>();

					// A target without ButtonTemplate always gets the message, while a button
					// whose collider is disabled is skipped.
					if( button == null || button.collider.enabled == true )
					{
						// DontRequireReceiver means a target with no matching method raises no
						// error.
						send_message_object_.SendMessage( send_message_, SendMessageOptions.DontRequireReceiver );
					}
				}
			}
		}
		
		void OnDestory()
		{
			if( send_message_object_ != null )
			{
				send_message_object_ = null;
			}
		}

		private GameObject send_message_object_ = null;
		private string send_message_ = "OnClick";
	}
}
