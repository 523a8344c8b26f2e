/*
 * Wraps a PathologicalGames SpawnPool so spawning and despawning go through one object. PoolCreate
 * creates and stores the pool that every other method uses, so it must run first unless a pool is
 * assigned through spawn_pool. Both PoolObjectCreate overloads register a prefab pool the first
 * time a prefab is used and then spawn from it.
 */
using UnityEngine;
using PathologicalGames;

namespace Academy.Common
{
	/// <summary>
	/// pool管理の基底クラス。
	/// </summary>
	public class PoolControllerBace : MonoBehaviour
	{
		protected SpawnPool spawn_pool_;
		public SpawnPool spawn_pool
		{
			get { return spawn_pool_; }
			set { spawn_pool_ = value; }
		}
		/// <summary>
		/// pool作成処理。
		/// </summary>
		public void PoolCreate( string name, GameObject parent, bool scale = false )
		{
			spawn_pool_ = PoolManager.Pools.Create( name, parent );
			spawn_pool.matchPoolScale = scale;
		}

		/// <summary>
		///  prefab_poolの情報を登録する。
		/// </summary>
		public void PrefabPoolCreate( PrefabPool prefab_pool )
		{
			var find_prefab = spawn_pool_.GetPrefabPool( prefab_pool.prefab );
			// A prefab already registered is left as it is, so repeated calls have no effect.
			if( find_prefab == null )
			{
				spawn_pool_.CreatePrefabPool( prefab_pool );
			}
		}

		/// <summary>
		/// prefabを元にpoolのobject作成。
		/// </summary>
		/// <param name="in_prefab">objectのprefab。</param>
		public Transform PoolObjectCreate( Transform in_prefab )
		{
			var find_prefab = spawn_pool_.GetPrefabPool( in_prefab );
			if( find_prefab == null )
			{
				var prefab_pool = new PrefabPool( in_prefab );
				spawn_pool_.CreatePrefabPool( prefab_pool );
			}
			return spawn_pool_.Spawn( in_prefab );
		}

		/// <summary>
		/// prefabを元にpoolのobject作成。
		/// </summary>
		/// <param name="in_prefab">objectのprefab。</param>
		public Transform PoolObjectCreate( Transform in_prefab, Vector3 position, Quaternion rotation )
		{
			var find_prefab = spawn_pool_.GetPrefabPool( in_prefab );
			if( find_prefab == null )
			{
				var prefab_pool = new PrefabPool( in_prefab );
				spawn_pool_.CreatePrefabPool( prefab_pool );
			}
			return spawn_pool_.Spawn( in_prefab, position, rotation );
		}

		/// <summary>
		/// object削除。
		/// </summary>
		public void PoolDespown( Transform in_prefab )
		{

			spawn_pool_.Despawn( in_prefab );
		}

		/// <summary>
		/// 生成しているobject全般を削除。
		/// </summary>
		public virtual void AllDespown()
		{
			spawn_pool_.DespawnAll();
		}

		public virtual void OnDestroy()
		{
			// Only drops the reference; nothing is despawned here.
			spawn_pool_ = null;
		}
	}
}
