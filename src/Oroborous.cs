/*
 * Scores plateau rects for a boss pattern near the level's end, and in Setup places a snake boss
 * that loops around the end flag. CalcRectScore only rewards rects at least 3 by 3 whose left
 * column lies within the last 10 columns, adding usage and weighted end-area chunk scores. Setup
 * ignores its rect and finds the first EndFlag node in a row-major scan of the grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Oroborous : GameplayPattern
{
    public override GameplayPatternType PatternType { get { return GameplayPatternType.Oroborous; } }

    /// <summary>
    /// With 40 columns, GetLength(1) - 11 is 29, so only rects starting at column 30 or later
    /// score; any other rect scores 0.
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
            // The four waypoints are the corners of a square 6 nodes wide centred on the flag, so
            // the flag must sit at least 3 nodes from every grid edge. The boss starts on way0's
            // node and, in Cycle mode, visits the corners in the order they are registered.
            AIWaypoint way0 = new AIWaypoint(level.Nodes[endFlagNode.Row+3, endFlagNode.Col-3], 0f);
            AIWaypoint way1 = new AIWaypoint(level.Nodes[endFlagNode.Row+3, endFlagNode.Col+3], 0f);
            AIWaypoint way2 = new AIWaypoint(level.Nodes[endFlagNode.Row-3, endFlagNode.Col+3], 0f);
            AIWaypoint way3 = new AIWaypoint(level.Nodes[endFlagNode.Row-3, endFlagNode.Col-3], 0f);

            level.Nodes[endFlagNode.Row + 3, endFlagNode.Col - 3].AddObjectType(LevelNodeObjectType.SnakeBossEnemy, level.ChunkDB);
            int snakeIndex = level.ChunkDB.RegisterAIAgent(AIAgentType.SnakeBossEnemy, level.Nodes[endFlagNode.Row + 3, endFlagNode.Col - 3], level.Nodes, AIPathMode.Cycle);
            level.ChunkDB.RegisterAIPathWaypoint(snakeIndex, way0, level.Nodes);
            level.ChunkDB.RegisterAIPathWaypoint(snakeIndex, way1, level.Nodes);
            level.ChunkDB.RegisterAIPathWaypoint(snakeIndex, way2, level.Nodes);
            level.ChunkDB.RegisterAIPathWaypoint(snakeIndex, way3, level.Nodes);
        }

        // Returns 20 whether or not an end flag was found.
        return 20;
    }
}
