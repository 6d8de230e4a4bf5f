/*
 * Holds a group of nodes and joins it to the surrounding level by placing one climbable edge.
 * ConnectToLevel scores every island node with CalcNodeScore, takes the best, and tries its North,
 * South, West and East neighbours in turn, calling PlaceLadder on the first pair whose height
 * difference is 1 to 4 and whose edge on the lower node is Empty. PlaceLadder picks the edge value
 * from that difference, and isConnected records whether a placement happened.
 */
using UnityEngine;

public class LevelIsland {

    public LevelNode[] islandNodes;
    public int pathDistToStart;
    public int pathDistToEnd;
    public LevelNodeType originalType;
    /// <summary>
    /// Set true on entry to ConnectToLevel and reset to false when no connection could be made.
    /// </summary>
    public bool isConnected;

    public bool ConnectToLevel(LevelEngine engine) {

        isConnected = true;
        // A score must beat 0 to be chosen, so when every node scores 0 bestNode stays null and
        // the method fails; ties keep the earlier node.
        int bestScore = 0;
        LevelNode bestNode = null;
        // Go through all nodes in island and find the most suitable node for connection
        foreach (LevelNode node in islandNodes) {
            int score = CalcNodeScore(node, engine.Nodes);
            if (score > bestScore) {
                bestScore = score;
                bestNode = node;
            }
        }

        if (bestNode != null) {
            // excludeTypeNone is true, so neighbours of type None are treated like missing cells.
            LevelNode northNode = LevelHelper.GetNeighbourAt(bestNode.Location, LevelDirection.North, engine.Nodes, true);
            LevelNode southNode = LevelHelper.GetNeighbourAt(bestNode.Location, LevelDirection.South, engine.Nodes, true);
            LevelNode eastNode  = LevelHelper.GetNeighbourAt(bestNode.Location, LevelDirection.East,  engine.Nodes, true);
            LevelNode westNode  = LevelHelper.GetNeighbourAt(bestNode.Location, LevelDirection.West,  engine.Nodes, true);

            // The ladder always goes on the lower node's edge facing the higher one; here the
            // island node is lower, so it gets the ladder on its own North edge.
            if (northNode != null && northNode.Elevation > bestNode.Elevation) {
                int eDif = Mathf.Abs(bestNode.Elevation - northNode.Elevation);
                if (eDif > 0 && eDif <= 4 && bestNode.NorthEdgeValue == LevelNodeEdgeValue.Empty) {
                    PlaceLadder(bestNode, LevelDirection.North, eDif);
                    return true;
                }
            }
            // Here the south neighbour is lower, so its North edge, which faces the island node,
            // takes the ladder.
            if (southNode != null && southNode.Elevation < bestNode.Elevation) {
                int eDif = Mathf.Abs(bestNode.Elevation - southNode.Elevation);
                if (eDif > 0 && eDif <= 4 && southNode.NorthEdgeValue == LevelNodeEdgeValue.Empty) {
                    PlaceLadder(southNode, LevelDirection.North, eDif);
                    return true;
                }
            }

            // For West and East either node may be the lower one, so each direction has one branch
            // per side.
            if (westNode != null) {
                int eDif = Mathf.Abs(bestNode.Elevation - westNode.Elevation);
                if (eDif > 0 && eDif <= 4 && 
                        (bestNode.Elevation > westNode.Elevation && westNode.EastEdgeValue == LevelNodeEdgeValue.Empty)) {
                    PlaceLadder(westNode, LevelDirection.East, eDif);
                    return true;
                }
                else if (eDif > 0 && eDif <= 4 && bestNode.Elevation < westNode.Elevation && bestNode.WestEdgeValue == LevelNodeEdgeValue.Empty) {
                    PlaceLadder(bestNode, LevelDirection.West, eDif);
                    return true;
                }
            }
            if (eastNode != null) {
                int eDif = Mathf.Abs(bestNode.Elevation - eastNode.Elevation);
                if (eDif > 0 && eDif <= 4 && 
                        (bestNode.Elevation > eastNode.Elevation && eastNode.WestEdgeValue == LevelNodeEdgeValue.Empty)) {
                    PlaceLadder(eastNode, LevelDirection.West, eDif);
                    return true;
                }
                else if (eDif > 0 && eDif <= 4 && bestNode.Elevation < eastNode.Elevation && bestNode.EastEdgeValue == LevelNodeEdgeValue.Empty) {
                    PlaceLadder(bestNode, LevelDirection.East, eDif);
                    return true;
                }
            }

        }

        // Reached when no best node exists or none of the four directions qualified; nothing was
        // placed.
        isConnected = false;
        return false;
    }

