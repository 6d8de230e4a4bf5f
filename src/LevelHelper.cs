/*
 * Stateless grid utilities for levels stored as a LevelNode[,] indexed [row, col], where North is
 * row+1, South row-1, East col+1 and West col-1, and world space maps x to column, z to row and y
 * to elevation. Bounds checks and GetNeighbourAt underpin the edge tests (boundary, spinjitzu,
 * door, ladder), which combine a node's own edge value with the facing edge of its neighbour.
 * Conversion helpers move between world positions, LevelPoint and nodes by rounding.
 * BuildPatrolPath uses these tests to walk straight runs from a start node in random directions
 * and returns up to three waypoints.
 */
using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // variable assigned but not used.

public static class LevelHelper {

	//  public methods

	public static float Distance(LevelNode a, LevelNode b) {
		// Euclidean distance between the two nodes' cells, using column as x and row as y;
		// elevation plays no part.
		Vector2 aP = new Vector2(a.Col, a.Row);
		Vector2 bP = new Vector2(b.Col, b.Row);
		return Vector2.Distance(aP, bP);
	}

	public static float Distance(LevelPoint a, LevelPoint b) {
		Vector2 aP = new Vector2(a.col, a.row);
		Vector2 bP = new Vector2(b.col, b.row);
		return Vector2.Distance(aP, bP);
	}

	/// <summary>
	/// Collects up to four orthogonal neighbours through GetNeighbourAt; cells off the grid come
	/// back null and are skipped, and with excludeTypeNone set, nodes of type None are left out as
	/// well.
	/// </summary>
	public static List<LevelNode> GetNeighbours(LevelPoint point, LevelNode[,] nodes, bool excludeTypeNone = false) {
		List<LevelNode> neighbours = new List<LevelNode>();
		// Steps through the LevelDirection values from North up to West inclusive; the
		// AnyDirection helpers below use the same loop shape.
		for (LevelDirection dir = LevelDirection.North; dir <= LevelDirection.West; dir++) {
			LevelNode node = GetNeighbourAt(point, dir, nodes, excludeTypeNone);
			if (node != null && 
				(!excludeTypeNone ||  node.Type != LevelNodeType.None)) {
				neighbours.Add(node);
			}
		}

		return neighbours;
	}

	/// <summary>
	/// Keeps only neighbours of the requested type whose elevation is above zero, so cells at
	/// elevation zero or below never qualify whatever their type.
	/// </summary>
	public static List<LevelNode> GetNeighboursOfType(LevelPoint point, LevelNodeType type, LevelNode[,] nodes) {
		List<LevelNode> neighbours = new List<LevelNode>();
		for (LevelDirection dir = LevelDirection.North; dir <= LevelDirection.West; dir++) {
			LevelNode node = GetNeighbourAt(point, dir, nodes);
			if (node != null && 
				node.Elevation > 0 && 
				node.Type == type) {
				neighbours.Add(node);
			}
		}

		return neighbours;
	}

	/// <summary>
	/// Snaps a world-space vector to the nearest of the four grid directions in the XZ plane,
	/// ignoring y; x leans East or West and z leans North or South.
	/// </summary>
	public static LevelDirection GetLevelDirectionForVector(Vector3 vector) {
		// The zero vector also takes this branch and yields East.
		if (vector.z == 0) {
			return vector.x < 0 ? LevelDirection.West : LevelDirection.East;
			}
		else if (vector.x == 0) {
			return vector.z < 0 ? LevelDirection.South : LevelDirection.North;
			}
		else {
			// With both components non-zero, alpha = x/z compares their sizes and signs, and
			// |alpha| > 1 means x dominates. For (1, 0, 3) alpha is about 0.33 with x > 0, so
			// North; for (-3, 0, 1) alpha is -3 with x < 0, so West.
			float alpha = vector.x / vector.z;
			if (alpha > 1) {
				return vector.x < 0 ? LevelDirection.West : LevelDirection.East;
				}
			else if (alpha >= 0 && alpha < 1) {
				return vector.x < 0 ? LevelDirection.South : LevelDirection.North;
				}
			else if (alpha < 0 && alpha >= -1) {
				return vector.x < 0 ? LevelDirection.North : LevelDirection.South;
				}
			else {
				// Reached for alpha below -1 and also for alpha exactly 1, so a perfect diagonal
				// such as (1, 0, 1) resolves to East and (-1, 0, -1) to West.
				return vector.x < 0 ? LevelDirection.West : LevelDirection.East;
				}
			}
		}

