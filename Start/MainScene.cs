// The start's logo and main scenes and the GUI prefab: what the editor saved for them. Art is blank.
using System;
using System.Linq;
using Gui;
using Gui.Mono;
using Gui.Panels;
using UnityEngine;
using static SceneKit;

public static class MainScene
{
	static GameObject s_Gui;

	// The GUI prefab and the menu assets that the data files name (town models, weapon cases).
	public static void Register()
	{
		EngineHost.Build(() =>
		{
			s_Gui = GuiPrefab();
			ModelObserverScript observer = Add<ModelObserverScript>("Hawk", null);
			observer.CameraObserver = Add<Camera>("CameraObserver", observer.transform);
			observer.TownCharacterController = Town(observer.transform);
			Prefab(observer.gameObject, "Prefabs/Town/Hawk");
			Prefab(Case("Green"), "Prefabs/Cases/Green");
			Prefab(Case("Purple"), "Prefabs/Cases/Purple");
		});
	}

	// A character model of the menus, holding the weapon models under WeaponParent.
	static TownCharacterController Town(Transform parent)
	{
		return Wire(Go("Model", parent, typeof(Animator)).AddComponent<TownCharacterController>());
	}

	// A weapon case: it flies in and opens, telling CaseEventCatcher at the end of each.
	static GameObject Case(string name)
	{
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		EngineHost.Layer(controller, "Base", 1f);
		EngineHost.State(controller, 0, "Idle", null);
		EngineHost.State(controller, 0, "CaseMove", EngineHost.Clip("CaseMove", 1f, false, new AnimationEvent { time = 1f, functionName = "CaseMoveEnd" }));
		EngineHost.State(controller, 0, "CaseOpen", EngineHost.Clip("CaseOpen", 1f, false, new AnimationEvent { time = 1f, functionName = "CaseOpen" }));
		GameObject go = Go(name, null, typeof(Animator));
		go.GetComponent<Animator>().runtimeAnimatorController = controller;
		return go;
	}

	public static void BuildLogo()
	{
		LogoScript logo = Add<LogoScript>("Logo", null);
		logo.ShowTime = 1.5f;
		logo.Height = 256f;
		logo.Curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		logo.LogoTexture = new Texture2D(512, 256);
	}

	// MainController with its settings, network client and status assistant, and an instance of the GUI prefab.
	public static void Build()
	{
		MainController main = Add<MainController>("MainController", null);
		main.gameObject.AddComponent<GlobalStatusAssistant>();
		main.BuildOptionsInfo = ScriptableObject.CreateInstance<BuildOptionsInfoContainer>();
		main.BuildOptionsInfo.Server = BuildOptionsInfoContainer.ServerType.LOCAL;
		main.BuildOptionsInfo.EnableTutorial = true;
		main.LevelLoadingProgressFactor = 1f;
		main.PlayerPrefab = Resources.Load<GameObject>("Prefabs/Player");
		main.CamTrackPlayerPrefab = Resources.Load<GameObject>("Prefabs/CamTrackPlayer");
		main.GuiPrefab = s_Gui;
		main.EffectsController = new EffectsController();
		main.SoundController = new SoundController();
		main.BattleController = new BattleController();
		main.HazardWarningController = new HazardWarningSystem();
		main.TutorialController = new TutorialController();
		Wire(main);
		// Blank sounds, one to each clip field (SoundController.Play2DSound reads their length).
		foreach (var f in typeof(SoundController).GetFields().Where(f => f.FieldType == typeof(AudioClip) || f.FieldType == typeof(AudioClip[])))
		{
			f.SetValue(main.SoundController, f.FieldType == typeof(AudioClip) ? new AudioClip() : new[] { new AudioClip() });
		}
		main.SoundController.SlowMotion = new LoopedTripleSound { Intro = new AudioClip(), Loop = new AudioClip(), Outro = new AudioClip() };
		// A blank looped track for each music signal that the game plays, and the scene's camera with its listener.
		main.SoundController.MusicController.Nodes = new[] { JukeBox.MusicSignal.Town, JukeBox.MusicSignal.Battle }.Select(s => new JukeBox.Node { Signal = s, Sample = new AudioClip(), Looped = true }).ToArray();
		Tag(Go("Main Camera", null, typeof(Camera), typeof(AudioListener)), "MainCamera");
		Wire(Add<NetClient.Core.NetworkClient>("NetworkClient", main.transform));
		BattleAssets.Fill(main);
		UnityEngine.Object.Instantiate(s_Gui).name = s_Gui.name;
	}

