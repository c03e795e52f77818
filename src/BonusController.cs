/*
 * Runs timed combat bonuses and a spawned carrier that flies a bonus to the player. Initialize
 * builds a hidden spawner and the default bonus table, and hooks wave start and wave end; a wave
 * start may schedule an automatic launch, which Update then fires. LaunchBonusHolder picks a bonus
 * table, builds cumulative probabilities from it, places the spawner near the player's cover,
 * spawns the carrier and rolls the bonus it carries. ActivateCarriedBonus and ActivateFromDefault
 * go through ActivateBonus, which stacks durations per bonus type; Update expires bonuses and
 * recalls the carrier once its show time is over.
 */
using System;
using UnityEngine;

using ArrayExtension;
using EqualUtils;


[Serializable]
public class BonusController : BaseController
{
    #region STATIC FIELDS
    /// <summary>
    /// Also used as the height the spawner sits above the ground, as the distance behind the zone
    /// point for the second spawn position, and as the AutoHeal work time.
    /// </summary>
    public const float AUTO_ZONE_WIDTH = 20f;
    /// <summary>
    /// Half the sideways width of the carrier's zone and also its forward depth, which makes the
    /// zone 20 by 10 units.
    /// </summary>
    public const float AUTO_ZONE_HEIGHT = 10f;
    #endregion

    #region FIELDS

    /// <summary>
    /// Seconds the carrier stays once it reaches its deploy zone; used by auto-launch and whenever
    /// LaunchBonusHolder is given 0.
    /// </summary>
    public float ShowTime = 30f;
    public AICharacterController BonusHolderPrefab;
    public bool AutoLaunchEnabled = true;
    [Range(0f, 1f)]
    public float AutoLaunchProbability = 0.5f;
    /// <summary>
    /// The auto-launch delay is this base plus Random.value times AutoLaunchRandomTime, so 10 to 30
    /// seconds after the wave starts with these defaults.
    /// </summary>
    public float AutoLaunchRandomBase = 10f;
    public float AutoLaunchRandomTime = 20f;
    public GameObject ExploBulletFX = null;

    /// <summary>
    /// Zero means no launch is pending; it is cleared when the launch fires and at wave end.
    /// </summary>
    private float m_AutoLaunchTime = 0f;

    /// <summary>
    /// Set by LaunchBonusHolder and set back to null by the carrier's death subscription.
    /// </summary>
    [NonSerialized]
    public AICharacterController BonusHolder = null;
    private BonusHolderController m_BHController = null;
    private BonusNodeSettings m_CarriedBonus = null;

    /// <summary>
    /// Holds at most one entry per bonus type, because ActivateBonus merges a repeated type into
    /// its existing entry.
    /// </summary>
    private BetterList<BonusActive> m_ActiveBonuses = new BetterList<BonusActive>();

    private GameObject m_SpawnerGO;
    private CustomSpawner m_CustomSpawner = null;

    /// <summary>
    /// Stays 0 until the carrier enters its deploy zone, then holds the Time.time at which it is
    /// recalled.
    /// </summary>
    private float m_CancelTime;
    private float m_ShowTime;

    /// <summary>
    /// Parallel to m_ProbabilityVector: index i of the vector gives the cumulative chance of entry
    /// i.
    /// </summary>
    private BonusNodeSettings[] m_SelectedBonusSettings;
    private float[] m_ProbabilityVector;

    private BonusNodeSettings[] m_DefaultBonusSettings;
    #endregion

    #region API METHODS
    public override void Initialize()
    {
        base.Initialize();

        // The spawner's components are added and configured while it is inactive, and it is
        // activated only afterwards.
        m_SpawnerGO = new GameObject("BonusSpawner");
        m_SpawnerGO.SetActive(false);
        WayPoint waypoint = m_SpawnerGO.AddComponent<WayPoint>();
        waypoint.StopZone = 5f;
        waypoint.TraverseLinks = new WayPoint[0];

        m_CustomSpawner = m_SpawnerGO.AddComponent<CustomSpawner>();
        m_CustomSpawner.CustomActivate = true;
        SpawnRule rule = new SpawnRule();
        m_CustomSpawner.Rule = rule;

        rule.SpawnTag = string.Empty;
        rule.Status = ActionStatus.NotActive;
        rule.EnemyTemplate = BonusHolderPrefab;

        m_SpawnerGO.SetActive(true);

        InitializeDefaultSettings();

        // The subscriptions use the Battle flag.
        GameEvents.OnWaveStart.Subscribe(
            GameEventFlag.Battle, OnWaveStartHandler);
        GameEvents.OnWaveEnd.Subscribe(
            GameEventFlag.Battle, OnWaveEndHandler);
    }


