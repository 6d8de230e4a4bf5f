using System;
using UnityEngine;

/// <summary>
/// Paths over a level's node grid, with or without passing doors. Its logic is the subject of
/// issue #5.
/// </summary>
public class PathFinding
{
	/// <summary>
	/// One step of a path, standing for a level node.
	/// </summary>
	public class Node
	{
		public LevelNode levelNode;

		public Vector3 Position
		{
			get { throw new NotSupportedException("PathFinding: issue #5"); }
		}
	}

	public PathFinding(LevelNode[,] nodes)
	{
		throw new NotSupportedException("PathFinding: issue #5");
	}

	/// <summary>
	/// Indexed [row, col], like the level nodes.
	/// </summary>
	public Node[,] Nodes
	{
		get { throw new NotSupportedException("PathFinding: issue #5"); }
	}

	public Node StartNode
	{
		get { throw new NotSupportedException("PathFinding: issue #5"); }
	}

	public Node[] GetPath(LevelNode from, LevelNode to, Func<Node, Node, bool> canTraverse)
	{
		throw new NotSupportedException("PathFinding: issue #5");
	}

	public Node[] GetPathIgnoreDoors(LevelNode from, LevelNode to, Character character = null)
	{
		throw new NotSupportedException("PathFinding: issue #5");
	}

	public Node[] GetPathIncludeDoors(LevelNode from, LevelNode to, Character character = null)
	{
		throw new NotSupportedException("PathFinding: issue #5");
	}

	/// <summary>
	/// Null when there is no path.
	/// </summary>
	public Node[] GetPathWithKey(LevelNode from, LevelNode to)
	{
		throw new NotSupportedException("PathFinding: issue #5");
	}

	public Node[] GetSmoothPath(Node[] path)
	{
		throw new NotSupportedException("PathFinding: issue #5");
	}

	public bool DoesNeighbourHaveAccess(LevelNode from, LevelNode to, bool includeDoors, bool flag2)
	{
		throw new NotSupportedException("PathFinding: issue #5");
	}
}
