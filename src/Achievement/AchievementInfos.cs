/*
 * Holds the achievement kinds, each built from one meta. The event-counted kinds subscribe in
 * their constructors to global game events and add a step per event through AddProgress. The
 * measured kinds override Recount and set progress from the player's funds, the armory or the
 * level states; AchievementManager calls Recount on funds, slot, weapon-pack and level-reward
 * events and after a funds sync. SetProgress only raises the counter, so a measure below the
 * stored count changes nothing. Once an achievement is completed or claimed, AddProgress ignores
 * further steps.
 */
using System.Linq;
using ArrayExtension;

namespace Achievement
{
    // Achievements counted from game events: each event adds its step.

    public class BuySlotAchievementInfo : BaseAchievementInfo
    {
        public BuySlotAchievementInfo(AchievementMeta meta) : base(meta)
        {
            // Without a slot template any bought slot counts.
            GameEvents.OnBuySlot.Subscribe(GameEventFlag.Global, e =>
            {
                // A slot that tests false adds nothing, even without a template to match.
                if (e.Slot && (Meta.SlotTemplate == null || e.Slot.GetShopTemplate() == Meta.SlotTemplate))
                    AddProgress(1);
            });
        }
    }

    public class WeaponSlotBuyAchievementInfo : BaseAchievementInfo
    {
        public WeaponSlotBuyAchievementInfo(AchievementMeta meta) : base(meta)
        {
            GameEvents.OnBuyNewWeaponSlot.Subscribe(GameEventFlag.Global, e => AddProgress(1));
        }
    }

    public class DailyLoginCountAchievementInfo : BaseAchievementInfo
    {
        public DailyLoginCountAchievementInfo(AchievementMeta meta) : base(meta)
        {
            GameEvents.OnDailyRewardGet.Subscribe(GameEventFlag.Global, e => AddProgress(1));
        }
    }

    public class SpendEnergyAchievementInfo : BaseAchievementInfo
    {
        public SpendEnergyAchievementInfo(AchievementMeta meta) : base(meta)
        {
            // Progress grows by the price paid, so spending 5 energy adds 5; AddProgress drops a
            // price of zero or less.
            GameEvents.OnSpendEnergy.Subscribe(GameEventFlag.Global, e => AddProgress(e.PricePair.Price));
        }
    }

    public class EnemyKillsAchievementInfo : BaseAchievementInfo
    {
        public EnemyKillsAchievementInfo(AchievementMeta meta) : base(meta)
        {
            // Kills are summed over levels when each level is rewarded; a level with no kills adds
            // nothing.
            GameEvents.OnLevelReward.Subscribe(GameEventFlag.Global, e => AddProgress(e.CurrentLevelStatistics.EnemyKills));
        }
    }

    public class HeadshotEnemyKillsAchievementInfo : BaseAchievementInfo
    {
        public HeadshotEnemyKillsAchievementInfo(AchievementMeta meta) : base(meta)
        {
            GameEvents.OnLevelReward.Subscribe(GameEventFlag.Global, e => AddProgress(e.CurrentLevelStatistics.HeadShootKills));
        }
    }

    public class CompleteMissionAchievementInfo : BaseAchievementInfo
    {
        public CompleteMissionAchievementInfo(AchievementMeta meta) : base(meta)
        {
            GameEvents.OnLevelReward.Subscribe(GameEventFlag.Global, e =>
            {
                // A lost level is rewarded too but adds no progress.
                if (e.Completed)
                    AddProgress(1);
            });
        }
    }

    public class PlayPvpMatchesAchievementInfo : BaseAchievementInfo
    {
        public PlayPvpMatchesAchievementInfo(AchievementMeta meta) : base(meta)
        {
            // A PvP match counts when the game leaves it.
            GameEvents.OnPreChangeGameMode.Subscribe(GameEventFlag.Global, e =>
            {
                // Only a change from DeathMatch to another mode counts, so moving between two
                // DeathMatch modes adds nothing.
                if (e.From == GameMode.DeathMatch && e.To != GameMode.DeathMatch)
                    AddProgress(1);
            });
        }
    }

    // Achievements measured from the game state whenever the manager recounts.

    public class ReachLevelAchievementInfo : BaseAchievementInfo
    {
        public ReachLevelAchievementInfo(AchievementMeta meta) : base(meta) { }

