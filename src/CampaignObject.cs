/*
 * Serializable campaign entry whose lock state is worked out on each read from the build options
 * and the saved completion of the previous level.
 */
using System;

[Serializable]
public class CampaignObject
{
    public enum CampaignTypeEnum
    {
        Singleplayer,
        Multiplayer,
        Survival,
        Tutorial,
    }

    public string Name;
    public CampaignTypeEnum CampaignType;

    public string PreviousLevelName;

    /// <summary>
    /// Unlocked when build options unlock all levels, when PreviousLevelName is null or empty, or
    /// when that level is recorded as completed; locked otherwise.
    /// </summary>
    public bool IsLocked
    {
        get
        {
            return MainController.Instance.BuildOptionsInfo.UnlockLevels
                ? false
                : !(string.IsNullOrEmpty(PreviousLevelName) ||
                   MainController.GameStates.Levels.Info(PreviousLevelName).Completed);
        }
    }

    [EdtCampaignLevelObjectsDescriptor]
    public LevelObjects LevelObjects;

}
