using System;
using UnityEngine;

// -------------------------------------------------------------------------------
// класс описывает все возможные инвентарные предметы в игре

[Serializable]
public class InventoryObject
{
    /// <summary>
    /// An item type paired with a stack count.
    /// </summary>
    public ItemEnum ItemObject;
    public int Count;
}
