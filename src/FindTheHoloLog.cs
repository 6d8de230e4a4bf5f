/*
 * Puts a HoloLog three columns before the end flag. Only rects near the right-hand end of the grid
 * score, and Setup places the log relative to the flag, not the rect.
 */
using UnityEngine;
using System.Collections.Generic;

public class FindTheHoloLog : GameplayPattern
{
	public override GameplayPatternType PatternType {
		get { return GameplayPatternType.FindTheHoloLog; }
	}
	
	public override int CalcRectScore(LevelPlateauRect rect, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects, List<LevelNode> houseNode, Level level, bool isEndLevel)
	{
		int score = 0;
		
		// For a 60-column grid, min.col must be 50 or more, and the rect must be at least 3 by 3;
		// otherwise the score stays 0.
		if (rect.width >= 3 && rect.height >= 3 && rect.min.col > level.Nodes.GetLength(1) - 11)
		{
			score += CalcUsageScore(rect, usedRects);
			score += CalcIsChunkTypeScore(level, rect, LevelChunkType.EndLevelArea, 200f);
		}
		
		return score;
	}
	
	public override int Setup (LevelPlateauRect rect, Level level)
	{
		//find EndFlag node
		
		LevelNode endNode = null;
		LevelNode[,] grid = level.Nodes;
		foreach (LevelNode node in grid)
		{
			if (node.ObjectTypes.Contains(LevelNodeObjectType.EndFlag))
			{
				endNode = node;
				break;
			}
		}
		
		//place the holo log three cols before the end flag
		LevelNode newHoloLogNode = level.Nodes[endNode.Row, endNode.Col - 3];
		// The log goes in the flag's row at column col-3, so the flag column must be 3 or more.
		newHoloLogNode.AddObjectType(LevelNodeObjectType.HoloLog, level.ChunkDB);
		
		return 0;
	}
}
