using System;

/// <summary>
/// Pairs a weapon's info with its armory shop slot.
/// </summary>
[Serializable]
public class WeaponSlot
{
	public WeaponInfoContainer WeaponInfoContainer;

	public ArmorySlotWeapon WeaponShopSlot;
}
