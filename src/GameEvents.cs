/*
 * Declares the game's typed notification channels: each public static GameEvent field is one
 * channel, each nested EventInfo subclass is a payload that one of them carries, and each invoker
 * at the end builds or forwards that payload and calls Invoke. Static initializers run in
 * declaration order, so the ID counter and the 40-slot EventsList exist before the first event's
 * constructor increments EVENT_ID_COUNTER and calls RegisterEvent to store itself at that ID.
 * CleanUp later reaches the events through EventsList. Invoke stamps the event's ID into the
 * payload, then runs handlers from the newest subscriber back to the oldest.
 */
using System;
using UnityEngine;
using ArrayExtension;

public static class GameEvents
{
	/// <summary>
	/// Last ID handed out. The registering GameEvent constructor increments it before reading it,
	/// so IDs start at 1 and slot 0 of EventsList stays empty. It must stay above the event fields,
	/// or its initializer would reset it to 0 after they had taken their IDs.
	/// </summary>
	public static uint EVENT_ID_COUNTER = 0;

	/// <summary>
	/// Indexed by event ID. The 39 events declared below take IDs 1 to 39, so they fit without
	/// growing. Declaring this after them would leave it null when their constructors call
	/// RegisterEvent.
	/// </summary>
	public static IGameEvent[] EventsList = new IGameEvent[40];

	/// <summary>
	/// IDs follow field order: OnBattleBonusAdd gets 1 and OnBattleBonusRemove gets 2, so inserting
	/// or moving a field shifts the IDs of every field after it.
	/// </summary>
	public static GameEvent<BattleBonusInfo> OnBattleBonusAdd = new GameEvent<BattleBonusInfo>();
	public static GameEvent<BattleBonusInfo> OnBattleBonusRemove = new GameEvent<BattleBonusInfo>();

	public static GameEvent<CameraOverrideEventInfo> OnCameraOverride = new GameEvent<CameraOverrideEventInfo>();

	public static GameEvent<CharacterActionInfo> OnCharacterAction  = new GameEvent<CharacterActionInfo>();

	public static GameEvent<DebugMonitorInfo> OnDebugOutput = new GameEvent<DebugMonitorInfo>();

	public static GameEvent<ExploInfo> OnExplosion     = new GameEvent<ExploInfo>();

	//Оповещение о смерти вражеского юнита (для многопользовательских режимов) _subscriber_заполняется контроллером режима
	public static GameEvent<EnemyInfo> OnEnemyKill     = new GameEvent<EnemyInfo>();

	//Оповещение о появлении вражеского юнита (для многопользовательских режимов) _subscriber_заполняется контроллером режима
	public static GameEvent<EnemyInfo> OnEnemySpawn     = new GameEvent<EnemyInfo>();

	public static GameEvent<LandingCapsuleInfo> OnCapsuleLanding = new GameEvent<LandingCapsuleInfo>();

	public static GameEvent<HazardActionInfo> OnHazardWarning = new GameEvent<HazardActionInfo>();
	public static GameEvent<DamageInfo> OnHitObject = new GameEvent<DamageInfo>();

	public static GameEvent<LevelInfo> OnLevelComplete = new GameEvent<LevelInfo>();

	//Оповещение об удаление аддитивщины-уровня
	public static GameEvent<EventInfo> OnLevelCleanUp = new GameEvent<EventInfo>();

	//Оповещение о наградах за уровень
	public static GameEvent<RewardInfo> OnLevelReward = new GameEvent<RewardInfo>();

	public static GameEvent<LevelSettingsInfo> OnLevelLoadComplete = new GameEvent<LevelSettingsInfo>();
	public static GameEvent<LevelSettingsInfo> OnLevelInit = new GameEvent<LevelSettingsInfo>();
	public static GameEvent<EventInfo>    OnMenuLoadComplete = new GameEvent<EventInfo>();

