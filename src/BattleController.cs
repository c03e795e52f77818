/*
 * Runs one battle level and connects it to the HUD. Initialize sets up objectives, the mission
 * timer, object pools and the spawn and wave controllers. Update then advances bonuses,
 * objectives, spawn sequences and waves, and finishes the level once the waves report Finished.
 * The objective controller calls back into MainTaskComplete, which resolves the battle once per
 * run: it decides success, computes stats and rewards, saves state, and raises the reward event
 * locally or after a server reply. CreatePlayer, or NetworkCreatePlayer, must run after its
 * matching initializer, because both read the stored level settings to place the player and wire
 * its callbacks to the public Action fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ArrayExtension;
using Gui;
using Gui.Panels;
using Object = UnityEngine.Object;

using System.Linq;
using NetClient.Core;

/// <summary>
/// Both initializers call the inherited Initialize only after pools and controllers exist, so
/// BaseController setup sees a prepared battle.
/// </summary>
[Serializable]
public class BattleController : BaseController {
	/// <summary>
	/// BonusController is initialized in Initialize and updated on each Update outside DeathMatch;
	/// ForceFinishLevel cancels every bonus it holds.
	/// </summary>
	public BonusController BonusController;

	/// <summary>
	/// RageController gets the scene's materials and colour correction values at Initialize; Update
	/// drives its rage factor during a rampage blend.
	/// </summary>
	public RageController RageController;
	/// <summary>
	/// _rampage is the target rampage state; _rampageTrigger is false while a blend still needs its
	/// final exact value applied by Update.
	/// </summary>
	private bool _rampageTrigger, _rampage;
	/// <summary>
	/// Time.time at which the current rampage blend ends, set to now plus RageEffectBlendTime
	/// whenever the player's rampage state changes.
	/// </summary>
	private float _rampageBlendEndTime;

	public ImpactEffectsManager ImpactEffectsSettings = new ImpactEffectsManager();
	public BulletTrailManager BulletTrailManager = new BulletTrailManager();
	
	/// <summary>
	/// Filled by CreatePools from the Enemies pool name and handed to the spawn controller, so
	/// CreatePools must run before the spawn controller is initialized.
	/// </summary>
	private PathologicalGames.SpawnPool m_EnemyPool;

	private LevelSettings m_LevelSettings;
	private WaveController m_WaveController = new WaveController();
	private SpawnSequenceController m_SpawnController = new SpawnSequenceController();

	/// <summary>
	/// Neighbouring covers found by EndMoveHandler and swapped by MoveToNewCover; null means the
	/// player cannot move in that direction.
	/// </summary>
	private PlayerCover LeftCover;
	private PlayerCover RightCover;

	/// <summary>
	/// The player callbacks call these fields without a null check, so a listener must be assigned
	/// to each one the player can raise before that event fires.
	/// </summary>
	public Action< float > SetErrorAngleAction;
	public Action< Color > SetCrosshairColorAction;
	public Action<bool, bool> EndMoveAction;
	public Action PlayerDeadAction;
	public Action< float > ReloadStartAction;
	public Action ReloadEndAction;
	public Action< int, int, bool > SetAmmoAction;
	public Action< WeaponInfoContainer, WeaponInfoContainer > SetWeaponsAction;
	public Action<bool> SetActiveCoverButtonAction;
	public Action< IMarkerComponent > SetHealthBarAction;
	public Action< int, int > SetPlayerHeathAction;
	public Action< int, int > SetPlayerArmorAction;
	public Action< InventoryObject[] > UpdatePlayerInventoryAction;
	public Action< float > ChangeFuryAction;
	public Action< bool > RampageAction;
	public Action< bool > SetActiveSniperScopeAction;
	public Action< int > ChangeScoreAction;

	/// <summary>
	/// Static, so static helpers such as IsBonusFeedTime can reach them; each Initialize clears
	/// LevelStats and Objectives for the new battle.
	/// </summary>
	public static LevelStatistics LevelStats = new LevelStatistics();
	public static ObjectiveController Objectives = new ObjectiveController();
	public static PlayerLevelReward ChallengeUnappliedReward = new PlayerLevelReward();

	/// <summary>
	/// Stops MainTaskComplete from resolving results twice in one battle; both initializers reset
	/// it to false.
	/// </summary>
	private bool m_MissionResultsResolved = false;
	public LevelSettings LevelSettings {
		get { return m_LevelSettings; }
	}

	public SpawnSequenceController SpawnSequenceController {
		get { return m_SpawnController; }
	}

	public ActionStatus LevelStatus {
		get { return m_WaveController.LevelStatus; }
	}

	/// <summary>
	/// Set by both initializers; ForceFinishLevel does nothing while it is still null.
	/// </summary>
	public LevelObjectDescriptor LevelObject { get; private set; }

	public WaveController WaveController {
		get { return m_WaveController; }
	}

	public int ActiveWaveIndex {
		get { return m_WaveController.ActiveWaveIndex; }
	}

	/// <summary>
	/// Reset to 0 in Initialize; nothing in this class increments it.
	/// </summary>
	public int DeathCount { get; set; }

	public enum BattleFailedType {
		
		Unknown,
		PlayerDeath,
		TimerDepleted,
		ObjectiveFail

	}
	/// <summary>
	/// MainTaskComplete assigns this in a fixed order, so the last matching cause wins: PlayerDeath
	/// over TimerDepleted over ObjectiveFail. Only Initialize resets it to Unknown.
	/// </summary>
	public BattleFailedType LastBattleFailedType = BattleFailedType.Unknown;

	public enum PlayerDeathReason {
		
		Unknown,
		RegularShot,
		SniperShot,
		ExploDeath,
		SelfExplo

	}
	/// <summary>
	/// Reset to Unknown only by Initialize.
	/// </summary>
	public PlayerDeathReason LastPlayerDeathReason = PlayerDeathReason.Unknown;


	public MainCharacterController MainCharacterController {
		get;
		private set;
	}
	/// <summary>
	/// Sets up a single-player battle and returns true. On any exception it logs only the message
	/// and returns false, and the steps that already ran stay applied.
	/// </summary>
	public bool Initialize( LevelObjectDescriptor levelObject, LevelSettings LevelSettings )
	{
		LastBattleFailedType = BattleFailedType.Unknown;
		LastPlayerDeathReason = PlayerDeathReason.Unknown;
		try
		{
			MainController.GameStates.Runtime.BattleStart();

			m_LevelSettings = LevelSettings;

			LevelItemGiver.LevelUnappliedReward.Clear();
			m_MissionResultsResolved = false;

			// In Challenge mode each call adds another pair of handlers to GameEvents.
			InitializeScoreCounter();
			
			LevelObject = levelObject;
			int objectivesCount = LevelObject.Objectives.IsEmpty() ? 0 : LevelObject.Objectives.Length;
			LevelObjectiveDescriptor objective;
			// Starts at MaxValue so that the first timed main objective sets the limit. With timed
			// main objectives of 120 and 90 seconds and a 60-second side objective, the result is
			// 90.
			float missionTime = float.MaxValue;
			Objectives.Clear();
			Objectives.Pause();
			LevelStats.Clear( objectivesCount );
			// The callback is assigned before objectives are spawned, so a spawned objective can
			// report completion right away.
			Objectives.OnCheckMissionComplete = MainTaskComplete;
			if( objectivesCount > 0 ) {
				for( int i = 0; i < objectivesCount; ++i ) {
					objective = LevelObject.Objectives[ i ];
					Objectives.SpawnObjective( i, objective.IsMain, objective );
					// The Epsilon test skips main objectives with a zero or negative time, which
					// therefore add no limit.
					if( objective.IsMain && objective.TimeToComplete > float.Epsilon )
						missionTime = Mathf.Min( missionTime, objective.TimeToComplete );
				}
			}
			
			// Outside Challenge, an extra main objective goes at index objectivesCount, one past
			// the level's own objectives, so the two never share an index.
			if( MainController.GameMode != GameMode.Challenge )
				Objectives.SpawnObjective( objectivesCount, true, Time.time + 300 );
			// When no main objective had a time limit, missionTime is still MaxValue and the timer
			// falls back to 300 seconds.
			Objectives.SetMissionTime( missionTime < float.MaxValue ? missionTime : 5 * 60 );
			
			// Pools come first because the spawn controller takes m_EnemyPool. The wave controller
			// follows the spawn controller because it is given that controller.
			CreatePools();
			base.Initialize();
			BonusController.Initialize();
			BulletTrailManager.Initialize();
			m_SpawnController.Initialize( m_EnemyPool );
			m_WaveController.Initialize( m_LevelSettings.Waves, m_SpawnController );
			// Wave index -1 launches the sequences whose AutoLaunch is 0: those of the level start.
			m_SpawnController.LaunchAutoSequences( -1 );
			m_SpawnController.LaunchAutoAllySequences( -1 );

			FindObjectsOfType< UndockVehicleSystem >().ForEach( uvs => uvs.Initialize() );
			FindObjectsOfType< LevelItemGiver >().ForEach( lig => lig.SelectRandomNode() );

			// SelectMany passes every shared material of every MeshRenderer in the scene; a
			// material used by several renderers appears once for each renderer.
			RageController.RegisterMaterials
			(
				FindObjectsOfType< MeshRenderer >().SelectMany( meshRenderer => meshRenderer.sharedMaterials ).ToArray()
			);


			CustomColorCorrection postCC = FindObjectOfType< CustomColorCorrection >();
			// The 1.0 defaults are used when the scene has no enabled CustomColorCorrection.
			float saturate = 1;
			float rFactor = 1;
			float gFactor = 1;
			float bFactor = 1;
			
			if( postCC != null && postCC.Enable ) {
				saturate = postCC.Saturate;
				rFactor = postCC.RFactor;
				gFactor = postCC.GFactor;
				bFactor = postCC.BFactor;
			}

			RageController.SetColorCorrectionProperty( saturate, rFactor, gFactor, bFactor );

			_rampage = false;
			// Setting the trigger to true means no blend is pending, so Update leaves the rage
			// factor alone until RampageAction fires.
			_rampageTrigger = true;
			DeathCount = 0;
			// Called directly, so ChangeScoreAction must be assigned before Initialize; otherwise
			// the catch turns the exception into a false return. The shown score is the carried
			// challenge total plus this battle's score.
			ChangeScoreAction( MainController.GameStates.Levels.ChallengeScore + LevelStats.Scores );

			if( MainController.IsTutorialComplete() ) {
				// The mission id is looked up from the LevelObject assigned above.
				MainController.Instance.Network.Game.SendSinglePlayerMissionStart(ExtractCurrentLevelMissionId());
			}

			return true;
		}
		catch( Exception ex )
		{
			Debug.LogError( "BattleController.Initialize: " + ex.Message );
			return false;
		}
	}
	
	/// <summary>
	/// Runs as Objectives.OnCheckMissionComplete and resolves the battle outcome, stats and rewards
	/// once per battle.
	/// </summary>
	private void MainTaskComplete()
	{
		if ( m_MissionResultsResolved ) return;
		// Continues only when no main objective is pending or at least one has failed. With two
		// main objectives, one succeeded and one pending, it returns; if one has failed, it
		// continues even with another still pending.
		if ( Objectives.GetMainObjectivesCountByStatus(ObjectiveStatus.Pending) != 0 && Objectives.GetMainObjectivesCountByStatus(ObjectiveStatus.Failed) == 0 ) return;

		bool playerIsAlive = CharacterManager.Player != null && CharacterManager.Player.CharacteristicsController.CurrentHp > 0;
		
		// Final resolvers overwrite objective statuses before anything reads them.
		Objectives.Objectives.ForEach( obj => 
		{
			if ( obj.FinalResultResolver != null )
				obj.Status = obj.FinalResultResolver( obj );
		});
		
		// While waves are still active, this stops spawning and forces the level to finish, then
		// returns without resolving. ForceFinishLevel sets LevelStatus to NotActive, so a later
		// call gets past this check.
		if ( m_WaveController.LevelStatus != ActionStatus.NotActive ) 
		{
			m_SpawnController.ForceStop();
			ForceFinishLevel ();
			return;
		}

		RuntimeStates runtime = MainController.GameStates.Runtime;

		BattlePersonInfoController battlePersonInfoController = GuiController.Instance.GetPanel< HudPanel >().BattlePersonInfoController;

		LevelStatistics DeltaStats = new LevelStatistics();
		PlayerLevelReward DeltaReward = new PlayerLevelReward();
		List< RewardItem > gotItems = new List< RewardItem >();


		bool mainTaskSucceded = false;
		StatePlayer playerState = MainController.GameStates.Player;
		LevelStateInfo levelInfo = MainController.GameStates.Levels.Info ( LevelObject.LevelName );
		// Read before Completed is updated at 233, so the first-win reward below depends on the
		// state before this battle.
		bool wasCompleted = levelInfo.Completed;
		float tauntLength = 0;
		if ( (Objectives.MainObjectivesIsCompleted()) && playerIsAlive)
		{
			mainTaskSucceded = true;
			// Elapsed time: with MissionTime 300 and 75 seconds left, FinishedTime is 225.
			LevelStats.FinishedTime = Objectives.MissionTime - Objectives.MainTimer;
			
			// A Challenge win does not mark the level completed.
			levelInfo.Completed = !( MainController.GameMode == GameMode.Challenge );
			if( !LevelSettings.DisableWinAnimation ) {
				tauntLength = PlayTauntPlayer();
			}
			// Keeps the winning player from dying during the taunt and results.
			CharacterManager.Player.CharacteristicsController.SetInvuriable( InvuriableStateType.DEATH_PROTECTED );

			runtime.LoosesInRow = 0;
			if( MainController.GameMode == GameMode.Challenge ) {
				CharacteristicsController characteristics = CharacterManager.Player.CharacteristicsController;
				// Stored as ratios that CreatePlayer passes to InitiateHealth in the next
				// Challenge battle; 60 of 100 HP is saved as 0.6.
				MainController.GameStates.Levels.ChallengeHeroHealth = (float)characteristics.CurrentHp / (float)characteristics.GetMaxHp();
				MainController.GameStates.Levels.ChallengeHeroArmor = (float)characteristics.CurrentArmor / (float)characteristics.GetMaxArmor();
			}
		}
		else
		{
			LastBattleFailedType = BattleFailedType.ObjectiveFail;
			
			// The loss streak counts only failed RegularBattle runs; a win resets it to 0.
			runtime.RegularBattlePlayedAndLoose = MainController.GameMode == GameMode.RegularBattle;
			if( runtime.RegularBattlePlayedAndLoose ) {
				runtime.LoosesInRow++;
			}
		}

		if( Objectives.MainTimer <= 0 ) {
			LastBattleFailedType = BattleFailedType.TimerDepleted;
		}

		if ( !playerIsAlive ) {
			LastBattleFailedType = BattleFailedType.PlayerDeath;
		}

		runtime.BattleUsedAllies = battlePersonInfoController.Count() > 0;
		// Both flags use elapsed mission time, MissionTime minus MainTimer, in seconds.
		runtime.PlayerDeathIn30Sec = !playerIsAlive && (Objectives.MissionTime - Objectives.MainTimer) < 30f;
		runtime.PlayerDeathAfter120Sec = !playerIsAlive && (Objectives.MissionTime - Objectives.MainTimer) > 120f;
		// The streak grows only when allies took part and every one of them is dead; any other
		// battle resets it.
		if( runtime.BattleUsedAllies && battlePersonInfoController.Count() == battlePersonInfoController.DeadCount() ) {
			runtime.AllAlliesDeadBattlesInRow++;
		} else {
			runtime.AllAlliesDeadBattlesInRow = 0;
		}

		ObjectiveController.Status = mainTaskSucceded ? ObjectiveStatus.Succeeded : ObjectiveStatus.Failed;

		// Has one flag per spawned objective, including the extra one added outside Challenge. A
		// flag is true only when that objective succeeded and the mission was won.
		LevelStats.FinishedObjectives = new bool[ Objectives.Objectives.GetLength() ];
		if( LevelStats.FinishedObjectives.IsNonEmpty() ) {
			for( int i = 0; i < LevelStats.FinishedObjectives.Length; ++i ) {
				LevelStats.FinishedObjectives[ i ] = ( Objectives.Objectives[ i ].Status == ObjectiveStatus.Succeeded ) && mainTaskSucceded;
			}
		}

		if ( mainTaskSucceded ) {
			// A win always grants the fixed reward plus whatever LevelItemGiver collected;
			// OnceWinReward is added only on the first completion.
			DeltaReward.Add(LevelObject.FixedReward);
			LevelObject.FixedReward.AddItemsTo( gotItems );
			DeltaReward.Add(LevelItemGiver.LevelUnappliedReward);
			
			if ( !wasCompleted ) {
				DeltaReward.Add(LevelObject.OnceWinReward);
				LevelObject.OnceWinReward.AddItemsTo( gotItems );
			}
		}

		// The delta is taken before Absorb at 305, so it compares this run with the stats stored
		// earlier.
		DeltaStats = levelInfo.Stats.GetDelta ( LevelStats );

		// Loops over the level's own objectives only, so the extra objective has no reward entry.
		// Only objectives whose delta flag is newly set pay their reward.
		if ( mainTaskSucceded && LevelObject.Objectives.IsNonEmpty() ) {
			for( int i = 0; i < LevelObject.Objectives.Length; i++ ) {
				if( DeltaStats.FinishedObjectives[ i ] ) {
					DeltaReward.Add( LevelObject.Objectives[ i ].Reward );
				}
			}
		}
		
		DeltaReward.AssignItems( gotItems );
		// Recorded from the local DeltaReward, before any server currency is read into it.
		LevelStats.CoinsRecived = DeltaReward[ ArmoryPriceType.GOLD ];
		MainController.GameStates.Levels.Info( LevelObject.LevelName ).Stats.Absorb( LevelStats );
		// State is saved before any network exchange, so the cached stats don't wait on the server
		// reply.
		MainController.GameStates.SaveStates("cache.dat");

		if (mainTaskSucceded) {
			NetStat.Bonus("Diamonds", DeltaReward[ArmoryPriceType.DIAMONDS], 0, BonusSource.BattleReward);
			NetStat.Bonus("Gold", DeltaReward[ArmoryPriceType.GOLD], 0, BonusSource.BattleReward);
			NetStat.Bonus("Energy", DeltaReward[ArmoryPriceType.ENERGY_PVE], 0, BonusSource.BattleReward);
		}
		NetStat.LevelEnd ( mainTaskSucceded );

		// Set only after saving; every earlier return leaves the battle unresolved.
		m_MissionResultsResolved = true;
		GameEvents.ItemsChanged();


		// Once the tutorial is complete, results go to the server; before that, the reward is
		// applied locally in the else branch.
		if( MainController.IsTutorialComplete() ) {

			// Used to shorten the taunt by the wait time. A 3.5-second taunt with a reply after
			// 1.2 seconds leaves 2.3; a 5-second wait leaves 0.
			float packetSentTime = Time.unscaledTime;
			
			MainController.Instance.Network.Game.SendSinglePlayerMissionEnd( ExtractCurrentLevelMissionId(), mainTaskSucceded, playerIsAlive, LevelStats );
			if (mainTaskSucceded) {
				uint SID = 0;
				// SID holds the subscription; the handler sets it to 0 so the timeout below knows
				// the reply has arrived.
				SID = NetClient.Handlers.BattleRewardHandler.OnReceive.Subscribe(GameEventFlag.BattleOneCall, p => {
					SID = 0;
					tauntLength -= Time.unscaledTime - packetSentTime;
					if (tauntLength < 0) {
						tauntLength = 0;
					}
					var responsePacket = p.Packet as NetClient.Packets.MasterServer.NSBattleReward;
					// The server's currency values are read into DeltaReward, and only then are
					// funds credited.
					DeltaReward.ReadFrom(responsePacket.Currency);
					playerState.Funds.AddReward(DeltaReward);
					GameEvents.PlayerFundsChanged();
					GameEvents.LevelReward( new GameEvents.RewardInfo( LevelObject.LevelName, mainTaskSucceded, LevelStats, DeltaStats, DeltaReward, tauntLength ) );
				});

				// If no reply arrives within 10 unscaled seconds, this unsubscribes and raises
				// LevelReward with the local reward; funds are not credited on this path.
				GameScheduler.RegisterEvent(GameSchedulerType.Unscaled, 10, () => {
					if (SID != 0) {
						NetClient.Handlers.BattleRewardHandler.OnReceive.Unsubscribe(SID);
						GameEvents.LevelReward( new GameEvents.RewardInfo( LevelObject.LevelName, mainTaskSucceded, LevelStats, DeltaStats, DeltaReward, tauntLength ) );
					}
				});
			} else {
				// A failed mission raises the reward event at once without crediting funds.
				GameEvents.LevelReward( new GameEvents.RewardInfo( LevelObject.LevelName, mainTaskSucceded, LevelStats, DeltaStats, DeltaReward, tauntLength ) );
			}
			
		} else {
			playerState.Funds.AddReward( DeltaReward );
			// Free equipment slots: with 4 slots and 3 equipped, only the first reward item not
			// yet equipped gets equipped.
			int freeSlots = Armory.Instance.GetItemSlotsMaxCount() - Armory.Instance.GetEquipedItems().GetLength();
			foreach( var item in gotItems ) {
				NetStat.Bonus( item.Item.ItemType.ToString(), item.Count, 0, BonusSource.BattleReward );
				Armory armory = Armory.Instance;
				// Single requires exactly one armory slot per item type; zero or several matches
				// throw.
				ArmorySlotItem itemSlot = armory.GetItemSlots().Single( s => s.ItemTemplate.ItemType == item.Item.ItemType );
				ItemStateInfo itemState = MainController.GameStates.Shop.ItemSlotInfo( itemSlot.SlotKey );	
				itemState.AddTo( ItemsOverrideStage.Base, item.Count );
				if( freeSlots > 0 && !armory.IsEquipped( itemSlot ) ) {
					freeSlots--;
					armory.EquipItem( itemSlot );
				}
			}
			GameEvents.PlayerFundsChanged();
			GameEvents.LevelReward( new GameEvents.RewardInfo( LevelObject.LevelName, mainTaskSucceded, LevelStats, DeltaStats, DeltaReward, tauntLength ) );
		}
	}
	
	/// <summary>
	/// Challenge only: each kill of an Enemy-group character adds its max HP to the battle score.
	/// The reward event then folds the battle score into the running total and the highscore. With
	/// a total of 500 and kills of 100 and 250 HP, the display shows 850.
	/// </summary>
	public void InitializeScoreCounter() {
		if( MainController.GameMode == GameMode.Challenge ) {
			GameEvents.OnEnemyKill += ( GameEvents.EnemyInfo x ) => {
				if( x.Enemy.Relations.Group == CharacterGroup.Enemy ) {
					LevelStats.Scores += x.Enemy.CharacteristicsController.GetMaxHp();
					ChangeScoreAction( MainController.GameStates.Levels.ChallengeScore + LevelStats.Scores );
				}
			};

			GameEvents.OnLevelReward += ( GameEvents.RewardInfo x ) => {
				MainController.GameStates.Levels.ChallengeScore += LevelStats.Scores;
				if( MainController.GameStates.Levels.ChallengeHighscore < MainController.GameStates.Levels.ChallengeScore ) {
					MainController.GameStates.Levels.ChallengeHighscore = MainController.GameStates.Levels.ChallengeScore;
				}
				ChangeScoreAction( MainController.GameStates.Levels.ChallengeScore );
			};
		}
	}

	/// <summary>
	/// Ends the battle. It resets time scale and rage, clears events and registries, adds this
	/// run's stats to the global stats and saves. With ShowResults it raises LevelComplete with the
	/// scene name; without it, it only cleans up sound.
	/// </summary>
	public void ForceFinishLevel(bool ShowResults = true)
	{
		if (LevelObject == null)
		{
			Debug.LogWarning("ForceFinishLevel: nothing to finish. Level do not started!");
			return;
		}

		// Cancels bonuses on the controller held by MainController.Instance, not through this
		// instance's field.
		MainController.Instance.BattleController.BonusController.CancelAllBonuses();
		MainController.ChangeTimeScale (1, 0);
		RageController.Clear();
		// Setting NotActive keeps Update from calling this again and lets MainTaskComplete get
		// past its wave check.
		m_WaveController.LevelStatus = ActionStatus.NotActive;
		if (ShowResults)
		{
			GameEvents.LevelComplete(new GameEvents.LevelInfo(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name));
		}
		else
		{
			MainController.Instance.SoundController.CleanUp();
		}

		GameEvents.LevelCleanUp();
		GameEvents.CleanUp( GameEventFlag.Battle );
		CharacterManager.UnregisterAll();
		DestructibleObjectsManager.UnregisterAll();

		// Accumulates on every finish, whether won or lost.
		MainController.GameStates.Levels.Info ( LevelObject.LevelName ).GlobalStats += LevelStats;
		MainController.GameStates.SaveStates("cache.dat");
	}

	/// <summary>
	/// Each call advances the battle one step. DeathMatch only updates objectives; other modes also
	/// run bonuses, spawns, waves and the rampage blend.
	/// </summary>
	public void Update()
	{
		if (MainController.GameMode != GameMode.DeathMatch)
		{
			BonusController.Update();
			Objectives.Update();
			m_SpawnController.SequencesProcess();
			m_WaveController.LevelProcess();
			if (m_WaveController.LevelStatus == ActionStatus.Finished) {
				ForceFinishLevel();
			}

			if( Time.time < _rampageBlendEndTime ) {
				// Blend progress from 0 to 1: with a 0.5-second blend ending at 10.5, at 10.25 the
				// value is (10.25 - 10.0) / 0.5 = 0.5. It is inverted when leaving rampage.
				float value = ( Time.time - ( _rampageBlendEndTime - RageController.RageEffectBlendTime ) ) / RageController.RageEffectBlendTime;
				if( !_rampage ) {
					value = 1 - value;
				}
				RageController.SetRageFactor( value );
			} else if( !_rampageTrigger ) {
				_rampageTrigger = true;
				RageController.SetRageFactor( _rampage ? 1 : 0 );
			}
		}
		else
		{
			Objectives.Update();
		}
	}

	public void FixedUpdate()
	{
		BulletTrailManager.FixedUpdate();
	}

	/// <summary>
	/// True while objectives are paused, or while the player's camera is overridden or the player
	/// is changing position.
	/// </summary>
	public static bool IsBonusFeedTime()
	{
		bool result = Objectives.Paused;

		if( CharacterManager.Player ) {
			// The Unity object test also treats a destroyed player as absent.
			result = result || CharacterManager.Player.CameraController.IsOverrided || CharacterManager.Player.ChangePositionMode;
		}

		return result;
	}

	/// <summary>
	/// Reads the Completed flag from the DEFAULT level database for the current level.
	/// </summary>
	public static bool IsBaseCurrentLevelCompleted()
	{
		StateLevels levels = MainController.GameStates.Levels;
		string levelName = MainController.Instance.BattleController.LevelObject.LevelName;
		return levels.Info( levelName, StateLevels.ELevelDatabase.DEFAULT ).Completed;
	}

	public static uint ExtractCurrentLevelMissionId() {
		LevelObjectDescriptor info = MainController.Instance.BattleController.LevelObject;
		return StaticData.Instance.LevelObjectData.GetMissionIdByLevelObject ( info );
	}
	
	/// <summary>
	/// Halts the player and turns its stay point into a stand-only spot with no cover. It schedules
	/// the win taunt and camera track for 2 unscaled seconds later and returns a fixed 3.5 seconds,
	/// used as the taunt length in the reward info.
	/// </summary>
	public float PlayTauntPlayer() 
	{
		MainCharacterController mainPlayer = CharacterManager.Player;

		ICharacterMovementSystem motionController = mainPlayer.MovementSystem;
		motionController.Reset();
		motionController.StopMoving( true );
		if( mainPlayer.StayPoint ) {
			mainPlayer.StayPoint.IsOnlyStand = true;
			mainPlayer.StayPoint.CoverType = CoverType.NoCover;
		}
		GameScheduler.RegisterEvent(GameSchedulerType.Unscaled, 2, () => {
			if( mainPlayer.AttachedWeaponSystem ) {							
				mainPlayer.AttachedWeaponSystem.ReleaseManualControl();						
				mainPlayer.SetModelVisible( true );
			}
			
			// Random.Range with int bounds excludes the upper bound, so the bound is one past WinTauntEnd.
			int taunt = UnityEngine.Random.Range( (int)TraverseAnimation.WinTauntStart, (int)TraverseAnimation.WinTauntEnd + 1 );

			CamTrackPlayer camTrackPlayer = MainController.Instance.CameraManager.CamTrackPlayer;
			// The FOV is forced to 30 and further FOV changes are ignored while the camera track
			// plays.
			MainController.Instance.CameraManager.MainCamera.SetNewFov(30f, 0);
			MainController.Instance.CameraManager.MainCamera.IgnoreFovSetInvoke = true;
			
			mainPlayer.AnimationController.SetStandState( true );
			mainPlayer.AnimationController.PlayTraverseAnimation( (TraverseAnimation)taunt );
			camTrackPlayer.Play( mainPlayer.AnimationController.GetTraverseAnimationHash( (TraverseAnimation)taunt ), mainPlayer.transform );
			mainPlayer.CameraController.LookTo( camTrackPlayer.CamLook, Vector3.zero, 0f );
			mainPlayer.CameraController.MoveTo( camTrackPlayer.CamPos );
		});
		return 3.5f;
	}

	public void ResurrectPlayer() 
	{
		// Restores normal time scale before raising the player.
		MainController.ChangeTimeScale( 1, 1 );
		CharacterManager.Player.Rise();
	}

	/// <summary>
	/// If any ally is dead, it relaunches ally sequences for the current wave with count. Otherwise
	/// it fully heals each damaged living ally and plays a one-tick, zero-power heal effect only to
	/// show particles.
	/// </summary>
	public void ResurrectAllies( int count ) 
	{
		BattlePersonInfoController battlePersonInfoController = GuiController.Instance.GetPanel< HudPanel >().BattlePersonInfoController;
		if( battlePersonInfoController.DeadCount() > 0 ) {
			SpawnSequenceController.RelaunchAllySequences( ActiveWaveIndex, count );
		} else {
			GameObject HealParticles = CharacterManager.Player.HealParticles;
			battlePersonInfoController.Foreach( person => {
				AICharacterController ally = person.Ally;
				if( ally && ally.CharacteristicsController.IsDamaged() ) {
					ally.CharacteristicsController.RestoreHealthy();
					ally.OnHealthChanged.Invoke( GameEvents.ZeroInfo );
					if( HealParticles != null && ally.EffectsManager.IsDamageTypeApplicable(DamageType.HEAL) ) {
						EffectOverTimeType effect = new EffectOverTimeType {
							EffectType = DamageType.HEAL,
							Power = 0,
							TickDuration = 1,
							TicksCount = 1,
							Particles = HealParticles,
							Visible = true
						};
						ally.EffectsManager.ApplyEffectOverTime( effect, WeaponType.NATURAL_POWER, ally );
					}
				}
			} );
		}
	}

	/// <summary>
	/// Creates each missing named pool and keeps existing ones. For every configured prefab, it
	/// adds a FIFO-limited pool that preloads and caps at CountToCache; null prefabs are skipped.
	/// </summary>
	private void CreatePools()
	{
		// Creating spawn pools on current scene
		foreach( string poolName in PoolName.POOLS.Values ) {
			if ( !PathologicalGames.PoolManager.Pools.ContainsKey( poolName ) ) {
				PathologicalGames.PoolManager.Pools.Create( poolName ).dontReparent = false;
			}
		}

		m_EnemyPool = PathologicalGames.PoolManager.Pools[ PoolName.POOLS[ PoolTypes.Enemies ] ];
		foreach( PrefabPoolSettingsContainer.PrefabPoolItem poolData in StaticData.Instance.PrefabToolSettingsData.Container.PrefabPools ) {
			foreach( PrefabPoolSettingsContainer.PrefabPoolPair prefabData in poolData.Prefabs ) {
				if( prefabData.Prefab == null ) {
					continue;
				}

				PathologicalGames.SpawnPool pool = PathologicalGames.PoolManager.Pools[ PoolName.POOLS[ poolData.PoolName ] ];
				pool.CreatePrefabPool( new PathologicalGames.PrefabPool( prefabData.Prefab.transform ) {
					limitInstances = true,
					limitFIFO = true,
					limitAmount = prefabData.CountToCache,
					preloadAmount = prefabData.CountToCache
				} );
			}
		}
	}

	/// <summary>
	/// Spawns the player at the level spawn point and wires its callbacks to this controller's
	/// Action fields. Needs m_LevelSettings, so Initialize must run first.
	/// </summary>
	public void CreatePlayer( GameObject playerPrefab )
	{
		GameObject playerSpawnObj = UnityEngine.Object.Instantiate( playerPrefab, m_LevelSettings.PlayerSpawn.position, m_LevelSettings.PlayerSpawn.rotation );
		MainCharacterController = playerSpawnObj.GetComponent< MainCharacterController >();
		// The lambdas read the field at each call, so later reassignment of these Action fields
		// still reaches the player.
		MainCharacterController.UpdateInventoryObjectsAction = ( InventoryObject[] inventoryObjects ) =>
		{
			UpdatePlayerInventoryAction( inventoryObjects );
		};

		MainCharacterController.SetHealthAction = ( currentHp, maxHp ) =>
		{
			SetPlayerHeathAction( currentHp, maxHp );
		};

		MainCharacterController.SetArmorAction = ( currentArmor, maxArmor ) =>
		{
			SetPlayerArmorAction( currentArmor, maxArmor );
		};

		MainCharacterController.SetHealthBarAction = ( markerComponent ) =>
		{
			SetHealthBarAction( markerComponent );
		};

		MainCharacterController.SetActiveCoverButtonAction = ( isActive ) =>
		{
			SetActiveCoverButtonAction( isActive );
		};

		// EndMoveAction takes whether a left and a right cover are available; starting a move
		// hides both buttons.
		MainCharacterController.EndMoveAction = EndMoveHandler;
		MainCharacterController.BeginMoveAction = () => EndMoveAction( false, false );

		// Assigned by value, like ReloadEndAction below, so reassigning these fields after this
		// call does not reach the player.
		MainCharacterController.PlayerDeadAction = PlayerDeadAction;

		MainCharacterController.SetCrosshairColorAction = ( Color color ) => {
			SetCrosshairColorAction( color );
		};

		MainCharacterController.WeaponController.SetErrorAngleAction = ( accuracyFactor ) =>
		{
			SetErrorAngleAction( accuracyFactor );
		};

		MainCharacterController.WeaponController.ReloadStartAction = ( reloadEndTime ) =>
		{
			ReloadStartAction( reloadEndTime );
		};

		MainCharacterController.WeaponController.ReloadEndAction = ReloadEndAction;
		MainCharacterController.WeaponController.SetAmmoAction = ( currentAmmo, maxAmmo, canReloading ) =>  
		{
			SetAmmoAction( currentAmmo, maxAmmo, canReloading );
		};

		MainCharacterController.WeaponController.SetWeaponsAction = ( currentWeapon, otherWeapon ) =>
		{
			SetWeaponsAction( currentWeapon, otherWeapon );
		};


		MainCharacterController.CharacteristicsController.ChageFuryAction = ( furyFactor ) => {
			ChangeFuryAction( furyFactor );
		};

		AckSystem.AckDisableFX.DisableRage = false;
		// Records the target state and blend end time for Update, then notifies the HUD at once.
		MainCharacterController.CharacteristicsController.RampageAction = ( isRampage ) => {
			_rampage = isRampage;
			_rampageBlendEndTime = Time.time + RageController.RageEffectBlendTime;
			_rampageTrigger = false;
			RampageAction( isRampage );
		};
		MainCharacterController.Initialize();
		MainCharacterController.CameraController.SniperScopeAction = ( isActive ) =>
		{
			SetActiveSniperScopeAction( isActive );
		};

		// Restores the health and armor ratios saved by the previous Challenge win.
		if( MainController.GameMode == GameMode.Challenge ) {
			MainCharacterController.CharacteristicsController.InitiateHealth( MainController.GameStates.Levels.ChallengeHeroHealth, MainController.GameStates.Levels.ChallengeHeroArmor );
		}

		// Each call adds these handlers, which move the player to the wave's configured cover
		// before it starts and after it ends.
		GameEvents.OnWaveBeforeStart += Info =>
		{
			if( Info.Wave.MoveToBeforeStart != null ) MainCharacterController.SetNewCover( Info.Wave.MoveToBeforeStart, true, ChangePlayerCoverInputSignal.Void );
		};

		GameEvents.OnWaveEnd += Info =>
		{
			if( Info.Wave.MoveToAfterEnd != null ) MainCharacterController.SetNewCover( Info.Wave.MoveToAfterEnd, true, ChangePlayerCoverInputSignal.Void );
		};

		// Pushes the starting health and armor so the HUD shows them before any change event.
		SetPlayerHeathAction( MainCharacterController.CharacteristicsController.CurrentHp, MainCharacterController.CharacteristicsController.GetMaxHp() );
		SetPlayerArmorAction( MainCharacterController.CharacteristicsController.CurrentArmor, MainCharacterController.CharacteristicsController.GetMaxArmor() );

		WayPoint waypoint = m_LevelSettings.PlayerSpawn.GetComponentInChildren< WayPoint >();
		if( waypoint ) {
			waypoint.LaunchActions( MainCharacterController );
		}
	}

	/// <summary>
	/// Does nothing when EndMoveHandler found no cover on that side.
	/// </summary>
	public void MoveToLeftCover()
	{
		if( LeftCover == null )
			return;

		MoveToNewCover( LeftCover, ChangePlayerCoverInputSignal.Left );
	}
	
	public void MoveToRightCover()
	{
		if( RightCover == null )
			return;

		MoveToNewCover( RightCover, ChangePlayerCoverInputSignal.Right );
	}

	public void SetLookVector( float deltaX, float deltaY )
	{
		if( MainCharacterController ) {
			MainCharacterController.SetLookVector( deltaX, deltaY );
		}
	}

	public void DragCamera( float deltaX, float deltaY )
	{
		if( MainCharacterController ) {
			MainCharacterController.DragCamera( deltaX, deltaY );
		}
	}

	public void Fire()
	{
		if( MainCharacterController ) {
			MainCharacterController.FireInput();
		}
	}

	public void Cover()
	{
		if( MainCharacterController ) {
			MainCharacterController.CoverInput();
		}
	}

	public void Reload()
	{
		if( MainCharacterController ) {
			MainCharacterController.ReloadInput();
		}
	}

	public void UseInventoryObject( int index )
	{
		if( MainCharacterController ) {
			MainCharacterController.UseInventoryObjectInput( index );
		}
	}

	public void SwitchWeapon()
	{
		if( MainCharacterController ) {
			MainCharacterController.SwitchWeaponInput();
		}
	}

	/// <summary>
	/// Moves to the given neighbour and hides both buttons during the move. After a left move, the
	/// cover just left becomes the right neighbour and only the right button is shown; a right move
	/// mirrors this.
	/// </summary>
	private void MoveToNewCover( PlayerCover cover, ChangePlayerCoverInputSignal inputSignal )
	{
		if ( !MainCharacterController.CanMove ) return;
		PlayerCover currentCover = MainCharacterController.CurrentCover;
		EndMoveAction( false, false );

		MainCharacterController.SetNewCover( cover, false, inputSignal );
		LevelStats.CoverChanged++;
		
		if ( currentCover != null )
		{
			switch( inputSignal )
			{
				case ChangePlayerCoverInputSignal.Left:
					RightCover = currentCover;
				EndMoveAction( false, true );
				break;
				case ChangePlayerCoverInputSignal.Right:
					LeftCover = currentCover;
				EndMoveAction( true, false );
				break;
			}
		}
	}

	/// <summary>
	/// Finds the neighbouring covers after a move. It takes the cover's look direction, then
	/// classifies each ChangeCover traverse link by the sign of the cross product's y. Looking
	/// along +Z, a target at +X gives +1 and becomes RightCover. A zero sign is ignored, and when
	/// several links fall on one side, the last wins.
	/// </summary>
	private void EndMoveHandler() {
		LeftCover = null;
		RightCover = null;

		if( MainCharacterController.CurrentCover != null ) {
			WayPoint curWaypoint = MainCharacterController.CurrentCover.GetComponentInChildren< WayPoint >();
			Vector3 curLook = Quaternion.AngleAxis( MainCharacterController.CurrentCover.transform.rotation.eulerAngles.y + MainCharacterController.CurrentCover.CamLocalRotation.y, Vector3.up ) * Vector3.forward;

			if( !curWaypoint.TraverseLinks.IsEmpty() ) {
				curWaypoint.TraverseLinks.ForEach( (t, i) => {
					// TraverseType is indexed in parallel with TraverseLinks.
					if( curWaypoint.TraverseType[ i ] == TraverseLinkType.ChangeCover ) {
						float signDif = Mathf.Sign( Vector3.Cross( curLook, ( t.transform.position - MainCharacterController.transform.position ) ).y );
						if( signDif > 0 ) {
							RightCover = t.GetComponentInParent< PlayerCover >();
						}
						if( signDif < 0 ) {
							LeftCover = t.GetComponentInParent< PlayerCover >();
						}
					}
				} );
			}
		}

		EndMoveAction( LeftCover != null, RightCover != null );
	}

	/// <summary>
	/// A reduced setup for network play: no objectives, bonuses, rage or auto sequences.
	/// BaseController initialization runs last here. Errors are logged with the same prefix as
	/// Initialize.
	/// </summary>
	public bool NetworkInitialize(LevelObjectDescriptor levelObject, LevelSettings LevelSettings) {
		try
		{
			m_MissionResultsResolved = false;

			LevelObject = levelObject;
			m_LevelSettings = LevelSettings;

			CreatePools();
			LevelStats.Clear(0);
			BulletTrailManager.Initialize();
			
			m_SpawnController.Initialize(m_EnemyPool);
			m_WaveController.Initialize(m_LevelSettings.Waves, m_SpawnController);
			base.Initialize();
			
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError("BattleController.Initialize: " + ex.Message);
			return false;
		}
	}

	/// <summary>
	/// Same wiring as CreatePlayer, but wrapped by networkPlayer.Attach before and PostAttach
	/// after. It restores no Challenge health and subscribes to no wave events; it moves straight
	/// to the first wave's start cover, so Waves needs at least one entry. Throws if instantiation
	/// returns null.
	/// </summary>
	public MainCharacterController NetworkCreatePlayer(GameObject characterPrefab, NetPlayer networkPlayer) {
		GameObject playerSpawnObj = Object.Instantiate(characterPrefab, m_LevelSettings.PlayerSpawn.position, m_LevelSettings.PlayerSpawn.rotation);
		if (playerSpawnObj != null) {
			MainCharacterController = playerSpawnObj.GetComponent<MainCharacterController>();

			networkPlayer.Attach(MainCharacterController);

			MainCharacterController.UpdateInventoryObjectsAction = (InventoryObject[] inventoryObjects) =>
			{
				UpdatePlayerInventoryAction(inventoryObjects);
			};

			MainCharacterController.SetHealthAction = (currentHp, maxHp) =>
			{
				SetPlayerHeathAction(currentHp, maxHp);
			};

			MainCharacterController.SetArmorAction = (currentArmor, maxArmor) =>
			{
				SetPlayerArmorAction(currentArmor, maxArmor);
			};

			MainCharacterController.SetHealthBarAction = (markerComponent) =>
			{
				SetHealthBarAction(markerComponent);
			};

			MainCharacterController.SetActiveCoverButtonAction = (isActive) =>
			{
				SetActiveCoverButtonAction(isActive);
			};

			MainCharacterController.EndMoveAction = EndMoveHandler;
			MainCharacterController.BeginMoveAction = () => EndMoveAction(false, false);

			MainCharacterController.PlayerDeadAction = PlayerDeadAction;

			MainCharacterController.SetCrosshairColorAction = ( Color color ) =>
			{
				SetCrosshairColorAction( color );
			};

			MainCharacterController.WeaponController.SetErrorAngleAction = (accuracyFactor) =>
			{
				SetErrorAngleAction(accuracyFactor);
			};

			MainCharacterController.WeaponController.ReloadStartAction = (reloadEndTime) =>
			{
				ReloadStartAction(reloadEndTime);
			};

			MainCharacterController.WeaponController.ReloadEndAction = ReloadEndAction;
			MainCharacterController.WeaponController.SetAmmoAction = (currentAmmo, maxAmmo, canReloading) =>
			{
				SetAmmoAction(currentAmmo, maxAmmo, canReloading);
			};

			MainCharacterController.WeaponController.SetWeaponsAction = (currentWeapon, otherWeapon) =>
			{
				SetWeaponsAction(currentWeapon, otherWeapon);
			};


			MainCharacterController.CharacteristicsController.ChageFuryAction = ( furyFactor ) => {
				ChangeFuryAction(furyFactor);
			};

			AckSystem.AckDisableFX.DisableRage = false;
			MainCharacterController.CharacteristicsController.RampageAction = ( isRampage ) => {
				_rampage = isRampage;
				_rampageBlendEndTime = Time.time + RageController.RageEffectBlendTime;
				_rampageTrigger = false;
				RampageAction( isRampage );
			};
			MainCharacterController.Initialize();
			
			if (m_LevelSettings.Waves[0].MoveToBeforeStart != null) {
				MainCharacterController.SetNewCover(m_LevelSettings.Waves[0].MoveToBeforeStart, true, ChangePlayerCoverInputSignal.Void);
			}

			MainCharacterController.CameraController.SniperScopeAction = (isActive) =>
			{
				SetActiveSniperScopeAction(isActive);
			};

			SetPlayerHeathAction(MainCharacterController.CharacteristicsController.CurrentHp, MainCharacterController.CharacteristicsController.GetMaxHp());
			SetPlayerArmorAction(MainCharacterController.CharacteristicsController.CurrentArmor, MainCharacterController.CharacteristicsController.GetMaxArmor());

			networkPlayer.PostAttach();

			WayPoint waypoint = m_LevelSettings.PlayerSpawn.GetComponentInChildren<WayPoint>();
			if (waypoint) {
				waypoint.LaunchActions(MainCharacterController);
			}

			return MainCharacterController;
		}
		throw new Exception("Cannot create character!");
	}
}
