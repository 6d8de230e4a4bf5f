using UnityEngine;
using System.Collections.Generic;

public class LevelPlacementHelper {

	private LevelNode[,] nodes;
	private LevelNode startNode;
	private LevelNode endNode;
	private PathFinding pf;

	private LevelChunkDB chunkDB;

	public LevelPlacementHelper (LevelNode[,] nodes, LevelChunkDB chunkDB){
		
		// The map is shared by reference, so the temporary edits made by the checks below act on
		// the caller's grid.
		this.nodes = nodes;
		this.chunkDB = chunkDB;
		pf = new PathFinding (nodes);
		
		//Find the node with the start flag in it
		for (int r = 0; r < nodes.GetLength (0); r++) {
			for (int c = 0; c < nodes.GetLength (1); c++) {
				if (nodes [r, c].ObjectTypes.Contains (LevelNodeObjectType.StartFlag)) {
					startNode = nodes [r, c];
				}
				if(nodes[r, c].ObjectTypes.Contains(LevelNodeObjectType.EndFlag)){
					endNode = nodes[r, c];
				}
				if(startNode != null && endNode != null){
					break;
				}
			}
			if(startNode != null && endNode != null){
				break;
			}
		}
	}

	/// <summary>
	/// Gets the closest node from node, that satisfies the 'type'.
	/// </summary>
	/// <returns>The closest free node.</returns>
	/// <param name="node">Node.</param>
	/// <param name="type">Type.</param>
	public LevelNode GetClosestFreeNode(LevelNode node, LevelNodeObjectType type, int range){

		// The starting node itself wins at distance 0 when it already satisfies the type.
		if (EvaluateNode (node, type)) {
			return node;
		}

		LevelNode foundNode = null;
		int dist = int.MaxValue;
		int minRow = Mathf.Max (0, node.Row - range);
		int maxRow = Mathf.Min (nodes.GetLength (0) - 1, node.Row + range);
		int minCol = Mathf.Max (0, node.Col - range);
		int maxCol = Mathf.Min(nodes.GetLength(1) - 1, node.Col + range);
		
		//Found node to the north
		for (int r = node.Row; r <= maxRow; r++) {
			if(EvaluateNode(nodes[r, node.Col], type)){
				int newDist = r - node.Row;
				if(newDist < dist){
					dist = newDist;
					foundNode = nodes[r, node.Col];
				}
			}
		}

		for (int r = node.Row; r >= minRow; r--) {
			if(EvaluateNode(nodes[r, node.Col], type)){
				int newDist = node.Row - r;
				// Ties on later axes replace the current pick with a 25% chance so equal
				// candidates are not always chosen in the same order. The north scan has no tie
				// rule because it runs first.
				if(newDist < dist || (newDist == dist && Random.value <= 0.25f)){
					dist = newDist;
					foundNode = nodes[r, node.Col];
				}
			}
		}

		for (int c = node.Col; c <= maxCol; c++) {
			if(EvaluateNode(nodes[node.Row, c], type)){
				int newDist = c - node.Col;
				if(newDist < dist || (newDist == dist && Random.value <= 0.25f)){
					dist = newDist;
					foundNode = nodes[node.Row, c];
				}
			}
		}

		for (int c = node.Col; c >= minCol; c--) {
			if(EvaluateNode(nodes[node.Row, c], type)){
				int newDist = node.Col - c;
				if(newDist < dist || (newDist == dist && Random.value <= 0.25f)){
					dist = newDist;
					foundNode = nodes[node.Row, c];
				}
			}
		}
		
		return foundNode;
	}

