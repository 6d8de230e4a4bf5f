/*
 * Rates plateau rectangles for a walled choke-point guarded by a scout, then builds that setup on
 * a chosen rectangle. CalcRectScore returns 0 for a rectangle that overlaps a house rectangle,
 * lacks a choke-point, sits outside the allowed column band or has ladders, walls, doors or patrol
 * nodes on its choke-point line. Otherwise it sums usage, plateau size, evenness, object density
 * and, for north choke-points, a run of flat columns. Setup walls the choke-point line, reopens
 * one gap near its middle whose two sides reach the main path's start and end, and puts a
 * ping-pong scout there; with no such gap the wall comes down again. HoldsKeptObject picks the
 * nodes that Setup leaves unwalled and uncleared.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// gameplay pattern for creating a guarded chokepoint gameplay pattern on a levelPlateuRect
/// tries to findthe longest chokepoint and build a wall just before it to the door of the level
/// </summary>
public class GuardedChokepoint : GameplayPattern 
{
    // point cost of an ai
    private int aiAgentGameplayPointCost = 5;
    

    public override GameplayPatternType PatternType
    {
        get { return GameplayPatternType.GuardedChokepoint; }
    }

    /// <summary>
    /// Returns 0 for any rectangle that fails a gate below, and the sum of the sub-scores for one
    /// that passes. The path search is last in the &amp;&amp; chain, so it runs only for rectangles
    /// that pass every earlier test.
    /// </summary>
    public override int CalcRectScore(LevelPlateauRect rect, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects,
        List<LevelNode> houseNode, Level level, bool isEndLevel)
    {
        LevelPoint start = level.StartPoint;
        PathFinding pf = new PathFinding(level.Nodes);
        int score = 0;

        bool appliesHouseRules = false;
        // A rectangle touching any house rectangle is excluded; the loop stops at the first
        // overlap.
        foreach (LevelPlateauRect houseRect in houseRects)
        {
            if (houseRect.Intersect(rect))
            {
                appliesHouseRules = true;
                break;
            }
        }
        // Column gates use GetLength(1) as the column count: with 40 columns the rectangle must
        // start past column 10 and end before column 34. The choke-point must span at least 3
        // nodes, and the rectangle's min corner must be reachable from level.StartPoint with doors
        // ignored.
        if (
            !appliesHouseRules &&
            rect.chokePoint != null &&
            rect.min.col > level.Nodes.GetLength(1) / 4 && // block away from door
            rect.max.col < level.Nodes.GetLength(1) - 6 && // block away from flag
            rect.chokePoint.numNodes >= 3 &&
            pf.GetPathIgnoreDoors(level.Nodes[start.row, start.col], level.Nodes[rect.min.row, rect.min.col]) != null
            )
        {
            // On the end level the rectangle must end left of the last 11 columns, e.g. with 40
            // columns col + width must stay below 29.
            if (!isEndLevel || rect.col + rect.width < level.Nodes.GetLength(1) - 11) // do not place setup-rectangle at the door-chunk
            {

                // Setup clears objects and sets edges along this same line, so any ladder, wall,
                // east-edge door or patrol node on it rejects the rectangle.
                bool chokePointHasSpecialNodes = false;

                // North choke-points run down numNodes rows from startPoint.row at a fixed column;
                // the flag is never reset, so one hit anywhere on the line rejects it.
                if (rect.chokePoint.dir == LevelDirection.North)
                {
                    for (int row = rect.chokePoint.startPoint.row; row < rect.chokePoint.startPoint.row + rect.chokePoint.numNodes; row++)
                    {
                        if (
                            level.Nodes[row, rect.chokePoint.startPoint.col].HasLadderAnySizeAnyDirection() ||
                            level.Nodes[row, rect.chokePoint.startPoint.col].HasWallAnyTypeAnyDirection() ||
                            Door.IsDoorEdgeValue(level.Nodes[row, rect.chokePoint.startPoint.col].EastEdgeValue) ||
                            level.Nodes[row, rect.chokePoint.startPoint.col].IsAIPatrolNode
                            )
                        {
                            chokePointHasSpecialNodes = true;
                        }
                    }
                }
                else if (rect.chokePoint.dir == LevelDirection.East)
                {
                    // East choke-points run along numNodes columns at a fixed row; the door test
                    // here also reads each node's east edge.
                    for (int col = rect.chokePoint.startPoint.col; col < rect.chokePoint.startPoint.col + rect.chokePoint.numNodes; col++)
                    {
                        if (
                           level.Nodes[rect.chokePoint.startPoint.row, col].HasLadderAnySizeAnyDirection() ||
                           level.Nodes[rect.chokePoint.startPoint.row, col].HasWallAnyTypeAnyDirection() ||
                           Door.IsDoorEdgeValue(level.Nodes[rect.chokePoint.startPoint.row, col].EastEdgeValue) ||
                           level.Nodes[rect.chokePoint.startPoint.row, col].IsAIPatrolNode 
                            )
                        {
                            chokePointHasSpecialNodes = true;
                        }
                    }
                }


                if (!chokePointHasSpecialNodes)
                {
                    score += CalcUsageScore(rect, usedRects);
                    // Integer division makes this term either 0 or 100: a plateau of 39 nodes
                    // gives 39 / 40 = 0, while 40 or more nodes clamp to 40 and give 100.
                    score += Mathf.Clamp(rect.plateau.nodes.Count, 0, 40) / 40 * 100;
                    score += CalcChokepointElevationScore(level, rect, 120); // evenness
                    score += CalcChokepointObjectDensityScore(level, rect, 25);// density of other objects (lower the better)

                    // rate proximity to edge
                    if (rect.chokePoint.dir == LevelDirection.North)
                    {
                        bool goRight = true;
                        int col = rect.min.col + 1;
                        // Columns are compared with the elevation of the choke-point's first node.
                        // The scan starts one column right of rect.min.col and tests rows from
                        // rect.min.row, not from the choke-point row.
                        int elevationToMatch = level.Nodes[rect.chokePoint.startPoint.row, rect.chokePoint.startPoint.col].Elevation;

                        int numCreepNodes = 0;
                        // A column counts as a creep node when all numNodes rows lie inside the
                        // level and match the elevation. The first column that falls short ends
                        // the loop, and a column outside the grid also falls short.
                        while (goRight)
                        {
                            int matchCount = 0;
                            for (int row = rect.min.row; row < rect.min.row + rect.chokePoint.numNodes; row++)
                            {
                                if (
                                    LevelHelper.PointInsideBounds(new LevelPoint(row, col), level.Nodes) &&
                                    level.Nodes[row, col].Elevation == elevationToMatch
                                    )
                                {
                                    matchCount++;
                                }
                            }
                            if (matchCount < rect.chokePoint.numNodes)
                            {
                                goRight = false;
                            }
                            else
                            {
                                col++;
                                numCreepNodes++;
                            }
                        }
                        // Each matching column is worth 100, e.g. three flat columns add 300. East
                        // choke-points get no term here.
                        score += numCreepNodes * 100;
                    }
                }
            }
        }

        return score;
    }

    /// <summary>
    /// Returns the point cost: numNodes plus the AI cost when a gap is found, and a smaller value
    /// or 0 when none is. Walls go up first, gap candidates are searched afterwards, and only then
    /// is one gap reopened.
    /// </summary>
    public override int Setup(LevelPlateauRect rect, Level level)
    {
        PathFinding pf = new PathFinding(level.Nodes);
        // Start and end come from the main path chunk, with y as row and x as column, each rounded
        // to the nearest node. They differ from level.StartPoint, which the scoring uses.
        LevelPoint start = new LevelPoint(Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.from.y), Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.from.x));
        LevelPoint end = new LevelPoint(Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.to.y), Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.to.x));

        // north/south choke-point
        if (rect.chokePoint.dir == LevelDirection.North)
        {
            // make first choke-point
            int col = rect.chokePoint.startPoint.col;
            // Each node on the line loses its objects and gets an AltWall on its east edge. The
            // exception is a node HoldsKeptObject protects, which keeps its objects and its edge
            // as they were.
            for (int row = rect.chokePoint.startPoint.row; row < rect.chokePoint.startPoint.row + rect.chokePoint.numNodes; row++)
            {
                if (!HoldsKeptObject(level.Nodes[row, col]))
                {
                    level.Nodes[row, col].ClearObjectTypes(level.ChunkDB);
                    level.Nodes[row, col].SetNodeEdgeValue(LevelDirection.East, LevelNodeEdgeValue.AltWall);
                }
            }

            // if we have room left, setup creap
            List<LevelPoint> choicePoints = new List<LevelPoint>();
            // A row becomes a gap candidate when its node is reachable from the path start, and
            // the node east of it (col + 1) is inside the level and reaches the path end. The two
            // nodes must also share an elevation or have a ladder crossing between them. Both
            // searches ignore doors.
            for (int row = rect.chokePoint.startPoint.row; row < rect.chokePoint.startPoint.row + rect.chokePoint.numNodes; row++)
            {
                PathFinding.Node[] pathSeg1 = pf.GetPathIgnoreDoors(level.Nodes[start.row, start.col], level.Nodes[row, col]);
                if (
                    pathSeg1 != null &&
                    LevelHelper.PointInsideBounds(new LevelPoint(row, col + 1), level.Nodes)
                    )
                {
                    PathFinding.Node[] pathSeg2 = pf.GetPathIgnoreDoors(level.Nodes[row, col + 1], level.Nodes[end.row, end.col]);
                    if (pathSeg2 != null)
                    {
                        if (
                            level.Nodes[row, col + 1].Elevation == level.Nodes[row, col].Elevation ||
                            level.Nodes[row, col].HasLadderAnySize(LevelDirection.East) ||
                            level.Nodes[row, col + 1].HasLadderAnySize(LevelDirection.West) 
                            )
                        {
                            choicePoints.Add(new LevelPoint(row, col));
                        }                        
                    }
                }
            }

            if (choicePoints.Count > 0)
            {
                // find the placement closest to the center where no ladder, wall or door is blocked by it
                int handleRow = rect.chokePoint.startPoint.row + rect.chokePoint.numNodes / 2;
                // Picks the candidate nearest handleRow. The strict < keeps the earlier, lower row
                // on a tie: with startPoint.row 10 and numNodes 5, handleRow is 12, and candidates
                // 11 and 13 both sit 1 away, so 11 is used.
                int minDist = int.MaxValue;
                LevelPoint loc = new LevelPoint();
                foreach (LevelPoint point in choicePoints)
                {
                    if (Mathf.Abs(handleRow - point.row) < minDist)
                    {
                        minDist = Mathf.Abs(handleRow - point.row);
                        loc.row = point.row;
                        loc.col = col;
                    }
                }
                int row2 = loc.row;

                //  make a gap in the wall
                level.Nodes[row2, col].SetNodeEdgeValue(LevelDirection.East, LevelNodeEdgeValue.Empty);
                // The scout goes on the node just east of the gap, and only when that node holds
                // no objects. Otherwise the gap stays unguarded, yet the AI cost is still included
                // in the return below.
                if (level.Nodes[row2, col + 1].ObjectTypes.Count == 0)
                {
                    level.Nodes[row2, col + 1].AddObjectType(LevelNodeObjectType.ScoutEnemy, level.ChunkDB);
                    // The agent is registered at its own start node in PingPong mode, and its one
                    // waypoint is that same node.
                    int aiAgentId = level.ChunkDB.RegisterAIAgent(AIAgentType.ScoutEnemy, level.Nodes[row2, col + 1], level.Nodes, AIPathMode.PingPong);
                    level.ChunkDB.RegisterAIPathWaypoint(aiAgentId, level.Nodes[row2, col + 1], 2, level.Nodes);
                }
                return rect.chokePoint.numNodes + aiAgentGameplayPointCost;
            }
            else
            {
                // With no candidate, each node on the line gets its east edge set to Empty by
                // direct assignment, including nodes skipped above. The cost is still numNodes,
                // unlike the 0 that the east branch returns.
                col = rect.chokePoint.startPoint.col;
                for (int row = rect.chokePoint.startPoint.row; row < rect.chokePoint.startPoint.row + rect.chokePoint.numNodes; row++)
                {
                    level.Nodes[row, col].EastEdgeValue = LevelNodeEdgeValue.Empty;
                }
                return rect.chokePoint.numNodes;
            }
        }
        // east/west choke-point
        else if(rect.chokePoint.dir == LevelDirection.East) 
        {
            // East choke-points wall the north edge of one row and clear each node's objects,
            // skipping nodes that hold the end flag, a grunt, a key or a door trigger.
            int row = rect.chokePoint.startPoint.row;
            for (int col = rect.chokePoint.startPoint.col; col < rect.chokePoint.startPoint.col + rect.chokePoint.numNodes; col++)
            {
                if (!HoldsKeptObject(level.Nodes[row, col]))
                {
                    level.Nodes[row, col].ClearObjectTypes(level.ChunkDB);
                    level.Nodes[row, col].SetNodeEdgeValue(LevelDirection.North, LevelNodeEdgeValue.AltWall);
                }
            }

            List<LevelPoint> choicePoints = new List<LevelPoint>();
            // Same candidate test as the north branch, turned to the other axis: the neighbour is
            // row + 1 in the same column. A crossing ladder counts when the line node has one to
            // the north or the neighbour has one to the south.
            for (int col = rect.chokePoint.startPoint.col; col < rect.chokePoint.startPoint.col + rect.chokePoint.numNodes; col++)
            {
                PathFinding.Node[] pathSeg1 = pf.GetPathIgnoreDoors(level.Nodes[start.row, start.col], level.Nodes[row, col]);
                if (
                    pathSeg1 != null &&
                    LevelHelper.PointInsideBounds(new LevelPoint(row + 1, col), level.Nodes)
                    )
                {
                    PathFinding.Node[] pathSeg2 = pf.GetPathIgnoreDoors(level.Nodes[row + 1, col], level.Nodes[end.row, end.col]);
                    if (pathSeg2 != null)
                    {
                        if (
                            level.Nodes[row + 1, col].Elevation == level.Nodes[row, col].Elevation ||
                            level.Nodes[row, col].HasLadderAnySize(LevelDirection.North) ||
                            level.Nodes[row + 1, col].HasLadderAnySize(LevelDirection.South) 
                            )
                        {
                            choicePoints.Add(new LevelPoint(row, col));
                        }
                    }
                }
            }

            if (choicePoints.Count > 0)
            {
                // find the placement closest to the center where no ladder, wall or door is blocked by it
                int handleCol = rect.chokePoint.startPoint.col + rect.chokePoint.numNodes / 2;
                int minDist = int.MaxValue;
                LevelPoint loc = new LevelPoint();
                foreach (LevelPoint point in choicePoints)
                {
                    // The strict < keeps the first, lowest column on a tie. handleCol is
                    // startPoint.col + numNodes / 2, e.g. 20 + 4 / 2 = 22.
                    if (Mathf.Abs(handleCol - point.col) < minDist)
                    {
                        minDist = Mathf.Abs(handleCol - point.col);
                        loc.row = row;
                        loc.col = point.col;
                    }
                }
                //  make a gap in the wall
                int col2 = loc.col;
                level.Nodes[row, col2].SetNodeEdgeValue(LevelDirection.North, LevelNodeEdgeValue.Empty);
                // A node kept above for its end flag, grunt, key or door trigger gets no scout.
                if (level.Nodes[row, col2].ObjectTypes.Count == 0)
                {
                    level.Nodes[row, col2].AddObjectType(LevelNodeObjectType.ScoutEnemy, level.ChunkDB);
                    int aiAgentId = level.ChunkDB.RegisterAIAgent(AIAgentType.ScoutEnemy, level.Nodes[row, col2], level.Nodes, AIPathMode.PingPong);
                    level.ChunkDB.RegisterAIPathWaypoint(aiAgentId, level.Nodes[row, col2], 2, level.Nodes);
                }

                // The AI cost is included even when the node held an object and no scout was
                // added.
                return rect.chokePoint.numNodes + aiAgentGameplayPointCost;
            }
            else
            {
                // remove the wall from the chokepoint again
                for (int tmpcol = rect.chokePoint.startPoint.col; tmpcol < rect.chokePoint.startPoint.col + rect.chokePoint.numNodes; tmpcol++)
                {
                    // Failure clears the north edges along the whole line, including nodes skipped
                    // for kept objects, and spends no points.
                    level.Nodes[row, tmpcol].SetNodeEdgeValue(LevelDirection.North, LevelNodeEdgeValue.Empty);
                }
                return 0;
            }
        }

        // A choke-point pointing neither North nor East is left untouched and costs nothing.
        return 0;
    }

    /// <summary>
    /// True when the node holds the end flag, a grunt, a key or a door trigger, which a
    /// choke-point wall must not erase.
    /// </summary>
    static bool HoldsKeptObject(LevelNode node)
    {
        // Stops at the first kept type; a node with no objects returns false.
        foreach (LevelNodeObjectType ot in node.ObjectTypes)
        {
            if (ot == LevelNodeObjectType.EndFlag ||
                ot == LevelNodeObjectType.GruntEnemy ||
                ot == LevelNodeObjectType.Key ||
                ot == LevelNodeObjectType.DoorTrigger)
            {
                return true;
            }
        }
        return false;
    }
}
