/*
 * Serializable armor tuning: base armor and health values plus per-level coefficients for armor,
 * health and price.
 */
using System;

[Serializable]
public class ArmorEnhanceInfo
{
    public int AbsoluteArmorValue;
    public float ArmorCoeffPerLevel;
    public int AbsoluteHealthValue;
    public float HealthCoeffPerLevel;
    public float PriceCoeffPerLevel;
}
