// The examples: one for each library part of the game that the game does not call itself (the protocol library, the
// touch controls, the array extensions with their code test, the geometry exporter). Each makes its own input, calls
// the part as its users' code would, and prints what it got.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AlienServer.Common;
using AlienServer.Common.Events.Spawn;
using AlienServer.Common.Models;
using ArrayExtension;
using Assets.SCRIPTS.NETWORK.Packets;
using NetClient.Core;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Packets();
		TouchControls();
		CodeTest();
		GeoExport();
	}

	// AlienServer.Common: packets written by the Serializator and read back; the server address of each host type.
	static void Packets()
	{
		Console.WriteLine("== AlienServer.Common: packets and server hosts");
		byte[] bytes = new ThrowGrenadePacket(7, 3, false, 12, new CustomVector3 { X = 1.5f, Y = 0.8f, Z = -4f }, new CustomVector3 { Z = 1f }).Serialize();
		ThrowGrenadePacket grenade = bytes.Deserialize<ThrowGrenadePacket>();
		Console.WriteLine(grenade.PacketType + ", " + bytes.Length + " bytes: player " + grenade.PlayerId + ", item " + grenade.ItemID + ", from " + Text(grenade.Origin) + " towards " + Text(grenade.Direction));
		bytes = new SpawnHolder { SpawnPointId = 4, SpawnPoint = new CustomVector3 { X = 10f, Z = 2f }, MoveToHolderId = 9, MoveToHolder = new CustomVector3 { X = 12f, Z = 6f } }.Serialize();
		SpawnHolder holder = bytes.Deserialize<SpawnHolder>();
		Console.WriteLine("SpawnHolder, " + bytes.Length + " bytes: spawn point " + holder.SpawnPointId + " at " + Text(holder.SpawnPoint) + ", moves to holder " + holder.MoveToHolderId + " at " + Text(holder.MoveToHolder));
		bytes = new HealthStatusPacket(7, 35, 0, false).Serialize();
		HealthStatusPacket health = bytes.Deserialize<HealthStatusPacket>();
		Console.WriteLine(health.PacketType + ", " + bytes.Length + " bytes: player " + health.PlayerId + ", hp " + health.CurrentHp + ", armor " + health.CurrentArmor + ", dead " + health.IsDead);
		foreach (ServerHostTypes host in Enum.GetValues(typeof(ServerHostTypes))) Console.WriteLine(host + ": " + ServerHostProvider.GetServerHostAddressByType(host));
	}

	static string Text(CustomVector3 v)
	{
		return new Vector3(v.X, v.Y, v.Z).ToString();
	}

	// Touch controls: a TouchManager with a button, a stick and a slide under it, fed three fingers through the engine's input.
	static void TouchControls()
	{
		Console.WriteLine("== Touch controls (screen 1000x500; the controls count from the top left)");
		EngineHost.SetScreen(1000, 500);
		TouchControlButton button = null;
		TouchControlStick stick = null;
		TouchControlSlide slide = null;
		EngineHost.Build(() =>
		{
			GameObject controls = new GameObject("Controls");
			controls.AddComponent<TouchManager>();
			// The stick takes a finger anywhere on the left half; the slide the right half; the button (first to be
			// offered each finger) a 100-pixel box around 90% across and 80% down.
			stick = Control<TouchControlStick>(controls);
			slide = Control<TouchControlSlide>(controls);
			slide.ScreenZone = new Rect(0.5f, 0f, 0.5f, 1f);
			button = Control<TouchControlButton>(controls);
			button.ScreenPos = new Vector2(0.9f, 0.8f);
		});
		button.OnDown = () => Console.WriteLine("  button: down");
		button.OnClick = () => Console.WriteLine("  button: click");
		button.OnUp = () => Console.WriteLine("  button: up");
		slide.OnMove = (dx, dy) => Console.WriteLine("  slide: move " + dx + ", " + dy);
		EngineHost.Frame();
		// Touches in the engine's screen pixels (origin bottom left).
		EngineHost.TouchDown(0, new Vector2(200f, 150f));
		EngineHost.TouchDown(1, new Vector2(700f, 300f));
		EngineHost.TouchDown(2, new Vector2(900f, 100f));
		TouchFrame("fingers 0 (left half), 1 (right half) and 2 (the button) down", stick);
		EngineHost.TouchMove(0, new Vector2(260f, 230f));
		EngineHost.TouchMove(1, new Vector2(740f, 290f));
		TouchFrame("finger 0 moves 60 right and 80 up, finger 1 40 right and 10 down", stick);
		EngineHost.TouchUp(0);
		EngineHost.TouchUp(1);
		EngineHost.TouchUp(2);
		TouchFrame("all fingers up", stick);
	}

	static T Control<T>(GameObject controls) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.SetParent(controls.transform);
		return go.AddComponent<T>();
	}

	static void TouchFrame(string touches, TouchControlStick stick)
	{
		Console.WriteLine("frame: " + touches);
		EngineHost.Frame();
		Console.WriteLine("  stick: finger " + stick.LockedFinger + ", direction " + stick.Delta);
	}

	// ArrayExtension: TestArrayExtension run as an ICodeTest (each public parameterless bool method is a check, and a failing
	// one says why in ErrorCode), then a few calls of ArrayExtension.
	static void CodeTest()
	{
		Console.WriteLine("== TestArrayExtension (ICodeTest) and ArrayExtension");
		ICodeTest test = new TestArrayExtension();
		foreach (MethodInfo check in test.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => m.ReturnType == typeof(bool) && m.GetParameters().Length == 0))
		{
			test.ErrorCode = null;
			string result;
			try
			{
				result = (bool)check.Invoke(test, null) ? "passed" : "failed: " + test.ErrorCode;
			}
			catch (TargetInvocationException e)
			{
				result = "failed: " + e.InnerException.Message;
			}
			Console.WriteLine(check.Name + ": " + result);
		}
		int[] scores = { 40, 15, 70, 15, 90 };
		Console.WriteLine("scores: " + string.Join(" ", scores));
		int[][] split = scores.Split(s => s >= 50);
		Console.WriteLine("Split(s >= 50): " + string.Join(" ", split[0]) + " | " + string.Join(" ", split[1]));
		Console.WriteLine("RemoveAllS(15): " + string.Join(" ", scores.RemoveAllS(15)));
		int index;
		bool replaced = scores.ReplaceFirst(15, 25, out index);
		Console.WriteLine("ReplaceFirst(15, 25): " + replaced + " at " + index + ", scores now " + string.Join(" ", scores));
	}

	// GeoExporter, an editor tool, called as the editor would (its working directory is the project's folder)
	// among box colliders of its own; prints the XML file it wrote, at the path it gives (made for the editor's host).
	static void GeoExport()
	{
		Console.WriteLine("== GeoExporter");
		string project = Path.Combine(AppContext.BaseDirectory, "GeoProject");
		Directory.CreateDirectory(Path.Combine(project, "NetShared", "GeoData"));
		Directory.SetCurrentDirectory(project);
		GeoExporter exporter = null;
		EngineHost.Build(() =>
		{
			Box("Crate", new Vector3(3f, 0.5f, 2f), 90f, new Vector3(1f, 1f, 2f));
			Box("Wall", new Vector3(0f, 1.5f, -10f), 0f, Vector3.one).size = new Vector3(20f, 3f, 1f);
			// Beyond the tool's radius (30).
			Box("FarRock", new Vector3(100f, 0f, 0f), 0f, Vector3.one);
			exporter = new GameObject("GeoExporter").AddComponent<GeoExporter>();
		});
		exporter.BakeAndSave();
		string file = Directory.GetCurrentDirectory() + "\\NetShared\\GeoData\\test.xml";
		Console.WriteLine(file + ":");
		Console.WriteLine(File.ReadAllText(file));
	}

	static BoxCollider Box(string name, Vector3 position, float yaw, Vector3 scale)
	{
		BoxCollider box = new GameObject(name).AddComponent<BoxCollider>();
		box.transform.position = position;
		box.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
		box.transform.localScale = scale;
		return box;
	}
}
