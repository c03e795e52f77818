/*
 * Serializable slot keys for the player's primary, secondary and item equipment.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerEquip
{
	public string PrimarySlotKey;
	public string SecondarySlotKey;
	public List<string> Items = new List<string>(); 
}
