using System;
using UnityEngine;

public class EdtLevelObjectDescriptor : PropertyAttribute
{
}

public class EdtCampaignLevelObjectsDescriptor : PropertyAttribute
{
}

/// <summary>
/// Level objects container
/// </summary>
[Serializable]
public class LevelObjects
{
    /// <summary>
    /// Marker attribute for the custom inspector drawing of the level list.
    /// </summary>
    [EdtLevelObjectDescriptor]
    public LevelObjectDescriptor[] Items;

    /// <summary>
    /// Get level object Items by index
    /// </summary>
    public LevelObjectDescriptor this[int index]
    {
        get
        {
            return Items[index];
        }
    }

    /// <summary>
    /// No items in collection
    /// </summary>
    public bool IsEmpty()
    {
        // Throws if Items is null.
        return Items.Length == 0;
    }

    /// <summary>
    /// Some items in collection
    /// </summary>
    public bool IsNonEmpty()
    {
        return !IsEmpty();
    }

    /// <summary>
    /// Collection length
    /// </summary>
    public int Length
    {
        get { return Items.Length; }
    }
}