    #region ACTIVE BONUS INFO
    /// <summary>
    /// Linear scan that returns the first entry whose type matches, or null when nothing of that
    /// type is running.
    /// </summary>
    public BonusNodeSettings GetActiveBonus(BonusType type)
    {
        if (m_ActiveBonuses.size == 0)
        {
            return null;
        }

        for (int i = m_ActiveBonuses.size, cnt = 0; cnt < i; ++cnt)
        {
            if (m_ActiveBonuses[cnt].Settings.Type == type)
            {
                return m_ActiveBonuses[cnt].Settings;
            }
        }

        return null;
    }
    #endregion
    #region DEFAULT BONUSES
    /// <summary>
    /// Activates the first default entry with the given type; a length of 0 lets ActivateBonus use
    /// that entry's WorkTime. Needs Initialize to have filled the default table, and does nothing
    /// for a type that is not in it.
    /// </summary>
    public void ActivateFromDefault(BonusType type, float length = 0f)
    {
        if (m_DefaultBonusSettings.GetLength() == 0)
        {
            return;
        }

        for (int i = 0; i < m_DefaultBonusSettings.Length; ++i)
        {
            if (m_DefaultBonusSettings[i].Type == type)
            {
                ActivateBonus(m_DefaultBonusSettings[i], length);

                return;
            }
        }
    }
    #endregion
    #region CARRIED BONUSES
    /// <summary>
    /// Does nothing unless a carrier exists and a bonus has been rolled for it; the bonus runs for
    /// its own WorkTime.
    /// </summary>
    public void ActivateCarriedBonus()
    {
        if (m_CarriedBonus == null || BonusHolder == null)
        {
            return;
        }

        ActivateBonus(m_CarriedBonus);
    }
    #endregion
    #region ACTIVATE BONUSES
    private void ActivateBonus(BonusNodeSettings settings, float length = 0f)
    {
        if (settings == null)
        {
            return;
        }

        // A length of 0 falls back to WorkTime, and only if that is also 0 is the bonus treated as
        // one-time.
        if (length == 0f)
        {
            length = settings.WorkTime;
        }
        
        if (length == 0f) //one-time bonuses
        {
            // Diamonds and ResurrectAllies in the challenge table have WorkTime 0, so they raise
            // the event with no active entry and are never tracked or expired.
            GameEvents.BattleBonusAdd(settings, 0f, null);

            return;
        }

        // A repeated type extends the existing timer and keeps the stronger Power; for example,
        // Damage with 5 s left plus a new 14 s grant expires 19 s from now.
        for (int i = m_ActiveBonuses.size, cnt = 0; cnt < i; ++cnt)
        {
            BonusActive active = m_ActiveBonuses[cnt];

            if (active.Settings.Type == settings.Type)
            {
                active.CancelTime += length;
                if (settings.Power > active.Settings.Power)
                {
                    m_ActiveBonuses[cnt].Settings = settings;
                }

                GameEvents.BattleBonusAdd(settings, length, m_ActiveBonuses[cnt]);

                return;
            }
        }

        BonusActive active2 = new BonusActive();
        active2.Settings = settings;
        // CancelTime is an absolute Time.time, which Update compares against.
        active2.CancelTime = Time.time + length;
        m_ActiveBonuses.Add(active2);

        GameEvents.BattleBonusAdd(settings, length, active2);
    }
    #endregion
    #region CANCEL BONUSES
    /// <summary>
    /// Raises a removal event for every active bonus before clearing the list.
    /// </summary>
    public void CancelAllBonuses()
    {
        if (m_ActiveBonuses.size > 0)
        {
            for (int i = 0; i < m_ActiveBonuses.size; ++i)
            {
                GameEvents.BattleBonusRemove(m_ActiveBonuses[i].Settings);
            }
            m_ActiveBonuses.Clear();
        }
    }
    #endregion

