using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Places a walled house inside a plateau rect, cuts door openings, and adds a patrolling enemy,
/// keeping the start and end reachable.
/// </summary>
public class HousePattern : GameplayPattern
{
	bool pathFromStart = false;
	bool pathToEnd = false;
	PathFinding pf;
	
	int maxHouseRows = 7;
	int maxHouseCols = 7;
	int altMax = 5;
	
	public override GameplayPatternType PatternType {
		get { return GameplayPatternType.HousePattern; }
	}
	
	/// <summary>
	/// A score of zero rejects the rect. Otherwise the score is width plus height, with a bonus
	/// depending on the theme's main-path placement.
	/// </summary>
	public override int CalcRectScore (LevelPlateauRect rect, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects, List<LevelNode> houseNode, Level level, bool isEndLevel)
	{
		int score = 0;
		
		bool intersectHouse = false;
		foreach (LevelPlateauRect r in houseRects)
		{
			if (r.Intersect(rect))
			{
				intersectHouse = true;
				break;
			}
		}
		
		// The path finder is kept in a field because Setup reuses it for its second path check.
		pf = new PathFinding(level.Nodes);
		
		//make sure the house doesn't end up cutting the path.  If it does, don't place it there
		pathFromStart = pf.GetPathIgnoreDoors(level.Nodes[level.StartPoint.row, level.StartPoint.col], level.Nodes[rect.min.row, rect.min.col], null) != null;
		// Both checks target the rect's min node and ignore doors, so a rect reachable from only
		// one end is rejected.
		pathToEnd = pf.GetPathIgnoreDoors(level.Nodes[level.EndPoint.row, level.EndPoint.col], level.Nodes[rect.min.row, rect.min.col], null) != null;
		
		//make sure rect is big enough and doesn't intersect with house
		if (rect.width >= 5 && rect.height >= 5 && !intersectHouse && rect.min.col > 5 && rect.max.col < level.Nodes.GetLength(1) - 5 && pathFromStart && pathToEnd)
		{
			//make sure we are not on the very end-tip of the level
			if (!isEndLevel || rect.col + rect.width < level.Nodes.GetLength(1) - 11)
			{			
				score += rect.width + rect.height;
			
				if (level.LevelTheme.rectRoomPlacement == LevelRoomPlacement.OnMainPath)
				{
					score += CalcIsChunkTypeScore(level, rect, LevelChunkType.MainPath, 20f);
				}
				else if (level.LevelTheme.rectRoomPlacement == LevelRoomPlacement.OffMainPath)
				{
					score += CalcNotChunkTypeScore(level, rect, LevelChunkType.MainPath, 20f);
				}
			}
		}
		
		return score;
	}
	
