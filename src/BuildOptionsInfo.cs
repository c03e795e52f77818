/*
 * Build options asset: server kind, tutorial, level unlocking, default language, vibration and
 * localization colouring, plus an empty attribute marker.
 */
using UnityEngine;

public class BuildOptionsInfoAttribute : PropertyAttribute { }
public class BuildOptionsInfoContainer : ScriptableObject
{
    
    public ServerType Server;

    public bool EnableTutorial = true;

    /// <summary>
    /// CampaignObject.IsLocked reads this, and when it is true every campaign reports unlocked.
    /// </summary>
    public bool UnlockLevels;

    public LanguageType DefaultLanguage;

    public bool Vibration = true;

    public bool ColorizeLocalization = true;

    public enum ServerType 
    {
        DEV,
        PUBLIC,
        LOCAL
    }

}