    /// <summary>
    /// Maps the height difference to an edge value: 1 Ladder, 2 DoubleLadder, 3 DownDrain, 4 Tree;
    /// any other value only logs an error and leaves the edge and isConnected unchanged.
    /// </summary>
    private void PlaceLadder(LevelNode node, LevelDirection dir, int eDif) {
        if (eDif == 1) {
            node.SetNodeEdgeValue(dir, LevelNodeEdgeValue.Ladder);
            isConnected = true;
        }
        else if (eDif == 2) {
            node.SetNodeEdgeValue(dir, LevelNodeEdgeValue.DoubleLadder);
            isConnected = true;
        }
        else if (eDif == 3) {
            node.SetNodeEdgeValue(dir, LevelNodeEdgeValue.DownDrain);
            isConnected = true;
        }
        else if (eDif == 4) {
            node.SetNodeEdgeValue(dir, LevelNodeEdgeValue.Tree);
            isConnected = true;
        }
        else {
            Debug.LogError("Cannot connect island, as elevation dif is too high or too low");
        }
    }

    /// <summary>
    /// Rates how well a node can link to a neighbour, trying North, South, East, West in that order
    /// and scoring only the first that qualifies. A neighbour outside the island adds 3 for North
    /// or South and 2 for East or West, and 4 - eDif clamped to 0..3 favours small steps. Example:
    /// a North neighbour outside the island and 2 higher scores 3 + 2 = 5; an East neighbour inside
    /// and 1 lower scores 0 + 3 = 3.
    /// </summary>
    private int CalcNodeScore(LevelNode node, LevelNode[,] levelNodes) {
        int score = 0;

        LevelNode northNode = LevelHelper.GetNeighbourAt(node.Location, LevelDirection.North, levelNodes, true);
        LevelNode southNode = LevelHelper.GetNeighbourAt(node.Location, LevelDirection.South, levelNodes, true);
        LevelNode eastNode  = LevelHelper.GetNeighbourAt(node.Location, LevelDirection.East,  levelNodes, true);
        LevelNode westNode  = LevelHelper.GetNeighbourAt(node.Location, LevelDirection.West,  levelNodes, true);

        // Same requirements ConnectToLevel later checks for North: the neighbour is higher and
        // this node's North edge is Empty.
        if (northNode != null && northNode.Elevation > node.Elevation && node.NorthEdgeValue == LevelNodeEdgeValue.Empty) {
            if (!IsNodeInIsland (northNode)) {
                score += 3;
            }
            // A difference of 4 or more adds nothing here, so such a pair can only score through
            // the outside-island bonus.
            int eDif = Mathf.Abs(node.Elevation - northNode.Elevation);
            if (eDif > 0) {
                score += Mathf.Clamp(4-eDif, 0, 3);
            }
        }
        else if (southNode != null && southNode.Elevation < node.Elevation && southNode.NorthEdgeValue == LevelNodeEdgeValue.Empty) {
            if (!IsNodeInIsland (southNode)) {
                score += 3;
            }
            int eDif = Mathf.Abs(node.Elevation - southNode.Elevation);
            if (eDif > 0) {
                score += Mathf.Clamp(4-eDif, 0, 3);
            }
        }
        else if (eastNode != null && (eastNode.Elevation < node.Elevation && eastNode.WestEdgeValue == LevelNodeEdgeValue.Empty ||
                eastNode.Elevation > node.Elevation && node.EastEdgeValue == LevelNodeEdgeValue.Empty)) {
            if (eastNode.Elevation < node.Elevation && eastNode.WestEdgeValue == LevelNodeEdgeValue.Empty ||
                eastNode.Elevation > node.Elevation && node.EastEdgeValue == LevelNodeEdgeValue.Empty) {
                if (!IsNodeInIsland (eastNode)) {
                    score += 2;
                }
                int eDif = Mathf.Abs(node.Elevation - eastNode.Elevation);
                if (eDif > 0) {
                    score += Mathf.Clamp(4-eDif, 0, 3);
                }
            }
        }
        else if (westNode != null) {
            if (westNode.Elevation < node.Elevation && westNode.EastEdgeValue == LevelNodeEdgeValue.Empty ||
                westNode.Elevation > node.Elevation && node.WestEdgeValue == LevelNodeEdgeValue.Empty) {
                if (!IsNodeInIsland (westNode)) {
                    score += 2;
                }
                int eDif = Mathf.Abs(node.Elevation - westNode.Elevation);
                if (eDif > 0) {
                    score += Mathf.Clamp(4-eDif, 0, 3);
                }
            }
        }

        return score;
    }

    /// <summary>
    /// Linear scan of islandNodes comparing each entry with ==.
    /// </summary>
    private bool IsNodeInIsland(LevelNode node) {
        foreach (LevelNode islandNode in islandNodes) {
            if (node == islandNode) {
                return true;
            }
        }

        return false;
    }
}