	/// <summary>
	/// Always returns 0, because the score was already given in CalcRectScore.
	/// </summary>
	public override int Setup (LevelPlateauRect rect, Level level)
	{
		//make sure we're not too big
		int rows = rect.height - 2; //we keep an outer border
		int cols = rect.width - 2;
		
		//make sure rows and cols are odd
		if (rows % 2 == 0)
		{
			rows++;
		}
		if (cols % 2 == 0)
		{
			cols++;
		}
		
		if (rows > maxHouseRows)
		{
			rows = maxHouseRows;
		}
		
		if (cols > maxHouseCols)
		{
			cols = maxHouseCols;
		}
		
		// A full 7 by 7 house has one side cut to 5 at random, so the largest house is 7 by 5 or 5
		// by 7.
		if (rows == maxHouseRows && cols == maxHouseCols)
		{
			if (Random.value < .5f)
			{
				rows = altMax;
			}
			else
			{
				cols = altMax;
			}
		}
		
		// Integer halving rounds the center toward min, so for min 10 and max 17 the center is 13.
		LevelPoint center = new LevelPoint(rect.min.row + (rect.max.row - rect.min.row) / 2, rect.min.col + (rect.max.col - rect.min.col) / 2);
				
		#region Make the House
		//set the walls from the rect's mid +- size / 2
		
		//set left and right walls
		int r = center.col + cols / 2;
		int l = center.col - cols / 2;
		// A wall is skipped where either this node or its neighbour holds a ladder across that
		// edge, so ladders still connect.
		for (int i = center.row - rows / 2; i <= center.row + rows / 2; i++)
		{	
			if (!level.Nodes[i,r].HasLadderAnySize(LevelDirection.East))
			{
				LevelNode neighbor = level.Nodes[i,r].GetNeighbour(level.Nodes, LevelDirection.East);
				//we need to check if our neighbor has a ladder pointing back at us first
				if (neighbor == null || (neighbor != null && !neighbor.HasLadderAnySize(LevelDirection.West)))
					level.Nodes[i,r].SetNodeEdgeValue(LevelDirection.East, LevelNodeEdgeValue.Wall);
			}
			
			if (!level.Nodes[i,l].HasLadderAnySize(LevelDirection.West))
			{
				LevelNode neighbor = level.Nodes[i,l].GetNeighbour(level.Nodes, LevelDirection.West);
				//we need to check if our neighbor has a ladder pointing back at us first
				if (neighbor == null || (neighbor != null && !neighbor.HasLadderAnySize(LevelDirection.East)))
					level.Nodes[i,l].SetNodeEdgeValue(LevelDirection.West, LevelNodeEdgeValue.Wall);
			}
		}
		
		//set top and bottom walls
		int t = center.row + rows / 2;
		int b = center.row - rows / 2;
		for (int i = center.col - cols / 2; i <= center.col + cols / 2; i++)
		{	
			if (!level.Nodes[t,i].HasLadderAnySize(LevelDirection.North))
			{
				LevelNode neighbor = level.Nodes[t,i].GetNeighbour(level.Nodes, LevelDirection.North);
				//we need to check if our neighbor has a ladder pointing back at us first
				if (neighbor == null || (neighbor != null && !neighbor.HasLadderAnySize(LevelDirection.South)))
					level.Nodes[t,i].SetNodeEdgeValue(LevelDirection.North, LevelNodeEdgeValue.Wall);
			}
			
			if (!level.Nodes[b, i].HasLadderAnySize(LevelDirection.South))
			{
				LevelNode neighbor = level.Nodes[b, i].GetNeighbour(level.Nodes, LevelDirection.South);
				//we need to check if our neighbor has a ladder pointing back at us first
				if (neighbor == null || (neighbor != null && !neighbor.HasLadderAnySize(LevelDirection.North)))
					level.Nodes[b, i].SetNodeEdgeValue(LevelDirection.South, LevelNodeEdgeValue.Wall);
			}
		}
		
		//make door openings from node that has common elevation with center
		MakeDoorOpenings(level, center, rows, cols);
		#endregion
		
		#region Set enemies and supports for testing
		// Recheck with the walls in place. If either end is cut off, the else branch removes the
		// walls again.
		pathFromStart = pf.GetPathIgnoreDoors(level.Nodes[level.StartPoint.row, level.StartPoint.col], level.Nodes[rect.min.row, rect.min.col], null) != null;
		pathToEnd = pf.GetPathIgnoreDoors(level.Nodes[level.EndPoint.row, level.EndPoint.col], level.Nodes[rect.min.row, rect.min.col], null) != null;
		
		//make the house, but make sure it doesn't cut off the path
		if (pathFromStart && pathToEnd)
		{	
			//Patrol enemy
			bool wide = false;
			bool lng = false;
			// Rows of 5 or more set wide and cols of 5 or more set lng. A 3 by 3 house gets no
			// enemy.
			if (rows >= 5)
			{
				wide = true;
			}
			if (cols >= 5)
			{
				lng = true;
			}
			if (wide && !lng)
			{
				// Random.Range with int bounds excludes the upper bound, so these offsets are -1,
				// 0 or 1.
				int xDir = Random.Range(-1, 2);
				int yOffset = Random.Range(-1, 2);
				
				//make wall to jump on internally
				int middleRow = center.row + xDir;
				LevelDirection dir;
				if (xDir > 0)
					dir = LevelDirection.South;
				else
					dir = LevelDirection.North;
				
				for (int i = center.col - (cols / 2); i <= center.col + (cols / 2); i++)
				{
					level.Nodes[middleRow, i].SetNodeEdgeValue(dir, LevelNodeEdgeValue.Wall);
				}
				
				// One gap is left in the inner wall so the enemy can pass through at the offset
				// column.
				level.Nodes[middleRow, center.col + yOffset].SetNodeEdgeValue(dir, LevelNodeEdgeValue.Empty);
				
				//top left corner
				LevelNode waypoint1 = level.Nodes[center.row - (rows / 2), center.col - (cols / 2)];
				
				//middle node
				LevelNode waypoint2 = level.Nodes[center.row - (rows / 2), center.col + yOffset];
				
				//other side of middle node
				LevelNode waypoint3 = level.Nodes[center.row + (rows / 2), center.col + yOffset];
				
				//bottom right corner
				LevelNode waypoint4 = level.Nodes[center.row + (rows / 2), center.col + (cols / 2)];
				
				waypoint1.AddObjectType(LevelNodeObjectType.GruntEnemy, level.ChunkDB);
				
				//agent id
				int agentId = level.ChunkDB.RegisterAIAgent(AIAgentType.GruntEnemy, waypoint1, level.Nodes, AIPathMode.PingPong);
				
				// The end waypoints get a random pause of 0.5 to 1.5, and the middle ones get
				// none, for ping-pong patrol.
				level.ChunkDB.RegisterAIPathWaypoint(agentId, waypoint1, Random.Range(.5f, 1.5f), level.Nodes);
				level.ChunkDB.RegisterAIPathWaypoint(agentId, waypoint2, 0f, level.Nodes);
				level.ChunkDB.RegisterAIPathWaypoint(agentId, waypoint3, 0f, level.Nodes);
				level.ChunkDB.RegisterAIPathWaypoint(agentId, waypoint4, Random.Range(.5f, 1.5f), level.Nodes);
			}
			else if (lng && !wide)
			{
				int xOffset = Random.Range(-1, 2);
				int yDir = Random.Range(-1, 2);
				
				//make wall to jump on internally
				int middleCol = center.col + xOffset;
				LevelDirection dir;
				if (xOffset > 0)
					dir = LevelDirection.West;
				else
					dir = LevelDirection.East;
				
				for (int i = center.row - (rows / 2); i <= center.row + (rows / 2); i++)
				{
					level.Nodes[i, middleCol].SetNodeEdgeValue(dir, LevelNodeEdgeValue.Wall);
				}
				
				level.Nodes[center.row + yDir, middleCol].SetNodeEdgeValue(dir, LevelNodeEdgeValue.Empty);
				
				//top left corner
				LevelNode waypoint1 = level.Nodes[center.row - (rows / 2), center.col - (cols / 2)];
				
				//middle node
				LevelNode waypoint2 = level.Nodes[center.row + yDir, center.col - (cols / 2)];
				
				//other side of middle node
				LevelNode waypoint3 = level.Nodes[center.row + yDir, center.col + (cols / 2)];
				
				//bottom right corner
				LevelNode waypoint4 = level.Nodes[center.row + (rows / 2), center.col + (cols / 2)];
				
				// The enemy object goes on the first waypoint, which is also the agent's spawn
				// node.
				waypoint1.AddObjectType(LevelNodeObjectType.GruntEnemy, level.ChunkDB);
				
				//agent id
				int agentId = level.ChunkDB.RegisterAIAgent(AIAgentType.GruntEnemy, waypoint1, level.Nodes, AIPathMode.PingPong);
				
				level.ChunkDB.RegisterAIPathWaypoint(agentId, waypoint1, Random.Range(.5f, 1.5f), level.Nodes);
				level.ChunkDB.RegisterAIPathWaypoint(agentId, waypoint2, 0f, level.Nodes);
				level.ChunkDB.RegisterAIPathWaypoint(agentId, waypoint3, 0f, level.Nodes);
				level.ChunkDB.RegisterAIPathWaypoint(agentId, waypoint4, Random.Range(.5f, 1.5f), level.Nodes);
			}
			else if (wide && lng)
			{
				int xOffset = Random.Range(-1, 2);
				int yOffset = Random.Range(-1, 2);
				
				//make wall to jump on internally
				int middleCol = center.col + xOffset;
				LevelDirection dir;
				if (xOffset > 0)
					dir = LevelDirection.West;
				else
					dir = LevelDirection.East;
				
				for (int i = center.row - (rows / 2); i <= center.row + (rows / 2); i++)
				{
					level.Nodes[i, middleCol].SetNodeEdgeValue(dir, LevelNodeEdgeValue.Wall);
				}
				
				level.Nodes[center.row + yOffset, middleCol].SetNodeEdgeValue(dir, LevelNodeEdgeValue.Empty);
				
				// A second, horizontal inner wall is added, crossing the vertical one at a random
				// row next to the center.
				int rowOffset = Random.Range(-1, 2);
				int middleMinus1Col = middleCol - 1;
				int middlePlus1Col = middleCol + 1;
				int newMiddleRow = center.row + rowOffset;
				LevelDirection miniDir;
				if (rowOffset > 0)
					miniDir = LevelDirection.South;
				else
					miniDir = LevelDirection.North;
				
				for (int i = center.col - (cols / 2); i <= center.col + (cols / 2); i++)
				{
					level.Nodes[newMiddleRow, i].SetNodeEdgeValue(miniDir, LevelNodeEdgeValue.Wall);
				}
				
				//open the horizontal wall on both sides of the vertical wall
				
				level.Nodes[newMiddleRow, middleMinus1Col].SetNodeEdgeValue(miniDir, LevelNodeEdgeValue.Empty);
				level.Nodes[newMiddleRow, middlePlus1Col].SetNodeEdgeValue(miniDir, LevelNodeEdgeValue.Empty);
				
				//Since we started patrolling on the left, we need to go up to the start of the wall segment, over to the end, then back to the start
				//to activate the enemy on the other side
				
				List<LevelNode> waypointList = new List<LevelNode>();
				
				waypointList.Add(level.Nodes[center.row - (rows / 2), center.col - (cols / 2)]);
				//add middle node
				
				if (newMiddleRow < center.row + yOffset)
				{
					waypointList.Add(level.Nodes[center.row + yOffset, center.col - (cols / 2)]);
					waypointList.Add(level.Nodes[center.row + yOffset, middlePlus1Col]);
					waypointList.Add(level.Nodes[center.row + (rows / 2), middlePlus1Col]);
					waypointList.Add(level.Nodes[center.row + (rows / 2), center.col + (cols / 2)]);
				}
				else
				{
					// This waypoint is added twice in a row, so the agent holds on one node for an
					// extra step.
					waypointList.Add(level.Nodes[center.row - (rows / 2), middleMinus1Col]);
					waypointList.Add(level.Nodes[center.row - (rows / 2), middleMinus1Col]);
					waypointList.Add(level.Nodes[center.row + yOffset, middleMinus1Col]);
					waypointList.Add(level.Nodes[center.row + yOffset, middlePlus1Col]);
					waypointList.Add(level.Nodes[center.row + (rows / 2), middlePlus1Col]);
					waypointList.Add(level.Nodes[center.row + (rows / 2), center.col + (cols / 2)]);
				}
				
				waypointList[0].AddObjectType(LevelNodeObjectType.GruntEnemy, level.ChunkDB);
				
				int agentId = level.ChunkDB.RegisterAIAgent(AIAgentType.GruntEnemy, waypointList[0], level.Nodes, AIPathMode.PingPong);
				int count = 0;
				foreach (LevelNode wp in waypointList)
				{
					// Only the first and last waypoints pause, which are the turnaround points of
					// the ping-pong path.
					if (count == 0 || count == waypointList.Count - 1)
					{
						level.ChunkDB.RegisterAIPathWaypoint(agentId, wp, Random.Range(.5f, 1.5f), level.Nodes);
					}
					else
					{
						level.ChunkDB.RegisterAIPathWaypoint(agentId, wp, 0f, level.Nodes);
					}
					
					count++;
				}
			}
			
			// The interest zone size is rows - 1 by cols - 1, so a 5 by 7 house gives 4 by 6.
			level.ChunkDB.interestZones.Add(new InterestZoneData(center, new LevelPoint(rows - 1, cols - 1)));
			
			HouseChunk hc = (HouseChunk)level.ChunkDB.RegisterNewChunk(level.Nodes.GetLength(0), level.Nodes.GetLength(1), LevelChunkType.House);
			for (int i = center.row - rows / 2; i <= center.row + rows / 2; i++)
			{
				for (int j = center.col - cols / 2; j <= center.col + cols / 2; j++)
				{
					// Each interior node is reset before it joins the house chunk and is marked as
					// House.
					level.ChunkDB.ResetNode(level.Nodes[i, j]);
					hc.AddNode(level.ChunkDB, level.Nodes[i, j]);
					level.Nodes[i, j].Type = LevelNodeType.House;
				}
			}
		}
		else
		{			
			// The reverse pass below clears the same wall edges to Empty and uses the same ladder
			// rules as when they were built.
			Debug.LogWarning("House is blocking path...destroying house again");
			
			//set left and right walls
			r = center.col + cols / 2;
			l = center.col - cols / 2;
			for (int i = center.row - rows / 2; i <= center.row + rows / 2; i++)
			{	
				//we want to skip ladder edges, we'll check each neighbor
				//if a neighbor exists, and that neighbor has a ladder pointing back at us
				//we don't do anything, otherwise we delete the ladder
				//this only applies for East vs West and North vs South obviously
				if (!level.Nodes[i,r].HasLadderAnySize(LevelDirection.East))
				{
					LevelNode neighbor = level.Nodes[i,r].GetNeighbour(level.Nodes, LevelDirection.East);
					//we need to check if our neighbor has a ladder pointing back at us first
					if (neighbor == null || (neighbor != null && !neighbor.HasLadderAnySize(LevelDirection.West)))
						level.Nodes[i,r].SetNodeEdgeValue(LevelDirection.East, LevelNodeEdgeValue.Empty);
				}
				
				if (!level.Nodes[i,l].HasLadderAnySize(LevelDirection.West))
				{
					LevelNode neighbor = level.Nodes[i,l].GetNeighbour(level.Nodes, LevelDirection.West);
					//we need to check if our neighbor has a ladder pointing back at us first
					if (neighbor == null || (neighbor != null && !neighbor.HasLadderAnySize(LevelDirection.East)))
						level.Nodes[i,l].SetNodeEdgeValue(LevelDirection.West, LevelNodeEdgeValue.Empty);
				}
			}
			
			//set top and bottom walls
			t = center.row + rows / 2;
			b = center.row - rows / 2;
			for (int i = center.col - cols / 2; i <= center.col + cols / 2; i++)
			{	
				//we want to skip ladder edges, we'll check each neighbor
				//if a neighbor exists, and that neighbor has a ladder pointing back at us
				//we don't do anything, otherwise we delete the ladder
				//this only applies for East vs West and North vs South obviously
				if (!level.Nodes[t,i].HasLadderAnySize(LevelDirection.North))
				{
					LevelNode neighbor = level.Nodes[t,i].GetNeighbour(level.Nodes, LevelDirection.North);
					//we need to check if our neighbor has a ladder pointing back at us first
					if (neighbor == null || (neighbor != null && !neighbor.HasLadderAnySize(LevelDirection.South)))
						level.Nodes[t,i].SetNodeEdgeValue(LevelDirection.North, LevelNodeEdgeValue.Empty);
				}
				
				if (!level.Nodes[b, i].HasLadderAnySize(LevelDirection.South))
				{
					LevelNode neighbor = level.Nodes[b, i].GetNeighbour(level.Nodes, LevelDirection.South);
					//we need to check if our neighbor has a ladder pointing back at us first
					if (neighbor == null || (neighbor != null && !neighbor.HasLadderAnySize(LevelDirection.North)))
						level.Nodes[b, i].SetNodeEdgeValue(LevelDirection.South, LevelNodeEdgeValue.Empty);
				}
			}
		}
		#endregion
		
		return 0; //score was added in CalcScore
	}
	
