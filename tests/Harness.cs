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

	// A game started and set up (e.g. its profile, as earlier play left it), then the scene loaded as the game loads it.
	public static void Load(string scene, Action setup = null, int frames = 2)
	{
		Start(Scenes.EmptyLoadScene);
		if (setup != null)
			setup();
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
		Frames(frames);
	}

	// The LevelPlayer scene as the area map loads it, for the level of that seed; setup runs first (e.g. on the profile).
	public static void PlayLevel(int seed, Action setup = null)
	{
		Load(Scenes.LevelPlayer, () =>
		{
			if (setup != null)
				setup();
			GameController.Instance.seed = seed;
		}, 3);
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

	// Walks the player toward the node as a finger does: taps the farthest tile up to eight steps along the way that a tap
	// there reaches (no ledge in front takes it), until the player stands there or stop holds.
	public static bool WalkTo(LevelNode target, Func<bool> stop = null, int frames = 900)
	{
		Character player = GamePlayer.Instance.Player.Character;
		Func<bool> done = () => player.CurrentPositionNode == target || (stop != null && stop());
		for (int f = 0; f < frames && !done(); f += 30)
		{
			PathFinding.Node[] path = player.PathFinding.GetPathIgnoreDoors(player.CurrentPositionNode, target, player);
			if (path == null || path.Length < 2)
				return done();
			LevelNode step = path.Skip(1).Take(8).Reverse().Select(n => n.levelNode).FirstOrDefault(n => GroundUnder(n) == n) ?? path[1].levelNode;
			Tap(Camera.main.WorldToScreenPoint(LevelHelper.NodeToVector3(step)));
			for (int i = 0; i < 28 && player.CurrentPositionNode != step && !done(); i++)
				Frames(1);
		}
		return done();
	}

	// The tile a tap on the node's centre lands on: the nearest upward face on the finger's ray.
	static LevelNode GroundUnder(LevelNode node)
	{
		Ray ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(LevelHelper.NodeToVector3(node)));
		RaycastHit[] ground = Physics.RaycastAll(ray).Where(h => h.collider.GetComponent<MeshCollider>() != null && Vector3.Dot(h.normal, Vector3.up) > 0.9f).ToArray();
		return ground.Length == 0 ? null : LevelHelper.Vector3ToNode(ray.GetPoint(ground.Min(h => h.distance)), GamePlayer.Instance.Level.Nodes);
	}

	public static void FramesUntil(int max, Func<bool> done)
	{
		for (int i = 0; i < max && !done(); i++)
			Frames(1);
		Assert.True(done());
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
