/// <summary>
/// Armory slot kinds, from weapons and items to packs, armor, skills.
/// </summary>
public enum ArmorySlotType
{
	WEAPON,
	ITEM,
	MERCENARY,
	CURRENCY,
	PACK,
	WEAPON_PACK,
	ARMOR, 
	SKILL, 
}
