/// <summary>
/// Shop rarities count from COMMON at 1, so EPIC is 4.
/// </summary>
public enum ShopWeaponRarityType
{
   COMMON = 1,
   UNCOMMON,
   RARE,
   EPIC,
}
