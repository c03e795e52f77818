/*
 * Keeps a registry of AI strategy templates indexed by numeric ID, each with a display name and a
 * callback that adds the matching strategy component to a GameObject, and also chooses a strategy
 * for a character at runtime. The static constructor fills the registry, trims the arrays to the
 * highest registered ID and fills any gaps with placeholder entries. InitiateDefaults must run
 * before GiveBrainsTo, because GiveBrainsTo builds every strategy from the shared default
 * templates that InitiateDefaults resolves on a holder object.
 */
using System;
using ArrayExtension;
using UnityEngine;
public static class AIFactory
{
	private const int INITIAL_SIZE = 10;

	/// <summary>
	/// Names and SpawnProcs are parallel arrays: slot N of each describes template ID N, and both
	/// are resized together.
	/// </summary>
	public static string[] Names  = new string[INITIAL_SIZE];
	public static SpawnCallback[] SpawnProcs = new SpawnCallback[INITIAL_SIZE];
	private static AIStratDummyRunner DefaultDummyRunner;
	private static AIStratMedic DefaultMedic;
	private static AIStratSkillsUser DefaultSkillsUser;
	private static AIStratAllyMercenary DefaultAllyMercenary;
	private static AIStratAllyDrone DefaultAllyDrone;
	private static AIStratCivilPanic DefaultCivilPanic;
	private static AIStratTransport DefaultTransport;
	private static AIStratWeaponOperator DefaultWeaponOperator;
	private static AIOpponent DefaultAIOpponent;

	public static AIStratPassenger DefaultPassenger { get; private set; }
	public static AIStratBonusHolder DefaultBonusHolder { get; private set; }

	static int m_MaxID = 0;
	/// <summary>
	/// Spawner that creates nothing and returns null; it is used for ID 0 and for any slot left
	/// unfilled.
	/// </summary>
	static SpawnCallback m_NullSpawner = (Holder) => null;

	static AIFactory()
	{
		m_MaxID = 0;
		// Each spawner adds its strategy component to the given object and stamps it with the same
		// ID as its registry slot through setID.
		RegisterTemplate(0, "Void", m_NullSpawner);
		RegisterTemplate(1, "DummyRunner", (p) => p.AddComponent<AIStratDummyRunner>().setID(1));
		RegisterTemplate(2, "AllyMercenary", (p) => p.AddComponent<AIStratAllyMercenary>().setID(2));
		RegisterTemplate(3, "Civil-Flapper", (p) => p.AddComponent<AIStratCivilPanic>().setID(3));
		RegisterTemplate(4, "Transport", (p) => p.AddComponent<AIStratTransport>().setID(4));
		RegisterTemplate(5, "Weapon-Operator", (p) => p.AddComponent<AIStratWeaponOperator>().setID(5));
		RegisterTemplate(6, "Medic", (p) => p.AddComponent<AIStratMedic>().setID(6));
		RegisterTemplate(7, "SkillsUser", (p) => p.AddComponent<AIStratSkillsUser>().setID(7));
		RegisterTemplate(8, "Hostage", (p) => p.AddComponent<AIStratHostage>().setID(8));
		RegisterTemplate(9, "WaitAndDie", (p) => p.AddComponent<AIStratWaitAndDie>().setID(9));
		// Registering ID 10 into the initial 10-slot arrays triggers Grow, which takes both arrays
		// to 17 slots (10 * 1.7).
		RegisterTemplate(10, "SimpleRunner", (p) => p.AddComponent<AIStratSimpleRunner>().setID(10));
		RegisterTemplate(11, "BossHelicopter", (p) => p.AddComponent<AIStratBossHelicopter>().setID(11));
		RegisterTemplate(12, "Opponent", (p) => p.AddComponent<AIOpponent>().setID(12));


		// Trim cuts both arrays to m_MaxID + 1, here 13, so the registry ends exactly at the
		// highest registered ID.
		Trim();
		if (Names.Length>0)
		{
			for (int i=0; i<Names.Length; i++)
			{
				// A slot skipped during registration is still null here; it gets an error-labelled
				// name and the null spawner, so every slot ends up with a name and a spawner.
				if (Names[i]==null)
				{
					RegisterTemplate(i, string.Format("ERROR: Data loss({0})",i), m_NullSpawner);
				}
			}
		}
	}

