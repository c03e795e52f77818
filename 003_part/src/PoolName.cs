using UnityEngine;
using System.Collections.Generic;

public static class PoolName
{

    /// <summary>
    /// Only these three types have names; the indexer throws KeyNotFoundException for any other
    /// key.
    /// </summary>
    public static readonly Dictionary<PoolTypes, string> POOLS = new Dictionary<PoolTypes, string>()
    {
        { PoolTypes.P_BULLET, "Bullets" },
        { PoolTypes.P_ENEMY, "Enemies" },
        { PoolTypes.P_OTHER, "Other" },
    };
}