    #region UPDATES
    public void Update()
    {
        // During bonus feed time ExploBullets and ReflexBoost end at once, and all other bonuses
        // are paused by pushing their CancelTime forward by each frame's deltaTime.
        bool ceasefire = BattleController.IsBonusFeedTime();

        if (m_ActiveBonuses.size > 0)
        {
            // The loop runs backwards so that RemoveAt does not skip the entry after a removed
            // one.
            for (int i = m_ActiveBonuses.size - 1; i >= 0; --i)
            {
                if (ceasefire)
                {
                    BonusType type = m_ActiveBonuses[i].Settings.Type;
                    if (type == BonusType.ExploBullets || 
                        type == BonusType.ReflexBoost)
                    {
                        GameEvents.BattleBonusRemove(m_ActiveBonuses[i].Settings);
                        m_ActiveBonuses.RemoveAt(i);
                    }
                    else
                    {
                        m_ActiveBonuses[i].CancelTime += Time.deltaTime;
                    }
                }
                else if (Time.time > m_ActiveBonuses[i].CancelTime)
                {
                    GameEvents.BattleBonusRemove(m_ActiveBonuses[i].Settings);
                    m_ActiveBonuses.RemoveAt(i);
                }
            }
        }

        if (AutoLaunchEnabled && m_AutoLaunchTime != 0f && Time.time > m_AutoLaunchTime)
        {
            // Cleared before launching so the auto-launch fires only once per scheduling.
            m_AutoLaunchTime = 0f;
            LaunchBonusHolder(ShowTime, null);
        }

        // Show time counts from the moment the carrier reaches its deploy zone; once IsPanic is
        // set by a recall this block stops running.
        if (BonusHolder != null && !BonusHolder.RuntimeStates.IsPanic)
        {
            if (m_CancelTime == 0f)
            {
                if (BonusHolder.RuntimeStates.InDeployZone)
                {
                    m_CancelTime = Time.time + m_ShowTime;
                }
            }
            else if (Time.time > m_CancelTime)
            {
                CancelBonusHolder();
            }
        }
    }
    #endregion

    #region EVENT HANDLING
    private void OnWaveStartHandler(GameEvents.WaveInfo info)
    {
        if (AutoLaunchEnabled)
        {
            float value = UnityEngine.Random.value;
            if (value <= AutoLaunchProbability)
            {
                // For example, base 10, range 20 and a random value of 0.25 schedule the launch 15
                // s after the wave starts.
                m_AutoLaunchTime = Time.time + AutoLaunchRandomBase + UnityEngine.Random.value * AutoLaunchRandomTime;
            }
        }
    }

