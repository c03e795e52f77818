/*
 * Serializable item description: type, use time, cooldown and sprite names, with name and
 * description translated from their keys on each read.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemObject
{
    public string ItemNameKey;
    public string ItemName { get { return Translator.Get(ItemNameKey); } }

    public ItemEnum ItemType;

    public float UseTime;

    public float CoolDown;

    public string SpriteName;
    public string AlternativeSpriteName;
    public string EquipSpriteName;

    public string DescriptionKey;
    public string Description { get { return Translator.Get(DescriptionKey); } }
}