	public static GameEvent<PlayerInfo> OnPlayerSpawn = new GameEvent<PlayerInfo>();
	public static GameEvent<NetworkPlayerKillInfo> OnNetworkPlayerDeath = new GameEvent<NetworkPlayerKillInfo>();

	public static GameEvent<WeaponSystemInfo> OnWeaponSystemManualControl = new GameEvent<WeaponSystemInfo>();

	public static GameEvent<ChangeGameModeInfo> OnPreChangeGameMode = new GameEvent<ChangeGameModeInfo>();

	// оповещение о создании маркера
	public static GameEvent<MarkerEventInfo> OnRegisterMarker = new GameEvent<MarkerEventInfo>();
	// оповещение об удалении маркера
	public static GameEvent<MarkerEventInfo> OnUnregisterMarker = new GameEvent<MarkerEventInfo>();

	public static GameEvent<WaveInfo> OnWaveBeforeStart = new GameEvent<WaveInfo>();
	public static GameEvent<WaveInfo> OnWaveStart = new GameEvent<WaveInfo>();
	public static GameEvent<WaveInfo> OnWaveEnd   = new GameEvent<WaveInfo>();

	//--MENU-SPECIFIC--
	public static GameEvent<PurchaseInfo> OnStoreProductPurchased = new GameEvent<PurchaseInfo>();
	public static GameEvent<EventInfo> OnPlayerFundsChanged = new GameEvent<EventInfo>();
	public static GameEvent<WeaponPackEventInfo> OnWeaponPackBuyed = new GameEvent<WeaponPackEventInfo>();
	// Оповещение о завершении подготовки атаки
	public static GameEvent<AckFinishEvent> OnAckFinish = new GameEvent<AckFinishEvent>();
	//Оповещение о изменении имени игрока
	public static GameEvent<EventInfo> OnPlayerNameChanged = new GameEvent<EventInfo>();
	// Оповещение о смене сборки можно повесить вообщем
	public static GameEvent<EventInfo> OnItemsChanged = new GameEvent<EventInfo>();
	//Оповещения о прогрессе обновления загрузки
	public static GameEvent<LoadingProgressEventInfo> OnLoadingProgressChanged = new GameEvent<LoadingProgressEventInfo>();
	public static GameEvent<BuySlotProgressEventInfo> OnBuySlot = new GameEvent<BuySlotProgressEventInfo>();
	public static GameEvent<EventInfo> OnBuyNewWeaponSlot = new GameEvent<EventInfo>();
	//Оповещения о выдачи награды за ежедневный логин
	public static GameEvent<EventInfo> OnDailyRewardGet = new GameEvent<EventInfo>();
	//Оповещения о получении уровня
	public static GameEvent<LevelUpInfo> OnLevelUp = new GameEvent<LevelUpInfo>();
	//Оповещения о тратах энергии
	public static GameEvent<SpendEnergyEventInfo> OnSpendEnergy = new GameEvent<SpendEnergyEventInfo>();
	//Оповещения о выполнении ачивки
	public static GameEvent<AchievementUpdateEventInfo> OnAchievementUpdate = new GameEvent<AchievementUpdateEventInfo>();


	/// <summary>
	/// One shared payload for events that carry no data. Invoke overwrites its EventID on every
	/// send, so after ItemsChanged and then MenuLoadComplete it holds OnMenuLoadComplete's ID. A
	/// handler should read EventID during its callback rather than keep this object.
	/// </summary>
	public static EventInfo ZeroInfo = new EventInfo();

	#region CLASSES


	/// <summary>
	/// Base payload; GameEvent&lt;T&gt; requires T to derive from it. Invoke replaces EventID with
	/// the sending event's ID, so a value given to the constructor lasts only until the object is
	/// sent.
	/// </summary>
	public class EventInfo
	{
		public uint EventID;

		public EventInfo() { EventID = 0; }
		public EventInfo(uint EventID)
		{ this.EventID = EventID; }
	}