	/// <summary>
	/// Returns the adjacent node in the given direction, or null when the point is outside the
	/// grid, the step would leave it, or excludeTypeNone is set and the neighbour's Type is None.
	/// </summary>
	public static LevelNode GetNeighbourAt(LevelPoint point, LevelDirection direction, LevelNode[,] nodes, bool excludeTypeNone = false) {
		if (!PointInsideBounds (point, nodes)) {
			return null;
		}

		// Rows grow northward and columns eastward, so row 0 has no South neighbour and row
		// GetLength(0) - 1 has no North one; this check keeps the index arithmetic below in range.
		if (point.row == 0 && direction == LevelDirection.South
				|| point.row == nodes.GetLength (0) - 1 && direction == LevelDirection.North
				|| point.col == 0 && direction == LevelDirection.West
				|| point.col == nodes.GetLength (1) - 1 && direction == LevelDirection.East) {
			return null;
		}

		if (direction == LevelDirection.North) {
			if(!excludeTypeNone || nodes[point.row+1, point.col].Type != LevelNodeType.None) {
				return nodes[point.row+1, point.col];
			}
		}
		if (direction == LevelDirection.South) {
			if(!excludeTypeNone || nodes[point.row-1, point.col].Type != LevelNodeType.None) {
				return nodes[point.row-1, point.col];
			}
		}
		if (direction == LevelDirection.East) {
			if(!excludeTypeNone || nodes[point.row, point.col+1].Type != LevelNodeType.None) {
				return nodes[point.row, point.col+1];
			}
		}
		if (direction == LevelDirection.West) {
			if(!excludeTypeNone || nodes[point.row, point.col-1].Type != LevelNodeType.None) {
				return nodes[point.row, point.col-1];
			}
		}

		// Reached when the neighbour was rejected as type None or the direction matched none of
		// the four cases.
		return null;
	}

	/// <summary>
	/// Quarter turn clockwise seen from above (North to East to South to West); East and any other
	/// value fall to the default and give South.
	/// </summary>
	public static LevelDirection GetRightDirection(LevelDirection direction) {
		switch(direction) {
		case LevelDirection.North: return LevelDirection.East;
		case LevelDirection.West: return LevelDirection.North;
		case LevelDirection.South: return LevelDirection.West;
		default: return LevelDirection.South;
		}
}

	/// <summary>
	/// Quarter turn counter-clockwise; East and any other value fall to the default and give North.
	/// </summary>
	public static LevelDirection GetLeftDirection(LevelDirection direction) {
		switch(direction) {
		case LevelDirection.North: return LevelDirection.West;
		case LevelDirection.West: return LevelDirection.South;
		case LevelDirection.South: return LevelDirection.East;
		default: return LevelDirection.North;
		}
	}

	public static bool PointInsideBounds(LevelPoint point, LevelNode[,] nodes) {
		return PointInsideBounds (point.row, point.col, nodes);
	}

