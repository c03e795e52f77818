/*
 * Loads the inventory unlock asset once and reports how many inventory items a character level
 * allows.
 */
using UnityEngine;
public class InventoryItemUnlocksData
{
    public static string ContainerAssetName = "InventoryItemUnlocks";

    InventoryItemUnlocksContainer m_Container;

    public InventoryItemUnlocksData()
    {
        m_Container = Resources.Load<InventoryItemUnlocksContainer>(ContainerAssetName);
    }
    /// <summary>
    /// Keeps the count from the last entry, in list order, whose level requirement is met. With
    /// entries {1:2, 5:4}, level 6 gives 4 and level 0 gives 0.
    /// </summary>
    public int GetInventoryItemsMaxCount(int charLevel)
    {
        var items = 0;
        foreach (var inventoryItemUnlocksItem in m_Container.Unlocks)
        {
            if (charLevel >= inventoryItemUnlocksItem.LevelRequired)
            {
                items = inventoryItemUnlocksItem.ItemsCount;
            }
        }

        return items;
    }
}
