// The tutorial as a new player plays it through the start: its mission with the helper's hints, then the menu steps
// that the helper walks the player through, stage by stage.
using System.Collections.Generic;
using System.Text;
using System.Threading;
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
	// A hint left unanswered when the tutorial battle is lost goes with the battle: the next mission's hint is
	// followed without a throw, and its drone is launched.
	public void HintLeftInALostBattleLeavesTheNextOneWhole()
	{
		string printed = StartRun.Run(StartedGame.NewSaveFolder(), "wait 10", "tap ZoneEventTrigger", "wait 120",
			"tap BattleFailedPanel/Button", "wait 5", "tap Campaign", "tap 1 - 5", "tap PlayButton", "wait 10", "screen",
			"tap HelperEventTrigger", "wait 1");
		InOrder(printed, "level end, success False", "TextLabel: Launch the drone", "use DRONE x1");
		Assert.DoesNotContain("Exception", printed);
	}

	// A player at the stage, from a new save (at level 3 past the first mission, as the missions before would have
	// made the player), follows the helper until the game prints the text; what it printed holds the parts in order.
	static void FollowFrom(TutorialStageEnum stage, string until, params string[] parts)
	{
		int experience = stage > TutorialStageEnum.BATTLE_SWAP_WEAPON ? 500 : 0;
		using (StartedGame game = new StartedGame(ServerTests.SaveOfAPlayerPastTheTutorial(stage, experience)))
		{
			game.Input("wait 5");
			InOrder(Follow(game, until), parts);
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// From the lobby the helper leads to the first mission again, to the shop for a case, to the inventory to equip its
	// weapon and into the next mission, whose hint swaps to that weapon; then (from a save at each stage, as the
	// battles between are the battle tests' ground) to a second case, to the squad to hire a mercenary, past the armor
	// step to an aid kit bought on the mission panel, each time into the mission that the stage points at; and at the
	// end into the lobby, where the finished tutorial waits for the server as any player does.
	public void MenuTutorialLeadsFromStageToStage()
	{
		FollowFrom(TutorialStageEnum.START_MISSION, "TextLabel: Switch to your secondary weapon",
			"TextLabel: Open the campaign", "TextLabel: Start the mission", "level end, success True", "BUY_SECONADY_WEAPON",
			"TextLabel: Visit the shop", "TextLabel: Pick the field case", "TextLabel: Buy the case", "EQUIP_WEAPON",
			"use Gold x800", "TextLabel: Go back", "TextLabel: Open your inventory", "TextLabel: Select the secondary slot",
			"TextLabel: Select your new weapon", "TextLabel: Equip it", "BATTLE_SWAP_WEAPON", "TextLabel: Go back",
			"TextLabel: Open the campaign", "TextLabel: Start the mission", "DescriptionLabel: Clear the checkpoint",
			"TextLabel: Switch to your secondary weapon");
		FollowFrom(TutorialStageEnum.UPGRADE_WEAPON, "[HudPanel]",
			"TextLabel: Visit the shop", "TextLabel: Pick the field case", "TextLabel: Buy the case", "BATTLE_HAZARD_TUTORIAL",
			"use Gold x800", "TextLabel: Go back", "TextLabel: Open the campaign", "TextLabel: Start the mission",
			"DescriptionLabel: Raiders hold the depot");
		FollowFrom(TutorialStageEnum.BUY_MERCENARY, "[HudPanel]",
			"TextLabel: Open your squad", "TextLabel: Hire a mercenary", "use Gold x1500", "BATTLE_MERCENARY_TRY",
			"TextLabel: Go back", "TextLabel: Open the campaign", "TextLabel: Start the mission", "DescriptionLabel: Take Hawk along");
		FollowFrom(TutorialStageEnum.UPGRADE_ARMOR, "[HudPanel]",
			"BUY_ITEM", "TextLabel: Open the campaign", "TextLabel: Buy an aid kit", "DescriptionLabel: Their commander",
			"use Gold x150", "BATTLE_USE_ITEM", "TextLabel: Start the mission");
		using (ServerTests.RunningServer server = new ServerTests.RunningServer())
		using (StartedGame game = new StartedGame(ServerTests.SaveOfAPlayerPastTheTutorial(TutorialStageEnum.FB_CONNECT)))
		{
			Assert.True(ServerTests.Until("FINISHED_TUTORIAL", game));
			string screen = game.Screen();
			for (int i = 0; i < 240 && screen.Contains("[WaitResponsePanel]"); i++)
			{
				game.Input("wait 0.5");
				screen = game.Screen();
				Thread.Sleep(250);
			}
			Assert.Contains("[LobbyPanel]", screen);
			Assert.DoesNotContain("[WaitResponsePanel]", screen);
			Assert.True(game.Quit());
		}
	}
}
