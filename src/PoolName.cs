using UnityEngine;
using System.Collections.Generic;

public static class PoolName
{

    /// <summary>
    /// One pool name per pool type; BattleController creates a pool for each name.
    /// </summary>
    public static readonly Dictionary<PoolTypes, string> POOLS = new Dictionary<PoolTypes, string>()
    {
        { PoolTypes.ObjectsPool, "Bullets" },
        { PoolTypes.Enemies, "Enemies" },
        { PoolTypes.DecorativePool, "Other" },
        { PoolTypes.HAZARDS, "Hazards" },
        { PoolTypes.MainPlayer, "MainPlayer" },
        { PoolTypes.CHARACTER_POOL, "Characters" },
        { PoolTypes.Capsule, "Capsules" },
        { PoolTypes.Vfx, "Vfx" },
    };
}
