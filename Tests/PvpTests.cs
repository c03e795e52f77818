// PvP as two players play it through the start, each in a game of its own, against the server stand-in: a match from
// the search to its result, the search called off, an item, leaving and losing the game server, the ping, and the
// energy that a battle costs.
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

public class PvpTests
{
	// All that both games printed, their log among it.
	readonly StringBuilder m_Printed = new StringBuilder();

	// Both players in the multiplayer panel, their day's reward taken.
	static void ToTheMultiplayerPanel(StartedGame a, StartedGame b)
	{
		foreach (StartedGame game in new[] { a, b })
		{
			Assert.True(ServerTests.Until("[DailyRewardPanel]", game));
			foreach (string line in new[] { "tap ClaimButton", "wait 1", "tap Multiplayer", "wait 1" }) game.Input(line);
		}
	}

	// Runs both games half a second at a time, at about the pace of the server's clock, for the seconds given or until
	// the first one shows the text; gives all that the first one showed.
	string Run(StartedGame game, StartedGame other, float seconds, string until = null)
	{
		StringBuilder seen = new StringBuilder();
		for (int i = 0; i < seconds * 2 && (until == null || !seen.ToString().Contains(until)); i++)
		{
			game.Input("wait 0.5");
			other.Input("wait 0.5");
			seen.Append(game.Screen());
			m_Printed.Append(other.Screen());
			Thread.Sleep(250);
		}
		m_Printed.Append(seen);
		return seen.ToString();
	}

