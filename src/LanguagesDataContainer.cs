/*
 * Asset mapping each language type to its LanguageDataContainer, with a default container as
 * fallback.
 */
using System;
using System.Linq;
using UnityEngine;

public class LanguagesDataContainer : ScriptableObject
{
    [Serializable]
    public class LanguageInfo
    {
        public LanguageType LanguageType;
        public LanguageDataContainer Container;
    }

    public LanguageDataContainer DefaultLanguageContainer;

    public LanguagesDataContainer.LanguageInfo[] LanguageInfos;

    /// <summary>
    /// The first entry with a matching type wins, and a null array or no match returns the default.
    /// A matching entry with a null Container returns null, not the default.
    /// </summary>
    public LanguageDataContainer GetLanguageInfo(LanguageType languageType)
    {
        if (LanguageInfos == null)
            return DefaultLanguageContainer;

        var languageInfo = LanguageInfos.FirstOrDefault(language => language.LanguageType == languageType);

        return languageInfo != null ? languageInfo.Container : DefaultLanguageContainer;
    }
}
