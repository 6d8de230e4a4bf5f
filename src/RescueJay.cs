/*
 * Chooses a plateau rect for the friendly Jay agent and places him in Setup. CalcRectScore only
 * scores rects starting at column 26 or later, weighting end-area chunk and object density by 50
 * and adding 500 when the rect contains the EndFlag node, which it keeps in endFlagNode. Setup
 * relies on that: with a stored flag Jay goes at row - 1, col - 3 from it, otherwise near the
 * middle of the rect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RescueJay : GameplayPattern {

    public override GameplayPatternType PatternType { get { return GameplayPatternType.RescueJay; } }

    /// <summary>
    /// Set by CalcRectScore and never reset, so Setup uses the last end flag any scoring call
    /// found, whichever rect it is passed.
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
            // If the target node already holds an object, it is cleared with an error logged, then
            // Jay is added.
            if (lvlNode.ObjectTypes.Count > 0)
            {
                Debug.LogError("LevelNode found for Jay contains another object of type: " + lvlNode.ObjectTypes[0] + ". This object will now be deleted!");
                lvlNode.ClearObjectTypes(level.ChunkDB);

            }

            lvlNode.AddObjectType(LevelNodeObjectType.JayFriend, level.ChunkDB);

            int index = level.ChunkDB.RegisterAIAgent(AIAgentType.JayFriend, lvlNode, level.Nodes, AIPathMode.PingPong);
        }
        else
        {
            // Half the rect's extent added to its min gives the start: min (2, 26) and max (6, 34)
            // give row 4, column 30.
            LevelPoint center = (rect.max - rect.min);
            int placementRow = rect.min.row + (center.row / 2);
            int placementCol = rect.min.col + (center.col / 2);

            LevelNode RandomPlacementNode = level.Nodes[placementRow, placementCol];

            // Steps left while the node is occupied; the loop can finish one column left of
            // rect.min.col, and a still-occupied node is cleared below.
            while (RandomPlacementNode.ObjectTypes.Count > 0 && placementCol >= rect.min.col)
            {
                placementCol--;
                RandomPlacementNode = level.Nodes[placementRow, placementCol];
            }

            if (RandomPlacementNode.ObjectTypes.Count > 0)
            {
                Debug.LogError("LevelNode found for Jay contains another object of type: " + RandomPlacementNode.ObjectTypes[0] + ". This object will now be deleted!");
                RandomPlacementNode.ClearObjectTypes(level.ChunkDB);

            }

            RandomPlacementNode.AddObjectType(LevelNodeObjectType.JayFriend, level.ChunkDB);

            int index = level.ChunkDB.RegisterAIAgent(AIAgentType.JayFriend, RandomPlacementNode, level.Nodes, AIPathMode.PingPong);
        }

        // Returns 0 on both paths.
        return 0;
    }

}