	[Fact]
	// A searches until B searches too; the match costs each of them PvP energy and loads; the round counts down and
	// opens the HUD. A slides along his cover: B, firing where A stood, hits nothing; turned to where A is, B kills him.
	// A comes back, and B wounds him and stops: A's own bar shows the health that the server gave him, as his marker on
	// B's screen does. B fights on to the frag limit: the result, the team table and the rating follow, and the lobby
	// and the profile show the reward and the new rating.
	public void MatchIsFoughtFromTheSearchToItsResult()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame a = new StartedGame(ServerTests.SaveOfAPlayerPastTheTutorial()))
		using (StartedGame b = new StartedGame(ServerTests.SaveOfAPlayerPastTheTutorial()))
		{
			ToTheMultiplayerPanel(a, b);
			a.Input("tap PlayButton");
			Assert.Contains("ModeLabel: Searching for opponents...", Run(a, b, 5, "Searching"));
			Assert.DoesNotContain("button PlayButton", a.Screen());
			b.Input("tap PlayButton");
			string screen = Run(a, b, 30, "PlayerNameLabel");
			Assert.Matches("\\[PvPLoadingScreenPanel\\]\\s+PlayerNameLabel: Player\\s+PlayerNameLabel: Player", screen);
			Assert.Contains("button Button \"90/100\"", screen);
			Assert.Contains("TeamLabel: You are Human", Run(a, b, 30, "TeamLabel"));
			screen = Run(a, b, 30, "button MultiplayerRightArrowButton");
			Assert.Contains("FragLimitLabel: 10", screen);
			Assert.Contains("MultiplayerTimerLabel: 04:5", screen);

			a.Input("hold MultiplayerRightArrowButton");
			Run(a, b, 3);
			a.Input("release MultiplayerRightArrowButton");
			screen = a.Screen();
			Assert.Contains("button MultiplayerLeftArrowButton", screen);
			Assert.DoesNotContain("button MultiplayerRightArrowButton", screen);
			b.Input("hold FireButton");
			Assert.DoesNotContain("DamageLabel", Run(b, a, 3));
			b.Input("drag -85 0");
			screen = Run(b, a, 15, "First blood!");
			Assert.Contains("DamageLabel: 38", screen);
			Assert.Contains("TextLabel: First blood!", screen);
			Assert.Contains("WeaponNameLabel: (Ranger Carbine)", screen);
			screen = Run(a, b, 15, "KillerNameLabel");
			Assert.Contains("KillerNameLabel: Player", screen);
			Assert.Contains("WeaponNameLabel: Ranger Carbine", screen);
			screen = Run(a, b, 15, "[BattleActionPanel]");
			Assert.Contains("EnemyScoreLabel: 1", screen);

			b.Input("drag 85 0");
			Run(b, a, 15, "DamageLabel");
			Run(b, a, 0.5f);
			b.Input("release FireButton");
			string health = Regex.Match(Run(b, a, 2), "HealthBar: \\d+%", RegexOptions.RightToLeft).Value;
			Assert.Contains("PlayerHealthProgressBar: " + health.Substring(11), a.Screen());
			b.Input("hold FireButton");
			// The result label fades in with the panel: a screen taken as it opens may not show it yet.
			screen = Run(b, a, 240, "BattleResultLabel");
			Assert.Contains("YourScoreLabel: 9", screen);
			Assert.Contains("BattleResultLabel: Victory", screen);
			Assert.Contains("button Button \"200\"", screen);
			screen = Run(a, b, 5, "BattleResultLabel");
			Assert.Contains("BattleResultLabel: Defeat", screen);
			Assert.Contains("button Button \"50\"", screen);
			b.Input("release FireButton");
			b.Input("tap MultiplayerRewardPanel/Button");
			screen = Run(b, a, 1);
			Assert.Matches("ResultLabel: Victory\\s+ScoreLabel: 10\\s+PlayerNameLabel: Player\\s+KillCountLabel: 10", screen);
			b.Input("tap MultiplayerEndBattleTablePanel/Button");
			Assert.Contains("RankLabel: Rating: 25 (+25)", Run(b, a, 1));
			b.Input("tap MultiplayerEndBattleStatisticPanel/Button");
			screen = Run(b, a, 1);
			Assert.Contains("[MultiplayerPanel]", screen);
			Assert.Contains("button Button \"4700\"", screen);
			Assert.Contains("RankLabel: 25", screen);
			foreach (string line in new[] { "tap DropDownButton", "wait 1", "tap icon_statistic" }) b.Input(line);
			Assert.Contains("ProfileStatLabel: Rating: 25", Run(b, a, 2));
			Assert.DoesNotContain("Exception", m_Printed.ToString());
		}
	}

	[Fact]
	// The top bar's signal bars show the ping in ms, whole frames of 20 ms. A's search is called off from the prompt
	// that Back opens, so B's search finds no one until A searches again, with a PvP grenade bought: thrown, it hurts B.
	// B leaves the battle from the pause menu and A loses it with the server: each is told the connection is gone, back
	// in the multiplayer panel.
	public void SearchIsCalledOffAndTheBattleLeftOrLost()
	{
		ServerTests.RunningServer server = new ServerTests.RunningServer();
		try
		{
			using (StartedGame a = new StartedGame(ServerTests.SaveOfAPlayerPastTheTutorial()))
			using (StartedGame b = new StartedGame(ServerTests.SaveOfAPlayerPastTheTutorial()))
			{
				ToTheMultiplayerPanel(a, b);
				a.Input("tap WifiSignalWidget/Button");
				Assert.Matches("\\[HintPanel\\]\\s+TextLabel: \\d*[02468]0ms", Run(a, b, 1));

				a.Input("tap PlayButton");
				Run(a, b, 5, "Searching");
				a.Input("tap BackButton");
				Assert.Contains("[PendingCancelPanel]", Run(a, b, 1));
				a.Input("tap CancelButton");
				Assert.Contains("button PlayButton", Run(a, b, 5, "button PlayButton"));
				b.Input("tap PlayButton");
				Assert.Contains("ModeLabel: Searching for opponents...", Run(b, a, 5, "Searching"));
				Run(b, a, 2);
				Assert.DoesNotContain("Match:", server.Output);

				foreach (string line in new[] { "tap Frag Grenade (PvP)", "wait 1", "tap PlayButton" }) a.Input(line);
				Assert.Contains("button InventoryItem \"1\"", Run(a, b, 40, "button MultiplayerRightArrowButton"));
				a.Input("tap 1");
				string screen = Run(a, b, 8, "DamageLabel");
				Assert.Contains("DamageLabel: 315", screen);
				Assert.Contains("button InventoryItem \"0\"", screen);

				foreach (string line in new[] { "tap PauseButton", "wait 1", "tap MainMenuButton" }) b.Input(line);
				screen = Run(b, a, 15, "[MultiplayerPanel]");
				Assert.Contains("Text: Connection lost!", screen);
				Assert.DoesNotContain("NCPlayerLookAt", Run(b, a, 1));
				server.Dispose();
				server = null;
				screen = Run(a, b, 15, "[MultiplayerPanel]");
				Assert.Contains("Text: Connection lost!", screen);
			}
		}
		finally
		{
			if (server != null) server.Dispose();
		}
	}

	[Fact]
	// A campaign mission's PvE energy is taken by the server as the battle begins, and shown once back in the menu.
	public void MissionEnergyIsTakenByTheServer()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = ShopTests.InTheLobby())
		{
			foreach (string line in new[] { "tap Campaign", "wait 2", "tap 1 - 2", "tap PlayButton", "wait 15", "tap PauseButton", "wait 1", "tap MainMenuButton", "wait 5" })
				game.Input(line);
			string screen = game.Screen();
			Assert.Contains("[MissionPanel]", screen);
			Assert.Contains("button Button \"90/100\"", screen);
		}
	}
}
