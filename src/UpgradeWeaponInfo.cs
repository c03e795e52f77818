/*
 * Holds visual upgrade data for a weapon: a special texture with its vertical offset, icon data, a
 * list of effect types, and color ranges for bullet traces and muzzle flashes.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeWeaponInfo : ScriptableObject
{
	public Texture2D SpecialTexture;
	public float YTextureOffset;

	public Color SpecialBulletTraceColorFrom;
	public Color SpecialBulletTraceColorTo;

	public Color SpecialMuzzleFlashColorFrom;
	public Color SpecialMuzzleFlashColorTo;
	
	public string IconSpriteName;
	public Color IconColor;

	public List<EffectOverTimeType> EffectsList;

	/// <summary>
	/// Color.Lerp clamps the phase to 0..1, so 0 gives the From color and 1 gives the To color.
	/// </summary>
	public Color GetBulletTraceColor(float phase)
	{
		return Color.Lerp(SpecialBulletTraceColorFrom, SpecialBulletTraceColorTo, phase);
	}

	public Color GetMuzzleFlashColor(float phase)
	{
		return Color.Lerp(SpecialMuzzleFlashColorFrom, SpecialMuzzleFlashColorTo, phase);
	}
}
