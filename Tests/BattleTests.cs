// Battles played through the start as a player plays them: a campaign mission won by shooting its waves, and the
// tutorial's battle lost by dying.
using System;
using System.Collections.Generic;
using Xunit;

public class BattleTests
{
	// The lines that turn the view from the player's cover at coverX to each enemy cover of the level and fire at
	// it for a while (the enemy covers stand 16.4 m ahead, 3 m apart; a pixel of drag turns the view 0.1 degree).
	internal static IEnumerable<string> ShootRound(float coverX)
	{
		yield return "hold FireButton";
		yield return "drag -1000 -1000";
		yield return "drag 0 200";
		float yaw = -60f;
		foreach (float enemyX in new[] { -6f, -3f, 0f, 3f, 6f })
		{
			double drag = Math.Round((Math.Atan2(enemyX - coverX - 0.5f, 16.4f) * 180 / Math.PI - yaw) * 10);
			yaw += (float)drag / 10f;
			yield return "drag " + drag + " 0";
			yield return "wait 1.5";
		}
		yield return "release FireButton";
	}

	// Shoots round after round until the battle ends, taking the helper's hints as they show; the cover the player
	// stands at shows in the arrows to the covers beside it (the middle one has both; none while the player moves).
	// Gives all that the game printed.
	internal static string ShootUntilTheEnd(StartedGame game, int rounds)
	{
		string screen = game.Screen(), printed = screen;
		for (int i = 0; i < rounds && !screen.Contains("[BattleRewardPanel]") && !screen.Contains("[BattleFailedPanel]"); i++)
		{
			bool left = screen.Contains("button MoveToLeftCoverButton"), right = screen.Contains("button MoveToRightCoverButton");
			foreach (string line in screen.Contains("button HelperEventTrigger") ? new[] { "tap HelperEventTrigger", "wait 1" } : left || right ? ShootRound(left == right ? 0f : right ? -5f : 5f) : new[] { "wait 1" }) game.Input(line);
			printed += screen = game.Screen();
		}
		return printed;
	}

	// A new player is taken into the tutorial; past its aim and fire hints the battle is on.
	static readonly string[] TutorialStart = { "wait 10", "tap ZoneEventTrigger", "hold HelperEventTrigger", "wait 1", "release HelperEventTrigger" };

	[Fact]
	public void MissionFromTheMapIsWonByShootingItsWaves()
	{
		using (StartedGame game = new StartedGame(StartedGame.NewSaveFolder()))
		{
			foreach (string line in TutorialStart) game.Input(line);
			Assert.Contains("[BattleRewardPanel]", ShootUntilTheEnd(game, 30));
			foreach (string line in new[] { "tap BattleRewardPanel/Button", "wait 5", "tap ClaimButton", "wait 1", "tap HelperEventTrigger", "wait 2", "tap HelperEventTrigger", "wait 15" })
				game.Input(line);
			string printed = ShootUntilTheEnd(game, 40);
			Assert.Contains("level end, success True", printed);
			Assert.Contains("[BattleRewardPanel]", printed);
			Assert.True(game.Quit());
		}
	}

	[Fact]
	public void TutorialIsLostByDying()
	{
		using (StartedGame game = new StartedGame(StartedGame.NewSaveFolder()))
		{
			// The player leaves the fire hint and his gun alone.
			foreach (string line in new[] { "wait 10", "tap ZoneEventTrigger", "wait 120" }) game.Input(line);
			string screen = game.Screen();
			Assert.Contains("level end, success False", screen);
			Assert.Contains("[BattleFailedPanel]", screen);
			Assert.True(game.Quit());
		}
	}
}
