// The server stand-in (stubs/Server) with the game run as the start runs it, each player's game in a process of its
// own driven through its input: the connection screen, and a PvP match between two players.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class ServerTests
{
	[Fact]
	// With the server running, a player past the tutorial gets through the connection lock, takes the day's reward
	// (the first day's, shown and selected) and is in the lobby.
	public void PlayerPastTheTutorialGetsIntoTheLobby()
	{
		using (RunningServer server = new RunningServer())
		using (StartedGame game = new StartedGame(SaveOfAPlayerPastTheTutorial()))
		{
			Assert.True(Until("[DailyRewardPanel]", game));
			Assert.Matches("\"Day 1\" \\[x\\][\\s\\S]*ValueLabel: 500[\\s\\S]*DayRewardLabel: Day 1", game.Screen());
			game.Input("tap ClaimButton");
			game.Input("wait 1");
			string screen = game.Screen();
			Assert.Contains("[LobbyPanel]", screen);
			Assert.DoesNotContain("[WaitResponsePanel]", screen);
		}
	}

	[Fact]
	// Two players who press Play in the multiplayer panel are put into one match, and its first round starts: each
	// player's hero spawns.
	public void TwoPlayersAreMatchedAndTheFirstRoundStarts()
	{
		using (RunningServer server = new RunningServer())
		using (StartedGame first = new StartedGame(SaveOfAPlayerPastTheTutorial()))
		using (StartedGame second = new StartedGame(SaveOfAPlayerPastTheTutorial()))
		{
			foreach (StartedGame game in new[] { first, second })
			{
				Assert.True(Until("[DailyRewardPanel]", game));
				foreach (string line in new[] { "tap ClaimButton", "wait 1", "tap Multiplayer", "wait 1", "tap PlayButton" })
					game.Input(line);
			}
			Assert.True(Until("Main character spawn at", first, second));
			Assert.Contains("Match: Player - Player", server.Output);
		}
	}

	// A save in a new folder, written by the game's own state classes, whose tutorial is finished (or at the stage given,
	// with the experience given).
	internal static string SaveOfAPlayerPastTheTutorial(TutorialStageEnum stage = TutorialStageEnum.FINISHED_TUTORIAL,
		int experience = 0)
	{
		string folder = StartedGame.NewSaveFolder();
		Directory.CreateDirectory(folder);
		EngineHost.PersistentDataPath = folder;
		typeof(MainController).GetProperty("BuildOptions").SetValue(null, ScriptableObject.CreateInstance<BuildOptionsInfoContainer>());
		GameState state = new GameState();
		state.GlobalVars.Integer[TutorialController.TutorialParamName] = (int)stage;
		state.Player.Funds[ArmoryPriceType.EXPERIENCE] = experience;
		state.SaveStates();
		return folder;
	}

	// Runs the games half a second at a time, about at the pace of the server's clock, until each has printed the
	// text (two minutes at most).
	internal static bool Until(string text, params StartedGame[] games)
	{
		bool[] seen = new bool[games.Length];
		for (int i = 0; i < 240 && !seen.All(x => x); i++)
		{
			for (int g = 0; g < games.Length; g++)
			{
				games[g].Input("wait 0.5");
				seen[g] |= games[g].Screen().Contains(text);
			}
			Thread.Sleep(250);
		}
		return seen.All(x => x);
	}

	// The server stand-in (Server.dll, beside the tests) in a process of its own until disposed; what it prints is
	// gathered as it comes.
	internal sealed class RunningServer : IDisposable
	{
		readonly Process m_Server;
		readonly StringBuilder m_Output = new StringBuilder();

		public RunningServer()
		{
			ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Server.dll"));
			info.RedirectStandardOutput = true;
			m_Server = new Process { StartInfo = info };
			m_Server.OutputDataReceived += (sender, e) => { lock (m_Output) m_Output.AppendLine(e.Data); };
			m_Server.Start();
			m_Server.BeginOutputReadLine();
			// It writes a line once it listens.
			while (Output.Length == 0 && !m_Server.HasExited)
				Thread.Sleep(50);
		}

		public string Output { get { lock (m_Output) return m_Output.ToString(); } }

		public void Dispose()
		{
			if (!m_Server.HasExited)
				m_Server.Kill();
			m_Server.Dispose();
		}
	}
}
