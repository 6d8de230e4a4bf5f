using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level generator core: builds a Level's node grid and chunks from a theme, a style and a
/// seed, and answers reachability questions on it. Every draw comes from UnityEngine.Random,
/// seeded first, so the same inputs give the same level.
/// Layout: start on column 0 and end on the last column (on the last theme of a collection the end
/// sits inside an EndLevelArea, three cells or more from every border); a widened main path joins
/// them, rooms hang on it, and side quests run from it to the north or south border. Cells are
/// claimed once, in that order. Each chunk is flat, on the elevation of its main path column band;
/// hills raise paths by one. Equal-elevation regions are joined by ladders on the lower tile; some
/// small dead-end regions are left unjoined as islands for the studs. Then plateaus and their
/// rects, the flags, the Level, and the GameplayEngine with the chunks' gameplay and AI.
/// </summary>
public class LevelEngine
{
	class Plan
	{
		public LevelChunkType type;
		public List<LevelNode> cells = new List<LevelNode>();
		public LevelPathGenerator path;
		public LevelPoint center, extent;
		public int elevation;
	}

	LevelNode[,] nodes;
	LevelChunkDB chunkDB;
	PathFinding pathFinding;
	List<Plan> plans;
	int[,] owner;

	public LevelChunkDB ChunkDB
	{
		get { return chunkDB; }
	}

	/// <summary>
	/// Indexed [row, col].
	/// </summary>
	public LevelNode[,] Nodes
	{
		get { return nodes; }
	}

	public PathFinding PathFinding
	{
		get { return pathFinding; }
	}

