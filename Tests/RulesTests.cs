// The game's rules under the jobs: in the test process on the game's own classes and data, when a mission opens,
// energy coming back and the paths over the waypoints; through the start, the daily reward past its last day, the
// campaign under the helper's shadow at a tutorial stage of no mission, and the items a level takes into battle.
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RulesTests
{
	public RulesTests()
	{
		EngineHost.Reset();
		EngineHost.SetResourceRoots(Path.Combine(AppContext.BaseDirectory, "Resources"));
		BuildOptionsInfoContainer options = ScriptableObject.CreateInstance<BuildOptionsInfoContainer>();
		options.EnableTutorial = false;
		typeof(MainController).GetProperty("BuildOptions").SetValue(null, options);
	}

	[Fact]
	// Past the tutorial a mission opens once the one before it is won and the player has its level (200 experience
	// make level 2); the debug option opens them all. The last mission counts as won in the difficulty it was won in.
	public void MissionsOpenByTheirRules()
	{
		LevelObjectDescriptor mission02 = StaticData.Instance.LevelObjectData.GetLevelObjectByLevelName("Mission02");
		GameState states = MainController.GameStates = new GameState();
		Assert.Equal(LevelLockStateEnum.LOCK_BY_PREVIOUS_LEVEL, mission02.LevelLockState);
		LevelStateInfo mission01 = states.Levels.Info("Mission01");
		mission01.Completed = true;
		// Won, with its main objective.
		mission01.Stats.FinishedObjectives = new[] { true, false, false };
		states.Player.Funds[ArmoryPriceType.EXPERIENCE] = 199;
		Assert.Equal(LevelLockStateEnum.LOCK_BY_PLAYER_LEVEL, mission02.LevelLockState);
		states.Player.Funds[ArmoryPriceType.EXPERIENCE] = 200;
		Assert.Equal(LevelLockStateEnum.UNLOCK, mission02.LevelLockState);
		states.Player.Funds[ArmoryPriceType.EXPERIENCE] = 0;
		mission01.Completed = false;
		MainController.BuildOptions.UnlockLevels = true;
		Assert.Equal(LevelLockStateEnum.UNLOCK, mission02.LevelLockState);

		states.Levels.Info("Mission04", StateLevels.ELevelDatabase.HARD).Completed = true;
		Assert.True(states.Levels.IsLastLevelComplete(StateLevels.ELevelDatabase.HARD));
		Assert.False(states.Levels.IsLastLevelComplete(StateLevels.ELevelDatabase.DEFAULT));
	}

	[Fact]
	// Each 90 s begun and ended bring a point of both energies back, up to 100, and the rest of the time counts
	// toward the next point; energy above 100 (a reward's) stays.
	public void EnergyComesBackAPointAPeriodUpToTheMaximum()
	{
		PlayerFund funds = new PlayerFund();
		funds[ArmoryPriceType.ENERGY_PVE] = 50;
		funds[ArmoryPriceType.ENERGY_PVP] = 99;
		funds.LastEnergyTick = TimeTracker.TimeInFrame - 200;
		funds.UpdateEnergyAmount();
		Assert.Equal((52, 100), (funds[ArmoryPriceType.ENERGY_PVE], funds[ArmoryPriceType.ENERGY_PVP]));
		// The clock may tick on by a second meanwhile.
		Assert.InRange(funds.GetNextEnergyRegenTime(), 69, 70);
		funds[ArmoryPriceType.ENERGY_PVE] = 120;
		funds.LastEnergyTick = TimeTracker.TimeInFrame - 1000;
		funds.UpdateEnergyAmount();
		Assert.Equal((120, 100), (funds[ArmoryPriceType.ENERGY_PVE], funds[ArmoryPriceType.ENERGY_PVP]));
	}

	static void Links(WayPoint from, WayPoint[] to, params TraverseLinkType[] types)
	{
		from.TraverseLinks = to;
		from.TraverseType = types;
	}

	[Fact]
	// A path takes the fewest links and goes against them only by back links, when asked to; the isolated path takes
	// any link either way. A point unlinked (before its object is destroyed) is no longer in the others' links, and
	// their other links keep their types; a list attached to a leaf (an undock's ways) follows its links.
	public void WaypointPathsFollowTheLinks()
	{
		WaypointsController.Initialize();
		WayPoint a = null, b = null, c = null, d = null, e = null;
		EngineHost.Build(() =>
		{
			WayPoint[] points = new WayPoint[5];
			for (int i = 0; i < points.Length; i++)
				points[i] = new GameObject("ABCDE".Substring(i, 1)).AddComponent<WayPoint>();
			(a, b, c, d, e) = (points[0], points[1], points[2], points[3], points[4]);
			Links(a, new[] { b, e }, TraverseLinkType.Link, TraverseLinkType.ChangeCover);
			Links(b, new[] { c, a }, TraverseLinkType.Link, TraverseLinkType.BackLink);
			Links(c, new[] { d, b }, TraverseLinkType.Link, TraverseLinkType.BackLink);
			Links(d, new[] { c }, TraverseLinkType.BackLink);
			Links(e, new[] { d }, TraverseLinkType.Link);
		});

		Assert.Equal(new[] { a, e, d }, WaypointsController.FindPath(a, d));
		Assert.Empty(WaypointsController.FindPath(d, a, false));
		Assert.Equal(new[] { d, c, b, a }, WaypointsController.FindPath(d, a));
		Assert.Equal(new[] { e, a }, WaypointsController.FindIsolatedPath(e, a));
		e.UnlinkAll();
		Assert.Equal(new[] { b }, a.TraverseLinks);
		d.FindLeavesAndAttach(new[] { a }, TraverseLinkType.PossibleUndock);
		Assert.Equal(new[] { c, a }, d.TraverseLinks);
		c.UnlinkAll();
		Assert.Equal(new[] { TraverseLinkType.BackLink }, b.TraverseType);
		Assert.Equal(new[] { TraverseLinkType.PossibleUndock }, d.TraverseType);
	}

	[Fact]
	// A player who has had all the days' rewards gets into the lobby with none (the daily reward panel, built at each
	// start, shows the last day as today's).
	public void PlayerPastTheLastRewardDayGetsIntoTheLobby()
	{
		string save = ServerTests.SaveOfAPlayerPastTheTutorial();
		GameState states = new GameState();
		states.GlobalVars.Integer[TutorialController.TutorialParamName] = (int)TutorialStageEnum.FINISHED_TUTORIAL;
		states.Player.DailyRewardDay = StaticData.Instance.DailyRewardData.Container.Days.Count;
		states.SaveStates();
		using (new ServerTests.RunningServer())
		using (StartedGame game = new StartedGame(save))
		{
			Assert.True(ServerTests.Until("[LobbyPanel]", game));
			Assert.DoesNotContain("[DailyRewardPanel]", game.Screen());
		}
	}

	// A new save of a player at the tutorial's stage, at level 3 (as the missions before would have made him).
	static StartedGame AtTutorialStage(TutorialStageEnum stage)
	{
		StartedGame game = new StartedGame(ServerTests.SaveOfAPlayerPastTheTutorial(stage, 500));
		game.Input("wait 5");
		return game;
	}

	[Fact]
	// At a tutorial stage that plays no mission of its own (hiring the mercenary), the helper's shadow covers the
	// campaign: a tap there opens nothing, and the hint stays.
	public void CampaignAtAStageOfNoMissionIsUnderTheShadow()
	{
		using (StartedGame game = AtTutorialStage(TutorialStageEnum.BUY_MERCENARY))
		{
			game.Input("tap Campaign");
			game.Input("wait 1");
			string screen = game.Screen();
			Assert.DoesNotContain("[MissionPanel]", screen);
			Assert.Contains("TextLabel: Open your squad", screen);
		}
	}

	[Fact]
	// At level 2 (the first mission won online) a player has two item slots: of three items bought on the mission's
	// panel, two go into the battle.
	public void ItemsGoIntoBattleAsManyAsTheLevelHasSlots()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = ShopTests.InTheLobby())
		{
			ShopTests.WinTheFirstMission(game);
			foreach (string line in new[] { "tap Frag Grenade", "tap Aid Kit", "tap Combat Drone", "wait 1", "tap PlayButton", "wait 15" })
				game.Input(line);
			Assert.Equal(2, Regex.Matches(Regex.Match(game.Screen(), @"\[HudPanel\][^\[]*").Value, "button InventoryItem \"1\"").Count);
		}
	}
}