        /// <summary>
        /// With a stored count of 4 and player level 6, SetProgress sends a delta of 2.
        /// </summary>
        public override void Recount() { SetProgress(MainController.GameStates.Player.Funds.Level); }
    }

    public class CollectDifferentWeaponAchievementInfo : BaseAchievementInfo
    {
        public CollectDifferentWeaponAchievementInfo(AchievementMeta meta) : base(meta) { }

        // Without slot templates every weapon counts.
        public override void Recount()
        {
            // Each bought weapon slot counts once; with templates A and B and bought slots A and
            // C, progress is 1.
            SetProgress(Armory.Instance.GetBuyedWeaponSlots().Count(slot => Meta.SlotTemplates.IsEmpty() || Meta.SlotTemplates.Contains(slot.GetShopTemplate())));
        }
    }

    public class UpgradeWeaponMaxAchievementInfo : BaseAchievementInfo
    {
        public UpgradeWeaponMaxAchievementInfo(AchievementMeta meta) : base(meta) { }

        // Without a slot template any weapon counts.
        public override void Recount()
        {
            // A weapon counts at its top enhance level: it has levels to enhance but can't be
            // enhanced further. Weapons with no enhance levels never count.
            SetProgress(Armory.Instance.GetBuyedWeaponSlots().Count(slot => (Meta.SlotTemplate == null || slot.GetShopTemplate() == Meta.SlotTemplate)
                && slot.GetEnhanceLevelMax() > 0 && !slot.IsEnhanceable()));
        }
    }

    public class BuyAllSlotsAchievementInfo : BaseAchievementInfo
    {
        public BuyAllSlotsAchievementInfo(AchievementMeta meta) : base(meta) { }

        /// <summary>
        /// The target is the number of listed templates, not the meta's complete count.
        /// </summary>
        public override int TargetCompletedCount { get { return Meta.SlotTemplates.GetLength(); } }

        public override void Recount()
        {
            // Each listed template's slot is looked up in the armory, and the bought ones are
            // counted.
            SetProgress(Meta.SlotTemplates.Count(template => Armory.Instance.GetSlotByShopTemplate(template).IsBuyed()));
        }
    }

    public class UnlockGameModeAchievementInfo : BaseAchievementInfo
    {
        public UnlockGameModeAchievementInfo(AchievementMeta meta) : base(meta) { }

        // A difficulty opens when the last level of the one before it is complete.
        public override void Recount()
        {
            // DEFAULT is open from the start; any other difficulty needs the previous enum value's
            // last level complete, so the third difficulty needs the second's.
            SetProgress(Meta.GameMode == StateLevels.ELevelDatabase.DEFAULT || MainController.GameStates.Levels.IsLastLevelComplete(Meta.GameMode - 1) ? 1 : 0);
        }
    }

    public class CompleteGameModeAchievementInfo : BaseAchievementInfo
    {
        public CompleteGameModeAchievementInfo(AchievementMeta meta) : base(meta) { }

        public override void Recount() { SetProgress(MainController.GameStates.Levels.IsLastLevelComplete(Meta.GameMode) ? 1 : 0); }
    }

    public class CompleteChapterAchievementInfo : BaseAchievementInfo
    {
        public CompleteChapterAchievementInfo(AchievementMeta meta) : base(meta) { }

        // The chapter is the campaign at Index, complete in the meta's difficulty.
        public override void Recount()
        {
            LevelObjectDescriptor[] levels = StaticData.Instance.LevelObjectData.GetLevelObjects(Meta.Index);
            // All over no levels is true, so a campaign index with no levels counts as complete.
            SetProgress(levels.All(level => MainController.GameStates.Levels.Info(level.LevelName, Meta.GameMode).Completed) ? 1 : 0);
        }
    }

    public class CompleteAchievementsAchievementInfo : BaseAchievementInfo
    {
        public CompleteAchievementsAchievementInfo(AchievementMeta meta) : base(meta) { }

        public override void Recount()
        {
            SetProgress(Meta.AchievementMetas.Count(other =>
            {
                BaseAchievementInfo info = AchievementManager.Instance.GetAchievementInfo(other.NetAchId);
                // An id with no info does not count; completed and claimed achievements both do.
                return info != null && info.Status != AchievementStatusEnum.IN_PROGRESS;
            }));
        }
    }
}
