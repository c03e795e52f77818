/*
 * Acts as the one game controller that survives scene loads: it loads saved state, starts the game
 * subsystems, drives their per-frame and physics updates, and loads scenes asynchronously while
 * reporting progress. Awake enforces a single instance and records the base physics step. Start
 * then boots the subsystems in a fixed order and either opens the menus or, when a battle scene
 * was opened directly, starts that battle. LoadLevel sets the game mode, disables input and runs a
 * coroutine whose callback (BattleSceneLoad, NetworkBattleSceneLoad or a menu restore) resolves
 * the LevelSettings and starts the battle. Slow-motion blending and the user and code pause flags
 * live in static fields that every caller shares.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainController : MonoBehaviour
{
    /// <summary>
    /// Set when ValidateLevelSettings matched a LevelSettings already in the scene to a level
    /// descriptor by name; while set, the HUD menu action does nothing and the level starts without
    /// the two-frame wait.
    /// </summary>
    [NonSerialized]
    public bool ScenarioAutoAttached;

    public SmartAdvisorController SmartAdvisorController = new SmartAdvisorController();

    [BuildOptionsInfo]
    public BuildOptionsInfoContainer BuildOptionsInfo;

    public int ChallengeLevelsIndex = 2;
    [SerializeField]
    public bool DEVMODE = false;

    private static bool m_Initiated = false;
    private static GameMode m_GameMode;
    public static GameState GameStates;
    public static bool IsNetworkGame = false;    
    [NonSerialized]
    public NetClient.Core.NetworkClient Network;
    [NonSerialized]
    public CameraManager CameraManager;
    
    public EffectsController EffectsController;
    public SoundController SoundController;
    public BattleController BattleController;
    public HazardWarningSystem HazardWarningController;
    public TutorialController TutorialController;
    
    /// <summary>
    /// Multiplier applied to the async load's 0..1 progress before it is broadcast, e.g. progress
    /// 0.9 with factor 0.5 reports 0.45.
    /// </summary>
    public float LevelLoadingProgressFactor;

    public GameObject PlayerPrefab;
    public GameObject GuiPrefab;
    public GameObject CamTrackPlayerPrefab;

    private LevelObjectDescriptor _currentLevelObject;
    private LevelSettings _currentLevelSettings;

    private AsyncOperation m_AsyncOperation;
    private float m_LastLoadingProgressValue;

    /// <summary>
    /// Physics step at timeScale 1, replaced in Awake by the project's Time.fixedDeltaTime; the
    /// physics step is always this times the current scale, e.g. 0.02 at scale 0.3 gives 0.006.
    /// </summary>
    private static float m_BaseFixedTimeScale = 0.02f;
    /// <summary>
    /// Slow-motion state: Update moves Current toward Target by Speed per unscaled second;
    /// BackTime, when non-zero, is the unscaled time at which the scale returns to 1 over BlendTime
    /// seconds, pushed later by PausedTime.
    /// </summary>
    private static float m_ScaleTarget = 1f;
    private static float m_ScaleCurrent = 1f;
    private static float m_ScaleSpeed = 1f;
    private static float m_ScaleBlendTime = 0f;
    private static float m_ScaleBackTime = 0f;
    private static float m_ScalePausedTime = 0f;
    /// <summary>
    /// Nesting count behind CodePaused, so each SetCodePause(true) needs its own
    /// SetCodePause(false).
    /// </summary>
    private static int m_CodePauseCount = 0;

    public static BuildOptionsInfoContainer BuildOptions { get; private set; }
    public static MainController Instance = null;
    
    void Awake()
    {
        // These resets run before the duplicate check, so the shared static pause state is cleared
        // by every instance that wakes, including a duplicate that is about to be destroyed;
        // DEVMODE is forced off here whatever the inspector holds.
        IsLevelLoading = false;

        UserPaused = false;
        CodePaused = false;
        m_CodePauseCount = 0;
        DEVMODE = false;
        // A second copy, such as the one in a freshly loaded scene, is deactivated and destroyed
        // so the first instance stays the only one.
        if (m_Initiated && Instance != this)
        {
            gameObject.SetActive(false);
            DestroyObject(gameObject);
        }
        else
        {
            AIFactory.InitiateDefaults(gameObject);

            m_Initiated = true;
            DontDestroyOnLoad(gameObject);
            BuildOptions = BuildOptionsInfo;
            Instance = this;
            PushNotifier.Clear();
            Network = GetComponentInChildren<NetClient.Core.NetworkClient>();
            // Captured once, before any slow motion changes Time.fixedDeltaTime, so later scaling
            // always starts from the unscaled step.
            m_BaseFixedTimeScale = Time.fixedDeltaTime;

            CameraManager = new CameraManager(transform);
        }
    }

    public static bool MouseLock
    {
        get { return Cursor.visible; }
        // True locks and hides the cursor; false frees and shows it.
        set
        {
            if (value)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
            else
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }
    }

    void Start()
    {
        // The camera tracker prefab is created once and parented under this persistent object, so
        // it survives scene loads with it.
        if (CameraManager.CamTrackPlayer == null)
        {
            var tmp_CamTrack = Instantiate(CamTrackPlayerPrefab);
            

            if (tmp_CamTrack != null)
            {
                tmp_CamTrack.transform.SetParent(transform);
                CameraManager.CamTrackPlayer = tmp_CamTrack.GetComponent<CamTrackPlayer>();
                CameraManager.CamTrackPlayer.Owner = transform;
            }
        }

        // A DeathMatch instance skips the whole boot sequence below, including loading saved state
        // and wiring the GUI.
        if (m_GameMode != GameMode.DeathMatch)
        {
            NetStat.OnCreate();
            NetStat.OnResume();

            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            
            // Saved player state must be loaded before NetStat reads the player level and before
            // the subsystems that read GameStates start.
            GameStates = new GameState();
            GameStates.LoadStates("cache.dat");
            NetStat.SetPlayerLevel((int)GameStates.Player.Funds.Level);

            WaypointsController.Initialize();            
            // Before the armory, whose start hands out the daily reward that an achievement counts.
            Achievement.AchievementManager.Initialize();
            Armory.Initialize();            
            Translator.UpdateLanguage();
            StaticData.Instance.WeaponInfoData.LoadUpgradeWeaponInfo();
            EffectsController.Initialize();
            // GUI must be initialized before BattleInitialize, which fetches the same panels from
            // the GuiController that GuiInitialize creates and initializes.
            GuiInitialize();
            BattleInitialize();
            SoundController.Initialize();
            HazardWarningController.Initialize();
            TutorialController.Initialize();


            // No LevelSettings in the scene means the menu scene, so the GUI starts; otherwise a
            // battle scene was opened directly and is started at once as a regular battle.
            if (FindObjectOfType(typeof(LevelSettings)) == null)
            {
                Gui.GuiController.Instance.Cast<Gui.GuiController>().StartGui();
            }
            else
            {
                GameMode = GameMode.RegularBattle;
                BattleSceneLoad();
                // Unregistering first keeps the destructible objects from being registered twice
                // when they were already registered.
                DestructibleObjectsManager.UnregisterAll();
                DestructibleObjectsManager.RegisterAll();
            }

            global::SoundController.PlayMusic(JukeBox.MusicSignal.Town);
        }
    }

    public bool IsLevelLoading { get; private set; }

    public static bool UserPaused { get; private set; }
    /// <summary>
    /// Setting true increments the nesting count and setting false decrements it, never below zero;
    /// e.g. true, true, false leaves the count at 1, so the game is still paused.
    /// </summary>
    public static bool CodePaused { get
        {
            return m_CodePauseCount > 0;
        }
        private set
        {
            m_CodePauseCount = value == true ? m_CodePauseCount + 1 : m_CodePauseCount - 1;
            if (m_CodePauseCount < 0)
            {
                m_CodePauseCount = 0;
            }
        }
    }
    /// <summary>
    /// True while either the player or any code pause is active; UpdatePausedTimeScale turns this
    /// into a time scale of 0.
    /// </summary>
    public static bool Paused
    {
        get
        {
            return (UserPaused || CodePaused);
        }
    }

    public static GameMode GameMode
    {
        get { return m_GameMode; }
        // The network flag is derived from the mode, and PreChangeGameMode fires before the field
        // changes, so its handlers that read GameMode still see the old mode.
        set
        {
            IsNetworkGame = value == GameMode.DeathMatch;
            GameEvents.PreChangeGameMode(m_GameMode, value);
            m_GameMode = value;
        }
    }

    /// <summary>
    /// Forwards the app going to background or foreground to NetStat as pause and resume.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            NetStat.OnPause();
        }
        else
        {
            NetStat.OnResume();
        }
    }

    void OnApplicationQuit()
    {
        NetStat.OnExit();
    }
    
    /// <summary>
    /// Level statuses during which the battle controller is stepped and during which leaving to the
    /// menu forces the level to finish.
    /// </summary>
    private static ActionStatus[] LevelActive = new[]
    {
        ActionStatus.InWork,
        ActionStatus.AwaitingStart,
        ActionStatus.AwaitingFinish,
    };    

    void Update()
    {
        GameScheduler.Update();

        EffectsController.Update();
        SoundController.Update();

        if (LevelActive.Contains(BattleController.LevelStatus))
        {
            BattleController.Update();
        }

        // While paused the time scale blend halts, and the time spent paused is added so that a
        // timed slowdown lasts as long in unpaused time.
        if (Paused)
        {
            m_ScalePausedTime += Time.unscaledDeltaTime;
        }
        else
        {
            if (m_ScaleCurrent != m_ScaleTarget)
            {
                // The sign of the remaining distance is compared before and after the step; if it
                // flips, the step overshot and the scale snaps to the target, e.g. going from 0.3
                // to 1 over 0.5 s adds 1.4 per second until it passes 1.
                float tmp_dir = m_ScaleTarget - m_ScaleCurrent;
                m_ScaleCurrent += m_ScaleSpeed * Time.unscaledDeltaTime;
                if ((tmp_dir > 0) ^ ((m_ScaleTarget - m_ScaleCurrent) > 0))
                {
                    m_ScaleCurrent = m_ScaleTarget;
                }
                Time.timeScale = m_ScaleCurrent;
                // The physics step is scaled with time so that the number of physics steps per
                // unscaled second stays the same in slow motion.
                Time.fixedDeltaTime = m_BaseFixedTimeScale* Time.timeScale;
                if (m_ScaleTarget == 1f && Time.timeScale > 0.8f)
                {
                    global::SoundController.StopFX(FXSample.SlowMotion);
                }
            }
            // A timed slowdown ends here by blending back to 1; that call passes no slowdown time,
            // so BackTime returns to 0 and this fires once.
            if (m_ScaleBackTime > 0f && Time.unscaledTime > m_ScaleBackTime + m_ScalePausedTime)
            {
                ChangeTimeScale(1f, m_ScaleBlendTime);
            }

        }
        // While a scene load is running, progress is broadcast only when it has moved beyond the
        // 0.01 tolerance since the last report, or when the load is done, so listeners are not
        // flooded every frame.
        if (m_AsyncOperation != null)
        {
            float tmp_deltaLoadingProgress = m_AsyncOperation.progress - m_LastLoadingProgressValue;
            if (!EqualUtils.FloatEquals.isZero(tmp_deltaLoadingProgress, 0.01f) || m_AsyncOperation.isDone == true)
            {
                m_LastLoadingProgressValue = m_AsyncOperation.progress;
                GameEvents.LoadingProgressChanged(m_AsyncOperation.progress * LevelLoadingProgressFactor);
            }
        }
        // Energy is updated every frame, including during menus and pauses.
        GameStates.Player.Funds.UpdateEnergyAmount();
    }

    void LateUpdate()
    {
        CameraManager.LateUpdate();
    }

    void FixedUpdate()
    {
        HazardWarningController.FixedUpdate();
        BattleController.FixedUpdate();
        CameraManager.FixedUpdate();
    }

    /// <summary>
    /// Shows the loading screen first (the tutorial one for the tutorial level) and starts the
    /// actual scene load from that panel's post-show event, so loading begins only once the screen
    /// is visible; the load reads _currentLevelObject when it runs, not the argument.
    /// </summary>
    public void GuiLoadLevel(LevelObjectDescriptor levelObject, float delay, GameMode gameMode)
    {
        _currentLevelObject = levelObject;

        Action tmp_loadLevelAction = () =>
        {
            LoadLevel(_currentLevelObject.SceneName, BattleSceneLoad, delay, gameMode, 0.5f);
        };

        if (levelObject.Equals(StaticData.Instance.LevelObjectData.GetTutorialLevel()))
        {
            var tmp_tutorialLoadScreanPanel = Gui.GuiController.Instance.GetPanel<Gui.Panels.TutorialLoadScreenPanel>();
            tmp_tutorialLoadScreanPanel.PostShowEvent.Subscribe(GameEventFlag.BattleOneCall,
                        (info) =>
                            {
                                tmp_loadLevelAction();
                            }
            );
            tmp_tutorialLoadScreanPanel.MarkVisible(true);
        }
        else
        {
            var tmp_loadScreanPanel = Gui.GuiController.Instance.GetPanel<Gui.Panels.LoadingScreenPanel>();
            tmp_loadScreanPanel.PostShowEvent.Subscribe(GameEventFlag.BattleOneCall,
                        (info) =>
                            {
                                tmp_loadLevelAction();
                            }
            );
            tmp_loadScreanPanel.LoadMission(_currentLevelObject);
        }
    }
    
    /// <summary>
    /// Loads the network battle scene directly, without a loading panel, with
    /// NetworkBattleSceneLoad as the callback.
    /// </summary>
    public void NetworkLoadLevel(LevelObjectDescriptor levelObject, float delay, GameMode gameMode)
    {
        _currentLevelObject = levelObject;        
        LoadLevel(_currentLevelObject.SceneName, NetworkBattleSceneLoad, delay, gameMode, 0.5f);
    }

    private void GuiInitialize()
    {
        if (Gui.GuiController.Instance == null)
        {
            Instantiate(GuiPrefab);
        }
        Gui.GuiController.Instance.Initialization();
        var tmp_hudPanel = Gui.GuiController.Instance.GetPanel<Gui.Panels.HudPanel>();
		var tmp_MarkerPanel = Gui.GuiController.Instance.GetPanel<Gui.Panels.EnemyMarkersPanel>();

        // Routes HUD button presses straight to the battle controller methods.
        tmp_hudPanel.UseInventoryObjectAction = BattleController.UseInventoryObject;
        tmp_hudPanel.ReloadAction = BattleController.Reload;
        tmp_hudPanel.CoverAction = BattleController.Cover;
        tmp_hudPanel.MoveToLeftCoverAction = BattleController.MoveToLeftCover;
        tmp_hudPanel.MoveToRightCoverAction = BattleController.MoveToRightCover;
        tmp_hudPanel.ToMenuAction = () =>
        {
            // A scenario found already in the scene has no menu flow to return to, so the menu
            // button is ignored.
            if (ScenarioAutoAttached)
                return;

            if (LevelActive.Contains(BattleController.LevelStatus))
            {
                BattleController.ForceFinishLevel(false);
            }

            // The mode is captured now because LoadLevel switches GameMode to Lobby before the
            // callback runs, and the switch below needs the mode the player is leaving.
            var tmp_BattlemodeLocal = GameMode;
            LoadLevel("MainScene_new", () =>
            {
                Armory.Instance.IsDailyRewardApplied();

                switch (tmp_BattlemodeLocal)
                {
                    case GameMode.RegularBattle:
                    {
                        // Until the tutorial is complete, a regular battle returns to the lobby
                        // instead of the mission list.
                        if (IsTutorialComplete()==false)
                        {
                            Gui.GuiController.Instance.OpenPanel<Gui.Panels.LobbyPanel>(true);
                        }
                        else
                        {
                            Gui.GuiController.Instance.OpenPanel<Gui.Panels.MissionPanel>(true);
                        }
                    }
                        break;
                    case GameMode.DeathMatch:
                        // Leaving a deathmatch also drops the game server connection before the
                        // multiplayer panel opens.
                        Network.GameServer.Disconnect();
                        Gui.GuiController.Instance.OpenPanel<Gui.Panels.MultiplayerPanel>(true);
                        break;
                    case GameMode.Challenge:
                        Gui.GuiController.Instance.OpenPanel<Gui.Panels.LobbyPanel>(true);
                        break;
                }
                GameEvents.MenuLoadComplete();
            }, 0f, GameMode.Lobby);
        };
        
        // Enemy marker registration and level completion events are subscribed globally, once, at
        // boot.
        GameEvents.OnRegisterMarker.Subscribe(GameEventFlag.Global, tmp_MarkerPanel.MarkerRegisterHandler);
        GameEvents.OnUnregisterMarker.Subscribe(GameEventFlag.Global, tmp_MarkerPanel.MarkerUnregisterHandler);
        GameEvents.OnLevelComplete.Subscribe(GameEventFlag.Global, tmp_MarkerPanel.LevelCompliteHandler);
    }

    private void BattleInitialize()
    {
        var tmp_hudPanel = Gui.GuiController.Instance.GetPanel<Gui.Panels.HudPanel>();
        var tmp_crosshairPanel = Gui.GuiController.Instance.GetPanel<Gui.Panels.CrosshairPanel>();
        var tmp_weaponPanel = Gui.GuiController.Instance.GetPanel<Gui.Panels.BattleWeaponPanel>();
        var tmp_timerPanel = Gui.GuiController.Instance.GetPanel<Gui.Panels.TimerPanel>();
        var tmp_playerInfoPanel = Gui.GuiController.Instance.GetPanel<Gui.Panels.PlayerInfoPanel>();
        var tmp_markerPanel = Gui.GuiController.Instance.GetPanel<Gui.Panels.EnemyMarkersPanel>();
        var tmp_actionPanel = Gui.GuiController.Instance.GetPanel<Gui.Panels.BattleActionPanel>();

        // Hands the battle controller delegates that update GUI panels, so battle code reports
        // state without referencing the panels.
        BattleController.UpdatePlayerInventoryAction = tmp_hudPanel.HudController.SetInventoryItems;
        BattleController.SetPlayerHeathAction = tmp_playerInfoPanel.SetPlayerHealth;
        BattleController.SetPlayerArmorAction = tmp_playerInfoPanel.SetPlayerArmor;
        
        BattleController.SetHealthBarAction = tmp_hudPanel.SetHealthBar;
        BattleController.SetActiveCoverButtonAction = tmp_hudPanel.SetActiveCoverButton;

        // The reload button is enabled or disabled along with each ammo update according to
        // whether reloading is possible.
        BattleController.SetAmmoAction = (currentAmmo, maxAmmo, canReloading) =>
        {
             tmp_weaponPanel.SetAmmo(currentAmmo, maxAmmo);
			 tmp_actionPanel.SetActiveButton(tmp_actionPanel.ReloadButton.GetComponent<UIWidget>(), canReloading);
        };

        BattleController.SetWeaponsAction = tmp_weaponPanel.SetWeapons;

        // Reloading disables the reload button and shows the remaining reload time on the
        // crosshair; ReloadEndAction only hides the time label, and the button comes back through
        // the next SetAmmoAction.
        BattleController.ReloadStartAction = reloadTime =>
        {
            tmp_actionPanel.SetActiveButton(tmp_actionPanel.ReloadButton.GetComponent<UIWidget>(), false);
            tmp_crosshairPanel.SetActiveReloadTimeLabel(true, reloadTime);
        };

        BattleController.ReloadEndAction = () =>
        {
            tmp_crosshairPanel.SetActiveReloadTimeLabel(false, 0f);
        };
        
        BattleController.EndMoveAction = tmp_hudPanel.HudController.SetVisibleMoveArrow;
        // Outside network games, dying clears the enemy markers and ends the level at once; in
        // network games this does nothing here.
        BattleController.PlayerDeadAction = () =>
        {
            if (IsNetworkGame == false)
            {
                tmp_markerPanel.ClearMarkers();
                BattleController.ForceFinishLevel(true);
            }
        };

        BattleController.SetErrorAngleAction = tmp_crosshairPanel.SetErrorAngle;
        BattleController.SetCrosshairColorAction = tmp_crosshairPanel.SetCrosshairColor;

        BattleController.ChangeFuryAction = tmp_hudPanel.RageInfoController.ChangeFury;
        BattleController.RampageAction = tmp_hudPanel.RageInfoController.Rampage;
        
        BattleController.SetActiveSniperScopeAction = tmp_hudPanel.SetActiveSniperScope;
        BattleController.ChangeScoreAction = tmp_timerPanel.ChangeScore;
	}

    /// <summary>
    /// Changes mode and starts the scene load; the menu music and the NetStat level end are sent
    /// only when returning to the lobby.
    /// </summary>
    void LoadLevel(string levelName, Action callback, float delay, GameMode gameMode, float postLoadDelay = 0)
    {
        if (gameMode == GameMode.Lobby)
        {
            global::SoundController.PlayMusic(JukeBox.MusicSignal.Town);
            NetStat.LevelEnd(false);
        }
        // Input stays off until the coroutine enables it again 0.5 s after the load callback, so
        // no clicks reach the GUI during the transition.
        SetActiveMouseAndTouchInput(false);

        GameMode = gameMode;

        // Frees assets that nothing references before the new scene is loaded.
        Resources.UnloadUnusedAssets();

        StartCoroutine(LoadLevelCoroutine(levelName, callback, delay, postLoadDelay));
    }

    /// <summary>
    /// The delays use WaitForSeconds, which counts scaled time, so they do not elapse while
    /// Time.timeScale is 0.
    /// </summary>
    IEnumerator LoadLevelCoroutine(string levelName, Action callback, float delay, float postLoadDelay)
    {
        IsLevelLoading = true;
        m_LastLoadingProgressValue = 0f;
        
        yield return new WaitForSeconds(delay);
        // Storing the operation lets Update poll its progress for the loading events.
        m_AsyncOperation = SceneManager.LoadSceneAsync(levelName);
        yield return m_AsyncOperation;
        
        yield return new WaitForSeconds(postLoadDelay);
        
        // Loading is marked finished before the callback so that code started by the callback sees
        // IsLevelLoading as false.
        IsLevelLoading = false;
        callback();
        m_AsyncOperation = null;
        yield return new WaitForSeconds(0.5f);
        SetActiveMouseAndTouchInput(true);
    }
   
    /// <summary>
    /// Load callback for single-player battles: resolves the level's LevelSettings, clears sound
    /// state left from the previous scene, then initializes the battle and creates the player only
    /// when both the descriptor and the settings exist.
    /// </summary>
    private void BattleSceneLoad()
    {
        ValidateLevelSettings();
        SoundController.CleanUp();
        VoiceSystem.SoundLocksManager.ReleaseAll();

        if (_currentLevelObject != null && _currentLevelSettings != default(LevelSettings))
        {
            GameEvents.LevelInit(_currentLevelSettings);
            if (BattleController.Initialize(_currentLevelObject, _currentLevelSettings))
            {
                BattleController.CreatePlayer(PlayerPrefab);

                // An auto-attached scenario starts in this same frame; the normal path waits two
                // frames through StartLevelCoroutine.
                if (ScenarioAutoAttached)
                {
                    StartLevelAction();
                }
                else
                {
                    StartCoroutine(StartLevelCoroutine());
                }
            }
        }
    }

    /// <summary>
    /// Waits for the end of two frames so that objects created during initialization have gone
    /// through rendered frames before the level start event fires.
    /// </summary>
    IEnumerator StartLevelCoroutine()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        StartLevelAction();
    }

    /// <summary>
    /// Collect, wait for finalizers, collect again: the second pass reclaims objects whose
    /// finalizers ran in between, so garbage from the old scene is freed before play begins.
    /// </summary>
    void StartLevelAction()
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        
        GameEvents.LevelLoadComplete(_currentLevelSettings);
    }

    /// <summary>
    /// Resolves _currentLevelSettings. A LevelSettings already in the scene is an error unless
    /// DEVMODE is on, and in DEVMODE it is only accepted when no level descriptor was chosen.
    /// Otherwise the chosen descriptor's Scenario prefab is instantiated and its LevelSettings
    /// used.
    /// </summary>
    void ValidateLevelSettings()
    {
        ScenarioAutoAttached = false;

        LevelSettings tmp_levelSettingsInScene = FindObjectOfType(typeof(LevelSettings)) as LevelSettings;
   
        if (DEVMODE == false && tmp_levelSettingsInScene != default(LevelSettings))
        {
            Debug.LogError("LevelSettings: there is debug scenario. Remove it!");
            return;
        }

        // проверка на подгрузку актуальных SO
        if (tmp_levelSettingsInScene != null && _currentLevelObject == null) // debug case
        {
            var tmp_list = StaticData.Instance.LevelObjectData.GetAllLevelObjects();
            foreach (var lvlObject in tmp_list)
            {
                if (lvlObject.Scenario != null)
                {
                    // A descriptor matches when its Scenario's name equals the name of the
                    // GameObject carrying the scene's LevelSettings.
                    if (lvlObject.Scenario.name == tmp_levelSettingsInScene.transform.name)
                    {
                        _currentLevelObject = lvlObject;
                        _currentLevelSettings = tmp_levelSettingsInScene;
                        Debug.LogWarning("LevelSettings: auto-attached! Do not do this in the production build!");
                        ScenarioAutoAttached = true;
                        return;
                    }
                }
            }
        }

        // Normal path: no settings in the scene and a level was chosen, so the scenario prefab is
        // created in the new scene.
        if (tmp_levelSettingsInScene == default(LevelSettings) && _currentLevelObject != default(LevelObjectDescriptor))
        {
            if (_currentLevelObject.Scenario == null)
            {
                Debug.LogError("LevelSettings: have no scenario for this!");
                return;
            }
            var tmp_scenario = Instantiate(_currentLevelObject.Scenario);
            _currentLevelSettings = tmp_scenario.GetComponent<LevelSettings>();
            if (_currentLevelSettings == null)
            {
                Debug.LogError("LevelSettings: scenario without settings!");
            }
        }
        else if (tmp_levelSettingsInScene == default(LevelSettings)
                && _currentLevelObject == default(LevelObjectDescriptor))
        {
            // Neither a scene scenario nor a chosen level is available, so nothing can be
            // resolved.
            Debug.LogError("LevelSettings: who am I?!");
        }
    }
    

    /// <summary>
    /// Sets a new time scale target. A blend time above 0.01 s moves there gradually in Update,
    /// otherwise it applies at once; a non-zero slowdown time schedules a return to 1, e.g. (0.3,
    /// 0.5, 2) called at unscaled time 10 blends down at 1.4 per second and starts blending back at
    /// time 12 plus any paused time.
    /// </summary>
    public static void ChangeTimeScale(float targetScale, float blendTime, float slowdownTime = 0f)
    {
        if (targetScale < 1f)
        {
            global::SoundController.PlayFX(FXSample.SlowMotion);
        }

        // Paused time is reset only while unpaused, so a call made during a pause keeps the time
        // already paused.
        if (Paused == false)
        {
            m_ScalePausedTime = 0f;
        }

        m_ScaleBlendTime = blendTime;
        if (slowdownTime != 0f)
        {
            m_ScaleBackTime = Time.unscaledTime + slowdownTime;
        }
        else
        {
            m_ScaleBackTime = 0f;
        }

        // A target within 0.01 of the current scale is ignored, but the blend time and return time
        // set above still take effect.
        if (EqualUtils.FloatEquals.isZero(targetScale - m_ScaleCurrent, 0.01f))
        {
            return;
        }

        m_ScaleTarget = targetScale;
        if (blendTime > 0.01f)
        {
            m_ScaleSpeed = (targetScale - m_ScaleCurrent) / blendTime;
        }
        else
        {
            m_ScaleCurrent = targetScale;
            // An instant change while paused updates only the stored scale and the physics step;
            // Time.timeScale stays 0 until UpdatePausedTimeScale restores it on unpause.
            if (Paused == false)
            {
                Time.timeScale = m_ScaleCurrent;
            }
            Time.fixedDeltaTime = m_BaseFixedTimeScale * m_ScaleCurrent;
            if (m_ScaleCurrent > 0.8f)
            {
                global::SoundController.StopFX(FXSample.SlowMotion);
            }
        }
    }

    /// <summary>
    /// Every pause change goes through UpdatePausedTimeScale so that Time.timeScale matches the
    /// combined pause state.
    /// </summary>
    public static void ToggleUserPause()
    {
        UserPaused = !UserPaused;
        UpdatePausedTimeScale();
    }

    /// <summary>
    /// Toggling reads the combined code pause state, so with two nested code pauses it removes one
    /// and the game stays paused.
    /// </summary>
    public static void ToggleCodePause()
    {
        CodePaused = !CodePaused;
        UpdatePausedTimeScale();
    }

    public static void SetCodePause(bool value)
    {
        CodePaused = value;
        UpdatePausedTimeScale();
    }

    public static void SetUserPause(bool value)
    {
        UserPaused = value;
        UpdatePausedTimeScale();
    }

    /// <summary>
    /// Clears every nested code pause at once and the player pause only when asked.
    /// </summary>
    public static void ReleaseAllPauses(bool includeUser = false)
    {
        m_CodePauseCount = 0;

        if (includeUser)
        {
            UserPaused = false;
        }

        UpdatePausedTimeScale();
    }

    /// <summary>
    /// Unpausing restores the current slow-motion scale, not 1.
    /// </summary>
    private static void UpdatePausedTimeScale()
    {
        if (Paused)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = m_ScaleCurrent;
        }
    }

    public static bool IsTutorialComplete()
    {
        // Counts as complete when the tutorial is disabled in the build options, without looking
        // at the tutorial stage.
        return BuildOptions.EnableTutorial == false || Instance.TutorialController.TutorialStage == TutorialStageEnum.FINISHED_TUTORIAL;
    }

    /// <summary>
    /// Turns the player's experience into a level through the experience table; returns 1 when the
    /// static data is not available.
    /// </summary>
    public int GetCharacterLevel()
    {
        int tmp_levelNumber;
        if (StaticData.Instance != null)
        {
            tmp_levelNumber = StaticData.Instance.ExpTableData.GetLevel(GameStates.Player.Funds[ArmoryPriceType.EXPERIENCE]);
        }
        else
        {
            tmp_levelNumber = 1;
        }
        return tmp_levelNumber;
    }

    /// <summary>
    /// Turns UICamera mouse and touch input on or off together; in the lobby it also unlocks and
    /// shows the cursor.
    /// </summary>
    private void SetActiveMouseAndTouchInput(bool isActive)
    {
        if (UICamera.currentCamera)
        {
            UICamera tmp_cam = UICamera.currentCamera.GetComponent<UICamera>();
            if (tmp_cam)
            {
                tmp_cam.useTouch = tmp_cam.useMouse = isActive;
            }
        }
        
        if (GameMode == GameMode.Lobby)
        {
            MouseLock = false;
        }
    }

    /// <summary>
    /// Network counterpart of BattleSceneLoad: no player is created here and the level always
    /// starts after the two-frame wait; a missing descriptor or missing settings is logged.
    /// </summary>
    void NetworkBattleSceneLoad()
    {
        NetworkValidateLevelSettings();
        SoundController.CleanUp();
        VoiceSystem.SoundLocksManager.ReleaseAll();

        if (_currentLevelObject != null && _currentLevelSettings != default(LevelSettings))
        {
            GameEvents.LevelInit(_currentLevelSettings);
            if (BattleController.NetworkInitialize(_currentLevelObject, _currentLevelSettings))
            {                
                StartCoroutine(StartLevelCoroutine());
            }
        }
        else
        {
            Debug.LogError("Cannot start battle");
        }
    }

    /// <summary>
    /// Same resolution as ValidateLevelSettings but without the DEVMODE check, so a LevelSettings
    /// already in the scene is accepted in any build when no level was chosen.
    /// </summary>
    void NetworkValidateLevelSettings()
    {
        ScenarioAutoAttached = false;

        LevelSettings tmp_levelSettingsInScene = FindObjectOfType(typeof(LevelSettings)) as LevelSettings;
        if (tmp_levelSettingsInScene != null && _currentLevelObject == null) // debug case
        {
            var tmp_list = StaticData.Instance.LevelObjectData.GetAllLevelObjects();
            foreach (var lvlObject in tmp_list)
            {
                if (lvlObject.Scenario != null)
                {
                    if (lvlObject.Scenario.name == tmp_levelSettingsInScene.transform.name)
                    {
                        _currentLevelObject = lvlObject;
                        _currentLevelSettings = tmp_levelSettingsInScene;
                        Debug.LogWarning("LevelSettings: auto-attached! Do not do this in the production build!");
                        ScenarioAutoAttached = true;
                        return;
                    }
                }
            }
        }

        // No settings in the scene but a chosen level: the level's scenario prefab supplies the
        // LevelSettings.
        if (tmp_levelSettingsInScene == default(LevelSettings) && _currentLevelObject != default(LevelObjectDescriptor))
        {
            if (_currentLevelObject.Scenario == null)
            {
                Debug.LogError("LevelSettings: have no scenario for this!");
                return;
            }
            var tmp_scenario = Instantiate(_currentLevelObject.Scenario);
            _currentLevelSettings = tmp_scenario.GetComponent<LevelSettings>();
            if (_currentLevelSettings == null)
            {
                Debug.LogError("LevelSettings: scenario without settings!");
            }
        }
        else if (tmp_levelSettingsInScene == default(LevelSettings)
                && _currentLevelObject == default(LevelObjectDescriptor))
        {
            Debug.LogError("LevelSettings: who am I?!");
        }
    }
}
