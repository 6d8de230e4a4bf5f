/*
 * Scores late, end-area rects like the boss patterns and, in Setup, marks a cave entrance four
 * columns left of the first EndFlag node found in a row-major scan of the grid; the rect passed to
 * Setup is not used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class SamuraiXCave : GameplayPattern
{
    public override GameplayPatternType PatternType { get { return GameplayPatternType.SamuraiXCave; } }

    /// <summary>
    /// Only rects at least 3 by 3 that start within the last 10 columns score, from usage plus an
    /// end-area chunk score weighted 200.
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
        // Needs an end flag present at column 4 or higher.
        LevelNode caveEntranceNode = level.Nodes[endFlagNode.Row, endFlagNode.Col - 4];
        caveEntranceNode.AddObjectType(LevelNodeObjectType.CaveEntrance, level.ChunkDB);
        return 0;
    }
}
