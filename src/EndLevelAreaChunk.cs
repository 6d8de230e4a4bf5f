/// <summary>
/// Represents a gate or doorway through which a player can market their entry into the end level, and also a discrete 'room' that has a single monster minion to fill the space.
/// </summary>
public class EndLevelAreaChunk : LevelChunk
{
    private LevelPoint center;
    private LevelPoint extent;

    public EndLevelAreaChunk(int maxRows, int maxCols) : base(maxRows, maxCols)
    {
    }

    public override LevelNodeType NodeType
    {
        get
        {
            return LevelNodeType.EndBossArea;
        }
    }

    public override LevelChunkType ChunkType
    {
        get
        {
            return LevelChunkType.EndLevelArea;
        }
    }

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

    /// <summary>
    /// Same four-Int32 layout as the ellipse room: center row and col, then extent row and col. The
    /// reads below have to keep this order.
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
    /// Places nothing, so the perimeter of this area gets no bushes, unlike the ellipse room and
    /// side-quest chunks.
    /// </summary>
    public override void SetupGameplay(LevelEngine engine)
    {
    }
}
