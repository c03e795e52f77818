/*
 * Loads the item container asset once and looks up item descriptions by type.
 */
using System.Linq;
using UnityEngine;

// -------------------------------------------------------------------------------
// класс описывает все возможные инвентарные предметы в игре

public class ItemObjectData
{
    public static string ContainerAssetName = "ItemObjectContainer";
    ItemObjectContainer _itemObjectContainer;

    public ItemObjectData()
    {
        _itemObjectContainer = Resources.Load<ItemObjectContainer>(ContainerAssetName);
    }

    /// <summary>
    /// Single throws InvalidOperationException when no item, or more than one item, has this type,
    /// so each looked-up type must appear exactly once.
    /// </summary>
    public ItemObject GetItemObject(ItemEnum itemEnum)
    {
        return _itemObjectContainer.ItemObjects.Single(itemObject => itemObject.ItemType == itemEnum);
    }
}
