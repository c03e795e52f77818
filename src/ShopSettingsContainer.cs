/*
 * Asset grouping every configured shop slot: two named weapon packs and two named weapon slots
 * under Custom, then one list per slot kind under Other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ShopSettingsContainer : ScriptableObject
{
    /// <summary>
    /// The Header attributes only group these fields in the Unity inspector.
    /// </summary>
    [Header("Custom")]
    public ShopWeaponPackTemplate GreenPack;
    public ShopWeaponPackTemplate PurplePack;
    public ShopWeaponTemplate RpgSlot;
    public ShopWeaponTemplate TutorialSniperRifle;

    [Header("Other")]
    public List<ShopCurrencyTemplate> CurrencySlots;
    public List<ShopArmorTemplate> ArmorSlots;
    public List<ShopWeaponTemplate> WeaponSlots;
    public List<ShopItemTemplate> ItemSlots;
    public List<ShopPackTemplate> PackSlots;
    public List<ShopMercenaryTemplate> MercenarySlots;
    public List<ShopSkillTemplate> SkillSlots;
}
