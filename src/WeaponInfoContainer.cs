/*
 * Weapon definition asset: prefabs, base stats, recoil and spread settings, and a translation key
 * for the name. UpgradePhase finds this weapon's armory slot and returns its enhance level as a
 * fraction. ColorPhase maps that fraction into the lower half for GENERAL weapons and the upper
 * half for SPECIAL ones. HasExtraProperty is true for SPECIAL weapons or once the upgrade is about
 * full.
 */
using UnityEngine;

[System.Serializable]
public class WeaponInfoContainer : ScriptableObject
{
    public string WeaponNameKey;
    public WeaponType WeaponType;
    public WeaponPriceType WeaponPriceType;
    /// <summary>
    /// When true, WeaponInfoData.LoadUpgradeWeaponInfo leaves UpgradeWeaponInfo as set in the
    /// asset.
    /// </summary>
    public bool OvverideUpgradeInfo;
    public UpgradeWeaponInfo UpgradeWeaponInfo;
    public GameObject WeaponPrefab;
    public GameObject MarketWeaponPrefab;
    public GameObject BulletPrefab;
    public int BulletsPerShot = 1;

    public int Damage;
    public float FireRate;
    public int AmmoInClip;
    public float ReloadTime;
    public float ImpactForce;
    public float FireDelay;
    public bool HideAimMuzzleFlash;

	//Recoil attributes
	public Vector2 RecoilBase = Vector2.zero;
	public Vector2 RecoilRandom = Vector2.zero;
	public float RecoilBackSpeed = 1;
	
	//Micro recoil attributes
	public Vector2 MicroRecoil = Vector2.zero;

	[Range(0,15)] public float ErrorAngleForShot;
	[Range(0,15)] public float MinErrorAngle;
	[Range(0,15)] public float MaxErrorAngle;
	[Range(0f,15)] public float ErrorAngleLowerSpeed;

    public float MicroRecoilTime;

    public string SpriteName;

    public string WeaponName
    {
        get { return Translator.Get(WeaponNameKey); }
    }

    public float UpgradePhase
    {
        get
        {
            var slot = Armory.Instance.GetWeaponSlot(this);

            // With no slot the phase is 0, and a slot whose maximum level is 0 counts as fully
            // upgraded (1). Level 3 of 4 gives 0.75.
            if (slot == null) return 0;
            if (slot.GetEnhanceLevelMax() == 0) return 1;

            return (float) slot.GetEnhanceLevel() / slot.GetEnhanceLevelMax();
        }
    }

    public float ColorPhase
    {
        get
        {
            float phase = UpgradePhase;

            // With phase 0.75, GENERAL gives 0.375 and SPECIAL gives 0.875; any other price type
            // keeps the raw phase.
            switch (WeaponPriceType)
            {
                case WeaponPriceType.GENERAL:
                    phase /= 2;
                    break;

                case WeaponPriceType.SPECIAL:
                    phase = 0.5f + phase/2;
                    break;
            }

            return phase;
        }
    }

    public bool HasExtraProperty
    {
        // Level equal to max gives exactly 1, which passes the 0.99 threshold.
        get { return WeaponPriceType == WeaponPriceType.SPECIAL || UpgradePhase > 0.99f; }
    }
}
