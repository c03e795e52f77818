/*
 * Loads the ShopSettings asset from Resources in the constructor and exposes it read-only.
 */
using UnityEngine;

public class ShopSettingsData
{
    private static string ContainerAssetName = "ShopSettings";

    public readonly ShopSettingsContainer Container;

    public ShopSettingsData()
    {
        Container = Resources.Load<ShopSettingsContainer>(ContainerAssetName);
    }
}