	public Level GenerateLevel(LevelThemeCollection themeCollection, LevelTheme theme, LevelStyle style, int seed, ElementalPower primaryPower, ElementalPower secondaryPower)
	{
		// Each part of a collection gets its own layout from the one seed.
		Random.seed = seed + 104729 * theme.index;
		int rows = theme.rows, cols = theme.cols;
		nodes = new LevelNode[rows, cols];
		for (int r = 0; r < rows; r++)
			for (int c = 0; c < cols; c++)
				nodes[r, c] = new LevelNode(0, r, c);
		chunkDB = new LevelChunkDB();
		chunkDB.LevelIslands = new List<LevelIsland>();
		pathFinding = new PathFinding(nodes);
		plans = new List<Plan>();
		owner = new int[rows, cols];
		for (int r = 0; r < rows; r++)
			for (int c = 0; c < cols; c++)
				owner[r, c] = -1;
		bool isEndLevel = theme.index == themeCollection.themes.Count - 1;

		// Column bands of the main path's elevation.
		int[] bandElevation = new int[cols];
		int elevation = LevelHelper.RandomRangeToMax(style.minElevation, Mathf.Min(style.minElevation + 1, style.maxElevation));
		for (int c = 0; c < cols; )
		{
			int width = LevelHelper.RandomRangeToMax(style.minElevationPlateuaCols, Mathf.Max(style.minElevationPlateuaCols, style.maxElevationPlateuaCols));
			for (int i = 0; i < Mathf.Max(1, width) && c < cols; i++, c++)
				bandElevation[c] = elevation;
			elevation = Mathf.Clamp(elevation + Random.Range(-1, 2), style.minElevation, style.maxElevation);
		}

		LevelPoint start = new LevelPoint(Mathf.Clamp(LevelHelper.RandomRangeToMax(theme.minStartPointRow, theme.maxStartPointRow), 0, rows - 1), 0);
		LevelPoint end = new LevelPoint(Mathf.Clamp(LevelHelper.RandomRangeToMax(theme.minEndPointRow, theme.maxEndPointRow), 0, rows - 1), cols - 1);
		if (isEndLevel)
		{
			end = new LevelPoint(Mathf.Clamp(end.row, 4, rows - 5), cols - 5);
			Plan area = NewPlan(LevelChunkType.EndLevelArea, bandElevation[cols - 9]);
			area.center = end;
			area.extent = new LevelPoint(9, 9);
			for (int r = end.row - 4; r <= end.row + 4; r++)
				for (int c = cols - 9; c < cols; c++)
					Claim(area, nodes[r, c]);
		}

		Plan main = NewPlan(LevelChunkType.MainPath, 0);
		main.path = new LevelPathGenerator();
		List<LevelNode> mainCells = main.path.Generate(nodes, new Vector2(start.col, start.row), new Vector2(end.col, end.row),
			Random.Range(theme.mainPathMinSegmentLength, theme.mainPathMaxSegmentLength), Random.Range(theme.mainPathMinVarianceFactor, theme.mainPathMaxVarianceFactor),
			theme.mainPathMinWidth, theme.mainPathMaxWidth);
		foreach (LevelNode node in mainCells)
			Claim(main, node);
		Claim(main, nodes[start.row, start.col]);
		Claim(main, nodes[end.row, end.col]);

		AddRooms(theme, style, main, bandElevation);
		AddSideQuests(theme, style, main, bandElevation);

		// Elevations: chunks are flat, then hills raise path cells away from the flags.
		foreach (Plan plan in plans)
			foreach (LevelNode node in plan.cells)
				node.Elevation = plan.type == LevelChunkType.MainPath ? bandElevation[node.Col] : plan.elevation;
		int hills = LevelHelper.RandomRangeToMax(style.minElevationHills, Mathf.Max(style.minElevationHills, style.maxElevationHills)) + theme.elevationImpact;
		for (int h = 0; h < hills; h++)
		{
			int height = LevelHelper.RandomRangeToMax(style.minElevationPlateauRows, Mathf.Max(style.minElevationPlateauRows, style.maxElevationPlateauRows));
			int width = LevelHelper.RandomRangeToMax(style.minElevationPlateuaCols, Mathf.Max(style.minElevationPlateuaCols, style.maxElevationPlateuaCols));
			int row0 = Random.Range(0, rows), col0 = Random.Range(0, cols);
			for (int r = row0; r < Mathf.Min(rows, row0 + height); r++)
				for (int c = col0; c < Mathf.Min(cols, col0 + width); c++)
				{
					int kind = owner[r, c] < 0 ? -1 : (int)plans[owner[r, c]].type;
					bool nearFlag = Mathf.Abs(r - start.row) <= 1 && c - start.col <= 1 || Mathf.Abs(r - end.row) <= 1 && Mathf.Abs(c - end.col) <= 1;
					if ((kind == (int)LevelChunkType.MainPath || kind == (int)LevelChunkType.SideQuest) && !nearFlag)
						nodes[r, c].Elevation = Mathf.Min(nodes[r, c].Elevation + 1, style.maxElevation);
				}
		}

		foreach (Plan plan in plans)
		{
			LevelChunk chunk = chunkDB.RegisterNewChunk(rows, cols, plan.type);
			chunk.AddNodes(chunkDB, plan.cells);
			foreach (LevelNode node in plan.cells)
				node.Type = chunk.NodeType;
			if (plan.type == LevelChunkType.MainPath)
				((MainPathChunk)chunk).Path = plan.path;
			else if (plan.type == LevelChunkType.SideQuest)
				((SideQuestChunk)chunk).Path = plan.path;
			else if (plan.type == LevelChunkType.RectangleRoom)
			{
				((RectangleRoomChunk)chunk).Center = plan.center;
				((RectangleRoomChunk)chunk).Extent = plan.extent;
			}
			else if (plan.type == LevelChunkType.EllipseRoom)
			{
				((EllipseRoomChunk)chunk).Center = plan.center;
				((EllipseRoomChunk)chunk).Extent = plan.extent;
			}
			else if (plan.type == LevelChunkType.EndLevelArea)
			{
				((EndLevelAreaChunk)chunk).Center = plan.center;
				((EndLevelAreaChunk)chunk).Extent = plan.extent;
			}
		}

		List<List<LevelNode>> regions = FindRegions();
		ConnectRegions(regions, nodes[start.row, start.col], nodes[end.row, end.col]);
		regions = FindRegions();
		foreach (List<LevelNode> region in regions)
			chunkDB.LevelPlateaus.Add(MakePlateau(region));

		nodes[start.row, start.col].AddObjectType(LevelNodeObjectType.StartFlag, chunkDB);
		nodes[end.row, end.col].AddObjectType(LevelNodeObjectType.EndFlag, chunkDB);

		Level level = new Level(seed, nodes, chunkDB, primaryPower, secondaryPower);
		level.LevelStyle = style;
		level.LevelTheme = theme;
		level.LevelThemeCollection = themeCollection;
		level.StartPoint = start;
		level.EndPoint = end;

		GameplayEngine gameplay = new GameplayEngine(ref level);
		gameplay.BuildHouses(this, level);
		gameplay.SetupGameplay(30 + 10 * theme.index);
		gameplay.PlaceLoot(this, level, LevelHelper.RandomRangeToMax(2, 4), LevelHelper.RandomRangeToMax(1, 3));
		gameplay.PlaceElementalDoors(this, level, 1f);
		gameplay.PlaceStuds(this, LevelHelper.RandomRangeToMax(30, 45));
		PlaceTrees(level, style, theme);
		gameplay.PlaceLamps(this);
		chunkDB.SetupGameplay(this);
		chunkDB.SetupAI(this);
		return level;
	}