	/// <summary>
	/// Opens one of the north or south walls and one of the east or west walls, choosing the side
	/// whose outside nodes best match the center's elevation.
	/// </summary>
	void MakeDoorOpenings(Level level, LevelPoint center, int houseRows, int houseCols)
	{
		//score is percentage of outside nodes that share the center's elevation
		int topScore = WallOpeningScore(level, center, houseRows, houseCols, LevelDirection.North);
		int bottomScore = WallOpeningScore(level, center, houseRows, houseCols, LevelDirection.South);
		int eastScore = WallOpeningScore(level, center, houseRows, houseCols, LevelDirection.East);
		int westScore = WallOpeningScore(level, center, houseRows, houseCols, LevelDirection.West);
		
		//do a vertical side first
		if (topScore > bottomScore)
		{
			MakeWallOpening(level, center, houseRows, houseCols, LevelDirection.North);
		}
		else if (bottomScore > topScore)
		{
			MakeWallOpening(level, center, houseRows, houseCols, LevelDirection.South);
		}
		else
		{
			//they are equal, chose one at random
			if (Random.value < .5f)
			{
				MakeWallOpening(level, center, houseRows, houseCols, LevelDirection.North);
			}
			else
			{
				MakeWallOpening(level, center, houseRows, houseCols, LevelDirection.South);
			}
		}
		
		//do the horizontal side next
		if (eastScore > westScore)
		{
			MakeWallOpening(level, center, houseRows, houseCols, LevelDirection.East);
		}
		else if (westScore > eastScore)
		{
			MakeWallOpening(level, center, houseRows, houseCols, LevelDirection.West);
		}
		else
		{
			//they are equal, chose one at random
			if (Random.value < .5f)
			{
				MakeWallOpening(level, center, houseRows, houseCols, LevelDirection.East);
			}
			else
			{
				MakeWallOpening(level, center, houseRows, houseCols, LevelDirection.West);
			}
		}
	}
	
