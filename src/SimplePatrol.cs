/*
 * Simplest patrol pattern: one enemy on a ping-pong path, chosen by rectangle area, object density
 * and path length with no chunk-type bonus. It passes 2 to GetPatrolPathWaypoints and returns 8
 * from Setup on success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SimplePatrol : GameplayPattern
{
    public override GameplayPatternType PatternType { get { return GameplayPatternType.SimplePatrol; } }

    public override int CalcRectScore(
        LevelPlateauRect rect,
        List<LevelPlateauRect> usedRects,
        List<LevelPlateauRect> houseRects,
        List<LevelNode> houseNodes,
        Level level,
        bool isEndLevel)
    {
        int score = 0;
        // A rectangle fails only when both sides are below 4.
        if (rect.width < 4 && rect.height < 4) return score;
                
        if (level.Nodes[level.StartPoint.row, level.StartPoint.col].Elevation == rect.nodes[0].Elevation &&
            rect.min.col <= 6) return score;

        // On end levels, rectangles touching the last ten columns are skipped; on other levels
        // this check is off.
        if (isEndLevel && rect.max.col >= level.Nodes.GetLength(1) - 10) return score;

        // Example: a 4x6 rectangle with a 5-node path scores 24, plus the density score, plus 5.
        score += rect.width * rect.height;

        score += CalcRectObjectDensityScore(level, rect, 50);
                
        var path = GetPatrolPathWaypoints(rect, level, 2, 8, 6);
        if (path != null) {
            // long paths are preferred over short paths
            score += path.Length;
        }
        else {
            // Without a path the rectangle cannot host the enemy, so its score drops to 0.
            score = 0;
        }

        return score;
    }

    public override int Setup(LevelPlateauRect rect, Level level)
    {
        var path = GetPatrolPathWaypoints(rect, level, 2, 8, 6);
        if (path != null && path.Length >= 2)
        {
            AIAgentType aiAgentType = GetRandomEnemyType();

            LevelNodeObjectType levelNodeType = GetLevelNodeTypeForEnemy(aiAgentType);
            // The enemy's object type goes on the first path node, where the agent is registered.
            path[0].AddObjectType(levelNodeType, level.ChunkDB);
            
            // Create a patrol path for the agent to follow
            int pathId = level.ChunkDB.RegisterAIAgent(aiAgentType, path[0], level.Nodes, AIPathMode.PingPong);
            int wpCount = 0;
            foreach (var wayPointNode in path)
            {
                // Rest on first and last wp
                float restTime = 0;
                // In a two-node path both nodes are endpoints, so both pause for 0.8 to 2.0
                // seconds.
                if (wpCount == 0 || wpCount == path.Length - 1)
                {
                    restTime = UnityEngine.Random.Range(0.8f, 2.0f);
                }

                // Register waypoint
                level.ChunkDB.RegisterAIPathWaypoint(pathId, new AIWaypoint(wayPointNode, restTime), level.Nodes);

                wpCount++;
            }
            return 8;
        }
        else
        {
            Debug.LogWarning(PatternType + ": path is null or a single point");
            return 0;
        }
    }
}
