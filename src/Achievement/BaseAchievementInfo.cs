using System.Linq;
using NetClient.Packets.MasterServer;
using NetClient.SharedTypes;

namespace Achievement
{
    /// <summary>
    /// Runtime state of one achievement. The master server keeps the counters and the claims and
    /// sends them in the funds sync and in achievement updates; the game events that make progress
    /// are counted here and each step is sent to the server as a counter delta.
    /// </summary>
    public abstract class BaseAchievementInfo
    {
        protected readonly AchievementMeta Meta;

        private bool m_Claimed;
        private int m_Unsent;

        protected BaseAchievementInfo(AchievementMeta meta)
        {
            Meta = meta;
        }

        public int Id { get { return Meta.NetAchId; } }

        public string Name { get { return Translator.Get(Meta.NameKey); } }

        public string Description { get { return Translator.Get(Meta.DescriptionKey); } }

        public PlayerLevelReward Reward { get { return Meta.Reward; } }

        public AchievementTimeType AchievementTimeType { get { return Meta.AchievementTimeType; } }

        public int CompletedCount { get; private set; }

        public virtual int TargetCompletedCount { get { return Meta.CompleteCount; } }

        public AchievementStatusEnum Status
        {
            get
            {
                if (m_Claimed)
                    return AchievementStatusEnum.CLAIMED;
                return CompletedCount >= TargetCompletedCount ? AchievementStatusEnum.COMPLETED : AchievementStatusEnum.IN_PROGRESS;
            }
        }

        /// <summary>
        /// Shown once every required achievement is claimed.
        /// </summary>
        public bool Show
        {
            get
            {
                return Meta.RequirementAchievements == null || Meta.RequirementAchievements.All(meta =>
                    AchievementManager.Instance.GetAchievementInfo(meta.NetAchId)?.Status == AchievementStatusEnum.CLAIMED);
            }
        }

        /// <summary>
        /// Takes the server's state of this achievement: live from an update, or from the funds
        /// sync, after which the progress made while no server listened is sent again.
        /// </summary>
        public void UpdateInfo(AchievementInfo info, bool live)
        {
            CompletedCount = info.Counter;
            m_Claimed = info.Claimed;
            if (live)
            {
                AchievementManager.Instance.Recount();
            }
            else if (m_Unsent > 0)
            {
                int unsent = m_Unsent;
                m_Unsent = 0;
                AddProgress(unsent);
            }
        }

        /// <summary>
        /// Counts progress while the achievement is in progress and reports it to the server.
        /// </summary>
        protected void AddProgress(int delta)
        {
            if (delta <= 0 || Status != AchievementStatusEnum.IN_PROGRESS)
                return;
            CompletedCount += delta;
            if (!MainController.Instance.Network.MasterServer.SendRequest(new NCRequestAchievementUpdate { AchievementId = Id, CounterDelta = delta }))
                m_Unsent += delta;
        }

        /// <summary>
        /// Raises the counter to a measured value; it never goes down.
        /// </summary>
        protected void SetProgress(int value)
        {
            AddProgress(value - CompletedCount);
        }

        /// <summary>
        /// Measures progress again from the game state; achievements counted from events do
        /// nothing here.
        /// </summary>
        public virtual void Recount()
        {
        }
    }
}
