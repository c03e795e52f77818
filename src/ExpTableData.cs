/*
 * Loads the experience table asset once and converts between experience totals, levels and
 * rewards; level N maps to element N-1 of both Table and Rewards.
 */
using UnityEngine;

public class ExpTableData
{
    public static string ContainerAssetName = "ExpTableInfoContainer";
    ExpTableInfoContainer _expTableInfoContainer;

    public ExpTableData()
    {
        _expTableInfoContainer = Resources.Load<ExpTableInfoContainer>(ContainerAssetName);
    }

    /// <summary>
    /// Returns the index of the first threshold above exp. With Table {100, 250, 500}, exp 120
    /// gives 1 and exp 600 gives 3, the table length.
    /// </summary>
    public ushort GetLevel(int exp)
    {
        var expTable = _expTableInfoContainer.Table.Length;

        for (ushort i = 0; i < expTable; i++)
        {
            if (exp < _expTableInfoContainer.Table[i])
                return i;
        }

        return (ushort)expTable;
    }

    /// <summary>
    /// Levels below 1 get an empty reward, and levels past the end reuse the last reward. Level N
    /// reads element N-1.
    /// </summary>
    public PlayerPureReward GetReward(int level)
    {
        if (level < 1)
        {
            return new PlayerPureReward();
        }
        if (level > _expTableInfoContainer.Rewards.Length)
        {
            return _expTableInfoContainer.Rewards[_expTableInfoContainer.Rewards.Length - 1].Reward;
        }
        return _expTableInfoContainer.Rewards[level - 1].Reward;
    }

    /// <summary>
    /// Clamps the same way. With Table {100, 250, 500}, level 2 gives 250, level 5 gives 500 and
    /// level 0 gives 0.
    /// </summary>
    public int GetExp(int level)
    {
        if (level < 1)
        {
            return 0;
        }
        if (level > _expTableInfoContainer.Table.Length)
        {
            return _expTableInfoContainer.Table[_expTableInfoContainer.Table.Length - 1];
        }
        return _expTableInfoContainer.Table[level - 1];
    }

    public int GetMaxLevel()
    {
        return _expTableInfoContainer.Table.Length;
    }
}
