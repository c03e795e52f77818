using System.Collections.Generic;
using NetClient.SharedTypes;
using UnityEngine;

namespace Achievement
{
    /// <summary>
    /// Holds one info per AchievementMeta asset under MetasPath and measures the achievements that
    /// follow the game state again whenever that state changes.
    /// </summary>
    public class AchievementManager
    {
        public static string MetasPath = "Achievements/";

        private readonly Dictionary<int, BaseAchievementInfo> m_Infos = new Dictionary<int, BaseAchievementInfo>();

        public static AchievementManager Instance { get; private set; }

        public static void Initialize()
        {
            if (Instance == null)
                Instance = new AchievementManager();
        }

        private AchievementManager()
        {
            foreach (AchievementMeta meta in Resources.LoadAll<AchievementMeta>(MetasPath))
            {
                BaseAchievementInfo info = meta.ConstructAchievementInfo();
                if (info != null)
                    m_Infos.Add(info.Id, info);
            }
            GameEvents.OnPlayerFundsChanged.Subscribe(GameEventFlag.Global, e => Recount());
            GameEvents.OnBuySlot.Subscribe(GameEventFlag.Global, e => Recount());
            GameEvents.OnWeaponPackBuyed.Subscribe(GameEventFlag.Global, e => Recount());
            GameEvents.OnLevelReward.Subscribe(GameEventFlag.Global, e => Recount());
        }

        public IEnumerable<BaseAchievementInfo> GetAchievementInfos()
        {
            return m_Infos.Values;
        }

        /// <summary>
        /// Null for an id no asset has.
        /// </summary>
        public BaseAchievementInfo GetAchievementInfo(int id)
        {
            BaseAchievementInfo info;
            return m_Infos.TryGetValue(id, out info) ? info : null;
        }

        /// <summary>
        /// Takes every achievement's state from the funds sync; one the server doesn't list has no
        /// progress there yet.
        /// </summary>
        public void SetAchievementFunds(List<AchievementInfo> achievements)
        {
            foreach (BaseAchievementInfo info in m_Infos.Values)
                info.UpdateInfo(achievements.Find(a => a.AchievementId == info.Id) ?? new AchievementInfo { AchievementId = info.Id }, false);
            Recount();
        }

        /// <summary>
        /// The shop is read for the measures, so nothing is measured before the armory exists.
        /// </summary>
        public void Recount()
        {
            if (Armory.Instance == null)
                return;
            foreach (BaseAchievementInfo info in m_Infos.Values)
                info.Recount();
        }
    }
}
