/*
 * Abstract base for a region of the level. Each instance takes a unique id from a counter shared
 * by all chunks and keeps a full-size private grid of placeholder None nodes, plus a list of the
 * level nodes it owns. AddNode takes a node away from its current chunk through the chunk database
 * before claiming it. RemoveNode unregisters the chunk once its last node is gone. Subclasses
 * supply the type, the gameplay setup and extra serialized data. Serialize writes node coordinates
 * before the subclass data, and Deserialize must read them back in that same order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public abstract class LevelChunk {
    int id;
    protected LevelNode[,] nodes;
    protected int maxRows;
    protected int maxCols;
    protected List<LevelNode> nodeList = new List<LevelNode>();
    /// <summary>
    /// Starts at 1 and only grows, so a ChunkId of 0 on a node means it has no chunk; AddNode
    /// relies on this with its ChunkId &gt; 0 check.
    /// </summary>
    static int idGen = 1;

    public LevelChunk(int maxRows, int maxCols) {
        this.id = LevelChunk.idGen++;
        this.maxRows = maxRows;
        this.maxCols = maxCols;
        // Placeholders fill every cell, so bounds and neighbour queries can index any cell without
        // null checks; AddNode then swaps in the real level nodes.
        this.nodes = new LevelNode[maxRows, maxCols];
        for (int r = 0; r < maxRows; r++) {
            for (int c = 0; c < maxCols; c++) {
                this.nodes[r, c] = new LevelNode(0, r, c);
                this.nodes[r, c].Type = LevelNodeType.None;
            }
        }
    }

    public int Id {
        get {
            return this.id;
        }
    }

    public abstract LevelNodeType NodeType {
        get;
    }

    public abstract LevelChunkType ChunkType {
        get;
    }

    public virtual void SetupAI(LevelEngine engine){
    }

    public abstract void SetupGameplay(LevelEngine engine);

    public ReadOnlyCollection<LevelNode> NodeList {
        get {
            return nodeList.AsReadOnly();
        }
    }

    /// <summary>
    /// Scans the private grid, not nodeList. With no non-None cell, the outputs stay at
    /// int.MaxValue and int.MinValue, so minR &gt; maxR means empty. Example: nodes at (2,3) and
    /// (5,1) give minR 2, maxR 5, minC 1, maxC 3.
    /// </summary>
    public void CalculateBounds(ref int minR, ref int maxR, ref int minC, ref int maxC) {
        minR = int.MaxValue;
        minC = int.MaxValue;
        maxR = int.MinValue;
        maxC = int.MinValue;

        for (int r = 0; r < nodes.GetLength(0); r++) {
            for (int c = 0; c < nodes.GetLength(1); c++) {
                if (nodes[r, c].Type != LevelNodeType.None) {
                    if (r < minR) {
                        minR = r;
                    }
                    if (c < minC) {
                        minC = c;
                    }
                    if (r > maxR) {
                        maxR = r;
                    }
                    if (c > maxC) {
                        maxC = c;
                    }
                }
            }
        }
    }


    public void AddNodes(LevelChunkDB chunkDB, List<LevelNode> nodes) {
        foreach (LevelNode node in nodes) {
            this.AddNode(chunkDB, node);
        }
    }

    /// <summary>
    /// A node that already has a chunk is first removed from that chunk, which may unregister it.
    /// If the database cannot find that chunk, only a warning is logged and the node is still
    /// claimed.
    /// </summary>
    public void AddNode(LevelChunkDB chunkDB, LevelNode node) {
        if (node.ChunkId > 0) {
            LevelChunk chunk = chunkDB.GetChunk(node.ChunkId);
            if (chunk != null) {
                chunk.RemoveNode(chunkDB, node);
            } else {
                Debug.LogWarning("Chunk is null!");
            }
        }
        nodeList.Add(node);
        node.SetChunkId(this.id);
        nodes[node.Row, node.Col] = node;
    }

    /// <summary>
    /// Even when the node is not in nodeList, its chunk id is still reset and its cell is still
    /// marked None.
    /// </summary>
    public void RemoveNode(LevelChunkDB chunkDB, LevelNode node) {
        nodeList.Remove(node);
        node.ResetChunkId();
        nodes[node.Row, node.Col].Type = LevelNodeType.None;
        // The chunk unregisters itself from the database once it owns no nodes.
        if (nodeList.Count == 0) {
            chunkDB.UnregisterChunk(this);
        }
    }        

    public int RegisterAIAgent(LevelEngine engine, LevelNode node, AIAgentType type, AIPathMode  pathMode){
        node.AddObjectType(LevelNodeObjectType.GruntEnemy, engine.ChunkDB);
        return engine.ChunkDB.RegisterAIAgent(type, node, engine.Nodes,pathMode );
    }

    /// <summary>
    /// Distance is path length with doors ignored. Unreachable nodes are skipped, ties keep the
    /// first node found, and null is returned if no node has a path longer than zero.
    /// </summary>
    public LevelNode GetNodeFarthestFrom(LevelNode point, PathFinding pathFinding) {
        int farthest = 0;
        LevelNode farthestNode = null;

        foreach (LevelNode node in nodeList) { 
            PathFinding.Node[] path = pathFinding.GetPathIgnoreDoors(node, point,null);
            if (path != null && path.Length > farthest) { 
                farthest = path.Length;
                farthestNode = node;
            }            
        }

        return farthestNode;
    }
    
    /// <summary>
    /// Same measure as GetNodeFarthestFrom. Returns null when no owned node can reach the point.
    /// </summary>
    public LevelNode GetNodeClosestTo(LevelNode point, PathFinding pathFinding) {
        int closest = int.MaxValue;
        LevelNode closestNode = null;

        foreach (LevelNode node in nodeList) {
            PathFinding.Node[] path = pathFinding.GetPathIgnoreDoors(node, point,null);
            if (path != null && path.Length < closest) {
                closest = path.Length;
                closestNode = node;
            }
        }

        return closestNode;
    }

    protected List<LevelNode> GetNeighbours(LevelPoint point, bool excludeTypeNone) {
        return LevelHelper.GetNeighbours(point, nodes, excludeTypeNone);
    }

    protected LevelNode GetNeighbourAt(LevelPoint point, LevelDirection direction, bool excludeTypeNode) {
        return LevelHelper.GetNeighbourAt(point, direction, nodes, excludeTypeNode);
    }

    protected LevelPoint ClampToBounds(LevelPoint point) {
        return LevelHelper.ClampToBounds(point, nodes);
    }

    /// <summary>
    /// Cells outside this chunk hold None placeholders and are excluded, so a node with fewer than
    /// four non-None neighbours borders another chunk or the grid edge.
    /// </summary>
    public List<LevelNode> GetPerimeterNodes() {
        List<LevelNode> perimeterNodes = new List<LevelNode>();

        foreach (LevelNode node in nodeList) {
            List<LevelNode> neighbours = GetNeighbours(node.Location, true);
            if (neighbours.Count < 4) {
                perimeterNodes.Add(node);
            }
        }
        return perimeterNodes;
    }

    #region Serialization

    public abstract void OnSerializeSpecialized(ref BytePacker bp);
     
    /// <summary>
    /// Layout: node count, then a row and column pair for each node in nodeList order, then the
    /// subclass data.
    /// </summary>
    public void Serialize(ref BytePacker bp) {
        bp.Write(nodeList.Count);
        for (int i = 0; i < nodeList.Count; i++) {
            bp.Write(nodeList[i].Row);
            bp.Write(nodeList[i].Col);
        }
        this.OnSerializeSpecialized(ref bp);
    }

    public abstract void OnDeserializeSpecialized(ref BytePacker bp);

    /// <summary>
    /// Reads in the same order Serialize writes. The coordinates must lie inside level.Nodes. Each
    /// node goes through AddNode, so it is taken away from any chunk that currently owns it.
    /// </summary>
    public void Deserialize(ref BytePacker bp, ref Level level) {
        int count = bp.ReadInt32();
        for (int i = 0; i < count; i++) {
            int row = bp.ReadInt32();
            int col = bp.ReadInt32();
            this.AddNode(level.ChunkDB, level.Nodes[row, col]);
        }
        this.OnDeserializeSpecialized(ref bp);
    }

    #endregion


}