	/// <summary>
	/// Checks run in priority order: weapon operators first, then the Opponent specialization, then
	/// the character's group and basic type. Each branch builds a new strategy from a shared
	/// default template with a fresh context, and only the ally mercenary receives
	/// triggersAndActions.
	/// </summary>
	public static void GiveBrainsTo(AICharacterController AI, WayPoint startDest = null, TriggerAndAction[] triggersAndActions = null )
	{
		if (AI.WeaponSystemOperator)
{            AI.ActiveAIStrategy = DefaultWeaponOperator.Construct(new AIStrategyContext(AI, startDest));
        return;
		}
        if (AI.Specialization == (AICharacterController.AISpecializationType.Opponent))
{
            AI.ActiveAIStrategy = DefaultAIOpponent.Construct(new AIStrategyContext(AI, startDest));
            return;
		}
        if (AI.Relations.Group==(CharacterGroup.Ally))
		{
			switch (AI.AIBasicType)
			{
				case AICharacterController.AIBasicTypeEnum.Mercenary:	
					AI.ActiveAIStrategy = DefaultAllyMercenary.Construct(new AIStrategyContext(AI, startDest, triggersAndActions )); 
						break;
				case AICharacterController.AIBasicTypeEnum.Drone:		
					AI.ActiveAIStrategy = DefaultAllyDrone.Construct(new AIStrategyContext(AI, startDest)); 
						break;
				case AICharacterController.AIBasicTypeEnum.Transport:	
					AI.ActiveAIStrategy = DefaultTransport.Construct(new AIStrategyContext(AI, startDest)); 
						break;
				default:												
					AI.ActiveAIStrategy = DefaultDummyRunner.Construct(new AIStrategyContext(AI, startDest)); 
						break;
			}
		}
		else
        {
			switch (AI.AIBasicType)
			{
				// Commander and Protector both get the skills-user strategy, and any unlisted type
				// falls through to the dummy runner.
				case AICharacterController.AIBasicTypeEnum.Commander:	
					AI.ActiveAIStrategy = DefaultSkillsUser.Construct(new AIStrategyContext(AI, startDest)); 
						break;
				case AICharacterController.AIBasicTypeEnum.Protector:	
					AI.ActiveAIStrategy = DefaultSkillsUser.Construct(new AIStrategyContext(AI, startDest)); 
						break;
				case AICharacterController.AIBasicTypeEnum.Medic:		
					AI.ActiveAIStrategy = DefaultMedic.Construct(new AIStrategyContext(AI, startDest)); 
						break;
				case AICharacterController.AIBasicTypeEnum.Civil:		
					AI.ActiveAIStrategy = DefaultCivilPanic.Construct(new AIStrategyContext(AI, startDest)); 
						break;
				case AICharacterController.AIBasicTypeEnum.Transport:	
					AI.ActiveAIStrategy = DefaultTransport.Construct(new AIStrategyContext(AI, startDest)); 
						break;
				default:												
					AI.ActiveAIStrategy = DefaultDummyRunner.Construct(new AIStrategyContext(AI, startDest)); 
						break;
			}
		}
	}

	/// <summary>
	/// Resolves one shared template per strategy type on Holder and sets a few starting values on
	/// some of them.
	/// </summary>
	public static void InitiateDefaults(GameObject Holder)
	{

		DefaultDummyRunner = ResolveDefault(Holder, typeof(AIStratDummyRunner)) as AIStratDummyRunner;
		DefaultDummyRunner.DestPoint = null;
		DefaultMedic = ResolveDefault(Holder, typeof(AIStratMedic)) as AIStratMedic;
		DefaultSkillsUser = ResolveDefault(Holder, typeof(AIStratSkillsUser)) as AIStratSkillsUser;
		DefaultSkillsUser.DestPoint = null;
		DefaultAllyMercenary = ResolveDefault(Holder, typeof(AIStratAllyMercenary)) as AIStratAllyMercenary;
		DefaultAllyDrone = ResolveDefault(Holder, typeof(AIStratAllyDrone)) as AIStratAllyDrone;
		DefaultCivilPanic = ResolveDefault(Holder, typeof(AIStratCivilPanic)) as AIStratCivilPanic;
		DefaultCivilPanic.PanicRadius = 10f;
		DefaultTransport = ResolveDefault(Holder, typeof(AIStratTransport)) as AIStratTransport;
		DefaultPassenger = ResolveDefault(Holder, typeof(AIStratPassenger)) as AIStratPassenger;
		DefaultBonusHolder = ResolveDefault(Holder, typeof(AIStratBonusHolder)) as AIStratBonusHolder;
		DefaultWeaponOperator = ResolveDefault(Holder, typeof(AIStratWeaponOperator)) as AIStratWeaponOperator;
		DefaultAIOpponent = ResolveDefault(Holder, typeof(AIOpponent)) as AIOpponent;
	}
	/// <summary>
	/// Returns the first component of the given type on Holder whose Singletone flag is set. If
	/// there is none, it adds a new component and flags it, so calling InitiateDefaults again
	/// reuses the same components instead of adding more.
	/// </summary>
	private static IAIStrategyTemplate ResolveDefault(GameObject Holder, Type type)
	{
		var comps = Holder.GetComponents(type);
		foreach (var comp in comps)
		{
			var aic = comp as IAIStrategyTemplate;
			if (aic.Singletone) return aic;
		}
		var newVal = Holder.AddComponent(type) as IAIStrategyTemplate;
		newVal.Singletone = true;
		return newVal;
	}


	private static void RegisterTemplate(int Id, string Name, SpawnCallback SpawnProc)
	{
		if (Names.Length<= Id) Grow();
		Names[Id] = Name;
		SpawnProcs[Id] = SpawnProc;
		// m_MaxID keeps the highest ID seen so far, so that Trim knows the final length.
		m_MaxID = (m_MaxID<Id ) ?  Id : m_MaxID ;
	}
	private static void Trim()
	{
		var NewSize = m_MaxID+1;
		Names = Names.Resize(NewSize);
		SpawnProcs = SpawnProcs.Resize(NewSize);
	}


	/// <summary>
	/// Grows both arrays once per call by a factor of 1.7, with the result truncated toward zero;
	/// for example, 10 slots become 17.
	/// </summary>
	private static void Grow()
	{
		const float ANOTHER_DOZZEN = 1.7f;
		var NewSize = (int)(Names.Length * ANOTHER_DOZZEN );

		Names = Names.Resize(NewSize);
		SpawnProcs = SpawnProcs.Resize(NewSize);
	}
}
