// The start: plays the part of the Unity player. It makes the boot scene, then the root object of every scene the game
// loads (a prefab Resources/Scenes/<name> when there is one, else an object with the scene's controller component), runs
// frames and feeds the scripted input given on the command line. The game's log goes to standard output.
//
//   dotnet run --project host -- [--frames N] [--scene NAME] [--tap F:X,Y] [--click F:OBJECT] [--key F:KEYCODE] [--language L]
//
//   --frames N     frames to run (default 600, 30 frames a second)
//   --scene NAME   start in that scene instead of the boot scene
//   --tap F:X,Y    press the mouse at screen point X,Y on frame F and release it on the next frame
//   --click F:OBJ  on frame F, click the enabled button on the active object named OBJ
//   --key F:KEY    press the key on frame F and release it on the next frame
//   --language L   the device's system language (a UnityEngine.SystemLanguage name)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melbevia.LegoSdk.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
	public const string BootScene = "Boot";

	// The controller component of each scene that has no prefab in Resources/Scenes; the boot scene holds LegoCoreSdkInit.
	public static readonly Dictionary<string, Type> SceneControllers = new Dictionary<string, Type>
	{
		{ BootScene, typeof(LegoCoreSdkInit) },
		{ Scenes.Splash, typeof(SplashLoader) },
		{ Scenes.Credits, typeof(CreditsControllerGUI) },
		{ Scenes.EmptyLoadScene, null },
		{ "LegoSdkLegalPolicy", typeof(LegoCoreSdkLegal) },
	};

	public static int Main(string[] args)
	{
		int frames = 600;
		string start = BootScene;
		var input = new List<(int frame, Action act)>();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			string value = args[i + 1];
			int colon = value.IndexOf(':');
			int frame = colon > 0 && int.TryParse(value.Substring(0, colon), out int f) ? f : 0;
			string what = colon > 0 ? value.Substring(colon + 1) : value;
			switch (args[i])
			{
				case "--frames": frames = int.Parse(value); break;
				case "--scene": start = value; break;
				case "--language": Application.systemLanguage = Enum.Parse<SystemLanguage>(value); break;
				case "--tap":
					float[] xy = what.Split(',').Select(float.Parse).ToArray();
					var point = new Vector3(xy[0], xy[1], 0f);
					input.Add((frame, () => Input.SimulateMouse(0, true, point)));
					input.Add((frame + 1, () => Input.SimulateMouse(0, false, point)));
					break;
				case "--click": input.Add((frame, () => Click(what))); break;
				case "--key":
					var key = Enum.Parse<KeyCode>(what);
					input.Add((frame, () => Input.SimulateKey(key, true)));
					input.Add((frame + 1, () => Input.SimulateKey(key, false)));
					break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		Run(start, frames, input);
		return 0;
	}

	// Loads the first scene as the player does: it is made at the end of the first frame.
	public static void Start(string scene)
	{
		Engine.SceneBuilder = BuildScene;
		SceneManager.LoadScene(scene);
		Engine.Frame();
	}

	public static void Run(string startScene, int frames, List<(int frame, Action act)> input = null)
	{
		Start(startScene);
		for (int frame = 0; frame < frames; frame++)
		{
			if (input != null)
				foreach (var step in input.Where(s => s.frame == frame))
					step.act();
			Engine.Frame();
		}
	}

	// Makes the root object of a scene: inactive while its components are added and wired, then woken.
	public static void BuildScene(string name)
	{
		Console.WriteLine("[Scene] " + name);
		if (File.Exists(Path.Combine(Resources.Root, "Scenes", name + ".prefab.json")))
		{
			Object.Instantiate(Resources.Load<GameObject>("Scenes/" + name)).name = name;
			return;
		}
		SceneControllers.TryGetValue(name, out Type controller);
		var root = new GameObject(name);
		root.SetActive(false);
		Component component = controller == null ? null : root.AddComponent(controller);
		if (component is LegoCoreSdkInit)
			JsonUtility.FromJsonOverwrite("{\"_firstScene\":\"" + Scenes.Splash + "\"}", component);
		Placeholders.Wire(root);
		root.SetActive(true);
	}

	// A click on the button of the active object with that name, if a player could press it (enabled and interactable).
	public static void Click(string objectName)
	{
		var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == objectName && b.enabled && b.interactable);
		if (button == null)
		{
			Console.WriteLine("[Host] no button named " + objectName);
			return;
		}
		Console.WriteLine("[Host] click " + objectName);
		button.onClick.Invoke();
	}
}
