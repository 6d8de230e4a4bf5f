using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// a grunt patrol pattern - nothing fancy here.
/// this searches a huge open rectangle (at lest 6x3) and fills it with grunts, placing a rectangles around it and moving the grunts on it
/// </summary>
public class HeavyPatrol : GameplayPattern 
{
    /// <summary>
    /// Points charged per grunt placed.
    /// </summary>
    private int aiAgentGameplayPointCost = 5;

    public override GameplayPatternType PatternType
    {
        get { return GameplayPatternType.HeavyPatrol; }
    }

    public override int CalcRectScore(LevelPlateauRect rect, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects,
        List<LevelNode> houseNode, Level level, bool isEndLevel)
    {
        int score = 0;

        bool appliesHouseRules = false;
        foreach (LevelPlateauRect houseRect in houseRects)
        {
            if (houseRect.Intersect(rect))
            {
                appliesHouseRules = true;
                break;
            }
        }
        // Needs at least 6x3 and a start past column 8 so the patrol loop has room away from the
        // door.
        if (!appliesHouseRules && rect.width >= 6 && rect.height >= 3 && rect.min.col > 8) // This one needs room
        {
            if (!isEndLevel || rect.col + rect.width < level.Nodes.GetLength(1) - 11) // do not place setup-rectangle at the door-chunk
            {
                score += CalcUsageScore(rect, usedRects);
                // Peaks at 10 wide and 6 high; the path factors add up to 10 each by the share of
                // main-path and side-quest nodes.
                score += CalcScoreFromValueMatch(10, rect.width); // prefer rooms of 10 wide // value-match
                score += CalcScoreFromValueMatch(6, rect.height); // preferr rooms of 6 high // value-match
                score += Mathf.RoundToInt(rect.GetLevelNodeTypeFactor(LevelNodeType.MainPath) * 10); // main path can be ignored (ladders and the like cluter up that path)
                score += Mathf.RoundToInt(rect.GetLevelNodeTypeFactor(LevelNodeType.SideQuest) * 10); // sidequest path are also highly welcome
            }
        }

        return score;
    }

    public override int Setup(LevelPlateauRect rect, Level level)
    {
        if (rect == null)
        {
            Debug.LogError("Rect is null - can't setup gameplay");
            return 0;
        }

	    // setup one patrol cycle for three emeny grunts in a rectangular segment
        AIWaypoint p1 = new AIWaypoint(level.Nodes[rect.max.row, rect.max.col]);
        AIWaypoint p2 = new AIWaypoint(level.Nodes[rect.min.row, rect.max.col]);
        AIWaypoint p3 = new AIWaypoint(level.Nodes[rect.min.row, rect.min.col]);
        AIWaypoint p4 = new AIWaypoint(level.Nodes[rect.max.row, rect.min.col]);

        // first enemy , others start next door
        level.Nodes[rect.max.row, rect.min.col].AddObjectType(LevelNodeObjectType.GruntEnemy, level.ChunkDB);
        int aiAgentId = level.ChunkDB.RegisterAIAgent(AIAgentType.GruntEnemy, level.Nodes[rect.max.row, rect.min.col], level.Nodes, AIPathMode.Cycle);
        level.ChunkDB.RegisterAIPathWaypoint(aiAgentId, p1, level.Nodes);
        level.ChunkDB.RegisterAIPathWaypoint(aiAgentId, p2, level.Nodes);
        level.ChunkDB.RegisterAIPathWaypoint(aiAgentId, p3, level.Nodes);
        level.ChunkDB.RegisterAIPathWaypoint(aiAgentId, p4, level.Nodes);

        // second enemy
        level.Nodes[rect.max.row, rect.min.col + 1].AddObjectType(LevelNodeObjectType.GruntEnemy, level.ChunkDB);
        aiAgentId = level.ChunkDB.RegisterAIAgent(AIAgentType.GruntEnemy, level.Nodes[rect.max.row, rect.min.col + 1], level.Nodes, AIPathMode.Cycle);
        level.ChunkDB.RegisterAIPathWaypoint(aiAgentId, p1, level.Nodes);
        level.ChunkDB.RegisterAIPathWaypoint(aiAgentId, p2, level.Nodes);
        level.ChunkDB.RegisterAIPathWaypoint(aiAgentId, p3, level.Nodes);
        level.ChunkDB.RegisterAIPathWaypoint(aiAgentId, p4, level.Nodes);

        // third enemy
        level.Nodes[rect.max.row, rect.min.col + 2].AddObjectType(LevelNodeObjectType.GruntEnemy, level.ChunkDB);
        aiAgentId = level.ChunkDB.RegisterAIAgent(AIAgentType.GruntEnemy, level.Nodes[rect.max.row, rect.min.col + 2], level.Nodes, AIPathMode.Cycle);
        level.ChunkDB.RegisterAIPathWaypoint(aiAgentId, p1, level.Nodes);
        level.ChunkDB.RegisterAIPathWaypoint(aiAgentId, p2, level.Nodes);
        level.ChunkDB.RegisterAIPathWaypoint(aiAgentId, p3, level.Nodes);
        level.ChunkDB.RegisterAIPathWaypoint(aiAgentId, p4, level.Nodes);

        // Three grunts at 5 points each plus three per column, e.g. 15 + 30 = 45 for a 10-wide
        // rect.
        return 3 * aiAgentGameplayPointCost + 3 * rect.width;
    }

}
