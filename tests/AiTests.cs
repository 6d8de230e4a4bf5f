using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// AI agents at work over frames: patrols with rest times, sight, the alert count, and the player walking to a tap.
// Small worlds come from CharacterTests (a flat grid at elevation 1, the player starting at row 0, col 0).
public class AiTests
{
	static AIController Controller(AIAgent agent)
	{
		return agent.GetComponentInChildren<AIController>();
	}

	// A guard on a PingPong patrol (the mode the patterns give) rests its waypoint's rest time, walks back to the
	// first waypoint (rest time 0) and turns at once.
	[Fact]
	public void AGuardRestsAtAWaypointForItsRestTimeThenWalksThePatrolBack()
	{
		Level level = CharacterTests.World(1, 16);
		AIAgent agent = CharacterTests.Spawn(level, AIAgentType.GruntEnemy, 0, 12, (0, 12, 0f), (0, 15, 2f));
		agent.PathMode = AIPathMode.PingPong;
		GamePlayer.Instance.Reset();
		for (int i = 0; i < 150 && agent.Character.CurrentPathNode != level.Nodes[0, 15]; i++)
			Harness.Frames(1);
		Assert.Same(level.Nodes[0, 15], agent.Character.CurrentPathNode);
		Vector3 rest = agent.Character.transform.position;

		Harness.Frames(50);
		Assert.Equal(rest, agent.Character.transform.position);
		Assert.Equal("Idle", CharacterTests.State(agent.Character));
		Harness.Frames(20);
		Assert.Equal("Moving", CharacterTests.State(agent.Character));
		Assert.True(agent.Character.transform.position.x < rest.x);
		float least = rest.x;
		for (int i = 0; i < 120; i++)
		{
			Harness.Frames(1);
			least = Mathf.Min(least, agent.Character.transform.position.x);
		}
		Assert.InRange(least, 11.9f, 12.1f);
		Assert.True(agent.Character.transform.position.x > least + 0.5f);
	}

	// A guard facing west (no patrol) sees the player only inside its cone and range with nothing in between.
	[Fact]
	public void AGuardSeesThePlayerOnlyInsideItsConeAndRangeWithAClearLine()
	{
		Level level = CharacterTests.World(1, 16);
		AIAgent agent = CharacterTests.Spawn(level, AIAgentType.ScoutEnemy, 0, 10);
		GamePlayer.Instance.Reset();
		Character player = GamePlayer.Instance.Player.Character;
		Harness.Frames(3);
		Assert.False(agent.Perception.IsPlayerVisible);  // ten nodes away, range 7

		player.ForceMove(0, 13);
		Harness.Frames(3);
		Assert.False(agent.Perception.IsPlayerVisible);  // behind

		var wall = new GameObject("Wall");
		wall.AddComponent<BoxCollider>().size = new Vector3(0.2f, 3f, 1f);
		wall.transform.position = new Vector3(8f, 1.5f, 0f);
		player.ForceMove(0, 6);
		Harness.Frames(3);
		Assert.False(agent.Perception.IsPlayerVisible);  // in front, behind the wall

		Object.Destroy(wall);
		Harness.Frames(2);
		Assert.True(agent.Perception.IsPlayerVisible);
	}

	// The spotting meter fills into Alert, which begins the alert state; the player gone, the guard turns suspicious
	// and the alert state ends.
	[Fact]
	public void AGuardThatSpotsThePlayerBeginsTheAlertStateAndEndsItWhenThePlayerIsGone()
	{
		Level level = CharacterTests.World(1, 16);
		AIAgent agent = CharacterTests.Spawn(level, AIAgentType.ScoutEnemy, 0, 6);
		int begins = 0, ends = 0;
		GameController.Instance.OnAlertStateBegin += () => begins++;
		GameController.Instance.OnAlertStateEnd += () => ends++;
		GamePlayer.Instance.Reset();
		for (int i = 0; i < 150 && agent.State != AIAgentState.Alert; i++)
			Harness.Frames(1);
		Harness.Frames(2);
		Assert.IsType<HuntPlayer>(Controller(agent).CurrentBehaviour);
		Assert.Equal(1, GameController.Instance.AlertCount);
		Assert.Equal(new[] { 1, 0 }, new[] { begins, ends });

		GamePlayer.Instance.Player.Character.ForceMove(0, 15);
		Harness.Frames(10);
		Assert.Equal(AIAgentState.Suspicious, agent.State);
		Assert.Equal(0, GameController.Instance.AlertCount);
		Assert.Equal(new[] { 1, 1 }, new[] { begins, ends });
	}

