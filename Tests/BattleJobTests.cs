// The battle's jobs played through the start as a player plays them (battle.md §1): a mission's scripted intro and
// its boss, whose fall ends it; cover, reload, weapons, items and the mounted gun; hits, kills, combos and the
// rampage; the crate, the barrel and the hazards; losing by time and playing again; pausing and leaving; the path
// choice; the mercenary; and the challenge mode, locked in the lobby.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class BattleJobTests
{
	// A player at the tutorial's stage whose battle is the job's mission (offline; the helper leads to it), of that
	// level, past the tutorial's own battle, with what the job needs.
	static string Save(TutorialStageEnum stage, int level, Action<GameState> edit = null)
	{
		string folder = ServerTests.SaveOfAPlayerPastTheTutorial(stage);
		GameState state = new GameState();
		state.GlobalVars.Integer[TutorialController.TutorialParamName] = (int)stage;
		state.Levels.Info("Tutorial").Completed = true;
		state.Player.Funds[ArmoryPriceType.EXPERIENCE] = new[] { 0, 200, 500, 900, 1400, 2000, 2700, 3500 }[level - 1];
		if (edit != null) edit(state);
		state.SaveStates();
		return folder;
	}

	// From the lobby as the helper leads: the campaign and its battle (the helper's shadow covers the rest).
	static void Play(StartedGame game)
	{
		foreach (string line in new[] { "wait 5", "tap HelperEventTrigger", "wait 2", "tap HelperEventTrigger", "wait 10" })
			game.Input(line);
	}

	// Plays on as a player who follows the hints shown and otherwise fires a round from the cover that the arrows
	// show, until the screen shows the text; gives all that it showed.
	static string Fight(StartedGame game, string until, int rounds)
	{
		string printed = "";
		for (int i = 0; i < rounds && !printed.Contains(until); i++)
		{
			string screen = game.Screen();
			printed += screen;
			bool left = screen.Contains("button MoveToLeftCoverButton"), right = screen.Contains("button MoveToRightCoverButton");
			IEnumerable<string> lines = screen.Contains("button HelperEventTrigger") ? new[] { "tap HelperEventTrigger", "wait 1" } :
				left || right ? BattleTests.ShootRound(left == right ? 0f : right ? -5f : 5f) : new[] { "wait 1" };
			foreach (string line in lines) game.Input(line);
		}
		return printed;
	}

	// A round of fire from the cover at coverX (BattleTests.ShootRound), looking at the screen at each enemy cover; its
	// turns are drags cut to a part of their length when one is given.
	static string Round(StartedGame game, float coverX, int part = 1)
	{
		string printed = "";
		foreach (string line in BattleTests.ShootRound(coverX))
		{
			game.Input(Regex.Replace(line, @"^drag (\d+) (\d+)$", m => "drag " + int.Parse(m.Groups[1].Value) / part + " " + int.Parse(m.Groups[2].Value) / part));
			if (line.StartsWith("wait")) printed += game.Screen();
		}
		return printed;
	}

	static string Label(string screen, string name)
	{
		return Regex.Match(screen, "  " + name + ": (.*)").Groups[1].Value.Trim();
	}

	[Fact]
	// The last mission's last wave brings the boss, whose health shows once it comes; its fall ends the mission, won.
	public void BossFallEndsTheMission()
	{
		using (StartedGame game = new StartedGame(Save(TutorialStageEnum.BATTLE_USE_ITEM, 5)))
		{
			Play(game);
			Assert.DoesNotContain("[BossHealthPanel]", game.Screen());
			string printed = Fight(game, "[BattleRewardPanel]", 40);
			Assert.Matches(@"\[BossHealthPanel\][\s\S]*level end, success True", printed);
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// The third mission opens on a view of the enemy lines, the HUD away, until the player taps; then the battle is
	// on.
	public void MissionOpensOnTheEnemyLinesUntilATap()
	{
		using (StartedGame game = new StartedGame(Save(TutorialStageEnum.BATTLE_MERCENARY_TRY, 4)))
		{
			foreach (string line in new[] { "wait 5", "tap HelperEventTrigger", "wait 2", "tap HelperEventTrigger", "wait 2.5" }) game.Input(line);
			string intro = game.Screen();
			Assert.Contains("[GUICommonScreenLock]" + Environment.NewLine + "  TapLabel: Tap to continue", intro);
			Assert.DoesNotContain("[BattleActionPanel]", intro);
			game.Input("tap GUICommonScreenLock/Button");
			game.Input("wait 1");
			string battle = game.Screen();
			Assert.DoesNotContain("[GUICommonScreenLock]", battle);
			Assert.Contains("button FireButton", battle);
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// After the third mission's first wave the player picks the next wave on the ground while the game waits; the left
	// path leads to the cover with the mounted gun, whose shots are its own.
	public void PathChoiceLeadsToTheMountedGun()
	{
		using (StartedGame game = new StartedGame(Save(TutorialStageEnum.BATTLE_MERCENARY_TRY, 4)))
		{
			Play(game);
			Assert.Contains("[ChoosePathPanel]", Fight(game, "[ChoosePathPanel]", 10));
			// The player looks ahead, where the two ways show.
			foreach (string line in new[] { "wait 3", "drag -1000 -1000", "drag 0 200", "drag 600 0" }) game.Input(line);
			string choice = game.Screen();
			Assert.Contains("[ChoosePathPanel]", choice);
			Assert.DoesNotContain("[HudPanel]", choice);
			foreach (string line in new[] { "tap LeftPath", "wait 8" }) game.Input(line);
			string gun = Round(game, -5f) + Round(game, -5f) + Round(game, -5f) + Round(game, -5f);
			Assert.DoesNotContain("[ChoosePathPanel]", gun);
			Assert.Contains("DamageLabel: 45", gun);
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// The third mission's main objective is to clear the left path: a player who takes the right one fights its wave
	// out and loses the mission on that objective.
	public void RightPathFailsTheMissionObjective()
	{
		using (StartedGame game = new StartedGame(Save(TutorialStageEnum.BATTLE_MERCENARY_TRY, 4)))
		{
			Play(game);
			Fight(game, "[ChoosePathPanel]", 10);
			foreach (string line in new[] { "wait 3", "drag -1000 -1000", "drag 0 200", "drag 600 0", "tap RightPath", "wait 8" }) game.Input(line);
			string printed = Fight(game, "[BattleFailedPanel]", 40);
			Assert.Contains("level end, success False", printed);
			Assert.Equal("Mission failed: Clear the left path", Label(printed, "AdviceLabel"));
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// With a second weapon and a grenade taken along: the helper's swap and the swap button, a shot
	// that stands the player up, the cover button that takes him back, a reload and a grenade thrown, and none past 0.
	public void SwapFireCoverReloadAndThrow()
	{
		string save = Save(TutorialStageEnum.BATTLE_SWAP_WEAPON, 2, state =>
		{
			// A weapon's slot goes by its name as the game shows it.
			state.Shop.WeaponSlotInfo("[00FF00]Longshot Rifle[-]").Buyed = true;
			state.Player.Equip.SecondarySlotKey = "[00FF00]Longshot Rifle[-]";
			state.Shop.ItemSlotInfo("GRENADE").Counters[0] = 1;
			state.Player.Equip.Items.Add("GRENADE");
		});
		using (StartedGame game = new StartedGame(save))
		{
			Play(game);
			Assert.Contains("TextLabel: Switch to your secondary weapon", game.Screen());
			game.Input("tap HelperEventTrigger");
			game.Input("wait 2");
			Assert.Contains("MainWeaponNameLabel: Longshot Rifle", game.Screen());
			game.Input("tap SwapWeaponButton");
			game.Input("wait 2");
			Assert.Contains("MainWeaponNameLabel: Ranger Carbine", game.Screen());
			foreach (string line in new[] { "hold FireButton", "drag -1000 -1000", "drag 0 200", "drag 540 0", "wait 1", "release FireButton", "wait 0.5" }) game.Input(line);
			string aiming = game.Screen();
			Assert.DoesNotContain("AmmoLabel: 30/30", aiming);
			Assert.Contains("button CoverButton" + Environment.NewLine, aiming);
			game.Input("tap CoverButton");
			game.Input("wait 0.5");
			Assert.Contains("button CoverButton (disabled)", game.Screen());
			game.Input("tap ReloadButton");
			game.Input("wait 3");
			Assert.Contains("AmmoLabel: 30/30", game.Screen());
			Assert.Contains("button InventoryItem \"1\"", game.Screen());
			foreach (string line in new[] { "tap InventoryItem", "wait 2", "tap InventoryItem", "wait 2" }) game.Input(line);
			Assert.Contains("button InventoryItem \"0\" (disabled)", game.Screen());
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// The first mission opens on the bonus carrier coming down over the field: the player looks up where it comes and
	// fires; a hit on its hull, a drone's head, drops its bonus, whose time shows on the HUD.
	public void CarrierDropsItsBonusToAHeadHit()
	{
		using (StartedGame game = new StartedGame(Save(TutorialStageEnum.BATTLE_SWAP_WEAPON, 2)))
		{
			Play(game);
			foreach (string line in new[] { "tap HelperEventTrigger", "wait 2", "drag -1000 -1000", "drag 0 200", "drag 571 108", "hold FireButton", "wait 5", "release FireButton" }) game.Input(line);
			string screen = game.Screen();
			Assert.Matches(@"\[HudPanel\]\s+Time: \d+", screen);
			Assert.DoesNotContain("Rampage!", screen);
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// In the second mission the grenadiers' grenades are announced; a shot at the barrel by the enemies' middle cover
	// blows it up with the enemy beside it, and a shot at the crate in the field gives an item.
	public void BarrelCrateAndGrenadeWarnings()
	{
		using (StartedGame game = new StartedGame(Save(TutorialStageEnum.BATTLE_HAZARD_TUTORIAL, 3)))
		{
			Play(game);
			string warned = game.Screen();
			for (int i = 0; i < 20 && !warned.Contains("[HazardPanel]"); i++)
			{
				game.Input("wait 0.5");
				warned += game.Screen();
			}
			Assert.Contains("[HazardPanel]", warned);
			// The barrel stands 17.7 m ahead, 1 m right of the view and 1.2 m below it; the crate 9.7 m ahead, 2.5 m left.
			foreach (string line in new[] { "drag -1000 -1000", "drag 0 161", "drag 632 0", "hold FireButton", "wait 1" }) game.Input(line);
			Assert.Contains("TextLabel: Boom!", game.Screen());
			foreach (string line in new[] { "release FireButton", "drag -1000 -1000", "drag 0 132", "drag 455 0", "hold FireButton", "wait 0.4" }) game.Input(line);
			Assert.Matches("ItemGetTrailLabel: .+ x1", game.Screen());
			game.Input("release FireButton");
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// The enemies' hits flash the screen, kills show their combo; fury from hits and kills fills up to a rampage:
	// explosive bullets for 10 s of game time, which runs slowed to 0.8 meanwhile.
	public void CombosAndTheRampageInSlowMotion()
	{
		using (StartedGame game = new StartedGame(Save(TutorialStageEnum.START_MISSION, 2)))
		{
			Play(game);
			// Rounds from the cover the arrows show, up to the rampage.
			string printed = "";
			for (int i = 0; i < 5 && !printed.Contains("TrailLabel: Rampage!"); i++)
			{
				string screen = game.Screen();
				bool left = screen.Contains("button MoveToLeftCoverButton"), right = screen.Contains("button MoveToRightCoverButton");
				foreach (string line in BattleTests.ShootRound(left == right ? 0f : right ? -5f : 5f))
				{
					if (printed.Contains("TrailLabel: Rampage!")) break;
					game.Input(line);
					if (line.StartsWith("wait")) printed += game.Screen();
				}
			}
			game.Input("release FireButton");
			// The enemies' hits flash the screen red.
			Assert.Contains("[BloodScreenPanel]", printed);
			Assert.Contains("TextLabel: Kill!", printed);
			Assert.Contains("TextLabel: Double kill!", printed);
			string rampage = game.Screen();
			Assert.Contains("TrailLabel: Rampage!", rampage);
			game.Input("wait 2.5");
			Assert.Equal(int.Parse(Label(rampage, "Time")) - 2, int.Parse(Label(game.Screen(), "Time")));
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// A player who holds out with aid kits but clears no wave loses when the mission's five minutes run out, and
	// plays the mission again from the menu.
	public void TimeRunsOutAndTheMissionIsPlayedAgain()
	{
		using (StartedGame game = new StartedGame(Save(TutorialStageEnum.START_MISSION, 8, state =>
		{
			state.Shop.ItemSlotInfo("AID_KIT").Counters[0] = 5;
			state.Player.Equip.Items.Add("AID_KIT");
		})))
		{
			Play(game);
			string screen = "";
			for (int i = 0; i < 10 && !screen.Contains("[BattleFailedPanel]"); i++)
			{
				game.Input("wait 40");
				screen = game.Screen();
				if (!screen.Contains("[BattleFailedPanel]")) game.Input("tap InventoryItem");
			}
			Assert.Contains("level end, success False", screen);
			Assert.Contains("AdviceLabel: Time's up!", screen);
			foreach (string line in new[] { "tap BattleFailedPanel/Button", "wait 5", "tap HelperEventTrigger", "wait 2", "tap HelperEventTrigger", "wait 10" }) game.Input(line);
			string again = game.Screen();
			Assert.DoesNotContain("[BattleFailedPanel]", again);
			Assert.Contains("TimeLabel: 04:5", again);
			Assert.Contains("button FireButton", again);
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// The pause button stops the battle under the settings, which show the mission; closing them goes on, and their
	// menu button leaves the battle for the lobby.
	public void PauseAndLeaveTheBattle()
	{
		using (StartedGame game = new StartedGame(Save(TutorialStageEnum.START_MISSION, 2)))
		{
			Play(game);
			game.Input("tap PauseButton");
			string paused = game.Screen();
			Assert.Contains("MissionNameLabel: Tutorial", paused);
			game.Input("wait 5");
			Assert.Equal(Label(paused, "TimeLabel"), Label(game.Screen(), "TimeLabel"));
			game.Input("tap CloseButton");
			game.Input("wait 3");
			string resumed = game.Screen();
			Assert.DoesNotContain("[SettingsPanel]", resumed);
			Assert.NotEqual(Label(paused, "TimeLabel"), Label(resumed, "TimeLabel"));
			foreach (string line in new[] { "tap PauseButton", "wait 1", "tap MainMenuButton", "wait 5" }) game.Input(line);
			string lobby = game.Screen();
			Assert.Contains("[LobbyPanel]", lobby);
			Assert.DoesNotContain("[HudPanel]", lobby);
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// The settings' slider dragged from the middle to the end doubles how far a drag turns the view, after a restart
	// too: a round of fire with its drags halved wounds no enemy before and wounds one after.
	public void SensitivitySliderTurnsTheViewFurther()
	{
		string save = Save(TutorialStageEnum.START_MISSION, 2);
		using (StartedGame game = new StartedGame(save))
		{
			Play(game);
			Assert.DoesNotMatch(@"  HealthBar: \d?\d%", Round(game, 0f, 2));
			foreach (string line in new[] { "tap PauseButton", "drag SensvityProgressBar 50 0" }) game.Input(line);
			Assert.True(game.Quit());
		}
		using (StartedGame game = new StartedGame(save))
		{
			Play(game);
			Assert.Matches(@"  HealthBar: \d?\d%", Round(game, 0f, 2));
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// The challenge mode stays locked in the lobby: its button opens nothing.
	public void ChallengeStaysLocked()
	{
		using (StartedGame game = new StartedGame(Save(TutorialStageEnum.START_MISSION, 2)))
		{
			foreach (string line in new[] { "wait 5", "tap Challenge", "wait 2" }) game.Input(line);
			string lobby = game.Screen();
			Assert.Contains("[LobbyPanel]", lobby);
			Assert.Equal(new[] { "[BackgroundPanel]", "[BottomNavigationPanel]", "[HelperController]", "[LobbyPanel]", "[PlayerRenderPanel]", "[TopPanel]" }, Regex.Matches(lobby, @"^\[\w+\]", RegexOptions.Multiline).Select(m => m.Value));
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// A hired and active mercenary joins the player in battle: Hawk's rifle clears the third mission's first wave
	// while the player holds his fire.
	public void MercenaryClearsAWaveBesideThePlayer()
	{
		string save = Save(TutorialStageEnum.BATTLE_MERCENARY_TRY, 4, state =>
		{
			MercenaryStateInfo hawk = state.Shop.MercenarySlotInfo(MercenaryType.MT_SNIPER.ToString());
			hawk.Buyed = hawk.Active = true;
		});
		using (StartedGame game = new StartedGame(save))
		{
			Play(game);
			string printed = "";
			for (int i = 0; i < 12 && !printed.Contains("[ChoosePathPanel]"); i++)
			{
				game.Input("wait 5");
				printed += game.Screen();
			}
			Assert.Contains("[ChoosePathPanel]", printed);
			Assert.DoesNotContain("[BattleComboPanel]", printed);
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// The last mission's first wave brings a medic: past the drone's hint, the player's short burst at the middle enemy
	// cover wounds the trooper there, who calls the medic beside him; its heal shows over him tick by tick, 10 a tick
	// (the skill's 8 raised by the medic's level; the player's hits show 38).
	public void MedicHealsAWoundedTrooper()
	{
		using (StartedGame game = new StartedGame(Save(TutorialStageEnum.BATTLE_USE_ITEM, 5)))
		{
			Play(game);
			foreach (string line in new[] { "tap HelperEventTrigger", "wait 1", "drag -1000 -1000", "drag 0 200", "drag 583 0", "hold FireButton", "wait 0.6", "release FireButton" }) game.Input(line);
			string printed = "";
			// A number shows for a moment: the player looks at the screen every 0.1 s.
			for (int i = 0; i < 50 && !Regex.IsMatch(printed, @"DamageLabel: 10\r?\n"); i++)
			{
				game.Input("wait 0.1");
				printed += game.Screen();
			}
			Assert.Matches(@"DamageLabel: 10\r?\n", printed);
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// The last mission's first wave brings a commander, who raises the protection of the comrades at the covers beside
	// his for 3 s: the player's burst at the middle one shows 19 a hit, half the 38 that an unprotected trooper takes.
	public void CommanderProtectsTheTrooperBesideHim()
	{
		using (StartedGame game = new StartedGame(Save(TutorialStageEnum.BATTLE_USE_ITEM, 5)))
		{
			Play(game);
			foreach (string line in new[] { "tap HelperEventTrigger", "wait 1", "drag -1000 -1000", "drag 0 200", "drag 583 0", "hold FireButton" }) game.Input(line);
			string printed = "";
			for (int i = 0; i < 6; i++)
			{
				game.Input("wait 0.1");
				printed += game.Screen();
			}
			game.Input("release FireButton");
			Assert.Matches(@"DamageLabel: 19\r?\n", printed);
			Assert.DoesNotContain("DamageLabel: 38", printed);
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// A hit that takes more than the armour left gives the rest to health: the grenade of the second mission's first
	// wave (331 against the player's 80 armour) leaves him no armour and less than full health.
	public void HitBeyondTheArmourTakesTheRestFromHealth()
	{
		using (StartedGame game = new StartedGame(Save(TutorialStageEnum.BATTLE_HAZARD_TUTORIAL, 3)))
		{
			Play(game);
			string screen = "";
			foreach (string line in BattleTests.ShootRound(0f).TakeWhile(line => !screen.Contains("PlayerArmorProgressBar: 0%")))
			{
				game.Input(line);
				screen = game.Screen();
			}
			Assert.Contains("PlayerArmorProgressBar: 0%", screen);
			Assert.DoesNotContain("PlayerHealthProgressBar: 100%", screen);
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// The second mission's second wave brings a captain, who raises the attack power of the comrades at the covers
	// beside his by half for 3 s: the player, who cleared the first wave and now holds his fire in cover (tapping the
	// hints, so the hazard's moves him to the next cover), sees their hits take 4% of his health on the HUD (23 to 25 of
	// 616), where an unraised hit takes 2 or 3% (15 or 16).
	public void CaptainRaisesTheAttackOfTheComradesBesideHim()
	{
		using (StartedGame game = new StartedGame(Save(TutorialStageEnum.BATTLE_HAZARD_TUTORIAL, 3)))
		{
			Play(game);
			foreach (string line in BattleTests.ShootRound(0f).Concat(BattleTests.ShootRound(0f))) game.Input(line);
			// Out of the aim and into cover, whence the hazard hint's move to the next cover can start.
			game.Input("tap CoverButton");
			string printed = "";
			for (int i = 0; i < 150; i++)
			{
				string screen = game.Screen();
				printed += screen;
				game.Input(screen.Contains("button HelperEventTrigger") ? "tap HelperEventTrigger" : "wait 0.1");
			}
			int[] health = Regex.Matches(printed, @"PlayerHealthProgressBar: (\d+)%").Select(m => int.Parse(m.Groups[1].Value)).Distinct().ToArray();
			Assert.Contains(4, health.Zip(health.Skip(1), (before, after) => before - after));
			Assert.True(game.Quit());
		}
	}
}
