/*
 * Weapon case in the shop: weapon templates with chance multipliers, display data, an optional
 * discount and packs to hide. Its nested element and discount types share names with those in
 * ShopPackTemplate but differ: elements hold only weapons, and the discount defaults to 0 instead
 * of 50.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ShopWeaponPackTemplate : ShopAbstractTemplate
{	
    public string IconSpriteName;

    public Color GlowColor;

    public GameObject CasePrefab;

    public int LevelRequired;

    public ShopPackTemplate[] HidePacks;

    /// <summary>
    /// The distinct element in the pack
    /// </summary>
    [Serializable]
    public class ShopPackElementTemplate
    {
        public ShopWeaponTemplate Weapon;
        /// <summary>
        /// Relative weight for this weapon; defaults to 1.
        /// </summary>
        public float ChanceMultiplier = 1.0f;
    }

    public List<ShopPackElementTemplate> SlotTemplates;

    [Serializable]
    public class ShopDiscountInfo
    {
        public ShopAbstractTemplate SlotToBuy;

        public int DiscountInPercent = 0;
    }

    public ShopDiscountInfo DiscountInfo;

    public string PackNameKey;
    public string PackName
    {
        // Translated from PackNameKey on every read.
        get { return Translator.Get(PackNameKey); }
    }

    public override ArmorySlot ConstructArmorySlot(Armory armory)
    {
        return new ArmorySlotWeaponPack(this, armory);
    }
}
