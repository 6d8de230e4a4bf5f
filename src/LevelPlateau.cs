/*
 * A set of level nodes whose elevation is read from the first node, or -1 when empty, together
 * with bounds, segments, endpoints and candidate rectangles. It finds the largest rectangle by
 * area and the nodes on the plateau's edge.
 */
using System;
using System.Collections.Generic;

public class LevelPlateau
{
	public List<LevelNode> nodes = new List<LevelNode>();
		
	public LevelPoint min;
	public LevelPoint max;
	public bool isUsed = false;
	
	public List<Segment> segments = new List<Segment>();
	public List<EndPoint> endPoints = new List<EndPoint>();
	
	public List<LevelPlateauRect> rects = new List<LevelPlateauRect>();
	
	public int Elevation
	{
		get { return nodes.Count == 0 ? -1 : nodes[0].Elevation; }
	}
	
	public LevelPlateauRect GetBiggestRect()
	{
		int biggestRectSize = 0;
		LevelPlateauRect biggestRect = null;
		foreach (LevelPlateauRect rect in rects)
		{
			// Strict greater-than keeps the first of several rects with equal area; with no rects,
			// or only zero-area ones, the result is null.
			if (rect.width * rect.height > biggestRectSize)
			{
				biggestRectSize = rect.width * rect.height;
				biggestRect = rect;
			}
		}
		
		return biggestRect;
	}
	
	public int SizeOfBiggestRect()
	{
		int biggestRectSize = 0;
		foreach (LevelPlateauRect rect in rects)
		{
			if (rect.width * rect.height > biggestRectSize)
			{
				biggestRectSize = rect.width * rect.height;
			}
		}
		
		return biggestRectSize;
	}
	
	public List<LevelNode> GetPerimeterNodes(Level level)
	{
		List<LevelNode> perimeterNodes = new List<LevelNode>();
		
		// Create new level grid with empty nodes
		LevelNode[,] levelGrid = new LevelNode[level.Nodes.GetLength(0), level.Nodes.GetLength(1)];
		for (int i = 0; i < level.Nodes.GetLength(0); i++)
		{
			for (int j = 0; j < level.Nodes.GetLength(1); j++)
			{
				// Every cell holds a fresh node first, so only this plateau's nodes are real
				// entries once they are copied in.
				levelGrid[i, j] = new LevelNode(0, i, j);
			}
		}
		
		// Copy level nodes in this plateau into created grid
		foreach (LevelNode node in nodes)
		{
			levelGrid[node.Row, node.Col] = node;
		}
		
		foreach (LevelNode node in nodes)
		{
			List<LevelNode> neighbours = LevelHelper.GetNeighbours(node.Location, levelGrid, true);
			// A node with fewer than four neighbours returned by the lookup is counted as a
			// perimeter node.
			if (neighbours.Count < 4)
			{
				perimeterNodes.Add(node);
			}		
		}
		
		return perimeterNodes;
	}
}
