/*
 * Describes one achievement as a Unity asset: its network id, kind, localization keys, reward,
 * prerequisite achievements, required count and reset period. The AchievementTimeType property is
 * computed from DayCountForReset on each read. ConstructAchievementInfo turns the asset into a
 * runtime tracker by choosing the BaseAchievementInfo subclass that matches AchievementType and
 * passing the asset itself to it. Fields marked XmlIgnore are left out by XmlSerializer but remain
 * ordinary public Unity fields.
 */
using static StateLevels;
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace Achievement
{
    public class AchievementMeta : ScriptableObject
    {
        public AchievementTimeType AchievementTimeType
        {
            get
            {
                // Any positive DayCountForReset makes the achievement DAILY; zero or negative
                // keeps it ONCE.
                return DayCountForReset > 0 ? AchievementTimeType.DAILY : AchievementTimeType.ONCE;

            }
        }

        public int NetAchId;
        public AchievementTypeEnum AchievementType;
        public string NameKey;
        public string DescriptionKey;
        public PlayerLevelReward Reward;
        /// <summary>
        /// Holds references to other achievement assets, so one asset can point at others that
        /// share the same base type.
        /// </summary>
        public AchievementMeta[] RequirementAchievements;
        /// <summary>
        /// Starts at 1 for new assets unless set otherwise in the asset.
        /// </summary>
        public int CompleteCount = 1;
        public int DayCountForReset;
        /// <summary>
        /// XmlIgnore only affects XmlSerializer; Unity still serializes these public fields in the
        /// asset.
        /// </summary>
        [XmlIgnore] public ELevelDatabase GameMode;
        [XmlIgnore] public ShopAbstractTemplate SlotTemplate;
        [XmlIgnore] public ShopAbstractTemplate[] SlotTemplates;
        [XmlIgnore] public bool CheckCount;
        [XmlIgnore] public int Index;
        [XmlIgnore] public AchievementMeta[] AchievementMetas;

        /// <summary>
        /// Builds a new tracker on each call, one per AchievementType case listed below. A type
        /// with no case leaves the result null, logs an error naming the type, and returns null, so
        /// callers must handle null.
        /// </summary>
        public BaseAchievementInfo ConstructAchievementInfo()
        {
            BaseAchievementInfo achievementInfo = null;
            switch (AchievementType)
            {
                case AchievementTypeEnum.UNLOCK_GAME_MODE:
                    achievementInfo = new UnlockGameModeAchievementInfo(this);
                    break;
                case AchievementTypeEnum.BUY_SLOT:
                    achievementInfo = new BuySlotAchievementInfo(this);
                    break;
                case AchievementTypeEnum.PVE_HEADSHOT_COUNT:
                    achievementInfo = new HeadshotEnemyKillsAchievementInfo(this);
                    break;
                case AchievementTypeEnum.REACH_LEVEL:
                    achievementInfo = new ReachLevelAchievementInfo(this);
                    break;
                case AchievementTypeEnum.COLLECT_WEAPONS:
                    achievementInfo = new CollectDifferentWeaponAchievementInfo(this);
                    break;
                case AchievementTypeEnum.PVE_KILL_COUNT:
                    achievementInfo = new EnemyKillsAchievementInfo(this);
                    break;
                case AchievementTypeEnum.UPGRADE_WEAPON_MAX:
                    achievementInfo = new UpgradeWeaponMaxAchievementInfo(this);
                    break;
                case AchievementTypeEnum.COMPLETE_CHAPTER:
                    achievementInfo = new CompleteChapterAchievementInfo(this);
                    break;
                case AchievementTypeEnum.COMPLETE_GAME_MODE:
                    achievementInfo = new CompleteGameModeAchievementInfo(this);
                    break;
                case AchievementTypeEnum.DAILY_LOG_IN_COUNT:
                    achievementInfo = new DailyLoginCountAchievementInfo(this);
                    break;
                case AchievementTypeEnum.BUY_ALL_SLOTS:
                    achievementInfo = new BuyAllSlotsAchievementInfo(this);
                    break;
                case AchievementTypeEnum.COMPLETE_MISSION:
                    achievementInfo = new CompleteMissionAchievementInfo(this);
                    break;
                case AchievementTypeEnum.SPEND_ENERGY:
                    achievementInfo = new SpendEnergyAchievementInfo(this);
                    break;
                case AchievementTypeEnum.PLAY_PVP_BATLE:
                    achievementInfo = new PlayPvpMatchesAchievementInfo(this);
                    break;
                case AchievementTypeEnum.COMPLETE_ACHIEVEMENT:
                    achievementInfo = new CompleteAchievementsAchievementInfo(this);
                    break;
                case AchievementTypeEnum.WEAPON_SLOT_BUY:
                    achievementInfo = new WeaponSlotBuyAchievementInfo(this);
                    break;
            }

            // Reached with null only when no case matched, so each new AchievementTypeEnum value
            // needs its own case above.
            if (achievementInfo == null)
            {
                Debug.LogError("Can't find achievement info class by type :" + AchievementType);
            }

            return achievementInfo;
        }
    }
}
