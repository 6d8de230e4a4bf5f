using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shortest paths (in steps) over a level's node grid, searched breadth-first over orthogonal
/// neighbours. Node state is read at query time, so callers may raise a node to elevation 100 or
/// put a lamp post on it, ask, and undo. A path holds both ends; null means there is none.
/// </summary>
public class PathFinding
{
	/// <summary>
	/// One step of a path, standing for a level node.
	/// </summary>
	public class Node
	{
		public LevelNode levelNode;

		/// <summary>
		/// The world position: x is the column, y the elevation and z the row.
		/// </summary>
		public Vector3 Position
		{
			get { return LevelHelper.NodeToVector3(levelNode); }
		}
	}

	LevelNode[,] levelNodes;
	Node[,] nodes;
	int[] cameFrom;

	public PathFinding(LevelNode[,] nodes)
	{
		levelNodes = nodes;
		this.nodes = new Node[nodes.GetLength(0), nodes.GetLength(1)];
		for (int r = 0; r < nodes.GetLength(0); r++)
			for (int c = 0; c < nodes.GetLength(1); c++)
				this.nodes[r, c] = new Node { levelNode = nodes[r, c] };
		cameFrom = new int[nodes.Length];
	}

	/// <summary>
	/// Indexed [row, col], like the level nodes.
	/// </summary>
	public Node[,] Nodes
	{
		get { return nodes; }
	}

	/// <summary>
	/// The node holding the StartFlag, or null.
	/// </summary>
	public Node StartNode
	{
		get
		{
			foreach (Node node in nodes)
				if (node.levelNode.ObjectTypes.Contains(LevelNodeObjectType.StartFlag))
					return node;
			return null;
		}
	}

	public Node[] GetPath(LevelNode from, LevelNode to, Func<Node, Node, bool> canTraverse)
	{
		if (from == null || to == null)
			return null;
		int rows = nodes.GetLength(0), cols = nodes.GetLength(1);
		int start = from.Row + rows * from.Col, goal = to.Row + rows * to.Col;
		for (int i = 0; i < cameFrom.Length; i++)
			cameFrom[i] = -1;
		cameFrom[start] = start;
		var open = new Queue<int>();
		open.Enqueue(start);
		while (open.Count > 0 && cameFrom[goal] < 0)
		{
			int current = open.Dequeue();
			Node node = nodes[current % rows, current / rows];
			for (LevelDirection dir = LevelDirection.North; dir <= LevelDirection.West; dir++)
			{
				LevelNode next = node.levelNode.GetNeighbour(levelNodes, dir);
				if (next == null)
					continue;
				int index = next.Row + rows * next.Col;
				if (cameFrom[index] >= 0 || !canTraverse(node, nodes[next.Row, next.Col]))
					continue;
				cameFrom[index] = current;
				open.Enqueue(index);
			}
		}
		if (cameFrom[goal] < 0)
			return null;
		var path = new List<Node>();
		for (int i = goal; ; i = cameFrom[i])
		{
			path.Add(nodes[i % rows, i / rows]);
			if (i == start)
				break;
		}
		path.Reverse();
		return path.ToArray();
	}

	/// <summary>
	/// Door edges are passed, as with a key in hand.
	/// </summary>
	public Node[] GetPathIgnoreDoors(LevelNode from, LevelNode to, Character character = null)
	{
		return GetPath(from, to, (a, b) => DoesNeighbourHaveAccess(a.levelNode, b.levelNode, false, true));
	}

	/// <summary>
	/// Door edges block; for a given character, doors standing open do not.
	/// </summary>
	public Node[] GetPathIncludeDoors(LevelNode from, LevelNode to, Character character = null)
	{
		return GetPath(from, to, (a, b) => DoesNeighbourHaveAccess(a.levelNode, b.levelNode, true, true)
			|| (character != null && DoesNeighbourHaveAccess(a.levelNode, b.levelNode, false, true) && IsOpenDoorBetween(a.levelNode, b.levelNode)));
	}

