using UnityEngine;

/// <summary>
/// This script rests on a UI element that can has items placed in it.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Storage Slot")]
public class UIStorageSlot : UIItemSlot
{
	public UIItemStorage storage;
	public int slot;

	/// <summary>
	/// Reads empty when no storage is set.
	/// </summary>
	protected override InvGameItem observedItem { get { return (storage != null) ? storage.GetItem(slot) : null; } }

	/// <summary>
	/// Equip an item of specific type.
	/// </summary>

	protected override InvGameItem Replace (InvGameItem item)
	{
		// Without storage the item is handed back, so nothing is stored.
		return (storage != null) ? storage.Replace(slot, item) : item;
	}
}
