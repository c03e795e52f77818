// The tutorial as a new player plays it through the start: its mission with the helper's hints, then the menu steps
// that the helper walks the player through, stage by stage.
using System.Collections.Generic;
using System.Text;
using Xunit;

public class TutorialTests
{
	// Does what the screen asks, as a player following the helper: taps the hint shown, fights a battle a round at a
	// time from the cover that the arrows show, leaves the battle's reward and takes the weapon of an opened case
	// (its head line tells what it gave); until the game prints the text. Gives all it printed.
	static string Follow(StartedGame game, string until)
	{
		StringBuilder seen = new StringBuilder();
		for (int i = 0; i < 150; i++)
		{
			string screen = game.Screen();
			seen.Append(screen);
			if (screen.Contains(until)) break;
			bool left = screen.Contains("button MoveToLeftCoverButton"), right = screen.Contains("button MoveToRightCoverButton");
			IEnumerable<string> lines =
				screen.Contains("button ZoneEventTrigger") ? new[] { "tap ZoneEventTrigger" } :
				screen.Contains("[HelperController]") ? new[] { "tap HelperEventTrigger", "wait 1" } :
				screen.Contains("[BattleRewardPanel]") ? new[] { "tap BattleRewardPanel/Button", "wait 5" } :
				screen.Contains("  HeadLabel: ") ? new[] { "tap ClaimButton", "wait 2" } :
				left || right ? BattleTests.ShootRound(left == right ? 0f : right ? -5f : 5f) : new[] { "wait 1" };
			foreach (string line in lines) game.Input(line);
		}
		return seen.ToString();
	}

	// The texts, each found after the one before it.
	static void InOrder(string text, params string[] parts)
	{
		int at = 0;
		foreach (string part in parts)
		{
			at = text.IndexOf(part, at);
			Assert.True(at >= 0, part + " missing, or out of order");
		}
	}

	[Fact]
	// A new player is taken into the tutorial mission; the helper asks to aim, fire, reload and take cover, the
	// mission is won, and back in the lobby the helper points at the campaign.
	public void TutorialMissionIsWonThroughItsHints()
	{
		using (StartedGame game = new StartedGame(StartedGame.NewSaveFolder()))
		{
			game.Input("wait 10");
			InOrder(Follow(game, "TextLabel: Open the campaign"),
				"TextLabel: Drag to aim", "TextLabel: Hold to fire", "TextLabel: Tap to reload", "TextLabel: Tap to take cover",
				"level end, success True", "START_MISSION", "[BattleRewardPanel]", "TextLabel: Open the campaign");
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// From the lobby the helper leads to the first mission again, to the shop for a case, to the inventory to equip its
	// weapon, to the next mission, whose hint swaps to that weapon, and to a second case.
	public void MenuTutorialLeadsFromStageToStage()
	{
		using (StartedGame game = new StartedGame(ServerTests.SaveOfAPlayerPastTheTutorial(TutorialStageEnum.START_MISSION)))
		{
			game.Input("wait 5");
			InOrder(Follow(game, "BATTLE_HAZARD_TUTORIAL"),
				"TextLabel: Open the campaign", "TextLabel: Start the mission", "level end, success True", "BUY_SECONADY_WEAPON",
				"TextLabel: Visit the shop", "TextLabel: Pick the field case", "TextLabel: Buy the case", "EQUIP_WEAPON", "use Gold x800",
				"TextLabel: Go back", "TextLabel: Open your inventory", "TextLabel: Select the secondary slot", "TextLabel: Select your new weapon",
				"TextLabel: Equip it", "BATTLE_SWAP_WEAPON", "TextLabel: Go back", "TextLabel: Open the campaign", "TextLabel: Start the mission",
				"TextLabel: Switch to your secondary weapon", "level end, success True", "UPGRADE_WEAPON", "TextLabel: Visit the shop",
				"TextLabel: Buy the case", "BATTLE_HAZARD_TUTORIAL");
			Assert.True(game.Quit());
		}
	}
}
