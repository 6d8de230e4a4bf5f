/*
 * Scores plateau rects near the level's end for a boss pattern, and in Setup places the Venomari
 * boss on a looping square patrol around the end flag. CalcRectScore only rewards rects at least 3
 * by 3 whose left column lies in the last 10 columns, adding usage and end-area chunk scores.
 * Setup ignores its rect and takes the first EndFlag node from a row-major scan of the grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class VenomariBoss : GameplayPattern
{
    public override GameplayPatternType PatternType { get { return GameplayPatternType.VenomariBoss; } }

    /// <summary>
    /// With 40 columns, GetLength(1) - 11 is 29, so only rects starting at column 30 or later can
    /// score above 0.
    /// </summary>
    public override int CalcRectScore(LevelPlateauRect rect, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects, List<LevelNode> houseNode, Level level, bool isEndLevel)
    {
        int score = 0;

        if (rect.width >= 3 && rect.height >= 3)
        {
            if (rect.min.col > level.Nodes.GetLength(1) - 11)
            {
                score += CalcUsageScore(rect, usedRects);
                score += CalcIsChunkTypeScore(level, rect, LevelChunkType.EndLevelArea, 200f);
            }
        }

        return score;
    }

    public override int Setup(LevelPlateauRect rect, Level level)
    {
        LevelNode endFlagNode = null;
        foreach (LevelNode item in level.Nodes)
        {
            if (item.ObjectTypes.Contains(LevelNodeObjectType.EndFlag))
            {
                endFlagNode = item;
                break;
            }
        }

        if (endFlagNode != null)
        {
            // The waypoints are the corners of a square 6 nodes wide centred on the flag, so the
            // flag needs at least 3 nodes of room to every edge. The boss starts on way0's node
            // and, in Cycle mode, follows the corners in registration order.
            AIWaypoint way0 = new AIWaypoint(level.Nodes[endFlagNode.Row + 3, endFlagNode.Col - 3], 0f);
            AIWaypoint way1 = new AIWaypoint(level.Nodes[endFlagNode.Row + 3, endFlagNode.Col + 3], 0f);
            AIWaypoint way2 = new AIWaypoint(level.Nodes[endFlagNode.Row - 3, endFlagNode.Col + 3], 0f);
            AIWaypoint way3 = new AIWaypoint(level.Nodes[endFlagNode.Row - 3, endFlagNode.Col - 3], 0f);

            level.Nodes[endFlagNode.Row + 3, endFlagNode.Col - 3].AddObjectType(LevelNodeObjectType.VenomariBossEnemy, level.ChunkDB);
            int venomariIndex = level.ChunkDB.RegisterAIAgent(AIAgentType.VenomariBossEnemy, level.Nodes[endFlagNode.Row + 3, endFlagNode.Col - 3], level.Nodes, AIPathMode.Cycle);
            level.ChunkDB.RegisterAIPathWaypoint(venomariIndex, way0, level.Nodes);
            level.ChunkDB.RegisterAIPathWaypoint(venomariIndex, way1, level.Nodes);
            level.ChunkDB.RegisterAIPathWaypoint(venomariIndex, way2, level.Nodes);
            level.ChunkDB.RegisterAIPathWaypoint(venomariIndex, way3, level.Nodes);
        }

        // Returns 20 even when no end flag was found and nothing was placed.
        return 20;
    }
}
