using UnityEngine;

/// <summary>
/// Machine settings
/// </summary>
public class RouletteRewardInfoContainer : ScriptableObject
{
    public int LayoutX;
    public int LayoutY;

    /// <summary>
    /// One pack per roulette slot.
    /// </summary>
    public ShopPackTemplate[] Slots;
}