	/// <summary>
	/// The packet setter is private, so once built the payload keeps the packet it was given.
	/// </summary>
	public class NetworkPacketInfo : EventInfo
	{
		public NetworkPacketInfo(NetClient.Packets.BasePacketType packet)
		{
			Packet = packet;
		}

		public NetClient.Packets.BasePacketType Packet { get; private set; }
	}

	public class ChangeGameModeInfo : EventInfo
	{
		public ChangeGameModeInfo(GameMode from, GameMode to)
		{
			From = from;
			To = to;
		}

		public GameMode From { get; private set; }
		public GameMode To { get; private set; }
	}

	/// <summary>
	/// Read-only for handlers, since every setter is private. The constructor takes the initiator
	/// last and the victim group before the damager group, unlike the property order, so check the
	/// arguments by name when calling it.
	/// </summary>
	public class DamageInfo : EventInfo
	{
		public DamageInfo(int damage, GameObject damagebleObject, CharacterGroup victimGroup,
			CharacterGroup damagerGroup, Vector3 firePoint, BodyPart bodyPart, Vector3 hitPoint,
			DamageType damageType, BaseCharacterController initiator)
		{
			Damage = damage;
			DamagebleObject = damagebleObject;
			VictimGroup = victimGroup;
			Initiator = initiator;
			DamagerGroup = damagerGroup;
			FirePoint = firePoint;
			BodyPart = bodyPart;
			HitPoint = hitPoint;
			DamageType = damageType;
		}

		public BaseCharacterController Initiator { get; private set; }

		public CharacterGroup DamagerGroup { get; private set; }

		public CharacterGroup VictimGroup { get; private set; }

		public GameObject DamagebleObject { get; private set; }

		public int Damage { get; private set; }

		public Vector3 FirePoint { get; private set; }

		public BodyPart BodyPart { get; private set; }

		public Vector3 HitPoint { get; private set; }

		public DamageType DamageType { get; private set; }
	}

	/// <summary>
	/// Length is passed through unchanged from BattleBonusAdd. BattleBonusRemove always sends 0
	/// with a null ActiveLink, leaving Settings as the only field that names the bonus.
	/// </summary>
	public class BattleBonusInfo : EventInfo
	{
		public BonusNodeSettings Settings;
		public float Length;
		public BonusActive ActiveLink;
		public BattleBonusInfo(BonusNodeSettings Settings, float Length, BonusActive ActiveLink = null)
		{
			this.Settings = Settings;
			this.Length = Length;
			this.ActiveLink = ActiveLink;
		}
	}

	public class DebugMonitorInfo : EventInfo
	{
		public DebugMonitor Monitor;
		public DebugMonitorInfo(DebugMonitor Monitor)
		{this.Monitor = Monitor;}
	}

	public class EnemyInfo : EventInfo
	{
		public AICharacterController Enemy;
		public EnemyInfo(AICharacterController Enemy)
		{ this.Enemy = Enemy; }
	}

	public class PlayerInfo : EventInfo
	{
		public MainCharacterController Player;
		public PlayerInfo(MainCharacterController Player)
		{ this.Player = Player; }
	}

	public class NetworkPlayerKillInfo : EventInfo
	{
        public BaseCharacterController Killer;
        public BaseCharacterController Victim;
        public ArmorySlot Slot;
        public bool IsHeadshot;

		public NetworkPlayerKillInfo(BaseCharacterController killer, BaseCharacterController victim, ArmorySlot slot, bool isHeadshot)
		{
		    Killer = killer;
		    Victim = victim;
		    Slot = slot;
		    IsHeadshot = isHeadshot;
		}
	}

	public class WeaponSystemInfo : EventInfo
	{
		public BaseWeaponSystem WeaponSystem;
        public WeaponSystemInfo(BaseWeaponSystem weaponSystem)
		{ WeaponSystem = weaponSystem; }
	}

