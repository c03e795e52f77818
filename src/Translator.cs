/*
 * Loads per-language key/value tables from XML text assets in Resources and serves them through
 * the static Translator, which holds a current language and a configured default. Every table is
 * filled with English entries for the keys it lacks, so a lookup falls back first to English and
 * then to the raw key. Setting Language raises OnChangeLanguage and saves the choice.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using System;

public class LocalizationLanguage
{
    protected Dictionary<string, string> m_Dictionary = new Dictionary<string, string>();

    public virtual string LocalizeNumber(int number)
    {
        return number.ToString();
    }

    public string LocalizeString(string key)
    {
        string value;
        if (MainController.BuildOptions != null && MainController.BuildOptions.ColorizeLocalization)
        {
            // In colorized builds, found values are wrapped in green markup and missing keys in
            // magenta, so untranslated text stands out.
            return m_Dictionary.TryGetValue(key, out value) ? string.Format("[{0}]{1}[-]", NGUIText.EncodeColor(Color.green), value) :
                string.Format("[{0}]{1}[-]", NGUIText.EncodeColor(Color.magenta), key);
        }
        return m_Dictionary.TryGetValue(key, out value) ? value : key;
    }

    public void Absorb(LocalizationLanguage lang)
    {
        // The self-check stops the English table from absorbing itself during the static
        // constructor.
        if (lang == null || lang == this)
            return;

        foreach (KeyValuePair<string, string> kvp in lang.m_Dictionary)
        {
            // Existing entries are kept, so absorbing only fills gaps and never overrides a
            // translation.
            if (!m_Dictionary.ContainsKey(kvp.Key))
                m_Dictionary.Add(kvp.Key, kvp.Value);
        }
    }

    protected void LoadXmlConfig(string fileName, Dictionary<string, string> dictionary = null)
    {
        Dictionary<string, string> currentDictionary = dictionary == null ? m_Dictionary : dictionary;
        var xml = new XmlDocument();
        xml.XmlResolver = null;
        xml.LoadXml((Resources.Load("Localization/" + fileName) as TextAsset).text);
        foreach (XmlElement node in xml.GetElementsByTagName("s"))
        {
            string key = node.Attributes["key"].Value, value = node.Attributes["value"].Value;
            // Dictionary.Add throws when a file repeats a key, and also when the key is the empty
            // one added below.
            currentDictionary.Add(key, value);
        }
        // Each table gets an entry for the empty key.
        currentDictionary.Add(string.Empty, string.Empty);
    }
}

public class EnglishLanguage : LocalizationLanguage
{
    public EnglishLanguage()
    {
        LoadXmlConfig("EnglishLocalization");
    }
}

public class ChineseLanguage : LocalizationLanguage
{
    const int CHINESE_NUMBER_DIVIDER = 4;

    Dictionary<string, string> m_NumbersDictionary = new Dictionary<string, string>();

    public ChineseLanguage()
    {
        LoadXmlConfig("ChineseLocalization");
        LoadXmlConfig("ChineseNumbersLocalization", m_NumbersDictionary);
    }
}

public static class Translator
{
    public static readonly GameEvent<GameEvents.EventInfo> OnChangeLanguage = new GameEvent<GameEvents.EventInfo>(false);

    static LanguageType m_LanguageType;
    static LocalizationLanguage m_Language;
    static LocalizationLanguage m_DefaultLanguage;

    static Dictionary<LanguageType, LocalizationLanguage> m_Localizations = new Dictionary<LanguageType, LocalizationLanguage>();

    static Translator()
    {
        m_Localizations.Add(LanguageType.English, new EnglishLanguage());
        m_Localizations.Add(LanguageType.Chinese, new ChineseLanguage());
        
        foreach (KeyValuePair<LanguageType, LocalizationLanguage> kvp in m_Localizations)
        {
            kvp.Value.Absorb(m_Localizations[LanguageType.English]);
        }

        // The configured default must be one of the two registered languages, because the indexer
        // throws for any other value.
        m_DefaultLanguage = m_Localizations[MainController.BuildOptions != null ? MainController.BuildOptions.DefaultLanguage : LanguageType.English];
        m_Language = m_DefaultLanguage;
    }

    public static LanguageType Language
    {
        get { return m_LanguageType; }
        set
        {
            // Assigning the current value does nothing, so no event is raised and no save is
            // written.
            if (m_LanguageType != value)
            {
                m_LanguageType = value;
                // An unregistered language falls back to the default table, but the requested
                // value is still stored and saved.
                if (!m_Localizations.TryGetValue(value, out m_Language))
                    m_Language = m_DefaultLanguage;
                OnChangeLanguage.Invoke(GameEvents.ZeroInfo);         
                // The language is saved as its integer value in text form and written to cache.dat
                // right away.
                MainController.GameStates.GlobalVars.SetString("language", Convert.ToString((int)m_LanguageType));
                MainController.GameStates.SaveStates("cache.dat");
            }
        }
    }

    public static void UpdateLanguage()
    {
    }

    public static string GetNumber(int number)
    {
        return m_Language.LocalizeNumber(number);
    }
    
    public static string Get(string key)
    {
        return m_Language.LocalizeString(key);
    }
}
