/*
 * Loads the PrefabPoolSettings asset from Resources in the constructor and exposes it read-only;
 * Resources.Load yields null if no such asset exists.
 */
using UnityEngine;

public class PrefabPoolSettingsData
{
    private static string ContainerAssetName = "PrefabPoolSettings";

    public readonly PrefabPoolSettingsContainer Container;

    public PrefabPoolSettingsData()
    {
        this.Container = Resources.Load<PrefabPoolSettingsContainer>(ContainerAssetName);
    }
}
