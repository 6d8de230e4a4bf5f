/*
 * Models one cell of a row/column level grid: its elevation, type, chunk, path and patrol flags,
 * the object types and game objects placed on it, per-face mesh triangle indices, and a value plus
 * game object for each of its four edges. Edge data sits in two four-slot arrays shared by the
 * named North/South/East/West properties and the direction-indexed methods, so both views always
 * agree. Neighbour queries take the whole LevelNode[,] grid, indexed [row, col], and step through
 * GetNeighbour. Object types should go through AddObjectType and ClearObjectTypes so the chunk
 * database's per-type counters stay in step.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

public class LevelNode
{
    int chunkId; // The level chunk this node belongs to
    int row;
    int col;
    int elevation;
    LevelNodeType type;
    bool isPathNode = false;
    bool isAIPatrolNode = false;
    public bool isCheckedForIsland = false;
    public LevelPlateau levelPlateau = null;

    /// <summary>
    /// Triangle indices grouped by mesh face; SetTriangles appends to an existing face rather than
    /// replacing it.
    /// </summary>
    Dictionary<LevelNodeTriangleFace, int[]> triangles = new Dictionary<LevelNodeTriangleFace, int[]>();
    List<LevelNodeObjectType> objectTypes = new List<LevelNodeObjectType>();
    List<GameObject> objects = new List<GameObject>();
    /// <summary>
    /// Slots run North, South, East, West (0 to 3); methods that cast a LevelDirection to int rely
    /// on the enum mapping to these same indices, and the North-to-West loops rely on those four
    /// values being consecutive.
    /// </summary>
    LevelNodeEdgeValue[] edgeValues = new LevelNodeEdgeValue[4]; // The edge values on each side of this node
    GameObject[] edgeObjects = new GameObject[4]; // The game object for each edge

    public LevelNode(int elevation, int row, int col)
    {
        this.elevation = elevation;
        this.row = row;
        this.col = col;
    }

    public LevelNodeType Type
    {
        get { return type; }
        set
        {
            type = value;
        }
    }

    public int ChunkId
    {
        get { return chunkId; }
    }

    public int Elevation
    {
        get { return elevation; }
        set { elevation = value; }
    }

    public int Row
    {
        get { return row; }
    }

    public int Col
    {
        get { return col; }
    }

    public LevelPoint Location
    {
        get { return new LevelPoint(row, col); }
    }

    public bool IsPathNode
    {
        get { return isPathNode; }
    }

    public bool IsAIPatrolNode
    {
        get { return isAIPatrolNode; }
        set { isAIPatrolNode = value; }
    }

    /// <summary>
    /// Read-only wrapper over the live list: callers see later additions but cannot change it
    /// themselves.
    /// </summary>
    public ReadOnlyCollection<LevelNodeObjectType> ObjectTypes
    {
        get { return objectTypes.AsReadOnly(); }
    }

    public ReadOnlyCollection<GameObject> Objects
    {
        get { return objects.AsReadOnly(); }
    }

    public LevelNodeEdgeValue NorthEdgeValue
    {
        get { return edgeValues[0]; }
        set { edgeValues[0] = value; }
    }

    public LevelNodeEdgeValue SouthEdgeValue
    {
        get { return edgeValues[1]; }
        set { edgeValues[1] = value; }
    }

    public LevelNodeEdgeValue EastEdgeValue
    {
        get { return edgeValues[2]; }
        set { edgeValues[2] = value; }
    }

    public LevelNodeEdgeValue WestEdgeValue
    {
        get { return edgeValues[3]; }
        set { edgeValues[3] = value; }
    }

    public GameObject NorthEdgeObject
    {
        get { return edgeObjects[0]; }
        set { edgeObjects[0] = value; }
    }

    public GameObject SouthEdgeObject
    {
        get { return edgeObjects[1]; }
        set { edgeObjects[1] = value; }
    }

    public GameObject EastEdgeObject
    {
        get { return edgeObjects[2]; }
        set { edgeObjects[2] = value; }
    }

    public GameObject WestEdgeObject
    {
        get { return edgeObjects[3]; }
        set { edgeObjects[3] = value; }
    }

    /// <summary>
    /// Column-major index, unique within one grid: with 10 rows, the node at row 3, col 2 gives 3 +
    /// 10*2 = 23. The grid passed must be this node's own, since its row count sets the stride.
    /// </summary>
    public int GetCustomHashCode(LevelNode[,] nodes)
    {
        return row + (nodes.GetLength(0)*col);
    }

    /// <summary>
    /// True when any node LevelHelper.GetNeighbours returns for this cell has its patrol flag set;
    /// false when none is returned.
    /// </summary>
    public bool IsNeighbourToAIPatrolNode(LevelNode[,] nodes)
    {
        LevelNode[] neigbours = LevelHelper.GetNeighbours(new LevelPoint(row, col), nodes, true).ToArray();
        foreach (LevelNode neighbour in neigbours)
        {
            if (neighbour.isAIPatrolNode)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Ladders of both sizes, down drains and trees all count as climbable here.
    /// </summary>
    public bool HasLadderAnySize(LevelDirection edge)
    {
        if(edgeValues[(int)edge] == LevelNodeEdgeValue.Ladder ||
           edgeValues[(int)edge] == LevelNodeEdgeValue.DoubleLadder ||
           edgeValues[(int)edge] == LevelNodeEdgeValue.DownDrain ||
           edgeValues[(int)edge] == LevelNodeEdgeValue.Tree)
        {
            return true;
        }
        return false;
    }

    public bool HasLadderAnySizeAnyDirection()
    {
        for (LevelDirection direction = LevelDirection.North; direction <= LevelDirection.West; direction++)
        {
            if (HasLadderAnySize(direction))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Only the edge each neighbour shares with this node is checked: the north neighbour on its
    /// south edge, the east neighbour on its west edge, and so on. Neighbours missing at the grid
    /// border are skipped.
    /// </summary>
    public bool HasNeighbourLadderAnySize(LevelNode[,] nodes)
    {
        LevelNode north = GetNeighbour(nodes, LevelDirection.North);
        LevelNode south = GetNeighbour(nodes, LevelDirection.South);
        LevelNode east = GetNeighbour(nodes, LevelDirection.East);
        LevelNode west = GetNeighbour(nodes, LevelDirection.West);

        if (north != null && north.HasLadderAnySize(LevelDirection.South))
            return true;
        if (south != null && south.HasLadderAnySize(LevelDirection.North))
            return true;
        if (east != null && east.HasLadderAnySize(LevelDirection.West))
            return true;
        if (west != null && west.HasLadderAnySize(LevelDirection.East))
            return true;
        return false;
    }

    /// <summary>
    /// Returns the neighbour only if its facing edge is climbable, e.g. for North the node at row+1
    /// needs one on its South edge; otherwise, or at the border, returns null.
    /// </summary>
    public LevelNode GetNeighbourLadderNode(LevelNode[,] nodes, LevelDirection direction)
    {
        LevelNode neighbour = GetNeighbour(nodes, direction);
        if(neighbour == null)
            return null;

        switch(direction)
        {
            case LevelDirection.North:
                if (neighbour.HasLadderAnySize(LevelDirection.South))
                    return neighbour;
                break;
            case LevelDirection.South:
                if (neighbour.HasLadderAnySize(LevelDirection.North))
                    return neighbour;
                break;
            case LevelDirection.East:
                if (neighbour.HasLadderAnySize(LevelDirection.West))
                    return neighbour;
                break;
            case LevelDirection.West:
                if (neighbour.HasLadderAnySize(LevelDirection.East))
                    return neighbour;
                break;
        }
        return null;
    }

    public bool HasWallAnyType(LevelDirection edge)
    {
        if(edgeValues[(int)edge] == LevelNodeEdgeValue.Wall ||
           edgeValues[(int)edge] == LevelNodeEdgeValue.AltWall ||
           edgeValues[(int)edge] == LevelNodeEdgeValue.WallWithHidingSpot)
        {
            return true;
        }
        return false;
    }

    public bool HasWallAnyTypeAnyDirection()
    {
        for (LevelDirection direction = LevelDirection.North; direction <= LevelDirection.West; direction++)
        {
            if (HasWallAnyType(direction))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike the ladder check, every edge of each neighbour counts, so a wall on a neighbour's far
    /// side also returns true.
    /// </summary>
    public bool HasNeighbourWithWallAnyTypeAnyDirection(LevelNode[,] nodes)
    {
        for (LevelDirection direction = LevelDirection.North; direction <= LevelDirection.West; direction++)
        {
            LevelNode neighbour = GetNeighbour(nodes, direction);

            if (neighbour != null && neighbour.HasWallAnyTypeAnyDirection())
                return true;
        }
        return false;
    }

    public bool HasDoorAnyType(LevelDirection edge)
    {
        if (Door.IsDoorEdgeValue(edgeValues[(int)edge]))
            return true;
        return false;
    }

    public bool HasKeyDoor(LevelDirection edge)
    {
        if(edgeValues[(int)edge] == LevelNodeEdgeValue.AltKeyDoor || edgeValues[(int)edge] == LevelNodeEdgeValue.KeyDoor)
        {
            return true;
        }
        return false;
    }

    public void SetChunkId(int chunkId)
    {
        this.chunkId = chunkId;
    }

    public void ResetChunkId()
    {
        chunkId = 0;
    }

    /// <summary>
    /// A null direction is ignored here and in SetNodeEdgeObject; the matching getters return Empty
    /// or null for it.
    /// </summary>
    public void SetNodeEdgeValue(LevelDirection? direction, LevelNodeEdgeValue value)
    {
        if (direction == null) return;
        edgeValues[(int)direction] = value;
    }

    public LevelNodeEdgeValue GetNodeEdgeValue(LevelDirection? direction)
    {
        if (direction == null) return LevelNodeEdgeValue.Empty;
            return edgeValues[(int)direction];
    }

    public void SetNodeEdgeObject(LevelDirection? direction, GameObject value)
    {
        if (direction == null) return;
        edgeObjects[(int)direction] = value;
    }

    public GameObject GetNodeEdgeObject(LevelDirection? direction)
    {
        if (direction == null) return null;
        return edgeObjects[(int)direction];
    }

    /// <summary>
    /// With indices already stored, a new array of old followed by new replaces them: 6 stored plus
    /// 3 given leaves 9, old first. On first use the given array itself is stored, so later changes
    /// by the caller show here.
    /// </summary>
    public void SetTriangles(LevelNodeTriangleFace face, int[] triangles)
    {
        if(this.triangles.ContainsKey(face))
        {
            int[] tempTris = this.triangles[face];
            this.triangles[face] = new int[tempTris.Length + triangles.Length];
            tempTris.CopyTo(this.triangles[face], 0);
            triangles.CopyTo(this.triangles[face], tempTris.Length);
        }
        else
            this.triangles.Add(face, triangles);
    }

    /// <summary>
    /// A missing face yields a fresh empty array; a present one yields the stored array itself, so
    /// writing into it changes this node.
    /// </summary>
    public int[] GetTriangles(LevelNodeTriangleFace face)
    {
        if(triangles.ContainsKey(face) == false)
        {
            return new int[0];
        }
        return triangles[face];
    }

    /// <summary>
    /// Counts over all four edges; this and GetNumEmptyEdgeNodes always sum to 4.
    /// </summary>
    public int GetNumFilledEdgeNodes()
    {
        int count = 0;
        for (int i = 0; i < edgeValues.Length; i++)
        {
            if (GetNodeEdgeValue((LevelDirection)i) != LevelNodeEdgeValue.Empty)
                count++;
        }
        return count;
    }

    public int GetNumEmptyEdgeNodes()
    {
        int count = 0;
        for (int i = 0; i < edgeValues.Length; i++)
        {
            if (GetNodeEdgeValue((LevelDirection)i) == LevelNodeEdgeValue.Empty)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Zero elevation or a None type only warns and the type is still added. A duplicate logs an
    /// error and returns before the counter is touched, so each type counts at most once per node;
    /// a new type starts its counter at 1.
    /// </summary>
    public void AddObjectType(LevelNodeObjectType obj, LevelChunkDB chunkDB)
    {
        if(elevation == 0)
            Debug.LogWarning("Adding object '" + obj + "' to a LevelNode that is of elevation zero");

        if(type == LevelNodeType.None)
            Debug.LogWarning("Adding object '" + obj + "' to a LevelNode that is of type 'None'!");

        if(objectTypes.Contains(obj))
        {
            Debug.LogError("Object '" + obj + "' already in LevelNode objects. Can't add same object twice!");
            return;
        }

        objectTypes.Add(obj);

        if (chunkDB.objectTypeCounter.ContainsKey(obj))
            chunkDB.objectTypeCounter[obj]++;
        else
            chunkDB.objectTypeCounter.Add(obj, 1);
    }

    public void AddObject(GameObject go)
    {
        objects.Add(go);
    }

    /// <summary>
    /// Decrements the chunk counter once per stored type, mirroring AddObjectType, then empties the
    /// list. GameObjects added by AddObject stay.
    /// </summary>
    public void ClearObjectTypes(LevelChunkDB chunkDB)
    {
        foreach (LevelNodeObjectType obj in objectTypes)
        {
            if (chunkDB.objectTypeCounter.ContainsKey(obj))
                chunkDB.objectTypeCounter[obj]--;
        }
        objectTypes.Clear();
    }

    /// <summary>
    /// North is row+1, South row-1, East col+1, West col-1. At the matching grid border, or for any
    /// other direction value, returns null.
    /// </summary>
    public LevelNode GetNeighbour(LevelNode[,] nodes, LevelDirection direction)
    {
        if(direction == LevelDirection.North)
        {
            if (row == nodes.GetLength(0) - 1)
                return null;
            return nodes[row + 1, col];
        }
        else if (direction == LevelDirection.South)
        {
            if (row == 0)
                return null;
            return nodes[row - 1, col];
        }
        else if (direction == LevelDirection.East)
        {
            if (col == nodes.GetLength(1) - 1)
                return null;
            return nodes[row, col + 1];
        }
        else if (direction == LevelDirection.West)
        {
            if (col == 0)
                return null;
            return nodes[row, col - 1];
        }
        return null;
    }

    public Vector3 NodeToVector3()
    {
        return LevelHelper.NodeToVector3(this);
    }

    /// <summary>
    /// The path flag can only be set; nothing here clears it.
    /// </summary>
    public void MakePathNode()
    {
        isPathNode = true;
    }

    public override string ToString()
    {
        return "row: " + row + ", col: " + col;
    }
}