	#region Score House Openings
	/// <summary>
	/// Returns the percentage of nodes just outside the wall that share the center's elevation,
	/// from 0 to 100. A node outside the grid still counts as a possibility.
	/// </summary>
	int WallOpeningScore(Level level, LevelPoint center, int houseRows, int houseCols, LevelDirection dir)
	{
		int elevation = level.Nodes[center.row, center.col].Elevation;
		
		int row;
		int col;
		
		//score the matching elevations found
		int possibilities = 0;
		int score = 0;
		if (dir == LevelDirection.East || dir == LevelDirection.West)
		{
			if (dir == LevelDirection.East)
			{
				// The probe runs one step past the wall, so it looks at nodes outside the house.
				col = center.col + (houseCols / 2) + 1;
			}
			else
			{
				col = center.col - (houseCols  / 2) - 1;
			}
			
			for (int i = center.row - (houseRows / 2); i <= center.row + (houseRows / 2); i++)
			{
				if (LevelHelper.PointInsideBounds(new LevelPoint(i, col), level.Nodes))
				{
					if (level.Nodes[i, col].Elevation == elevation)
					{
						score++;
					}
				}
				possibilities++;
			}
		}
		
		if (dir == LevelDirection.North || dir == LevelDirection.South)
		{
			if (dir == LevelDirection.North)
			{
				row = center.row + (houseRows / 2) + 1;
			}
			else
			{
				row = center.row - (houseRows  / 2) - 1;
			}
			
			for (int j = center.col - (houseCols / 2); j <= center.col + (houseCols / 2); j++)
			{
				if (LevelHelper.PointInsideBounds(new LevelPoint(row, j), level.Nodes))
				{
					if (level.Nodes[row, j].Elevation == elevation)
					{
						score++;
					}
				}
				possibilities++;
			}
		}
		
		return Mathf.RoundToInt(((float)score / (float)possibilities) * 100f);
	}
	
