/*
 * Sets up and runs enemy and ally spawning for a scene. Initialize gathers the scene's
 * SpawnSequence, AllySpawnSequence and LandingSpawnSequence objects and links each rule to its
 * spawn waypoint. It also gives each enemy template a prefab pool and prepares the waypoint graph
 * (back links, path slots, physics casts). SequencesProcess advances each active sequence, whose
 * rule moves from AwaitingStart to InWork to Finished, with RuleUpdate timing the spawns and
 * RuleSpawn creating the characters. Sequences launch by wave through their AutoLaunch value, or
 * as dynamic groups under a returned id. The static EnemyPool set in Initialize is used by every
 * spawn method, so Initialize must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArrayExtension;

using NetClient.Core;
using PathologicalGames;
using Vexe.Runtime.Extensions;
using UnityEngine;

using Random = UnityEngine.Random;

public class SpawnSequenceController
{
    public const string SPAWN_TAG_BOSS = "Boss";
    public const string SPAWN_TAG_ALIEN_SHIP = "AlienShip";
    public const string SPAWN_TAG_ON_THE_LEFT_PATH = "LeftPath";
    public const string SPAWN_TAG_ON_THE_RIGHT_PATH = "RightPath";

    /// <summary>
    /// Set in Initialize and used by RuleSpawn, NetworkSpawn and AllySpawn. Only NetworkSpawn
    /// checks it for null.
    /// </summary>
    public static SpawnPool EnemyPool { get; private set; }
        
    private SpawnSequence[] m_Sequences;
    private AllySpawnSequence[] m_AllySequences;
    private LandingSpawnSequence[] m_LandingSpawnSequences;

    /// <summary>
    /// While this is above zero, CanStop reports false.
    /// </summary>
    public static int SpecialWaveHolder;

    public void Initialize(SpawnPool enemyPool) {
        CharacterManager.SequenceController = this;
        m_Sequences         = UnityEngine.Object.FindObjectsOfType<SpawnSequence>();
        m_AllySequences     = UnityEngine.Object.FindObjectsOfType<AllySpawnSequence>();
        m_LandingSpawnSequences = UnityEngine.Object.FindObjectsOfType<LandingSpawnSequence>();
        // Landing sequences receive the pool directly, before EnemyPool itself is assigned below.
        m_LandingSpawnSequences.ForEach(s => s.Initialize(enemyPool));
        foreach (var sequence in m_Sequences)
        {
            var waypoint = sequence.GetComponent<WayPoint>();
            // Each rule is linked back to its sequence and waypoint. RuleSpawn spawns at that
            // waypoint, and RuleUpdate stops the rule when the sequence is disabled.
            if (sequence.Rule)
            {
                var rule       = sequence.Rule;
                rule.SpawnPoint = waypoint;
                rule.Sequence   = sequence;
            }
        }
        EnemyPool = enemyPool;

        foreach (var sequence in m_AllySequences)
            sequence.SpawnPoint = (sequence.GetComponent<WayPoint>());

        //Spawn pool
        if (m_Sequences != null)
            foreach (var sequence in m_Sequences)
            {
                // Every sequence starts NotActive until a wave or a group launch starts it.
                sequence.Status = ActionStatus.NotActive;
                if (sequence.Rule)
                {
                    var rule = sequence.Rule;
                    if (rule.EnemyTemplate != null)
                    {
                        // A template gets a pool only once, even when several rules share it. With
                        // limitInstances off, the pool preloads PoolSize instances but is not
                        // capped there.
                        if (EnemyPool.prefabs.Values.Contains(rule.EnemyTemplate.transform) == false)
                        {
                            var p = new PrefabPool(rule.EnemyTemplate.transform);
                            p.limitInstances = false;
                            p.limitAmount = rule.EnemyTemplate.PoolSize;
                            p.preloadAmount = rule.EnemyTemplate.PoolSize;
                            EnemyPool.CreatePrefabPool(p);
                        }
                    }
                    else throw new Exception("SpawnSequenceController: Rules with void Enemy Template are not allowed!");
                }
            }
        // The order matters: back links must exist before slots are built, because the slot pass
        // walks BackLink entries.
        WayPoint[] waypoints = UnityEngine.Object.FindObjectsOfType<WayPoint>();
        this.BuildBackLinksForWayPoints(waypoints);
        this.BuildWayPointsSlots(waypoints);
        this.DoWayPointsPhysicCast(waypoints);
        CustomSpawner[] spawners = UnityEngine.Object.FindObjectsOfType<CustomSpawner>();
        foreach (var spawner in spawners)
            if (spawner.Rule != null)
            {
                var rule = spawner.Rule;
                if (rule.EnemyTemplate != null)
                {
                    if (EnemyPool.prefabs.Values.Contains(rule.EnemyTemplate.transform) == false)
                    {
                        var p = new PrefabPool(rule.EnemyTemplate.transform);
                        p.limitInstances = false;
                        p.limitAmount = rule.EnemyTemplate.PoolSize;
                        p.preloadAmount = rule.EnemyTemplate.PoolSize;
                        EnemyPool.CreatePrefabPool(p);
                    }
                }
                else 
                    if (!spawner.CustomActivate) 
                        throw new Exception("SpawnSequenceController: Rules with void Enemy Template are not allowed!");
            }
                
    }

    private void DoWayPointsPhysicCast(WayPoint[] list)
    {
        if (list == null) return;
        foreach (WayPoint w in list)
            w.DoPhysicCast();
    }

    /// <summary>
    /// Roots are waypoints with no outgoing Link entries. Each root gets its own marker (0, 1, 2,
    /// ...) and is walked backwards, so SlotsCount counts how many root walks reach each waypoint.
    /// PathMarker is first set to -1 so that marker 0 is not mistaken for already visited.
    /// </summary>
    private void BuildWayPointsSlots(WayPoint[] list)
    {
        if (list == null) return;

        foreach (WayPoint w in list) w.PathMarker = -1;

        WayPoint[] roots = list.Filter(w => w.Links(TraverseLinkType.Link).IsEmpty());
        int m = 0;
        foreach (WayPoint r in roots)
        {
            PropagadeWayPointSlot(r, m);
            m++;
        }
    }

    /// <summary>
    /// The marker check stops a walk from revisiting a waypoint it already passed, so cycles end. A
    /// waypoint reached from two different roots is counted once per root; for example, one feeding
    /// roots 0 and 1 gains 2.
    /// </summary>
    private void PropagadeWayPointSlot(WayPoint w, int marker)
    {
        w.SlotsCount++;
        w.PathMarker = marker;
        foreach (WayPoint back in w.Links(TraverseLinkType.BackLink))
            if (back.PathMarker != marker) PropagadeWayPointSlot(back, marker);
    }

    /// <summary>
    /// Builds reverse links in three passes. First, PathMarker serves as a counter of incoming Link
    /// references. Next, each target's arrays grow by that count, and the new entries are typed
    /// BackLink. Finally, each source is written into the first null entry of its target. For
    /// example, if A and B both link to C, which has one link, C grows to 3 entries, and entries 1
    /// and 2 become back links to A and B.
    /// </summary>
    private void BuildBackLinksForWayPoints(WayPoint[] list)
    {
        if (list == null) return;

        // Reset Markers
        foreach (WayPoint w in list) w.PathMarker = 0;


        //Create link wellformnes
        foreach (WayPoint w in list)
        for (int i = 0; i < w.TraverseLinks.Length; i++)
            if (w.TraverseType[i] == TraverseLinkType.Link)
                w.TraverseLinks[i].PathMarker++; ;
        foreach (WayPoint w in list)
            if (w.PathMarker > 0)
            {
                int length = w.TraverseLinks.GetLength();
                int newLength = length + w.PathMarker;
                w.TraverseLinks = w.TraverseLinks.Resize(newLength);
                w.TraverseType = w.TraverseType.Resize(newLength);
                for (int i = length; i < newLength; i++)
                    w.TraverseType[i] = TraverseLinkType.BackLink;
            }
        foreach (WayPoint w in list)
            for (int i = 0; i < w.TraverseLinks.Length; i++)
                if (w.TraverseType[i] == TraverseLinkType.Link)
                {
                    var v = w.TraverseLinks[i];
                    v.TraverseLinks.ReplaceFirst(null, w);
                }
        // Typed lists

        foreach (WayPoint w in list) w.RebuildTypedLinks(false);
    }

    /// <summary>
    /// Advances only the sequences that are InWork, but updates every landing sequence whatever its
    /// state.
    /// </summary>
    public void SequencesProcess()
    {
        if (m_Sequences != null)
            foreach (var s in m_Sequences)
                if (s.Status == ActionStatus.InWork)
                    this.SequenceUpdate(s);

        if (m_LandingSpawnSequences != null)
        {
            foreach (var seqSpawn in m_LandingSpawnSequences)
                seqSpawn.UpdateSequence();
        }
    }

    // RUNTIME GROUPS CONTROL

    private static int AUTO_ID = 0;

    /// <summary>
    /// Appends the given sequences under a fresh group id and returns that id. Empty input
    /// registers nothing and returns 0.
    /// </summary>
    public int RegisterDynamicSequences(SpawnSequence[] sequences)
    {
        int count = sequences.GetLength();
        if (count == 0) return 0;
        AUTO_ID++;
        // 0 stands for "no group" here: it is returned for empty input and ignored by
        // UnregisterDynamicSequences. So when the counter wraps past int.MaxValue and reaches 0,
        // that value is skipped.
        if (AUTO_ID == 0) AUTO_ID++;
        int N = m_Sequences.GetLength();
        m_Sequences = m_Sequences.Resize(N + count);
        for (int i = 0; i < count; i++)
        {
            m_Sequences[i + N] = sequences[i];
            var s = m_Sequences[i + N];
            s.GroupID = AUTO_ID;
            s.Status = ActionStatus.NotActive;
        }
        return AUTO_ID;
    }

    public void LaunchDynamicSequences(int GroupID)
    {
        if (m_Sequences != null)
            foreach (var s in m_Sequences)
                if (s.GroupID == GroupID) this.SequenceStart(s);
    }

    /// <summary>
    /// Reports InWork if any member of the group is InWork. Otherwise, including for an id that
    /// matches nothing, it reports Finished.
    /// </summary>
    public ActionStatus GetDynamicSequencesStatus(int GroupID)
    {
        if (m_Sequences != null)
            foreach (var s in m_Sequences)
                if (s.GroupID == GroupID)
                    if (s.Status == ActionStatus.InWork) return ActionStatus.InWork;
        return ActionStatus.Finished;
    }

    public void StopDynamicSequences(int GroupID)
    {
        if (m_Sequences != null)
            foreach (var s in m_Sequences)
                if (s.GroupID == GroupID)
                    this.SequenceStop(s);
    }

    public void UnregisterDynamicSequences(int GroupID)
    {
        if (GroupID == 0) return;
        // Keeps every sequence outside the group. Id 0 is refused above.
        m_Sequences = m_Sequences.Filter(s => s.GroupID != GroupID);
    }

    // USER GROUP CONTROL

    public void LaunchAutoSequences(int WaveIndex)
    {
        // AutoLaunch is one-based: wave index 0 launches sequences with AutoLaunch 1. A value of 0
        // never matches a non-negative wave index.
        if (m_Sequences != null)
            foreach (var s in m_Sequences)
                if (s.AutoLaunch == WaveIndex + 1) this.SequenceStart(s);

        if (m_LandingSpawnSequences != null)
            foreach (var s in m_LandingSpawnSequences)
                if (s.AutoLaunch == WaveIndex + 1) s.StartSequence();
    }

    public void LaunchAutoAllySequences(int WaveIndex)
    {
        if (m_AllySequences != null)
            foreach (var s in m_AllySequences)
                if (s.AutoLaunch == WaveIndex + 1) AllySpawn(s);
    }

    /// <summary>
    /// Respawns allies whose launch wave has already come, up to count successful spawns. A count
    /// of 0 or less never reaches zero in the loop, so every eligible ally is tried.
    /// </summary>
    public void RelaunchAllySequences(int currentWave, int count)
    {
        if (m_AllySequences != null)
            foreach (var s in m_AllySequences)
                if (s.AutoLaunch <= currentWave + 1)
                    if (AllySpawn(s, true))
                    {
                        count--;
                        if (count == 0) break;
                    }
    }

    // COMMON STUFF
    public bool CanStop()
    {
        // Stopping is refused while a special wave holds, while any active sequence's rule refuses
        // a force stop, or while any landing sequence refuses.
        if (SpecialWaveHolder > 0) return false;
        if (m_Sequences != null)
            foreach (var s in m_Sequences)
                if (s.Status == ActionStatus.InWork && !this.SequenceCanStop(s)) return false;

        if (m_LandingSpawnSequences != null)
        {
            foreach (var s in m_LandingSpawnSequences)
                if (s.CanStop() == false)
                    return false;
        }
        return  true;

    }

    public int Count
    {
        get
        {
            return CharacterManager.CountEnemies;
        }
    }

    /// <summary>
    /// Stops every sequence whatever its status, so OnDeactivation fires for each one, even one
    /// that was never started.
    /// </summary>
    public void ForceStop()
    {
        if (m_Sequences != null)
            foreach (var s in m_Sequences)
                this.SequenceStop(s);

        if (m_LandingSpawnSequences != null)
        {
            foreach (var s in m_LandingSpawnSequences)
                s.StopSequence();
        }
    }

    bool SequenceCanStop(SpawnSequence Sequence)
    {
        return this.RuleAllowForceStop(Sequence.Rule);
    }

    /// <summary>
    /// Only arms the rule. The next SequenceUpdate sees AwaitingStart and calls RuleStart, which
    /// sets the real timing.
    /// </summary>
    void SequenceStart(SpawnSequence Sequence)
    {
        Sequence.Status = ActionStatus.InWork;
        if (Sequence.Rule)
        {
            SpawnRule Rule = Sequence.Rule;
            Rule.SpawnTime = 0f;
            Rule.Status = ActionStatus.AwaitingStart;            
        }
    }

    void SequenceStop(SpawnSequence Sequence)
    {
        Sequence.Status = ActionStatus.Finished;

        if (Sequence.Rule)
            RuleStop(Sequence.Rule);

        Sequence.OnDeactivation.Invoke(GameEvents.ZeroInfo);
    }

    /// <summary>
    /// With no rule, the sequence finishes at once.
    /// </summary>
    void SequenceUpdate(SpawnSequence Sequence)
    {
        if (!Sequence.Rule)
        {
            Sequence.Status = ActionStatus.Finished;
            Sequence.OnDeactivation.Invoke(GameEvents.ZeroInfo);
            return;
        }
        switch (Sequence.Rule.Status)
        {
            case ActionStatus.AwaitingStart:
                RuleStart(Sequence.Rule);
                break;
            case ActionStatus.InWork:
                RuleUpdate(Sequence.Rule);
                break;
            case ActionStatus.Finished:
                // With WaitAllDie set, the sequence stays InWork after its rule finishes until
                // ActiveCount drops to zero.
                if (!Sequence.Rule.WaitAllDie || Sequence.Rule.ActiveCount == 0)
                {
                    Sequence.Status = ActionStatus.Finished;
                    Sequence.OnDeactivation.Invoke(GameEvents.ZeroInfo);
                }
                break;
        }
    }

    public static void RuleStart(SpawnRule Rule)
    {
        // The first spawn time is now + StartDelay + a random share of StartDelayRandom. For
        // example, 2 + 0.5 × 1 gives 2.5 s from now.
        Rule.SpawnTime = Time.time + Rule.StartDelay + UnityEngine.Random.value * Rule.StartDelayRandom;
        Rule.TotalSpawned = 0;
        Rule.ActiveCount = 0;
        Rule.Status = ActionStatus.InWork;
        Rule.BlockedByBound = false;
        // Each event raises RepeatCount by one, which allows one more spawn. If every earlier
        // spawn has already happened, SpawnTime is pushed one Delay ahead, so the extra spawn
        // waits instead of firing on the next update against an old SpawnTime.
        Rule.SpawnByEvents.Initialize(() =>
        {
            if (Rule.TotalSpawned == Rule.RepeatCount)
            {
                Rule.SpawnTime = Time.time + Rule.Delay + Random.value * Rule.DelayRandom;
            }
            Rule.RepeatCount++;
        });
    }

    public static void RuleStop(SpawnRule Rule)
    {
        Rule.Status = ActionStatus.Finished;
        // Releases the event subscription set up in RuleStart.
        Rule.SpawnByEvents.Release();
    }

    /// <summary>
    /// While the event source is not depleted, only BlockWave matters. After that, a non-blocking
    /// rule always allows a stop. A blocking rule allows it only when every repeat has spawned and
    /// either none are alive or the template belongs to the Ally or Civil group.
    /// </summary>
    bool RuleAllowForceStop(SpawnRule Rule)
    {
        if (Rule.SpawnByEvents.IsDepleted() == false)
        {
            return !Rule.BlockWave;
        }
        if (!Rule.BlockWave) return true;
        CharacterGroup group = Rule.EnemyTemplate.Relations.Group;
        return Rule.TotalSpawned >= Rule.RepeatCount &&
            (Rule.ActiveCount == 0 ||
            group == CharacterGroup.Ally ||
            group == CharacterGroup.Civil);
    }

    public static bool RuleAllowGoNext(SpawnRule Rule)
    {
        if (Rule.SpawnByEvents.IsDepleted() == false)
        {
            return false;
        }
        // Events that are not yet depleted can still raise RepeatCount, so the rule must not end
        // before they are.
        return Rule.TotalSpawned >= Rule.RepeatCount;
    }
        
    /// <summary>
    /// The checks run in order. First, a disabled sequence stops the rule. Second, once all repeats
    /// have spawned, the rule stops only if RuleAllowGoNext allows it, and otherwise it waits.
    /// Third, reaching CountBound marks the rule as blocked.
    /// </summary>
    public static void RuleUpdate(SpawnRule Rule)
    {
        if (Rule.Sequence != null && !Rule.Sequence.isActiveAndEnabled)
        {
            RuleStop(Rule);
            return;
        }
        if (Rule.TotalSpawned >= Rule.RepeatCount)
        {
            if (RuleAllowGoNext(Rule))
            {
                RuleStop(Rule);
            }
            
            return;
        }

        // A CountBound of 0 means no cap.
        if (Rule.CountBound != 0 && (Rule.ActiveCount >= Rule.CountBound))
        { Rule.BlockedByBound = true; return; }

        if (Time.time > Rule.SpawnTime)
        {
            // After a block, the due spawn is skipped and a new Delay period starts. For example,
            // with CountBound 3 and three alive, once one is gone the next spawn comes one Delay
            // after SpawnTime passes, not at once.
            if (Rule.BlockedByBound)
            {

                Rule.SpawnTime = Time.time + Rule.Delay + UnityEngine.Random.value * Rule.DelayRandom;
                Rule.BlockedByBound = false;
                return;
            }
            Rule.SpawnTime = Time.time + Rule.Delay + Random.value*Rule.DelayRandom;
            RuleSpawn(Rule);

        }
    }

    public static AICharacterController RuleSpawn(SpawnRule Rule)
    {
        // Returns null without changing the counters when the pool cannot supply an instance.
        var p = EnemyPool.Spawn(Rule.EnemyTemplate.transform, Rule.SpawnPoint.Position, Rule.SpawnPoint.transform.rotation);
        if (p == null)
        {
            Debug.LogError("RuleSpawn> cannot spawn character, there is no free slot");
            return null;
        }

        if (Rule.EnemyTemplate.Specialization == AICharacterController.AISpecializationType.Boss)
        {
            // Boss templates also raise a hazard warning at the spawn position.
            MainController.Instance.HazardWarningController.Add(5f, p.transform.position, 100f, HazardType.BOSS);
        }

        var body = p.GetComponent<AICharacterController>();
        if (Rule.UnDocker)
        {
            body.MovementSystem.DeployOperation();
            body.SetPhysic(false);
            body.RuntimeStates.IsDeployed = true;
        }
        body.SpawnedBy = Rule;
        // Co-ordinats
        body.TakeWayPoint(Rule.SpawnPoint);

        //level
        var levDesc = MainController.Instance.BattleController.LevelObject;
        // The integer Random.Range excludes its upper bound. In hard mode the level is scaled and
        // rounded; for example, level 10 becomes 32.
        ushort level = (ushort)Random.Range(levDesc.LowerEnemyLevel, levDesc.HigherEnemyLevel);
        if (MainController.GameStates.Levels.IsHardMode)
        {
            level = (ushort) Mathf.RoundToInt(3.2f*level);
        }
        body.CharacteristicsController.SetLevel(level);
        body.TurnOffCollides(Rule.SpawnPoint);
        if (Rule.Sequence != null)
            Rule.Sequence.LastSpawned = body;
        Rule.LastSpawned = body;
        // These counters feed the repeat and bound checks in RuleUpdate and RuleAllowForceStop.
        Rule.TotalSpawned++;
        Rule.ActiveCount++;
        if (Rule.IgnoreWaves)
        {
            CharacterManager.CountIgnoringEnemies++;
        }
        // A sequence's strategy override takes precedence over the default brains from AIFactory.
        if (Rule.Sequence != null && Rule.Sequence.StrategyOverride != null)
        {
            body.ActiveAIStrategy = Rule.Sequence.StrategyOverride.Construct(new AIStrategyContext(body, Rule.StartDest, null));
        }
        else
        {
            AIFactory.GiveBrainsTo(body, Rule.StartDest, null);
        }
        var marker = body.GetComponent<IMarkerComponent>();
        // The cast makes Unity's null check apply, which also covers a destroyed component.
        if ((UnityEngine.Object)marker != null)
            GameEvents.RegisterMarker(new GameEvents.MarkerEventInfo(marker));

        GameEvents.EnemySpawn(new GameEvents.EnemyInfo(body));

        return body;
    }

    /// <summary>
    /// Mirrors RuleSpawn for a network player, with these differences: the body is attached to the
    /// player, its AI tuning is fixed, and its relations come from the player's team. It is also
    /// marked as an Opponent, armed from the player's weapon ids, and given a PvP marker. Returns
    /// null when there is no pool or no free instance.
    /// </summary>
    public static AICharacterController NetworkSpawn(NetworkClient client, NetPlayer networkPlayer, SpawnRule Rule)
    {
        if (EnemyPool == null) return null;

        var p = EnemyPool.Spawn(Rule.EnemyTemplate.transform, Rule.SpawnPoint.Position, Rule.SpawnPoint.transform.rotation);
        if (p == null)
        {
            Debug.LogError("RuleSpawn> cannot spawn character, there is no free slot");
            return null;
        }
        
        var body = p.GetComponent<AICharacterController>();
        networkPlayer.Attach(body);
        var paramV = body.AIParams;
        paramV.ChangeCoverOnReload = 0;
        paramV.PanicByHealth = 0;
        paramV.PanicByShot = 0;
        paramV.RunAttackOnReload = 0;
        paramV.ToCover = 1;
        paramV.ToUseItem = 1;
        NetworkClient myClient = client;
        // A player on the local player's team gets ally relations; any other team gets enemy
        // relations.
        body.Relations = networkPlayer.TeamID == myClient.Game.MyPlayer.TeamID ? myClient.AllyRelations : myClient.EnemyRelations;

        if (Rule.UnDocker)
        {
            body.MovementSystem.DeployOperation();
            body.SetPhysic(false);
            body.RuntimeStates.IsDeployed = true;
        }
        body.SpawnedBy = Rule;
        // Co-ordinats
        body.TakeWayPoint(Rule.SpawnPoint);

        //level
        var levDesc = MainController.Instance.BattleController.LevelObject;
        ushort level = (ushort)Random.Range(levDesc.LowerEnemyLevel, levDesc.HigherEnemyLevel);
        if (MainController.GameStates.Levels.IsHardMode)
        {
            level = (ushort)Mathf.RoundToInt(3.2f * level);
        }
        body.CharacteristicsController.SetLevel(level);
        body.TurnOffCollides(Rule.SpawnPoint);
        if (Rule.Sequence != null)
            Rule.Sequence.LastSpawned = body;
        Rule.LastSpawned = body;
        Rule.TotalSpawned++;
        Rule.ActiveCount++;
        if (Rule.IgnoreWaves)
        {
            CharacterManager.CountIgnoringEnemies++;
        }

        body.Specialization = AICharacterController.AISpecializationType.Opponent;
        AIFactory.GiveBrainsTo(body, Rule.StartDest, null);

        var armory = Armory.Instance;

        List<WeaponSlot> listWeaponSlots = new List<WeaponSlot>();
        // Alien players pass the prefab's first weapon container to the armory; other races pass
        // null.
        WeaponInfoContainer alienWeaponInfoContainer = networkPlayer.Race == NetPlayerRace.Alien ? body.WeaponController.WeaponSlots[0].WeaponInfoContainer : null;
        ArmorySlotWeapon armorySlotWeapon = armory.NetGenerateWeaponSlot(networkPlayer.PrimaryWeaponId, alienWeaponInfoContainer);
        if (armorySlotWeapon != null)
        {
            WeaponSlot primaryWeaponSlot = new WeaponSlot() {WeaponInfoContainer = armorySlotWeapon.WeaponTemplate.Weapon, WeaponShopSlot = armorySlotWeapon};
            listWeaponSlots.Add(primaryWeaponSlot);
        }
        // A secondary weapon is added only for a positive id.
        if (networkPlayer.SecondaryWeaponId > 0)
        {
            alienWeaponInfoContainer = networkPlayer.Race == NetPlayerRace.Alien ? body.WeaponController.WeaponSlots[0].WeaponInfoContainer : null;
            armorySlotWeapon = armory.NetGenerateWeaponSlot(networkPlayer.SecondaryWeaponId, alienWeaponInfoContainer);
            if (armorySlotWeapon != null)
            {
                WeaponSlot secondaryWeaponSlot = new WeaponSlot() {WeaponInfoContainer = armorySlotWeapon.WeaponTemplate.Weapon, WeaponShopSlot = armorySlotWeapon};
                listWeaponSlots.Add(secondaryWeaponSlot);
            }
        }

        // The weapon slots are replaced as a whole and then reset, so only the generated slots
        // remain.
        body.WeaponController.WeaponSlots = listWeaponSlots.ToArray();
        body.WeaponController.ResetWeaponSlots();

        var marker = body.GetComponent<IMarkerComponent>();
        // Any existing marker is destroyed and replaced by a PvpMarkerComponent tied to the
        // network player. Hit boxes, including inactive ones, are pointed at the new marker.
        if ((UnityEngine.Object)marker != null)
        {
            ((UnityEngine.Object)marker).Destroy();
        }
        marker = ((Component) body).gameObject.AddComponent<PvpMarkerComponent>();
        if ((UnityEngine.Object)marker != null)
        {
            (marker as PvpMarkerComponent).NetPlayer = networkPlayer;
            HitBox[] hitBoxes = body.GetComponentsInChildren<HitBox>(true);
            hitBoxes.ForEach(hitBox => hitBox.SetMarkerComponent(marker));
            GameEvents.RegisterMarker(new GameEvents.MarkerEventInfo(marker));
        }

        GameEvents.EnemySpawn(new GameEvents.EnemyInfo(body));

        // PostAttach runs only after the body is fully configured.
        networkPlayer.PostAttach();
        return body;
    }

    /// <summary>
    /// Spawns one ally and returns whether it spawned. Without a prefab, a bought and active
    /// mercenary slot of the matching type is used. Its challenge-death flag must equal
    /// respawnMode, so normal launches take unaffected mercenaries and respawns take affected ones.
    /// Prefab allies spawn only in normal mode.
    /// </summary>
    private bool AllySpawn(AllySpawnSequence allySequence, bool respawnMode = false)
    {
        AICharacterController body;
        ArmorySlotMercenary armorySlotMercenary = null;

        if (allySequence.AllyPrefab == null)
        {
            armorySlotMercenary = Armory.Instance.GetMercenarySlots().Find(s => s.IsBuyedAndActive() && allySequence.MercenaryType == s.MercenaryTemplate.MercenaryType);
            if (armorySlotMercenary == null)
                return false;

            if (respawnMode != armorySlotMercenary.IsChallengeDeathAffected())
                return false;
            
            body = armorySlotMercenary.MercenaryTemplate.Prefab.GetComponent<AICharacterController>();
            if (body == null)
            {
                Debug.LogError("MercenaryTemplate doesn't contains AICharacterController");
                return false;
            }
            // Before spawning, the template's first weapon slot is set to the mercenary's default
            // weapon and its shop slot is cleared.
            WeaponSlot weaponSlot = body.WeaponController.WeaponSlots[0];
            weaponSlot.WeaponShopSlot = null;
            weaponSlot.WeaponInfoContainer = armorySlotMercenary.MercenaryTemplate.DefaultWeapon;
        }
        else
        {
            if (respawnMode)
                return false;

            body = allySequence.AllyPrefab;
        }
            
        // Allies are drawn from the same pool as enemies.
        var spawnedAlly = EnemyPool.Spawn(body.transform, allySequence.SpawnPoint.Position, allySequence.SpawnPoint.transform.rotation);
        if (spawnedAlly == null)
        {
            Debug.LogError("RuleSpawn> cannot spawn ally, there is no free slot");
            return false;
        }
        body = spawnedAlly.GetComponent<AICharacterController>();
            
        //level
        body.CharacteristicsController.SetLevel((ushort)MainController.Instance.GetCharacterLevel());

        body.TakeWayPoint(allySequence.SpawnPoint);
        body.MercenaryType = allySequence.MercenaryType;

        AIFactory.GiveBrainsTo(body, allySequence.StartDest, allySequence.TriggersAndActions);
        // Mercenaries are attached to the HUD and their challenge-death flag is cleared, so later
        // respawn calls skip them until the flag is set again.
        if (armorySlotMercenary != null)
        {
            BattlePersonInfoController battlePersonInfoController = Gui.GuiController.Instance.GetPanel<global::Gui.Panels.HudPanel>().BattlePersonInfoController;
            battlePersonInfoController.Attach(body, armorySlotMercenary);
            armorySlotMercenary.SetChallengeDeathState(false);
        }

        return true;
    }





}
