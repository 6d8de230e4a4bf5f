/*
 * Gameplay pattern that places one enemy on a ping-pong patrol path inside a plateau rectangle.
 * CalcRectScore rewards ellipse-room chunks, area, object density and path length. Setup registers
 * the enemy at the path's first node, with pauses at both ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LongPatrol : GameplayPattern
{
    public override GameplayPatternType PatternType { get { return GameplayPatternType.LongPatrol; } }

    public override int CalcRectScore(
        LevelPlateauRect rect,
        List<LevelPlateauRect> usedRects,
        List<LevelPlateauRect> houseRects,
        List<LevelNode> houseNodes,
        Level level,
        bool isEndLevel)
    {
        int score = 0;
        // A rectangle is rejected only when both sides are under 4, so a 2x9 strip still passes.
        if (rect.width < 4 && rect.height < 4) return score;
                
        // Rejects rectangles at the start elevation that begin within column 6, and on end levels
        // those reaching the last ten columns.
        if (level.Nodes[level.StartPoint.row, level.StartPoint.col].Elevation == rect.nodes[0].Elevation &&
            rect.min.col <= 6) return score;

        if (isEndLevel && rect.max.col >= level.Nodes.GetLength(1) - 10) return score;

        // large areas of circular floors are preferred
        score += CalcIsChunkTypeScore(level, rect, LevelChunkType.EllipseRoom, 100);
        // A 5x8 rectangle adds 40 here, on top of the ellipse-room score.
        score += rect.width * rect.height;

        score += CalcRectObjectDensityScore(level, rect, 50);
                
        var path = GetPatrolPathWaypoints(rect, level, 4, 8, 6);
        if (path != null) {
            // long paths are preferred over short paths
            score += path.Length;
        }
        else {
            // No path zeroes the whole score, including the chunk and area bonuses.
            score = 0;
        }

        return score;
    }

    public override int Setup(LevelPlateauRect rect, Level level)
    {
        var path = GetPatrolPathWaypoints(rect, level, 4, 8, 6);
        // The path needs at least two nodes, though scoring accepted any non-null path; otherwise
        // Setup logs a warning and returns 0.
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
                // The first and last waypoints rest for a random 0.8 to 2.0 seconds; the others
                // get 0.
                if (wpCount == 0 || wpCount == path.Length - 1)
                {
                    restTime = UnityEngine.Random.Range(0.8f, 2.0f);
                }

                // Register waypoint
                level.ChunkDB.RegisterAIPathWaypoint(pathId, new AIWaypoint(wayPointNode, restTime), level.Nodes);

                wpCount++;
            }
            return 12;
        }
        else
        {
            Debug.LogWarning(PatternType + ": path is null or a single point");
            return 0;
        }
    }
}