	public bool EvaluateNode(LevelNode node, LevelNodeObjectType type){
		
		//All objects cannot spawn on a node, which already has an object
		if(node.ObjectTypes.Count > 0)
			return false;
		
		//All objects cannot spawn on void
		if(node.Type == LevelNodeType.Void)
			return false;
		
		switch(type){
		case LevelNodeObjectType.BearTrap:
			//Bear traps cannot spawn on houses
			if(node.Type == LevelNodeType.House)
				return false;
			
			//Bear traps cannot touch a ladder
			if(DoesNodeTouchLadder(node))
				return false;
			
			//Bear traps cannot be put behind a tile
			if(IsNodeBehindTile(node))
				return false;
			
			//Bear traps cannot be behind walls
			if(IsNodeBehindWall(node))
				return false;

			LevelNode square = node.GetNeighbour(nodes, LevelDirection.South);
			
			//Bear traps cannot spawn when a bell tower is south of them
			if(square != null && square.ObjectTypes.Count > 0 && square.ObjectTypes.Contains(LevelNodeObjectType.BellTower))
				return false;
			
			//If the found node is on the main path, it is deemed unfit.
			if(IsNodeOnMainPath(node))
				return false;
			
			break;
		case LevelNodeObjectType.BellTower:
			if(node.IsAIPatrolNode)
				return false;
			
			//Stones cannot spawn on houses
			if(node.Type == LevelNodeType.House)
				return false;
			
			//Bells cannot spawn next to houses
			if(IsNeighbourToHouse(node))
				return false;
			
			//Stones cannot touch a ladder
			if(DoesNodeTouchLadder(node))
				return false;
			
			//Stones cannot be put behind a tile
			if(IsNodeBehindTile(node))
				return false;
			
			//Stones cannot be placed if the neighbouring nodes do not have the same height
			if(!HasNeighboursWithSameElevation(node))
				return false;
			
			
			LevelNode square1 = node.GetNeighbour(nodes, LevelDirection.North);
			
			//Stones cannot spawn behind bear traps, campfires, door triggers, endflags, chests, keys, or ladders
			if(square1 != null && square1.ObjectTypes.Count > 0){
				if(square1.ObjectTypes.Contains(LevelNodeObjectType.BearTrap)){
					return false;
				}
				else if(square1.ObjectTypes.Contains(LevelNodeObjectType.CampFire)){
					return false;
				}
				else if(square1.ObjectTypes.Contains(LevelNodeObjectType.DoorTrigger)){
					return false;
				}
				else if(square1.ObjectTypes.Contains(LevelNodeObjectType.EndFlag)){
					return false;
				}
				else if(square1.ObjectTypes.Contains(LevelNodeObjectType.GoldChest)){
					return false;
				}
				else if(square1.ObjectTypes.Contains(LevelNodeObjectType.Key)){
					return false;
				}
				else if(square1.ObjectTypes.Contains(LevelNodeObjectType.MetalChest)){
					return false;
				}
				else if(square1.ObjectTypes.Contains(LevelNodeObjectType.WoodChest)){
					return false;
				}
				else if(square1.HasLadderAnySizeAnyDirection()){
					return false;
				}
			}
			
			LevelNode square2 = node.GetNeighbour(nodes, LevelDirection.South);
			
			//Stones cannot spawn in front of trees and in front of other bells
			if(square2 != null && square2.ObjectTypes.Count > 0){
				if(square2.ObjectTypes.Contains(LevelNodeObjectType.Tree)){
					return false;
				}
				else if(square2.ObjectTypes.Contains(LevelNodeObjectType.BellTower)){
					return false;
				}
			}
			
			//Stones cannot spawn on main path
			if(IsNodeOnMainPath(node))
				return false;
			
			if(IsNodeOnSideQuestPath(node))
				return false;
			
			break;
		case LevelNodeObjectType.Bush:
			if(node.IsAIPatrolNode)
				return false;
			
			//Poisonous Bushes cannot spawn on houses
			if(node.Type == LevelNodeType.House)
				return false;
			
			//Poisonous Bushes cannot touch a ladder
			if(DoesNodeTouchLadder(node))
				return false;
			
			//Poisonous Bushes cannot be put behind a tile
			if(IsNodeBehindTile(node))
				return false;
			
			//If the found node is on the main path, it is deemed unfit.
			if(IsNodeOnMainPath(node))
				return false;
			
			if(IsNodeOnSideQuestPath(node))
				return false;
			
			break;
			
		case LevelNodeObjectType.CampFire:
			//Campfires cannot spawn on houses
			if(node.Type == LevelNodeType.House)
				return false;
			
			//Campfires cannot touch a ladder
			if(DoesNodeTouchLadder(node))
				return false;
			
			//Campfires cannot be put behind a tile
			if(IsNodeBehindTile(node))
				return false;
			
			//Campfires cannot be behind walls
			if(IsNodeBehindWall(node))
				return false;
			
			break;
		case LevelNodeObjectType.DoorTrigger:
			if(node.IsAIPatrolNode)
				return false;
			
			//Doors cannot touch a ladder
			if(DoesNodeTouchLadder(node))
				return false;
			
			//Door triggers cannot be put behind a tile
			if(IsNodeBehindTile(node))
				return false;
			
			//Doors cannot be on walls
			if(IsNodeBehindWall(node))
				return false;
			
			//Doors cannot be in void
			if(!PathFromStartExists(node, false))
				return false;
			
			// IsSouthNeighbourEmpty looks at Row-1, so rows grow northward; a node on row 0 never
			// passes this check.
			if(!IsSouthNeighbourEmpty(node))
				return false;
			
			break;
		case LevelNodeObjectType.GruntEnemy:
			//Enemies can spawn anywhere
			break;
			
		case LevelNodeObjectType.WoodChest:
		case LevelNodeObjectType.MetalChest:
		case LevelNodeObjectType.GoldChest:
			if(node.IsAIPatrolNode)
				return false;
			
			//Chests cannot touch a ladder
			if(DoesNodeTouchLadder(node))
				return false;
			
			//Chests cannot be put behind a tile
			if(IsNodeBehindTile(node))
				return false;
			
			//Chests cannot be on walls
			if(IsNodeBehindWall(node))
				return false;
			
			//Chests cannot be in void
			if(!PathFromStartExists(node, true))
				return false;
			
			if(node.Type == LevelNodeType.EndBossArea)
				return false;
			
			break;
		case LevelNodeObjectType.CrystalShard:
			if(node.IsAIPatrolNode)
				return false;
			
			//Crystals cannot touch a ladder
			if(DoesNodeTouchLadder(node))
				return false;
			
			//Crystals cannot be put behind a tile
			if(IsNodeBehindTile(node))
				return false;
			
			//Crystals cannot be on walls
			if(IsNodeBehindWall(node))
				return false;
			
			//Crystals cannot be in void
			if(!PathFromStartExists(node, true))
				return false;
			
			//Crystals need to have an empty space in front of them
			if(!IsNorthNeighbourEmpty(node))
				return false;
			
			//Crystals cannot spawn in the end boss area
			if(node.Type == LevelNodeType.EndBossArea)
				return false;
			
			break;
		case LevelNodeObjectType.Key:
			if(node.IsAIPatrolNode)
				return false;
			
			//Keys cannot touch a ladder
			if(DoesNodeTouchLadder(node))
				return false;
			
			//Keys cannot be put behind a tile
			if(IsNodeBehindTile(node))
				return false;
			
			//Keys cannot be on walls
			if(IsNodeBehindWall(node))
				return false;
			
			//Keys cannot be in void
			if(!PathFromStartExists(node, false))
				return false;
			
			if(!IsSouthNeighbourEmpty(node))
				return false;
			
			break;
			
		case LevelNodeObjectType.LampPost:
			if(node.IsAIPatrolNode)
				return false;
			
			//Lamp Posts cannot spawn on houses
			if(node.Type == LevelNodeType.House)
				return false;
			
			//Lamp Posts cannot spawn on neighbour to houses
			if(IsNeighbourToHouse(node))
				return false;
			
			//Lamp Posts cannot touch a ladder
			if(DoesNodeTouchLadder(node))
				return false;
			
			//If the found node is on the main path, it is deemed unfit.
			if(IsNodeOnMainPath(node))
				return false;
			
			//Lamp posts cannot spawn on chokepoints
			if(IsNodeOnChokePoint(node))
				return false;
			
			if(!DoesNodeHaveFreePathAround(node) && !IsNodeAtBoundry(node))
				return false;
			
			if(!IsNorthNeighbourEmpty(node))
				return false;
			
			if(IsNodeEndLevelArea(node))
				return false;
			
			if(DoesBlockKeyOrLever(node))
				return false;

			break;

		case LevelNodeObjectType.Studs:
			//Studs cannot be on walls
			if(IsNodeBehindWall(node))
				return false;
			
			//Studs cannot be behind a tile
			if(IsNodeBehindTile(node))
				return false;

			//Studs cannot be in void
			if(!PathFromStartExists(node, true))
				return false;

			break;
		case LevelNodeObjectType.Tree:
			if(node.IsAIPatrolNode)
				return false;
			
			//Trees cannot spawn on houses
			if(node.Type == LevelNodeType.House)
				return false;
			
			//Trees cannot spawn on neighbour to houses
			if(IsNeighbourToHouse(node))
				return false;
			
			//Trees cannot touch a ladder
			if(DoesNodeTouchLadder(node))
				return false;
			
			//Trees cannot spawn on chokepoints
			if(IsNodeOnChokePoint(node))
				return false;
			
			LevelNode square3 = node.GetNeighbour(nodes, LevelDirection.North);
			
			//Trees cannot spawn behind other trees, bells, campfire, endflag, or a door
			if(square3 != null && square3.ObjectTypes.Count > 0){
				if(square3.ObjectTypes.Contains(LevelNodeObjectType.BellTower)){
					return false;
				}
				else if(square3.ObjectTypes.Contains(LevelNodeObjectType.CampFire)){
					return false;
				}
				else if(square3.ObjectTypes.Contains(LevelNodeObjectType.DoorTrigger)){
					return false;
				}
				else if(square3.ObjectTypes.Contains(LevelNodeObjectType.EndFlag)){
					return false;
				}
				else if(square3.ObjectTypes.Contains(LevelNodeObjectType.Tree)){
					return false;
				}
				else if(square3.HasLadderAnySizeAnyDirection()){
					return false;
				}
			}
			
			//If the found node is on the main path, it is deemed unfit.
			if(IsNodeOnMainPath(node))
				return false;
			
			if(IsNodeOnSideQuestPath(node))
				return false;
			
			if(!DoesNodeHaveFreePathAround(node) && !IsNodeAtBoundry(node))
				return false;
			
			if(DoesBlockKeyOrLever(node))
				return false;

			break;
		default:
			// An unlisted type is logged but still falls through to the return true below, so it
			// passes only the occupied and void checks.
			Debug.LogError("Unhandled NodeObjectType in EvaluateNode");
			break;
		}
		return true;
	}

