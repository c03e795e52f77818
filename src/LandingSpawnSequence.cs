/*
 * Spawns a group of enemies that arrive in a landing capsule. Initialize must run first: it
 * registers enemy prefabs in the pool and fixes each component's spawn position in a ring around
 * this transform. StartSequence arms a timer, which runs either at once or when the LaunchByEvents
 * observer fires. UpdateSequence then drops a capsule when the timer passes, and the capsule calls
 * back DoSpawn to place every character. Counters of spawned and living characters let CanStop
 * report when the group is gone. StopSequence then raises OnDeactivation.
 */
using System;

using UnityEngine;

using ArrayExtension;
using PathologicalGames;
using NetClient.SharedTypes;
using Vexe.Runtime.Types;

[Serializable]
public class LandingSpawnSequence : BetterBehaviour, IEnemySource
{
    // Script variables
    public LandingCapsule Capsule;

    public int AutoLaunch = 0; // It use for Tutorial

    public float Delay = 0;
    public float DelayRandom = 0;

    public float RotationOffset = 0;

    public float SpawnDist = 4.5f;

    public EnemyEventsObserver LaunchByEvents;

    /// <summary>
    /// Each entry spawns one character, so the array length is also the group size used for ring
    /// spacing and in CanStop.
    /// </summary>
    public SpawnComponent[] Components = new SpawnComponent[0];
    [Serializable]
    public class SpawnComponent
    {
        public AICharacterController Character;
        public WayPoint StartDest;

        [NonSerialized]
        public Vector3 SpawnPos;
    }

    // ---------

    [NonSerialized]
    public AICharacterController LastSpawned;

    [DontSerialize]
    public GameEvent<GameEvents.EventInfo> OnDeactivation { get; private set; }
    [DontSerialize]
    public NetClient.Core.NetPlayer NetworkPlayer { get; set; }

    public BaseCharacterController ExtractEnemyPointer()
    {
        return LastSpawned;
    }
    
    bool m_WaitingEvent;
    float m_ActionTime;

    int m_TotalSpawned;
    int m_ActiveCount;
    
    ActionStatus m_ActionStatus;

    // read only
    SpawnPool m_EnemyPool;
    SpawnPool m_CapsulePool;

    public void Initialize(SpawnPool enemyPool)
    {
        OnDeactivation = new GameEvent<GameEvents.EventInfo>(false);
        m_EnemyPool = enemyPool;
        m_CapsulePool = PoolManager.Pools[PoolName.POOLS[PoolTypes.Capsule]];
        
        for (int i = 0; i < Components.Length; ++i)
        {
            var c = Components[i];
            
            if(c.Character != null)
                {
                // Only prefabs the enemy pool does not already hold get a new PrefabPool,
                // preloaded with the character's PoolSize. Sequences that share a prefab reuse one
                // pool.
                if (m_EnemyPool.prefabs.Values.Contains(c.Character.transform) == false)
                {
                    PrefabPool newPrefabPool = new PrefabPool(c.Character.transform);
                    newPrefabPool.limitInstances = false;
                    newPrefabPool.limitAmount = c.Character.PoolSize;
                    newPrefabPool.preloadAmount = c.Character.PoolSize;

                    m_EnemyPool.CreatePrefabPool(newPrefabPool);
                }
            }
            else
            {
                throw new Exception("Character #" + i + " in " + gameObject.name + " is null!");
            }
       
            // Positions are computed once here, so later changes to the transform or
            // RotationOffset do not move the spawn points.
            c.SpawnPos = GetComponentPos(i);
        }

        m_WaitingEvent = false;
        m_ActionTime = 0f;
        m_TotalSpawned = 0;
        m_ActiveCount = 0;
        m_ActionStatus = ActionStatus.NotActive;
    }

    // Script interface
    public void DoSpawn()
    {
        Components.ForEach(c => SpawnCharacter(c));
    }

    public void DoCapsuleRedefinition()
    {
        // Finished makes CanStop true, so UpdateSequence drops no further capsule for this run.
        m_ActionStatus = ActionStatus.Finished;
        LastSpawned = null;
    }
	
    public void StartSequence()
    {
        // Set status before launch waiting for event, 
        // cause event may call DoCapsuleRedefinition and InWork status
        // will be rewrited by WaitStart (InWork status will be canceled, actually)
        m_ActionStatus = ActionStatus.AwaitingStart;

        LaunchByEvents.Initialize(delegate
        {
            // The callback re-arms the timer when the event arrives. For example, Delay 2 and
            // DelayRandom 3 give a launch between 2 and 5 seconds after the event.
            m_ActionTime = Time.time + Delay + UnityEngine.Random.value * DelayRandom;
            m_WaitingEvent = false;
        });

        // An observer that is already depleted has nothing to wait for, so the timer starts now.
        if (LaunchByEvents.IsDepleted() == false)
        {
            m_WaitingEvent = true; // WaitStart
        }
        else
        {
            m_ActionTime = Time.time + Delay + UnityEngine.Random.value * DelayRandom;
            m_WaitingEvent = false;
        }
    }

    public void StopSequence()
    {
        LaunchByEvents.Release();

        // An InWork sequence keeps its status and does not deactivate here, because its capsule is
        // still landing or its characters are still being counted.
        if (m_ActionStatus != ActionStatus.InWork)
        {
            m_ActionStatus = ActionStatus.Finished;
            OnDeactivation.Invoke(GameEvents.ZeroInfo);
        }
    }

