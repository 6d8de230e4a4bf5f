/*
 * Scores rectangles for a key door across a north choke-point and builds it: a wall across the
 * choke-point, one cell of it turned into a key door, and a key placed on a reachable node at
 * lower columns. CalcRectScore rejects rectangles by house overlap, direction, column band,
 * reachability and special edges. It then test-walls the choke-point line, checks that the far
 * side still reaches the main path's end, resets the test walls and sums sub-scores. Setup walls
 * the line for real and picks the door cell nearest the middle whose two sides reach start and
 * end. PlaceKey then ranks key spots by path lengths and distance to pickups.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gameplay pattern that searches for rectangles with a horizontal chokepoint and then blocks that choke point with a locked door.
/// A key is them placed somewhere behind the locked door.
/// </summary>
public class LockAndKey : GameplayPattern 
{
    // point cost for a key - this is to punish too many keys in one level
    private int keyGameplayPointCost = 15;

    public override GameplayPatternType PatternType
    {
        get { return GameplayPatternType.LockAndKey; }
    }

    /// <summary>
    /// Returns 0 unless every gate passes. Only then does it run a trial placement that writes
    /// AltWall edges into level.Nodes and sets them back to Empty before scoring.
    /// </summary>
    public override int CalcRectScore(LevelPlateauRect rect, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects,
        List<LevelNode> houseNode, Level level, bool isEndLevel)
    {
        // Start is the main path chunk's from point, with y as row and x as column, rounded. The
        // reachability gate tests the rectangle's (row, col) corner from it with doors ignored.
        LevelPoint start = new LevelPoint(Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.from.y), Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.from.x));
        PathFinding pf = new PathFinding(level.Nodes);
        int score = 0;

        // rect must be "away of the house", must have a chokepoint and must not be at the edge
        bool appliesHouseRules = false;
        foreach (LevelPlateauRect houseRect in houseRects)
        {
            if (houseRect.Intersect(rect))
            {
                appliesHouseRules = true;
                break;
            }
        }

        // Only North choke-points pass, and the rectangle must lie in the right half: with 40
        // columns min.col must exceed 23 and max.col must stay below 37.
        if (!appliesHouseRules &&
            rect.chokePoint != null &&
            rect.chokePoint.dir == LevelDirection.North && // only supports horizontal
            rect.min.col > level.Nodes.GetLength(1) / 2 + 3 && // should to be in the second half 
            rect.max.col < level.Nodes.GetLength(1) - 3 && // do not place at the very bottom
            pf.GetPathIgnoreDoors(level.Nodes[start.row, start.col], level.Nodes[rect.row, rect.col]) != null
            )
        {
            // On the end level, e.g. with 40 columns, col + width must stay below 29.
            if (!isEndLevel || rect.col + rect.width < level.Nodes.GetLength(1) - 11) // do not place setup-rectangle at the door-chunk
            {

                // check, if choke-point has already special nodes - do not place anything on them
                bool chokePointHasSpecialNodes = false;
                int col = rect.chokePoint.startPoint.col;
                // Rejects the line if any node's east edge already holds a ladder, double ladder,
                // down drain, tree or door, or if the node is a patrol node. The scan covers every
                // row even after a hit.
                for (int row = rect.chokePoint.startPoint.row; row < rect.chokePoint.startPoint.row + rect.chokePoint.numNodes; row++)
                {
                    if (level.Nodes[row, col].EastEdgeValue == LevelNodeEdgeValue.Ladder ||
                        level.Nodes[row, col].EastEdgeValue == LevelNodeEdgeValue.DoubleLadder ||
                        level.Nodes[row, col].EastEdgeValue == LevelNodeEdgeValue.DownDrain ||
                        level.Nodes[row, col].EastEdgeValue == LevelNodeEdgeValue.Tree ||
                        Door.IsDoorEdgeValue(level.Nodes[row, col].EastEdgeValue) ||
                        level.Nodes[row, col].IsAIPatrolNode
                        )
                    {
                        chokePointHasSpecialNodes = true;
                    }
                }

                if (!chokePointHasSpecialNodes)
                {
                    // do a trial placement to see if the gameplay pattern still works
                    // we want to push the generator into creating gameplay around this chokepoint
                    bool trialPossible = true;
                    LevelNode goldenNodeCandidate = null;
                    List<LevelNode> changedNodes = new List<LevelNode>();
                    // Each row's east edge is checked with EvaluateNodeEdge before the AltWall is
                    // set. Every node actually changed is recorded so the trial can be reset, and
                    // the first refusal ends the trial as failed.
                    for (int tmpRow = rect.chokePoint.startPoint.row; tmpRow < rect.chokePoint.startPoint.row + rect.chokePoint.numNodes; tmpRow++)
                    {
                        if (level.PlacementHelper.EvaluateNodeEdge(level.Nodes[tmpRow, col], LevelNodeEdgeValue.AltWall, LevelDirection.East))
                        {
                            level.Nodes[tmpRow, col].SetNodeEdgeValue(LevelDirection.East, LevelNodeEdgeValue.AltWall);
                            changedNodes.Add(level.Nodes[tmpRow, col]);

                            // The golden node is the east neighbour of the first walled node that
                            // has one at the same elevation; it is used below to test the far side
                            // of the wall.
                            if (goldenNodeCandidate == null)
                            {
                                LevelNode goldenCandidate = level.Nodes[tmpRow, col].GetNeighbour(level.Nodes, LevelDirection.East);
                                if (goldenCandidate != null && goldenCandidate.Elevation == level.Nodes[tmpRow, col].Elevation)
                                {
                                    goldenNodeCandidate = goldenCandidate;
                                }
                            }
                        }
                        else
                        {
                            trialPossible = false;
                            break;
                        }
                    }
                    if (trialPossible)
                    {
                        // Without a golden node the trial fails. With one, that node must reach
                        // the main path's end with doors ignored, and this is checked while the
                        // trial walls are still set.
                        if (goldenNodeCandidate == null)
                        {
                            trialPossible = false;
                        }
                        else
                        {
                            LevelPoint end = new LevelPoint(Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.to.y), Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.to.x));
                            if (pf.GetPathIgnoreDoors(goldenNodeCandidate, level.Nodes[end.row, end.col]) == null)
                            {
                                trialPossible = false;
                            }
                        }
                    }
                    // Resets every recorded node by setting its east edge to Empty, whether the
                    // trial passed or failed.
                    foreach (LevelNode node in changedNodes)
                    {
                        node.EastEdgeValue = LevelNodeEdgeValue.Empty;
                    }

                    if (trialPossible)
                    {
                        score += CalcUsageScore(rect, usedRects);
                        // Shorter choke-points score more: 3 nodes give (7 - 3) * 20 = 80, 7 or
                        // more give 0, and 1 node gives 120.
                        score += Mathf.Clamp((7 - rect.chokePoint.numNodes), 0, 7) * 20; // rate key length (shorter is better)
                        score += CalcChokepointElevationScore(level, rect, 150); // evenness
                        score += CalcChokepointObjectDensityScore(level, rect, 30);// density of other objects (lower the better)
                        score += CalcChokepointNotChunkTypeScore(level, rect, LevelChunkType.RectangleRoom, 100); // if not in rectangle object
                    }
                }
            }
        }

        return score;
    }

    /// <summary>
    /// Walls the choke-point line, opens one key door in it and places a key. It returns numNodes
    /// plus the key cost on full success, numNodes when the key cannot be placed, and 0 when no
    /// door cell qualifies. Direction is not checked here; PlaceKey searches only for North
    /// choke-points.
    /// </summary>
    public override int Setup(LevelPlateauRect rect, Level level)
    {
        if (rect.chokePoint == null)
        {
            Debug.LogError("Cannot setup on rect, because rect has no choke-point!");
            return 0;
        }

        PathFinding pf = new PathFinding(level.Nodes);
        LevelPoint start = new LevelPoint(Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.from.y), Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.from.x));
        LevelPoint end = new LevelPoint(Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.to.y), Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.to.x));

        // wall off the east/west-ward choke-point
        int col = rect.chokePoint.startPoint.col;
        // Per node: an end flag leaves the node untouched. A key or door trigger keeps its objects
        // but still gets the east AltWall, and any other node is cleared and walled.
        for (int row = rect.chokePoint.startPoint.row; row < rect.chokePoint.startPoint.row + rect.chokePoint.numNodes; row++)
        {
            bool canSetNode = true;
            bool canSetDoor = true;

            if (level.Nodes[row, col].ObjectTypes.Count > 0)
            {
                foreach (LevelNodeObjectType ot in level.Nodes[row, col].ObjectTypes)
                {
                    if (
                        ot == LevelNodeObjectType.EndFlag ||
                        ot == LevelNodeObjectType.Key ||
                        ot == LevelNodeObjectType.DoorTrigger)
                    {
                        canSetNode = false;
                    }
                    if (ot == LevelNodeObjectType.EndFlag)
                    {
                        canSetDoor = false;
                    }
                }
            }

            if (canSetDoor)
            {
                if (canSetNode)
                {
                    level.Nodes[row, col].ClearObjectTypes(level.ChunkDB);

                }
                level.Nodes[row, col].SetNodeEdgeValue(LevelDirection.East, LevelNodeEdgeValue.AltWall);
            }
        }

        // search for valid stop-points
        List<LevelPoint> choicePoints = new List<LevelPoint>();
        // A row is a candidate when its line node is reachable from the path start and its east
        // neighbour reaches the path end, both searches ignoring doors. The two nodes also need
        // equal elevation or a ladder crossing east-west.
        for (int row = rect.chokePoint.startPoint.row; row < rect.chokePoint.startPoint.row + rect.chokePoint.numNodes; row++)
        {
            PathFinding.Node[] pathSeg1 = pf.GetPathIgnoreDoors(level.Nodes[start.row, start.col], level.Nodes[row, col]);
            if (pathSeg1 != null)
            {

                PathFinding.Node[] pathSeg2 = pf.GetPathIgnoreDoors(level.Nodes[row, col + 1], level.Nodes[end.row, end.col]);
                if (pathSeg2 != null)
                {
                    if (
                        level.Nodes[row, col + 1].Elevation == level.Nodes[row, col].Elevation ||
                        level.Nodes[row, col].HasLadderAnySize(LevelDirection.East) ||
                        level.Nodes[row, col + 1].HasLadderAnySize(LevelDirection.West))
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
            // The row nearest handleRow wins; the strict < keeps the earlier row on a tie, e.g.
            // handleRow 12 with candidates 11 and 13 picks 11.
            int minDist = int.MaxValue;
            LevelPoint doorLoc = new LevelPoint();
            foreach (LevelPoint point in choicePoints)
            {
                if (Mathf.Abs(handleRow - point.row) < minDist)
                {
                    minDist = Mathf.Abs(handleRow - point.row);
                    doorLoc.row = point.row;
                    doorLoc.col = col;
                }
            }

            // replace that location with a locked door
            int row2 = doorLoc.row;
            // The chosen cell's east edge becomes an AltKeyDoor, and the west edge of its east
            // neighbour is set to Empty, so the door is the only edge set between the two nodes.
            level.Nodes[row2, col].SetNodeEdgeValue(LevelDirection.East, LevelNodeEdgeValue.AltKeyDoor);
            LevelNode neighbour = level.Nodes[row2, col + 1];
            if (neighbour != null)
            {
                neighbour.SetNodeEdgeValue(LevelDirection.West, LevelNodeEdgeValue.Empty);
            }

            // find a valid area where key placement is possible and place the key
            // in our case (E/W-closed door) take N/S areas, where await from the flag prosition at the south part of the map
            if (PlaceKey(level, rect, doorLoc))
            {
                // Cost on success is the choke-point length plus 15 for the key.
                return rect.chokePoint.numNodes + keyGameplayPointCost;
            }
            else
            {
                // Without a key, the door edge is set to Empty, which leaves a gap in the wall,
                // and the choke-point length is still returned.
                level.Nodes[row2, col].SetNodeEdgeValue(LevelDirection.East, LevelNodeEdgeValue.Empty);
                return rect.chokePoint.numNodes;
            }
        }
        else
        {
            // No door location, so the walls set above are removed again and no points are spent.
            Debug.LogWarning("Could not find door/key location. Not the best rect! Should fix in CalcRectScore (and delete wall before bailing out if it ever occur again)");
            for (int row = rect.chokePoint.startPoint.row; row < rect.chokePoint.startPoint.row + rect.chokePoint.numNodes; row++)
            {
                if (level.Nodes[row, col].EastEdgeValue == LevelNodeEdgeValue.AltWall)
                {
                    // Only AltWall edges are cleared, so nodes skipped for an end flag keep
                    // whatever east edge they had.
                    level.Nodes[row, col].EastEdgeValue = LevelNodeEdgeValue.Empty;
                }
            }
            return 0;
        }
    }

    // places a key
    private bool PlaceKey(Level level, LevelPlateauRect rect, LevelPoint doorPoint)
    {
        PathFinding pf = new PathFinding(level.Nodes);
        LevelPoint start = new LevelPoint(Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.from.y), Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.from.x));

        // create "colllector points"
        List<LevelNode> collectorPoints = CollectPickups(level);

        // search to the north
        int desirability = 0;
        LevelPoint location = new LevelPoint();
        if (rect.chokePoint.dir == LevelDirection.North)
        {
            for (int rowToSearch = 0; rowToSearch < level.Nodes.GetLength(0); rowToSearch++)
            {
                // Every row is searched, but only columns below doorPoint.col - 1, in row-major
                // order.
                for (int colToSearch = 0; colToSearch < doorPoint.col-1; colToSearch++)
                {
                    if (level.PlacementHelper.EvaluateNode(level.Nodes[rowToSearch, colToSearch], LevelNodeObjectType.Key))
                    {
                        // The start-to-key path counts doors, while the door-to-key path ignores
                        // them; a node is considered only when both paths exist.
                        PathFinding.Node[] pathStartKey = pf.GetPathIncludeDoors(level.Nodes[start.row, start.col], level.Nodes[rowToSearch, colToSearch]); // we need the shortest possible way here
                        PathFinding.Node[] pathKeyEnd = pf.GetPathIgnoreDoors(level.Nodes[doorPoint.row, doorPoint.col], level.Nodes[rowToSearch, colToSearch]);// we can bypass doors here - we need key
                        if (pathStartKey != null && pathKeyEnd != null)
                        {
                            // Desire is both path lengths, plus 10 for a SideQuest node, plus the
                            // mean distance to the collector points, with each distance rounded
                            // and the mean taken by integer division. Example: paths of 12 and 8
                            // on a side-quest node with collectors 4 and 6 away give 20 + 10 + 10
                            // / 2 = 35.
                            int desire = pathStartKey.Length + pathKeyEnd.Length;
                            if(level.Nodes[rowToSearch, colToSearch].Type == LevelNodeType.SideQuest) desire += 10;

                            if (collectorPoints.Count > 0)
                            {
                                // search collecord points
                                int collectorPointsDist = 0;
                                foreach (LevelNode collector in collectorPoints)
                                {
                                    collectorPointsDist += Mathf.RoundToInt(LevelHelper.Distance(collector, level.Nodes[rowToSearch, colToSearch]));
                                }
                                desire += collectorPointsDist / collectorPoints.Count;
                            }

                            // The strict > keeps the first node found on a tie. Since desirability
                            // starts at 0, a node wins only with a desire above 0.
                            if (desire > desirability)
                            {
                                desirability = desire;
                                location.row = rowToSearch;
                                location.col = colToSearch;
                            }
                        }
                    }
                }
            }
        }

        // desirability above 0 is the only sign that a location was chosen.
        if (desirability > 0)
        {
            level.Nodes[location.row, location.col].AddObjectType(LevelNodeObjectType.Key, level.ChunkDB);
            return true;
        }
        else
        {
            Debug.LogError("Could not find location for Key");
            return false;
        }
    }
}