	/// <summary>
	/// Does the node block something trigger that has something important behind it
	/// </summary>
	/// <returns><c>true</c>, if block key or lever was done, <c>false</c> otherwise.</returns>
	/// <param name="node">Node.</param>
	public bool DoesBlockKeyOrLever(LevelNode node){
		
		//check north,south,east,west
		for(LevelDirection ld = LevelDirection.North; ld <=LevelDirection.West; ld++){
			LevelNode other = node.GetNeighbour(nodes, ld);
			if(other != null && other.Elevation == node.Elevation){
				
				if(other.ObjectTypes.Contains(LevelNodeObjectType.Key)){
					//A key is at that node, check if that node just needs a key to get there
					int old = node.Elevation;
					// Temporarily raising this node's elevation to 100 makes it act as a blocked
					// cell for the path search, so the check asks whether the neighbour is still
					// reachable with this node occupied. The old elevation must be restored before
					// any return, or the map stays altered.
					node.Elevation = 100;
					bool foundPath = true;
					//If that node would not be reachable with a key, then it is deemed, that that node blocks
					if(pf.GetPathIncludeDoors(nodes[(int)chunkDB.GetChunk<MainPathChunk>().Path.from.y, (int)chunkDB.GetChunk<MainPathChunk>().Path.from.x], other) == null){
						foundPath = false;
					}
					node.Elevation = old;
					if(!foundPath){
						return true;
					}
				}
				if(other.ObjectTypes.Contains(LevelNodeObjectType.DoorTrigger)){
					//A door trigger is at that node, check if that node just needs a key to get there
					int old = node.Elevation;
					node.Elevation = 100;
					bool foundPath = true;
					//If that node would not be reachable with a key, then it is deemed, that that node blocks
					if(pf.GetPathIgnoreDoors(nodes[(int)chunkDB.GetChunk<MainPathChunk>().Path.from.y, (int)chunkDB.GetChunk<MainPathChunk>().Path.from.x], other) == null){
						foundPath = false;
					}
					node.Elevation = old;
					if(!foundPath){
						return true;
					}
				}
			}
		}
		
		return false;
	}