	public class LandingCapsuleInfo : EventInfo
	{
		public LandingCapsule Capsule;
		public LandingCapsuleInfo(LandingCapsule Capsule)
		{ this.Capsule = Capsule; }
	}

	public class WaveInfo : EventInfo
	{
		public LevelWave Wave;
		public WaveInfo(LevelWave Wave)
		{ this.Wave = Wave; }
	}

	public class ExploInfo : EventInfo
	{
		public bool HugeExplo;
		public ExploInfo(bool HugeExplo)
		{ this.HugeExplo = HugeExplo; }
	}

	public class LevelSettingsInfo : EventInfo
	{
		public LevelSettingsInfo(LevelSettings settings) { Settings = settings; }
		public LevelSettings Settings;
	}

	public class LevelInfo : EventInfo
	{
		public string Name;
		public LevelInfo(string Name)
		{ this.Name = Name; }
	}

	/// <summary>
	/// The constructor takes the current statistics before the delta statistics. Both are
	/// LevelStatistics, so swapped arguments still compile and land in the wrong fields.
	/// </summary>
	public class RewardInfo : EventInfo
	{
		public string Name;

		public bool Completed;
		public LevelStatistics DeltaLevelStats;
		public PlayerLevelReward DeltaReward;
		public LevelStatistics CurrentLevelStatistics;
		public float TauntLength;
		public RewardInfo(string Name, bool Completed, LevelStatistics currentLevelStatistics,
			LevelStatistics DeltaLevelStats, PlayerLevelReward DeltaReward, float TauntLength)
		{
			this.Name = Name;
			this.Completed = Completed;
			this.DeltaLevelStats = DeltaLevelStats;
			this.DeltaReward = DeltaReward;
			this.TauntLength = TauntLength;
			CurrentLevelStatistics = currentLevelStatistics;
		}
	}

	/// <summary>
	/// Data holds one of two shapes, and each subclass sets its DataType in its constructor. A
	/// handler can therefore switch on Data.DataType and cast: HEALTH_INFO means HealthInfoDataType
	/// and MOVE_INFO means MovementInfoDataType. Neither subclass uses NONE, the field's default.
	/// </summary>
	public class CharacterActionInfo: EventInfo
	{
		public BaseCharacterController Character;

		public InfoDataType Data;

		public CharacterActionInfo(BaseCharacterController character, InfoDataType data)
		{
			Character = character;
			Data = data;
		}

		public enum DataType
		{
			NONE,
			MOVE_INFO,
			HEALTH_INFO
		}

		/// <summary>
		/// Abstract, so a Data value is always some subclass. DataType is a public field and stays
		/// writable after construction.
		/// </summary>
		public abstract class InfoDataType
		{
			public DataType DataType;
		}

		public class MovementInfoDataType : InfoDataType
		{
			public MovementInfoDataType(WayPoint moveFrom, WayPoint moveTo)
			{
				DataType = DataType.MOVE_INFO;
				MoveFrom = moveFrom;
				MoveTo = moveTo;
			}

			public WayPoint MoveFrom;
			public WayPoint MoveTo;
		}

		public class HealthInfoDataType : InfoDataType
		{
			public HealthInfoDataType(int health)
			{
				DataType = DataType.HEALTH_INFO;
				Health = health;
			}

			public int Health;
		}
	}

	public class HazardActionInfo : EventInfo
	{
	    public HazardActionInfo(HazardType hazardType, float timeLeft)
	    {
	        HazardType = hazardType;
	        TimeLeft = timeLeft;
        }

	    /// <summary>
	    /// A null warning gives HazardType NONE and TimeLeft 0 rather than throwing. Otherwise
	    /// TimeLeft copies the warning's Duration.
	    /// </summary>
	    public HazardActionInfo(HazardWarningSystem.HazardWarning hazardWarning)
	    {

            if (hazardWarning == null)
	        {
	            // global:: is required because inside this class HazardType names the property,
	            // not the enum.
	            HazardType = global::HazardType.NONE;
	            TimeLeft = 0;

	        }
	        else
	        {
	            HazardType = hazardWarning.HazardType;
	            TimeLeft = hazardWarning.Duration;
	        }
        }

