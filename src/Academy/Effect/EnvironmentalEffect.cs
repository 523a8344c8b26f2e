/*
 * Spawns the assigned effect prefab from the scene controller's pool, makes it a child of this
 * object and adds an EffectDepthSet that sets its render queue to 5000; StopEffect hands the same
 * instance back to the pool. SetEffect or the serialized field must supply a prefab before
 * PlayEffect, and PlayEffect must run before StopEffect.
 */
using UnityEngine;

namespace Academy.Effect {
	public class EnvironmentalEffect : MonoBehaviour{
		[SerializeField]
		private UIPanel		panel_;

		[SerializeField]
		private Transform effect_;

		private Transform playing_effect_;
		private Common.EffectDepthSet ef_depth_set;

		public UIPanel panel {
			get {
				return this.panel_;
			}
		}

		public Transform plaing_effect {
			get {
				return this.playing_effect_;
			}
		}
		//----------------------------------------
		//エフェクト呼び出し
		//----------------------------------------
		public void PlayEffect() {
			if( this.effect_ == null ) {
				Debug.LogError("effect none");
				return;
			}

			this.playing_effect_ = ( Transform ) GameSystem.scene_controller.PoolObjectCreate( this.effect_ );
			this.playing_effect_.parent = this.transform;

			this.ef_depth_set = this.playing_effect_.gameObject.AddComponent<Common.EffectDepthSet>();
			this.ef_depth_set.ReSetQueue( 5000 );
		}

		public void StopEffect() {
			GameSystem.scene_controller.PoolDespown( this.playing_effect_ );
		}

		public void SetEffect( Transform prefab ) {
			this.effect_ = prefab;
		}
	}
}