	public bool IsNeighbourToHouse(LevelNode node){

		LevelNode[] neighbours = LevelHelper.GetNeighbours (new LevelPoint (node.Row, node.Col), nodes, true).ToArray ();
		foreach (LevelNode n in neighbours) {
			if(n.Type == LevelNodeType.House){
				return true;
			}
		}
		return false;
	}

	public bool IsSouthNeighbourEmpty(LevelNode node){
		// Returns false on the bottom row, where no south neighbour exists.
		if (LevelHelper.PointInsideBounds (new LevelPoint(node.Row-1, node.Col), nodes)) {
			LevelNode other = nodes [node.Row - 1, node.Col];
			if(other != null && other.ObjectTypes.Count == 0){
				return true;
			}
		}
		return false;
	}
	
	public bool IsNorthNeighbourEmpty(LevelNode node){
		if (LevelHelper.PointInsideBounds (new LevelPoint(node.Row+1, node.Col), nodes)) {
			LevelNode other = nodes [node.Row + 1, node.Col];
			if(other != null && other.ObjectTypes.Count == 0){
				return true;
			}
		}
		return false;
	}

	public bool IsNodeOnChokePoint(LevelNode node){
		// An occupied node is treated as a chokepoint, so a temporary object is never added on top
		// of existing ones and then wiped by the clear.
		if (node.ObjectTypes.Count > 0) {
			return true;
		}
		// Places a lamp post tentatively, then tests whether start still reaches end, and removes
		// it again. ClearObjectTypes runs before the result is used so the node always leaves
		// empty; this works only because the node was empty on entry.
		node.AddObjectType (LevelNodeObjectType.LampPost, chunkDB);
		bool pathExists = PathFromStartToEndExists(true);
		node.ClearObjectTypes (chunkDB);
		if (pathExists) {
			return false;
		}
		return true;
	}

