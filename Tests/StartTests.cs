// The start, run as `dotnet run --project Start` runs it, and the first screen that a new player sees.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

// The engine and the game keep their state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The start (Start.dll, beside the tests) in a process of its own, as one game runs in one process, driven by the
// player's input lines. It ends when its input does.
public sealed class StartedGame : IDisposable
{
	readonly Process m_Start;

	public StartedGame(string saveFolder, bool debugBuild = false)
	{
		ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Start.dll"));
		info.ArgumentList.Add(saveFolder);
		info.RedirectStandardInput = info.RedirectStandardOutput = true;
		if (debugBuild) info.Environment["START_DEBUG_BUILD"] = "1";
		m_Start = Process.Start(info);
	}

	public static string NewSaveFolder()
	{
		return Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
	}

	public void Input(string line)
	{
		m_Start.StandardInput.WriteLine(line);
	}

	// What `screen` prints (a blank line ends it) once the lines before it are done, after the game's log since the
	// last call.
	public string Screen()
	{
		Input("screen");
		StringBuilder text = new StringBuilder();
		for (string line = m_Start.StandardOutput.ReadLine(); !string.IsNullOrEmpty(line); line = m_Start.StandardOutput.ReadLine())
			text.AppendLine(line);
		return text.ToString();
	}

	// What the start printed after the last Screen, once Quit has been called.
	public string Rest { get; private set; }

	// Quits and tells whether the start ended cleanly.
	public bool Quit()
	{
		Input("quit");
		Rest = m_Start.StandardOutput.ReadToEnd();
		return m_Start.WaitForExit(60000) && m_Start.ExitCode == 0;
	}

	public void Dispose()
	{
		if (!m_Start.HasExited) m_Start.Kill();
		m_Start.Dispose();
	}
}

// The start given all its input lines at once: what it printed, once it has ended cleanly.
public static class StartRun
{
	public static string NewSaveFolder() { return StartedGame.NewSaveFolder(); }

	public static string Run(string saveFolder, params string[] lines)
	{
		using (StartedGame game = new StartedGame(saveFolder))
		{
			foreach (string line in lines) game.Input(line);
			Assert.True(game.Quit());
			return game.Rest;
		}
	}
}

public class StartTests
{
	[Fact]
	// Past the logo and the splash, a new save goes straight into the tutorial mission, whose helper asks to aim.
	public void NewPlayerIsTakenIntoTheTutorialMission()
	{
		using (StartedGame game = new StartedGame(StartedGame.NewSaveFolder()))
		{
			game.Input("wait 5");
			string screen = game.Screen();
			Assert.Contains("[HudPanel]", screen);
			Assert.Contains("[HelperController]" + Environment.NewLine + "  TextLabel: Drag to aim", screen);
			Assert.DoesNotContain("[SplashPanel]", screen);
			Assert.True(game.Quit());
		}
	}

	[Fact]
	// A debug build's overlay keeps the start's error over the warnings after it until its line is tapped; then the
	// next warning (a packet that can't be sent offline as a mission starts) shows on it.
	public void DebugOverlayShowsALaterWarningOnceTapped()
	{
		using (StartedGame game = new StartedGame(StartedGame.NewSaveFolder(), true))
		{
			foreach (string line in new[] { "wait 10", "tap ZoneEventTrigger", "wait 120", "tap BattleFailedPanel/Button", "wait 5" }) game.Input(line);
			Assert.Contains("button StatusLine \"GameEvents rescaled", game.Screen());
			foreach (string line in new[] { "tap StatusLine", "tap Campaign", "tap 1 - 5", "tap PlayButton", "wait 10" }) game.Input(line);
			Assert.Contains("button StatusLine \"NetworkMasterListener> Can not send packet", game.Screen());
			Assert.True(game.Quit());
		}
	}
}
