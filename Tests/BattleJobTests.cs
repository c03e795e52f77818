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
	// A player at the tutorial's first menu stage (every mission open, no server needed), with what the job needs.
	static string Save(Action<GameState> edit)
	{
		string folder = ServerTests.SaveOfAPlayerPastTheTutorial(TutorialStageEnum.START_MISSION);
		GameState state = new GameState();
		state.GlobalVars.Integer[TutorialController.TutorialParamName] = (int)TutorialStageEnum.START_MISSION;
		edit(state);
		state.SaveStates();
		return folder;
	}

	// A player of that level, done with the tutorial's battle.
	static string Save(int level)
	{
		return Save(state =>
		{
			state.Levels.Info("Tutorial").Completed = true;
			state.Player.Funds[ArmoryPriceType.EXPERIENCE] = new[] { 0, 200, 500, 900, 1400, 2000, 2700, 3500 }[level - 1];
		});
	}

	// From the lobby: the campaign's map, the mission ("1 - 4" is the third after the tutorial), the items bought on
	// its panel, and the battle under way.
	static void Play(StartedGame game, string mission, params string[] items)
	{
		foreach (string line in new[] { "wait 5", "tap Campaign", "wait 2", "tap " + mission }.Concat(items.Select(i => "tap " + i)).Concat(new[] { "tap PlayButton", "wait 12" }))
			game.Input(line);
	}

	// Fires rounds at the enemy covers from the middle cover until the screen shows the text; gives what it showed.
	static string ShootUntil(StartedGame game, string text, int rounds)
	{
		string printed = "";
		for (int i = 0; i < rounds && !printed.Contains(text); i++)
		{
			foreach (string line in BattleTests.ShootRound(0f)) game.Input(line);
			printed += game.Screen();
		}
		return printed;
	}

	[Fact]
	// The last mission's last wave brings the boss, whose health shows once it comes; its fall ends the mission, won.
	public void BossFallEndsTheMission()
	{
		using (StartedGame game = new StartedGame(Save(4)))
		{
			Play(game, "1 - 5");
			Assert.DoesNotContain("[BossHealthPanel]", game.Screen());
			string printed = BattleTests.ShootUntilTheEnd(game, 40);
			Assert.Contains("[BossHealthPanel]", printed);
			Assert.Contains("level end, success True", printed);
			Assert.True(game.Quit());
		}
	}

	static string Label(string screen, string name)
	{
		return Regex.Match(screen, "  " + name + ": (.*)").Groups[1].Value.Trim();
	}
}