	public bool DoesNodeHaveFreePathAround(LevelNode node){
		LevelNode v_p = null;
		LevelNode v_pp = null;
		
		// The west side falls back from the west neighbour to the diagonal at Row-1, then Row+1;
		// the first one at the same elevation is used as the detour start.
		v_p = node.GetNeighbour (nodes, LevelDirection.West);
		if(v_p == null || v_p.Elevation != node.Elevation){
			if(LevelHelper.PointInsideBounds (new LevelPoint (node.Row - 1, node.Col - 1), nodes))
				v_p = nodes [node.Row - 1, node.Col - 1];
			
			if(v_p == null || v_p.Elevation != node.Elevation){
				if(LevelHelper.PointInsideBounds (new LevelPoint (node.Row + 1, node.Col - 1), nodes))
					v_p = nodes [node.Row + 1, node.Col - 1];
			}
		}
		if(v_p == null || v_p.Elevation != node.Elevation){
			return false;
		}
		
		v_pp = node.GetNeighbour (nodes, LevelDirection.East);
		if(v_pp == null || v_pp.Elevation != node.Elevation){
			
			if(LevelHelper.PointInsideBounds (new LevelPoint (node.Row - 1, node.Col + 1), nodes))
				v_pp = nodes [node.Row - 1, node.Col + 1];
			
			if(v_pp == null || v_pp.Elevation != node.Elevation){
				if(LevelHelper.PointInsideBounds (new LevelPoint (node.Row + 1, node.Col + 1), nodes))
					v_pp = nodes [node.Row + 1, node.Col + 1];
			}
		}
		if(v_pp == null || v_pp.Elevation != node.Elevation){
			return false;
		}

		// The node is blocked with elevation 100 so the search must go around it from the west
		// side to the east side. A detour of at most 9 path nodes counts as a free way around; a
		// longer one or none means the object would wall the area off.
		int old = node.Elevation;
		node.Elevation = 100;
		PathFinding.Node[] nodePath = pf.GetPathIgnoreDoors(v_p, v_pp);
		node.Elevation = old;
		if(nodePath == null){
			return false;
		}
		// The limit of 9 is compared against the node count of the returned path, not against a
		// distance in cells.
		if(nodePath.Length <= 9){
			return true;
		}
		return false;
	}
	
	public bool IsNodeAtBoundry(LevelNode node){
		LevelNode[] currNode = LevelHelper.GetNeighbours (new LevelPoint (node.Row, node.Col), nodes, true).ToArray ();

		int numRaisedNodesAroundNode = 0;
		foreach(LevelNode p in currNode){
			if(p == null || p.Elevation != node.Elevation){
				numRaisedNodesAroundNode++;
			}
		}

		// Three or more neighbours missing or at another elevation mark the node as lying against
		// an edge, which lets trees and lamp posts skip the free-path-around rule.
		return (numRaisedNodesAroundNode >= 3);
	}
	
	public bool DoesNodeTouchLadder(LevelNode node){
		//If this node has a ladder on any side, it touches a ladder
		if (node.HasLadderAnySizeAnyDirection()) {
			return true;
		}
		
		//If this node has a neighbour with a ladder, it touches a ladder
		if (node.HasNeighbourLadderAnySize (nodes)) {
			return true;
		}
		
		return false;
	}
	
	public bool IsNodeBehindTile(LevelNode node){
		
		LevelNode square = node.GetNeighbour (nodes, LevelDirection.South);
		// A south neighbour higher than this node hides it from view.
		if (square != null && square.Elevation > node.Elevation) {
			return true;
		}
		
		// Looks two rows south as well: a cell there that is more than one level higher, or higher
		// and occupied, is taken to hide this node.
		if (node.Row >= 2) {
			LevelNode square1 = nodes [node.Row - 2, node.Col];
			if (square1 != null && square1.Elevation > node.Elevation + 1) {
				return true;
			}if (square1 != null && square1.Elevation > node.Elevation && square1.ObjectTypes.Count > 0) {
				return true;
			}
			if (node.Col > 0) {
				LevelNode square2 = nodes [node.Row - 2, node.Col - 1];
				if (square2 != null && square2.Elevation > node.Elevation + 1) {
					return true;
				}
			}
		}
		return false;
	}
	
	public bool IsNodeBehindWall(LevelNode node){
		
		if (node.HasWallAnyType (LevelDirection.South)) {
			return true;
		}
		
		LevelNode square = node.GetNeighbour (nodes, LevelDirection.South);
		
		if(square != null && square.HasWallAnyType (LevelDirection.North)){
			return true;
		}
		
		return false;
	}

