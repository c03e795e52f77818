// Battles played through the start as a player plays them: the tutorial won by shooting its waves, and lost by dying.
using System;
using System.Collections.Generic;
using Xunit;

public class BattleTests
{
	// The lines that turn the view from the player's cover at coverX to each enemy cover of the level and fire at
	// it for a while (the enemy covers stand 16.4 m ahead, 3 m apart; a pixel of drag turns the view 0.1 degree).
	static IEnumerable<string> ShootWave(float coverX, int rounds = 2)
	{
		yield return "hold FireButton";
		for (int round = 0; round < rounds; round++)
		{
			yield return "drag -1000 -1000";
			yield return "drag 0 200";
			float yaw = -60f;
			foreach (float enemyX in new[] { -6f, -3f, 0f, 3f, 6f })
			{
				float target = (float)(Math.Atan2(enemyX - coverX - 0.5f, 16.4f) * 180 / Math.PI);
				yield return "drag " + Math.Round((target - yaw) * 10) + " 0";
				yaw += (float)Math.Round((target - yaw) * 10) / 10f;
				yield return "wait 1.5";
			}
		}
		yield return "release FireButton";
	}

	// A new player is taken into the tutorial; past its aim and fire hints the player shoots both waves.
	static List<string> TutorialStart()
	{
		return new List<string> { "wait 10", "tap ZoneEventTrigger", "hold HelperEventTrigger", "wait 1", "release HelperEventTrigger" };
	}

	// What the start printed for the lines, ending with the screen they lead to.
	static string Play(List<string> lines)
	{
		using (StartedGame game = new StartedGame(StartedGame.NewSaveFolder()))
		{
			foreach (string line in lines) game.Input(line);
			string screen = game.Screen();
			Assert.True(game.Quit());
			return screen;
		}
	}

	[Fact]
	public void TutorialIsWonByShootingItsWaves()
	{
		List<string> lines = TutorialStart();
		lines.AddRange(ShootWave(0f));
		lines.Add("wait 3");
		lines.AddRange(ShootWave(-5f));
		lines.Add("wait 10");
		string screen = Play(lines);
		Assert.Contains("[BattleRewardPanel]", screen);
		Assert.Contains("level end, success True", screen);
	}

	[Fact]
	public void TutorialIsLostByDying()
	{
		List<string> lines = TutorialStart();
		lines.Add("wait 120");
		string screen = Play(lines);
		Assert.Contains("[BattleFailedPanel]", screen);
		Assert.DoesNotContain("[BattleRewardPanel]", screen);
	}
}
