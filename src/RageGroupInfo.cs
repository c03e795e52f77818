/*
 * Outline settings for one character group used by RageController: outline color, maximum power
 * and the materials registered for the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class RageGroupInfo
{
    public CharacterGroup Group;
    public Color OutlineColor;
    [Range(0.0f, 1.0f)] public float OutlinePower;
    [HideInInspector] public List<Material> MaterialList = new List<Material>();

    public void SetOutlinePower(float factor)
    {
        foreach (var material in MaterialList.Where(material => material != null))
        {
            // A factor of 1 gives the full OutlinePower; null materials are skipped.
            material.SetFloat(RageController.OutlinePowerProperty, factor * OutlinePower);
        }
    }
}
