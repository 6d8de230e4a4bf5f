/*
 * Scores plateau rects for a bell tower with bushes, then places them: CalcRectScore rejects unfit
 * rects with 0 and otherwise sums base-class helper scores, and Setup puts the tower at or near
 * the rect's center, tries four bush spots on the rect's plateau and returns the gameplay points
 * spent.
 */
using UnityEngine;
using System.Collections.Generic;

public class DistractionWithBushes : GameplayPattern
{
	/// <summary>
	/// Setup returns 5 + 3 × bushes placed, e.g. 17 for four bushes.
	/// </summary>
	private int bushGameplayPointCost = 3;
	private int distractionGameplayPointCost = 5;

	public DistractionWithBushes () {}

	public override GameplayPatternType PatternType { get { return GameplayPatternType.DistractionWithBushes;} }

	public override int CalcRectScore(LevelPlateauRect rect, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects, List<LevelNode> houseNode, Level level, bool isEndLevel)
	{
		int score = 0;

		bool collide = false;
		foreach (LevelPlateauRect r in houseRects)
		{
			if (r.Intersect(rect))
			{
				collide = true;
				break;
			}
		}

		// A house overlap, a rect starting at or left of column 5, a side under 3 nodes or an
		// occupied center node scores 0, which FindBestRect never picks.
		if (collide
		|| rect.min.col <= 5
		|| rect.width < 3
		|| rect.height < 3
		|| level.Nodes[rect.row + (rect.height / 2), rect.col + (rect.width/2)].ObjectTypes.Count != 0)
		{
			return 0;
		}
		else if(isEndLevel && ((rect.col + rect.width) >= level.Nodes.GetLength(1)-11 ))
		{
			return 0;
		}
		
		score += CalcUsageScore(rect, usedRects);

		score += Mathf.RoundToInt(rect.GetLevelNodeTypeFactor(LevelNodeType.MainPath)*10f);
		score += Mathf.RoundToInt(rect.GetLevelNodeTypeFactor(LevelNodeType.SideQuest)*10f);
		
		score += CalcRectObjectDensityScore(level, rect, 25f);
		
		score += CalcRectStartOfLevelScore(rect, level, 20f);

		return score;
	}

	public override int Setup(LevelPlateauRect rect, Level level)
	{
		//Step 1: Setup Distraction gong
		int x, y;

		// x is a row and y a column, indexing the rect's center node.
		x = rect.row + (rect.height / 2);
		y = rect.col + (rect.width / 2);

		//Find a node that meets all the object placement requirements
		if (!level.PlacementHelper.EvaluateNode(level.Nodes[x,y], LevelNodeObjectType.BellTower))
		{
			// If the center cannot take a tower, the closest free node is used; with none, nothing
			// is placed and 0 points are returned.
			LevelNode node = level.PlacementHelper.GetClosestFreeNode(level.Nodes[x,y], LevelNodeObjectType.BellTower, 1);
			if (node != null)
			{
				x = node.Row;
				y = node.Col;
			}
			else
			{
				Debug.LogWarning("Cannot place distraction-gong...will not setup pattern");
				return 0;
			}
		}
		
		level.Nodes[x,y].AddObjectType(LevelNodeObjectType.BellTower, level.ChunkDB);

		//Step 2: Setup Bushes
		int bushes = 0;

		for (int i = 0 ; i < 4 ; i++)
		{
			LevelNode node = null;
			int guard = 100;
			// Draws stop on a node that can take a bush, a node within distance 4 of the tower, or
			// after 100 tries; the check below still skips nodes unfit for a bush.
			do
			{
				node = rect.plateau.nodes[Random.Range(0, rect.plateau.nodes.Count)];
				guard--;
			}while(!level.PlacementHelper.EvaluateNode(node, LevelNodeObjectType.Bush)
			       && 
			       (LevelHelper.Distance(level.Nodes[x,y], node) > 4
			        && guard > 0));

			if (node != null && level.PlacementHelper.EvaluateNode(node, LevelNodeObjectType.Bush))
			{
				node.AddObjectType(LevelNodeObjectType.Bush, level.ChunkDB);
				bushes++;
			}
		}

		return distractionGameplayPointCost + (bushes * bushGameplayPointCost);
	}
}