	public bool PathFromStartExists(LevelNode node, bool withKey){

		PathFinding.Node[] path = null;
		if (withKey) {
			path = pf.GetPathIgnoreDoors(startNode, node);
		} else {
			path = pf.GetPathIncludeDoors(startNode, node);
		}

		return path != null;
	}

	public bool PathToEndExists(LevelNode node, bool withKey){
		
		PathFinding.Node[] path = null;
		if (withKey) {
			path = pf.GetPathIgnoreDoors(node, endNode);
		} else {
			path = pf.GetPathIncludeDoors(node, endNode);
		}
		
		return path != null;
	}

	public bool PathFromStartToEndExists(bool withKey){
		PathFinding.Node[] path = null;
		if (withKey) {
			path = pf.GetPathIgnoreDoors(startNode, endNode);
		} else {
			path = pf.GetPathIncludeDoors(startNode, endNode);
		}
		
		return path != null;
	}

	public bool HasNeighboursWithSameElevation(LevelNode node){
		
		LevelNode[] neighbours = LevelHelper.GetNeighbours (new LevelPoint (node.Row, node.Col), nodes, true).ToArray();
		// Fewer than four neighbours are returned only at the map edge, so edge nodes never hold a
		// bell tower. Only the first four returned neighbours are compared.
		if (neighbours.Length < 4) {
			return false;
		}
		
		for (int ii = 0; ii < 4; ii++) {
			if(neighbours[ii].Elevation != node.Elevation){
				return false;
			}
		}
		
		return true;
	}
	
	public bool IsNodeOnMainPath(LevelNode node){
		
		MainPathChunk main = chunkDB.GetChunk<MainPathChunk> ();
		
		float dist = main.Path.ClosestDistanceToPoint (new LevelPoint(node.Row, node.Col));
		
		// Any node less than one unit from the main path line counts as on it.
		if (dist < 1f) {
			return true;
		}
		
		return false;
	}

	public bool IsNodeOnSideQuestPath(LevelNode node){
		
		SideQuestChunk[] sideQuests = chunkDB.GetChunks<SideQuestChunk> ().ToArray();
		foreach (SideQuestChunk sq in sideQuests) {
			if(sq.Path.ClosestDistanceToPoint(new LevelPoint(node.Row, node.Col)) < 1f){
				return true;
			}
		}

		return false;
	}

	public bool IsNodeEndLevelArea(LevelNode node){
		if (node.Type == LevelNodeType.EndBossArea) {
			return true;
		}
		return false;
	}

	public bool EvaluateNodeEdge(LevelNode node, LevelNodeEdgeValue type, LevelDirection edge){
		
		LevelNode other = node.GetNeighbour (nodes, edge);
		
		switch(type){
		case LevelNodeEdgeValue.KeyDoor:
		case LevelNodeEdgeValue.TriggeredDoor:
		case LevelNodeEdgeValue.AltKeyDoor:
		case LevelNodeEdgeValue.ElementalDoor_earth:
		case LevelNodeEdgeValue.ElementalDoor_electricity:
		case LevelNodeEdgeValue.ElementalDoor_energy:
		case LevelNodeEdgeValue.ElementalDoor_fire:
		case LevelNodeEdgeValue.ElementalDoor_ice:
		case LevelNodeEdgeValue.ElementalDoor_water:
			//Don't place a door on the boundry of the nodes
			if(other == null){
				return false;
			}
			//Don't place a door if the elevation of this node and the other node is the same
			if(other.Elevation != node.Elevation){
				return false;
			}
			//Don't place a door if there is a ladder on a node at that position
			if(node.HasLadderAnySize(edge) || other.HasLadderAnySize(LevelHelper.OppositeDirection(edge))){
				return false;
			}
			
			break;
		case LevelNodeEdgeValue.Wall:
		case LevelNodeEdgeValue.WallWithHidingSpot:
		case LevelNodeEdgeValue.AltWall:
			
			// A wall may sit on the map boundary, so the neighbour is only checked when it exists.
			if(node.HasLadderAnySize(edge) || (other != null && other.HasLadderAnySize(LevelHelper.OppositeDirection(edge)))){
				return false;
			}
			
			if(node.IsAIPatrolNode)
				return false;

			break;
		case LevelNodeEdgeValue.Ladder:
		case LevelNodeEdgeValue.DoubleLadder:
		case LevelNodeEdgeValue.DownDrain:
		case LevelNodeEdgeValue.Tree:

			break;
		}
		return true;
	}

