using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This Gameplay pattern starts off in the midle of your path to the end trigger that needs to be triggered before progress can be made
// The current logic: A door trigger is placed in a chokepoint and specifically:
// 1) Must Choose a chokepoit that has a path  before ane after choke
// 2) the chokepoit must not create a barrier where no trigger can remain on the main path
// The door is placed in the closest position to the center of the choke point allowing for bi-camental support on the exploration
// 3) The door is placed if the connecting tile (next tile to the east) is either equal in elevation or offers a connecting ladder in either direction 
// the trigger is placed if the following is true:
// 3) is not the main path
// 4) the pattern will generate more to the left to the lvel to encourage let right flow in levels
// the door placement try to find the closest tile to the center of the chokepoint but not bisecting the path
// the trigger is placed on the furthest tile from the doo that is closest to the end point not cruising the endpoint

public class TimedGate : GameplayPattern
{ 
    /// <summary>
    /// Added to the gameplay points that Setup returns when a door is placed.
    /// </summary>
    int triggerGameplayPointCost = 15;

    public override GameplayPatternType PatternType
    {
        get
        {
            return GameplayPatternType.TimedGate;
        }
    }


    /// <summary>
    /// Scores a rect for a gated choke point. The rect must have a north (column) choke point, walled
    /// on its east edges, away from both level edges and be reachable from the main path start. A
    /// trial wall checks that a door fits and that the far side still reaches the main path end.
    /// </summary>
    public override int CalcRectScore(LevelPlateauRect rect, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects, List<LevelNode>houseNode, Level level, bool isEndLevel){
        //gets the main path 
    
        LevelPoint from = new LevelPoint(Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.from.y), Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.from.x));
        PathFinding pf = new PathFinding(level.Nodes);

        int value = 0;
		bool houseIntersect =false;

		foreach (LevelPlateauRect house in houseRects) {
	     if (house.Intersect(rect)) {
		   houseIntersect = true;
            break;
         }
       }

        //Check if rect has a chokepoint AND is not the main rect (main rect is where mainpath end and start)
        if (!houseIntersect)
        {
            // col > 8 leaves room on the west for the trigger, and the path check ignores doors so
            // existing gates do not hide reachability.
            if ((rect.chokePoint != null) && (rect.chokePoint.dir == LevelDirection.North) && rect.min.col > 8 && rect.max.col < level.Nodes.GetLength(1) - 3 && pf.GetPathIgnoreDoors(level.Nodes[from.row, from.col], level.Nodes[rect.row, rect.col], null) != null)
            {
                // don't allow the placement of a TimedGate on the lit latform in of the end level
                if (!(isEndLevel && (rect.col + rect.width) >= level.Nodes.GetLength(1) - 11))
                    {

                    bool buttonPlaceable = true;

                    // Make sure there's no DownDrain or Ladder touching the choke point
                    for (int i = rect.chokePoint.startPoint.row; i < rect.chokePoint.startPoint.row + rect.chokePoint.numNodes; i++)
                    {
                            // Any ladder, drain, tree, door or patrol node on the choke edge rules
                            // it out, since the door would replace that edge.
                            if (level.Nodes[i, rect.chokePoint.startPoint.col].EastEdgeValue == LevelNodeEdgeValue.Ladder  // ladder now can be single, double, triple, or quad
                            || level.Nodes[i, rect.chokePoint.startPoint.col].EastEdgeValue == LevelNodeEdgeValue.DoubleLadder
                            || level.Nodes[i, rect.chokePoint.startPoint.col].EastEdgeValue == LevelNodeEdgeValue.DownDrain
                            || level.Nodes[i, rect.chokePoint.startPoint.col].EastEdgeValue == LevelNodeEdgeValue.Tree
                            || Door.IsDoorEdgeValue(level.Nodes[i,rect.chokePoint.startPoint.col].EastEdgeValue)
                            || level.Nodes[i,rect.chokePoint.startPoint.col].IsAIPatrolNode
                            )
                        {
                            buttonPlaceable = false;                        
                        }
                    }


                    if (buttonPlaceable)
                    {
                        bool valid = true;
                        LevelNode aboveDoor = null;
                        List<LevelNode> walls = new List<LevelNode>();
                        int col = rect.chokePoint.startPoint.col;
                        for (int i = rect.chokePoint.startPoint.row; i < rect.chokePoint.startPoint.row + rect.chokePoint.numNodes; i++)
                        {
                            if (level.PlacementHelper.EvaluateNodeEdge(level.Nodes[i,col], LevelNodeEdgeValue.AltWall, LevelDirection.East))
                            {
                                // Walls are set for real here so the path test below runs against
                                // the gated layout; they are always removed after the test,
                                // whatever it finds.
                                level.Nodes[i, col].SetNodeEdgeValue(LevelDirection.East, LevelNodeEdgeValue.AltWall);
                                walls.Add(level.Nodes[i, col]);
                                // Check to see if it's a potential above the door node;  the potential above node needs to free itself be in the same elevation or has a ladder above
                                if (aboveDoor == null)
                                {
                                    LevelNode aboveDoorTemp = level.Nodes[i, col].GetNeighbour(level.Nodes, LevelDirection.East);
                                    // The door opens onto the first east neighbour that sits at
                                    // the same elevation; without one no door can connect.
                                    if (aboveDoorTemp != null && aboveDoorTemp.Elevation == level.Nodes[i, col].Elevation )
                                    {
                                        aboveDoor = aboveDoorTemp;

                                    }
                                }
                            }
                            else
                            {
                                valid = false;
                                break;
                            }
                        }
                        if (valid)
                        {
                            if (aboveDoor == null)
                            {
                                valid = false;
                            }
                            else
                            {
                                LevelPoint to = new LevelPoint(Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.to.y), Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.to.x));
                                if (pf.GetPathIgnoreDoors(aboveDoor, level.Nodes[to.row, to.col], null) == null)
                                {
                                    valid = false;
                                }
                            }
                        }
                        foreach (LevelNode wall in walls)
                        {
                            // Undoes the trial walls so scoring leaves the grid unchanged.
                            wall.EastEdgeValue = LevelNodeEdgeValue.Empty;
                        }
                        if (valid)
                        {
                            value += CalcUsageScore(rect, usedRects);
                            // Narrower choke points score higher: 1 node gives +80, 5 or more give
                            // 0.
                            value += Mathf.Clamp(5 - rect.chokePoint.numNodes,0,5)*20;
                            value += CalcChokepointElevationScore(level, rect, 150f);
                            value += CalcChokepointObjectDensityScore(level, rect, 30f);
                            value += CalcChokepointNotChunkTypeScore(level, rect, LevelChunkType.RectangleRoom, 100f);
                        }
                    }
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Walls the whole choke point, then replaces one wall with a triggered door and places its
    /// trigger west of it. Returns the points used.
    /// </summary>
    public override int Setup(LevelPlateauRect rect, Level level) {
        if (rect.chokePoint == null){
            Debug.LogError("Cannot setup on rect, because rect has no choke-point!");
            return 0;
        }
        // Setup Path-finding
        PathFinding pf = new PathFinding(level.Nodes);
        LevelPoint from = new LevelPoint(Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.from.y), Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.from.x));
        LevelPoint to = new LevelPoint(Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.to.y), Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.to.x));
        // Block select potential door positions
        int col = rect.chokePoint.startPoint.col;
        for (int i = rect.chokePoint.startPoint.row; i < rect.chokePoint.startPoint.row + rect.chokePoint.numNodes; i++)
        {
            bool valid = true;
            bool canClear = true;
            // The end flag tile is never walled, so the level end stays open; a key or door
            // trigger keeps its objects but still gets the wall.
            if (level.Nodes[i,col].ObjectTypes.Count > 0)
            {
                foreach(LevelNodeObjectType type in level.Nodes[i,col].ObjectTypes)
                {
                    if (type == LevelNodeObjectType.EndFlag)
                    {
                        valid = false;
                        break;
                    }
                    if (type == LevelNodeObjectType.Key || type == LevelNodeObjectType.DoorTrigger)
                    {
                        canClear = false;
                    }
                }
            }
            if (valid)
            {
                if (canClear)
                    level.Nodes[i,col].ClearObjectTypes(level.ChunkDB);
                level.Nodes[i, col].SetNodeEdgeValue(LevelDirection.East, LevelNodeEdgeValue.AltWall);
            }
        }

        // Determine potential door positions
        List<LevelPoint> potentialDoorPoints = new List<LevelPoint>();
        for (int i = rect.chokePoint.startPoint.row; i < rect.chokePoint.startPoint.row + rect.chokePoint.numNodes; i++)
        {
            // A door row must be reachable from the start on its west side and must reach the end
            // from its east side, ignoring doors.
            PathFinding.Node[] pathToPotential = pf.GetPathIgnoreDoors(level.Nodes[from.row,from.col], level.Nodes[i, col], null);
            if (pathToPotential != null)
            {               
                PathFinding.Node[] pathFromPotential = pf.GetPathIgnoreDoors(level.Nodes[i, col + 1], level.Nodes[to.row,to.col], null);
                if (pathFromPotential != null)
                {
                    // The two sides must be level or joined by a ladder, or the door would open
                    // onto an unusable drop.
                    if (level.Nodes[i, col+1].Elevation == level.Nodes[i,col].Elevation ||
                        level.Nodes[i, col].HasLadderAnySize(LevelDirection.East) ||
                        level.Nodes[i, col + 1].HasLadderAnySize(LevelDirection.West))
                    {
                        potentialDoorPoints.Add(new LevelPoint(i, col));
                    }
                }
            }
        }
        if (potentialDoorPoints.Count > 0){
            // The door goes in the candidate row nearest the middle of the choke point; ties keep
            // the first candidate found.
            int row = rect.chokePoint.startPoint.row + (rect.chokePoint.numNodes/2);

            //place door
            int optimumValue = int.MaxValue;
            LevelPoint doorPoint = new LevelPoint();

            foreach (LevelPoint pdp in potentialDoorPoints)
            {
                
                    if (Mathf.Abs(row - pdp.row) < optimumValue)
                    {
                        optimumValue = Mathf.Abs(row - pdp.row);
                        doorPoint.row = pdp.row;
                        doorPoint.col = col;
                    }
            }
            int doorRow = doorPoint.row;
            level.Nodes[doorRow, col].SetNodeEdgeValue(LevelDirection.East, LevelNodeEdgeValue.TriggeredDoor);
            LevelNode eastNode = level.Nodes[doorRow, col + 1];
            if (eastNode != null)
            {
                // Clears the matching west edge of the east neighbour so the two sides of the edge
                // agree.
                eastNode.SetNodeEdgeValue(LevelDirection.West, LevelNodeEdgeValue.Empty);
            }

            //place trigger
            if (!PlaceTrigger(level, rect, doorPoint))
            {
                Debug.LogWarning("Could not place trigger, removing door");
                level.Nodes[doorPoint.row, doorPoint.col].ClearObjectTypes(level.ChunkDB);
                level.Nodes[doorPoint.row, doorPoint.col].SetNodeEdgeValue(LevelDirection.East, LevelNodeEdgeValue.Empty);
                // Trigger failed: returns a reduced cost, one less than the choke width.
                return rect.chokePoint.numNodes - 1;
            } 
        }
        else
        {
            Debug.LogWarning("No potential locations for Door!");
            for (int i = rect.chokePoint.startPoint.row; i < rect.chokePoint.startPoint.row + rect.chokePoint.numNodes; i++)
            {
                if (level.Nodes[i, col].EastEdgeValue == LevelNodeEdgeValue.AltWall)
                {
                    level.Nodes[i, col].EastEdgeValue = LevelNodeEdgeValue.Empty;
                }
            }
            return 0;
        }
        return rect.chokePoint.numNodes + this.triggerGameplayPointCost;
    }

    /// <summary>
    /// Picks the trigger tile west of the door, reachable from the start, and 4 to 14 steps from
    /// the door. The score rewards tiles whose path from the start is longer than the path to the
    /// door, tiles farther from the door, and tiles far from the main path. Returns false when no
    /// tile scores above zero.
    /// </summary>
    bool PlaceTrigger(Level level, LevelPlateauRect rect, LevelPoint doorPoint){
        PathFinding pf = new PathFinding(level.Nodes);
        LevelPoint start = level.StartPoint;
        LevelPoint end = level.EndPoint;
        LevelNode from = level.Nodes[start.row, start.col];
        LevelNode to = level.Nodes[doorPoint.row, doorPoint.col];
        List<LevelNode> pickups = CollectPickups(level);

        PathFinding.Node[] pathToDoor = pf.GetPathIgnoreDoors(from, to, null);
        int doorPathLen = pathToDoor.Length;


        // Rough place based on farthest distance
        int selectedValue = 0;
        LevelPoint selectedNode = new LevelPoint();
        for (int r = 0; r < level.Nodes.GetLength(0); r++)
        {
            // Stops two columns short of the door so the trigger stays on the start side.
            for(int c = 0; c < doorPoint.col - 1; c++)
            {
                LevelNode n = level.Nodes[r, c];
                int value = 0;
                if (level.PlacementHelper.EvaluateNode(n,LevelNodeObjectType.DoorTrigger))
                {
                    
                    PathFinding.Node[] pathToNode = pf.GetPathIgnoreDoors(from, n, null);
                    PathFinding.Node[] pathFromNode = pf.GetPathIgnoreDoors(n, to, null);

                    if (pathToNode != null && pathFromNode != null && pathFromNode.Length >= 4 && pathFromNode.Length<15)
                    {
                            if (pathToNode.Length > doorPathLen)
                            {
                                value += pathToNode.Length - doorPathLen;
                            }
                            if (pathFromNode.Length < 15)
                            {
                                value += pathFromNode.Length - 4;
                            }                            
                        value += Mathf.RoundToInt(level.ChunkDB.GetChunk<MainPathChunk>().Path.ClosestDistanceToPoint(new LevelPoint(n.Row, n.Col)));

                        if (value > selectedValue)
                        {
                            selectedValue = value;
                            selectedNode = new LevelPoint(n.Row, n.Col);
                        }                                        
                    }
                }
            }
            
        }
        if (selectedValue > 0)
        {
            level.Nodes[selectedNode.row, selectedNode.col].AddObjectType(LevelNodeObjectType.DoorTrigger, level.ChunkDB);
            return true;
        }
        Debug.LogError("Could not find location for DoorTrigger!");
        return false;
    }
}
