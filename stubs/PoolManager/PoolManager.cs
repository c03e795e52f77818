// Stand-in for the PathologicalGames PoolManager plug-in: named spawn pools that reuse despawned instances.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict : Dictionary<string, SpawnPool>
    {
        /// <summary>
        /// A new GameObject holding a SpawnPool, registered under poolName until it is destroyed.
        /// </summary>
        public SpawnPool Create(string poolName)
        {
            SpawnPool pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
            pool.poolName = poolName;
            this[poolName] = pool;
            return pool;
        }

        /// <summary>
        /// A pool whose object is gone (dropped by the engine host without OnDestroy) counts as absent.
        /// </summary>
        public new bool ContainsKey(string poolName)
        {
            SpawnPool pool;
            return TryGetValue(poolName, out pool) && pool != null;
        }
    }

    /// <summary>
    /// The instances of one prefab in a pool. With limitInstances at most limitAmount of them exist:
    /// a spawn beyond that recycles the oldest spawned one when limitFIFO is set, else gives null.
    /// </summary>
    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount;
        public bool limitInstances;
        public int limitAmount = 100;
        public bool limitFIFO;

        // Spawned instances, oldest first, and the inactive ones waiting for a spawn.
        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }
    }

    /// <summary>
    /// Spawn activates a pooled instance (instantiating one when none is free) and sends it
    /// OnSpawned(pool); Despawn sends OnDespawned(pool) and deactivates it. Instances sit under the
    /// pool's transform unless dontReparent is set or a spawn names another parent.
    /// </summary>
    public class SpawnPool : MonoBehaviour
    {
        public string poolName;
        public bool dontReparent;
        public readonly IDictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

        private readonly Dictionary<Transform, PrefabPool> m_PrefabPools = new Dictionary<Transform, PrefabPool>();

        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            if (m_PrefabPools.ContainsKey(prefabPool.prefab))
                return;
            m_PrefabPools[prefabPool.prefab] = prefabPool;
            prefabs[prefabPool.prefab.name] = prefabPool.prefab;
            int count = prefabPool.limitInstances ? Mathf.Min(prefabPool.preloadAmount, prefabPool.limitAmount) : prefabPool.preloadAmount;
            for (int i = 0; i < count; i++)
            {
                Transform instance = NewInstance(prefabPool);
                instance.gameObject.SetActive(false);
                prefabPool.despawned.Add(instance);
            }
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab, pos, rot, null);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            PrefabPool prefabPool;
            if (!m_PrefabPools.TryGetValue(prefab, out prefabPool))
            {
                prefabPool = new PrefabPool(prefab);
                CreatePrefabPool(prefabPool);
            }
            // Instances destroyed from outside are forgotten.
            prefabPool.spawned.RemoveAll(t => t == null);
            prefabPool.despawned.RemoveAll(t => t == null);

            Transform instance;
            if (prefabPool.despawned.Count > 0)
            {
                instance = prefabPool.despawned[prefabPool.despawned.Count - 1];
                prefabPool.despawned.RemoveAt(prefabPool.despawned.Count - 1);
            }
            else if (prefabPool.limitInstances && prefabPool.spawned.Count >= prefabPool.limitAmount)
            {
                if (!prefabPool.limitFIFO || prefabPool.spawned.Count == 0)
                    return null;
                instance = prefabPool.spawned[0];
                Despawn(instance);
                prefabPool.despawned.Remove(instance);
            }
            else
            {
                instance = NewInstance(prefabPool);
            }

            prefabPool.spawned.Add(instance);
            if (parent != null)
                instance.SetParent(parent, false);
            instance.position = pos;
            instance.rotation = rot;
            instance.gameObject.SetActive(true);
            instance.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return instance;
        }

        public void Despawn(Transform instance)
        {
            foreach (PrefabPool prefabPool in m_PrefabPools.Values)
            {
                if (prefabPool.spawned.Remove(instance))
                {
                    instance.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
                    instance.gameObject.SetActive(false);
                    if (!dontReparent)
                        instance.SetParent(transform, false);
                    prefabPool.despawned.Add(instance);
                    return;
                }
            }
            Debug.LogWarning("SpawnPool " + poolName + ": " + instance.name + " was not spawned by this pool");
        }

        public void Despawn(Transform instance, Transform parent)
        {
            Despawn(instance);
            instance.SetParent(parent, false);
        }

        private Transform NewInstance(PrefabPool prefabPool)
        {
            Transform instance = Instantiate(prefabPool.prefab);
            if (!dontReparent)
                instance.SetParent(transform, false);
            return instance;
        }

        private void OnDestroy()
        {
            SpawnPool registered;
            if (PoolManager.Pools.TryGetValue(poolName ?? "", out registered) && registered == this)
                PoolManager.Pools.Remove(poolName);
        }
    }
}
