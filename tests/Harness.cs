using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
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
	// there reaches (no ledge in front takes it), until the player stands there or stop holds. Down a ladder, or where no
	// tile along the way shows to a tap, the finger is held toward the way ahead (a tap on a ladder only climbs it).
	public static bool WalkTo(LevelNode target, Func<bool> stop = null, int frames = 900)
	{
		Character player = GamePlayer.Instance.Player.Character;
		Func<bool> done = () => player.CurrentPositionNode == target || (stop != null && stop());
		for (int f = 0; f < frames && !done(); f += 30)
		{
			PathFinding.Node[] path = player.PathFinding.GetPathIgnoreDoors(player.CurrentPositionNode, target, player);
			if (path == null || path.Length < 2)
				return done();
			LevelNode step = path.Skip(1).Take(8).Reverse().Select(n => n.levelNode).FirstOrDefault(n => GroundUnder(n) == n);
			if (step == null || path[1].levelNode.Elevation < player.CurrentPositionNode.Elevation)
			{
				Vector3 ahead = LevelHelper.NodeToVector3(path[1].levelNode) - LevelHelper.NodeToVector3(path[0].levelNode);
				ahead.y = 0;
				Tap(Camera.main.WorldToScreenPoint(player.transform.position + ahead.normalized * 3), 25);
				Frames(20);
				continue;
			}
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

	static Character Player
	{
		get { return GamePlayer.Instance.Player.Character; }
	}

	static bool InCombat
	{
		get { return GamePlayer.Instance.State == GamePlayerState.Combat; }
	}

	public static void TapOn(Component target)
	{
		Tap(Camera.main.WorldToScreenPoint(target.transform.position));
	}

	// Taps through the duel, and taps the shown sword icon (the player's to attack, the attacker's to parry) while its
	// window is open, or at any time during the attack tutorial.
	public static void TapThroughTheFight(int frames, Func<bool> done)
	{
		CombatManager combat = GamePlayer.Instance.CombatManager;
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		for (int i = 0; i < frames && !done(); i++)
		{
			int state = Player.CurrentStateNameHash();
			bool parry = state == StateHash.enemyAttackOption && combat.CurrentAttacker != null;
			SwordTappingIcon icon = (parry ? combat.CurrentAttacker.Character : Player).GetSwordTappingIcon();
			bool iconShown = state == StateHash.playerAttackOption || parry;
			if (state == StateHash.duelling || (iconShown && (icon.IsInWindow || !profile.HasSeenBriefing(PlayerBriefingType.PlayerAttack))))
				TapOn(icon);
			else
				Frames(1);
		}
		Assert.True(done());
	}

	// A fight met is fought until the guards have left off for a second.
	static void FightIfMet()
	{
		int calm = 0;
		if (InCombat)
			TapThroughTheFight(3000, () => (calm = InCombat ? 0 : calm + 1) > 30);
	}

	// Plays toward the node as a player does, until the player stands there, the part ends or stop holds: walks by taps,
	// fights the guards met on the way, and while a closed gate or door stands between, walks to its lever or key first.
	public static void PlayTo(LevelNode target, Func<bool> stop = null, int frames = 4000)
	{
		Level level = GamePlayer.Instance.Level;
		Func<bool> over = () => GamePlayer.Instance == null || GamePlayer.Instance.Level != level || Player.CurrentPositionNode == target || (stop != null && stop());
		for (int end = Engine.FrameCount + frames; Engine.FrameCount < end && !over(); Frames(1))
		{
			FightIfMet();
			Component opener = (Component)Object.FindObjectOfType<DoorTrigger>() ?? Object.FindObjectsOfType<Key>().FirstOrDefault(k => k.gameObject.activeInHierarchy);
			bool shut = Player.PathFinding.GetPathIncludeDoors(Player.CurrentPositionNode, target, Player) == null;
			WalkTo(shut && opener != null ? LevelHelper.Vector3ToNode(opener.transform.position, level.Nodes) : target, () => over() || InCombat, 300);
		}
		Assert.True(over());
	}

	// The part played to its end flag; a dark crystal there is struck through its swing meter (tapped again after a miss).
	// The next part or the level's end follows.
	public static void PlayToTheEndFlag()
	{
		EndFlag flag = Object.FindObjectOfType<EndFlag>();
		PlayTo(flag.levelNode);
		Func<SwingMeter> meter = () => Object.FindObjectsOfType<SwingMeter>().FirstOrDefault(m => m.Visible);
		for (int i = 0; i < 5 && flag != null && !(flag.HasTriggered && meter() == null); i++)
		{
			for (int f = 0; f < 60 && flag != null && !flag.HasTriggered && meter() == null; f++)
				Frames(1);
			if (meter() != null)
				Swing(meter());
			else if (flag != null && !flag.HasTriggered)
				TapOn(flag);
			Frames(10);
		}
	}

	// Clicks the swing meter once its pointer is past the middle of its sweep.
	public static void Swing(SwingMeter meter)
	{
		for (int i = 0; i < 100 && meter.imagePointer.transform.localPosition.x < 150f; i++)
			Frames(1);
		Tap(new Vector3(640, 100, 0));
	}

	// Presses on the object and holds, the finger on it, until the bar the player walks into reaches its window, then lets
	// go; a fight met meanwhile is fought first, then the press is made again.
	public static void HoldUntilInWindow(Component target, PressAndHoldBar bar)
	{
		for (int i = 0; i < 600 && !bar.IsInWindow; i++)
		{
			FightIfMet();
			Input.SimulateMouse(0, true, Camera.main.WorldToScreenPoint(target.transform.position));
			Frames(1);
		}
		Input.SimulateMouse(0, false, Camera.main.WorldToScreenPoint(target.transform.position));
		Frames(1);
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
