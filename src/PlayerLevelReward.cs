/*
 * Extends a currency reward with a list of reward items. Items can be merged by item type into a
 * shared list, or replaced from one.
 */
using System;
using System.Collections.Generic;
using ArrayExtension;
[Serializable]
public class PlayerLevelReward : PlayerPureReward
{
    [EdtRewardItemDescriptor] public RewardItem[] Items;

    public PlayerLevelReward(): base()
    {
        Items = new RewardItem[0];
    }

    public override void Clear()
    {
        // The items are cleared before base.Clear zeroes the currencies, so Clear empties both
        // parts.
        Items = new RewardItem[0];
        base.Clear();
    }

    public void AddItemsTo(List<RewardItem> output)
    {
        int count = Items.GetLength();
        if (count <= 0)
        {
            return;
        }

        for(int i = 0; i < count; ++i)
        {
            // Entries with a zero or negative count are skipped and add nothing to the output.
            if (Items[i].Count <= 0)
            {
                continue;
            }
            bool found = false;
            foreach (var item in output)
            {
                // Counts are merged into the first output entry of the same item type. If output
                // holds type A with 2 and Items holds A with 3, the entry becomes 5.
                if (item.Item.ItemType == Items[i].Item.ItemType)
                {
                    item.Count += Items[i].Count;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                // A new RewardItem is added, so later merges change this copy and not the entry in
                // Items.
                RewardItem newItem = new RewardItem();
                newItem.Item = Items[i].Item;
                newItem.Count = Items[i].Count;
                output.Add(newItem);
            }
        }
    }

    public void AssignItems(List<RewardItem> input)
    {
        Items = new RewardItem[input.Count];
        for (int i = 0; i < input.Count; ++i)
        {
            // The array takes the list's own RewardItem objects rather than copies.
            Items[i] = input[i];
        }
    }
}
