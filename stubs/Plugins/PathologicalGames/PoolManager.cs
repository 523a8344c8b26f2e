// Stand-in for PathologicalGames' PoolManager (SpawnPool, PrefabPool, PoolManager.Pools): written from the
// game's call sites, not the maker's code. A SpawnPool spawns clones of its prefabs, keeps despawned clones
// (inactive, under the pool) for the next spawn, and culls spare clones when asked to.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		/// <summary>Every live SpawnPool by name.</summary>
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

		static PoolManager() { Engine.OnReset(() => Pools.pools.Clear()); }
	}

	public class SpawnPoolsDict
	{
		internal readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		/// <summary>A new pool on a new object named poolName + "Pool".</summary>
		public SpawnPool Create(string poolName)
		{
			return Create(poolName, new GameObject(poolName + "Pool"));
		}

		/// <summary>A new pool on owner; its clones go under owner.</summary>
		public SpawnPool Create(string poolName, GameObject owner)
		{
			SpawnPool pool = owner.AddComponent<SpawnPool>();
			pool.poolName = poolName;
			Add(pool);
			return pool;
		}

		public bool TryGetValue(string poolName, out SpawnPool pool)
		{
			if (pools.TryGetValue(poolName, out pool) && pool != null) return true;
			pool = null;
			return false;
		}

		internal void Add(SpawnPool pool)
		{
			if (pools.ContainsKey(pool.poolName)) Debug.LogError("A pool named " + pool.poolName + " already exists.");
			pools[pool.poolName] = pool;
		}

		internal void Remove(SpawnPool pool)
		{
			SpawnPool held;
			if (pool.poolName != null && pools.TryGetValue(pool.poolName, out held) && ReferenceEquals(held, pool)) pools.Remove(pool.poolName);
		}
	}

	public class PrefabPool
	{
		public Transform prefab;
		/// <summary>With limitInstances, no more than limitAmount clones exist.</summary>
		public bool limitInstances = false;
		public int limitAmount = 100;
		/// <summary>With cullDespawned, despawned clones above cullAbove are destroyed after cullDelay seconds.</summary>
		public bool cullDespawned = false;
		public int cullAbove = 50;
		public int cullDelay = 60;

		internal SpawnPool spawnPool;
		internal readonly List<Transform> spawned = new List<Transform>();
		internal readonly List<Transform> despawned = new List<Transform>();
		internal float cullTimer;

		public PrefabPool() { }

		public PrefabPool(Transform prefab)
		{
			this.prefab = prefab;
		}

		internal int totalCount { get { return spawned.Count + despawned.Count; } }

		/// <summary>A despawned clone, else a new one; null when the limit is reached.</summary>
		internal Transform SpawnInstance()
		{
			Transform inst;
			if (despawned.Count > 0)
			{
				inst = despawned[0];
				despawned.RemoveAt(0);
			}
			else
			{
				if (limitInstances && totalCount >= limitAmount)
				{
					Debug.Log(spawnPool.poolName + ": " + prefab.name + " is limited to " + limitAmount + " instances.");
					return null;
				}
				GameObject go = (GameObject)Object.Instantiate(prefab.gameObject);
				go.name = prefab.name + (totalCount + 1).ToString("000");
				inst = go.transform;
			}
			spawned.Add(inst);
			return inst;
		}

		internal void DespawnInstance(Transform inst)
		{
			spawned.Remove(inst);
			despawned.Add(inst);
			cullTimer = cullDelay;
		}

		/// <summary>Destroys the despawned clones above cullAbove once cullDelay has passed.</summary>
		internal void Cull(float delta)
		{
			if (!cullDespawned || totalCount <= cullAbove) return;
			cullTimer -= delta;
			if (cullTimer > 0f) return;
			while (totalCount > cullAbove && despawned.Count > 0)
			{
				Transform inst = despawned[0];
				despawned.RemoveAt(0);
				if (inst != null) Object.Destroy(inst.gameObject);
			}
		}

		internal void DestroyAll()
		{
			foreach (Transform inst in spawned) if (inst != null) Object.Destroy(inst.gameObject);
			foreach (Transform inst in despawned) if (inst != null) Object.Destroy(inst.gameObject);
			spawned.Clear();
			despawned.Clear();
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		/// <summary>When true, a spawned clone's local scale is reset to one under its parent.</summary>
		public bool matchPoolScale = false;

		/// <summary>Every clone now spawned from this pool.</summary>
		public List<Transform> _spawned = new List<Transform>();

		readonly List<PrefabPool> prefabPools = new List<PrefabPool>();

		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			if (GetPrefabPool(prefabPool.prefab) != null)
			{
				Debug.LogError(poolName + ": a prefab pool for " + prefabPool.prefab.name + " already exists.");
				return;
			}
			prefabPool.spawnPool = this;
			prefabPools.Add(prefabPool);
		}

		public PrefabPool GetPrefabPool(Transform prefab)
		{
			foreach (PrefabPool p in prefabPools)
			{
				if (p.prefab == prefab) return p;
			}
			return null;
		}

		public PrefabPool GetPrefabPool(GameObject prefab)
		{
			return prefab == null ? null : GetPrefabPool(prefab.transform);
		}

		public Transform Spawn(Transform prefab)
		{
			return Spawn(prefab, Vector3.zero, Quaternion.identity, transform);
		}

		public Transform Spawn(Transform prefab, Transform parent)
		{
			return Spawn(prefab, Vector3.zero, Quaternion.identity, parent);
		}

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			return Spawn(prefab, pos, rot, transform);
		}

		/// <summary>A clone of prefab (a prefab pool is made for it if it has none) under parent, at pos and
		/// rot in world space, active.</summary>
		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
		{
			PrefabPool pool = GetPrefabPool(prefab);
			if (pool == null)
			{
				pool = new PrefabPool(prefab);
				CreatePrefabPool(pool);
			}
			Transform inst = pool.SpawnInstance();
			if (inst == null) return null;
			inst.parent = parent;
			inst.position = pos;
			inst.rotation = rot;
			if (matchPoolScale) inst.localScale = Vector3.one;
			_spawned.Add(inst);
			inst.gameObject.SetActive(true);
			return inst;
		}

		/// <summary>Puts a spawned clone back: inactive, under the pool.</summary>
		public void Despawn(Transform instance)
		{
			foreach (PrefabPool p in prefabPools)
			{
				if (!p.spawned.Contains(instance)) continue;
				p.DespawnInstance(instance);
				_spawned.Remove(instance);
				instance.gameObject.SetActive(false);
				instance.parent = transform;
				return;
			}
			Debug.LogError(poolName + ": " + (instance == null ? "null" : instance.name) + " was not spawned from this pool.");
		}

		public void DespawnAll()
		{
			foreach (Transform inst in new List<Transform>(_spawned)) Despawn(inst);
		}

		protected void Update()
		{
			foreach (PrefabPool p in prefabPools) p.Cull(Time.deltaTime);
		}

		/// <summary>The pool's clones go with it.</summary>
		protected void OnDestroy()
		{
			PoolManager.Pools.Remove(this);
			foreach (PrefabPool p in prefabPools) p.DestroyAll();
			prefabPools.Clear();
			_spawned.Clear();
		}
	}
}