	public LevelNode GetNodeFarthestFrom(LevelNode point, bool ignoreOccupied){

		int bestDist = 0;
		LevelNode bestNode = null;
		foreach (LevelNode node in nodes) {

			// Distance is measured in path nodes with doors ignored; unreachable nodes are
			// skipped. Ties keep the first node found, and null is returned when no node is
			// reachable and, unless ignoreOccupied, free.
			PathFinding.Node[] nodePath = pf.GetPathIgnoreDoors(node, point);

			if(nodePath != null && nodePath.Length > bestDist){
				if(ignoreOccupied || node.ObjectTypes.Count == 0){
					bestDist = nodePath.Length;
					bestNode = node;
				}
			}
		}
		return bestNode;
	}

	public LevelNode GetNodeFarthestFrom(LevelNode point, bool ignoreOccupied, LevelNodeType type){

		int bestDist = 0;
		LevelNode bestNode = null;
		foreach (LevelNode node in nodes) {
			if(node.Type == type){
				
				PathFinding.Node[] nodePath = pf.GetPathIgnoreDoors(node, point);
				
				if(nodePath != null && nodePath.Length > bestDist){
					if(ignoreOccupied || node.ObjectTypes.Count == 0){
						bestDist = nodePath.Length;
						bestNode = node;
					}
				}
			}
		}
		return bestNode;
	}

	public LevelNode GetBestLootNode (List<LevelNode> lootList, LevelNodeObjectType lootType){

		// LevelPoint takes row first, so the y coordinate of the path end is rounded to the row
		// and x to the column.
		LevelPoint from = new LevelPoint (Mathf.RoundToInt (chunkDB.GetChunk<MainPathChunk> ().Path.from.y), Mathf.RoundToInt (chunkDB.GetChunk<MainPathChunk> ().Path.from.x));
		LevelPoint to = new LevelPoint (Mathf.RoundToInt (chunkDB.GetChunk<MainPathChunk> ().Path.to.y), Mathf.RoundToInt (chunkDB.GetChunk<MainPathChunk> ().Path.to.x));
		LevelQuads quads = new LevelQuads (nodes, pf, from);
		List<LevelQuad> quadsWithLoot = quads.AddLootInfo (lootList);
		// Quad centres use x for the column and z for the row, so the path ends are mapped the
		// same way before distances are taken.
		Vector3 fromVec = new Vector3 (chunkDB.GetChunk<MainPathChunk> ().Path.from.x, 0, chunkDB.GetChunk<MainPathChunk> ().Path.from.y);
		Vector3 toVec = new Vector3 (chunkDB.GetChunk<MainPathChunk> ().Path.to.x, 0, chunkDB.GetChunk<MainPathChunk> ().Path.to.y);
		float maxDist = 0;
		LevelQuad maxQuad = null;
		
		foreach (LevelQuad q in quads.quads) {
			// Only quads with no loot yet, some usable nodes, a route from the start and at least
			// one node fit for this loot are candidates.
			if(q.numLoot == 0 && q.nodes.Count > 0 && q.pathFromStartExists && q.CanHoldLoot (this, lootType)){
				float distToStart = Vector3.Distance(fromVec, q.center);
				float distToEnd = Vector3.Distance(toVec, q.center);
				// Quads whose centre lies within 3 units of the path end are skipped.
				if(distToEnd > 3){//Quad should be out of the start room.
					// A quad scores its distance to the nearest loot quad, or to the start when
					// that is closer or no loot exists; the highest score wins, so loot spreads
					// out.
					float lootDist = distToStart;
					foreach(LevelQuad lq in quadsWithLoot){
						float realDist = Vector3.Distance(q.center, lq.center);
						if(realDist < lootDist){
							lootDist = realDist;
						}
					}
					if(lootDist > maxDist){
						maxDist = lootDist;
						maxQuad = q;
					}
				}
			}
		}
		if (maxQuad == null) {
			Debug.LogWarning("Cannot place loot, as no suited LevelQuad was found");
			return null;
		}

		int maxBoxDist = 0;
		LevelNode maxNode = null;
		foreach (LevelNode n in maxQuad.nodes) {
			if(EvaluateNode(n, lootType)){

				PathFinding.Node[] p = pf.GetPathIgnoreDoors(nodes[from.row, from.col], n);
				PathFinding.Node[] end = pf.GetPathIgnoreDoors(nodes[to.row, to.col], n);

				if(p != null && end != null){
					// Inside the chosen quad each node scores its shortest path length to start,
					// end or any existing loot; the node with the largest score is returned, or
					// null if none is fit and reachable from both ends.
					int minDistLoot = Mathf.Min(p.Length, end.Length);
					foreach(LevelNode l in lootList){
						PathFinding.Node[] q = pf.GetPathIgnoreDoors(n, l);
						if(q != null && q.Length < minDistLoot){
							minDistLoot = q.Length;
						}
					}
					
					//Save new max node, if the dist on this node is larger than the found max dist
					if(minDistLoot > maxBoxDist){
						maxBoxDist = minDistLoot;
						maxNode = n;
					}
				}
			}
		}

		return maxNode;
	}

}