	    public HazardType HazardType { get; private set; }

	    public float TimeLeft { get; private set; }      

	    
	}

	public class MarkerEventInfo : EventInfo
	{
		public MarkerEventInfo(IMarkerComponent marker) { MarkerComponent = marker; }
		public IMarkerComponent MarkerComponent { get; private set; }
	}

	#region ---MENU---

	public class CameraOverrideEventInfo : EventInfo
	{
		public CameraOverrideEventInfo(bool isOvveride) { IsOvveride = isOvveride; }
		public bool IsOvveride { get; private set; }
	}

	public class AckFinishEvent : EventInfo
	{
		public AckFinishEvent(Transform ack) { Ack = ack; }
		public Transform Ack;
	}


	/// <summary>
	/// Built empty. The sender fills in ProductId and Success afterwards, so until then they are
	/// null and false.
	/// </summary>
	public class PurchaseInfo : EventInfo
	{
	    public string ProductId;
	    public bool Success;

	    public PurchaseInfo()
	    {
            
	    }
	}

	public class WeaponPackEventInfo : EventInfo
	{
		/// <summary>
		/// Values are explicit, so reordering members keeps their numbers. UNKNOWN_ERROR is the
		/// only negative one.
		/// </summary>
		public enum ActionType
		{
			UNKNOWN_ERROR = -1,
			NORMAL_UNLOCKED = 0,
			NORMAL_ENHANCED = 1,
			BLUEPRINT_UNLOCKED = 2,
			BLUEPRINT_ACCOMULATED = 3,
			BLUEPRINT_FINISHED = 4,
			BLUEPRINT_ENHANCED = 5
		}
		public ActionType Action;
		public ArmorySlotWeapon WeaponSlot;

		public WeaponPackEventInfo(ArmorySlotWeapon weapon, ActionType action)
		{
			WeaponSlot = weapon;
			Action = action;
		}
	}

    public class LoadingProgressEventInfo : EventInfo
    {
        /// <summary>
        /// Stored as given; no range is enforced here.
        /// </summary>
        public float Progress;

        public LoadingProgressEventInfo(float progress)
        {
            Progress = progress;
        }
    }

	public class BuySlotProgressEventInfo : EventInfo
	{
		public ArmorySlot Slot;

		public BuySlotProgressEventInfo(ArmorySlot slot)
		{
			Slot = slot;
		}
	}


	public class LevelUpInfo : EventInfo
	{
		public PlayerLevelReward Reward;

		public LevelUpInfo(PlayerLevelReward reward)
		{
			Reward = reward;
		}
	}

	public class SpendEnergyEventInfo : EventInfo
	{
		public ShopSlotPricePair PricePair;

		public SpendEnergyEventInfo(ShopSlotPricePair pricePair)
		{
			PricePair = pricePair;
		}
	}

	public class AchievementUpdateEventInfo : EventInfo
	{
		public NetClient.Packets.MasterServer.NSAchievementUpdate AchievementUpdate;

		public AchievementUpdateEventInfo(NetClient.Packets.MasterServer.NSAchievementUpdate achievementUpdate)
		{
			AchievementUpdate = achievementUpdate;
		}
	}

	#endregion
	#endregion

	#region INVOKERS



	/// <summary>
	/// The registering GameEvent constructor calls this right after assigning a fresh ID. When the
	/// ID is at or past the end, the array is replaced by one requested at twice the length, and an
	/// error is logged as a hint to raise the starting size. For example, with 40 slots, ID 40
	/// grows it to 80 before being stored. A second event with an ID already in use replaces the
	/// first in its slot.
	/// </summary>
	public static void RegisterEvent(IGameEvent Event)
	{
		var _id = Event.GetID();
		if(_id>=EventsList.Length)
		{
			EventsList = EventsList.Resize(EventsList.Length*2);
			UnityEngine.Debug.LogError("GameEvents rescaled, change basic size");
		}
		EventsList[_id] = Event;
	}

