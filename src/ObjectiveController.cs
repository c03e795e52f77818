/*
 * Tracks level objectives in a slot array and moves them forward on game events, timers and
 * end-of-stage or end-of-mission signals. Empty slots hold the shared ZeroObjective sentinel, so
 * the per-objective passes compare slots to it by reference instead of testing for null.
 * SpawnObjective fills a slot and, when the objective counts an event, subscribes ReceiveEvent
 * once per event id through m_Subscribed. ReceiveEvent, ReceiveEndStage, ReceiveEndMission and
 * Update move Pending objectives to Succeeded or Failed and invoke OnCheckMissionComplete after a
 * change (ReceiveEndMission invokes it every time). The owner must call Update each frame, and
 * Pause and Resume shift deadlines so that paused time does not count.
 */
using ArrayExtension;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectiveController
{

    /// <summary>
    /// Indexed by objective ID; after ReserveObjectives no slot is null, because unused slots point
    /// at ZeroObjective.
    /// </summary>
    public ObjectiveController.Objective[] Objectives;

    /// <summary>
    /// Shared placeholder with Succeeded status and IsMain false, so empty slots never block
    /// MainObjectivesIsCompleted and never count as main objectives.
    /// </summary>
    public readonly ObjectiveController.Objective ZeroObjective;

    /// <summary>
    /// Invoked after a status change so the owner can re-evaluate the mission; may be null.
    /// </summary>
    public Action OnCheckMissionComplete;


    /// <summary>
    /// Countdown set by SetMissionTime and reduced in Update while unpaused, clamped at zero;
    /// MissionTime keeps the starting value.
    /// </summary>
    public float MainTimer
    {
        get;
        private set;
    }

    public float MissionTime
    {
        get;
        private set;
    }

    /// <summary>
    /// Time.time at the moment Pause was called; Resume uses it to measure how long the pause
    /// lasted.
    /// </summary>
    private float m_PausedTime = new float();

    public bool Paused
    {
        get;
        private set;
    }

    /// <summary>
    /// One objective. Event-driven objectives count matching events in EventCount up to EventBound.
    /// Timed objectives settle once Time.time passes EndTime, and an EndTime of zero means no
    /// deadline.
    /// </summary>
    public class Objective
    {
        public bool IsMain;
        public ObjectiveStatus Status;
        public ObjectiveFlags Flags;
        public uint EventId;
        /// <summary>
        /// Optional extra test on an event with a matching id; null means every such event counts.
        /// </summary>
        public Predicate<GameEvents.EventInfo> Filter;

        /// <summary>
        /// Set for objectives judged from level statistics instead of events; when invoked it reads
        /// BattleController.LevelStats and returns Succeeded or Failed.
        /// </summary>
        public ObjectiveStatusFunc FinalResultResolver;
        public LevelObjectiveDescriptor Descriptor;

        /// <summary>
        /// Target count; zero means ReceiveEvent never completes the objective.
        /// </summary>
        public int EventBound;
        /// <summary>
        /// Events counted so far; the item and weapon descriptor types reuse it to store an index
        /// instead.
        /// </summary>
        public int EventCount;

        /// <summary>
        /// Absolute Time.time deadline, or zero for none.
        /// </summary>
        public float EndTime;
    }

    /// <summary>
    /// The sentinel is created before reserving slots because ReserveObjectives fills slots with
    /// it. The global subscriptions route level completion to ReceiveEndMission and wave end to
    /// ReceiveEndStage.
    /// </summary>
    public ObjectiveController()
    {
        this.ZeroObjective = new ObjectiveController.Objective()
        {
            Status = ObjectiveStatus.Succeeded
        };
        this.ReserveObjectives(3);

        GameEvents.OnLevelComplete.Subscribe(GameEventFlag.Global, delegate (GameEvents.LevelInfo e)
        {
            ReceiveEndMission();
        });
        GameEvents.OnWaveEnd.Subscribe(GameEventFlag.Global, delegate (GameEvents.WaveInfo e)
        {
            ReceiveEndStage();
        });
    }

    /// <summary>
    /// Shared by all instances; Clear resets it to Pending.
    /// </summary>
    public static ObjectiveStatus Status = ObjectiveStatus.Pending;

    /// <summary>
    /// Repeated calls are ignored, so the time of the first pause is kept.
    /// </summary>
    public void Pause()
    {
        if (Paused)
        {
            return;
        }
        Paused = true;
        m_PausedTime = Time.time;
    }

    public void Resume()
    {
        if (!Paused)
        {
            return;
        }
        Paused = false;
        // Example: paused at 10.0 and resumed at 14.5 gives a delta of 4.5, so a deadline of 20.0
        // moves to 24.5 and the remaining time stays the same.
        float delta = Time.time - m_PausedTime;

        if (Objectives.IsNonEmpty())
            Objectives.ForEach(delegate (ObjectiveController.Objective p)
            {
                if (p == ZeroObjective)
                {
                    return;
                }
                // Objectives without a deadline keep EndTime at zero and are not shifted.
                if (p.EndTime > 0.0001f)
                {
                    p.EndTime += delta;
                }
            });
    }

    /// <summary>
    /// Starts both timers from the same value; only MainTimer then counts down in Update.
    /// </summary>
    public void SetMissionTime(float time)
    {
        MainTimer = time;
        MissionTime = time;
    }

    /// <summary>
    /// Sizes the array to count slots and points every null slot at ZeroObjective. Example:
    /// SpawnObjective(4, ...) calls this with 5, so a three-slot array becomes five slots and any
    /// null slot holds the sentinel.
    /// </summary>
    private void ReserveObjectives(int count)
    {
        if (Objectives == null)
        {
            // First call, from the constructor: allocate the array and fill every slot.
            Objectives = new ObjectiveController.Objective[count];
            for (int i = 0; i < Objectives.Length; i++)
            {
                Objectives[i] = ZeroObjective;
            }
            return;
        }
        Objectives = Objectives.Resize(count);
        for (int i = 0; i < Objectives.Length; i++)
        {
            if (Objectives[i] == null)
            {
                Objectives[i] = ZeroObjective;
            }
        }
    }

    /// <summary>
    /// Maps an event id to the handle returned by Subscribe, so each id is subscribed once however
    /// many objectives use it, and ClearSubscribes can unsubscribe it.
    /// </summary>
    private Dictionary<uint, uint> m_Subscribed = new Dictionary<uint, uint>();

    private void ClearSubscribes()
    {
        foreach (var subscribe in m_Subscribed)
        {
            GameEvents.EventsList[subscribe.Key].Unsubscribe(subscribe.Value);
        }
        m_Subscribed.Clear();
    }

    /// <summary>
    /// Returns every slot to the sentinel and drops the event subscriptions while keeping the array
    /// length. The constructor's global subscriptions stay in place.
    /// </summary>
    public void Clear()
    {
        ObjectiveController.Status = ObjectiveStatus.Pending;
        Paused = false;
        if (Objectives.IsNonEmpty())
        {
            for (int i = 0; i < Objectives.Length; i++)
            {
                Objectives[i] = ZeroObjective;
            }
        }
        ClearSubscribes();
    }

    /// <summary>
    /// Claims slot ID and grows the array when needed. If the slot already holds a real objective
    /// it logs an error and returns null; the other overloads build on this one and also return
    /// null in that case.
    /// </summary>
    public ObjectiveController.Objective SpawnObjective(int ID, bool isMain)
    {
        this.ReserveObjectives(ID + 1);
        if (this.Objectives[ID] != this.ZeroObjective)
        {
            UnityEngine.Debug.LogError("SpawnObjective: slot is busy. Cancel operation");
            return null;
        }
        ObjectiveController.Objective objective = new ObjectiveController.Objective()
        {
            IsMain = isMain
        };
        this.Objectives[ID] = objective;
        return objective;
    }

    /// <summary>
    /// Builds an objective from a level descriptor. Kill-based types set EventId, Flags and an
    /// optional Filter. Statistic-based types set FinalResultResolver instead and leave EventId at
    /// zero, so nothing is subscribed for them.
    /// </summary>
    public ObjectiveController.Objective SpawnObjective(int ID, bool isMain, LevelObjectiveDescriptor Descriptor)
    {
        ObjectiveController.Objective objective;

        objective = SpawnObjective(ID, isMain);

        if (objective == null)
            return null;

        objective.EventId = 0;
        objective.EventBound = Descriptor.Count;

        // A TimeToComplete above 0.01 becomes an absolute deadline. Example: spawned at Time.time
        // 30 with 60 gives EndTime 90. Smaller values mean no deadline.
        objective.EndTime = Descriptor.TimeToComplete > 0.01f ? Time.time + Descriptor.TimeToComplete : 0f;

        // A descriptor Count of zero is treated as a bound of one.
        if (objective.EventBound == 0) objective.EventBound = 1;

        // FinishMissionInTime objectives are left without a Descriptor.
        if (Descriptor.ObjectiveType != LevelObjectiveDescriptorEnum.FinishMissionInTime)
            objective.Descriptor = Descriptor;

        switch (Descriptor.ObjectiveType)
        {
            case LevelObjectiveDescriptorEnum.FinishMissionInTime:
                {
                    objective.EventBound = 0; // progress will not updated: only time controlled
                    break;
                }
            case LevelObjectiveDescriptorEnum.KillAll:
                {
                    // With bound zero and no event id, the objective never completes from events.
                    // No FailAtMissionEnd flag is set here, so if it is still Pending,
                    // ReceiveEndMission marks it Succeeded.
                    objective.EventBound = 0;
                    break;
                }

            case LevelObjectiveDescriptorEnum.KillTransport:
                {
                    objective.EventId = GameEvents.OnEnemyKill.EventID;
                    // Kill-based types fail if they are still Pending when the mission ends.
                    objective.Flags = ObjectiveFlags.FailAtMissionEnd;

                    objective.Filter = delegate (GameEvents.EventInfo e)
                    {
                        // Counts only kills of enemies whose AIBasicType is Transport.
                        return (e as GameEvents.EnemyInfo).Enemy.AIBasicType == AICharacterController.AIBasicTypeEnum.Transport;
                    };
                    
                    break;
                }
            case LevelObjectiveDescriptorEnum.KillBoss:
                {
                    objective.EventId = GameEvents.OnEnemyKill.EventID;
                    objective.Flags = ObjectiveFlags.FailAtMissionEnd;
                    
                    objective.Filter = delegate (GameEvents.EventInfo e)
                    {
                        // An enemy with no SpawnedBy never counts, even one with Boss
                        // specialization. Otherwise, a spawn tag equal to "Boss" or a Boss
                        // specialization counts.
                        return (e as GameEvents.EnemyInfo).Enemy.SpawnedBy == null ? false :
                            (e as GameEvents.EnemyInfo).Enemy.SpawnedBy.SpawnTag.Equals("Boss")
                            || (e as GameEvents.EnemyInfo).Enemy.Specialization == AICharacterController.AISpecializationType.Boss;
                    };

                    break;
                }
            case LevelObjectiveDescriptorEnum.KillXTypes:
                {
                    // Copied into a local so the filter uses the selector as read at spawn time.
                    AICharacterController.AISpecializationType localAITypeSelector = Descriptor.AITypeSelector;

                    objective.EventId = GameEvents.OnEnemyKill.EventID;
                    objective.Flags = ObjectiveFlags.FailAtMissionEnd;
                    objective.Filter = delegate (GameEvents.EventInfo e)
                    {
                        return (e as GameEvents.EnemyInfo).Enemy.Specialization == localAITypeSelector;
                    };
                    break;
                }
            case LevelObjectiveDescriptorEnum.KillXEnemies:
                {
                    // No filter, so every enemy kill counts toward the bound.
                    objective.EventId = GameEvents.OnEnemyKill.EventID;
                    objective.Flags = ObjectiveFlags.FailAtMissionEnd;
                    break;
                }

            case LevelObjectiveDescriptorEnum.ChangeCoverMaxTimes:
                {
                    objective.FinalResultResolver = delegate (ObjectiveController.Objective target)
                    {
                        // Here EventBound is a maximum. Example: with a bound of 3, three cover
                        // changes succeed and four fail.
                        return TaskStatus(BattleController.LevelStats.CoverChanged <= target.EventBound); 
                    };
                    break;
                }
            case LevelObjectiveDescriptorEnum.PercentHPHigherThan:
                {
                    objective.FinalResultResolver = delegate (ObjectiveController.Objective target)
                    {
                        // The lowest health fraction becomes a rounded percentage that must be
                        // strictly above the bound. Example: 0.756 gives 76, which passes a bound
                        // of 75, while exactly 75 fails.
                        return TaskStatus((Mathf.RoundToInt(BattleController.LevelStats.LowestHealthPercent * 100.0f) 
                            > target.EventBound));
                    };
                    break;
                }
            case LevelObjectiveDescriptorEnum.AccuracyHigherThan:
                {
                    objective.FinalResultResolver = delegate (ObjectiveController.Objective target)
                    {
                        // Zero shots gives an accuracy of 0 instead of dividing by zero. Example:
                        // 7 hits from 9 shots is 0.777, rounded to 78, which passes a bound of 75.
                        float accuracyPercent = BattleController.LevelStats.ShootsDone > 0 ? 
                            ((float)BattleController.LevelStats.ShootsInTarget / (float)BattleController.LevelStats.ShootsDone) : 0.0f;
                        int accuracyPercentInt = Mathf.RoundToInt(accuracyPercent * 100.0f);

                        return TaskStatus(accuracyPercentInt > target.EventBound);
                    };
                    break;
                }
            case LevelObjectiveDescriptorEnum.WeaponReloadedTimes:
                {
                    // Reloads are a maximum: a reload count at or below the bound succeeds.
                    objective.FinalResultResolver = delegate (ObjectiveController.Objective target)
                    { return TaskStatus((BattleController.LevelStats.WeaponReloaded <= target.EventBound)); };
                    break;
                }
            case LevelObjectiveDescriptorEnum.HeadshotTimes:
                {
                    // Headshot kills at or above the bound succeed.
                    objective.FinalResultResolver = delegate (ObjectiveController.Objective target)
                    { 
                        return TaskStatus((BattleController.LevelStats.HeadShootKills >=  target.EventBound)); };
                    break;
                }
            case LevelObjectiveDescriptorEnum.ComboTimes:
                {
                    objective.FinalResultResolver = delegate (ObjectiveController.Objective target)
                    {
                        // Sums kills over every entry of KillsWithCombo and then removes entry 0.
                        // Example: entries [10, 4, 2] give 16 - 10 = 6.
                        int totalCombo = 0;
                        BattleController.LevelStats.KillsWithCombo.ForEach(delegate (int kills) { totalCombo += kills; });
                        totalCombo -= BattleController.LevelStats.KillsWithCombo[0];
                        return TaskStatus(totalCombo >= target.EventBound);
                    };
                    break;
                }
            case LevelObjectiveDescriptorEnum.UseSpecifiedItemTimes:
                {
                    // EventCount is reused to hold the item type index, which the resolver reads
                    // back. EventId stays zero, so no subscription is made for this objective.
                    objective.EventCount = (int)Descriptor.ItemTypeSelector;
                    objective.FinalResultResolver = delegate (ObjectiveController.Objective target)
                    {
                        int[] itemsUsed = BattleController.LevelStats.ItemsUsed;
                        int itemIndex = target.EventCount;

                        // An index outside ItemsUsed fails the objective instead of throwing.
                        return itemIndex >= 0 && itemIndex < itemsUsed.GetLength() ? 
                            TaskStatus(itemsUsed[itemIndex] >= target.EventBound) : ObjectiveStatus.Failed;
                    };
                    break;
                }
            case LevelObjectiveDescriptorEnum.KillBySpecifiedWeapon:
                {
                    // Same scheme as items: EventCount holds the weapon type index into
                    // WeaponTypeKilled, and an index out of range fails the objective.
                    objective.EventCount = (int)Descriptor.WeaponTypeSelector;
                    objective.FinalResultResolver = delegate(ObjectiveController.Objective target)
                    {
                        int[] weaponTypeKilled = BattleController.LevelStats.WeaponTypeKilled;
                        int weaponIndex = target.EventCount;

                        return weaponIndex >= 0 && weaponIndex < weaponTypeKilled.GetLength() ? 
                            TaskStatus(weaponTypeKilled[weaponIndex] >= target.EventBound) : ObjectiveStatus.Failed;
                    };
                    break;
                }
            case LevelObjectiveDescriptorEnum.ClearLeftPath:
                {
                    objective.EventId = GameEvents.OnEnemyKill.EventID;
                    objective.Flags = ObjectiveFlags.FailAtMissionEnd;

                    // The path and alien-ship types count kills whose spawner tag contains the
                    // given text; enemies without a spawner never count.
                    objective.Filter = delegate (GameEvents.EventInfo e)
                    {
                        var spawnedBy = (e as GameEvents.EnemyInfo).Enemy.SpawnedBy;

                        return spawnedBy == null ? false : spawnedBy.SpawnTag.Contains("LeftPath");
                    };

                    break;
                }

            case LevelObjectiveDescriptorEnum.ClearRightPath:
                {
                    objective.EventId = GameEvents.OnEnemyKill.EventID;
                    objective.Flags = ObjectiveFlags.FailAtMissionEnd;

                    objective.Filter = delegate (GameEvents.EventInfo e)
                    {
                        var spawnedBy = (e as GameEvents.EnemyInfo).Enemy.SpawnedBy;

                        return spawnedBy == null ? false : spawnedBy.SpawnTag.Contains("RightPath");
                    };

                    break;
                }

            case LevelObjectiveDescriptorEnum.DestroyAlienShips:
                {
                    objective.EventId = GameEvents.OnEnemyKill.EventID;
                    objective.Flags = ObjectiveFlags.FailAtMissionEnd;

                    objective.Filter = delegate (GameEvents.EventInfo e)
                    {
                        var spawnedBy = (e as GameEvents.EnemyInfo).Enemy.SpawnedBy;

                        return spawnedBy == null ? false : spawnedBy.SpawnTag.Contains("AlienShip");
                    };

                    break;
                }
        }

        // Subscribes ReceiveEvent once per event id; later objectives on the same id reuse that
        // subscription. Types that leave EventId at zero skip this step.
        if (objective.EventId != 0 && !m_Subscribed.ContainsKey(objective.EventId))
        {
            m_Subscribed.Add(objective.EventId,
                    GameEvents.EventsList[objective.EventId].Subscribe(this.ReceiveEvent));
        }

        return objective;
    }

    /// <summary>
    /// Maps a pass/fail check to Succeeded or Failed, so the statistic resolvers never return
    /// Pending.
    /// </summary>
    private static ObjectiveStatus TaskStatus(bool IsComplete)
    {
        return IsComplete ? ObjectiveStatus.Succeeded : ObjectiveStatus.Failed;
    }


    /// <summary>
    /// Generic event counter with no filter: it succeeds after EventBound events with EventId.
    /// </summary>
    public ObjectiveController.Objective SpawnObjective(int ID, bool isMain, uint EventId, int EventBound)
    {
        ObjectiveController.Objective objective;

        objective = SpawnObjective(ID, isMain);

        if (objective == null)
            return null;

        objective.EventId = EventId;
        objective.EventBound = EventBound;

        if (!m_Subscribed.ContainsKey(EventId))
        {
            m_Subscribed.Add(EventId,
                GameEvents.EventsList[EventId].Subscribe(this.ReceiveEvent)
            );
        }

        return objective;
    }

    /// <summary>
    /// TimeEstimated is stored as the absolute deadline that Update compares with Time.time, not as
    /// a duration; values of 0.01 or less mean no deadline.
    /// </summary>
    public ObjectiveController.Objective SpawnObjective(int ID, bool isMain, float TimeEstimated)
    {
        ObjectiveController.Objective objective;

        objective = SpawnObjective(ID, isMain);

        if (objective == null)
            return null;

        objective.EndTime = TimeEstimated;

        return objective;
    }

    /// <summary>
    /// Handler for every event id in m_Subscribed. Counting goes on after an objective leaves
    /// Pending, but its status is set only once. The Reversed flag turns reaching the bound into a
    /// failure.
    /// </summary>
    public void ReceiveEvent(GameEvents.EventInfo Event)
    {
        bool statusChanged = false;

        if (Objectives.IsNonEmpty())
            Objectives.ForEach(delegate (ObjectiveController.Objective p)
            {
                if (p == ZeroObjective)
                {
                    return;
                }
                if (p.EventId == Event.EventID)
                {
                    if (p.Filter == null || p.Filter(Event))
                    {
                        p.EventCount += 1;

                        // Example: with a bound of 5, the fifth matching kill makes EventCount 5
                        // and the objective becomes Succeeded.
                        if (p.EventBound != 0 && p.Status == ObjectiveStatus.Pending
                            && p.EventCount >= p.EventBound)
                        {
                            p.Status = ((p.Flags & ObjectiveFlags.Reversed) != 0) ? ObjectiveStatus.Failed : ObjectiveStatus.Succeeded;
                            statusChanged = true;
                        }
                    }
                }
            });

        // The owner is notified once per event, and only when at least one status changed.
        if (statusChanged && OnCheckMissionComplete != null)
            OnCheckMissionComplete();
    }

    /// <summary>
    /// Stops counting events first, then settles every Pending objective: FailAtMissionEnd makes it
    /// Failed, anything else makes it Succeeded. The callback fires even when nothing changed.
    /// </summary>
    public void ReceiveEndMission()
    {
        ClearSubscribes();
        if (Objectives.IsNonEmpty())
            for (int i = Objectives.Length - 1; i >= 0; --i)
            {
                if (Objectives[i] == ZeroObjective)
                {
                    continue;
                }
                Objective objective = Objectives[i];
                if (objective.Status == ObjectiveStatus.Pending)
                {
                    objective.Status = ((objective.Flags & ObjectiveFlags.FailAtMissionEnd) != 0)
                        ? ObjectiveStatus.Failed : ObjectiveStatus.Succeeded;
                }
            }

        if (OnCheckMissionComplete != null)
            OnCheckMissionComplete();
    }

    /// <summary>
    /// Settles Pending objectives flagged for stage end; objectives without either flag stay
    /// Pending.
    /// </summary>
    public void ReceiveEndStage()
    {
        bool statusChanged = false;

        if (Objectives.IsNonEmpty())
            Objectives.ForEach(delegate (ObjectiveController.Objective p)
            {
                if (p == ZeroObjective)
                {
                    return;
                }
                if (p.Status == ObjectiveStatus.Pending)
                {
                    if ((p.Flags & ObjectiveFlags.FailAtStageEnd) != 0)
                    {
                        p.Status = ObjectiveStatus.Failed;
                        statusChanged = true;
                    }

                    // Checked after the failure flag, so an objective with both flags ends as
                    // Succeeded.
                    if ((p.Flags & ObjectiveFlags.SuccAtStageEnd) != 0)
                    {
                        p.Status = ObjectiveStatus.Succeeded;
                        statusChanged = true;
                    }

                }
            });

        if (statusChanged && OnCheckMissionComplete != null)
            OnCheckMissionComplete();
    }


    /// <summary>
    /// ZeroObjective slots are not main, so they are never counted.
    /// </summary>
    public int GetMainObjectivesCountByStatus(ObjectiveStatus status)
    {
        int count = 0;

        for (int i = 0; i < Objectives.Length; ++i)
        {
            Objective objective = Objectives[i];
            if (objective.IsMain && objective.Status == status)
            {
                ++count;
            }
        }

        return count;
    }

    /// <summary>
    /// Returns false on the first main objective that is not Succeeded; with no main objectives at
    /// all it returns true.
    /// </summary>
    public bool MainObjectivesIsCompleted()
    {
        for (int i = 0; i < Objectives.Length; ++i)
        {
            Objective objective = Objectives[i];
            if (objective.IsMain && objective.Status != ObjectiveStatus.Succeeded)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Indices outside the array are ignored.
    /// </summary>
    public void SetObjectiveStatus(int index, ObjectiveStatus status)
    {
        if (index >= 0 && index < Objectives.Length)
        {
            Objectives[index].Status = status;
        }
    }

    /// <summary>
    /// Does nothing while paused or when there are no slots. Otherwise it counts MainTimer down and
    /// settles timed objectives whose deadline has passed.
    /// </summary>
    public void Update()
    {
        if (Paused)
        {
            return;
        }
        if (Objectives.IsNonEmpty())
        {
            MainTimer -= Time.deltaTime;

            if (MainTimer < 0.0f)
                MainTimer = 0.0f;

            bool statusChanged = false;
            Objectives.ForEach(delegate (ObjectiveController.Objective p)
            {
                if (p == ZeroObjective)
                {
                    return;
                }
                // Only Pending objectives with a deadline above 0.01 expire; once past it they
                // fail, or succeed when the Reversed flag is set.
                if (p.Status == ObjectiveStatus.Pending && p.EndTime > 0.01f && Time.time > p.EndTime)
                {
                    p.Status = ((p.Flags & ObjectiveFlags.Reversed) != 0) ? ObjectiveStatus.Succeeded : ObjectiveStatus.Failed;
                    statusChanged = true;
                }
            });

            if (statusChanged && OnCheckMissionComplete != null) 
                OnCheckMissionComplete();
        }
    }

}
