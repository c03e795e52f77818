/*
 * Serializable list of unlock steps, each pairing a required character level with an item count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InventoryItemUnlocksItem
{
    public int LevelRequired;
    public int ItemsCount;
}

[Serializable]
public class InventoryItemUnlocksContainer : ScriptableObject
{
    public List<InventoryItemUnlocksItem> Unlocks;
}
