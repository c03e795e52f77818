// The shop's jobs as a player past the tutorial does them, each game run as the start runs it with the server
// stand-in: the daily reward, weapon cases, currency bought for money, energy, gear, the mercenary and consumables.
using System;
using Xunit;

public class ShopTests
{
	// A game of a player past the tutorial, started with the server, in the lobby once the day's reward is claimed.
	internal static StartedGame InTheLobby()
	{
		StartedGame game = new StartedGame(ServerTests.SaveOfAPlayerPastTheTutorial());
		Assert.True(ServerTests.Until("[DailyRewardPanel]", game));
		game.Input("tap ClaimButton");
		game.Input("wait 1");
		return game;
	}

	// From the lobby, the first mission won online (level 2, with its level reward claimed): back on the missions.
	internal static void WinTheFirstMission(StartedGame game)
	{
		foreach (string line in new[] { "tap Campaign", "wait 2", "tap 1 - 2", "tap PlayButton", "wait 15" })
			game.Input(line);
		Assert.Contains("level end, success True", BattleTests.ShootUntilTheEnd(game, 40));
		foreach (string line in new[] { "tap BattleRewardPanel/Button", "wait 5", "tap ClaimButton", "wait 1" })
			game.Input(line);
	}

	// The line of the screen that shows a widget, from its panel on.
	static string Line(string screen, string panel, string widget)
	{
		string rest = screen.Substring(screen.IndexOf("[" + panel + "]"));
		return rest.Substring(rest.IndexOf("  " + widget)).Split(Environment.NewLine)[0].Trim();
	}

