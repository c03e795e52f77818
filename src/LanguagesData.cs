/*
 * Loads the languages container asset once at construction and exposes it through Container.
 */
using UnityEngine;

public class LanguagesData
{
    public static string ContainerAssetName = "LanguagesDataContainer";

    LanguagesDataContainer _languagesDataContainer;

    public LanguagesDataContainer Container { get { return _languagesDataContainer; } }

    public LanguagesData()
    {
        _languagesDataContainer = Resources.Load<LanguagesDataContainer>(ContainerAssetName);
    }
}
