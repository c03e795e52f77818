/*
 * Tracks timed hazard warnings. Add spawns a pooled marker for each warning. FixedUpdate counts
 * each duration down, despawns expired warnings and keeps a second list of the live warnings whose
 * sphere currently overlaps the player. Whenever that second list gains or loses an entry,
 * OnHazardWarning is raised with the warning chosen by GetCurrentActive. Initialize empties both
 * lists.
 */
using UnityEngine;
using PathologicalGames;
using ArrayExtension;
using System;
using System.Collections.Generic;

[Serializable]
public class HazardWarningSystem : BaseController
{
    public GameObject HazardPrefab;
    /// <summary>
    /// ActiveWarningsList only ever holds entries that are also in WarningsList, and FixedUpdate
    /// removes an entry from it before the entry leaves WarningsList.
    /// </summary>
    private List<HazardWarning> WarningsList = new List<HazardWarning>();
    private List<HazardWarning> ActiveWarningsList = new List<HazardWarning>();

    public override void Initialize()
    {
        base.Initialize();
        WarningsList.Clear();
        ActiveWarningsList.Clear();
    }

    public void Add(float duration, Vector3 pos, float radius, HazardType type)
    {
        HazardWarning hazardWarning = new HazardWarning(type, pos, radius, duration);
        hazardWarning.Spawn(HazardPrefab);
        WarningsList.Add(hazardWarning);

        // Grenade warnings make one random ally call out. The null check covers the case where
        // GetRandom finds no ally.
        if (type == HazardType.GRENADE)
        {
            var ally = CharacterManager.Allies.GetRandom();
            if (ally != null)
            {
                ally.Say(VoiceSystem.Phrases.Grenade);
            }
        }
    }
    public HazardWarning GetCurrentActive()
    {
        if (ActiveWarningsList.Count == 0)
        {
            return null;
        }

        // Higher HazardType values sort first. Ties sort by ascending remaining duration, and
        // durations within 0.005 s of each other count as equal. Because the last element is
        // returned, the winner is the lowest type with the longest time left. Example: (1, 0.5 s),
        // (0, 3 s), (0, 1 s) sorts to [(1, 0.5), (0, 1), (0, 3)] and returns (0, 3 s).
        ActiveWarningsList.Sort((l, r) =>
            {
                int c = ((int)r.HazardType - (int)l.HazardType) * 10000;
                if (c == 0)
                {
                    c = Mathf.RoundToInt((l.Duration - r.Duration) * 100);
                }
                return c;
            });

        return ActiveWarningsList[ActiveWarningsList.Count - 1];
    }
    public int GetActiveWarnings()
    {
        return ActiveWarningsList.Count;
    }

    public bool IsEmpty()
    {
        return WarningsList.Count == 0;
    }

    public void FixedUpdate()
    {
        // i advances only when the warning survives. RemoveAt shifts the next warning into slot i,
        // so that slot is examined again.
        int i = 0;
        while (i < WarningsList.Count)
        {
            HazardWarning warn = WarningsList[i];
            // Time is deducted before the check, so a warning added with a duration at or below
            // fixedDeltaTime expires on its first tick.
            warn.Update(Time.fixedDeltaTime);

            if (warn.Duration > 0)
            {
                ++i;

                // With no player, membership in the active list is left as it is.
                if (CharacterManager.Player != null)
                {
                    Collider[] colliders = Physics.OverlapSphere( warn.Position, warn.Radius, Layers.PlayerLayerMask );
                    Collider player = colliders.Find( x => x.GetComponent<MainCharacterController>() != null );
                    if ( player != null )
                    {
                        // The event fires only on entry and exit transitions. It carries the top
                        // active warning after the change, which is null once the active list is
                        // empty.
                        if (!ActiveWarningsList.Contains(warn))
                        {
                            ActiveWarningsList.Add(warn);
                            GameEvents.OnHazardWarning.Invoke(new GameEvents.HazardActionInfo(GetCurrentActive()));
                        }
                    }
                    else
                    {
                        if (ActiveWarningsList.Contains(warn))
                        {
                            ActiveWarningsList.Remove(warn);
                            GameEvents.OnHazardWarning.Invoke(new GameEvents.HazardActionInfo(GetCurrentActive()));
                        }
                    }
                }

            }
            else
            {
                if (ActiveWarningsList.Contains(warn))
                {
                    ActiveWarningsList.Remove(warn);
                    GameEvents.OnHazardWarning.Invoke(new GameEvents.HazardActionInfo(GetCurrentActive()));
                }
                // The marker goes back to the pool before the warning is dropped from the list.
                warn.Despawn();
                WarningsList.RemoveAt(i);
            }
        }
    }
    
    /// <summary>
    /// A warning record whose fields are fixed at construction, except Duration, which Update
    /// counts down, and Transform, which Spawn sets.
    /// </summary>
    public class HazardWarning
    {
        public HazardType HazardType
        {
            get;
            private set;
        }
        public Vector3 Position
        {
            get;
            private set;
        }
        public float Radius
        {
            get;
            private set;
        }
        public float Duration
        {
            get;
            private set;
        }
        public Transform Transform
        {
            get;
            private set;
        }
        public HazardWarning(HazardType type, Vector3 pos, float radius, float duration)
        {
            HazardType = type;
            Position = pos;
            Radius = radius;
            Duration = duration;
            Transform = null;
        }

        public void Update(float dt)
        {
            Duration -= dt;
        }
        public void Spawn(GameObject prefab)
        {
            // Any marker this warning already owns is despawned first, so each warning holds one
            // pooled marker at most.
            if (Transform != null)
            {
                Despawn();
            }
            Transform = PoolManager.Pools[PoolName.POOLS[PoolTypes.HAZARDS]].Spawn(prefab.transform, Position, Quaternion.identity);
            // Lifts the marker above the ground point by Radius / 0.57735. For example, a radius
            // of 2 gives about 3.46 units.
            Transform.position += Vector3.up * Radius / 0.57735f;
        }
        public void Despawn()
        {
            if (Transform == null)
            {
                return;
            }
            PoolManager.Pools[PoolName.POOLS[PoolTypes.HAZARDS]].Despawn(Transform);
        }
    }
}