	// In the generated level, a tap on a floor tile near the start (press on one frame, release on the next, as the
	// host's --tap) walks the player there along the path.
	[Fact]
	public void ATapOnTheFloorWalksThePlayerThere()
	{
		Harness.PlayLevel(1234);
		Character player = GamePlayer.Instance.Player.Character;
		LevelNode start = player.CurrentPositionNode;
		LevelNode target = GamePlayer.Instance.Level.Nodes.Cast<LevelNode>().First(n =>
			player.PathFinding.GetPathIgnoreDoors(start, n) is PathFinding.Node[] p && p.Length == 5 && n.Elevation == start.Elevation);
		Vector3 screen = Camera.main.WorldToScreenPoint(LevelHelper.NodeToVector3(target) + new Vector3(0.2f, 0f, 0.1f));

		Harness.Tap(new Vector3(screen.x, screen.y, 0f));
		Assert.True(player.HasPath());
		Harness.Frames(60);
		Assert.Same(target, player.CurrentPositionNode);
		Assert.Equal("Idle", CharacterTests.State(player));
	}

	// The player hides at the south end; the guard told the player was last seen at row 6 searches on from there
	// toward the player. The search box was built from the direction's height (always 0) instead of its rows, so
	// the guard never left row 6.
	[Fact]
	public void ASearchingGuardLooksOnAlongTheRowsTowardThePlayer()
	{
		Level level = CharacterTests.World(10, 1);
		AIAgent agent = CharacterTests.Spawn(level, AIAgentType.GruntEnemy, 9, 0);
		GamePlayer.Instance.Reset();
		Harness.Frames(2);
		GamePlayer.Instance.Player.controller.ToggleHide(true);
		Harness.Frames(1);

		agent.Perception.SetLastKnownPlayerLocation(level.Nodes[6, 0]);
		agent.SetState(AIAgentState.Suspicious);
		int lowest = 9;
		for (int i = 0; i < 240; i++)
		{
			Harness.Frames(1);
			lowest = System.Math.Min(lowest, agent.Character.CurrentPositionNode.Row);
		}
		Assert.InRange(lowest, 2, 5);
	}

	// A friend woken by the player is in Alert to follow; that used to count as an alerted guard, beginning the alert
	// state (alert music, no "combat won") for the rest of the level.
	[Fact]
	public void AWokenFriendFollowsWithoutRaisingTheAlertState()
	{
		Harness.PlayLevel(1234);
		int begins = 0;
		GameController.Instance.OnAlertStateBegin += () => begins++;
		Level level = GamePlayer.Instance.Level;
		LevelNode start = GamePlayer.Instance.Player.Character.CurrentPositionNode;
		PathFinding.Node[] path = GamePlayer.Instance.Level.Nodes.Cast<LevelNode>()
			.Select(n => GamePlayer.Instance.Player.Character.PathFinding.GetPathIgnoreDoors(start, n)).First(p => p != null && p.Length == 5);
		AIAgent friend = CharacterTests.Spawn(level, AIAgentType.KaiFriend, path[4].levelNode.Row, path[4].levelNode.Col);
		Harness.Frames(10);
		Assert.IsType<FriendlySleeping>(Controller(friend).CurrentBehaviour);
		Assert.Equal("Sleep", CharacterTests.State(friend.Character));

		GamePlayer.Instance.Player.controller.WalkTo(path[3].levelNode);
		Harness.Frames(60);
		Assert.Equal(AIAgentState.Alert, friend.State);
		Assert.IsType<FriendlyFollowPlayer>(Controller(friend).CurrentBehaviour);
		Assert.Equal("Idle", CharacterTests.State(friend.Character));
		Assert.Equal(0, GameController.Instance.AlertCount);
		Assert.Equal(0, begins);
	}

	// A character pushed past the last row and column stands on the last node (the clamp let the index run one over).
	[Fact]
	public void ACharacterPastTheGridsFarEdgeStandsOnTheLastNode()
	{
		Level level = CharacterTests.World(2, 3);
		GamePlayer.Instance.Reset();
		Character player = GamePlayer.Instance.Player.Character;
		player.transform.position = new Vector3(2.6f, 1f, 1.6f);
		Assert.Same(level.Nodes[1, 2], player.CurrentPositionNode);
	}
}