	// GuiController on a UIRoot with its camera (orthographic, a unit to a pixel), the second root, the item prefabs
	// and every panel the code registers.
	static GameObject GuiPrefab()
	{
		GameObject root = Go("Gui", null, typeof(UIRoot), typeof(Camera), typeof(UICamera));
		GameObject add = Go("RootAdd", null, typeof(UIRoot));
		Camera camera = root.GetComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = UnityEngine.Screen.height / 2;
		GuiController gui = root.AddComponent<GuiController>();
		gui.InputManager = new InputManager { TouchXSpeed = 0.2f, TouchYSpeed = 0.2f };
		gui.RootAddPrefab = Prefab(add);
		gui.GuiPrefabHolder = new GuiPrefabHolder();
		foreach (var f in typeof(GuiPrefabHolder).GetFields())
		{
			f.SetValue(gui.GuiPrefabHolder, f.FieldType == typeof(GameObject) ? Item(f.Name, null) : Item(f.Name, f.FieldType).GetComponent(f.FieldType));
		}
		GuiPrefabHolder items = gui.GuiPrefabHolder;
		Label("Label", items.DebugButton.transform);
		items.InventoryWeaponObject.TierStarObject.transform.parent = Widget(Go("TierStars", items.InventoryWeaponObject.transform), typeof(UIGrid)).transform;
		items.MapObject.gameObject.AddComponent<CustomUICenterOnClick>();
		items.MapObjectObjective.AddComponent<UISprite>();
		// Groups that the items' code shows and hides hold their widgets; an inspector's weapon panel fades as one.
		items.MapObject.ObjectiveRequiredCountLabel.transform.SetParent(items.MapObject.LockedGroup.transform, false);
		items.AchievementObject.ClaimButton.transform.SetParent(items.AchievementObject.ClaimGroup.transform, false);
		items.ModeToggle.LockButton.transform.SetParent(items.ModeToggle.LockGroup.transform, false);
		items.WeaponInfoContainer.TweenAlpha = (TweenAlpha)Widget(items.WeaponInfoContainer.gameObject, typeof(TweenAlpha));
		items.WeaponInfoContainer.TweenAlpha.from = 0f;
		items.PvpRewardInfo.gameObject.AddComponent<CenteredGrid>();
		// A team's name shows in battle, its result at the end.
		items.TeamResultContainer.TeamLabel.transform.SetParent(items.TeamResultContainer.TeamGroup.transform, false);
		items.TeamResultContainer.ResultLabel.transform.SetParent(items.TeamResultContainer.ResultGroup.transform, false);
		Wire(items.DailyRewardObject.gameObject.AddComponent<TweenAnimationGroup>()).IsShowGroup = true;
		Wire(items.DailyRewardObject.gameObject.AddComponent<TweenAnimationGroup>());

		Type[] types = typeof(BasePanel).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(BasePanel)) && !t.IsAbstract).ToArray();
		Type[] battle = { typeof(HudPanel), typeof(PlayerInfoPanel), typeof(BattleActionPanel), typeof(BattleWeaponPanel), typeof(CrosshairPanel), typeof(TimerPanel), typeof(EnemyMarkersPanel) };
		foreach (Type t in types.Where(t => !types.Any(s => s.BaseType == t)))
		{
			// Saved hidden, but for the settings, whose initialization looks up its debug buttons' labels.
			GameObject go = Go(t.Name, (battle.Contains(t) ? add : root).transform, typeof(UIPanel));
			BasePanel panel = (BasePanel)go.AddComponent(t);
			panel.Panel = go.GetComponent<UIPanel>();
			// The sensitivity bar is a slider that the finger sets.
			if (panel is SettingsPanel sensitivity) sensitivity.SensvityProgressBar = (UISlider)Widget(Go("SensvityProgressBar", go.transform), typeof(UISlider));
			Wire(panel);
			go.SetActive(t == typeof(SettingsPanel));
		}
		T P<T>() where T : BasePanel { return root.GetComponentInChildren<T>(true) ?? add.GetComponentInChildren<T>(true); }

		BasePanel top = P<TopPanel>(), bottom = P<BottomNavigationPanel>(), render = P<PlayerRenderPanel>();
		P<LobbyPanel>().SubPanelObjects = new[] { top, bottom, render };
		// The bottom bar is the lobby's: it shows anew on each return there, re-reading its badges and giving the
		// tutorial's next hint.
		P<MarketPanel>().SubPanelObjects = new[] { top, render };
		P<InventoryPanel>().SubPanelObjects = new[] { top, render };
		P<MercenaryPanel>().SubPanelObjects = new[] { top };
		P<AchievementsPanel>().SubPanelObjects = new[] { top, bottom };
		P<MissionPanel>().SubPanelObjects = new[] { top, bottom };
		P<MultiplayerPanel>().SubPanelObjects = new[] { top, bottom };
		P<BuyCreditsPanel>().SubPanelObjects = new[] { top, bottom };
		P<BuyDiamondsPanel>().SubPanelObjects = new[] { top, bottom };
		P<HudPanel>().AssignPanels = add.GetComponentsInChildren<BasePanel>(true).Where(p => !(p is HudPanel)).ToArray();
		// They show with the HUD too when it is opened anew while open (taking a weapon system's control does so).
		P<HudPanel>().SubPanelObjects = P<HudPanel>().AssignPanels;
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true).Concat(add.GetComponentsInChildren<Transform>(true)))
		{
			if (new[] { "NavigationButtonsParent", "WeaponTypeToggleParent", "MarketTypeButtonParent", "MeracenaryToggleParent", "GameModeToggleParent" }.Contains(t.name)) t.gameObject.AddComponent<CenteredGrid>();
			if (t.name.EndsWith("TeamPlayerInfoParent")) t.gameObject.AddComponent<StairsGrid>();
		}
		P<DailyRewardPanel>().RewardParent.AddComponent<CenteredGrid>();
		// A won mission's objectives, a star each (a tap tells the objective).
		BattleRewardPanel reward = P<BattleRewardPanel>();
		reward.ObjectiveInfos = Enumerable.Range(1, 3).Select(i => Widget(Go("Objective" + i, reward.transform), typeof(UIButton))).Select(b => new Gui.Panels.ObjectiveInfo { Button = (UIButton)b, Sprite = b.GetComponent<UISprite>() }).ToArray();
		// A case's reward (what it gave, its weapon and the claim button) fades in once the case opens.
		OpenCasePanel openCase = P<OpenCasePanel>();
		openCase.RewardTweeners = new Component[] { openCase.HeadLabel, openCase.DescriptionLabel, openCase.WeaponObjectParent.transform, openCase.ClaimButton }.Select(c => (UITweener)Widget(c.gameObject, typeof(TweenAlpha))).ToArray();
		foreach (TweenAlpha a in openCase.RewardTweeners) a.from = 0f;
		// Panels that others subscribe to while initializing come first.
		P<PvPLoadingScreenPanel>().InitializeOrder = 3;
		P<MultiplayerPanel>().InitializeOrder = P<ClaimPanel>().InitializeOrder = P<RenamePanel>().InitializeOrder = 2;
		P<ProfilePanel>().InitializeOrder = P<SettingsPanel>().InitializeOrder = 1;
		SettingsPanel settings = P<SettingsPanel>();
		foreach (Component c in new Component[] { settings.SensvityProgressBar, settings.InvertAxisToggle, settings.EnableSoundToggle, settings.EnableMusicToggle })
			c.transform.SetParent(settings.MainGroup.transform, false);
		settings.MissionNameLabel.transform.SetParent(settings.BattleGroup.transform, false);
		settings.DebugButtonsParent.transform.SetParent(settings.DebugGroup.transform, false);
		settings.ObjectiveInfoParent.transform.SetParent(settings.BattleGroup.transform, false);
		P<TutorialLoadScreenPanel>().PanelType = BasePanel.PanelTypeEnum.InstantDisable;
		MultiplayerPanel multiplayer = P<MultiplayerPanel>();
		foreach (Component c in new Component[] { multiplayer.PlayButton, multiplayer.OnBattleEnergyLabel }) c.transform.SetParent(multiplayer.PlayGroup.transform, false);
		foreach (Component c in new Component[] { multiplayer.ModeLabel, multiplayer.TimerLabel }) c.transform.SetParent(multiplayer.PendingGroup.transform, false);
		TimerPanel timer = P<TimerPanel>();
		timer.TimeLabel.transform.SetParent(timer.TimerGroupObject.transform, false);
		foreach (Component c in new Component[] { timer.WaveLabel, timer.ScoreLabel }) c.transform.SetParent(timer.SurviveGroup.transform, false);
		foreach (Component c in new Component[] { timer.YourScoreLabel, timer.EnemyScoreLabel, timer.FragLimitLabel, timer.MultiplayerTimerLabel }) c.transform.SetParent(timer.MultiplayerGroup.transform, false);
		// The top bar's connection bars; a tap on them shows the ping.
		WifiSignalWidget wifi = Wire(Add<WifiSignalWidget>("WifiSignalWidget", top.transform));
		wifi.SignalSprites = Enumerable.Range(0, 4).Select(i => Sprite("Signal" + i, wifi.transform)).ToArray();

		LobbyPanel lobby = P<LobbyPanel>();
		lobby.CampaingButtonInfo.GameMode = GameMode.RegularBattle;
		lobby.CampaingButtonInfo.MainLabelKey = "mode\\campaign";
		lobby.MultiplayerButtonInfo.GameMode = GameMode.DeathMatch;
		lobby.MultiplayerButtonInfo.MainLabelKey = "mode\\multiplayer";
		lobby.ChallangeButtonInfo.GameMode = GameMode.Challenge;
		lobby.ChallangeButtonInfo.MainLabelKey = "mode\\challenge";
		InventoryPanel inventory = P<InventoryPanel>();
		inventory.GearParents = new[] { Widget(Go("GearParent1", inventory.transform), typeof(UIGrid)).gameObject, Widget(Go("GearParent2", inventory.transform), typeof(UIGrid)).gameObject };
		inventory.GearChildCount = 2;
		HudPanel hud = P<HudPanel>();
		// An item takes the touch on its own collider, which its script switches off at a count of 0.
		InventoryItemScript slot = Go("InventoryItem", null, typeof(UIWidget), typeof(BoxCollider2D), typeof(UIEventTrigger)).AddComponent<InventoryItemScript>();
		slot.Button = slot.GetComponent<UIEventTrigger>();
		hud.HudController.InventoryItemPrefab = Prefab(Wire(slot).gameObject);
		hud.DamageDirectionController.DamageDirectionPrefab = Item("DamageDirection", typeof(DamageDirectionScript));
		hud.DamageMessageController.DamageMessagePrefab = Item("DamageMessage", typeof(DamageMessageScript));
		// A damage number fades out as it flies, and like the markers it takes no touch (a drag may start on it).
		DamageMessageScript message = hud.DamageMessageController.DamageMessagePrefab.GetComponent<DamageMessageScript>();
		message.TweenAlpha = (TweenAlpha)Widget(message.gameObject, typeof(TweenAlpha));
		message.TweenAlpha.from = 1f;
		message.TweenAlpha.to = 0f;
		message.GetComponent<BoxCollider2D>().enabled = false;
		hud.BattlePersonInfoController.PersonInfoPrefab = Item("PersonInfo", typeof(UISprite));
		Widget(Go("Health", hud.BattlePersonInfoController.PersonInfoPrefab.transform), typeof(UIProgressBar));
		Widget(hud.RageInfoController.TrailLabel.gameObject, typeof(TweenPosition));
		// The rampage label shows on the rage panel, which fades in for a rampage.
		hud.RageInfoController.TrailLabel.transform.SetParent(hud.RageInfoController.RagePanelTweenAlpha.transform, false);
		hud.RageInfoController.TrailLabel.GetComponent<UILabel>().text = "Rampage!";
		hud.BonusInfoController.BonusInfoPrefab = Item("BonusInfo", typeof(UISprite));
		Label("Time", hud.BonusInfoController.BonusInfoPrefab.transform);
		hud.BonusInfoController.BonusSpriteNames = Enum.GetNames(typeof(BonusType)).Select(n => "bonus_" + n.ToLowerInvariant()).ToArray();
		hud.UpdateFrequente = 0.2f;
		hud.DamageMessageController.DamageMessageCount = hud.DamageDirectionController.DamageDirectionCount = 5;
		hud.DamageMessageController.LifeTime = 1f;
		hud.DamageDirectionController.CircleRadius = 100f;
		hud.RageInfoController.TrailLabel.TrailLength = hud.HudController.ItemGetTrailLabel.TrailLength = 3;
		hud.RageInfoController.TrailLabel.TrailTime = hud.HudController.ItemGetTrailLabel.TrailTime = 0.2f;
		EnemyMarkersPanel markers = P<EnemyMarkersPanel>();
		markers.MarkersPrefab = Item("Marker", typeof(MarkerScript));
		markers.MarkersPrefab.GetComponent<BoxCollider2D>().enabled = false;
		// A marker's widgets show and hide with its root.
		Transform markerRoot = markers.MarkersPrefab.GetComponent<MarkerScript>().MarkerRoot.transform;
		foreach (Transform t in markers.MarkersPrefab.transform.Cast<Transform>().Where(t => t != markerRoot).ToArray()) t.SetParent(markerRoot, false);
		markers.PreloadCount = 5;
		markers.TimeShowHealthBar = 2f;
		markers.TimeToEnableArrow = 1f;
		markers.ScreenEdgeIndent = 20;
		BattleComboPanel combo = P<BattleComboPanel>();
		combo.BaseScale = 1f;
		combo.ScaleDeltaFactor = 0.1f;
		combo.TweenAlpha.duration = 2f;
		combo.HumanFirstBloodComboInfo = combo.AlienFirstBloodComboInfo = Combo("first_blood");
		combo.HumanKillComboInfoMas = combo.AlienKillComboInfoMas = new[] { Combo("kill"), Combo("double_kill"), Combo("triple_kill") };
		combo.HumanHeadshotComboInfo = combo.AlienHeadshotComboInfo = Combo("headshot");
		combo.ExplosionComboInfo = Combo("explosion");
		combo.AssistComboInfo = Combo("assist");
		CrosshairPanel crosshair = P<CrosshairPanel>();
		crosshair.MinCrosshairSize = 40;
		crosshair.MaxCrosshairSize = 120;
		crosshair.CrosshairSprites = new[] { "Up", "Down", "Left", "Right" }.Select(n => Sprite(n, crosshair.CrosshairWidget.transform)).ToArray();
		P<BossHealthPanel>().HealthColors = new[] { Color.red, Color.yellow, Color.green };
		P<BossWarningPanel>().ShowTime = 2f;
		P<BloodScreenPanel>().HitTime = 0.5f;
		P<BloodScreenPanel>().HitCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
		P<LoadingScreenPanel>().ProgressBarSmoothTime = P<TutorialLoadScreenPanel>().ProgressBarSmoothTime = 0.1f;
		P<HelperController>().SoftnessFactor = 0.1f;
		// The helper's UIPanel is a child, so that its own object stays active and runs its coroutines while hidden.
		HelperController helper = P<HelperController>();
		helper.Panel = Go("Panel", helper.transform, typeof(UIPanel)).GetComponent<UIPanel>();
		foreach (Transform t in helper.transform.Cast<Transform>().Where(t => t != helper.Panel.transform)) t.SetParent(helper.Panel.transform, false);
		helper.gameObject.SetActive(true);
		Label("Label", P<DailyRewardPanel>().ClaimButton.transform, "menu\\claim");
		Label("Label", P<GearUpgradePanel>().UpgradeButton.transform, "menu\\upgrade");
		Label("Label", P<NotEnoughMoneyPanel>().OkButton.transform, "OK");
		P<NotEnoughMoneyPanel>().CreditsColor = Color.yellow;
		P<NotEnoughMoneyPanel>().DiamondsColor = Color.magenta;
		Label("Label", P<BattleFailedPanel>().Button.transform, "OK");
		P<GUICommonScreenLock>().TapLabel.gameObject.AddComponent<LocalizeLabel>().Key = "battle\\tap";
		P<PlayerRenderPanel>().RotateSpeed = 0.5f;
		P<PlayerRenderPanel>().AnimationSmoothness = 5f;
		P<HelperController>().BackTexture.material = new Material((Shader)null);
		P<PlayerRenderPanel>().TownPlayerPrefab = Prefab(Town(null).gameObject);

		GUICommonGodVoice voice = Add<GUICommonGodVoice>("GodVoice", root.transform);
		voice.gameObject.AddComponent<UIPanel>();
		Label("Text", Add<UIWidget>("Container", voice.transform).transform);
		// A debug build's overlay (its frame rate and log line), kept across loads with the GUI.
		DebugOverlay overlay = Wire(Add<DebugOverlay>("DebugOverlay", root.transform));
		// The log message is shown on its line; a tap on the line lets a later, milder message show again.
		overlay.LogMessage.transform.SetParent(overlay.StatusLine.transform, false);
		((UIEventTrigger)Widget(overlay.StatusLine.gameObject, typeof(UIEventTrigger))).onClick.Add(new EventDelegate(overlay, "ResetAlertLevel"));
		return Prefab(root);
	}

	// An item prefab: a widget that takes touches, holding a t (wired) when t is given.
	static GameObject Item(string name, Type t)
	{
		GameObject item = Go(name, null, typeof(UIWidget), typeof(BoxCollider2D));
		if (t != null) Widget(item, t);
		return Prefab(item);
	}

	static BattleComboPanel.ComboInfo Combo(string name)
	{
		return new BattleComboPanel.ComboInfo { SpriteName = "combo_" + name, TextKey = "combo\\" + name };
	}
}
