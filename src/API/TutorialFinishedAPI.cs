using UnityEngine;
using LitJson;
using Academy;
using static Academy.GameSystem;

namespace API
{
	/// <summary>
	/// Fetches the ids of completed tutorial steps and hands them to the tutorial controller.
	/// </summary>
	public class TutorialFinishedAPI : APIBase<BaseAPIRequest, TutorialFinishList> 
	{
		/// <summary>
		/// リクエストポイント
		/// </summary>
		public const string RequestPoint = "/tutorial/finished";
		
		/// <summary>
		/// Initializes a new instance of the <see cref="API.TutorialFinishedAPI"/> class.
		/// </summary>
		/// <param name="_MonoBehaviour"> MonoBehaviour. </ param>
		public TutorialFinishedAPI( MonoBehaviour _MonoBehaviour ) : base(_MonoBehaviour)
		{
			SetAPIPath( RequestPoint );
			complete = OnComplete;
			error = OnError;
		}
		
		/// <summary>
		/// GetRequestData.
		/// </summary>
		/// <returns> byte[] data. </ returns>
		protected override byte[] GetRequestData()
		{
			AES();
			return form.data;
		}
		
		/// <summary>
		/// Act when Complete.
		/// </summary>
		/// <returns>  </ returns>
		/// <param name="_response"> _response. </ param>
		protected override void OnComplete(byte[] _response)
		{
			base.OnComplete(_response);
			
			// On an error code, OnError runs and the list the controller holds is kept.
			if ( data.code != ErrorCodeList.code0 )
			{
				OnError(new ErrorData() { 
					code = data.code,
					messages = data.messages
				});
				return;
			}
			
			// This may assign null when the response has no list.
			GameSystem.tutorial_contrller.tutorial_end_sequence_list = data.tutorialIdAry;
		}
		
		/// <summary>
		/// Act on Error.
		/// </summary>
		/// <returns>  </ returns>
		/// <param name="_ErrorData"> _ErrorData. </ param>
		protected override void OnError(ErrorData _error_data)
		{
			base.OnError(_error_data);
		}
	}
}