	/// <summary>
	/// With withKey the doors are passed (from a key or trigger); without it they block.
	/// </summary>
	public bool DoesPathExist(LevelPoint from, LevelPoint to, bool withKey)
	{
		LevelNode a = nodes[from.row, from.col], b = nodes[to.row, to.col];
		return (withKey ? pathFinding.GetPathIgnoreDoors(a, b) : pathFinding.GetPathIncludeDoors(a, b)) != null;
	}

	Plan NewPlan(LevelChunkType type, int elevation)
	{
		Plan plan = new Plan { type = type, elevation = elevation };
		plans.Add(plan);
		return plan;
	}

	void Claim(Plan plan, LevelNode node)
	{
		if (owner[node.Row, node.Col] >= 0)
			return;
		owner[node.Row, node.Col] = plans.IndexOf(plan);
		plan.cells.Add(node);
	}

	// Cells no chunk has claimed yet, and whether one of them touches a claimed cell.
	List<LevelNode> Unclaimed(IEnumerable<LevelNode> cells, out bool touches)
	{
		var free = new List<LevelNode>();
		touches = false;
		foreach (LevelNode node in cells)
		{
			if (owner[node.Row, node.Col] >= 0 || free.Contains(node))
				continue;
			free.Add(node);
			foreach (LevelNode n in LevelHelper.GetNeighbours(node.Location, nodes))
				touches |= owner[n.Row, n.Col] >= 0;
		}
		return free;
	}

