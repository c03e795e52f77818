/// <summary>
/// Weapon price kinds: GENERAL is 0 and SPECIAL is 1.
/// </summary>
public enum WeaponPriceType {
   GENERAL,
   SPECIAL,
}
