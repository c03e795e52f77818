using UnityEngine;

/// <summary>
/// This script rests on a UI element that can have items placed in it.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot;

	/// <summary>
	/// Reads empty when no equipment is set.
	/// </summary>
	protected override InvGameItem observedItem { get { return (equipment != null) ? equipment.GetItem(slot) : null; } }

	/// <summary>
	/// Equip an item of specific type.
	/// </summary>

	protected override InvGameItem Replace (InvGameItem item)
	{
		// Without equipment the item is handed back, so nothing is swapped in.
		return (equipment != null) ? equipment.Replace(slot, item) : item;
	}
}
