/*
 * Places the Hypnobrai boss next to the end flag. Setup takes the first EndFlag node, drops the
 * boss object at (row+3, col-3) from it, and registers a cycling AI agent there. The agent's
 * waypoints are the four corners three rows and three columns from the flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class HypnobraiBoss : GameplayPattern
{
	public override GameplayPatternType PatternType {
		get { return GameplayPatternType.HypnobraiBoss; }
	}
	
	/// <summary>
	/// A fixed score of 1 means the chosen rect makes no difference.
	/// </summary>
	public override int CalcRectScore(LevelPlateauRect rect, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects, List<LevelNode> houseNode, Level level, bool isEndLevel)
	{
		return 1;
        }

	public override int Setup (LevelPlateauRect rect, Level level)
	{
		//find EndFlag node
		
		LevelNode endNode = null;
		LevelNode[,] grid = level.Nodes;
		// Row-major scan that stops at the first node carrying an EndFlag.
		foreach (LevelNode node in grid)
		{
			if (node.ObjectTypes.Contains(LevelNodeObjectType.EndFlag))
			{
				endNode = node;
				break;
			}
		}
		
		// No flag means no boss and no agent, yet 20 is still returned.
		if (endNode != null)
		{
			// Corners at ±3 rows and columns need the flag three nodes away from every grid edge.
			AIWaypoint top_left = new AIWaypoint(level.Nodes[endNode.Row + 3, endNode.Col - 3], 0f);
			AIWaypoint bottom_left = new AIWaypoint(level.Nodes[endNode.Row + 3, endNode.Col + 3], 0f);
			
			AIWaypoint bottom_right = new AIWaypoint(level.Nodes[endNode.Row - 3, endNode.Col + 3], 0f);
			AIWaypoint top_right = new AIWaypoint(level.Nodes[endNode.Row - 3, endNode.Col - 3], 0f);
			
			level.Nodes[endNode.Row + 3, endNode.Col - 3].AddObjectType(LevelNodeObjectType.HypnobraiBossEnemy, level.ChunkDB);
			int agentId = level.ChunkDB.RegisterAIAgent(AIAgentType.HypnobraiBossEnemy, level.Nodes[endNode.Row + 3, endNode.Col - 3], level.Nodes, AIPathMode.Cycle);
			// The registration order sets the path: (+3,-3), (+3,+3), (-3,+3), (-3,-3).
			level.ChunkDB.RegisterAIPathWaypoint(agentId, top_left, level.Nodes);
			level.ChunkDB.RegisterAIPathWaypoint(agentId, bottom_left, level.Nodes);
			level.ChunkDB.RegisterAIPathWaypoint(agentId, bottom_right, level.Nodes);
			level.ChunkDB.RegisterAIPathWaypoint(agentId, top_right, level.Nodes);
		}
		
		return 20; //score was added in CalcScore
	}
}
