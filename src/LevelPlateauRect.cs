/*
 * A rectangle of grid cells within a plateau. The constructor copies its nodes row by row and
 * records each distinct chunk ID they belong to. Bounds are inclusive, with min at (row, col) and
 * max at (row + height - 1, col + width - 1). The other methods measure overlap with another rect
 * and the share of nodes of one type, and test whether a point, or a choke point's run of nodes,
 * lies inside.
 */
using System;
using System.Collections.Generic;

public class LevelPlateauRect
{
	public int row;
	public int col;
	public int width;
	public int height;
	
	public LevelPoint min;
	public LevelPoint max;
	
	public List<LevelNode> nodes = new List<LevelNode>();
	
	public LevelPlateau plateau;
	public bool isUsed = false;
	
	public List<int> chunkIDs = new List<int>();
	
	private int maxCols;
	
	public ChokePoint chokePoint;
	
	public LevelPlateauRect(int row, int col, int width, int height, LevelNode[,] levelNodes, LevelPlateau plateau)
	{
		this.row = row;
		this.col = col;
		this.width = width;
		this.height = height;
		this.plateau = plateau;
		
		this.min = new LevelPoint(row, col);
		// For example, row 2, col 3, width 4 and height 2 give max (3, 6).
		this.max = new LevelPoint(row + height - 1, col + width - 1);
		
		//Split the nodes in this rect into the chunks that they are in
		for (int rIndex = row; rIndex < row + height; ++rIndex)
		{
			for (int cIndex = col; cIndex < col + width; ++cIndex)
			{
				nodes.Add(levelNodes[rIndex, cIndex]);

				int ChunkId = levelNodes[rIndex, cIndex].ChunkId;
				if (!chunkIDs.Contains(ChunkId))
					chunkIDs.Add(ChunkId);					
			}
		}
		
		// Stores the grid's column count, levelNodes.GetLength(1).
		this.maxCols = levelNodes.GetLength(1);
	}
	
	public float GetOverlappingFactor(LevelPlateauRect rect)
	{
		int count = 0;
		
		foreach (LevelNode node in this.nodes)
		{
			if (rect.min.row <= node.Row && rect.max.row >= node.Row && rect.min.col <= node.Col && rect.max.col >= node.Col)
			{
				count++;
			}
		}
		
		// Returns the fraction of this rect's nodes that lie inside the other rect, so 4 of 8
		// gives 0.5; the result is not symmetric. An empty node list gives 0/0, which is NaN.
		return (float)count / (float)nodes.Count;
	}
	
	public bool Intersect(LevelPlateauRect rect)
	{
		// Strict comparisons on inclusive bounds mean rects that share only an edge row or column
		// do not count as intersecting.
		if (rect.min.row < this.max.row && rect.max.row > this.min.row && rect.min.col < this.max.col && rect.max.col > this.min.col)
		{
			return true;
		}
		
		return false;
	}
	
	public float GetLevelNodeTypeFactor(LevelNodeType type)
	{
		int count = 0;
		
		foreach (LevelNode node in nodes)
		{
			if (node.Type == type)
			{
				count++;
			}
		}
		
		return (float)count / (float)nodes.Count;
	}
	
	public bool IsPointInRect(LevelPoint point)
	{
		if (point.row >= min.row && point.row <= max.row && point.col >= min.col && point.col <= max.col)
		{
			return true;
		}
		
		return false;
	}
	
	public bool IsChokePointInRect(ChokePoint chokePoint)
	{
		if (IsPointInRect(chokePoint.startPoint))
		{
			// North steps through increasing rows and East through increasing columns; for any
			// other direction each step rechecks the start point.
			for (int i = 0; i < chokePoint.numNodes; ++i)
			{
				LevelPoint p = new LevelPoint(chokePoint.startPoint.row, chokePoint.startPoint.col);
	
				if (chokePoint.dir == LevelDirection.North)
				{
					p.row = chokePoint.startPoint.row + i;
				}
				if (chokePoint.dir == LevelDirection.East)
				{
					p.col = chokePoint.startPoint.col + i;
				}
				
				if (!IsPointInRect(p))
				{
					return false;
				}
			}
			
			return true;
		}
		
		return false;
	}
}
