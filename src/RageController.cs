/*
 * Drives a rage look on materials: outlines for each character group and a shared desaturation.
 * Callers register materials, set correction values with SetColorCorrectionProperty, then scale
 * both effects with SetRageFactor, where a factor of 0 gives the normal look. Clear resets the
 * factor to 0 before dropping the materials.
 */
using ArrayExtension;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class RageController
{
    private const string OutlineColorProperty = "_OutlineColor";
    public const string OutlinePowerProperty = "_OutlinePower";
    public const string SaturateProperty = "_Saturate";
    public const string RFactorProperty = "_RFactor";
    public const string GFactorProperty = "_GFactor";
    public const string BFactorProperty = "_BFactor";

    public float RageEffectBlendTime;
    public RageGroupInfo[] RageGroupInfos;
    /// <summary>
    /// Materials with a _Saturate property that receive color correction and rage desaturation.
    /// </summary>
    private readonly List<Material> _materialsForDesaturateList = new List<Material>();
    private float _saturate;
    private float _rFactor;
    private float _gFactor;
    private float _bFactor;

    public RageController()
    {

    }

    public void RegisterMaterials(CharacterGroup group, Material[] materials)
    {
        // SingleOrDefault throws if two infos share the group; a group with no info is ignored and
        // its materials get no outline.
        var rageGroupInfo = RageGroupInfos.SingleOrDefault(relationGroup => relationGroup.Group == group);

        if (rageGroupInfo != null)
        {
            rageGroupInfo.MaterialList.AddRange(materials);
            materials.ForEach(delegate (Material mat)
            {
                mat.SetColor(OutlineColorProperty, rageGroupInfo.OutlineColor);
            });
        }
    }

    public void RegisterMaterials(Material[] materials)
    {
        // Pushes the stored correction values into each new material so that late registrations
        // match earlier ones.
        materials.ForEach(delegate (Material material)
        {
            if (material == null)
            {
                return;
            }
            if (_materialsForDesaturateList.Contains(material))
            {
                return;
            }
            if (!material.HasProperty(SaturateProperty))
            {
                return;
            }

            material.SetFloat(SaturateProperty, _saturate);
            material.SetFloat(RFactorProperty, _rFactor);
            material.SetFloat(GFactorProperty, _gFactor);
            material.SetFloat(BFactorProperty, _bFactor);

            _materialsForDesaturateList.Add(material);
        });
        _materialsForDesaturateList.AddRange(materials);
    }

    public void SetRageFactor(float factor)
    {
        // Outline power becomes factor times each group's OutlinePower, and saturation scales
        // down. Example: a stored saturate of 0.8 at factor 0.25 gives 0.6, and factor 1 gives 0.
        RageGroupInfos.ForEach(group => group.SetOutlinePower(factor));
        _materialsForDesaturateList.ForEach(delegate (Material material)
        {
            if (material != null)
            {
                material.SetFloat(SaturateProperty, _saturate * (1.0f - factor));
            }
        });
    }

    public void Clear()
    {
        // Runs before the lists are cleared, so registered materials are left with no outline and
        // full stored saturation.
        SetRageFactor(0f);

        RageGroupInfos.ForEach(group => group.MaterialList.Clear());
        _materialsForDesaturateList.Clear();
    }

    /// <summary>
    /// Stores the values for later registrations and applies them now; saturation is written
    /// unscaled, whatever the current rage factor is.
    /// </summary>
    public void SetColorCorrectionProperty(float saturate, float rFactor, float gFactor, float bFactor)
    {
        _saturate = saturate;
        _rFactor = rFactor;
        _gFactor = gFactor;
        _bFactor = bFactor;

        _materialsForDesaturateList.ForEach(delegate (Material material)
        {
            if (material != null)
            {
                material.SetFloat(SaturateProperty, _saturate);
                material.SetFloat(RFactorProperty, _rFactor);
                material.SetFloat(GFactorProperty, _gFactor);
                material.SetFloat(BFactorProperty, _bFactor);
            }
        });
    }
}