	/// <summary>
	/// Empties the edge of the first node along the wall, searching outward from the center, whose
	/// elevation matches the center. If no node matches, no door is made.
	/// </summary>
	void MakeWallOpening(Level level, LevelPoint center, int houseRows, int houseCols, LevelDirection dir)
	{
		int elevation = level.Nodes[center.row, center.col].Elevation;
		
		int row;
		int col;
		
		bool completedPath = false;
		if (dir == LevelDirection.East || dir == LevelDirection.West)
		{
			if (dir == LevelDirection.East)
			{
				col = center.col + (houseCols / 2);
			}
			else
			{
				col = center.col - (houseCols  / 2);
			}
			
			// Corner nodes are excluded, so doors are never cut at a corner.
			for (int i = center.row; i <= center.row + (houseRows / 2) - 1; i++)
			{
				if (level.Nodes[i, col].Elevation == elevation)
				{
					level.Nodes[i, col].SetNodeEdgeValue(dir, LevelNodeEdgeValue.Empty);
					completedPath = true;
					break;
				}
			}
			
			//go the other way from center now
			if (!completedPath)
			{
				for (int i = center.row; i >= center.row - (houseRows / 2) + 1; i--)
				{
					if (level.Nodes[i, col].Elevation == elevation)
					{
						level.Nodes[i, col].SetNodeEdgeValue(dir, LevelNodeEdgeValue.Empty);
						completedPath = true;
						break;
					}
				}
			}
		}
		
		if (dir == LevelDirection.North || dir == LevelDirection.South)
		{
			if (dir == LevelDirection.North)
			{
				row = center.row + (houseRows / 2);
			}
			else
			{
				row = center.row - (houseRows  / 2);
			}
			
			for (int j = center.col; j <= center.col + (houseCols / 2) - 1; j++)
			{
				if (level.Nodes[row, j].Elevation == elevation)
				{
					level.Nodes[row, j].SetNodeEdgeValue(dir, LevelNodeEdgeValue.Empty);
					completedPath = true;
					break;
				}
			}
			
			//go the other way from center now
			if (!completedPath)
			{
				for (int j = center.col; j >= center.col - (houseCols / 2) + 1; j--)
				{
					if (level.Nodes[row, j].Elevation == elevation)
					{
						level.Nodes[row, j].SetNodeEdgeValue(dir, LevelNodeEdgeValue.Empty);
						completedPath = true;
						break;
					}
				}
			}
		}
	}
	#endregion
}