	/// <summary>
	/// Hands LifeTime to the CleanUp of the events stored in EventsList, which drops subscribers
	/// whose flags share any bit with it. Handlers added with the + operator carry
	/// GameEventFlag.Battle, so CleanUp(GameEventFlag.Battle) removes them. Events built with a
	/// custom ID are reached only if something registers them.
	/// </summary>
	public static void CleanUp(GameEventFlag LifeTime)
	{
		EventsList.ForEachNotNull(e => e.CleanUp(LifeTime));
	}

	public static void BattleBonusRemove(BonusNodeSettings s)
	{
		OnBattleBonusRemove.Invoke(new BattleBonusInfo(s, 0));
	}

	public static void BattleBonusAdd(BonusNodeSettings s, float length, BonusActive activeLink = null)
	{
		OnBattleBonusAdd.Invoke(new BattleBonusInfo(s, length, activeLink));
	}

	/// <summary>
	/// Forwarding invokers like this one pass the caller's payload through unchanged except for
	/// EventID, which Invoke overwrites.
	/// </summary>
	public static void CapsuleLanding(LandingCapsuleInfo e)
	{ 
		OnCapsuleLanding.Invoke(e); 
	}

	public static void CharacterAction(CharacterActionInfo e)
	{
		OnCharacterAction.Invoke(e);
	}

	/// <summary>
	/// Invokers that take plain values build a new payload on every call.
	/// </summary>
	public static void DebugOutput(DebugMonitor m) { OnDebugOutput.Invoke(new DebugMonitorInfo(m)); }

	public static void Explosion(bool isHugeExplo) { OnExplosion.Invoke(new ExploInfo(isHugeExplo)); }

	/**
	 * @brief Оповещение о смерти вражеского юнита (для многопользовательских режимов)
	 * @param e - тестируемый юнит
	 */
	public static void EnemyKill(EnemyInfo e) { OnEnemyKill.Invoke(e); }

	/**
	 * @brief Оповещение о рождении вражеского юнита (для многопользовательских режимов)
	 * @param e - тестируемый юнит
	 */
	public static void EnemySpawn(EnemyInfo e) { OnEnemySpawn.Invoke(e); }

	public static void HazardWarning(HazardActionInfo e) { OnHazardWarning.Invoke(e); }
	/// <summary>
	/// Raises BattleController.LevelStats.ShootsInTarget only when the player group did the damage
	/// and the type is BULLET. A player hit of another type, or an enemy bullet, leaves it
	/// unchanged. The count is raised before Invoke, so OnHitObject handlers already see the new
	/// value.
	/// </summary>
	public static void HitObject(DamageInfo e)
	{
		if (e.DamagerGroup == CharacterGroup.Player)
		{
			if (e.DamageType == DamageType.BULLET)
				BattleController.LevelStats.ShootsInTarget++;
		}

		OnHitObject.Invoke(e);
	}
	/// <summary>
	/// No-argument invokers send the shared ZeroInfo instead of allocating, so these events carry
	/// nothing but their ID.
	/// </summary>
	public static void ItemsChanged() { OnItemsChanged.Invoke(ZeroInfo); }

	public static void LevelComplete(LevelInfo e) { OnLevelComplete.Invoke(e); }

	/**
	 * @brief Оповещение об удаление аддитивщины-уровня
	 */
	public static void LevelCleanUp() { OnLevelCleanUp.Invoke(ZeroInfo); }