public class LevelQuad{
	public LevelPoint min;
	public LevelPoint max;
	public Vector3 center;
	public List<LevelNode> nodes = new List<LevelNode>();
	public int numLoot = 0;
	public bool pathFromStartExists = false;
	
	public LevelQuad(int row, int col, int height, int width, LevelNode[,] levelNodes, PathFinding pf, LevelPoint startPoint){

		min = new LevelPoint (row, col);
		max = new LevelPoint (row + height - 1, col + width - 1);
		// Centre of the covered cells; for example col 10, width 5 gives x = 10 + 2.5 - 0.5 = 12.
		center = new Vector3 (col + width / 2f - 0.5f, 0, row + height / 2f - 0.5f);
		for (int r = min.row; r <= max.row; r++) {
			for (int c = min.col; c <= max.col; c++) {
				//If the node exists and has a valid height, add it to the nodes
				if (LevelHelper.PointInsideBounds (r, c, levelNodes) && levelNodes [r, c].Type != LevelNodeType.Void && levelNodes[r,c].Elevation > 0) {
					nodes.Add (levelNodes [r, c]);
					//Find out whether there exists a path to this quad from the start
					if(!pathFromStartExists && pf.GetPathIgnoreDoors(levelNodes[startPoint.row, startPoint.col], levelNodes[r, c]) != null){
						pathFromStartExists = true;
					}
				}
			}
		}
	}

	public bool CanHoldLoot(LevelPlacementHelper placementHelper, LevelNodeObjectType type){
		foreach (LevelNode n in nodes) {
			if(placementHelper.EvaluateNode(n, type)){
				return true;
			}
		}
		return false;
	}
}

public class LevelQuads{
	public int numQuadsWidth;
	public int numQuadsHeight;
	//Width of each quad
	public int width;
	//Height of each quad
	public int height;
	public LevelQuad[,] quads;

	/// <summary>
	/// Splits the node map into quads, roughly 10 quads wide and 5 quads high.
	/// </summary>
	/// <param name="nodes">Level nodes.</param>
	/// <param name="pf">Path finding.</param>
	/// <param name="startPoint">Start point.</param>
	public LevelQuads(LevelNode[,] nodes, PathFinding pf, LevelPoint startPoint){
		
		//Compute the width of the level quads
		width = Mathf.RoundToInt (nodes.GetLength (1) / 10f);
		//Compute the height of the level quads
		height = Mathf.RoundToInt (nodes.GetLength (0) / 5f);
		//Compute the number of quads in the width
		numQuadsWidth = Mathf.CeilToInt (nodes.GetLength(1) / (float)width);
		//Compute the number of quads in the height
		numQuadsHeight = Mathf.CeilToInt (nodes.GetLength(0) / (float)height);
		
		//Create the level quads
		quads = new LevelQuad[numQuadsHeight, numQuadsWidth];
		for (int c = 0; c < numQuadsWidth; c++) {
			for(int r = 0; r < numQuadsHeight; r++){
				quads[r, c] = new LevelQuad(r*height, c*width, height, width, nodes, pf, startPoint);
			}
		}
	}

	/// <summary>
	/// Gets the quad containing the row/col
	/// </summary>
	/// <returns>The quad.</returns>
	/// <param name="row">Row.</param>
	/// <param name="col">Col.</param>
	public LevelQuad GetQuad(int row, int col){
		// Integer row and column map into the quad grid by floor division, so any in-bounds node
		// finds a quad.
		return quads [Mathf.FloorToInt ((float)row / (float)height), Mathf.FloorToInt ((float)col / (float)width)];
	}
	
	public List<LevelQuad> AddLootInfo(List<LevelNode> lootList){
		
		foreach(LevelQuad q in quads){
			// Counts are reset first so calling this again does not add onto an earlier count.
			q.numLoot = 0;
		}
		
		List<LevelQuad> ret = new List<LevelQuad>();
		
		foreach (LevelNode node in lootList) {
			LevelQuad p = GetQuad(node.Row, node.Col);
			p.numLoot++;
			// Each quad holding loot appears once in the result, however many loot nodes it
			// contains.
			if(!ret.Contains(p)){
				ret.Add(p);
			}
		}
		return ret;
	}
}
