/*
 * Chooses a plateau rect for the friendly Kai agent and places him in Setup, logging which path it
 * took. CalcRectScore only scores rects starting at column 26 or later, weighting end-area chunk
 * and object density by 50 and adding 500 when the rect contains the EndFlag node, which it saves
 * in endFlagNode. Setup uses that saved node when present, putting Kai at row - 1, col - 3 from
 * the flag; without it Kai goes near the rect's middle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RescueKai : GameplayPattern {

    public override GameplayPatternType PatternType { get { return GameplayPatternType.RescueKai; } }

    /// <summary>
    /// Written only by CalcRectScore and never cleared, so it holds the last end flag found by any
    /// scoring call, not necessarily one inside the rect given to Setup.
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
            Debug.Log("EndFlagNode is found");
            LevelNode lvlNode = level.Nodes[endFlagNode.Row - 1, endFlagNode.Col - 3];
            // Whatever already occupies the target node is cleared, with an error logged, before
            // Kai is added.
            if (lvlNode.ObjectTypes.Count > 0)
            {
                Debug.LogError("LevelNode found for Kai contains another object of type: " + lvlNode.ObjectTypes[0] + ". This object will now be deleted!");
                lvlNode.ClearObjectTypes(level.ChunkDB);

            }

            lvlNode.AddObjectType(LevelNodeObjectType.KaiFriend, level.ChunkDB);

            int index = level.ChunkDB.RegisterAIAgent(AIAgentType.KaiFriend, lvlNode, level.Nodes, AIPathMode.PingPong);

            Debug.Log("Kai added to levelnode " + lvlNode);
        }
        else
        {
            Debug.Log("EndFlagNode not found, calculating placement");
            // The start is rect.min plus half of rect.max - rect.min: min (2, 26) and max (6, 34)
            // give row 4, column 30.
            LevelPoint center = (rect.max - rect.min);
            int placementRow = rect.min.row + (center.row / 2);
            int placementCol = rect.min.col + (center.col / 2);

            LevelNode RandomPlacementNode = level.Nodes[placementRow, placementCol];

            // Moves left while the node is occupied; it may stop one column left of rect.min.col,
            // and an object still there is cleared in the next step.
            while (RandomPlacementNode.ObjectTypes.Count > 0 && placementCol >= rect.min.col)
            {
                placementCol--;
                RandomPlacementNode = level.Nodes[placementRow, placementCol];
            }

            if (RandomPlacementNode.ObjectTypes.Count > 0)
            {
                Debug.LogError("LevelNode found for Kai contains another object of type: " + RandomPlacementNode.ObjectTypes[0] + ". This object will now be deleted!");
                RandomPlacementNode.ClearObjectTypes(level.ChunkDB);

            }

            RandomPlacementNode.AddObjectType(LevelNodeObjectType.KaiFriend, level.ChunkDB);

            int index = level.ChunkDB.RegisterAIAgent(AIAgentType.KaiFriend, RandomPlacementNode, level.Nodes, AIPathMode.PingPong);
            Debug.Log("Kai added to levelnode " + RandomPlacementNode);
        }

        // Returns 0 whichever branch ran.
        return 0;
    }

}
