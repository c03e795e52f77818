using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Searches over the WayPoint graph. A path starts with the start point and ends with the found
/// point; no path is an empty array. Searches are breadth first, so a path takes the fewest links.
/// </summary>
public static class WaypointsController
{
    /// <summary>
    /// Links a character walks along in their own direction.
    /// </summary>
    private static readonly TraverseLinkType[] MoveLinkTypes =
    {
        TraverseLinkType.Link, TraverseLinkType.ChangeCover, TraverseLinkType.Fallback, TraverseLinkType.Attack, TraverseLinkType.SlideMove
    };

    private static Dictionary<WayPoint, WayPoint> m_CameFrom;
    private static Queue<WayPoint> m_Queue;

    /// <summary>
    /// Builds the search buffers that every search reuses.
    /// </summary>
    public static void Initialize()
    {
        m_CameFrom = new Dictionary<WayPoint, WayPoint>();
        m_Queue = new Queue<WayPoint>();
    }

    /// <summary>
    /// Back links let the path run against the Link direction.
    /// </summary>
    public static WayPoint[] FindPath(WayPoint from, WayPoint to, bool useBackLinks = true)
    {
        return BuildPath(Search(from, w => w == to, w => MoveLinks(w, useBackLinks)));
    }

    /// <summary>
    /// Ignores what the links allow: every link of any type counts in both directions.
    /// </summary>
    public static WayPoint[] FindIsolatedPath(WayPoint from, WayPoint to)
    {
        var reverse = new Dictionary<WayPoint, List<WayPoint>>();
        foreach (var point in Object.FindObjectsOfType<WayPoint>())
        {
            foreach (var link in point.TraverseLinks ?? new WayPoint[0])
            {
                if (link == null) continue;
                if (!reverse.ContainsKey(link)) reverse[link] = new List<WayPoint>();
                reverse[link].Add(point);
            }
        }
        return BuildPath(Search(from, w => w == to, w => AllLinks(w, reverse)));
    }

    /// <summary>
    /// The reachable point nearest to pos.
    /// </summary>
    public static WayPoint FindNearestPoint(WayPoint start, Vector3 pos)
    {
        WayPoint nearest = null;
        float minDist = float.MaxValue;
        Search(start, w =>
        {
            float dist = (w.Position - pos).sqrMagnitude;
            if (dist < minDist)
            {
                minDist = dist;
                nearest = w;
            }
            return false;
        }, w => MoveLinks(w, true));
        return nearest;
    }

    /// <summary>
    /// The reachable point fewest links away from start that lies within sqrRange (a squared
    /// distance) of pos; null when none does.
    /// </summary>
    public static WayPoint FindNearPointByDist(WayPoint start, Vector3 pos, float sqrRange, bool useBackLinks)
    {
        return Search(start, w => (w.Position - pos).sqrMagnitude <= sqrRange, w => MoveLinks(w, useBackLinks));
    }

    /// <summary>
    /// Leaves start by a link of the given type (see WayPoint.GetNextCover). As in
    /// WayPoint.HaveTraverseFor, a point without one steps back first to a point that has one.
    /// </summary>
    public static WayPoint[] FindTraversePath(WayPoint start, TraverseLinkType type)
    {
        if (start == null) return new WayPoint[0];

        WayPoint target = start.GetNextCover(type);
        if (target != null) return new[] { start, target };

        foreach (var back in start.Links(TraverseLinkType.BackLink))
        {
            target = back.GetNextCover(type);
            if (target != null) return new[] { start, back, target };
        }
        return new WayPoint[0];
    }

    /// <summary>
    /// Walks from start through next along links of the given type without turning back, until the
    /// line ends or comes round to start again (start then closes the path). Start itself is not
    /// in the path.
    /// </summary>
    public static WayPoint[] GetOneWayPath(WayPoint start, WayPoint next, TraverseLinkType type)
    {
        var path = new List<WayPoint>();
        WayPoint prev = start;
        while (next != null && !path.Contains(next))
        {
            path.Add(next);
            if (next == start) break;

            WayPoint after = null;
            foreach (var link in next.Links(type))
            {
                if (link != null && link != prev)
                {
                    after = link;
                    break;
                }
            }
            prev = next;
            next = after;
        }
        return path.ToArray();
    }

    /// <summary>
    /// Returns the first point for which found is true, or null, leaving the links walked in
    /// m_CameFrom.
    /// </summary>
    private static WayPoint Search(WayPoint start, Func<WayPoint, bool> found, Func<WayPoint, IEnumerable<WayPoint>> links)
    {
        m_CameFrom.Clear();
        m_Queue.Clear();
        if (start == null) return null;

        m_CameFrom[start] = null;
        m_Queue.Enqueue(start);
        while (m_Queue.Count > 0)
        {
            var point = m_Queue.Dequeue();
            if (found(point)) return point;

            foreach (var link in links(point))
            {
                if (link != null && !m_CameFrom.ContainsKey(link))
                {
                    m_CameFrom[link] = point;
                    m_Queue.Enqueue(link);
                }
            }
        }
        return null;
    }

    private static WayPoint[] BuildPath(WayPoint end)
    {
        var path = new List<WayPoint>();
        for (var point = end; point != null; point = m_CameFrom[point])
        {
            path.Insert(0, point);
        }
        return path.ToArray();
    }

    private static IEnumerable<WayPoint> MoveLinks(WayPoint point, bool useBackLinks)
    {
        foreach (var type in MoveLinkTypes)
        {
            foreach (var link in point.Links(type)) yield return link;
        }
        if (useBackLinks)
        {
            foreach (var link in point.Links(TraverseLinkType.BackLink)) yield return link;
        }
    }

    private static IEnumerable<WayPoint> AllLinks(WayPoint point, Dictionary<WayPoint, List<WayPoint>> reverse)
    {
        foreach (var link in point.TraverseLinks ?? new WayPoint[0]) yield return link;

        List<WayPoint> incoming;
        if (reverse.TryGetValue(point, out incoming))
        {
            foreach (var link in incoming) yield return link;
        }
    }
}
