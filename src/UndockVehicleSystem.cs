/*
 * Turns a vehicle's passenger setup into spawn sequences and runs them once the host vehicle stops
 * in a deploy zone. Awake gathers rules and waypoint choices from components on this object and
 * destroys them. It then copies the scheme's children under this transform and gives each
 * passenger marker a SpawnSequence. Initialize and AttachTo register those sequences with the
 * shared sequence controller. Update then waits for the host to slow down, opens the door and
 * launches the passengers. The host's OperatorsCount goes up while attaching, deploying or
 * launching and back down as each phase ends. Detach and the host's death undo the attachment.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using ArrayExtension;

using UnityEngine;

using PathologicalGames;

public class UndockVehicleSystem : MonoBehaviour
{
    /// <summary>
    /// Raised from OnAIDeath with the host's death info; afterwards its Battle-flagged subscribers
    /// are cleaned up.
    /// </summary>
    public GameEvent<GameEvents.EventInfo> OnDeath = new GameEvent<GameEvents.EventInfo>(false);

    /// <summary>
    /// Below 0.01 the host only has to stop being in the Moving state; otherwise its movement speed
    /// must drop below this value.
    /// </summary>
    public float DeploySpeed;
    /// <summary>
    /// Seconds the deploy phase lasts after the door is open. When it ends, the door closes and the
    /// host's OperatorsCount drops by one.
    /// </summary>
    public float DeployTime = 2.0f;
    /// <summary>
    /// Seconds the host must first meet the speed condition inside the deploy zone before
    /// passengers launch.
    /// </summary>
    public float WaitTime = 1.0f;
    public bool DisablePhysic = true;
    /// <summary>
    /// When true, passengers are spawned directly on attach instead of through the registered
    /// dynamic sequences.
    /// </summary>
    public bool InstantSpawn;

    /// <summary>
    /// Prefab whose children are copied under this object in Awake to lay out passenger markers.
    /// </summary>
    public Transform PassengerScheme;

    [HideInInspector]
    public AICharacterController[] Passengers;

    [NonSerialized]
    [HideInInspector]
    public bool InExitZone;

    public Transform transform
    {
        get { return m_Transform ?? (m_Transform = base.transform); }
    }

    public AICharacterController Host
    {
        get { return m_Host; }
    }

    /// <summary>
    /// SpawnSequence components that FillPassengerScheme adds to this object's children.
    /// </summary>
    private SpawnSequence[] m_Sequences;
    /// <summary>
    /// Parent at Awake time; Detach re-parents back to it.
    /// </summary>
    private Transform m_Base;

    private Transform m_Transform;
    private AICharacterController m_Host;
    private uint m_DeathSID;

	/// <summary>
	/// Zero (or up to 0.1) means the wait timer is unset; otherwise it is the time when launching
	/// is allowed.
	/// </summary>
	private float m_WaitTime;
	/// <summary>
	/// Zero means no deploy phase is running; otherwise it is the time the phase ends.
	/// </summary>
	private float m_DeployTime;
	/// <summary>
	/// Zero means the sequences are not registered yet, so registration happens only once across
	/// Initialize and AttachTo.
	/// </summary>
	int m_SequenceID;
	bool m_SequencesLaunched;
	/// <summary>
	/// Set once the launched sequences stop reporting InWork, so their OperatorsCount decrement
	/// happens a single time.
	/// </summary>
	bool m_Depleted;

    /// <summary>
    /// The steps depend on each other. The rule and waypoint dictionaries must be read before those
    /// components are destroyed, and the scheme must be in place before FillPassengerScheme
    /// searches children for passenger markers.
    /// </summary>
    public void Awake()
    {
        // re-assemble pipeline
        Dictionary<string, SpawnRule> passengerRules = GetPassengerRules();
        Dictionary<string, WayPoint[]> possibilitiesWaypoints = GetPossibilitiesWaypoints();

        InsantiatePassengerScheme();
        FillPassengerScheme(passengerRules, possibilitiesWaypoints);

        // The source SpawnSequence components were removed with DestroyImmediate, so this finds
        // only the ones FillPassengerScheme added.
        m_Sequences = GetComponentsInChildren<SpawnSequence>();
        m_Base = transform.parent;

	    // Sequences stay inactive until Initialize switches them on.
	    foreach (var sequence in m_Sequences)
	    {
		    sequence.gameObject.SetActive(false);
	    }
    }

    public void Initialize()
    {
	    // For each rule: its spawn point becomes the WayPoint on the sequence's object, and its
	    // template gets a pool preloaded with PoolSize instances if the shared enemy pool lacks
	    // one. A rule without a template throws.
	    PathologicalGames.SpawnPool enemyPool = SpawnSequenceController.EnemyPool;

		foreach (var sequence in m_Sequences)
		{
			sequence.gameObject.SetActive(true);
			WayPoint wp = sequence.GetComponent<WayPoint>();

			if (sequence.Rule)
			{
				SpawnRule rule = sequence.Rule;
				rule.SpawnPoint = wp;
				rule.UnDocker = DisablePhysic;
				if (rule.EnemyTemplate != null)
				{
					// The contains check stops a second prefab pool from being created when
					// several rules share one template.
					if (!enemyPool.prefabs.Values.Contains(rule.EnemyTemplate.transform))
					{
						PrefabPool pool = new PrefabPool(rule.EnemyTemplate.transform);
						pool.limitInstances = false;
						pool.limitAmount = rule.EnemyTemplate.PoolSize;
						pool.preloadAmount = rule.EnemyTemplate.PoolSize;

						enemyPool.CreatePrefabPool(pool);
					}
				}
				else
				{
					throw new Exception("SpawnSequenceController: Rules with void Enemy Template are not allowed!");
				}
			}
		}

	    if (m_SequenceID == 0)
	    {
		    m_SequenceID = CharacterManager.SequenceController.RegisterDynamicSequences(m_Sequences);
	    }

    }

    public void Update()
    {
	    // Nothing runs until AttachTo supplies a host.
	    if (m_Host == null)
	    {
		    return;
	    }



		// The deploy phase has ended, so release the operator count it held and close the door if
		// it is the named one.
		if (m_DeployTime != 0 && Time.time > m_DeployTime)
		{
			m_DeployTime = 0;
			m_Host.OperatorsCount--;
			if (m_Door != null && m_Door.Name == OpenDoor)
            {
                m_Door.CloseDoor();
            }
		}

		if (!m_SequencesLaunched && m_Host.RuntimeStates.InDeployZone)
		{
			// test for speed
			bool mayLaunch = DeploySpeed < 0.01f
				? m_Host.MoveState != MoveStateEnum.Moving
				: m_Host.MovementSystem.MovementSpeed() < DeploySpeed;

			if (mayLaunch)
			{
				// The first qualifying frame only arms the timer. For example, with WaitTime 1 at
				// time 10, launching becomes possible after time 11.
				if (m_WaitTime <= 0.1f)
				{
					m_WaitTime = Time.time + WaitTime;
					return;
				}

				if (Time.time > m_WaitTime)
				{
                    // If the named door exists, deployment waits for the delay returned by
                    // OpenDoor; otherwise it starts at once.
                    if (m_Door != null && m_Door.Name == OpenDoor)
                    {
                        StartCoroutine(GoToDeployState(m_Door.OpenDoor()));
                    }
                    else
                    {
                        InExitZone = true;
                        m_DeployTime = Time.time + DeployTime;
                    }

					// after all this checks it is possible to launch
					if (!InstantSpawn)
					{
						Launch();
					}

					m_WaitTime = 0;
					m_SequencesLaunched = true;
					// Holds the host until the launched sequences are done; the depletion check
					// below releases it.
					m_Host.OperatorsCount++;
				}
			}
		}



		if (m_SequencesLaunched)
		{
			if (!InstantSpawn)
			{
				if (!m_Depleted)
				{
					// Polled every frame until the controller reports the sequences are no longer
					// InWork.
					if (CharacterManager.SequenceController.GetDynamicSequencesStatus(m_SequenceID) != ActionStatus.InWork)
					{
						m_Depleted = true;
						m_Host.OperatorsCount--;
					}
				}
			}
		}
    }

    /// <summary>
    /// Waits for the door-opening delay, then starts the same deploy phase that Update starts when
    /// there is no door.
    /// </summary>
    private IEnumerator GoToDeployState(float delay)
    {
        yield return new WaitForSeconds(delay);
        InExitZone = true;
        m_DeployTime = Time.time + DeployTime;
    }

    /// <summary>
    /// Instant mode spawns each rule at once and wraps each spawned character in the passenger
    /// strategy. Otherwise it starts the registered dynamic sequences.
    /// </summary>
    public void Launch()
    {
        if (InstantSpawn)
        {
            foreach (var seq in m_Sequences)
            {
                if (seq.Rule)
                {
                    SpawnRule rule = seq.Rule;

                    AICharacterController controller = SpawnSequenceController.RuleSpawn(rule);

                    if (controller != null)
                    {
                        // The shared factory's BackupStrategy and UVS must be set before
                        // Construct, which reads them for this controller; the previous strategy
                        // is kept as the backup.
                        AIFactory.DefaultPassenger.BackupStrategy = controller.ActiveAIStrategy;
                        AIFactory.DefaultPassenger.UVS = this;

                        // Each spawned passenger adds one to the host's operator count.
                        m_Host.OperatorsCount++;
                        controller.ActiveAIStrategy = AIFactory.DefaultPassenger.Construct(new AIStrategyContext(controller));

                        if (seq.IdleAnimation != CustomIdleAnimation.None)
                        {
                            controller.AnimationController.PlayCustomAnimation(seq.IdleAnimation);
                        }

                        if (rule.BlockWave)
                        {
                            // A wave-blocking passenger holds SpecialWaveHolder up until it dies,
                            // and its death handler decrements it.
                            SpawnSequenceController.SpecialWaveHolder++;
                            controller.OnDeath.Subscribe(GameEventFlag.BattleOneCall, (e) => { SpawnSequenceController.SpecialWaveHolder--; });
                        }
                    }
                }
            }
        }
        else
        {
	        CharacterManager.SequenceController.LaunchDynamicSequences(m_SequenceID);
        }
    }

	/// <summary>
	/// Parents this object to the host at its origin, finds the host's door and subscribes to the
	/// host's death. It registers the sequences, or stops ones launched during an earlier
	/// attachment. In instant mode it spawns passengers now; otherwise it takes an operator count
	/// that the deploy timer releases later.
	/// </summary>
	public void AttachTo(AICharacterController host)
	{
		m_DeployTime = 0;
        m_Host = host;
	    m_Depleted = false;

        transform.parent = m_Host.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        if (m_Host != null)
        {
            m_Door = m_Host.GetComponentInChildren<UVSDoor>();
            // The subscription id is kept so that Detach can unsubscribe.
            m_DeathSID = m_Host.OnDeath.Subscribe(GameEventFlag.Battle, OnAIDeath);
        }

        if (m_SequenceID == 0)
        {
            m_SequenceID = CharacterManager.SequenceController.RegisterDynamicSequences(m_Sequences);
        }
        else if (m_SequencesLaunched)
        {
	        CharacterManager.SequenceController.StopDynamicSequences(m_SequenceID);
		}
		m_SequencesLaunched = false;

		if (InstantSpawn)
		{
			Launch();
		}
		else
		{
			m_Host.OperatorsCount++;
		}
	}

    public void Detach()
    {
        m_Door = null;
        transform.parent = m_Base;

        m_WaitTime = 0;
        m_DeployTime = 0;
        InExitZone = false;

		m_SequencesLaunched = false;

        if (m_Host != null)
        {
            m_Host.OnDeath.Unsubscribe(m_DeathSID);
            m_Host = null;
        }
    }

    /// <summary>
    /// On host death, the host is detached, the death is passed on to this object's listeners, and
    /// any registered sequences are stopped.
    /// </summary>
    private void OnAIDeath(GameEvents.EventInfo e)
    {
        m_SequencesLaunched = false;

        Detach();
        OnDeath.Invoke(e);
        OnDeath.CleanUp(GameEventFlag.Battle);

        if (m_SequenceID != default(int))
        {
	        CharacterManager.SequenceController.StopDynamicSequences(m_SequenceID);
        }
    }

    private Dictionary<string, SpawnRule> GetPassengerRules()
    {
        Dictionary<string, SpawnRule> passengerRules = new Dictionary<string, SpawnRule>();

        SpawnSequence[] okSequences = GetComponents<SpawnSequence>();

        if (okSequences.IsNonEmpty())
        {
            for (int i = okSequences.Length - 1; i >= 0; --i)
            {
                SpawnSequence rule = okSequences[i];
                passengerRules.Add(rule.Name, rule.Rule);
                // DestroyImmediate, unlike the deferred Destroy, removes the component before
                // Awake's later GetComponentsInChildren call.
                DestroyImmediate(rule);
            }
        }

        return passengerRules;
    }

    private Dictionary<string, WayPoint[]> GetPossibilitiesWaypoints()
    {
        Dictionary<string, WayPoint[]> possibilities = new Dictionary<string, WayPoint[]>();

        WayPointPossibilitiesHolder[] holders = GetComponents<WayPointPossibilitiesHolder>();

        if (holders.IsNonEmpty())
        {
            for (int i = holders.Length - 1; i >= 0; --i)
            {
                WayPointPossibilitiesHolder holder = holders[i];

                // A holder's Name can list several labels, separated by commas or spaces. For
                // example, "A, B" splits into "A" and "B"; an empty Name stays one empty label,
                // for unnamed passengers, and a repeated label throws.
                string[] labels = holder.Name.Split(new string[] { ", ", ",", " " }, StringSplitOptions.None);

                if (labels.IsNonEmpty())
                {
                    for (int j = 0; j < labels.Length; j++)
                    {
                        possibilities.Add(labels[j].Trim(), holder.Possibilities);
                    }
                }

                DestroyImmediate(holder);
            }
        }

        return possibilities;
    }

    /// <summary>
    /// Copies the prefab's children under this transform and discards the copied root. Every
    /// WayPoint below this object, copied or not, is then marked dynamic.
    /// </summary>
    private void InsantiatePassengerScheme()
    {
        if (PassengerScheme != null)
        {
            Transform spawnedScheme = Instantiate(PassengerScheme);
            if (spawnedScheme.childCount > 0)
            {
                for (int i = spawnedScheme.childCount - 1; i >= 0; --i)
                {
                    // Passing false keeps each child's local position and rotation, so the layout
                    // is kept relative to this object.
                    spawnedScheme.GetChild(i).transform.SetParent(this.transform, false);
                }
            }
            DestroyImmediate(spawnedScheme.gameObject);
        }

        WayPoint[] wps = GetComponentsInChildren<WayPoint>();
        if (wps.IsNonEmpty())
        {
            foreach (WayPoint wp in wps)
            {
                wp.IsDynamic = true;
            }
        }
    }

    private void FillPassengerScheme(Dictionary<string, SpawnRule> passengerRules, Dictionary<string, WayPoint[]> possibilitiesWaypoints)
    {
        WayPointPassenger[] currentPassengers = GetComponentsInChildren<WayPointPassenger>();

        if (currentPassengers.IsNonEmpty())
        {
            for (int i = 0; i < currentPassengers.Length; i++)
            {
                WayPointPassenger passenger = currentPassengers[i];

                if (passengerRules.ContainsKey(passenger.Name))
                {
                    GameObject passengerObject = passenger.gameObject;
                    SpawnSequence newRule = passengerObject.AddComponent<SpawnSequence>();
                    newRule.AutoLaunch = (int)LaunchType.Disable;
                    newRule.IdleAnimation = passenger.IdleAnimation;
                    newRule.Rule = passengerRules[passenger.Name];
                }
                else
                {
                    // Markers without a named rule take templates from the end of Passengers. For
                    // example, with 3 entries, marker 0 uses index 2 and marker 2 uses index 0;
                    // marker 3 gets an index of -1 and no sequence.
                    int idx = Passengers.GetLength() - i - 1;
                    if (idx >= 0 && Passengers[idx] != null)
                    {
                        GameObject passengerObject = passenger.gameObject;
                        SpawnSequence newRule = passengerObject.AddComponent<SpawnSequence>();
                        newRule.AutoLaunch = (int)LaunchType.Disable;
                        newRule.IdleAnimation = passenger.IdleAnimation;
                        newRule.Rule = new SpawnRule();
                        newRule.Rule.EnemyTemplate = Passengers[idx];
                    }
                }

                if (possibilitiesWaypoints.ContainsKey(passenger.Name))
                {
                    WayPoint passengerWayPoint = passenger.GetComponent<WayPoint>();

                    if (passengerWayPoint != null)
                    {
                        // Attaches the passenger's waypoint to the possible exits under the
                        // PossibleUndock link type.
                        passengerWayPoint.FindLeavesAndAttach(possibilitiesWaypoints[passenger.Name], TraverseLinkType.PossibleUndock);
                    }
                }

                Destroy(passenger);
            }
        }
    }

	/// <summary>
	/// Name of the door on the host that should open and close during deployment; a door with
	/// another name is ignored.
	/// </summary>
	public string OpenDoor;
	private UVSDoor m_Door;
}