	void AddRooms(LevelTheme theme, LevelStyle style, Plan main, int[] bandElevation)
	{
		int rows = nodes.GetLength(0), cols = nodes.GetLength(1);
		int numRect = LevelHelper.RandomRangeToMax(theme.minRectangleRooms, Mathf.Max(theme.minRectangleRooms, theme.maxRectangleRooms));
		int numEllipse = LevelHelper.RandomRangeToMax(theme.minEllipseRooms, Mathf.Max(theme.minEllipseRooms, theme.maxEllipseRooms));
		while (numRect + numEllipse > 0)
		{
			bool ellipse = numRect == 0 || (numEllipse > 0 && Random.value < 0.5f);
			if (ellipse)
				numEllipse--;
			else
				numRect--;
			LevelNode anchor = main.cells[Random.Range(0, main.cells.Count)];
			LevelPoint extent = ellipse
				? new LevelPoint(LevelHelper.RandomRangeToMax(theme.ellipseRoomMinRows, theme.ellipseRoomMaxRows), LevelHelper.RandomRangeToMax(theme.ellipseRoomMinCols, theme.ellipseRoomMaxCols))
				: new LevelPoint(LevelHelper.RandomRangeToMax(theme.rectRoomMinRows, theme.rectRoomMaxRows), LevelHelper.RandomRangeToMax(theme.rectRoomMinCols, theme.rectRoomMaxCols));
			LevelPoint center = ellipse
				? new LevelPoint(anchor.Row + LevelHelper.RandomRangeToMax(theme.ellipseRoomMinRowOffset, theme.ellipseRoomMaxRowOffset), anchor.Col + LevelHelper.RandomRangeToMax(theme.ellipseRoomMinColOffset, theme.ellipseRoomMaxColOffset))
				: new LevelPoint(anchor.Row + LevelHelper.RandomRangeToMax(theme.rectRoomMinRowOffset, theme.rectRoomMaxRowOffset), anchor.Col + LevelHelper.RandomRangeToMax(theme.rectRoomMinColOffset, theme.rectRoomMaxColOffset));
			// Off the main path the room moves beside its anchor, toward the roomier side.
			if ((ellipse ? theme.ellipseRoomPlacement : theme.rectRoomPlacement) == LevelRoomPlacement.OffMainPath)
				center.row += (anchor.Row < rows / 2 ? 1 : -1) * (extent.row / 2 + 1);
			center = LevelHelper.ClampToBounds(center, nodes);
			var cells = new List<LevelNode>();
			for (int r = center.row - extent.row / 2; r < center.row - extent.row / 2 + extent.row; r++)
				for (int c = center.col - extent.col / 2; c < center.col - extent.col / 2 + extent.col; c++)
					if (LevelHelper.PointInsideBounds(r, c, nodes) && (!ellipse || LevelHelper.PointInsideEllipse(center, extent.row, extent.col, new LevelPoint(r, c))))
						cells.Add(nodes[r, c]);
			bool touches;
			List<LevelNode> free = Unclaimed(cells, out touches);
			if (free.Count == 0 || !touches)
				continue;
			int variance = ellipse ? theme.ellipseRoomElevationVariance : theme.rectRoomElevationVariance;
			Plan room = NewPlan(ellipse ? LevelChunkType.EllipseRoom : LevelChunkType.RectangleRoom,
				Mathf.Clamp(bandElevation[center.col] + LevelHelper.RandomRangeToMax(-variance, variance), style.minElevation, style.maxElevation));
			room.center = center;
			room.extent = extent;
			foreach (LevelNode node in free)
				Claim(room, node);
		}
	}

	// Each side quest runs from beside a main path cell to the north or south border; a try that
	// claims under 8 new cells (in the last tries: none) or does not touch the level is drawn
	// again.
	void AddSideQuests(LevelTheme theme, LevelStyle style, Plan main, int[] bandElevation)
	{
		int rows = nodes.GetLength(0), cols = nodes.GetLength(1);
		int count = LevelHelper.RandomRangeToMax(Mathf.Max(1, theme.minSideQuests), Mathf.Max(1, theme.maxSideQuests));
		int made = 0;
		for (int attempt = 0; attempt < 20 * count && made < count; attempt++)
		{
			LevelNode anchor = main.cells[Random.Range(0, main.cells.Count)];
			int fromCol = Mathf.Clamp(anchor.Col + LevelHelper.RandomRangeToMax(theme.sideQuestMinColOffset, theme.sideQuestMaxColOffset), 1, cols - 2);
			bool north = anchor.Row < rows / 2;
			int toRow = north ? rows - 1 - Random.Range(0, 2) : Random.Range(0, 2);
			int toCol = Mathf.Clamp(fromCol + LevelHelper.RandomRangeToMax(theme.sideQuestMinEndPointColOffset, theme.sideQuestMaxEndPointColOffset), 1, cols - 2);
			var path = new LevelPathGenerator();
			List<LevelNode> cells = path.Generate(nodes, new Vector2(fromCol, anchor.Row), new Vector2(toCol, toRow),
				Random.Range(theme.sideQuestMinSegmentLength, theme.sideQuestMaxSegmentLength), Random.Range(theme.sideQuestMinVarianceFactor, theme.sideQuestMaxVarianceFactor),
				theme.sideQuestMinWidth, theme.sideQuestMaxWidth);
			bool touches;
			List<LevelNode> free = Unclaimed(cells, out touches);
			if (free.Count < (attempt < 15 * count ? 8 : 1) || !touches)
				continue;
			Plan sideQuest = NewPlan(LevelChunkType.SideQuest,
				Mathf.Clamp(bandElevation[fromCol] + Random.Range(-1, 2), style.minElevation, style.maxElevation));
			sideQuest.path = path;
			foreach (LevelNode node in free)
				Claim(sideQuest, node);
			made++;
		}
	}

