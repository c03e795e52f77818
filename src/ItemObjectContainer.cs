/*
 * Asset holding the item descriptions that ItemObjectData searches by type.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemObjectContainer: ScriptableObject
{
    public ItemObject[] ItemObjects;
}
