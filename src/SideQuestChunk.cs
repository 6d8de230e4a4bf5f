using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This chunk represents a series of paths that lead to a single "dead end" in the map, represented by castles. These castles are somewhat intigratable so that the player can get inside of them, and they can hold many monsters in them.
/// The player can travel along castle border perimeters and even learn about things in the castle, but cannot actually enter them because the main game never directs the player inside of them.
/// </summary>
public class SideQuestChunk : LevelChunk
{
    private LevelPathGenerator path;

    public SideQuestChunk(int maxRows, int maxCols) : base(maxRows, maxCols)
    {
    }

    public override LevelNodeType NodeType
    {
        get
        {
            return LevelNodeType.SideQuest;
        }
    }

    public override LevelChunkType ChunkType
    {
        get
        {
            return LevelChunkType.SideQuest;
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
        // Same layout as MainPathChunk: an Int32 count, then four floats per segment. The reads
        // below rely on C# evaluating arguments left to right.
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
        // Replaces any earlier path. A count of zero leaves it empty.
        Path = new LevelPathGenerator();
        int numSegments = bp.ReadInt32();

        for (int i = 0; i < numSegments; ++i)
        {
            LevelPathSegment segment = new LevelPathSegment(new Vector2(bp.ReadSingle(), bp.ReadSingle()), new Vector2(bp.ReadSingle(), bp.ReadSingle()));
            Path.Segments.Add(segment);
        }
    }

    public override void SetupGameplay(LevelEngine engine)
    {
        // This local holds only perimeter nodes, so the ladder test below is given the full
        // engine.Nodes grid instead.
        List<LevelNode> nodes = GetPerimeterNodes();
        
        foreach (var node in nodes)
        {
            // Random.value is drawn first for every perimeter node, even ones rejected later, so
            // each node has an 18% chance before filtering. For example, 20 perimeter nodes give
            // about 3.6 bushes before the occupancy and ladder checks. Nothing spaces them apart,
            // so neighbouring nodes can both get one.
            if (UnityEngine.Random.value < 0.18f // 18% chance of bushes existing on the perimeter of a side quest chunk (castles, mostly)
                && node.ObjectTypes.Count <= 0 // we must have NO objects in this room node
                && !LevelHelper.NodeHasLadderAnyDirection(node, engine.Nodes)) // if any edge on this node has a ladder, then we won't spawn a bush here
            {
                node.AddObjectType(LevelNodeObjectType.Bush, engine.ChunkDB);
            }
        }
    }
}