	// Connected groups of tiles of one elevation.
	List<List<LevelNode>> FindRegions()
	{
		var regions = new List<List<LevelNode>>();
		var seen = new bool[nodes.GetLength(0), nodes.GetLength(1)];
		foreach (LevelNode first in nodes)
		{
			if (seen[first.Row, first.Col] || first.Type == LevelNodeType.None)
				continue;
			var region = new List<LevelNode> { first };
			seen[first.Row, first.Col] = true;
			for (int i = 0; i < region.Count; i++)
				foreach (LevelNode n in LevelHelper.GetNeighbours(region[i].Location, nodes, true))
					if (!seen[n.Row, n.Col] && n.Elevation == first.Elevation)
					{
						seen[n.Row, n.Col] = true;
						region.Add(n);
					}
			regions.Add(region);
		}
		return regions;
	}

	// Joins the regions outward from the start one with a ladder per neighbouring pair (a second one
	// on long borders), then cuts loose some small regions hanging on one ladder, as islands.
	void ConnectRegions(List<List<LevelNode>> regions, LevelNode startNode, LevelNode endNode)
	{
		int[,] regionOf = new int[nodes.GetLength(0), nodes.GetLength(1)];
		for (int i = 0; i < regions.Count; i++)
			foreach (LevelNode node in regions[i])
				regionOf[node.Row, node.Col] = i;
		var ladders = new List<KeyValuePair<LevelNode, LevelDirection>>[regions.Count];
		for (int i = 0; i < regions.Count; i++)
			ladders[i] = new List<KeyValuePair<LevelNode, LevelDirection>>();
		bool[] joined = new bool[regions.Count];
		var queue = new Queue<int>();
		int startRegion = regionOf[startNode.Row, startNode.Col];
		joined[startRegion] = true;
		queue.Enqueue(startRegion);
		while (queue.Count > 0)
		{
			int current = queue.Dequeue();
			// Border steps to each other region, lower tile first, in region order.
			var borders = new SortedDictionary<int, List<KeyValuePair<LevelNode, LevelDirection>>>();
			foreach (LevelNode node in regions[current])
				for (LevelDirection dir = LevelDirection.North; dir <= LevelDirection.West; dir++)
				{
					LevelNode other = node.GetNeighbour(nodes, dir);
					if (other == null || other.Type == LevelNodeType.None || regionOf[other.Row, other.Col] == current)
						continue;
					int next = regionOf[other.Row, other.Col];
					int climb = Mathf.Abs(node.Elevation - other.Elevation);
					if (joined[next] || climb > 4)
						continue;
					LevelNode lower = node.Elevation < other.Elevation ? node : other;
					LevelDirection up = lower == node ? dir : LevelHelper.OppositeDirection(dir);
					if (!borders.ContainsKey(next))
						borders[next] = new List<KeyValuePair<LevelNode, LevelDirection>>();
					borders[next].Add(new KeyValuePair<LevelNode, LevelDirection>(lower, up));
				}
			foreach (var border in borders)
			{
				int first = Random.Range(0, border.Value.Count);
				PlaceLadder(border.Value[first], ladders, current, border.Key);
				if (border.Value.Count >= 8 && Random.value < 0.5f)
					PlaceLadder(border.Value[(first + border.Value.Count / 2) % border.Value.Count], ladders, current, border.Key);
				joined[border.Key] = true;
				queue.Enqueue(border.Key);
			}
		}
		KeepSideQuestsDeadEnds(ladders, regionOf, startNode, endNode);
		for (int i = 0; i < regions.Count; i++)
		{
			bool dangling = ladders[i].Count == 1 && regions[i].Count >= 3 && regions[i].Count <= 12
				&& !regions[i].Contains(startNode) && !regions[i].Contains(endNode);
			if (!joined[i] || (dangling && Random.value < 0.35f))
			{
				foreach (var ladder in ladders[i])
					ladder.Key.SetNodeEdgeValue(ladder.Value, LevelNodeEdgeValue.Empty);
				chunkDB.LevelIslands.Add(new LevelIsland { islandNodes = regions[i].ToArray(), originalType = regions[i][0].Type });
			}
		}
	}

