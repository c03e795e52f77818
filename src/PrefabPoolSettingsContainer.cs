/*
 * Asset configuring prefab pools: each entry names a pool type and lists prefabs with how many
 * instances of each to cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PrefabPoolSettingsContainer : ScriptableObject
{
    [Serializable]
    public class PrefabPoolPair
    {
        public GameObject Prefab;
        public int CountToCache;
    }

    [Serializable]
    public class PrefabPoolItem
    {
        public PoolTypes PoolName;
        public List<PrefabPoolPair> Prefabs;
    }

    public List<PrefabPoolItem> PrefabPools;
}
