// The start's level scenes and the scenario prefabs that the level data names: what the editor saved for each level.
using System.Collections.Generic;
using System.Linq;
using AckSystem;
using ArrayExtension;
using UnityEngine;
using static SceneKit;

public static class LevelScenes
{
	// A level scene: its camera and listener, the ground and the buildings. The level itself comes with the scenario.
	public static void Build(string sceneName)
	{
		GameObject camera = Tag(Go("Main Camera", null, typeof(Camera), typeof(AudioListener)), "MainCamera");
		camera.transform.position = new Vector3(0f, 2f, -6f);
		BoxCollider ground = Layer(Go("Ground", null, typeof(BoxCollider)), "Environment").GetComponent<BoxCollider>();
		ground.center = new Vector3(0f, -0.5f, 0f);
		ground.size = new Vector3(200f, 1f, 200f);
		// The buildings behind the enemy lines, which a shot over their heads ends on.
		BoxCollider wall = Layer(Go("Wall", null, typeof(BoxCollider)), "Environment").GetComponent<BoxCollider>();
		wall.center = new Vector3(0f, 10f, 40f);
		wall.size = new Vector3(200f, 20f, 1f);
	}

	// The scenarios, by the enemies of each wave; the last level's last wave brings its boss.
	public static void Register()
	{
		GameObject tutorial = Scenario("Tutorial", false, 2, 3);
		Helpers(tutorial, "LevelStart", HelperWidgetEnum.AIM_TUTORIAL, HelperWidgetEnum.FIRE_BUTTON);
		Helpers(tutorial, "FirstWaveEnd", HelperWidgetEnum.RELOAD_BUTTON, HelperWidgetEnum.TAKE_COVER);
		Prefab(tutorial, "Scenarios/Tutorial");
		GameObject mission = Scenario("Mission01", true, 3, 4, 5);
		Helpers(mission, "LevelStart", HelperWidgetEnum.SWAP_WEAPON);
		// The bonus carrier comes down over the field, 10 m ahead of the first cover.
		Add<AckBonusDroneControl>("BonusDrone", mission.transform.Find("Acks/LevelStart"));
		Prefab(mission, "Scenarios/Mission01");
		mission = Swap(Grenadiers(Scenario("Mission02", true, 4, 5, 6)), "Spawn1_0", "Captain");
		Helpers(mission, "FirstWaveEnd", HelperWidgetEnum.CHANGE_COVER);
		Prefab(Pickups(mission), "Scenarios/Mission02");
		Prefab(Turret(PathChoice(Intro(Scenario("Mission03", true, 5, 6, 7)))), "Scenarios/Mission03");
		mission = Swap(Swap(Boss(Scenario("Mission04", true, 5, 6, 6)), "Spawn0_3", "Medic"), "Spawn0_4", "Commander");
		Items(mission, "LevelStart", "Shop/Items/Drone", "Shop/Items/AidKit");
		Helpers(mission, "LevelStart", HelperWidgetEnum.DRONE_BUTTON);
		Helpers(mission, "FirstWaveEnd", HelperWidgetEnum.AID_KIT_BUTTON);
		Prefab(mission, "Scenarios/Mission04");
		Prefab(PvpYard(), "Scenarios/PvpYard");
	}

	static WayPoint Point(string name, Transform parent, float x, float z, CoverType cover = CoverType.CoverCenter)
	{
		WayPoint point = Add<WayPoint>(name, parent);
		point.transform.localPosition = new Vector3(x, 0f, z);
		point.CoverType = cover;
		point.TraverseLinks = new WayPoint[0];
		point.TraverseType = new TraverseLinkType[0];
		return point;
	}

	static void Link(WayPoint from, WayPoint to, TraverseLinkType type)
	{
		from.TraverseLinks = from.TraverseLinks.Add(new[] { to });
		from.TraverseType = from.TraverseType.Add(new[] { type });
	}

	static AckEvent Event(Transform acks, string name, AckActivationType activation, int wave = 0)
	{
		return new AckEvent { Actions = Go(name, acks).transform, ActivationType = activation, WaveIndex = wave };
	}

