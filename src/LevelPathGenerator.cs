/*
 * Builds a meandering path across the node grid between two points, with a Vector2's x as column
 * and y as row. Generate replaces the stored segments by recursively jittering the straight line
 * between the endpoints, then collects every node the segments touch, widened by noise. The other
 * queries read whatever segments the last GenerateSegments call left, and GetPathNodes also
 * stitches them into a connected node chain using the supplied path finder.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelPathGenerator
{
    public Vector2 from;
    public Vector2 to;

    List<LevelPathSegment> segments = new List<LevelPathSegment>();

    public LevelPathGenerator()
    { }

    public List<LevelPathSegment> Segments
    {
        get { return segments; }
    }

    /// <summary>
    /// Stores the endpoints because GetPathNodes later reads the target from them; the last valid
    /// column and row are passed as limits so split points stay on the grid.
    /// </summary>
    public List<LevelNode> Generate(LevelNode[,] nodes, Vector2 from, Vector2 to, float segmentLength, float variationFactor, int minWidth, int maxWidth)
    {
        this.from = from;
        this.to = to;

        GenerateSegments(from, to, segmentLength, variationFactor, nodes.GetLength(0), nodes.GetLength(1));  
        return GetIntersectingNodes(nodes, minWidth, maxWidth);
    }

    /// <summary>
    /// Clears earlier segments, so each call makes a fresh path; SubDivide appends pieces in order
    /// from start to end.
    /// </summary>
    public void GenerateSegments(Vector2 from, Vector2 to, float segmentLength, float variationFactor, int maxRows, int maxCols)
    {
        segments.Clear();
        LevelPathSegment mainSegment = new LevelPathSegment(from, to);
        mainSegment.SubDivide(segmentLength, ref segments, variationFactor, maxCols - 1, maxRows - 1);
    }

    /// <summary>
    /// Merges each segment's widened node list, dropping repeats and keeping first-seen order.
    /// </summary>
    private List<LevelNode> GetIntersectingNodes(LevelNode[,] nodes, int minWidth, int maxWidth)
    {
        List<LevelNode> intersectingNodes = new List<LevelNode>();

        foreach (LevelPathSegment segment in Segments)
        {
            List<LevelNode> nodesToAdd = segment.IntersectingNodes(nodes, (float)minWidth, (float)maxWidth);
            foreach (LevelNode node in nodesToAdd)
            {
                if (!intersectingNodes.Contains(node))
                    intersectingNodes.Add(node);
            }
        }
        return intersectingNodes;
    }

    public List<LevelNode> GetIntersectingNodesAtCol(LevelNode[,] nodes, int col)
    {
        List<LevelNode> intersectingNodes = new List<LevelNode>();

        foreach(LevelPathSegment segment in Segments)
        {
            List<LevelNode> nodesToAdd = segment.IntersectingNodes(nodes, col);
            foreach(LevelNode node in nodesToAdd)
            {
                if (!intersectingNodes.Contains(node))
                    intersectingNodes.Add(node);
            }
        }
        return intersectingNodes;
    }

    /// <summary>
    /// Smallest distance to any segment; with no segments it stays float.MaxValue.
    /// </summary>
    public float ClosestDistanceToPoint(LevelPoint point)
    {
        float distance = float.MaxValue;
        foreach(LevelPathSegment segment in segments)
        {
            float tempDistance = segment.ClosestDistanceToPoint(point);
            if (tempDistance < distance)
                distance = tempDistance;
        }
        return distance;
    }

    public float ClosestDistanceToPoint(Vector2 point)
    {
        float distance = float.MaxValue;
        foreach (LevelPathSegment segment in segments)
        {
            float tempDistance = segment.ClosestDistanceToPoint(point);
            if (tempDistance < distance)
                distance = tempDistance;
        }
        return distance;
    }

    public List<LevelNode> GetPathNodes(LevelNode[,] nodes, PathFinding pf)
    {
        List<LevelNode> path = new List<LevelNode>();

        // First get segment nodes
        List<LevelNode> segmentNodes = new List<LevelNode>();
        // For each segment, find points
        foreach(LevelPathSegment segment in segments)
        {
            // A full grid scan picks the node nearest to this segment; the strict less-than keeps
            // the first minimum in row-then-column order. Repeats are dropped, so neighbouring
            // segments may share an anchor node.
            float closestDistance = float.MaxValue;
            LevelNode closestNode = null;
            for (int row = 0; row < nodes.GetLength(0); row++)
            {
                for(int col = 0; col < nodes.GetLength(1); col++)
                {
                    float tempDistance = segment.ClosestDistanceToPoint(new LevelPoint(row, col));
                    if(tempDistance < closestDistance)
                    {
                        closestDistance = tempDistance;
                        closestNode = nodes[row, col];
                    }
                }
            }
            if(closestNode != null)
            {
                if(!segmentNodes.Contains(closestNode))
                    segmentNodes.Add(closestNode);
            }
        }

        // Add target as well
        LevelNode targetNode = nodes[(int)to.y, (int)to.x];
        // The target is looked up with to.y as row and to.x as column, truncated to int, and
        // appended unless a segment already chose it.
        if (!segmentNodes.Contains(targetNode))
            segmentNodes.Add(targetNode);

        // Now find all path nodes to get from segmentNode 0 to 1, 1 to 2 etc
        for (int i = 0; i < segmentNodes.Count - 1; i++)
        {
            // Each anchor is added, then, unless the next anchor is a direct four-way neighbour,
            // the level nodes of the path pf.GetPath returns between them; the callback given to
            // GetPath returns true for every pair.
            path.Add(segmentNodes[i]);
            // Check if node i and i+1 are neighbours, if so there is no middle nodes to find
            if(IsNeighbours(segmentNodes[i], segmentNodes[i + 1]) == false)
            {
                // Use A* to find path
                PathFinding.Node[] nodePath = pf.GetPath(segmentNodes[i], segmentNodes[i + 1], (n1, n2) => {
                    return true;
                });

                // Add nodes from path
                for (int j = 0; j < nodePath.Length; j++)
                {
                    path.Add(nodePath[j].levelNode);
                }
            }
        }
        // The last anchor is added after the loop; with no segments the chain is just the target
        // node.
        path.Add(segmentNodes[segmentNodes.Count - 1]);
        
        return path;
    }

    /// <summary>
    /// Only one-step orthogonal pairs count; diagonal pairs and a node paired with itself give
    /// false.
    /// </summary>
    private bool IsNeighbours(LevelNode n1, LevelNode n2)
    {
        if (n1.Row == n2.Row && Mathf.Abs(n1.Col - n2.Col) == 1)
            return true;
        if (n1.Col == n2.Col && Mathf.Abs(n1.Row - n2.Row) == 1)
            return true;
        return false;
    }

    public List<LevelNode> GetIntersectingNodes(LevelNode[,] nodes)
    {
        List<LevelNode> intersectingNodes = new List<LevelNode>();

        foreach(LevelPathSegment segment in segments)
        {
            foreach(LevelNode node in segment.IntersectingNodes(nodes))
            {
                if (!intersectingNodes.Contains(node))
                {
                    intersectingNodes.Add(node);
                }
            }
        }
        return intersectingNodes;
    }
}
