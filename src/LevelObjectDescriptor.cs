/*
 * Serializable designer entry for one level: scene names, display assets, enemy level range,
 * briefing, rewards and objectives. LevelLockState and Completed are computed on every read from
 * live game state. LevelLockState also asks LevelObjectData for this level's campaign and its
 * position in it.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelObjectDescriptor
{
    /// <summary>
    /// Scene name configured in EditorBuildSettings
    /// </summary>
    public string LevelName, SceneName;

    /// <summary>
    /// Menu wallpaper
    /// </summary>
    public Texture2D LevelScreen;

    /// <summary>
    /// Minimum player level; this is the last check in LevelLockState.
    /// </summary>
    public int PlayerLevelRequired;

    /// <summary>
    /// Completed objectives across the game that are needed before this level unlocks.
    /// </summary>
    public int ObjectivesRequiredCount;

    public int RecomendedPower;

    public int LowerEnemyLevel = 1, HigherEnemyLevel = 1;

    public string LevelDescription;

    public Vector3 SurviveWaveObjectOffset;

    public BriefingMessage[] BriefingMessages;

    public Transform Scenario;

    public bool HasBoss;

    // Reward, which should be added to apptudes
    public PlayerLevelReward FixedReward;

    public PlayerLevelReward OnceWinReward;

    [EdtLevelObjectivesDescriptor]
    public LevelObjectives Objectives;

    public LevelLockStateEnum LevelLockState
    {
        get
        {
            if (MainController.BuildOptions.UnlockLevels)
            {
                return LevelLockStateEnum.UNLOCK;
            }
            if (!MainController.IsTutorialComplete())
            {
                // Allow play in tutorial everytime without unlocking
                return LevelLockStateEnum.UNLOCK;
            }
            // The checks run in a fixed order and the first one that fails decides the state:
            // build option, tutorial, objectives, previous level, then player level.
            bool lockLevelByObjectives = ObjectivesRequiredCount > MainController.GameStates.Levels.GetComplitedObjectives();
            if (lockLevelByObjectives)
            {
                return LevelLockStateEnum.LOCK_BY_OBJECTIVE;
            }
            int levelObjectIndex = StaticData.Instance.LevelObjectData.GetLevelObjectIndex(this);
            // Only levels at index 2 or higher check their predecessor, so the levels at index 0
            // and 1 of a campaign skip this test.
            if (levelObjectIndex > 1)
            {
                LevelObjectDescriptor prevLevel =
                    StaticData.Instance.LevelObjectData.GetLevelObjects(this)[levelObjectIndex - 1];
                if (!prevLevel.Completed)
                {
                    return LevelLockStateEnum.LOCK_BY_PREVIOUS_LEVEL;
                }
            }
            if (MainController.GameStates.Player.Funds.Level < PlayerLevelRequired)
            {
                return LevelLockStateEnum.LOCK_BY_PLAYER_LEVEL;
            }
            return LevelLockStateEnum.UNLOCK;
        }
    }

    /// <summary>
    /// Progress is looked up by LevelName, so two levels sharing a name share completion.
    /// </summary>
    public bool Completed { get { return MainController.GameStates.Levels.Info(LevelName).Completed; } }
    public int GetRecomendedPower
    {
        get
        {
            // Example: RecomendedPower 200 with a hard-mode multiplier of 1.5 gives 300; outside
            // hard mode the value is unchanged.
            float mult = MainController.GameStates.Levels.IsHardMode ? StaticData.Instance.LevelObjectData.HardModePowerReqMultiplier : 1;
            return Mathf.RoundToInt(RecomendedPower * mult);
        }
    }
}