	// The player's three covers face the enemy covers across the field; each wave's sequences spawn its enemies behind
	// them and send them to a cover; with ally, a bought mercenary joins the player from the first wave.
	static GameObject Scenario(string name, bool ally, params int[] waves)
	{
		LevelSettings level = Add<LevelSettings>(name, null);
		Transform root = level.transform;
		WayPoint spawn = Point("PlayerSpawn", root, 0f, -4f, CoverType.NoCover);
		level.PlayerSpawn = spawn.transform;
		PlayerCover[] covers = new PlayerCover[3];
		for (int i = 0; i < covers.Length; i++)
		{
			covers[i] = Add<PlayerCover>("Cover" + i, root);
			covers[i].transform.localPosition = new Vector3(i == 0 ? 0f : i == 1 ? -5f : 5f, 0f, 0f);
			covers[i].PlayerCoverTransform = Point("Point", covers[i].transform, 0f, 0f).transform;
			covers[i].CamLocalOffset = new Vector3(0.5f, 1.6f, 0f);
		}
		Link(spawn, covers[0].GetComponentInChildren<WayPoint>(), TraverseLinkType.Link);
		for (int i = 1; i < covers.Length; i++)
		{
			Link(covers[0].GetComponentInChildren<WayPoint>(), covers[i].GetComponentInChildren<WayPoint>(), TraverseLinkType.ChangeCover);
			Link(covers[i].GetComponentInChildren<WayPoint>(), covers[0].GetComponentInChildren<WayPoint>(), TraverseLinkType.ChangeCover);
		}

		WayPoint[] enemyCovers = new WayPoint[5];
		for (int i = 0; i < enemyCovers.Length; i++)
		{
			enemyCovers[i] = Point("EnemyCover" + i, root, -6f + 3f * i, 16f, i % 2 == 0 ? CoverType.CoverLeft : CoverType.CoverRight);
			if (i > 0)
			{
				Link(enemyCovers[i], enemyCovers[i - 1], TraverseLinkType.ChangeCover);
				Link(enemyCovers[i - 1], enemyCovers[i], TraverseLinkType.ChangeCover);
			}
		}
		AICharacterController trooper = Resources.Load<AICharacterController>("Prefabs/Enemies/Trooper");
		level.Waves = new LevelWave[waves.Length];
		for (int w = 0; w < waves.Length; w++)
		{
			level.Waves[w] = new LevelWave { MoveToBeforeStart = covers[w % covers.Length], StartDelay = 1f, FinishDelay = 1f, WaitUntillAllDie = true };
			int sequences = Mathf.Min(waves[w], enemyCovers.Length);
			for (int s = 0; s < sequences; s++)
			{
				WayPoint dest = enemyCovers[(2 * s + w) % enemyCovers.Length];
				WayPoint point = Point("Spawn" + w + "_" + s, root, dest.transform.localPosition.x, 30f, CoverType.NoCover);
				Link(point, dest, TraverseLinkType.Link);
				SpawnSequence sequence = point.gameObject.AddComponent<SpawnSequence>();
				sequence.Name = point.name;
				sequence.AutoLaunch = w + 1;
				sequence.Rule = new SpawnRule
				{
					EnemyTemplate = trooper,
					SpawnTag = "",
					RepeatCount = waves[w] / sequences + (s < waves[w] % sequences ? 1 : 0),
					StartDelay = s,
					Delay = 3f,
					StartDest = dest,
					BlockWave = true
				};
			}
		}

		if (ally)
		{
			AllySpawnSequence mercenary = Point("AllySpawn", root, 3f, -4f, CoverType.NoCover).gameObject.AddComponent<AllySpawnSequence>();
			mercenary.MercenaryType = MercenaryType.MT_SNIPER;
			mercenary.AutoLaunch = 1;
			mercenary.StartDest = Point("AllyCover", root, 3f, 1f, CoverType.CoverRight);
			Link(mercenary.GetComponent<WayPoint>(), mercenary.StartDest, TraverseLinkType.Link);
		}
		level.AllyDronePathPoint = Point("DronePath", root, 0f, 6f, CoverType.NoCover);

		// The level's script: its start hides the loading screen; the hints of the tutorial's stages come after.
		AckManager acks = Add<AckManager>("Acks", root);
		acks.Events = new[]
		{
			Event(acks.transform, "LevelStart", AckActivationType.ByLevelStart),
			Event(acks.transform, "FirstWaveEnd", AckActivationType.ByWaveEnd, 0)
		};
		Add<AckHideLoadingScreen>("HideLoadingScreen", acks.Events[0].Actions).ShowHud = true;
		return level.gameObject;
	}