	// Side quests hang on the main path and rooms as dead ends (an elemental door may lock one):
	// where the ladders above join the start to the end only through a side quest, the fewest new
	// ladders that join them over the main path and rooms are added.
	void KeepSideQuestsDeadEnds(List<KeyValuePair<LevelNode, LevelDirection>>[] ladders, int[,] regionOf, LevelNode startNode, LevelNode endNode)
	{
		int[,] climbs = new int[nodes.GetLength(0), nodes.GetLength(1)];
		LevelNode[,] cameFrom = new LevelNode[nodes.GetLength(0), nodes.GetLength(1)];
		foreach (LevelNode node in nodes)
			climbs[node.Row, node.Col] = int.MaxValue;
		climbs[startNode.Row, startNode.Col] = 0;
		var open = new LinkedList<LevelNode>();
		open.AddFirst(startNode);
		while (open.Count > 0)
		{
			LevelNode node = open.First.Value;
			open.RemoveFirst();
			foreach (LevelNode other in LevelHelper.GetNeighbours(node.Location, nodes, true))
			{
				int cost = node.Elevation == other.Elevation || LadderBetween(node, other) ? 0 : 1;
				if (other.Type == LevelNodeType.SideQuest || Mathf.Abs(node.Elevation - other.Elevation) > 4 || climbs[node.Row, node.Col] + cost >= climbs[other.Row, other.Col])
					continue;
				climbs[other.Row, other.Col] = climbs[node.Row, node.Col] + cost;
				cameFrom[other.Row, other.Col] = node;
				if (cost == 0)
					open.AddFirst(other);
				else
					open.AddLast(other);
			}
		}
		for (LevelNode node = endNode; cameFrom[node.Row, node.Col] != null; node = cameFrom[node.Row, node.Col])
		{
			LevelNode previous = cameFrom[node.Row, node.Col];
			if (node.Elevation == previous.Elevation || LadderBetween(node, previous))
				continue;
			LevelNode lower = node.Elevation < previous.Elevation ? node : previous;
			PlaceLadder(new KeyValuePair<LevelNode, LevelDirection>(lower, LevelHelper.GetDirectionForNeighbor(lower, lower == node ? previous : node).Value),
				ladders, regionOf[node.Row, node.Col], regionOf[previous.Row, previous.Col]);
		}
	}

	bool LadderBetween(LevelNode a, LevelNode b)
	{
		return a.HasLadderAnySize(LevelHelper.GetDirectionForNeighbor(a, b).Value) || b.HasLadderAnySize(LevelHelper.GetDirectionForNeighbor(b, a).Value);
	}

	void PlaceLadder(KeyValuePair<LevelNode, LevelDirection> step, List<KeyValuePair<LevelNode, LevelDirection>>[] ladders, int a, int b)
	{
		LevelNode higher = step.Key.GetNeighbour(nodes, step.Value);
		LevelNodeEdgeValue[] sizes = { LevelNodeEdgeValue.Ladder, LevelNodeEdgeValue.DoubleLadder, LevelNodeEdgeValue.DownDrain, LevelNodeEdgeValue.Tree };
		step.Key.SetNodeEdgeValue(step.Value, sizes[higher.Elevation - step.Key.Elevation - 1]);
		ladders[a].Add(step);
		ladders[b].Add(step);
	}

