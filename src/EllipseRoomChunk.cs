using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a small item room(s) that are designed to be elliptical in shape with only one exit, this will have collectible items in it for the player. These rooms will keep hidden enemies inside, but also may have a single mini boss in certain cases.
/// </summary>
public class EllipseRoomChunk : LevelChunk
{
    private LevelPoint center;
    private LevelPoint extent;

    public EllipseRoomChunk(int maxRows, int maxCols) : base(maxRows, maxCols)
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
            return LevelChunkType.EllipseRoom;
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
    /// Writes four Int32 values: center row, center col, extent row, extent col.
    /// OnDeserializeSpecialized reads them back in this same order, so both methods must change
    /// together.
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

    public override void SetupGameplay(LevelEngine engine)
    {
        List<LevelNode> perimeterNodes = GetPerimeterNodes();
        // Counts every perimeter node, whether or not it gets a bush, so only list positions 0, 3,
        // 6 and so on are candidates. For example, 12 perimeter nodes give 4 candidates and about
        // 3.6 bushes before the other checks.
        int accumulator = 0;
        foreach (var node in perimeterNodes)
        {
            // The modulo test comes first, so && skips Random.value on the other nodes and a
            // random draw is used only per candidate.
            if (accumulator % 3 == 0 && UnityEngine.Random.value < 0.9f // 90% chance of this node being a bush, and we are on the exact divided by three value for the accumulator (meaning we will place this a little less often than 33% of the time)
                && node.ObjectTypes.Count == 0 // we must have NO objects in this room node
                && !node.IsAIPatrolNode // do NOT spawn a bush on top of an exit/entrance node
                && !LevelHelper.NodeHasLadderAnyDirection(node, nodes)) // if any edge on this node has a ladder, then we won't spawn a bush here
            {
                node.AddObjectType(LevelNodeObjectType.Bush, engine.ChunkDB);
            }
            accumulator++;
        }
    }

    public override void SetupAI(LevelEngine engine)
    {
    }
}