	static void Helpers(GameObject scenario, string ack, params HelperWidgetEnum[] widgets)
	{
		foreach (HelperWidgetEnum widget in widgets)
		{
			Add<AckShowHelper>(widget.ToString(), scenario.transform.Find("Acks/" + ack)).HelperWidget = widget;
		}
	}

	// Makes sure the player has the items that the hints show.
	static void Items(GameObject scenario, string ack, params string[] items)
	{
		foreach (string item in items)
		{
			AckEnsurePlayerHaveItem ensure = Add<AckEnsurePlayerHaveItem>(item.Substring(item.LastIndexOf('/') + 1), scenario.transform.Find("Acks/" + ack));
			ensure.Item = Resources.Load<ShopItemTemplate>(item);
			ensure.Count = 1;
		}
	}

	// The level opens on a view of the enemy lines, the player out of harm, until a tap (or 3 s); then the camera
	// comes back to the player.
	static GameObject Intro(GameObject scenario)
	{
		Transform start = scenario.transform.Find("Acks/LevelStart");
		Add<AckGameStates>("Invulnerable", start).PlayerState = AckGameStates.EPlayer.Invuriable;
		AckCameraFlyTo fly = Add<AckCameraFlyTo>("FlyTo", start);
		fly.Point = Go("IntroView", scenario.transform).transform;
		fly.Point.localPosition = new Vector3(0f, 8f, 2f);
		fly.BlendTime = 1f;
		AckCameraLookTo look = Add<AckCameraLookTo>("LookTo", start);
		look.Point = scenario.transform.Find("EnemyCover2");
		look.BlendTime = 1f;
		Add<AckGameWaitTap>("WaitTap", start).WaitTime = 3f;
		Add<AckCameraReturnToPlayer>("ReturnToPlayer", start).BlendTime = 0.5f;
		Add<AckGameStates>("Vulnerable", start).PlayerState = AckGameStates.EPlayer.Regular;
		return scenario;
	}

	// After the first wave the player falls back to a crossroads and picks the next wave by the sign ahead, on either
	// side of his line of sight: the left cover's or the right one's; either is the last. The left wave's enemies are
	// the left path's, which the mission's main objective has the player clear.
	static GameObject PathChoice(GameObject scenario)
	{
		LevelSettings level = scenario.GetComponent<LevelSettings>();
		PlayerCover crossroads = Add<PlayerCover>("Crossroads", scenario.transform);
		crossroads.transform.localPosition = new Vector3(0f, 0f, -2f);
		crossroads.PlayerCoverTransform = Point("Point", crossroads.transform, 0f, 0f, CoverType.NoCover).transform;
		crossroads.CamLocalOffset = new Vector3(0.5f, 1.6f, 0f);
		for (int i = 0; i < 3; i++)
		{
			WayPoint cover = scenario.transform.Find("Cover" + i + "/Point").GetComponent<WayPoint>();
			Link(cover, crossroads.GetComponentInChildren<WayPoint>(), TraverseLinkType.Link);
			Link(crossroads.GetComponentInChildren<WayPoint>(), cover, TraverseLinkType.Link);
		}
		Transform choice = Add<WayPointAction_WaveSelect>("Choice", crossroads.PlayerCoverTransform).transform;
		foreach (int wave in new[] { 1, 2 })
		{
			GameObject selector = Go(wave == 1 ? "LeftPath" : "RightPath", choice, typeof(WaveSelectorObject), typeof(BoxCollider));
			selector.transform.localPosition = new Vector3(wave == 1 ? -0.3f : 2.7f, 2f, 11f);
			selector.GetComponent<WaveSelectorObject>().WaveIndex = wave + 1;
		}
		foreach (SpawnSequence sequence in scenario.GetComponentsInChildren<SpawnSequence>())
		{
			if (sequence.AutoLaunch == 2) sequence.Rule.SpawnTag = "LeftPath";
		}
		level.Waves[0].MoveToAfterEnd = crossroads;
		level.Waves[1].NextType = LevelWaveNextEnum.CUSTOM;
		level.Waves[1].NextCustomWave = level.Waves.Length;
		return scenario;
	}

