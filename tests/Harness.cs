using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts a scene the way the host does, in a fresh engine and a fresh working folder (where the profile is saved).
public static class Harness
{
	public static void Start(string scene)
	{
		Engine.Reset();
		Debug.ClearLog();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.CurrentDirectory = dir;
		Program.Start(scene);
	}

	// The LevelPlayer scene as the area map loads it, for the level of that seed; setup runs first (e.g. on the profile).
	public static void PlayLevel(int seed, Action setup = null)
	{
		Start(Scenes.EmptyLoadScene);
		if (setup != null)
			setup();
		GameController.Instance.seed = seed;
		UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.LevelPlayer);
		Frames(3);
	}

	// A press at a screen point with the mouse (or a finger), held for the given frames, then released.
	public static void Tap(Vector3 screen, int frames = 1)
	{
		Input.SimulateMouse(0, true, screen);
		Frames(frames);
		Input.SimulateMouse(0, false, screen);
		Frames(1);
	}

	public static void Press(KeyCode key)
	{
		Input.SimulateKey(key, true);
		Frames(1);
		Input.SimulateKey(key, false);
		Frames(1);
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Frame();
	}

	public static string ActiveScene
	{
		get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
	}

	public static bool Logged(string text)
	{
		return Debug.Logged.Any(line => line.Contains(text));
	}
}
