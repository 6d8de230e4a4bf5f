/*
 * Gameplay pattern that places two enemies on one patrol path. CalcRectScore filters plateau
 * rectangles and rewards area, object density and path length. Setup repeats the path query, marks
 * both end nodes with enemy object types and registers two ping-pong agents with level.ChunkDB,
 * each with its own waypoint list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DoublePatrol : GameplayPattern
{
    public override GameplayPatternType PatternType { get { return GameplayPatternType.DoublePatrol; } }

    public override int CalcRectScore(
        LevelPlateauRect rect,
        List<LevelPlateauRect> usedRects,
        List<LevelPlateauRect> houseRects,
        List<LevelNode> houseNodes,
        Level level,
        bool isEndLevel)
    {
        int score = 0;
        // Both sides must be at least 4, so a 3x10 rectangle scores 0.
        if (rect.width < 4 || rect.height < 4) return score;
                
        // Rectangles at the start node's elevation whose min.col is 0 to 6 are rejected.
        if (level.Nodes[level.StartPoint.row, level.StartPoint.col].Elevation == rect.nodes[0].Elevation &&
            rect.min.col <= 6) return score;

        // On an end level, rectangles reaching the last ten columns are rejected; with 60 columns,
        // a max.col of 50 or more fails.
        if (isEndLevel && rect.max.col >= level.Nodes.GetLength(1) - 10) return score;

        score += rect.width * rect.height; // large areas preferred

        score += CalcRectObjectDensityScore(level, rect, 50);
                
        var path = GetPatrolPathWaypoints(rect, level, 3, 8, 6);
        if (path != null) {
            // long paths are preferred over short paths
            score += path.Length;
        }
        else {
            // Without a patrol path the rectangle scores 0, however large it is.
            score = 0;
        }

        return score;
    }

    public override int Setup(LevelPlateauRect rect, Level level)
    {
        var path = GetPatrolPathWaypoints(rect, level, 3, 8, 6);
        // CalcRectScore accepts any non-null path, but Setup needs at least two nodes; otherwise
        // it logs a warning and returns 0.
        if (path != null && path.Length >= 2)
        {
            AIAgentType aiAgentType = GetRandomEnemyType();

            LevelNodeObjectType levelNodeType = GetLevelNodeTypeForEnemy(aiAgentType);
            path[0].AddObjectType(levelNodeType, level.ChunkDB);
            
            int pathId = level.ChunkDB.RegisterAIAgent(aiAgentType, path[0], level.Nodes, AIPathMode.PingPong);
            int wpCount = 0;
            foreach (var wayPointNode in path)
            {
                // Rest on first and last wp
                float restTime = 0;
                // Only the endpoints pause, for a random 0.8 to 2.0 seconds; inner waypoints get
                // 0. A two-node path rests at both nodes.
                if (wpCount == 0 || wpCount == path.Length - 1)
                {
                    restTime = UnityEngine.Random.Range(0.8f, 2.0f);
                }

                // Register waypoint
                level.ChunkDB.RegisterAIPathWaypoint(pathId, new AIWaypoint(wayPointNode, restTime), level.Nodes);

                wpCount++;
            }
            
            
            // The second agent starts on the last node and its waypoints are registered in
            // reverse, so the two enemies begin at opposite ends of the same route.
            aiAgentType = GetRandomEnemyType();

             levelNodeType = GetLevelNodeTypeForEnemy(aiAgentType);
            path[path.Length-1].AddObjectType(levelNodeType, level.ChunkDB);
            
             pathId = level.ChunkDB.RegisterAIAgent(aiAgentType, path[path.Length-1], level.Nodes, AIPathMode.PingPong);
             wpCount = 0;
            for (int i=path.Length-1; i>=0; i--)
            {
                LevelNode wayPointNode = path[i];
                
                // Rest on first and last wp
                float restTime = 0;
                if (wpCount == 0 || wpCount == path.Length - 1)
                {
                    restTime = UnityEngine.Random.Range(0.8f, 2.0f);
                }

                // Register waypoint
                level.ChunkDB.RegisterAIPathWaypoint(pathId, new AIWaypoint(wayPointNode, restTime), level.Nodes);

                wpCount++;
            }

            return 20;
        }
        else
        {
            Debug.LogWarning(PatternType + ": path is null or a single point");
            return 0;
        }
    }
}
