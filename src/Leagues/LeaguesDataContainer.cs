/*
 * Serializable league data: modes, each listing leagues with an id, a name key, a sprite, a rating
 * range and a fixed reward.
 */
using System.Collections.Generic;
using Vexe.Runtime.Types;

namespace Leagues
{
    [System.Serializable]
    public class Mode
    {
        public int ModeId;
        public List<League> League;
    }

    [System.Serializable]
    public class League
    {
        public int LeagueId;
        public string LeagueKeyName;
        /// <summary>
        /// Translated from the key on each read.
        /// </summary>
        public string LeagueName { get { return Translator.Get(LeagueKeyName); } }
        public string LeagueSpriteName;
        public int RatingMin;
        public int RatingMax;

        public PlayerLevelReward FixedReward;
    }

    [System.Serializable]
    public class LeaguesDataContainer : BaseScriptableObject
    {
        public List<Mode> Modes;
    }
}