	// The left cover holds a mounted gun (endless belt, cooled between bursts): the player at that cover mans it, and it
	// takes the hits meant for him.
	static GameObject Turret(GameObject scenario)
	{
		PlayerCover cover = scenario.transform.Find("Cover1").GetComponent<PlayerCover>();
		WeaponSystem turret = Go("Turret", cover.transform, typeof(WeaponSystem), typeof(WeaponHeatSystem)).GetComponent<WeaponSystem>();
		turret.transform.localPosition = new Vector3(0f, 1.2f, 0.8f);
		turret.Hp = 1500;
		turret.XJoint = turret.YJoint = Go("Gun", turret.transform).transform;
		turret.XRotationSpeed = turret.YRotationSpeed = 10f;
		// Heat is taken on each frame of fire: some 3 s of fire overheat it.
		turret.GetComponent<WeaponHeatSystem>().HeatByShot = 0.5f;
		turret.GetComponent<WeaponHeatSystem>().CoolingBySecond = 25f;
		turret.OperatorDock = Go("Dock", turret.transform).transform;
		turret.OperatorDock.localPosition = new Vector3(0.3f, 0.4f, -2.5f);
		turret.WeaponController = new WeaponController
		{
			WeaponParent = turret.XJoint,
			WeaponSlots = new[] { new WeaponSlot { WeaponInfoContainer = Resources.Load<WeaponInfoContainer>("Weapons/Npc/MountedGun") } },
			FireFlashCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)),
			GrenadeContainer = new List<WeaponController.GrenadeContainerItem>()
		};
		Box(turret.transform, 1f);
		cover.WeaponSystem = turret;
		return scenario;
	}

	// An explosive barrel by the middle enemy cover, and a crate in the field that a shot opens for gold and an item.
	static GameObject Pickups(GameObject scenario)
	{
		DestructibleObjScript barrel = Add<DestructibleObjScript>("Barrel", scenario.transform);
		barrel.transform.localPosition = new Vector3(1.5f, 0f, 16f);
		barrel.ObjectSettings = ScriptableObject.CreateInstance<DestructibleObjSettings>();
		barrel.ObjectSettings.IsExploBurrel = true;
		barrel.ObjectSettings.ExplosionRadius = 4f;
		barrel.ObjectSettings.Damage = 300;
		barrel.ObjectSettings.ParticleSystem = Resources.Load<GameObject>("Prefabs/Effects/Explosion");
		barrel.ObjectSettings.EffectsOverTime = new List<EffectOverTimeType>();
		Box(barrel.transform, 0.8f);
		LevelItemGiver crate = Add<LevelItemGiver>("Crate", scenario.transform);
		crate.transform.localPosition = new Vector3(-2f, 0f, 8f);
		crate.FundReward = new PlayerPureReward { FundList_INSPECTOR_ONLY = new List<PlayerPureReward.CurrencyPair> { new PlayerPureReward.CurrencyPair { PriceType = ArmoryPriceType.GOLD, Amount = 100 } } };
		crate.Items = new[] { ItemEnum.GRENADE, ItemEnum.AID_KIT }.Select(item => new LevelItemGiver_ItemNode { ItemType = item, ModelNode = Go(item.ToString(), crate.transform) }).ToArray();
		Box(crate.transform, 0.8f);
		return scenario;
	}

	// A hit box that the player's shots find: a cube of the given size standing on the ground.
	static void Box(Transform parent, float size)
	{
		BoxCollider box = Layer(Go("HitBox", parent, typeof(HitBox), typeof(BoxCollider)), "HitBox").GetComponent<BoxCollider>();
		box.center = new Vector3(0f, size / 2f, 0f);
		box.size = Vector3.one * size;
	}

	// The PvP map: two covers a side, each with the spawner whose index the server picks (even indices one side,
	// odd ones the other).
	static GameObject PvpYard()
	{
		GameObject yard = Scenario("PvpYard", false);
		MultiplayerSettings settings = yard.AddComponent<MultiplayerSettings>();
		settings.Spawners = new CustomSpawner[4];
		for (int i = 0; i < settings.Spawners.Length; i++)
		{
			bool near = i % 2 == 0;
			float x = i < 2 ? -4f : 4f;
			PlayerCover cover = Add<PlayerCover>("PvpCover" + i, yard.transform);
			cover.transform.localPosition = new Vector3(x, 0f, near ? 0f : 20f);
			cover.transform.localRotation = Quaternion.Euler(0f, near ? 0f : 180f, 0f);
			cover.PlayerCoverTransform = Point("Point", cover.transform, 0f, 0f).transform;
			cover.CamLocalOffset = new Vector3(0.5f, 1.6f, 0f);
			WayPoint point = Point("PvpSpawn" + i, yard.transform, x, near ? -4f : 24f, CoverType.NoCover);
			point.transform.localRotation = cover.transform.localRotation;
			Link(point, cover.GetComponentInChildren<WayPoint>(), TraverseLinkType.Link);
			settings.Spawners[i] = point.gameObject.AddComponent<CustomSpawner>();
			settings.Spawners[i].CustomActivate = true;
			settings.Spawners[i].Rule = new SpawnRule { StartCover = cover, StartDest = cover.GetComponentInChildren<WayPoint>() };
			// The cover's slide path: a point to either side of its own.
			foreach (float side in new[] { -3f, 3f })
			{
				WayPoint end = Point("Slide", cover.transform, side, 0f);
				Link(cover.GetComponentInChildren<WayPoint>(), end, TraverseLinkType.SlideMove);
				Link(end, cover.GetComponentInChildren<WayPoint>(), TraverseLinkType.SlideMove);
			}
		}
		yard.GetComponent<LevelSettings>().Waves = new[] { new LevelWave() };
		// The HUD opens with the round, after its countdown.
		yard.GetComponentInChildren<AckHideLoadingScreen>().ShowHud = false;
		// Each way point has the id that names it to the other players.
		WayPoint[] points = yard.GetComponentsInChildren<WayPoint>();
		for (int i = 0; i < points.Length; i++) points[i].gameObject.AddComponent<NetworkIdentity>().Id = i + 1;
		return yard;
	}

	// The second sequence of each wave brings grenadiers, whose grenades the hazard warnings announce.
	static GameObject Grenadiers(GameObject scenario)
	{
		foreach (SpawnSequence sequence in scenario.GetComponentsInChildren<SpawnSequence>())
		{
			if (sequence.name.EndsWith("_1")) sequence.Rule.EnemyTemplate = Resources.Load<AICharacterController>("Prefabs/Enemies/Grenadier");
		}
		return scenario;
	}

	// One spawn's enemy swapped for another: the medic of the last mission's first wave and the commander beside
	// him, the captain who leads the second mission's second wave.
	static GameObject Swap(GameObject scenario, string spawn, string enemy)
	{
		scenario.transform.Find(spawn).GetComponent<SpawnSequence>().Rule.EnemyTemplate = Resources.Load<AICharacterController>("Prefabs/Enemies/" + enemy);
		return scenario;
	}

	// The last wave ends with the boss: a tougher trooper that the KillBoss objective counts.
	static GameObject Boss(GameObject scenario)
	{
		SpawnSequence last = null;
		foreach (SpawnSequence s in scenario.GetComponentsInChildren<SpawnSequence>()) last = s;
		WayPoint point = Point("BossSpawn", scenario.transform, 0f, 32f, CoverType.NoCover);
		Link(point, last.Rule.StartDest, TraverseLinkType.Link);
		SpawnSequence boss = point.gameObject.AddComponent<SpawnSequence>();
		boss.Name = "Boss";
		boss.AutoLaunch = last.AutoLaunch;
		boss.Rule = new SpawnRule
		{
			EnemyTemplate = Resources.Load<AICharacterController>("Prefabs/Enemies/Boss"),
			SpawnTag = SpawnSequenceController.SPAWN_TAG_BOSS,
			RepeatCount = 1,
			StartDelay = 5f,
			StartDest = last.Rule.StartDest,
			BlockWave = true
		};
		// The boss's fall ends the mission: the camera turns to it and the level finishes with its main objectives
		// (kill all, and the time limit after the level's three) met.
		AckManager acks = scenario.GetComponentInChildren<AckManager>();
		AckEvent death = Event(acks.transform, "BossDeath", AckActivationType.ByKill);
		death.KillFilter = new EnemyInfoFilter { Mode = EnemyInfoFilter.ModeEnum.Specialization, Specialization = AICharacterController.AISpecializationType.Boss };
		acks.Events = acks.Events.Add(new[] { death });
		AckCameraLookTo look = Add<AckCameraLookTo>("LookAtBoss", death.Actions);
		look.Target = AckCameraLookTo.LookToEnum.ContextEnemy;
		look.BlendTime = 0.5f;
		Add<AckForceFinishLevel>("Finish", death.Actions).SetObjectivesStatus = new[]
		{
			new AckForceFinishLevel.NewObjectiveStatus { Index = 0, Status = ObjectiveStatus.Succeeded },
			new AckForceFinishLevel.NewObjectiveStatus { Index = 3, Status = ObjectiveStatus.Succeeded }
		};
		return scenario;
	}
}
