/*
 * Sends an encrypted request to /bridge/peopleGet through SetAPIPath and parses the reply into
 * BRIDGEUserInformation, whose nested data holds the user record. Only the shared base steps run
 * on completion.
 */
using UnityEngine;
using LitJson;

namespace API
{
	//one of BRIDGE API
	public class BRIDGEPeopleGetAPI : APIBase<BaseAPIRequest, BRIDGEUserInformation>
	{
		public const string RequestPoint = "/bridge/peopleGet";
		public BRIDGEPeopleGetAPI ( MonoBehaviour in_mono ) : base ( in_mono )
		{
			SetAPIPath ( RequestPoint );
			
			complete = OnComplete;
			error = OnError;
		}
		
		protected override byte[] GetRequestData ()
		{
			AES ();
			return form.data;
		}
		
		protected override void OnComplete ( byte[] in_response )
		{
			base.OnComplete ( in_response );
			
		}
		
		protected override void OnError ( ErrorData in_error_data )
		{
			base.OnError ( in_error_data );
		}
	}
}
