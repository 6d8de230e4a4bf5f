/// <summary>
/// A main path chunk has a series of semi-adjacent rooms of recognizable shape that spawn larger monster types. This chunk type will lead to 1 - 3 rooms, typically a mid and end room.
/// </summary>
public class MainPathChunk : LevelChunk
{
    private LevelPathGenerator path;

    public MainPathChunk(int maxRows, int maxCols) : base(maxRows, maxCols)
    {
    }

    public override LevelNodeType NodeType
    {
        get
        {
            return LevelNodeType.MainPath;
        }
    }

    public override LevelChunkType ChunkType
    {
        get
        {
            return LevelChunkType.MainPath;
        }
    }

    /// <summary>
    /// This tells the level generator exactly how the main gameplay path is generated, so nodes can be cleared correctly for AI eyeball navigation.
    /// </summary>
    public LevelPathGenerator Path
    {
        get
        {
            return path;
        }
        set
        {
            path = value;
        }
    }

    public override void OnSerializeSpecialized(ref BytePacker bp)
    {
        // Writes an Int32 segment count, then four floats per segment (from.x, from.y, to.x,
        // to.y). Path must be set before saving, or this throws NullReferenceException.
        bp.Write(Path.Segments.Count);

        foreach (var segment in Path.Segments)
        {
            bp.Write(segment.from.x);
            bp.Write(segment.from.y);
            bp.Write(segment.to.x);
            bp.Write(segment.to.y);
        }
    }

    public override void OnDeserializeSpecialized(ref BytePacker bp)
    {
        // Replaces any existing path, so loading never appends to old segments.
        Path = new LevelPathGenerator();
        int numSegments = bp.ReadInt32();

        for (int i = 0; i < numSegments; ++i)
        {
            // C# evaluates arguments left to right, so the four reads land in the order they were
            // written.
            LevelPathSegment segment = new LevelPathSegment(new UnityEngine.Vector2(bp.ReadSingle(), bp.ReadSingle()), new UnityEngine.Vector2(bp.ReadSingle(), bp.ReadSingle()));
            Path.Segments.Add(segment);
        }
    }

    public override void SetupGameplay(LevelEngine engine)
    {
    }
}
