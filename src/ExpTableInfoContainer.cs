/*
 * Asset holding experience thresholds and a wrapped reward for each level.
 */
using System;
using UnityEngine;

public class ExpTableInfoContainer : ScriptableObject
{
    public int[] Table;
    public ExpTableInfoNode[] Rewards;
}

[Serializable]
public class ExpTableInfoNode
{
    public PlayerPureReward Reward;
}