	public static void LevelReward(RewardInfo e) { OnLevelReward.Invoke(e); }
	/// <summary>
	/// Load completion and initialization are separate channels with the same payload type. Each
	/// call wraps the settings in a new LevelSettingsInfo.
	/// </summary>
	public static void LevelLoadComplete(LevelSettings levelSettings) { OnLevelLoadComplete.Invoke(new LevelSettingsInfo(levelSettings)); }
	public static void LevelInit(LevelSettings levelSettings) { OnLevelInit.Invoke(new LevelSettingsInfo(levelSettings)); }
	public static void MenuLoadComplete() { OnMenuLoadComplete.Invoke(ZeroInfo); }

	/// <summary>
	/// Arguments go into a new NetworkPlayerKillInfo in the same order, killer before victim.
	/// </summary>
	public static void NetworkPlayerDeath(BaseCharacterController killer, BaseCharacterController victim, ArmorySlot slot, bool isHeadshot)
	{ OnNetworkPlayerDeath.Invoke(new NetworkPlayerKillInfo(killer, victim, slot, isHeadshot)); }
	public static void PlayerSpawn(MainCharacterController player) { OnPlayerSpawn.Invoke(new PlayerInfo(player)); }

	public static void WeaponSystemManualControl(BaseWeaponSystem weaponSystem)
	{ OnWeaponSystemManualControl.Invoke(new WeaponSystemInfo(weaponSystem)); }

	/// <summary>
	/// Only sends the from and to modes; nothing here changes the current mode.
	/// </summary>
	public static void PreChangeGameMode(GameMode from, GameMode to)
	{ OnPreChangeGameMode.Invoke(new ChangeGameModeInfo(from, to)); }

	public static void WaveBeforeStart(WaveInfo e) { OnWaveBeforeStart.Invoke(e); }
	public static void WaveStart(WaveInfo e) { OnWaveStart.Invoke(e); }
	public static void WaveEnd(WaveInfo e) { OnWaveEnd.Invoke(e); }

	public static void PlayerFundsChanged() { OnPlayerFundsChanged.Invoke(ZeroInfo); }

	public static void StoreProductPurchased(PurchaseInfo purchaseInfo) { OnStoreProductPurchased.Invoke(purchaseInfo); }

	public static void WeaponPackBuyed(WeaponPackEventInfo e) { OnWeaponPackBuyed.Invoke(e); }

	public static void RegisterMarker(MarkerEventInfo e) { OnRegisterMarker.Invoke(e); }
	public static void UnregisterMarker(MarkerEventInfo e) { OnUnregisterMarker.Invoke(e); }

	/**
	 * @brief Оповещение о завершении подготовки атаки
	 * @param e
	 */
	public static void AckFinish(AckFinishEvent e) { OnAckFinish.Invoke(e); }
	public static void PlayerNameChanged() { OnPlayerNameChanged.Invoke(ZeroInfo); }

	/// <summary>
	/// A new payload is built for each progress report. The value goes through unchanged, so its
	/// scale is set by the caller.
	/// </summary>
	public static void LoadingProgressChanged(float progress) { OnLoadingProgressChanged.Invoke(new LoadingProgressEventInfo(progress)); }

	public static void BuySlot(ArmorySlot slot) { OnBuySlot.Invoke(new BuySlotProgressEventInfo(slot)); }

	public static void BuyNewWeaponSlot() { OnBuyNewWeaponSlot.Invoke(ZeroInfo); }

	public static void DailyRewardGet() { OnDailyRewardGet.Invoke(ZeroInfo); }

	public static void LevelUp(PlayerLevelReward reward) { OnLevelUp.Invoke(new LevelUpInfo(reward)); }

	public static void SpendEnergy(ShopSlotPricePair pricePair) { OnSpendEnergy.Invoke(new SpendEnergyEventInfo(pricePair)); }
	public static void AchievementUpdate(NetClient.Packets.MasterServer.NSAchievementUpdate achievementUpdate) { OnAchievementUpdate.Invoke(new AchievementUpdateEventInfo(achievementUpdate)); }

	#endregion
}
