using System;
using System.Collections.Generic;
using UnityEngine;

public class EdtObjectiveDescriptor : PropertyAttribute
{
}

public class EdtLevelObjectivesDescriptor : PropertyAttribute
{
}

/// <summary>
/// Mission scripting items
/// </summary>
[Serializable]
public class LevelObjectives
{
    /// <summary>
    /// Marker attribute for the custom inspector drawing of the objective list.
    /// </summary>
    [EdtObjectiveDescriptor]
    public List<LevelObjectiveDescriptor> Items;

    /// <summary>
    /// Get item by index
    /// </summary>
    public LevelObjectiveDescriptor this[int index]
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
        // Throws if Items was never assigned; Unity normally fills serialized lists with an empty
        // list.
        return Items.Count == 0;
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
        get { return Items.Count; }
    }
}
