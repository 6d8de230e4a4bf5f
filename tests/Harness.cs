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