	// A plateau and its rects: every maximal rectangle inside it (one that cannot grow on any
	// side), so any straight strip of the plateau, a choke point among them, lies in one of them.
	LevelPlateau MakePlateau(List<LevelNode> region)
	{
		int rows = nodes.GetLength(0), cols = nodes.GetLength(1);
		var plateau = new LevelPlateau();
		plateau.nodes.AddRange(region);
		plateau.min = new LevelPoint(int.MaxValue, int.MaxValue);
		plateau.max = new LevelPoint(int.MinValue, int.MinValue);
		var inside = new bool[rows + 1, cols + 1];
		foreach (LevelNode node in region)
		{
			node.levelPlateau = plateau;
			inside[node.Row, node.Col] = true;
			plateau.min = new LevelPoint(Mathf.Min(plateau.min.row, node.Row), Mathf.Min(plateau.min.col, node.Col));
			plateau.max = new LevelPoint(Mathf.Max(plateau.max.row, node.Row), Mathf.Max(plateau.max.col, node.Col));
		}
		// run: cells inside from (r, c) eastward; below: cells inside from (r, c) southward.
		var run = new int[rows + 1, cols + 1];
		var below = new int[rows + 1, cols + 1];
		for (int r = 0; r < rows; r++)
			for (int c = cols - 1; c >= 0; c--)
			{
				run[r, c] = inside[r, c] ? run[r, c + 1] + 1 : 0;
				below[r, c] = inside[r, c] ? (r > 0 ? below[r - 1, c] : 0) + 1 : 0;
			}
		for (int r0 = plateau.min.row; r0 <= plateau.max.row; r0++)
			for (int c0 = plateau.min.col; c0 <= plateau.max.col; c0++)
			{
				int width = int.MaxValue;
				for (int r1 = r0; inside[r1, c0]; r1++)
				{
					width = Mathf.Min(width, run[r1, c0]);
					int height = r1 - r0 + 1;
					bool growsNorth = run[r1 + 1, c0] >= width;
					bool growsSouth = r0 > 0 && run[r0 - 1, c0] >= width;
					bool growsWest = c0 > 0 && below[r1, c0 - 1] >= height;
					if (!growsNorth && !growsSouth && !growsWest)
						plateau.rects.Add(new LevelPlateauRect(r0, c0, width, height, nodes, plateau));
				}
			}
		return plateau;
	}

	// Clusters of trees from the style's counts, scaled by the theme's tree factor; a cluster's
	// first tree prefers northern rows as treePlacementTopFactor bends the odds.
	void PlaceTrees(Level level, LevelStyle style, LevelTheme theme)
	{
		int rows = nodes.GetLength(0), cols = nodes.GetLength(1);
		int clusters = Mathf.RoundToInt(LevelHelper.RandomRangeToMax(style.minTrees, Mathf.Max(style.minTrees, style.maxTrees)) * theme.treeFactor);
		for (int i = 0; i < clusters; i++)
		{
			LevelNode seed = null;
			for (int tries = 0; tries < 30 && seed == null; tries++)
			{
				LevelNode node = nodes[Random.Range(0, rows), Random.Range(0, cols)];
				if (node.Type != LevelNodeType.None && Random.value <= Mathf.Pow((node.Row + 1f) / rows, style.treePlacementTopFactor)
					&& level.PlacementHelper.EvaluateNode(node, LevelNodeObjectType.Tree))
					seed = node;
			}
			if (seed == null)
				continue;
			seed.AddObjectType(LevelNodeObjectType.Tree, chunkDB);
			for (int j = 1; j < style.treeClusterSize; j++)
			{
				LevelNode node = level.PlacementHelper.GetClosestFreeNode(seed, LevelNodeObjectType.Tree, 2);
				if (node == null)
					break;
				node.AddObjectType(LevelNodeObjectType.Tree, chunkDB);
			}
		}
	}
}
