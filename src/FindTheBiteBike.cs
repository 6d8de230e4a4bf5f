/*
 * Adds a BiteBike object near the level's end flag. Every rect scores 1, and Setup ignores the
 * rect it is given.
 */
using UnityEngine;
using System.Collections.Generic;

public class FindTheBiteBike : GameplayPattern
{
	public override GameplayPatternType PatternType {
		get { return GameplayPatternType.FindTheHoloLog; }
	}
	
	public override int CalcRectScore(LevelPlateauRect rect, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects, List<LevelNode> houseNode, Level level, bool isEndLevel)
	{
		return 1;
	}
	
	public override int Setup (LevelPlateauRect rect, Level level)
	{
		//find EndFlag node
		
		LevelNode endNode = null;
		LevelNode[,] grid = level.Nodes;
		// Setup expects the grid to contain an EndFlag node, and it takes the first one found row
		// by row.
		foreach (LevelNode node in grid)
		{
			if (node.ObjectTypes.Contains(LevelNodeObjectType.EndFlag))
			{
				endNode = node;
				break;
			}
		}
		
		//place the bite bike three rows and two cols away from the end flag
		LevelNode newBiteBikeNode = level.Nodes[endNode.Row - 3, endNode.Col - 2];
		// The target is (flag row - 3, flag col - 2), so the flag must have at least three rows
		// and two columns below it.
		newBiteBikeNode.AddObjectType(LevelNodeObjectType.BiteBike, level.ChunkDB);
		
		return 0;
	}
}
