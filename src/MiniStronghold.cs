using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A MiniStronghold Gameplay pattern is the same as a 
/// Stronghold buit on a smaller scale
/// </summary>
public class MiniStronghold : GameplayPattern {
	GpPlateau gpPlateau;
	public override GameplayPatternType PatternType {
        get {
            return GameplayPatternType.MiniStronghold;
        }
    }

    /// <summary>
    /// Scores a candidate rect for a fort; zero means it must not be used. The fort is a 3x3 walled
    /// block around the rect centre with guards two tiles out, so the rect must be at least 5x5.
    /// </summary>
    public override int CalcRectScore(LevelPlateauRect rect, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects, List<LevelNode>houseNode, Level level, bool isEndLevel) {
		int value = 0;
		bool houseIntersect =false;
		// True while no blocking object was found at the centre.
		bool centreClear = true;
		bool hit = false;
		foreach (LevelPlateauRect house in houseRects) {
		    if (house.Intersect(rect)) {
		        houseIntersect = true;
                break;
            }
        }

		// Check to avoid overlapping mini strohgold and small strongholds
		//
		if (!houseIntersect && rect.width >=5 && rect.height >=5) {
			// don't allow the placement of a MiniStronghold on the lit latform in of the end level
	        if (!(isEndLevel && (rect.col + rect.width) >= level.Nodes.GetLength(1) - 11)) {
				// Integer halves pick the centre; a 5x5 rect at row 10, col 20 gives centre (12,
				// 22).
				LevelPoint center= new LevelPoint(rect.min.row + (rect.height/2),rect.min.col + (rect.width /2));
				bool canPlace = (true);
				//check if theres anything else on the edge or immedialtly bordering it 
				for(int r = center.row -1; r <= center.row +1 ; r++) {
			    		for(int c = center.col -1; c <= center.col +1; c++){
			        		// Any wall on the 3x3 block around the centre rejects the rect,
			        		// because the fort walls would merge with existing ones.
			        		if(level.Nodes[r,c].HasWallAnyTypeAnyDirection()){
			            		canPlace = false;
			            		break;
			        		}
			   		}
				}
				// if the tile is empty of any walls then check if there are roos or existing objectsthat we want to avoid
				if(canPlace){
					// Check for Neighbour rooms that will cut the structure
				    for(int r = center.row -1; r <= center.row +1 ; r++) {
			            // Each test asks whether an AltWall could go on that edge; if even one of
			            // the fort's twelve outer edges is refused, the rect is rejected.
			            if(!level.PlacementHelper.EvaluateNodeEdge(level.Nodes[r,center.col+1],LevelNodeEdgeValue.AltWall,LevelDirection.East )){
							canPlace = false;
						    break;
						}
						if(!level.PlacementHelper.EvaluateNodeEdge(level.Nodes[r,center.col-1],LevelNodeEdgeValue.AltWall,LevelDirection.West)){
							canPlace = false;
						     break;
						}
				    }
					for(int c = center.col -1; c <= center.col+1 ; c++) {
			            if(!level.PlacementHelper.EvaluateNodeEdge(level.Nodes[center.row-1,c],LevelNodeEdgeValue.AltWall,LevelDirection.South )) {
							canPlace = false;
						    break;
						}
						if(!level.PlacementHelper.EvaluateNodeEdge(level.Nodes[center.row+1,c],LevelNodeEdgeValue.AltWall,LevelDirection.North )) {
							canPlace = false;
						     break;
						}
				     }
					// check if there are rooms 
                    for(int r = center.row -1; r <= center.row +1 ; r++) {
    			    		for(int c = center.col -1; c <= center.col +1; c++){
							// A room chunk or the end area under the 3x3 block would be cut by the
							// fort walls.
							LevelNode node = level.Nodes[r,c];
							LevelChunk chunk = level.ChunkDB.GetChunk(node.ChunkId);
			    			if(chunk.ChunkType == LevelChunkType.EllipseRoom || chunk.ChunkType == LevelChunkType.RectangleRoom || chunk.ChunkType == LevelChunkType.EndLevelArea ){
			            		hit = true;
			            		break;
			        		}
    			     	}

					}
					// check if there are any objects are in the area
                    if(!hit){
                        LevelNode centernode = level.Nodes[center.row,center.col];
                        //check if there are object types in the node
                        if( centernode.ObjectTypes.Count >0){
                            // Only the centre node is checked for objects, since that is where the
                            // chest goes.
                            if(centernode.ObjectTypes.Contains(LevelNodeObjectType.CampFire) ||centernode.ObjectTypes.Contains(LevelNodeObjectType.DoorTrigger) || 
                                centernode.ObjectTypes.Contains(LevelNodeObjectType.EndFlag)|| centernode.ObjectTypes.Contains(LevelNodeObjectType.GruntEnemy)||
                                centernode.ObjectTypes.Contains(LevelNodeObjectType.GoldChest) || centernode.ObjectTypes.Contains(LevelNodeObjectType.Key)||
                                centernode.ObjectTypes.Contains(LevelNodeObjectType.MetalChest) || centernode.ObjectTypes.Contains(LevelNodeObjectType.WoodChest) )
                                {
                                     centreClear = false;
                                 }
                        }
                    }
                }
					// if we've met all conditions to place the Mini - Stronghold		
			    if(canPlace && !hit && centreClear){
			        // Rects in the middle third of the level get +50 and rects in the last third
			        // get +100, favouring placement near the end.
			        value += CalcUsageScore(rect, usedRects);
			    	value += CalcRectObjectDensityScore(level,rect, 100.0f);
					// award points if its closer to the end
                    if (rect.min.col > level.Nodes.GetLength(1)/3){
                          value += 50;
                      }
                      if(rect.min.col > (level.Nodes.GetLength(1)/3) *2){
                          value +=50;
                      }
				}
			}
		}	
		return value;
    }
/// <summary>
/// Setups up the rooms elements and features
/// </summary>
/// <param name="rect">Rect.</param>
/// <param name="level">Level.</param>
    public override int Setup(LevelPlateauRect rect, Level level) {

        // Builds the fort on a rect that scored above zero: chest, walls, two gaps, an interest
        // zone and two guards. Returns the cost of 30.
        LevelPoint center = new LevelPoint(rect.min.row + (rect.height/2),rect.min.col + (rect.width /2) );
        // Chest odds: gold 18%, metal 32%, wood 50%.
        float chance = Random.value;
        LevelNodeObjectType nodeObjTptype;
        if (chance < 0.18f)
        {
            // gold
            nodeObjTptype = LevelNodeObjectType.GoldChest;
        }
        else if (chance < 0.5f)
        {
            // metal
            nodeObjTptype = LevelNodeObjectType.MetalChest;
        }
        else
        {
            // wood
            nodeObjTptype = LevelNodeObjectType.WoodChest;
        }
		// packages the room center with contents
        level.Nodes[center.row, center.col].AddObjectType(nodeObjTptype, level.ChunkDB);
		// places Walls on all the edge
		 for(int r = center.row -1; r <= center.row +1 ; r++) {
			     	// Walls go on the outer edges of the 3x3 block, so the chest tile itself keeps
			     	// no walls.
			     	level.Nodes[r,center.col +1].EastEdgeValue = LevelNodeEdgeValue.AltWall; 
				    level.Nodes[r,center.col -1].WestEdgeValue = LevelNodeEdgeValue.AltWall;
	    }
		for(int c = center.col -1; c <= center.col+1 ; c++) {
				   level.Nodes[center.row - 1,c].SouthEdgeValue = LevelNodeEdgeValue.AltWall; 
				   level.Nodes[center.row +1,c].NorthEdgeValue = LevelNodeEdgeValue.AltWall; 
	    }
		// create an InterestZone 
		// this will allow the enemies on the field to react better
		 level.ChunkDB.interestZones.Add(new InterestZoneData(center ,new LevelPoint(2,2)));
		// then create a hole in one of the block in the wall 
		// north or south should be more appropriotae 
		// for the north forming a new wall between sections
	    if (Random.value < 0.5f) {
             // One gap on the north/south side and one on the east/west side, so the fort always
             // has exactly two openings.
             level.Nodes[center.row + 1, center.col].NorthEdgeValue = LevelNodeEdgeValue.Empty;

         } else {
             level.Nodes[center.row - 1, center.col].SouthEdgeValue = LevelNodeEdgeValue.Empty;

         }
		// for the east and west
		if (Random.value <0.5f) {
             level.Nodes[center.row , center.col+1].EastEdgeValue = LevelNodeEdgeValue.Empty;

         } else {
             level.Nodes[center.row , center.col -1].WestEdgeValue = LevelNodeEdgeValue.Empty;

         }
	
		// place 2 warriors patroling the inside
	
		 level.Nodes[center.row - 2, center.col -2].AddObjectType(LevelNodeObjectType.WarriorEnemy,level.ChunkDB);
       	 // Both guards walk the same four corners two tiles out from the centre in ping-pong mode.
       	 // They start on opposite corners and run in opposite orders, so they stay apart.
       	 int agentID = level.ChunkDB.RegisterAIAgent(AIAgentType.WarriorEnemy, level.Nodes[center.row - 2, center.col -2], level.Nodes, AIPathMode.PingPong);
         level.ChunkDB.RegisterAIPathWaypoint(agentID, level.Nodes[center.row - 2, center.col -2], 2f, level.Nodes);
		 level.ChunkDB.RegisterAIPathWaypoint(agentID, level.Nodes[center.row - 2, center.col + 2], 2f, level.Nodes);
		 level.ChunkDB.RegisterAIPathWaypoint(agentID, level.Nodes[center.row + 2, center.col + 2], 2f, level.Nodes);
		 level.ChunkDB.RegisterAIPathWaypoint(agentID, level.Nodes[center.row + 2, center.col - 2], 2f, level.Nodes);

		 level.Nodes[center.row + 2, center.col + 2].AddObjectType(LevelNodeObjectType.WarriorEnemy,level.ChunkDB);
         agentID = level.ChunkDB.RegisterAIAgent(AIAgentType.WarriorEnemy, level.Nodes[center.row + 2, center.col +2], level.Nodes, AIPathMode.PingPong);
         level.ChunkDB.RegisterAIPathWaypoint(agentID, level.Nodes[center.row +2, center.col +2], 2f, level.Nodes);
		 level.ChunkDB.RegisterAIPathWaypoint(agentID, level.Nodes[center.row +2 , center.col - 2], 2f, level.Nodes);
	     level.ChunkDB.RegisterAIPathWaypoint(agentID, level.Nodes[center.row - 2, center.col -2], 2f, level.Nodes);
		 level.ChunkDB.RegisterAIPathWaypoint(agentID, level.Nodes[center.row - 2, center.col + 2], 2f, level.Nodes);
	
      	return 30;

    }
}