    public void UpdateSequence()
    {
        // InWork blocks a second capsule. Once the capsule spawns the group, this method stays
        // idle for the rest of the run.
        if (CanStop() || m_ActionStatus == ActionStatus.InWork || m_WaitingEvent)
        {
            return;
        }

        if (Time.time > m_ActionTime)
        {
            // The capsule appears at this transform and calls DoSpawn itself after landing.
            var capsuleTrans = m_CapsulePool.Spawn(Capsule.transform, this.transform.position, Quaternion.identity);
            var capsuleComp = capsuleTrans.GetComponent<LandingCapsule>();
            capsuleComp.Inititalize(this);
            m_ActionStatus = ActionStatus.InWork;
        }
    }

    public bool CanStop()
    {
        if (LaunchByEvents.IsDepleted() == false)
        {
            return false;
        }

        // && binds tighter than ||, so the last case needs every component spawned and none of
        // them alive. A pending event observer overrides all of these cases.
        return m_ActionStatus == ActionStatus.NotActive ||
               m_ActionStatus == ActionStatus.Finished ||
               m_TotalSpawned >= Components.Length && m_ActiveCount == 0;
    }

    // Utility
    void SpawnCharacter(SpawnComponent component)
    {
        var wayPoint = GetComponent<WayPoint>();

        var spawnedTrans = m_EnemyPool.Spawn(component.Character.transform, component.SpawnPos, transform.rotation);
        if (spawnedTrans == null)
        {
            Debug.LogError("Can't spawn character, there is no free slot");
        }

        if(component.Character.Specialization == AICharacterController.AISpecializationType.Boss)
        {
            MainController.Instance.HazardWarningController.Add(5.0f, spawnedTrans.transform.position, 100.0f, HazardType.BOSS);
        }

        AICharacterController spawnedCharacter = spawnedTrans.GetComponent<AICharacterController>();
        spawnedCharacter.TakeWayPoint(wayPoint);

        // The death handler lowers m_ActiveCount. Once it reaches zero after a full spawn, CanStop
        // turns true.
        m_TotalSpawned += 1;
        m_ActiveCount += 1;
        spawnedCharacter.OnDeath += (e) => { m_ActiveCount -= 1; };
        LastSpawned = spawnedCharacter;

        var levelObject = MainController.Instance.BattleController.LevelObject;
        // The level is drawn between the battle level's lower and higher enemy level.
        ushort charLevel = (ushort)UnityEngine.Random.Range(levelObject.LowerEnemyLevel, levelObject.HigherEnemyLevel);
        if(MainController.GameStates.Levels.IsHardMode)
        {
            // In hard mode the level is scaled by 3.2 and rounded, so level 5 becomes 16.
            charLevel = (ushort) Mathf.RoundToInt(3.2f * charLevel);
        }
        
        spawnedCharacter.CharacteristicsController.SetLevel(charLevel);
        
        spawnedCharacter.TurnOffCollides(wayPoint);
        // The character heads to its component's StartDest if one is set, and otherwise to this
        // object's WayPoint.
        AIFactory.GiveBrainsTo(spawnedCharacter, component.StartDest != null ? component.StartDest : wayPoint, null);

        var marker = spawnedCharacter.GetComponent<IMarkerComponent>();
        if (marker != null)
        {
            GameEvents.RegisterMarker(new GameEvents.MarkerEventInfo(marker));
        }
        
        GameEvents.EnemySpawn(new GameEvents.EnemyInfo(spawnedCharacter));

        if (Capsule.SpawnParticle != null)
        {
            var sparkTrans = PoolManager.Pools[PoolName.POOLS[PoolTypes.Vfx]].Spawn(Capsule.SpawnParticle.transform, component.SpawnPos, Quaternion.Euler(-87f, 0f, 0f));
        }
    }

    Vector3 GetComponentPos(int index)
    {
        Vector3 wayPos = transform.position;
        // The angle is negated and converted to radians, so the ring follows the object's yaw plus
        // RotationOffset.
        float angle = -(transform.eulerAngles.y + RotationOffset) * Mathf.Deg2Rad;
        Vector3 pos;
        if (Components.Length > 1)
        {
            float step = Mathf.PI * 2 / Components.Length;
            // Points are spread evenly around a full circle. With 2 components and SpawnDist 4.5,
            // the step is π and dist is 2.25 / sin(π/2) = 2.25, which puts them on opposite sides
            // 2.25 apart from the centre. With 4 components, dist is 1.125 / sin(π/8), about 2.94.
            float dist = (SpawnDist / Components.Length) / Mathf.Sin(step / Components.Length);

            angle += step * index;
            pos = new Vector3(wayPos.x + Mathf.Cos(angle) * dist, wayPos.y, wayPos.z + Mathf.Sin(angle) * dist);
        }
        else
        {
            // A single component is placed SpawnDist away along the facing angle.
            pos = new Vector3(wayPos.x + Mathf.Cos(angle) * SpawnDist, wayPos.y, wayPos.z + Mathf.Sin(angle) * SpawnDist);
        }

        return pos;
    }
}
