// The start: does the engine's part (host settings, scenes, frames, the player's input) and runs the game. The
// player's input comes a line at a time: tap/hold/release NAME, type NAME TEXT, drag [NAME] DX DY, wait SECONDS, screen,
// quit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Gui;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
	public static void Main(string[] args)
	{
		// START_DEBUG_BUILD=1 starts the game as a debug build.
		EngineHost.DebugBuild = Environment.GetEnvironmentVariable("START_DEBUG_BUILD") == "1";
		Setup(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("START_SAVE_DIR") ?? Path.Combine(AppContext.BaseDirectory, "save"));
		string line;
		while ((line = Console.ReadLine()) != null && Execute(line)) { }
		// As the engine ends, the live objects hear of it (unless the game quit itself).
		Application.Quit();
	}

	// The host settings and the first scene, as the engine starts the game; the save goes to saveFolder.
	public static void Setup(string saveFolder)
	{
		Directory.CreateDirectory(saveFolder);
		EngineHost.PersistentDataPath = saveFolder;
		EngineHost.SetResourceRoots(Path.Combine(AppContext.BaseDirectory, "Resources"));
		EngineHost.SetScreen(1280, 720);
		BattleAssets.Register();
		MainScene.Register();
		string[] levels = StaticData.Instance.LevelObjectData.GetAllLevelObjects().Select(l => l.SceneName).Distinct().ToArray();
		EngineHost.SetScenes(BuildScene, new[] { "Logo", LevelName.SCENE_MAIN }.Concat(levels).ToArray());
		EngineHost.LoadScene("Logo");
	}

	static void BuildScene(string name)
	{
		if (name == "Logo") MainScene.BuildLogo();
		else if (name == LevelName.SCENE_MAIN) MainScene.Build();
		else LevelScenes.Build(name);
	}

	// Carries out one line of input; false once the game is to end.
	public static bool Execute(string line)
	{
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string rest = w.Length > 1 ? line.Trim().Substring(w[0].Length).Trim() : "";
		switch (w.Length > 0 ? w[0] : "")
		{
			case "": break;
			case "tap":
				if (Press(rest)) Release(rest);
				break;
			case "hold": Press(rest); break;
			case "release": Release(rest); break;
			case "type":
				GameObject input = Find(w[1]);
				if (input == null) Console.WriteLine("No widget " + w[1]);
				else input.GetComponent<UIInput>().value = rest.Substring(w[1].Length).Trim();
				break;
			case "drag": Drag(string.Join(" ", w[1..^2]), float.Parse(w[^2], CultureInfo.InvariantCulture), float.Parse(w[^1], CultureInfo.InvariantCulture)); break;
			case "wait": EngineHost.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
			case "screen": Console.WriteLine(Screen()); break;
			case "quit": return false;
			default: Console.WriteLine("Unknown input: " + line); break;
		}
		return !EngineHost.QuitRequested;
	}

	static bool Press(string name)
	{
		GameObject go = Find(name);
		if (go == null) Console.WriteLine("No widget " + name);
		else
		{
			// A widget takes the finger at the screen's centre, an object in the world where the main camera shows it.
			bool world = go.GetComponent<Collider>() != null && Camera.main != null;
			EngineHost.TouchDown(0, world ? (Vector2)Camera.main.WorldToScreenPoint(go.transform.position) : new Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2));
			UICamera.Press(Under(go));
			EngineHost.Frame();
		}
		return go != null;
	}

	// What a finger on the widget touches: the tutorial helper's blocking shadow while it shows, but on the helper's own.
	static GameObject Under(GameObject go)
	{
		UITexture shadow = Object.FindObjectOfType<Gui.Panels.HelperController>()?.BackTexture;
		return shadow != null && shadow.isVisible && go.GetComponentInParent<Gui.Panels.HelperController>() == null ? shadow.gameObject : go;
	}

	static void Release(string name)
	{
		UICamera.Release(Find(name));
		EngineHost.TouchUp(0);
		EngineHost.Frame();
	}

	// A touch that moves by (dx, dy) pixels over a few frames: from outside the widgets, or pressing the named widget
	// (a bar at its thumb) and dragging it.
	static void Drag(string name, float dx, float dy)
	{
		GameObject go = name == "" ? null : Find(name);
		if (name != "" && go == null)
		{
			Console.WriteLine("No widget " + name);
			return;
		}
		Vector2 from = go == null ? new Vector2(UnityEngine.Screen.width * 0.75f, UnityEngine.Screen.height * 0.5f) : UICamera.currentCamera.WorldToScreenPoint((go.GetComponent<UIProgressBar>()?.thumb ?? go.transform).position);
		EngineHost.TouchDown(1, from);
		EngineHost.Frame();
		UICamera.Press(go, 1);
		for (int i = 1; i <= 5; i++)
		{
			EngineHost.TouchMove(1, from + new Vector2(dx, dy) * (i / 5f));
			EngineHost.Frame();
			UICamera.Drag(new Vector2(dx, dy) / 5f, 1);
		}
		UICamera.Release(go, 1);
		EngineHost.TouchUp(1);
		EngineHost.Frame();
	}

	static BasePanel[] VisiblePanels()
	{
		return Object.FindObjectsOfType<BasePanel>().Where(p => p.IsInitialize && p.IsVisible).ToArray();
	}

	// The first active object of that name (or "parent/name"), in the visible panels first; else a button showing that text (or icon).
	static GameObject Find(string name)
	{
		var found = VisiblePanels().SelectMany(p => p.GetComponentsInChildren<Transform>())
			.Concat(Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.activeInHierarchy));
		return (found.FirstOrDefault(t => t.name == name || t.parent != null && t.parent.name + "/" + t.name == name) ?? found.FirstOrDefault(t => IsButton(t) && (Text(t) != null ? Plain(Text(t).text) : Icon(t)) == name))?.gameObject;
	}

	static bool IsButton(Transform t)
	{
		return t.GetComponent<Collider2D>() != null && (t.GetComponent<UIButton>() != null || t.GetComponent<UIToggle>() != null || t.GetComponent<UIEventTrigger>() != null);
	}

	// The label a button shows: its own, or else its item's.
	static UILabel Text(Transform button)
	{
		return button.GetComponentInChildren<UILabel>() ?? (button.parent.GetComponent<UIPanel>() == null ? button.parent.GetComponentInChildren<UILabel>() : null);
	}

	// The icon a button without a label shows: the first named sprite of the button, or else of its item.
	static string Icon(Transform button)
	{
		Func<Transform, string> icon = t => t.GetComponentsInChildren<UISprite>().Select(s => s.spriteName).FirstOrDefault(n => !string.IsNullOrEmpty(n));
		return icon(button) ?? (button.parent.GetComponent<UIPanel>() == null ? icon(button.parent) : null);
	}

	// A label's text as shown, without its colour codes.
	static string Plain(string text)
	{
		return Regex.Replace(text, @"\[([0-9A-Fa-f]{6}|-)\]", "");
	}

	// A toggle's check mark, and a button that takes no touch.
	static string State(Transform button)
	{
		UIToggle toggle = button.GetComponent<UIToggle>();
		return (toggle == null ? "" : toggle.value ? " [x]" : " [ ]") + (button.GetComponent<Collider2D>().enabled ? "" : " (disabled)");
	}

	// The visible panels, each with its labels, buttons and bars (by object name, with the text or the share they
	// show); `screen` ends it with a blank line.
	public static string Screen()
	{
		StringBuilder sb = new StringBuilder();
		// The panels, the banner of the game's messages while it shows, and a debug build's overlay.
		foreach (MonoBehaviour panel in VisiblePanels().Concat<MonoBehaviour>(Object.FindObjectsOfType<GUICommonGodVoice>()).Concat(Object.FindObjectsOfType<DebugOverlay>()))
		{
			sb.AppendLine("[" + panel.GetType().Name + "]");
			Transform[] all = panel.GetComponentsInChildren<Transform>();
			UILabel[] shown = all.Where(IsButton).Select(Text).ToArray();
			// Widgets faded out by their own or a parent's alpha are not seen.
			foreach (Transform t in all.Where(t => t.GetComponent<UIWidget>() == null || t.GetComponent<UIWidget>().isVisible))
			{
				UILabel label = t.GetComponent<UILabel>();
				if (IsButton(t)) sb.AppendLine("  button " + t.name + (Text(t) != null && Text(t).text != "" ? " \"" + Plain(Text(t).text) + "\"" : Text(t) == null && Icon(t) != null ? " <" + Icon(t) + ">" : "") + State(t));
				else if (label != null && label.text != "" && !shown.Contains(label)) sb.AppendLine("  " + t.name + ": " + Plain(label.text));
				else if (t.GetComponent<UIProgressBar>() != null) sb.AppendLine("  " + t.name + ": " + Mathf.RoundToInt(t.GetComponent<UIProgressBar>().value * 100f) + "%");
			}
		}
		return sb.ToString();
	}
}
