/*
 * Single-enemy patrol pattern. CalcRectScore filters plateau rectangles and adds an ellipse-room
 * bonus, area, object density and patrol path length. Setup takes the path again, puts the enemy's
 * object type on its first node and registers a ping-pong agent whose two endpoints pause. It
 * differs from LongPatrol only in passing 3 instead of 4 to GetPatrolPathWaypoints and in
 * returning 10.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MediumPatrol : GameplayPattern
{
    public override GameplayPatternType PatternType { get { return GameplayPatternType.MediumPatrol; } }

    public override int CalcRectScore(
        LevelPlateauRect rect,
        List<LevelPlateauRect> usedRects,
        List<LevelPlateauRect> houseRects,
        List<LevelNode> houseNodes,
        Level level,
        bool isEndLevel)
    {
        int score = 0;
        // The && lets thin rectangles through as long as one side is at least 4, e.g. 3x4.
        if (rect.width < 4 && rect.height < 4) return score;
                
        // Rectangles at the start elevation with a min.col of 0 to 6 score 0.
        if (level.Nodes[level.StartPoint.row, level.StartPoint.col].Elevation == rect.nodes[0].Elevation &&
            rect.min.col <= 6) return score;

        if (isEndLevel && rect.max.col >= level.Nodes.GetLength(1) - 10) return score;

        // large areas of circular floors are preferred
        score += CalcIsChunkTypeScore(level, rect, LevelChunkType.EllipseRoom, 100);
        score += rect.width * rect.height;

        score += CalcRectObjectDensityScore(level, rect, 50);
                
        var path = GetPatrolPathWaypoints(rect, level, 3, 8, 6);
        if (path != null) {
            // long paths are preferred over short paths
            score += path.Length;
        }
        else {
            // A rectangle without a path scores 0, even with a large area or chunk score.
            score = 0;
        }

        return score;
    }

    public override int Setup(LevelPlateauRect rect, Level level)
    {
        var path = GetPatrolPathWaypoints(rect, level, 3, 8, 6);
        // Scoring accepted any non-null path; here, fewer than two nodes logs a warning and
        // returns 0.
        if (path != null && path.Length >= 2)
        {
            AIAgentType aiAgentType = GetRandomEnemyType();

            LevelNodeObjectType levelNodeType = GetLevelNodeTypeForEnemy(aiAgentType);
            path[0].AddObjectType(levelNodeType, level.ChunkDB);
            
            // Create a patrol path for the agent to follow
            int pathId = level.ChunkDB.RegisterAIAgent(aiAgentType, path[0], level.Nodes, AIPathMode.PingPong);
            int wpCount = 0;
            foreach (var wayPointNode in path)
            {
                // Rest on first and last wp
                float restTime = 0;
                // The endpoint test uses the loop count: with 5 nodes, counts 0 and 4 rest and
                // counts 1 to 3 get 0.
                if (wpCount == 0 || wpCount == path.Length - 1)
                {
                    restTime = UnityEngine.Random.Range(0.8f, 2.0f);
                }

                // Register waypoint
                level.ChunkDB.RegisterAIPathWaypoint(pathId, new AIWaypoint(wayPointNode, restTime), level.Nodes);

                wpCount++;
            }
            return 10;
        }
        else
        {
            Debug.LogWarning(PatternType + ": path is null or a single point");
            return 0;
        }
    }
}
