// The start's level scenes and the scenario prefabs that the level data names: what the editor saved for each level.
using AckSystem;
using ArrayExtension;
using UnityEngine;
using static SceneKit;

public static class LevelScenes
{
	// A level scene: its camera and listener, and the ground. The level itself comes with the scenario.
	public static void Build(string sceneName)
	{
		GameObject camera = Tag(Go("Main Camera", null, typeof(Camera), typeof(AudioListener)), "MainCamera");
		camera.transform.position = new Vector3(0f, 2f, -6f);
		BoxCollider ground = Layer(Go("Ground", null, typeof(BoxCollider)), "Environment").GetComponent<BoxCollider>();
		ground.center = new Vector3(0f, -0.5f, 0f);
		ground.size = new Vector3(200f, 1f, 200f);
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
		Prefab(mission, "Scenarios/Mission01");
		mission = Grenadiers(Scenario("Mission02", true, 4, 5, 6));
		Helpers(mission, "FirstWaveEnd", HelperWidgetEnum.CHANGE_COVER);
		Prefab(mission, "Scenarios/Mission02");
		Prefab(Scenario("Mission03", true, 5, 6, 7), "Scenarios/Mission03");
		mission = Boss(Scenario("Mission04", true, 5, 6, 6));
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
		}
		yard.GetComponent<LevelSettings>().Waves = new[] { new LevelWave() };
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
		return scenario;
	}
}