	[Fact]
	// The first day's reward (500 credits) is in the player's funds after the server has sent its own.
	public void DailyRewardIsKeptInTheFunds()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = InTheLobby())
		{
			string screen = game.Screen();
			Assert.Contains("[LobbyPanel]", screen);
			Assert.Contains("button Button \"4500\"", screen);
		}
	}

	[Fact]
	// A field case bought for credits opens on a weapon the server gave: a new one, or one the player has, upgraded;
	// once claimed, the case opens anew at its buy step.
	public void WeaponCaseIsBoughtAndOpened()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = InTheLobby())
		{
			foreach (string line in new[] { "tap Shop", "wait 1", "tap Field Case", "wait 2", "tap 800" })
				game.Input(line);
			// The server answers in its own time; then the case opens.
			Assert.True(ServerTests.Until("button Button \"3700\"", game));
			game.Input("wait 2");
			Assert.Matches("HeadLabel: (New weapon|Weapon upgraded)!", Line(game.Screen(), "OpenCasePanel", "HeadLabel"));
			foreach (string line in new[] { "tap ClaimButton", "wait 2", "tap Field Case", "wait 2" }) game.Input(line);
			Assert.Matches("\\[OpenCasePanel\\]\\s+BoxNameLabel: Field Case\\s+button Button \"800\"", game.Screen());
		}
	}

	[Fact]
	// The elite case wants diamonds that the player hasn't: the dialog leads to the diamond shop, whose store
	// doesn't take the payment, and nothing is bought.
	public void NotEnoughDiamondsLeadToTheStoreThatIsNotPaid()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = InTheLobby())
		{
			foreach (string line in new[] { "tap Shop", "wait 1", "tap Elite Case", "wait 2", "tap 60", "wait 1" })
				game.Input(line);
			string screen = game.Screen();
			Assert.Equal("HeadLabel: Not enough Diamonds.", Line(screen, "NotEnoughMoneyPanel", "HeadLabel"));
			Assert.Equal("MoneyLabel: 60", Line(screen, "NotEnoughMoneyPanel", "MoneyLabel"));
			Assert.DoesNotContain("[OpenCasePanel]", screen);
			game.Input("tap OkButton");
			game.Input("wait 1");
			game.Input("tap Pouch of diamonds");
			game.Input("wait 0.5");
			screen = game.Screen();
			Assert.Contains("[BuyDiamondsPanel]", screen);
			Assert.Contains("[GUICommonGodVoice]" + Environment.NewLine + "  Text: Purchase canceled", screen);
			Assert.Contains("button Button \"4500\"" + Environment.NewLine + "  button Button \"0\"", screen);
		}
	}

	[Fact]
	// Full energy takes no refill: the player is told so and pays nothing. Once a mission has taken some, the
	// diamonds of the first mission won fill it up.
	public void EnergyIsRefilledOnceBelowFull()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = InTheLobby())
		{
			foreach (string line in new[] { "tap 100/100", "wait 1", "tap RefillButton", "wait 1" })
				game.Input(line);
			string screen = game.Screen();
			Assert.Equal("EnergyValueLabel: 100/100", Line(screen, "BuyEnergyPanel", "EnergyValueLabel"));
			Assert.Contains("[GUICommonGodVoice]" + Environment.NewLine + "  Text: Your energy is already full", screen);
			Assert.DoesNotContain("[NotEnoughMoneyPanel]", screen);
			game.Input("tap CloseButton");
			WinTheFirstMission(game);
			foreach (string line in new[] { "tap PlayButton", "wait 15", "tap PauseButton", "wait 1", "tap MainMenuButton", "wait 5", "tap 90/100", "wait 1" })
				game.Input(line);
			Assert.Equal("RefillButtonValue: 5", Line(game.Screen(), "BuyEnergyPanel", "RefillButtonValue"));
			game.Input("tap RefillButton");
			Assert.True(ServerTests.Until("button Button \"100/100\"", game));
			screen = game.Screen();
			Assert.DoesNotContain("[BuyEnergyPanel]", screen);
			Assert.Contains("button Button \"0\"", screen);
		}
	}

	[Fact]
	// The helmet's first upgrade costs 3 of its parts, which a new player hasn't: it stays at its level. The level
	// that the first mission won brings gives them, which the inventory shows, and the helmet goes up a level, and the
	// health with it.
	public void GearIsUpgradedWithItsParts()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = InTheLobby())
		{
			foreach (string line in new[] { "tap Inventory", "wait 1", "tap Lv. 1", "wait 1", "tap UpgradeButton", "wait 1" })
				game.Input(line);
			string screen = game.Screen();
			Assert.Equal("GearCountLabel: 0/3", Line(screen, "GearUpgradePanel", "GearCountLabel"));
			Assert.Equal("FromValueLabel: 1", Line(screen, "GearUpgradePanel", "FromValueLabel"));
			Assert.Contains("[GUICommonGodVoice]" + Environment.NewLine + "  Text: Not enough Combat Helmet", screen);
			foreach (string line in new[] { "tap CloseButton", "tap BackButton", "wait 1" })
				game.Input(line);
			WinTheFirstMission(game);
			foreach (string line in new[] { "tap Inventory", "wait 1" })
				game.Input(line);
			Assert.Equal("CountLabel: 3/3", Line(game.Screen(), "InventoryPanel", "CountLabel"));
			foreach (string line in new[] { "tap Lv. 1", "wait 1" })
				game.Input(line);
			Assert.Equal("GearCountLabel: 3/3", Line(game.Screen(), "GearUpgradePanel", "GearCountLabel"));
			game.Input("tap UpgradeButton");
			Assert.True(ServerTests.Until("FromValueLabel: 2", game));
			screen = game.Screen();
			Assert.Equal("GearCountLabel: 0/5", Line(screen, "GearUpgradePanel", "GearCountLabel"));
			Assert.Equal("ValueLabel: 585", Line(screen, "InventoryPanel", "ValueLabel"));
		}
	}

	[Fact]
	// The mercenary is hired from level 2: a new player is told so and keeps the price. At level 2, from the first
	// mission won, he is hired, left at base and taken to battle again, and renamed.
	public void MercenaryIsHiredFromLevelTwoAndRenamed()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = InTheLobby())
		{
			foreach (string line in new[] { "tap Squad", "wait 1", "tap BuyButton", "wait 1" })
				game.Input(line);
			string screen = game.Screen();
			Assert.Equal("CostLabel: 1500", Line(screen, "MercenaryPanel", "CostLabel"));
			Assert.Equal("LockLabel: 2", Line(screen, "MercenaryPanel", "LockLabel"));
			Assert.Contains("[GUICommonGodVoice]" + Environment.NewLine + "  Text: A higher level is required", screen);
			Assert.Contains("button Button \"4500\"", screen);
			game.Input("tap BackButton");
			WinTheFirstMission(game);
			foreach (string line in new[] { "tap Squad", "wait 1", "tap BuyButton" })
				game.Input(line);
			Assert.True(ServerTests.Until("button Button \"3950\"", game));
			Assert.Equal("ActivateButtonLabel: Leave at base", Line(game.Screen(), "MercenaryPanel", "ActivateButtonLabel"));
			game.Input("tap ActivateButton");
			Assert.Equal("ActivateButtonLabel: Take to battle", Line(game.Screen(), "MercenaryPanel", "ActivateButtonLabel"));
			game.Input("tap ActivateButton");
			Assert.Equal("ActivateButtonLabel: Leave at base", Line(game.Screen(), "MercenaryPanel", "ActivateButtonLabel"));
			foreach (string line in new[] { "tap RenameButton", "wait 1", "type PlayerNameInput Rook", "tap RenamePanel/RenameButton", "wait 1" })
				game.Input(line);
			screen = game.Screen();
			Assert.DoesNotContain("[RenamePanel]", screen);
			Assert.Equal("MercenaryNameLabel: Rook", Line(screen, "MercenaryPanel", "MercenaryNameLabel"));
		}
	}

	[Fact]
	// A frag grenade bought beside the missions is counted and paid for.
	public void ConsumableIsBought()
	{
		using (new ServerTests.RunningServer())
		using (StartedGame game = InTheLobby())
		{
			foreach (string line in new[] { "tap Campaign", "wait 1", "tap Frag Grenade" })
				game.Input(line);
			Assert.True(ServerTests.Until("button Button \"4380\"", game));
			Assert.Contains("CountLabel: 1" + Environment.NewLine + "  PriceLabel: 120" + Environment.NewLine + "  button BuyButton \"Frag Grenade\"", game.Screen());
		}
	}
}
