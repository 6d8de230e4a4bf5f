/// <summary>
/// This chunk represents a secret or prop house or entertainment complex (like a McDonald's or diner, or just a room with a TV in it). The player will not trigger a level fail state just for being in this room.
/// This chunk will also hold the player in, unless they find a different, non-level ending way out besides walking through the entrance including destroying the exit or something.
/// </summary>
public class HouseChunk : LevelChunk
{
    public HouseChunk(int maxRows, int maxCols) : base(maxRows, maxCols)
    {
    }

    public override LevelChunkType ChunkType
    {
        get
        {
            return LevelChunkType.House;
        }
    }

    public override LevelNodeType NodeType
    {
        get
        {
            return LevelNodeType.House;
        }
    }

    /// <summary>
    /// No chunk-specific data is saved, so the read side consumes nothing. A new field needs a
    /// matching write and read.
    /// </summary>
    public override void OnSerializeSpecialized(ref BytePacker bp)
    {
    }

    public override void OnDeserializeSpecialized(ref BytePacker bp)
    {
    }

    /// <summary>
    /// Adds no objects to the house nodes.
    /// </summary>
    public override void SetupGameplay(LevelEngine engine)
    {
    }

    public override void SetupAI(LevelEngine engine)
    {
    }
}
