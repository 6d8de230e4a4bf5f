/*
 * Chooses a plateau rect for the friendly Cole agent and places him in Setup. CalcRectScore only
 * scores rects starting at column 26 or later, weighting end-area chunk and object density by 50
 * and adding 500 when the rect holds the EndFlag node, which it stores in endFlagNode. Setup
 * depends on that: with a stored flag Cole goes at row - 1, col - 3 from it, otherwise near the
 * rect's middle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RescueCole : GameplayPattern {

    public override GameplayPatternType PatternType { get { return GameplayPatternType.RescueCole; } }

    /// <summary>
    /// Never reset, so it keeps the last end flag any scoring call found, even if Setup later
    /// receives a different rect.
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
            // An occupied target is cleared, with an error logged, before Cole is added, so
            // whatever was there is lost.
            if (lvlNode.ObjectTypes.Count > 0)
            {
                Debug.LogError("LevelNode found for Cole contains another object of type: " + lvlNode.ObjectTypes[0] + ". This object will now be deleted!");
                lvlNode.ClearObjectTypes(level.ChunkDB);
                
            }

            lvlNode.AddObjectType(LevelNodeObjectType.ColeFriend, level.ChunkDB);

            int index = level.ChunkDB.RegisterAIAgent(AIAgentType.ColeFriend, lvlNode, level.Nodes, AIPathMode.PingPong);

        }
        else
        {
            // rect.max - rect.min is the rect's extent, and half of it is added to min. For min
            // (2, 26) and max (6, 34) the start is row 4, column 30.
            LevelPoint center = (rect.max - rect.min);
            int placementRow = rect.min.row + (center.row / 2);
            int placementCol = rect.min.col + (center.col / 2);

            LevelNode RandomPlacementNode = level.Nodes[placementRow, placementCol];

            // Walks left while the node is occupied; it can end one column left of rect.min.col,
            // and anything still on that node is cleared below.
            while (RandomPlacementNode.ObjectTypes.Count > 0 && placementCol >= rect.min.col)
            {
                placementCol--;
                RandomPlacementNode = level.Nodes[placementRow, placementCol];
            }

            if (RandomPlacementNode.ObjectTypes.Count > 0)
            {
                Debug.LogError("LevelNode found for Cole contains another object of type: " + RandomPlacementNode.ObjectTypes[0] + ". This object will now be deleted!");
                RandomPlacementNode.ClearObjectTypes(level.ChunkDB);

            }

            RandomPlacementNode.AddObjectType(LevelNodeObjectType.ColeFriend, level.ChunkDB);

            int index = level.ChunkDB.RegisterAIAgent(AIAgentType.ColeFriend, RandomPlacementNode, level.Nodes, AIPathMode.PingPong);
        }

        // Contributes 0 whichever branch placed Cole.
        return 0;
    }

}