	/// <summary>
	/// Rows are dimension 0 and columns dimension 1 of the array, both half-open, so on a 5-row
	/// grid row 5 is already outside.
	/// </summary>
	public static bool PointInsideBounds(int row, int col, LevelNode[,] nodes) {
		if (row < 0) {
			return false;
		}
		if (row >= nodes.GetLength(0)) {
			return false;
		}
		if (col < 0) {
			return false;
		}
		if (col >= nodes.GetLength(1)) {
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Clamps through the LevelPoint overload and writes the results back into the caller's
	/// variables.
	/// </summary>
	public static void ClampToBounds(ref int row, ref int col, LevelNode[,] nodes) {
		LevelPoint point = new LevelPoint(row, col);
		point = ClampToBounds(point, nodes);
		row = point.row;
		col = point.col;
	}

	/// <summary>
	/// Moves each coordinate on its own to the nearest valid index: on a grid of 5 rows and 4
	/// columns, (-2, 7) becomes (0, 3). A grid with zero rows sets row to -1, since GetLength(0) -
	/// 1 is -1.
	/// </summary>
	public static LevelPoint ClampToBounds(LevelPoint point, LevelNode[,] nodes) {
		LevelPoint retVal = new LevelPoint(point);
		if (retVal.row < 0) {
			retVal.row = 0;
		}
		if (retVal.row >= nodes.GetLength (0)) {
			retVal.row = nodes.GetLength (0) - 1;
		}
		if (retVal.col < 0) {
			retVal.col = 0;
		}
		if (retVal.col >= nodes.GetLength (1)) {
			retVal.col = nodes.GetLength (1) - 1;
		}
		return retVal;
	}

	/// <summary>
	/// Tests whether point lies in an axis-aligned ellipse with the given row and column diameters,
	/// boundary included.
	/// </summary>
	public static bool PointInsideEllipse(LevelPoint center, int rowDiameter, int colDiameter, LevelPoint point) {
		// The angle is fixed at zero, so cosTheta is 1 and sinTheta 0, and the rotated-ellipse
		// formula reduces to (dRow / a)^2 + (dCol / b)^2 <= 1 with a and b the half diameters.
		float cosTheta = Mathf.Cos(0);
		float sinTheta = Mathf.Sin(0);
		float aSq = (rowDiameter / (float)2) * (rowDiameter / (float)2);
		float bSq = (colDiameter / (float)2) * (colDiameter / (float)2);
		float xMinusHSquared = Mathf.Pow(cosTheta * (point.row - center.row) + sinTheta * (point.col - center.col), 2);
		float yMinusKSquared = Mathf.Pow(sinTheta * (point.row - center.row) - cosTheta * (point.col - center.col), 2);
		// Example: center (5, 5), rowDiameter 4, colDiameter 6 and point (6, 7) give 1/4 + 4/9,
		// about 0.69, which is at most 1, so the point is inside.
		float result = (xMinusHSquared / aSq) + (yMinusKSquared / bSq);
		if (result <= 1) {
			return true;
		} else {
			return false;
		}
	}

    /// <summary>
    /// Maps each direction to its reverse; a value outside the four logs an error and is returned
    /// unchanged.
    /// </summary>
    public static LevelDirection OppositeDirection(LevelDirection dir) {
        if (dir == LevelDirection.North) {
            return LevelDirection.South;
        }
        if (dir == LevelDirection.South) {
            return LevelDirection.North;
        }
        if (dir == LevelDirection.East) {
            return LevelDirection.West;
        }
        if (dir == LevelDirection.West) {
            return LevelDirection.East;
        }
        Debug.LogError("Garbage data received in LevelHelper.OppositeDirection");
        return dir;
    }

	/// <summary>
	/// Scans the column from row 0 northward and returns the first row with non-zero elevation; -1
	/// means the column index is out of range or the whole column sits at elevation zero.
	/// </summary>
	public static int GetFirstFilledRowAtCol(LevelNode[,] nodes, int col) {
		if (col < 0 || col >= nodes.GetLength(1)) {
			return -1;
		}

		for (int i = 0; i < nodes.GetLength(0); i++) {
			if (nodes[i, col].Elevation != 0) {
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Same scan from the last row southward, so it returns the northernmost filled row, or -1.
	/// </summary>
	public static int GetLastFilledRowAtCol(LevelNode[,] nodes, int col) {
		if (col < 0 || col >= nodes.GetLength(1)) {
			return -1;
		}

		for (int i = nodes.GetLength(0)-1; i >= 0; i--) {
			if (nodes[i, col].Elevation != 0) {
				return i;
			}
		}

		return -1;
	}
	
	/// <summary>
	/// Like the two-argument version, but also skips cells whose Type equals exclude.
	/// </summary>
	public static int GetFirstFilledRowAtCol(LevelNode[,] nodes, int col, LevelNodeType exclude) {
		if (col < 0 || col >= nodes.GetLength(1)) {
			return -1;
		}

		for (int i = 0; i < nodes.GetLength(0); i++) {
			if (nodes[i, col].Elevation != 0 && nodes[i, col].Type != exclude) {
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Northernmost filled row whose Type is not exclude, or -1.
	/// </summary>
	public static int GetLastFilledRowAtCol(LevelNode[,] nodes, int col, LevelNodeType exclude) {
		if (col < 0 || col >= nodes.GetLength(1)) {
			return -1;
		}

		for (int i = nodes.GetLength(0)-1; i >= 0; i--) {
			if (nodes[i, col].Elevation != 0 && nodes[i, col].Type != exclude) {
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Row counterpart of the column scans: the westernmost column with non-zero elevation, or -1
	/// when the row is out of range or has none.
	/// </summary>
	public static int GetFirstFilledColAtRow(LevelNode[,] nodes, int row) {
		if (row < 0 || row >= nodes.GetLength(0)) {
			return -1;
		}

		for (int i = 0; i < nodes.GetLength(1); i++) {
			if (nodes[row, i].Elevation != 0) {
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Easternmost filled column in the row, or -1.
	/// </summary>
	public static int GetLastFilledColAtRow(LevelNode[,] nodes, int row) {
		if (row < 0 || row >= nodes.GetLength(0)) {
			return -1;
		}

		for (int i = nodes.GetLength(1)-1; i >= 0; i--) {
			if (nodes[row, i].Elevation != 0) {
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// World position of a node, with column as x, elevation as y and row as z; null logs an error
	/// and yields the origin instead of throwing.
	/// </summary>
	public static Vector3 NodeToVector3(LevelNode node) {
		if (node == null) {
			Debug.LogError ("Cannot convert NULL to Vector3 - returning Vector3.zero");
			return Vector3.zero;
		}

		return new Vector3 (node.Col, node.Elevation, node.Row);
	}

    /// <summary>
    /// Inverse of NodeToVector3 for x and z, ignoring y: rounds to the nearest cell and returns
    /// null when that cell is off the grid.
    /// </summary>
    public static LevelNode Vector3ToNode(Vector3 pos, LevelNode[,] nodes) {
        // Mathf.RoundToInt sends .5 to the even integer, so z = 2.5 selects row 2 and z = 3.5
        // selects row 4.
        int cRow = Mathf.RoundToInt(pos.z);
        int cCol = Mathf.RoundToInt(pos.x);
        if (PointInsideBounds (new LevelPoint (cRow, cCol), nodes)) {
            return nodes [cRow, cCol];
        }
        return null;
    }

    /// <summary>
    /// Rounds x to a column and z to a row with no bounds check.
    /// </summary>
    public static LevelPoint PositionToPoint(Vector3 position) {
        LevelPoint point;
        int posX = Mathf.RoundToInt(position.x);
        int posZ = Mathf.RoundToInt(position.z);
        // The LevelPoint constructor takes the row first, so z goes before x here.
        point = new LevelPoint(posZ, posX);
        return point;
    }

    /// <summary>
    /// Outputs come in column, row order, the reverse of the LevelPoint constructor.
    /// </summary>
    public static void PositionToNode(Vector3 position, out int col, out int row) {
        col = Mathf.RoundToInt(position.x);
        row = Mathf.RoundToInt(position.z);
    }

    /// <summary>
    /// Same rounding as above, plus y rounded to an elevation.
    /// </summary>
    public static void PositionToNode(Vector3 position, out int col, out int row, out int elevation) {
        col = Mathf.RoundToInt(position.x);
        row = Mathf.RoundToInt(position.z);
        elevation = Mathf.RoundToInt(position.y);
    }

    /// <summary>
    /// Tests whether the segment from-to touches the axis-aligned rectangle, edges included, by
    /// clipping the segment's x span to the rectangle and then checking its y values over that
    /// clipped span.
    /// </summary>
    public static bool LineRectangleIntersection2d(Vector2 from, Vector2 to, 
            float rMinX, float rMinY, float rMaxX, float rMaxY) {
        // Orders the endpoints by x so the clipping below works whichever way the segment points.
        float minX = from.x;
        float maxX = to.x;

        if (from.x > to.x) {
            minX = to.x;
            maxX = from.x;
        }

        if (maxX > rMaxX) {
            maxX = rMaxX;
        }

        if (minX < rMinX) {
            minX = rMinX;
        }

        // The segment's x span and the rectangle's x span do not overlap.
        if (minX > maxX) {
            return false;
        }

        float minY = from.y;
        float maxY = to.y;

        // For a non-vertical segment, minY and maxY become the line's y = a*x + b at the clipped x
        // ends; a nearly vertical one keeps its endpoints' y. Example: (0, 0) to (4, 4) against x
        // 1..2 and y 3..5 clips x to 1..2, giving y 1..2, which misses 3..5, so false.
        float dx = to.x - from.x;

        if (Mathf.Abs(dx) > 0.000001f) {
            float a = (to.y - from.y) / dx;
            float b = from.y - a * from.x;
            minY = a * minX + b;
            maxY = a * maxX + b;
        }

        // A falling line gives minY above maxY, so swap before clipping.
        if(minY > maxY) {
            float tmp = maxY;
            maxY = minY;
            minY = tmp;
        }

        if (maxY > rMaxY) {
            maxY = rMaxY;
        }

        if (minY < rMinY) {
            minY = rMinY;
        }
        
        if (minY > maxY) {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Random integer from a to b with both ends included; the int overload of Random.Range
    /// excludes its max, hence b + 1.
    /// </summary>
    public static int RandomRangeToMax(int a, int b) {
        if (a == b) {
            return a;
        }
        if (b > a) {
            return UnityEngine.Random.Range(a, b+1);
        }
        // b below a logs an error and returns 0.
        Debug.LogError("Wrong input to RandomRangeWithMax");
        return 0;
    }

    /// <summary>
    /// Yaw that faces a direction, with North along +z as the identity; +90 degrees turns toward
    /// +x, which is East in this grid.
    /// </summary>
    public static Quaternion OrientationForDirection(LevelDirection dir) {
        switch (dir) {
        case LevelDirection.North:
            return Quaternion.identity;
        case LevelDirection.West:
            return Quaternion.Euler(new Vector3(0, -90, 0));   
        case LevelDirection.South:
            return Quaternion.Euler(new Vector3(0, 180, 0));
        case LevelDirection.East:
            return Quaternion.Euler(new Vector3(0, 90, 0));
        default: 
            return Quaternion.identity;
        }
    }

    /// <summary>
    /// Direction from one node to another sharing its row or column, at any distance: from (2, 2)
    /// to (2, 7) is East. Returns null for the same cell or when row and column both differ.
    /// </summary>
    public static LevelDirection? GetDirectionForNeighbor(LevelNode from, LevelNode to) {

		LevelDirection direction = LevelDirection.North;
		if (from.Row == to.Row) {
			if (from.Col < to.Col) {
				direction = LevelDirection.East;
				}
			else if (from.Col > to.Col) {
				direction = LevelDirection.West;
				}
			else {
				return null;
				}
			}
		else if (from.Col == to.Col) {
			if (from.Row < to.Row) {
				direction = LevelDirection.North;
				}
			else if (from.Row > to.Row) {
				direction = LevelDirection.South;
				}
			else {
				return null;
				}
			}
		else {
			return null;
			}

		return direction;
		}

	/// <summary>
	/// Seeds both the waypoint list and the visited set with the start node, then lets
	/// ExtendPatrolPath append the turn points.
	/// </summary>
	public static List<LevelNode> BuildPatrolPath(LevelNode startingNode, LevelNode[,] nodes)
    {
        List<LevelNode> waypoints = new List<LevelNode>();
        waypoints.Add(startingNode);

        List<LevelNode> visitedNodes = new List<LevelNode>();
        visitedNodes.Add(startingNode);

        ExtendPatrolPath(waypoints, startingNode, nodes, visitedNodes);
        // Debug marker over the start node, drawn for 60 seconds.
        Debug.DrawLine(LevelHelper.NodeToVector3(startingNode), LevelHelper.NodeToVector3(startingNode) + 
                        Vector3.up * 0.5f, Color.Lerp(Color.red, Color.yellow, 0.3f), 1 * 60);
        return waypoints;
    }

    /// <summary>
    /// Picks a random direction in which a straight run of at least two nodes is possible, appends
    /// the run's end as a waypoint and recurses from there, stopping at three waypoints or when no
    /// direction works. visitedNodes is shared across the recursion, so later legs cannot reuse
    /// earlier cells.
    /// </summary>
    public static void ExtendPatrolPath(List<LevelNode> waypoints, LevelNode startingNode, LevelNode[,] nodes, 
                                        List<LevelNode> visitedNodes, LevelDirection? lastDirection = null) {
        List<LevelDirection> directions = new List<LevelDirection>((LevelDirection[])System.Enum.GetValues(typeof(LevelDirection)));
        // Dropping the direction just travelled forces the next leg to turn; reversing stays
        // possible but meets visited nodes at once.
        if (lastDirection.HasValue) {
            directions.Remove(lastDirection.Value);
        }
        // Shuffle in which r lies in 0..i-1, because Random.Range(int, int) excludes its max, so
        // each pass swaps position i with a strictly earlier one.
        for (var i = directions.Count - 1; i > 0; i--) {
            var r = UnityEngine.Random.Range(0, i);
            var tmp = directions[r];
            directions[r] = directions[i];
            directions[i] = tmp;
        }
        for (var i = 0; i < directions.Count; i++) {
            LevelNode currentNode;
            LevelNode endNode = null;
            int count = 0;   
            List<LevelNode> newlyVisitedNodes = new List<LevelNode>();
            // Walks straight from the start, skipping the direction entirely if the start has a
            // boundary that way. The run goes on while under 8 nodes, on the start's plateau and
            // elevation, on unvisited cells, and while the current node can still move on; a node
            // whose forward edge is blocked is not counted, so the run ends on the last node that
            // could have continued.
            for (currentNode = NodeHasBoundary(startingNode, nodes, directions[i]) ? null : GetNeighbourAt(startingNode.Location, directions[i], nodes); 
                 count < 8 && currentNode != null && 
                 currentNode.levelPlateau == startingNode.levelPlateau && 
                 currentNode.Elevation == startingNode.Elevation && 
                 !NodeHasBoundary(currentNode, nodes, directions[i]) && 
                 !visitedNodes.Contains(currentNode); 
                 currentNode = GetNeighbourAt(currentNode.Location, directions[i], nodes)) {

                count ++;
                newlyVisitedNodes.Add(currentNode);
                endNode = currentNode;
            }

            // A run of one node is rejected and the next shuffled direction is tried. Example:
            // heading East from (0, 0) where (0, 1) to (0, 4) are open and (0, 5) has a wall on
            // its east edge gives count 4 and end node (0, 4).
            if (count > 1 && endNode != null) {
                visitedNodes.AddRange(newlyVisitedNodes);
                foreach (LevelNode node in newlyVisitedNodes) {
                    Debug.DrawLine(LevelHelper.NodeToVector3(node), LevelHelper.NodeToVector3(node) + 
                        Vector3.up * 0.3f, Color.Lerp(Color.red, Color.black, 0.3f), 1 * 60);
                }
                waypoints.Add(endNode);
                Debug.DrawLine(LevelHelper.NodeToVector3(endNode), LevelHelper.NodeToVector3(endNode) + 
                    Vector3.up * 0.5f, Color.red, 1 * 60);
				// The leg's direction is passed on as lastDirection; the return below means each
				// call adds at most one leg.
				if (waypoints.Count < 3) {
					ExtendPatrolPath(waypoints, endNode, nodes, visitedNodes, directions[i]);
				}
                return;
            }
        }
    }

    /// <summary>
    /// A move is blocked when this node's edge is not Empty, the neighbour is off the grid, the
    /// neighbour's facing edge is not Empty, or the elevations differ; both sides of the shared
    /// edge are checked because either node may hold the edge value.
    /// </summary>
    public static bool NodeHasBoundary(LevelNode node, LevelNode[,] nodes, LevelDirection direction) {
        if (node.GetNodeEdgeValue(direction) != LevelNodeEdgeValue.Empty) {
            return true;
        }

        // Eastmost node mustn't check out of bounds to the east!!
        LevelNode neighbor = LevelHelper.GetNeighbourAt(node.Location, direction, nodes);
        return neighbor == null || neighbor.GetNodeEdgeValue(LevelHelper.OppositeDirection(direction)) != LevelNodeEdgeValue.Empty || node.Elevation != neighbor.Elevation;
    }

    /// <summary>
    /// Variant of NodeHasBoundary in which a ladder of any size on either side of the shared edge
    /// makes it passable even across an elevation change, while other non-empty edges still block.
    /// </summary>
    public static bool NodeHasSpinjitzuBoundry(LevelNode node, LevelNode[,] nodes, LevelDirection direction) {
        if (node.GetNodeEdgeValue(direction) != LevelNodeEdgeValue.Empty && !node.HasLadderAnySize(direction)) {
            return true;
        }

        if (node.HasLadderAnySize(direction)) {
            return false;
        }

        LevelNode neighbor = LevelHelper.GetNeighbourAt(node.Location, direction, nodes);
        // Unlike NodeHasLadder, the neighbour's ladder counts here whichever node is lower.
        if (neighbor != null && neighbor.HasLadderAnySize(OppositeDirection(direction))) {
            return false;
        }

        return neighbor == null || neighbor.GetNodeEdgeValue(LevelHelper.OppositeDirection(direction)) != LevelNodeEdgeValue.Empty || node.Elevation != neighbor.Elevation;
    }

    public static bool NodeHasOpenDoor(LevelNode node, LevelNode[,] nodes, LevelDirection direction)
    {
        return NodeHasDoorWithState(node, nodes, direction, Door.DoorState.Open);
    }

    public static bool NodeHasClosedDoor(LevelNode node, LevelNode[,] nodes, LevelDirection direction)
    {
        return NodeHasDoorWithState(node, nodes, direction, Door.DoorState.Closed);
    }

    /// <summary>
    /// Looks for a Door under the edge object on this node's side, then on the neighbour's facing
    /// side; when the neighbour has a door edge with an object, that lookup replaces the first even
    /// if it finds no Door. True only if a Door was found and its State matches.
    /// </summary>
    public static bool NodeHasDoorWithState(LevelNode node, LevelNode[,] nodes, LevelDirection direction, Door.DoorState doorState)
    {
        Door door = null;
        if (Door.IsDoorEdgeValue((node.GetNodeEdgeValue(direction))))
        {
            GameObject doorObject = node.GetNodeEdgeObject(direction);
            door = doorObject == null ? door : doorObject.GetComponentInChildren<Door>();
        }

        // A neighbor's door must be on the edge opposite this node's edge
        LevelNode neighbor = LevelHelper.GetNeighbourAt(node.Location, direction, nodes);

        if (neighbor != null && Door.IsDoorEdgeValue(neighbor.GetNodeEdgeValue(OppositeDirection(direction))))
        {
            GameObject doorObject = neighbor.GetNodeEdgeObject(OppositeDirection(direction));
            door = doorObject == null ? door : doorObject.GetComponentInChildren<Door>();
        }

        return door != null && door.State == doorState;
    }

    /// <summary>
    /// True as soon as NodeHasBoundary reports a block in any of the four directions.
    /// </summary>
    public static bool NodeHasBoundaryAnyDirection(LevelNode node, LevelNode[,] nodes) {
        for (LevelDirection d = LevelDirection.North; d <= LevelDirection.West; d++) {
            if (NodeHasBoundary(node, nodes, d)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Looks only at this node's own edge value; the neighbour's facing edge is not consulted.
    /// </summary>
    public static bool NodeEdgeIsEmpty(LevelNode node, LevelNode[,] nodes, LevelDirection direction) {
        if (node.GetNodeEdgeValue(direction) != LevelNodeEdgeValue.Empty) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True only when all four of the node's own edges are Empty; false at the first one that is
    /// not.
    /// </summary>
    public static bool NodeEdgeIsEmptyAnyDirection(LevelNode node, LevelNode[,] nodes) {
        for (LevelDirection d = LevelDirection.North; d <= LevelDirection.West; d++) {
            if (!NodeEdgeIsEmpty(node, nodes, d)) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A ladder serves this edge if this node holds one facing the direction, or if the neighbour
    /// is lower and holds one on the facing edge, matching how LevelIsland puts ladders on the
    /// lower node's edge.
    /// </summary>
    public static bool NodeHasLadder(LevelNode node, LevelNode[,] nodes, LevelDirection direction) {

        if (node.HasLadderAnySize(direction)) {
            return true;
        }

        LevelNode neighbor = LevelHelper.GetNeighbourAt(node.Location, direction, nodes);
        if (neighbor != null && neighbor.Elevation < node.Elevation && neighbor.HasLadderAnySize(OppositeDirection(direction))) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True as soon as NodeHasLadder succeeds in any of the four directions.
    /// </summary>
    public static bool NodeHasLadderAnyDirection(LevelNode node, LevelNode[,] nodes) {
        for (LevelDirection d = LevelDirection.North; d <= LevelDirection.West; d++) {
            if (NodeHasLadder(node, nodes, d)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Unit vector in the XZ plane for an angle in radians measured from +x (East) toward +z
    /// (North): 0 gives (1, 0, 0) and pi/2 gives about (0, 0, 1).
    /// </summary>
    public static Vector3 VectorForAngle(float angle) {
        return new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
    }

	/// <summary>
	/// Highest elevation over every node of level.Nodes; max starts at 0, so a grid with no
	/// positive elevation reports 0.
	/// </summary>
	public static int GetMaxElevation(Level level)
	{
		int max = 0;
		LevelNode node;
		LevelNode[,] nodes = level.Nodes;
		for (int row = 0, rows = nodes.GetLength (0); row < rows; row++) {
			for (int col = 0, cols = nodes.GetLength (1); col < cols; col++) {
				node = nodes [row, col];
				if (node.Elevation > max) {
					max = node.Elevation;
				}
			}
		}
		return max;
	}

}
