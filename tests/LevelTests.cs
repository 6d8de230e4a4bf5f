/*
 * Tests the seeded level generator, the LevelPlayer scene and the .lvl serializer by building
 * levels through LevelEngine.GenerateLevel with the first theme collection and first style of the
 * loaded databases. Every generating test calls a Harness start first, because those databases are
 * reached through GameController.Instance. Generate wraps the engine call with fixed Fire/None
 * powers and returns the engine, so tests can compare its state with the level's. Describe
 * flattens grid, chunks and agent paths into one string, and equal strings are how determinism and
 * the serializer round trip are checked. The last test builds a chunk database by hand and needs
 * no scene.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// Level generation from a seed, the LevelPlayer scene that builds it, and the .lvl serializer.
public class LevelTests
{
	/// <summary>
	/// Both accessors read through GameController.Instance on every use; index 0 picks the first
	/// collection and the first style dataset.
	/// </summary>
	static LevelThemeCollection Collection { get { return GameController.Instance.themeDB.themeCollections.values[0]; } }
	static LevelStyle Style { get { return GameController.Instance.styleDB.datasets.values[0]; } }

	/// <summary>
	/// part indexes Collection.themes, so it must be below Collection.themes.Count. A new
	/// LevelEngine per call means no two generations share an engine, and the out parameter lets
	/// callers check the engine's Nodes and PathFinding against the returned level.
	/// </summary>
	static Level Generate(int seed, int part, out LevelEngine engine)
	{
		engine = new LevelEngine();
		return engine.GenerateLevel(Collection, Collection.themes.values[part], Style, seed, ElementalPower.Fire, ElementalPower.None);
	}

	// Grid, chunks and agents as text, to compare two levels.
	static string Describe(Level level)
	{
		var text = new StringBuilder();
		// Each node adds its row, col, type and elevation, then its four edge values joined by /
		// in direction order 0 to 3, then its object types joined by +, ending with ;, so a change
		// to any of these changes the string.
		foreach (LevelNode n in level.Nodes)
			text.Append(n.Row).Append(',').Append(n.Col).Append(':').Append(n.Type).Append(n.Elevation)
				.Append(string.Join("/", Enumerable.Range(0, 4).Select(d => n.GetNodeEdgeValue((LevelDirection)d))))
				.Append(string.Join("+", n.ObjectTypes)).Append(';');
		// Chunk members are written as GetCustomHashCode values against the grid rather than as
		// references, so a level rebuilt from other node objects can still give the same text.
		foreach (LevelChunk chunk in level.ChunkDB.Chunks)
			text.Append(chunk.ChunkType).Append(string.Join(",", chunk.NodeList.Select(n => n.GetCustomHashCode(level.Nodes)))).Append(';');
		// Agents follow the dictionary's enumeration order, each as key, type, path mode and every
		// waypoint as node hash @ rest time, so two levels match only if that order matches too.
		foreach (var agent in level.ChunkDB.AIAgents)
			text.Append(agent.Key).Append(agent.Value.agentType).Append(agent.Value.pathMode)
				.Append(string.Join(",", level.ChunkDB.GetAIAgentPath(agent.Key).Select(w => w.levelNode.GetCustomHashCode(level.Nodes) + "@" + w.restTime))).Append(';');
		return text.ToString();
	}

	[Fact]
	public void ALevelFromASeedMeetsItsCallersDemandsAndTheSameSeedGivesTheSameLevel()
	{
		Harness.Start(Scenes.EmptyLoadScene);
		// Each theme part gets its own seed, 1000 + part, so every part of the collection is
		// generated once.
		for (int part = 0; part < Collection.themes.Count; part++)
		{
			LevelTheme theme = Collection.themes.values[part];
			LevelEngine engine;
			Level level = Generate(1000 + part, part, out engine);
			LevelNode[,] nodes = level.Nodes;
			// The grid size comes from the theme, with rows as GetLength(0) and cols as
			// GetLength(1), and the level holds the same node array instance as the engine.
			Assert.Equal(new[] { theme.rows, theme.cols }, new[] { nodes.GetLength(0), nodes.GetLength(1) });
			Assert.Same(nodes, engine.Nodes);
			Assert.Same(theme, level.LevelTheme);
			foreach (LevelNode n in nodes)
			{
				// An empty tile always has elevation 0, and a non-empty tile never does; only
				// non-empty tiles go on to the chunk-type and plateau checks.
				Assert.Equal(n.Type == LevelNodeType.None, n.Elevation == 0);
				if (n.Type == LevelNodeType.None)
					continue;
				Assert.Equal(n.Type, level.ChunkDB.GetChunk(n.ChunkId).NodeType);
				Assert.Contains(n, n.levelPlateau.nodes);
				for (LevelDirection d = LevelDirection.North; d <= LevelDirection.West; d++)
				{
					// A ladder stands on the lower tile and climbs as many levels as its size.
					int size = new[] { LevelNodeEdgeValue.Ladder, LevelNodeEdgeValue.DoubleLadder, LevelNodeEdgeValue.DownDrain, LevelNodeEdgeValue.Tree }
						.ToList().IndexOf(n.GetNodeEdgeValue(d)) + 1;
					// IndexOf gives -1 for any other edge value, so size becomes 0 and the edge is
					// skipped. DoubleLadder, for example, is index 1 and size 2, so the neighbour
					// in that direction must be exactly two levels higher.
					if (size > 0)
						Assert.Equal(n.Elevation + size, n.GetNeighbour(nodes, d).Elevation);
				}
			}
			// Exactly one main path chunk must exist. Its path endpoints are Vector2 values in
			// (col, row) order, the reverse of LevelPoint's row and col.
			MainPathChunk main = Assert.Single(level.ChunkDB.GetChunks<MainPathChunk>());
			Assert.Equal(new Vector2(level.StartPoint.col, level.StartPoint.row), main.Path.from);
			Assert.Equal(new Vector2(level.EndPoint.col, level.EndPoint.row), main.Path.to);
			Assert.NotEmpty(level.ChunkDB.GetChunks<SideQuestChunk>());
			Assert.All(level.ChunkDB.GetChunks<SideQuestChunk>(), c => Assert.NotNull(c.Path));
			Assert.Contains(LevelNodeObjectType.StartFlag, nodes[level.StartPoint.row, level.StartPoint.col].ObjectTypes);
			Assert.Contains(LevelNodeObjectType.EndFlag, nodes[level.EndPoint.row, level.EndPoint.col].ObjectTypes);
			Assert.Same(nodes[level.StartPoint.row, level.StartPoint.col], engine.PathFinding.StartNode.levelNode);
			Assert.All(level.ChunkDB.LevelPlateaus, p => Assert.All(p.rects, r => Assert.All(r.nodes, n => Assert.Same(p, n.levelPlateau))));
			Assert.NotNull(level.ChunkDB.LevelIslands);
			// Every part must hold at least eight AI agents, and start and end must be connected.
			Assert.True(level.ChunkDB.AIAgents.Count >= 8);
			Assert.True(engine.DoesPathExist(level.StartPoint, level.EndPoint, true));

			// The same seed must give an identical Describe string, while seed 2000 + part must
			// give a different one; engine is overwritten by each call.
			Assert.Equal(Describe(level), Describe(Generate(1000 + part, part, out engine)));
			Assert.NotEqual(Describe(level), Describe(Generate(2000 + part, part, out engine)));
		}
		// The last part ends three cells or more inside the grid, where the boss patterns circle the end flag.
		Level last = Generate(7, Collection.themes.Count - 1, out _);
		// The range is inclusive: with 10 columns it is 3 to 6, which leaves three columns on each
		// side of the end.
		Assert.InRange(last.EndPoint.col, 3, last.Nodes.GetLength(1) - 4);
		Assert.Equal(LevelNodeType.EndBossArea, last.Nodes[last.EndPoint.row, last.EndPoint.col].Type);
	}

	// Elemental doors lock side quests only: on every level of the area map the start reaches the end without passing one.
	[Fact]
	public void OnTheAreaMapsLevelsTheStartReachesTheEndWithoutPassingAnElementalDoor()
	{
		Harness.Start(Scenes.EmptyLoadScene);
		AreaMapMetaLayer map = GameController.Instance.areaMapMetaLayer;
		for (int row = 0; row < map.rowArray.Length; row++)
			for (int col = 0; col < map.rowArray[row].colArray.Length; col++)
				for (int part = 0; part < Collection.themes.Count; part++)
				{
					// Every cell of the area map is tried with every theme part, using the seed
					// and both powers that the map gives that cell.
					Level level = new LevelEngine().GenerateLevel(Collection, Collection.themes.values[part], Style, map.GetSeedFromPosition(row, col),
						map.GetPrimaryPowerForPosition(row, col), map.GetSecondaryPowerForPosition(row, col));
					LevelNode start = level.Nodes[level.StartPoint.row, level.StartPoint.col], end = level.Nodes[level.EndPoint.row, level.EndPoint.col];
					// A new PathFinding over the level's nodes must find a path; a null path fails
					// with the seed and part in the message, so the failing level can be
					// regenerated.
					Assert.True(new PathFinding(level.Nodes).GetPathWithKey(start, end) != null, "level " + level.Seed + " part " + part);
				}
	}

	[Fact]
	public void TheLevelPlayerSceneBuildsTheLevelAndPutsThePlayerOnTheStart()
	{
		Harness.PlayLevel(1004);

		Assert.True(Harness.Logged("BootStrapper: First sequence"));
		Level level = GameController.Instance.CurrentLevel;
		Assert.Equal(1004, level.Seed);
		LevelVisualizer visualizer = GameController.Instance.LevelVisualizer;
		// One terrain segment per 5x5 block of the grid.
		Assert.Equal(((level.Nodes.GetLength(0) + 4) / 5) * ((level.Nodes.GetLength(1) + 4) / 5), visualizer.LevelMeshGO.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("LevelMesh ")));
		Assert.Contains(visualizer.LevelMeshGO.GetComponentsInChildren<MeshFilter>(), m => m.mesh.vertexCount > 0);
		// The counter for lamp posts must equal the number of nodes that carry that object type
		// and hold at least one spawned object.
		Assert.Equal(level.ChunkDB.objectTypeCounter[LevelNodeObjectType.LampPost], level.Nodes.Cast<LevelNode>().Count(n => n.ObjectTypes.Contains(LevelNodeObjectType.LampPost) && n.Objects.Count > 0));
		// This counts nodes whose custom hash is an AIAgents key and that carry an object type
		// ending in Enemy or Friend, and expects one placed agent for each.
		Assert.Equal(level.Nodes.Cast<LevelNode>().Count(n => n.GetCustomHashCode(level.Nodes) is int id && level.ChunkDB.AIAgents.ContainsKey(id)
			&& n.ObjectTypes.Any(t => t.ToString().EndsWith("Enemy") || t.ToString().EndsWith("Friend"))), level.Agents.Length);
		// Every agent a pattern registers is placed (the area map's start level has a house with its grunt).
		Assert.Equal(level.ChunkDB.AIAgents.Count, level.Agents.Length);
		// Besides its terrain and ground, the style's decoration stands around the level.
		Assert.Contains(visualizer.levelRoot.GetComponentsInChildren<Transform>(), t => t.name == level.LevelStyle.backDecorationInsertsHuge[0].name + "(Clone)");
		Assert.Equal("Forest Day", visualizer.environmentName);
		Vector3 start = GamePlayer.Instance.Player.Character.transform.position;
		// The character's world position, mapped back through LevelHelper.PositionToPoint, must
		// land on the start cell.
		Assert.Equal(new LevelPoint(level.StartPoint.row, level.StartPoint.col), LevelHelper.PositionToPoint(start));
	}

	[Fact]
	public void ALevelSavedWithTheSerializerLoadsBackTheSame()
	{
		Harness.Start(Scenes.EmptyLoadScene);
		Level level = Generate(4242, 0, out _);
		// Without agents the agent part of Describe would match trivially, so the chosen seed must
		// produce some.
		Assert.NotEmpty(level.ChunkDB.AIAgents);

		Level loaded = LevelSerializer.DeserializeLevel(LevelSerializer.SerializeLevel(level));

		Assert.Equal(level.Seed, loaded.Seed);
		Assert.Equal(level.PrimaryPower, loaded.PrimaryPower);
		// Describe leaves out chunk paths, so the main path's segments are compared on their own
		// below.
		Assert.Equal(Describe(level), Describe(loaded));
		Assert.Equal(level.ChunkDB.GetChunk<MainPathChunk>().Path.Segments.Select(s => s.from + ">" + s.to),
			loaded.ChunkDB.GetChunk<MainPathChunk>().Path.Segments.Select(s => s.from + ">" + s.to));
	}

	// A node added to a chunk leaves the chunk that held it; the new chunk stays registered.
	[Fact]
	public void ANodeMovedToAnotherChunkLeavesItsOldChunk()
	{
		var nodes = new LevelNode[2, 2];
		foreach (var p in new[] { (0, 0), (0, 1), (1, 0), (1, 1) })
			nodes[p.Item1, p.Item2] = new LevelNode(1, p.Item1, p.Item2);
		var db = new LevelChunkDB();
		// Both chunks are registered for the 2 x 2 grid, and the main path takes all four nodes
		// first.
		LevelChunk path = db.RegisterNewChunk(2, 2, LevelChunkType.MainPath);
		path.AddNodes(db, nodes.Cast<LevelNode>().ToList());
		LevelChunk house = db.RegisterNewChunk(2, 2, LevelChunkType.House);

		// Only house.AddNode is called, so any removal from path must come from AddNode itself.
		house.AddNode(db, nodes[1, 1]);

		Assert.DoesNotContain(nodes[1, 1], path.NodeList);
		Assert.Same(house, db.GetChunk(nodes[1, 1].ChunkId));
		Assert.Equal(3, path.NodeList.Count);
	}
}