	/// <summary>
	/// Key doors and triggered doors are passed; enemy and elemental doors block. Null when there
	/// is no path.
	/// </summary>
	public Node[] GetPathWithKey(LevelNode from, LevelNode to)
	{
		return GetPath(from, to, (a, b) =>
		{
			if (!DoesNeighbourHaveAccess(a.levelNode, b.levelNode, false, true))
				return false;
			LevelDirection dir = LevelHelper.GetDirectionForNeighbor(a.levelNode, b.levelNode).Value;
			return IsKeyOrNoDoor(a.levelNode.GetNodeEdgeValue(dir)) && IsKeyOrNoDoor(b.levelNode.GetNodeEdgeValue(LevelHelper.OppositeDirection(dir)));
		});
	}

	/// <summary>
	/// Drops the middle nodes of straight runs on one elevation; turns, climbs and both ends stay,
	/// so consecutive nodes still share a row or a column.
	/// </summary>
	public Node[] GetSmoothPath(Node[] path)
	{
		if (path == null || path.Length < 3)
			return path;
		var smooth = new List<Node> { path[0] };
		for (int i = 1; i < path.Length - 1; i++)
		{
			LevelNode prev = path[i - 1].levelNode, node = path[i].levelNode, next = path[i + 1].levelNode;
			bool straight = LevelHelper.GetDirectionForNeighbor(prev, node) == LevelHelper.GetDirectionForNeighbor(node, next);
			if (!straight || prev.Elevation != node.Elevation || node.Elevation != next.Elevation)
				smooth.Add(path[i]);
		}
		smooth.Add(path[path.Length - 1]);
		return smooth.ToArray();
	}

	/// <summary>
	/// Whether one step leads from 'from' to its orthogonal neighbour 'to': 'to' must be a tile
	/// (typed, elevation 1 or more) free of lamp posts and trees; no wall may stand on either side
	/// of the shared edge, nor a door when includeDoors is set; a different elevation needs
	/// useLadders and a ladder-family edge whose size (1 to 4) equals the height difference.
	/// </summary>
	public bool DoesNeighbourHaveAccess(LevelNode from, LevelNode to, bool includeDoors, bool useLadders)
	{
		if (from == null || to == null)
			return false;
		LevelDirection? direction = LevelHelper.GetDirectionForNeighbor(from, to);
		if (direction == null || Mathf.Abs(from.Row - to.Row) + Mathf.Abs(from.Col - to.Col) != 1)
			return false;
		if (to.Type == LevelNodeType.None || to.Elevation < 1
			|| to.ObjectTypes.Contains(LevelNodeObjectType.LampPost) || to.ObjectTypes.Contains(LevelNodeObjectType.Tree))
			return false;
		LevelDirection dir = direction.Value;
		LevelNodeEdgeValue own = from.GetNodeEdgeValue(dir), facing = to.GetNodeEdgeValue(LevelHelper.OppositeDirection(dir));
		if (from.HasWallAnyType(dir) || to.HasWallAnyType(LevelHelper.OppositeDirection(dir)))
			return false;
		if (includeDoors && (Door.IsDoorEdgeValue(own) || Door.IsDoorEdgeValue(facing)))
			return false;
		int climb = Mathf.Abs(from.Elevation - to.Elevation);
		if (climb == 0)
			return true;
		return useLadders && (LadderSize(own) == climb || LadderSize(facing) == climb);
	}

	static int LadderSize(LevelNodeEdgeValue value)
	{
		switch (value)
		{
			case LevelNodeEdgeValue.Ladder: return 1;
			case LevelNodeEdgeValue.DoubleLadder: return 2;
			case LevelNodeEdgeValue.DownDrain: return 3;
			case LevelNodeEdgeValue.Tree: return 4;
			default: return 0;
		}
	}

	static bool IsKeyOrNoDoor(LevelNodeEdgeValue value)
	{
		return !Door.IsDoorEdgeValue(value) || value == LevelNodeEdgeValue.KeyDoor || value == LevelNodeEdgeValue.AltKeyDoor
			|| value == LevelNodeEdgeValue.TriggeredDoor;
	}

	bool IsOpenDoorBetween(LevelNode from, LevelNode to)
	{
		return LevelHelper.NodeHasOpenDoor(from, levelNodes, LevelHelper.GetDirectionForNeighbor(from, to).Value);
	}
}
