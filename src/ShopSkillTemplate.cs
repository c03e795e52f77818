/*
 * Shop data for a skill: an optional prerequisite skill, a stats owner and a list of levels. Each
 * level has its own required player level, passive effect, description and price.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class ShopSkillLevel
{
	public int LevelRequired = 1;

	/// <summary>
	/// XmlIgnore affects only XmlSerializer; Unity serialization still stores this reference.
	/// </summary>
	[XmlIgnore]
    public PassiveSkillInfoContainer PassiveSkill;

	public string Description;

	public ShopSlotPricePair PricePair;

	/// <summary>
	/// NonSerialized, so the value is never saved and a fresh instance starts at 1.
	/// </summary>
	[NonSerialized]
	public int SkillLevel = 1;
}

[Serializable]
public class ShopSkillTemplate : ShopAbstractTemplate
{
	public string NameKey;

	public ShopSkillTemplate SkillRequired;

    public List<ShopSkillLevel> Levels;

	public StatsOwnerType Owner;

	public override ArmorySlot ConstructArmorySlot(Armory armory)
	{
		return new ArmorySlotSkill(this);
	}
}
