using UnityEngine;

/// <summary>
/// A RectangleRoom is an area that is designed to be a core environemnt to a certain paced multi-row gameplay core area, and it is typically going to have a fairly large amount of monsters inside of it.
/// This Rectangle Chunk holder (helper) keeps track of it's center, its size, and it's wall dimensions/min/max values for easy location and collision comparisons with the player and AI.
/// </summary>
public class RectangleRoomChunk : LevelChunk
{
    private LevelPoint center;
    private LevelPoint extent; // extent will keep track of the size, while statring at the origin node, by (row, col)
    private LevelPoint wallMin; // min value of the wall dimensions
    private LevelPoint wallMax; // max value of the wall dimensions

    public RectangleRoomChunk(int maxRows, int maxCols) : base(maxRows, maxCols)
    {
    }

    public override LevelNodeType NodeType
    {
        get
        {
            return LevelNodeType.Room;
        }
    }

    public override LevelChunkType ChunkType
    {
        get
        {
            return LevelChunkType.RectangleRoom;
        }
    }

    /// <summary>
    /// The core 'middle' of the room, this should always be at least 1 node away from the nearest wall node, because all rooms will have at least a solid 1 node border wrapping them.
    /// </summary>
    public LevelPoint Center
    {
        get
        {
            return center;
        }
        set
        {
            center = value;
        }
    }

    public LevelPoint Extent
    {
        get
        {
            return extent;
        }
        set
        {
            extent = value;
        }
    }

    public LevelPoint WallMin
    {
        get
        {
            return wallMin;
        }
    }

    public LevelPoint WallMax
    {
        get
        {
            return wallMax;
        }
    }

    /// <summary>
    /// Saves only center and extent, as four Int32 values in row-then-col order. The wall bounds
    /// are not part of the saved data. The reads below must keep this order.
    /// </summary>
    public override void OnSerializeSpecialized(ref BytePacker bp)
    {
        bp.Write(Center.row);
        bp.Write(Center.col);
        bp.Write(extent.row);
        bp.Write(extent.col);
    }

    public override void OnDeserializeSpecialized(ref BytePacker bp)
    {
        center.row = bp.ReadInt32();
        center.col = bp.ReadInt32();
        extent.row = bp.ReadInt32();
        extent.col = bp.ReadInt32();
    }

    /// <summary>
    /// Sets the edge on the given side of this node only. The facing edge of the neighbouring node
    /// is not changed here, so a wall seen from both sides needs both edges set.
    /// </summary>
    public void SetWallPiece(LevelNode node, LevelDirection dir)
    {
        node.SetNodeEdgeValue(dir, LevelNodeEdgeValue.Wall);
    }
    
    /// <summary>
    /// Adds no bushes, unlike EllipseRoomChunk, which places them along its perimeter.
    /// </summary>
    public override void SetupGameplay(LevelEngine engine)
    {
    }

    public override void SetupAI(LevelEngine engine)
    {
    }
}
