/*
 * Loads the roulette settings asset from Resources in the constructor and exposes its grid layout
 * and slot rewards.
 */
using UnityEngine;

public class RouletteRewardData
{
    public static string ContainerAssetName = "RouletteRewardInfoContainer";

    private RouletteRewardInfoContainer m_RouletteRewardInfoContainer;

    public int LayoutX
    {
        // Read straight from the asset on every access; nothing is copied at construction.
        get { return m_RouletteRewardInfoContainer.LayoutX; }
    }

    public int LayoutY
    {
        get { return m_RouletteRewardInfoContainer.LayoutY; }
    }

    public RouletteRewardData()
    {
        m_RouletteRewardInfoContainer = Resources.Load<RouletteRewardInfoContainer>(ContainerAssetName);
    }

    /// <summary>
    /// Gets the roulette info.
    /// </summary>
    public ShopPackTemplate[] GetInfo()
    {
        // Returns the asset's own array rather than a copy, so changes made by callers alter the
        // loaded asset.
        return m_RouletteRewardInfoContainer.Slots;
    }
}
