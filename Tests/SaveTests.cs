// The save file (cache.dat) as the game's own state classes write and read it, in the test process: every state
// comes back, a damaged or foreign file loads as a new player's, an older save with fewer level databases is read,
// and a section of a newer version ends the reading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SaveTests
{
	public SaveTests()
	{
		EngineHost.PersistentDataPath = StartedGame.NewSaveFolder();
		Directory.CreateDirectory(EngineHost.PersistentDataPath);
		EngineHost.SetResourceRoots(Path.Combine(AppContext.BaseDirectory, "Resources"));
		typeof(MainController).GetProperty("BuildOptions").SetValue(null, ScriptableObject.CreateInstance<BuildOptionsInfoContainer>());
	}

	// The states read from the file as the game reads them at its start (the readers look at MainController's).
	static GameState Load(string fileName = GameState.DefaultFileName)
	{
		GameState states = MainController.GameStates = new GameState();
		states.LoadStates(fileName);
		return states;
	}

	// What a state writes of itself.
	static byte[] Bytes(GameState states, string name)
	{
		MemoryStream stream = new MemoryStream();
		states.GetState(name).Write(stream);
		return stream.ToArray();
	}

	[Fact]
	// A player's states, set away from their defaults, come back from the file as they were written: the player, the
	// levels, the shop, the settings and the game's variables.
	public void StatesComeBackFromTheFile()
	{
		GameState saved = Load();
		StatePlayer player = saved.Player;
		player.Nick = "Игрок";
		player.IsVip = true;
		player.DailyRewardDay = 3;
		player.ArmorEnhanceLevel = 2;
		foreach (ArmoryPriceType type in Enum.GetValues(typeof(ArmoryPriceType)))
			player.Funds[type] = 10 + (int)type;
		// A save later than this launch (as one written in this process can be) restarts the energy clock from the
		// launch: it starts there.
		player.Funds.LastEnergyTick = TimeTracker.LaunchTime;
		player.Equip.PrimarySlotKey = "Rifle";
		player.Equip.SecondarySlotKey = "Pistol";
		player.Equip.Items.Add("Grenade");
		player.DiamondDoubleRate = false;
		player.RouletteTryCount = 4;
		LevelStateInfo level = saved.Levels.Info("Mission01");
		level.Completed = level.ShowBriefing = true;
		level.Stats = new LevelStatistics { Scores = 5, InflictedDamage = 6.5f, EnemyKills = 7, FinishedTime = 80.25f, FinishedObjectives = new[] { true, false, true } };
		level.GlobalStats = new LevelStatistics { EnemyKills = 8, HeadShootKills = 9, ShootsDone = 10, ItemsUsed = new[] { 1, 2 }, CoinsRecived = 11 };
		saved.Levels.CollectedCrystals.Add("Crystal");
		saved.Levels.ChallengeLevelCalls.Add(3);
		saved.Levels.LastChallengeLevelIndex = saved.Levels.MaxChallengeLevelStage = 2;
		saved.Levels.MaxChallengeWave = saved.Levels.ChallengeHighscore = 12;
		saved.Shop.WeaponSlotInfo("Rifle").EnhanceLevel = saved.Shop.WeaponSlotInfo("Rifle").BlueprintLevel = 1;
		saved.Shop.WeaponSlotInfo("Rifle").Buyed = true;
		saved.Shop.ItemSlotInfo("Grenade").Counters[0] = 3;
		saved.Shop.MercenarySlotInfo("Hawk").Exp = 40;
		saved.Shop.PackSlotInfo("Pack").Buyed = true;
		saved.Shop.ArmorSlotInfo("Helmet").EnhanceLevel = 2;
		saved.Shop.SkillSlotInfo("Skill").Level = 3;
		saved.Shop.GetTransactionToken("Product", "Token", "Order", "Receipt").Processed = true;
		saved.Settings.SensvityValue = 0.75f;
		saved.Settings.EnableSounds = saved.Settings.EnableMusic = saved.Settings.ShowSmartAdvisor = false;
		saved.Settings.InvertAxis = true;
		saved.GlobalVars.String["language"] = "2";
		saved.GlobalVars.Integer["TutorialStage"] = 7;
		saved.SaveStates();

		GameState loaded = Load();
		Assert.False(loaded.LoadFailed);
		foreach (string name in new[] { "Player", "Levels", "Shop", "Settings", "Vars" })
			Assert.True(Bytes(saved, name).AsSpan().SequenceEqual(Bytes(loaded, name)), name + " differs");
	}

	[Fact]
	// A file that isn't a save, a save cut short or one whose signature doesn't hold loads as a new player's states,
	// and the load tells that it failed (the server is then asked to reset the funds); so does a missing file. What the
	// player does next is saved over it.
	public void DamagedOrForeignFileLoadsAsANewPlayer()
	{
		Assert.True(Load().LoadFailed);
		GameState saved = Load();
		saved.Player.Funds[ArmoryPriceType.GOLD] = 99;
		saved.SaveStates();
		byte[] save = File.ReadAllBytes(Path.Combine(EngineHost.PersistentDataPath, GameState.DefaultFileName));
		File.WriteAllBytes(Path.Combine(EngineHost.PersistentDataPath, "cut.dat"), save.AsSpan(0, save.Length - 8).ToArray());
		File.WriteAllText(Path.Combine(EngineHost.PersistentDataPath, "foreign.dat"), "not a save");
		save[0] ^= 1;
		File.WriteAllBytes(Path.Combine(EngineHost.PersistentDataPath, "unsigned.dat"), save);
		foreach (string file in new[] { "cut.dat", "foreign.dat", "unsigned.dat" })
		{
			GameState states = MainController.GameStates = new GameState();
			states.Player.Funds[ArmoryPriceType.GOLD] = 99;
			states.LoadStates(file);
			Assert.True(states.LoadFailed, file);
			Assert.Equal(4000, states.Player.Funds[ArmoryPriceType.GOLD]);
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, states.Player.NetworkLogin);
			states.Player.Nick = "Ace";
			states.SaveStates(file);
			Assert.Equal("Ace", Load(file).Player.Nick);
		}
	}

	[Fact]
	// A save of a version with fewer level databases reads those it has, and the rest of the levels' section and the
	// states after it come back.
	public void SaveWithFewerLevelDatabasesComesBack()
	{
		GameState saved = Load();
		typeof(StateLevels).GetField("m_Levels", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(saved.Levels, new[] { new Dictionary<string, LevelStateInfo>(), new Dictionary<string, LevelStateInfo>() });
		saved.Levels.Info("Mission01").Completed = true;
		saved.Levels.CollectedCrystals.Add("Crystal");
		saved.Levels.ChallengeHighscore = 12;
		saved.Settings.InvertAxis = true;
		saved.SaveStates();

		GameState loaded = Load();
		Assert.False(loaded.LoadFailed);
		Assert.True(loaded.Levels.Info("Mission01").Completed);
		Assert.Equal(new[] { "Crystal" }, loaded.Levels.CollectedCrystals);
		Assert.Equal(12, loaded.Levels.ChallengeHighscore);
		Assert.True(loaded.Settings.InvertAxis);
	}

	[Fact]
	// A section written by a newer version of its state ends the reading: the states before it are read, the rest
	// keep their defaults, and the load hasn't failed.
	public void NewerSectionEndsTheReading()
	{
		GameState saved = Load();
		saved.Player.Nick = "Ace";
		saved.Settings.InvertAxis = true;
		saved.GlobalVars.Integer["TutorialStage"] = 7;
		saved.Settings.RegisterWriter(3, stream => stream.WriteByte(1));
		saved.SaveStates();

		GameState loaded = Load();
		Assert.False(loaded.LoadFailed);
		Assert.Equal("Ace", loaded.Player.Nick);
		Assert.False(loaded.Settings.InvertAxis);
		Assert.Equal(0, loaded.GlobalVars.Integer["TutorialStage"]);
	}
}