    private void OnWaveEndHandler(GameEvents.WaveInfo info)
    {
        // Wave end drops any pending auto-launch and recalls a carrier that is still out.
        m_AutoLaunchTime = 0f;
        CancelBonusHolder();
    }
    #endregion
    #region CARRIER CONTROL
    public void LaunchBonusHolder(float showTime = 0f, BonusNodeSettings[] bonusSettings = null)
    {
        m_CarriedBonus = null;
        // When GetLength reports no entries in bonusSettings, the default table is used.
        m_SelectedBonusSettings = bonusSettings.GetLength() == 0 ? m_DefaultBonusSettings : bonusSettings;
        RebuildProbabilityVector();

        PlayerCover cover = CharacterManager.Player.CurrentCover;

        // crossVector is the cover's forward direction flattened to XZ, zonePoint lies 5 units in
        // front of the cover, and dir is perpendicular to crossVector.
        Vector2 crossVector = (cover.transform.rotation * Vector3.forward).getXZ();
        Vector2 zonePoint = cover.transform.position.getXZ() + crossVector * 5f;
        Vector2 dir = new Vector2(-crossVector.y, crossVector.x);

        AIStratBonusHolder stratBonusHolder = AIFactory.DefaultBonusHolder;
        stratBonusHolder.baseY = cover.transform.position.y;

        // The zone's lower corners lie AUTO_ZONE_HEIGHT to either side of zonePoint, and the
        // upper-right corner lies AUTO_ZONE_HEIGHT further forward.
        stratBonusHolder.leftDownCorner = zonePoint + dir * AUTO_ZONE_HEIGHT;
        stratBonusHolder.rightDownCorner = zonePoint - dir * AUTO_ZONE_HEIGHT;
        stratBonusHolder.righUpCorner = stratBonusHolder.rightDownCorner + crossVector * AUTO_ZONE_HEIGHT;

        // With even odds the spawner is placed above the zone's centre or AUTO_ZONE_WIDTH behind
        // zonePoint, in both cases raised AUTO_ZONE_WIDTH units from height 0.
        if (UnityEngine.Random.value > 0.5)
        {
            Vector2 middle = (stratBonusHolder.leftDownCorner + stratBonusHolder.righUpCorner) / 2f;
            Vector3 v3middle = new Vector3(middle.x, 0f, middle.y);

            m_CustomSpawner.transform.position = v3middle + Vector3.up * AUTO_ZONE_WIDTH;
        }
        else
        {
            Vector2 middle = zonePoint - crossVector * AUTO_ZONE_WIDTH;
            Vector3 v3middle = new Vector3(middle.x, 0f, middle.y);

            m_CustomSpawner.transform.position = v3middle + Vector3.up * AUTO_ZONE_WIDTH;
        }

        BonusHolder = m_CustomSpawner.Spawn();
        m_BHController = BonusHolder.GetComponent<BonusHolderController>();
        m_BHController.BonusNode.gameObject.SetActive(true);

        HoverMovementSystem movementSystem = BonusHolder.MovementSystem as HoverMovementSystem;

        BonusHolder.Target = CharacterManager.Player;
        movementSystem.LockTarget = true;
        movementSystem.CheckLiftThreshold = true;
        BonusHolder.RuntimeStates.InDeployZone = false;
        BonusHolder.MovementSystem.TargetSpeedFactor = 4f;

        BonusHolder.ActiveAIStrategy = stratBonusHolder.Construct(new AIStrategyContext(BonusHolder, null));

        // Clearing BonusHolder on death stops Update's recall timing and makes
        // ActivateCarriedBonus and RerollCarriedBonus do nothing.
        BonusHolder.OnDeath.Subscribe(GameEventFlag.BattleOneCall,
            delegate(GameEvents.EventInfo e) { BonusHolder = null; });

        m_ShowTime = showTime == 0f ? ShowTime : showTime;
        m_CancelTime = 0f;

        // Relies on RebuildProbabilityVector having already run for the table chosen above.
        RerollCarriedBonus();
    }

    /// <summary>
    /// IsPanic makes the recall happen only once; the carrier runs back to the spawner at 0.625
    /// times recallSpeed, which is 5 for the default of 8.
    /// </summary>
    public void CancelBonusHolder(float recallSpeed = 8f)
    {
        if (BonusHolder != null && !BonusHolder.RuntimeStates.IsPanic)
        {
            BonusHolder.RuntimeStates.IsPanic = true;

            HoverMovementSystem movementSystem = BonusHolder.MovementSystem as HoverMovementSystem;
            movementSystem.RunawayMode = true;
            movementSystem.TargetSpeedFactor = recallSpeed;
            movementSystem.RunToPoint(m_SpawnerGO.transform, 0.625f * recallSpeed, true);
        }
    }
    #endregion

    /// <summary>
    /// Picks the first entry whose cumulative value is at least a random number in 0 to 1, skipping
    /// zero entries. With weights 1, 1 and 0 the vector is 0.5, 1, 0, so a random value of 0.7
    /// picks the second entry. Index 0 is the fallback when no entry matches.
    /// </summary>
    public void RerollCarriedBonus()
    {
        if(BonusHolder == null)
        {
            return;
        }

        if(m_ProbabilityVector.GetLength() == 0)
        {
            m_CarriedBonus = null;
            return;
        }

        float random = UnityEngine.Random.value;

        for (int i = 0; i < m_ProbabilityVector.Length; ++i )
        {
            if (m_ProbabilityVector[i] != 0f && random <= m_ProbabilityVector[i])
            {
                m_CarriedBonus = m_SelectedBonusSettings[i];
                m_BHController.SetBonusModel(m_CarriedBonus.Type);
                return;
            }
        }

        m_CarriedBonus = m_SelectedBonusSettings[0];
        m_BHController.SetBonusModel(m_CarriedBonus.Type);
    }
    #endregion

