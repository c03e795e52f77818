/*
 * Loads the promo code container from Resources in the constructor and hands out its key and
 * reward pairs.
 */
using UnityEngine;

public class PromoRewardData
{
    public static string Path = "PromoRewardContainer";

    private PromoRewardContainer m_PromoRewardContainer;

    public PromoRewardData()
    {
        m_PromoRewardContainer = Resources.Load<PromoRewardContainer>(Path);
    }

    /// <summary>
    /// Gets the promo code rewards.
    /// </summary>
    public PromoRewardPair[] GetPairs()
    {
        // ToArray returns a new array, so callers can reorder it without touching the asset's
        // list; the pair objects themselves are shared.
        return m_PromoRewardContainer.PromoCodes.ToArray();
    }
}
