/*
 * Posts an arcanaId to /arcana/restRecover in the encrypted envelope and parses the reply into
 * RestRecovery through the base completion path.
 */
using UnityEngine;
using Academy;

namespace API
{
	public class RestRecoverPost : BaseAPIRequest
	{
		/// <summary>
		/// Serialized under this exact name as a key inside the encrypted data.
		/// </summary>
		public int arcanaId;
	}
	
	public class ArcanaRestRecoverAPI : APIBase<RestRecoverPost, RestRecovery>
	{
		public const string RequestPoint = "/arcana/restRecover";
		public ArcanaRestRecoverAPI( UnityEngine.MonoBehaviour in_mono ) : base( in_mono )
		{
			SetAPIPath( RequestPoint );
			
			complete = OnComplete;
			error = OnError;
		}
		
		protected override byte[] GetRequestData ()
		{
			AES();
			
			return form.data;
		}
		
		protected override void OnError ( ErrorData in_error_data )
		{
			base.OnError ( in_error_data );
		}
		
		protected override void OnComplete ( byte[] in_response )
		{
			base.OnComplete ( in_response );
		}
	}
}
