using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Characters and AI agents on a tiny hand-made level (a flat grid at elevation 1, start flag at row 0, col 0), set up in
// the order GameControllerStatePlaying.StartLevel uses: GamePlayer, agents from their prefabs, then GamePlayer.Reset,
// which spawns the player and resets the AI.
public class CharacterTests
{
	// A flat grid (one plateau) with the start flag at startRow, startCol, as the level's current one.
	internal static Level World(int rows, int cols, int startRow = 0, int startCol = 0)
	{
		Harness.Start(Scenes.EmptyLoadScene);
		var camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameController gc = GameController.Instance;
		gc.currentState = gc.GetComponent<GameControllerStatePlaying>();
		var chunkDB = new LevelChunkDB();
		var nodes = new LevelNode[rows, cols];
		var plateau = new LevelPlateau();
		for (int r = 0; r < rows; r++)
			for (int c = 0; c < cols; c++)
			{
				nodes[r, c] = new LevelNode(1, r, c) { Type = LevelNodeType.MainPath, levelPlateau = plateau };
				plateau.nodes.Add(nodes[r, c]);
			}
		nodes[startRow, startCol].AddObjectType(LevelNodeObjectType.StartFlag, chunkDB);
		var level = new Level(1, nodes, chunkDB, ElementalPower.None, ElementalPower.None);
		level.LevelStyle = gc.StyleDB.datasets.values[0];
		level.LevelThemeCollection = gc.ThemeDB.themeCollections.values[0];
		level.LevelTheme = level.LevelThemeCollection.themes.values[0];
		gc.CurrentLevel = level;
		new GameObject("LevelRoot");
		new GameObject("GamePlayer").AddComponent<GamePlayer>().Initialize(level);
		return level;
	}

	// As LevelVisualizer places an agent of a node: its prefab at the node, registered with the level, with the patrol
	// the chunk database holds for it (waypoints as row, col, rest time).
	internal static AIAgent Spawn(Level level, AIAgentType type, int row, int col, params (int row, int col, float rest)[] patrol)
	{
		LevelNode node = level.Nodes[row, col];
		int id = level.ChunkDB.RegisterAIAgent(type, node, level.Nodes, AIPathMode.Cycle);
		foreach (var w in patrol)
			level.ChunkDB.RegisterAIPathWaypoint(id, level.Nodes[w.row, w.col], w.rest, level.Nodes);
		var go = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Characters/AIAgent" + type), LevelHelper.NodeToVector3(node), Quaternion.identity);
		AIAgent agent = go.GetComponent<AIAgent>();
		level.RegisterAgent(agent, node);
		agent.PathMode = level.ChunkDB.AIAgents[agent.AgentId].pathMode;
		return agent;
	}

	internal static string State(Character character)
	{
		return StateHash.hashToName[character.CurrentStateNameHash()];
	}

	[Fact]
	public void AnAgentSpawnsItsCharacterOnItsNodeAndWalksItsPatrol()
	{
		Level level = World(3, 8);
		AIAgent agent = Spawn(level, AIAgentType.GruntEnemy, 2, 4, (2, 4, 0f), (2, 7, 5f));
		AIController controller = agent.GetComponentInChildren<AIController>();

		Assert.Same(controller.transform, agent.Character.transform.parent);
		Assert.Same(level.Nodes[2, 4], agent.Character.CurrentPositionNode);

		GamePlayer.Instance.Reset();
		Harness.Frames(45);
		Assert.IsType<FollowPath>(controller.CurrentBehaviour);
		Assert.Equal("Moving", State(agent.Character));
		Assert.InRange(agent.Character.transform.position.x, 4.5f, 6.5f);
		Assert.Equal(2f, agent.Character.transform.position.z, 3);

		Harness.Frames(75);
		Assert.Same(level.Nodes[2, 7], agent.Character.CurrentPathNode);
		Assert.Equal("Idle", State(agent.Character));
	}

	[Fact]
	public void ThePlayersCharacterWalksHidesAndIsTrappedThroughItsAnimatorStates()
	{
		Level level = World(2, 6);
		GamePlayer.Instance.Reset();
		Harness.Frames(2);
		Character player = GamePlayer.Instance.Player.Character;
		PlayerController controller = GamePlayer.Instance.Player.controller;
		Assert.Same(controller.transform, player.transform.parent);
		Assert.Same(level.Nodes[0, 0], player.CurrentPositionNode);
		Assert.Equal("Idle", State(player));

		controller.WalkTo(level.Nodes[0, 4]);
		Harness.Frames(2);
		Assert.Equal("Moving", State(player));
		Harness.Frames(40);
		Assert.Same(level.Nodes[0, 4], player.CurrentPositionNode);
		Assert.Equal("Idle", State(player));

		controller.ToggleHide(true);
		Harness.Frames(1);
		Assert.Equal("Hiding", State(player));
		controller.ToggleHide(false);
		Harness.Frames(1);
		Assert.Equal("Idle", State(player));

		controller.ToggleTrapped(true);
		Harness.Frames(1);
		Assert.Equal("Trapped", State(player));
		Harness.Frames(40);
		Assert.Equal("Trapped", State(player));
		Harness.Frames(10);
		Assert.Equal("Idle", State(player));
	}

	// The player stands in front of a guard: the guard sees it once the spotting meter is full; killed, the guard stops,
	// vanishes and stays in the level as dead.
	[Fact]
	public void AGuardSeesThePlayerInFrontAndDiesInPlace()
	{
		Level level = World(1, 6);
		AIAgent agent = Spawn(level, AIAgentType.ScoutEnemy, 0, 4);
		AIController controller = agent.GetComponentInChildren<AIController>();
		GamePlayer.Instance.Reset();
		Harness.Frames(2);
		Assert.False(controller.CanSeePlayer());

		for (int i = 0; i < 90 && !controller.CanSeePlayer(); i++)
			Harness.Frames(1);
		Assert.True(controller.CanSeePlayer());

		agent.SetState(AIAgentState.Dead);
		Harness.Frames(1);
		Assert.IsType<DeadState>(controller.CurrentBehaviour);
		Assert.True(agent.Character.IsDead());
		Assert.False(agent.Character.HasPath());
		Assert.False(agent.Character.Animator.GetBool(VarHash.isMoving));
		Assert.False(agent.Character.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
		Assert.Contains(agent, level.Agents);
		Assert.True(agent.Character != null);
	}

	// A closed door stands on the east edge of the guard's node. A walk past it is cut in front of the door, which
	// leaves the guard where it is with nothing queued; that used to end in Peek on the empty queue and throw.
	[Fact]
	public void AGuardToldToWalkThroughTheClosedDoorBesideItStaysPut()
	{
		Level level = World(1, 8);
		AIAgent agent = Spawn(level, AIAgentType.GruntEnemy, 0, 5);
		var door = new GameObject("Door").AddComponent<Door>();
		door.State = Door.DoorState.Closed;
		level.Nodes[0, 5].SetNodeEdgeValue(LevelDirection.East, LevelNodeEdgeValue.EnemyDoor);
		level.Nodes[0, 5].SetNodeEdgeObject(LevelDirection.East, door.gameObject);
		GamePlayer.Instance.Reset();
		Harness.Frames(1);

		agent.GetComponentInChildren<AIController>().WalkTo(level.Nodes[0, 7]);
		Harness.Frames(5);
		Assert.False(agent.Character.HasPath());
		Assert.Same(level.Nodes[0, 5], agent.Character.CurrentPositionNode);
	}
}
