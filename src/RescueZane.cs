/*
 * Chooses a plateau rect for the friendly Zane agent and places him in Setup. CalcRectScore only
 * scores rects starting at column 26 or later, weighting end-area chunk and object density by 50
 * and adding 500 when the rect contains the EndFlag node, which it records in endFlagNode. Setup
 * depends on that record: with it Zane goes at row - 1, col - 3 from the flag, otherwise near the
 * middle of the rect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RescueZane : GameplayPattern {

    public override GameplayPatternType PatternType { get { return GameplayPatternType.RescueZane; } }

    /// <summary>
    /// Filled by CalcRectScore and never reset, so Setup sees the last end flag any scoring call
    /// found, even for a different rect.
    /// </summary>
    LevelNode endFlagNode;

    public override int CalcRectScore(LevelPlateauRect rect, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects, List<LevelNode> houseNode, Level level, bool isEndLevel)
    {
        int score = 0;

        if (rect.min.col >= 26)
        {
            score += CalcIsChunkTypeScore(level, rect, LevelChunkType.EndLevelArea, 50f);
            score += CalcRectObjectDensityScore(level, rect, 50f);
            foreach (LevelNode item in rect.nodes)
            {
                if (item.ObjectTypes.Contains(LevelNodeObjectType.EndFlag))
                {
                    score += 500;
                    endFlagNode = item;
                    break;
                }
            }
        }

        return score;
    }

    public override int Setup(LevelPlateauRect rect, Level level)
    {
        if (endFlagNode != null)
        {
            LevelNode lvlNode = level.Nodes[endFlagNode.Row - 1, endFlagNode.Col - 3];
            // A node that already holds an object is cleared, with an error logged, before Zane is
            // placed on it.
            if (lvlNode.ObjectTypes.Count > 0)
            {
                Debug.LogError("LevelNode found for Zane contains another object of type: " + lvlNode.ObjectTypes[0] + ". This object will now be deleted!");
                lvlNode.ClearObjectTypes(level.ChunkDB);

            }

            lvlNode.AddObjectType(LevelNodeObjectType.ZaneFriend, level.ChunkDB);

            int index = level.ChunkDB.RegisterAIAgent(AIAgentType.ZaneFriend, lvlNode, level.Nodes, AIPathMode.PingPong);
        }
        else
        {
            // rect.min plus half of the extent rect.max - rect.min: min (2, 26) and max (6, 34)
            // give row 4, column 30.
            LevelPoint center = (rect.max - rect.min);
            int placementRow = rect.min.row + (center.row / 2);
            int placementCol = rect.min.col + (center.col / 2);

            LevelNode RandomPlacementNode = level.Nodes[placementRow, placementCol];

            // Shifts left while occupied; the loop can end one column left of rect.min.col, and an
            // occupied result is cleared below.
            while (RandomPlacementNode.ObjectTypes.Count > 0 && placementCol >= rect.min.col)
            {
                placementCol--;
                RandomPlacementNode = level.Nodes[placementRow, placementCol];
            }

            if (RandomPlacementNode.ObjectTypes.Count > 0)
            {
                Debug.LogError("LevelNode found for Zane contains another object of type: " + RandomPlacementNode.ObjectTypes[0] + ". This object will now be deleted!");
                RandomPlacementNode.ClearObjectTypes(level.ChunkDB);

            }

            RandomPlacementNode.AddObjectType(LevelNodeObjectType.ZaneFriend, level.ChunkDB);

            int index = level.ChunkDB.RegisterAIAgent(AIAgentType.ZaneFriend, RandomPlacementNode, level.Nodes, AIPathMode.PingPong);
        }

        // Returns 0 on either path.
        return 0;
    }

}
