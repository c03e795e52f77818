/*
 * Armor asset whose display name is translated from its key on each ArmorName read.
 */
using System;
using UnityEngine;

[Serializable]
public class ArmorInfoContainer : ScriptableObject
{
    public string ArmorNameKey;
    public string ArmorName { get { return Translator.Get(ArmorNameKey); } }
    public string SpriteName;
}
