/*
 * Turns its own GameObject off on the first frame the assigned particle system reports it is no
 * longer alive, after which Update stops running.
 */
using UnityEngine;

namespace Academy.Common
{
	public class ParticleEndFalse : MonoBehaviour
	{
		[SerializeField]
		private ParticleSystem particle_;

		private void Update()
		{
			if( particle_.IsAlive() == false )
			{
				this.gameObject.SetActive( false );
			}
		}
	}
}
