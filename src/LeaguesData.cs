/*
 * Loads the leagues asset once and answers league queries. Every method reads only Modes[0], so
 * the asset needs at least one mode.
 */
using System.Linq;
using Leagues;
using UnityEngine;

public class LeaguesData
{
    public static string ContainerAssetName = "LeaguesContainer";

    LeaguesDataContainer m_leagueContainer;

    public LeaguesData()
    {
        m_leagueContainer = Resources.Load<LeaguesDataContainer>(ContainerAssetName);
    }

    public int GetModeId()
    {
        return m_leagueContainer.Modes[0].ModeId;
    }

    // ReSharper disable once ReturnTypeCanBeEnumerable.Global
    public League GetLeagueByRank(int rank)
    {
        // Picks the last league, in list order, whose RatingMin is at most rank, so leagues must
        // be sorted by rising RatingMin. With minima 0, 1000 and 2000, rank 1500 gives the second
        // league and a negative rank gives null.
        return m_leagueContainer.Modes[0].League.LastOrDefault(league => rank >= league.RatingMin);
    }

    public System.Collections.Generic.List<League> GetLeagues()
    {
        return m_leagueContainer.Modes[0].League;
    }

    public League GetLeague(int leagueId)
    {
        // SingleOrDefault returns null for an unknown id and throws InvalidOperationException if
        // two leagues share an id.
        return m_leagueContainer.Modes[0].League.SingleOrDefault(league => league.LeagueId == leagueId);
    }

    /// <summary>
    /// A null league gives the first league, or null if the list is empty. The last league gives
    /// null, and so does a league that is not in the list.
    /// </summary>
    public League GetNextLeague(League league)
    {
        var leagues = m_leagueContainer.Modes[0].League;

        if (league == null)
        {
            return leagues.Count > 0 ? leagues[0] : null;
        }
        else
        {
            for (int i = 0; i < leagues.Count; i++)
            {
                var lg = leagues[i];
                // League does not override Equals, so this matches only the same instance taken
                // from this list.
                if (lg.Equals(league))
                {
                    return (i + 1 < leagues.Count ? leagues[i + 1] : null);
                }
            }
        }

        return null;
    }
}