    #region BONUS SELECTION LOGIC
    private void InitializeDefaultSettings()
    {
        if (MainController.GameMode == GameMode.Challenge)
        {
            // Challenge mode adds Diamonds and ResurrectAllies with a work time of 0, so both are
            // one-time bonuses. ExploBullets has weight 0 in both tables, so it is never rolled
            // but can still be started through ActivateFromDefault.
            m_DefaultBonusSettings = new BonusNodeSettings[] {
                new BonusNodeSettings(BonusType.Damage, 1f, 1.5f),
                new BonusNodeSettings(BonusType.Armor, 1f, 0.25f),
                new BonusNodeSettings(BonusType.ReflexBoost, 1f, 0.5f),
                new BonusNodeSettings(BonusType.Invisibility, 1f),
                new BonusNodeSettings(BonusType.AutoHeal, 1f, 1f, AUTO_ZONE_WIDTH),
                new BonusNodeSettings(BonusType.ExploBullets, 0f, 2f),
                new BonusNodeSettings(BonusType.InfinityBullets, 1f),
                new BonusNodeSettings(BonusType.Diamonds, 1f, 1f, 0f),
                new BonusNodeSettings(BonusType.ResurrectAllies, 1f, 1f, 0f)
            };
            return;
        }
        m_DefaultBonusSettings = new BonusNodeSettings[] {
                new BonusNodeSettings(BonusType.Damage, 1f, 1.5f),
                new BonusNodeSettings(BonusType.Armor, 1f, 0.25f),
                new BonusNodeSettings(BonusType.ReflexBoost, 1f,0.5f),
                new BonusNodeSettings(BonusType.Invisibility, 1f),
                new BonusNodeSettings(BonusType.AutoHeal, 1f, 1f, AUTO_ZONE_WIDTH),
                new BonusNodeSettings(BonusType.ExploBullets, 0f, 2f),
                new BonusNodeSettings(BonusType.InfinityBullets, 1f)
            };
    }

    /// <summary>
    /// Normalizes the weights, then turns them into running sums; zero-weight entries stay 0 so
    /// RerollCarriedBonus never picks them. For the default table the six weight-1 entries become
    /// 1/6 each, and the vector reads 1/6, 2/6, 3/6, 4/6, 5/6, 0, 1.
    /// </summary>
    private void RebuildProbabilityVector()
    {
        if (m_SelectedBonusSettings.GetLength() == 0)
        {
            m_ProbabilityVector = null;
            return;
        }

        m_ProbabilityVector = new float[m_SelectedBonusSettings.Length];
        float sum = 0f;
        for (int i = 0; i < m_ProbabilityVector.Length; ++i )
        {
            m_ProbabilityVector[i] = m_SelectedBonusSettings[i].Weight;
            sum += m_ProbabilityVector[i];
        }
        // A total near zero is replaced by 1 so that the division below cannot divide by zero.
        if (sum.isZero(0.01f))
        {
            sum = 1f;
        }

        for (int i = 0; i < m_ProbabilityVector.Length; ++i)
        {
            m_ProbabilityVector[i] = m_ProbabilityVector[i] == 0f ? 0f : m_ProbabilityVector[i] / sum;
        }

        if (m_ProbabilityVector.Length > 1)
        {
            sum = m_ProbabilityVector[0];

            for (int i = 1; i < m_ProbabilityVector.Length; ++i)
            {
                if (m_ProbabilityVector[i] != 0f)
                {
                    m_ProbabilityVector[i] += sum;
                    sum = m_ProbabilityVector[i];
                }                
            }
        }
    }

    #endregion
}

/// <summary>
/// Weight drives random selection, Power decides which settings win when a type stacks, and
/// WorkTime is the duration in seconds, with 0 meaning a one-time bonus.
/// </summary>
[Serializable]
public class BonusNodeSettings
{
    public BonusType Type;
    public float Weight = 1f;
    public float Power = 1f;
    public float WorkTime = 14f;

    public BonusNodeSettings(BonusType type, float weight, float power = 1f, float workTime = 14f)
    {
        Type = type;
        Power = power;
        Weight = weight;
        WorkTime = workTime;
    }
}

public class BonusActive
{
    public BonusNodeSettings Settings;
    /// <summary>
    /// Absolute Time.time at which Update removes the bonus.
    /// </summary>
    public float CancelTime;
}

[Serializable]
public class BonusNodeSettingsContainer
{
    public BonusNodeSettings[] BonusNodeSettings;
}
