// Part of the stand-in for the NGUI plug-in: the types of its inventory example (items, equipment, databases, slots).
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InvBaseItem
{
	public enum Slot { None, Weapon, Shield, Body, Shoulders, Bracers, Boots, Trinket }

	public int id16;
	public Slot slot = Slot.None;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
}

public class InvGameItem
{
	public enum Quality { Broken, Cursed, Damaged, Worn, Sturdy, Polished, Improved, Crafted, Superior, Enchanted, Epic, Legendary }

	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;

	public readonly int baseItemID;
	public readonly InvBaseItem baseItem;

	public InvGameItem (int id, InvBaseItem bi)
	{
		baseItemID = id;
		baseItem = bi;
	}
}

public class InvEquipment : MonoBehaviour
{
	readonly Dictionary<InvBaseItem.Slot, InvGameItem> mItems = new Dictionary<InvBaseItem.Slot, InvGameItem>();

	public InvGameItem Equip (InvGameItem item)
	{
		return item != null ? Replace(item.baseItem.slot, item) : null;
	}

	/// <summary>
	/// Puts item (or nothing) into slot and returns what was there, or the item itself when it
	/// does not fit the slot.
	/// </summary>
	public InvGameItem Replace (InvBaseItem.Slot slot, InvGameItem item)
	{
		if (item != null && item.baseItem.slot != slot) return item;
		InvGameItem prev = GetItem(slot);
		mItems[slot] = item;
		return prev;
	}

	public InvGameItem GetItem (InvBaseItem.Slot slot)
	{
		InvGameItem item;
		return mItems.TryGetValue(slot, out item) ? item : null;
	}
}

public class InvDatabase : MonoBehaviour
{
	public static List<InvDatabase> list = new List<InvDatabase>();

	/// <summary>
	/// Item IDs carry the database in their upper 16 bits and the item's id16 in the lower ones.
	/// </summary>
	public int databaseID = 0;
	public List<InvBaseItem> items = new List<InvBaseItem>();

	void OnEnable () { list.Add(this); }
	void OnDisable () { list.Remove(this); }

	public static InvBaseItem FindByID (int id)
	{
		InvDatabase db = list.Find(d => d.databaseID == id >> 16);
		return db != null ? db.items.Find(i => i.id16 == (id & 0xFFFF)) : null;
	}
}

public class UIItemStorage : MonoBehaviour
{
	public int maxItemCount = 8;

	List<InvGameItem> mItems = new List<InvGameItem>();

	public InvGameItem GetItem (int slot) { return slot < mItems.Count ? mItems[slot] : null; }

	/// <summary>
	/// Puts item into slot and returns what was there; a slot past maxItemCount takes nothing and
	/// hands the item back.
	/// </summary>
	public InvGameItem Replace (int slot, InvGameItem item)
	{
		if (slot >= maxItemCount) return item;
		while (mItems.Count <= slot) mItems.Add(null);
		InvGameItem prev = mItems[slot];
		mItems[slot] = item;
		return prev;
	}
}

/// <summary>
/// A slot holding an item: a tap picks its item up, or puts the item being carried into it.
/// </summary>
public abstract class UIItemSlot : MonoBehaviour
{
	static InvGameItem mDraggedItem;

	protected abstract InvGameItem observedItem { get; }
	protected abstract InvGameItem Replace (InvGameItem item);

	void OnClick ()
	{
		if (mDraggedItem != null) mDraggedItem = Replace(mDraggedItem);
		else if (observedItem != null) mDraggedItem = Replace(null);
	}
}
