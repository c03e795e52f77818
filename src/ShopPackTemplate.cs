/*
 * Shop pack bundling other shop templates with counts. It has its own sell price (real currency by
 * default), an optional discount on another slot, display data and a level requirement. HidePacks
 * lists other packs linked to this one, and ConstructArmorySlot passes the armory through to
 * ArmorySlotPack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ShopPackTemplate : ShopAbstractTemplate
{
	[Serializable]
	public class ShopPackElementTemplate
    {
		public ShopAbstractTemplate Element;

		/// <summary>
		/// How many of the element the pack grants; defaults to 1.
		/// </summary>
		public int Count = 1;
	}

	public List<ShopPackElementTemplate> SlotTemplates;

	public int SellPrice;

	public ArmoryPriceType SellPriceType = ArmoryPriceType.REAL;

	[Serializable]
	public class ShopDiscountInfo
	{
		public ShopAbstractTemplate SlotToBuy;

		/// <summary>
		/// Defaults to 50 percent, while the weapon pack's discount defaults to 0.
		/// </summary>
		public int DiscountInPercent = 50;
	}

	public ShopPackTemplate.ShopDiscountInfo DiscountInfo;

	public string PackName;

	public string GiftSpriteName;

	public UnityEngine.GameObject IconPrefab;

	public int LevelRequired;

    public ShopPackTemplate[] HidePacks;

	public override ArmorySlot ConstructArmorySlot(Armory armory)
	{
		return new ArmorySlotPack(this, armory);
	}
}
