// The menus' jobs as a player past the tutorial does them, each game run as the start runs it with the server
// stand-in: missions, going back, the inventory, achievements, the side menu, settings, the profile, the level-up
// reward, hints and the leagues.
using System;
using System.Text.RegularExpressions;
using Xunit;

public class MenuTests
{
	// The credits the top bar shows (after the energy).
	static int Credits(string screen)
	{
		return int.Parse(Regex.Match(screen, @"\[TopPanel\][\s\S]*?button Button ""\d+/\d+""\s+button Button ""(\d+)""").Groups[1].Value);
	}

	static string Play(StartedGame game, params string[] lines)
	{
		foreach (string line in lines) game.Input(line);
		return game.Screen();
	}

	[Fact]
	// The campaign lists its missions with the chosen one's objectives and rewards; a locked mission can't be
	// played, an open one goes to its loading screen.
	public void CampaignShowsTheMissionsAndPlaysAnOpenOne()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = ShopTests.InTheLobby())
		{
			string screen = Play(game, "tap Campaign", "wait 1");
			Assert.Contains("button Button \"1 - 5\"", screen);
			Assert.Contains("DescriptionLabel: Clear the checkpoint.", screen);
			Assert.Contains("ObjectiveTextLabel: Kill 3 enemies with a Sniper rifle", screen);
			Assert.Contains("ValueLabel: 320", screen);
			screen = Play(game, "tap 1 - 3", "wait 1", "tap PlayButton", "wait 1");
			Assert.Contains("button PlayButton (disabled)", screen);
			Assert.DoesNotContain("[LoadingScreenPanel]", screen);
			screen = Play(game, "tap 1 - 2", "tap PlayButton", "wait 0.5");
			Assert.Contains("[LoadingScreenPanel]", screen);
			Assert.Contains("MissionDescriptionLabel: Clear the checkpoint.", screen);
		}
	}

	[Fact]
	// Back returns through the screens opened, and is off in the lobby.
	public void BackReturnsToTheLobby()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = ShopTests.InTheLobby())
		{
			string screen = Play(game, "tap Campaign", "wait 1", "tap Inventory", "wait 1", "tap BackButton", "wait 1");
			Assert.Contains("[MissionPanel]", screen);
			Assert.DoesNotContain("[InventoryPanel]", screen);
			screen = Play(game, "tap BackButton", "wait 1");
			Assert.Contains("[LobbyPanel]", screen);
			Assert.Contains("button BackButton (disabled)", screen);
		}
	}

	[Fact]
	// The weapon a case gave is put into the secondary slot.
	public void WeaponFromACaseIsEquipped()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = ShopTests.InTheLobby())
		{
			string screen = Play(game, "tap Shop", "wait 1", "tap Field Case", "wait 2", "tap 800", "wait 3");
			string weapon = Regex.Match(screen, @"\[OpenCasePanel\][\s\S]*?button Toggle ""([^""]+)""").Groups[1].Value;
			screen = Play(game, "tap ClaimButton", "wait 1", "tap BackButton", "wait 1", "tap Inventory", "wait 1", "tap Empty", "tap " + weapon, "tap EquipButton", "wait 1");
			Assert.Matches("SlotTypeLabel: Secondary\\s+button Toggle \"Lv\\.\\d+ " + weapon + "\"", screen);
		}
	}

	[Fact]
	// The equipped weapon's and a card's stats are shown side by side; a tap on one puts it away.
	public void WeaponStatsAreShownAndPutAway()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = ShopTests.InTheLobby())
		{
			string screen = Play(game, "tap Inventory", "wait 1", "tap Lv.1 Ranger Carbine", "tap Ranger Carbine", "wait 1");
			Assert.Equal(2, Regex.Matches(screen, "button Button \"Lv.1 Ranger Carbine\"").Count);
			Assert.Equal(2, Regex.Matches(screen, "DpsLabel: DPS: \\d+").Count);
			Assert.Contains("CharacteristicNameLabel: Accuracy", screen);
			screen = Play(game, "tap WeaponInfoContainer/Button", "wait 1");
			Assert.Single(Regex.Matches(screen, "DpsLabel"));
		}
	}

	[Fact]
	// Today's visit, counted by the server, is claimed from the daily list (opened from the achievements) for its
	// credits.
	public void DailyVisitIsClaimed()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = ShopTests.InTheLobby())
		{
			string screen = Play(game, "tap Achievements", "wait 1");
			Assert.Contains("NameLabel: Arsenal", screen);
			Assert.DoesNotContain("NameLabel: Daily visit", screen);
			screen = Play(game, "tap Daily", "wait 1");
			Assert.DoesNotContain("NameLabel: Arsenal", screen);
			Assert.Matches("NameLabel: Daily visit\\s+DescriptionLabel: Claim today's daily reward\\s+ProgressLabel: 1/1", screen);
			int credits = Credits(screen);
			screen = Play(game, "tap ClaimButton", "wait 2");
			Assert.DoesNotContain("button ClaimButton", screen);
			Assert.Equal(credits + 100, Credits(screen));
		}
	}

	[Fact]
	// The top bar's arrow opens the side menu of five icons (mail has no screen) and closes it again.
	public void SideMenuOpensAndCloses()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = ShopTests.InTheLobby())
		{
			string screen = Play(game, "tap DropDownButton", "wait 1", "tap icon_mail", "wait 1");
			Assert.Matches("\\[SideNavigationPanel\\]\\s+button Button <icon_settings>\\s+button Button <icon_mail>\\s+button Button <icon_friends>\\s+button Button <icon_vip>\\s+button Button <icon_statistic>", screen);
			Assert.Contains("[LobbyPanel]", screen);
			screen = Play(game, "tap DropDownButton", "wait 1");
			Assert.DoesNotContain("[SideNavigationPanel]", screen);
		}
	}

	[Fact]
	// Sound off and the view's axis inverted are what the settings show after the game is started again.
	public void SettingsAreKeptAcrossARestart()
	{
		string save = ServerTests.SaveOfAPlayerPastTheTutorial();
		using (new ServerTests.RunningServer())
		{
			using (StartedGame game = new StartedGame(save))
			{
				Assert.True(ServerTests.Until("[DailyRewardPanel]", game));
				Play(game, "tap ClaimButton", "wait 1", "tap DropDownButton", "wait 1", "tap icon_settings", "wait 1", "tap EnableSoundToggle", "tap InvertAxisToggle");
				Assert.True(game.Quit());
			}
			using (StartedGame game = new StartedGame(save))
			{
				Assert.True(ServerTests.Until("[LobbyPanel]", game));
				string screen = Play(game, "tap DropDownButton", "wait 1", "tap icon_settings", "wait 1");
				Assert.Contains("button InvertAxisToggle [x]", screen);
				Assert.Contains("button EnableSoundToggle [ ]", screen);
				Assert.Contains("button EnableMusicToggle [x]", screen);
			}
		}
	}

	[Fact]
	// The debug tab (its buttons only there, not on the main tab) raises the level and opens every mission; its reset
	// ends the game, which then starts anew with the tutorial.
	public void DebugTabChangesTheLevelOpensTheMissionsAndResets()
	{
		string save = ServerTests.SaveOfAPlayerPastTheTutorial();
		using (new ServerTests.RunningServer())
		{
			using (StartedGame game = new StartedGame(save))
			{
				Assert.True(ServerTests.Until("[DailyRewardPanel]", game));
				Assert.DoesNotContain("Reset game", Play(game, "tap ClaimButton", "wait 1", "tap DropDownButton", "wait 1", "tap icon_settings", "wait 1"));
				string screen = Play(game, "tap Debug", "tap +1 level", "tap Unlock missions", "wait 1");
				Assert.Contains("Reset game", screen);
				Assert.Contains("LevelLabel: Lvl 2", screen);
				screen = Play(game, "tap CloseButton", "wait 1", "tap Campaign", "wait 1", "tap 1 - 5", "wait 1");
				Assert.Contains("button PlayButton" + Environment.NewLine, screen);
				Play(game, "tap DropDownButton", "wait 1", "tap icon_settings", "wait 1");
				game.Input("tap Reset game");
				Assert.True(game.Quit());
			}
			using (StartedGame game = new StartedGame(save))
				Assert.Contains("[HudPanel]", Play(game, "wait 5"));
		}
	}

	[Fact]
	// The profile shows the server's PvP statistics; the name given is the server's and the profile's.
	public void ProfileShowsTheStatisticsAndRenames()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = ShopTests.InTheLobby())
		{
			string screen = Play(game, "tap DropDownButton", "wait 1", "tap icon_statistic", "wait 1");
			Assert.Contains("ProfileStatLabel: League: Bronze League", screen);
			Assert.Contains("ProfileStatLabel: Rating: 0", screen);
			Assert.Contains("PlayerNameLabel: Player", screen);
			screen = Play(game, "tap RenameButton", "wait 1", "type PlayerNameInput Ace", "tap RenamePanel/RenameButton", "wait 2");
			Assert.DoesNotContain("[RenamePanel]", screen);
			Assert.Contains("PlayerNameLabel: Ace", screen);
		}
	}

	[Fact]
	// The first mission won shows each of its objectives with its state and takes the player to level 2: back in the
	// menu, the server's level reward is shown and claimed. The profile counts the win's credits, and a mission left
	// unfinished adds none.
	public void LevelUpRewardIsClaimedAfterAWonMission()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = ShopTests.InTheLobby())
		{
			Play(game, "tap Campaign", "wait 2", "tap 1 - 2", "tap PlayButton", "wait 15");
			string won = BattleTests.ShootUntilTheEnd(game, 40);
			Assert.Contains("level end, success True", won);
			Assert.Matches("button Objective1 <star_yellow>\\s+button Objective2 <star_empty>\\s+button Objective3 <star_empty>", won);
			string screen = Play(game, "tap BattleRewardPanel/Button", "wait 5");
			Assert.Matches("\\[LevelUpRewardClaimPanel\\]\\s+LevelLabel: 2\\s+button Button\\s+button Button \"300\"", screen);
			screen = Play(game, "tap ClaimButton", "wait 1");
			Assert.DoesNotContain("[LevelUpRewardClaimPanel]", screen);
			Assert.Contains("LevelLabel: Lvl 2", screen);
			string earned = Regex.Match(Play(game, "tap DropDownButton", "wait 1", "tap icon_statistic", "wait 1"), "ProfileStatLabel: Credits earned: [1-9]\\d*").Value;
			Assert.NotEmpty(earned);
			Play(game, "tap BackButton", "wait 1", "tap Campaign", "wait 2", "tap 1 - 2", "tap PlayButton", "wait 15", "tap PauseButton", "wait 1", "tap MainMenuButton", "wait 5");
			Assert.Contains(earned + "\n", Play(game, "tap DropDownButton", "wait 1", "tap icon_statistic", "wait 1"));
		}
	}

	[Fact]
	// A reward's hint and the message that a name can't be empty show for a while.
	public void HintsAndMessagesShowForAWhile()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = ShopTests.InTheLobby())
		{
			string screen = Play(game, "tap Multiplayer", "wait 1", "tap RatingsButton", "wait 1", "tap 15", "wait 0.5");
			Assert.Contains("[HintPanel]" + Environment.NewLine + "  TextLabel: Diamonds", screen);
			Assert.DoesNotContain("[HintPanel]", Play(game, "wait 3"));
			screen = Play(game, "tap DropDownButton", "wait 1", "tap icon_statistic", "wait 1", "tap RenameButton", "wait 1", "type PlayerNameInput", "tap RenamePanel/RenameButton", "wait 0.5");
			Assert.Contains("[GUICommonGodVoice]" + Environment.NewLine + "  Text: Name can't be empty", screen);
			Assert.Contains("[RenamePanel]", screen);
			Assert.DoesNotContain("[GUICommonGodVoice]", Play(game, "wait 5"));
		}
	}

	[Fact]
	// The leaderboard of the server's players, and the leagues' prizes, from the best league down, beside the countdown
	// to the weekly reward.
	public void LeaderboardAndLeaguePrizesAreListed()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = ShopTests.InTheLobby())
		{
			string screen = Play(game, "tap Multiplayer", "wait 1", "tap RatingsButton", "wait 1");
			Assert.Matches("RankLabel: 1\\s+NameLabel: Player\\s+PointsLabel: 0\\s+WinsLabel: 0\\s+LossesLabel: 0", screen);
			Assert.Matches("StatNameLabel: Weekly reward:\\s+StatValueLabel: \\d+D \\d+H", screen);
			Assert.Matches("LeagueNameLabel: Elite League\\s+MinRankLabel: 2000\\s+button Button \"4000\"[\\s\\S]*LeagueNameLabel: Bronze League\\s+MinRankLabel: 0\\s+button Button \"500\"", screen);
		}
	}
}
