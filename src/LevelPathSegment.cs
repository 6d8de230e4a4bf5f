/*
 * One straight piece of a path in grid space, with x as column and y as row, plus the geometry run
 * on it. SubDivide recursively splits a segment at a randomly displaced midpoint until every piece
 * is short enough, appending the pieces to a shared list in path order. The IntersectingNodes
 * overloads test each cell as a unit square centred on its node, and the width overload also adds
 * noise-sized blocks around each hit. ClosestDistanceToPoint measures to the nearest point on the
 * segment.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelPathSegment
{
    public Vector2 from;
    public Vector2 to;

    public LevelPathSegment()
    { }

    public LevelPathSegment(Vector2 from, Vector2 to)
    {
        this.from = from;
        this.to = to;
    }

    public float Magnitude
    {
        get { return(to - from).magnitude; }
    }

    /// <summary>
    /// Unit vector a quarter turn anticlockwise from the direction, (-dy, dx): from (0,0) to (4,0)
    /// gives (0,1).
    /// </summary>
    Vector2 GetNormal()
    {
        float dx = (to.x - from.x);
        float dy = (to.y - from.y);

        Vector2 normal = new Vector2(-dy, dx).normalized;
        return normal;
    }

    /// <summary>
    /// The midpoint is shifted along the normal by a random amount up to half the length times
    /// variationFactor, then clamped into [0, maxX] by [0, maxY]. With variationFactor 0, (0,0) to
    /// (8,0) and maxMagnitude 3: split (4,0), both halves of 4 exceed 3 and split again, giving
    /// four segments of 2. The first half is fully handled before the second, keeping the list
    /// ordered.
    /// </summary>
    public void SubDivide(float maxMagnitude, ref List<LevelPathSegment> segments, float variationFactor, float maxX, float maxY)
    {
        float magnitude = Vector2.Distance(from, to);
        Vector2 dir = (to - from).normalized;
        Vector2 split = from + dir * (magnitude / 2.0f);
        float noise = Random.Range((-magnitude / 2.0f) * variationFactor, (magnitude / 2.0f) * variationFactor);
        split += GetNormal() * noise;

        if (split.x > maxX)
            split.x = maxX;
        if (split.x < 0)
            split.x = 0;

        if (split.y > maxY)
            split.y = maxY;
        if (split.y < 0)
            split.y = 0;

        LevelPathSegment segment1 = new LevelPathSegment(from, split);
        LevelPathSegment segment2 = new LevelPathSegment(split, to);

        if (segment1.Magnitude > maxMagnitude)
        {
            segment1.SubDivide(maxMagnitude, ref segments, variationFactor, maxX, maxY);
        }
        else
        {
            segments.Add(segment1);
        }
        if (segment2.Magnitude > maxMagnitude)
        {
            segment2.SubDivide(maxMagnitude, ref segments, variationFactor, maxX, maxY);
        }
        else
        {
            segments.Add(segment2);
        }
    }

    /// <summary>
    /// Cell (row y, col x) is the square x±0.5 by y±0.5; each cell
    /// LevelHelper.LineRectangleIntersection2d reports as crossed is added in row-major order.
    /// </summary>
    public List<LevelNode> IntersectingNodes(LevelNode[,] nodes)
    {
        List<LevelNode> intersectingNodes = new List<LevelNode>();
        for (int y = 0; y < nodes.GetLength(0); y++)
        {
            for (int x = 0; x < nodes.GetLength(1); x++)
            {
                if (SegmentCellIntersection(x - 0.5f, y - 0.5f, x + 0.5f, y + 0.5f))
                {
                    intersectingNodes.Add(nodes[y, x]);
                }
            }
        }
        return intersectingNodes;
    }

    public List<LevelNode> IntersectingNodes(LevelNode[,] nodes, int col)
    {
        List<LevelNode> intersectingNodes = new List<LevelNode>();
        for (int y = 0; y < nodes.GetLength(0); y++)
        {
            if (SegmentCellIntersection(col - 0.5f, y - 0.5f, col + 0.5f, y + 0.5f))
            {
                intersectingNodes.Add(nodes[y, col]);
            }
        }
        return intersectingNodes;
    }

    /// <summary>
    /// Perlin noise at the crossed cell's grid-normalised position, and at a 0.1 offset, gives two
    /// sizes in [0,1], scaled by maxWidth/2 and raised to at least minWidth/2.
    /// </summary>
    public List<LevelNode> IntersectingNodes(LevelNode[,] nodes, float minWidth, float maxWidth)
    {
        List<LevelNode> intersectingNodes = new List<LevelNode>();
        for (int row = 0; row < nodes.GetLength(0); row++)
        {
            for (int col = 0; col < nodes.GetLength(1); col++)
            {
                if (SegmentCellIntersection(col - 0.5f, row - 0.5f, col + 0.5f, row + 0.5f))
                {
                    float width = Mathf.Clamp01(Mathf.PerlinNoise(((float)col) / nodes.GetLength(1), ((float)row) / nodes.GetLength(0)));
                    float height = Mathf.Clamp01(Mathf.PerlinNoise(((float)col) / nodes.GetLength(1) + 0.1f, ((float)row) / nodes.GetLength(0) + 0.1f));

                    width *= maxWidth / 2.0f;
                    height *= maxWidth / 2.0f;

                    if (width < minWidth / 2.0f)
                        width = minWidth / 2.0f;
                    if(height < minWidth / 2.0f)
                        height = minWidth / 2.0f;

                    // Adds the square from row-width, col-width up to the hit cell; the int cast
                    // truncates toward zero. E.g. maxWidth 4 and noise 0.6 give width 1.2, so
                    // offsets -1 and 0 per axis add four cells.
                    for (int y = (int)-width; y <= 0; y++)
                    {
                        for (int x = (int)-width; x <= 0; x++)
                        {
                            // Ensure within bounds
                            if (y + row >= 0 && y + row < nodes.GetLength(0) && x + col >= 0 && x + col < nodes.GetLength(1))
                                intersectingNodes.Add(nodes[y + row, x + col]);
                        }
                    }
                    // A second square from row+1, col+1 out to the truncated height widens the
                    // other diagonal side; height 1 adds just (row+1, col+1). Off-grid cells are
                    // skipped and overlapping blocks can add a node twice.
                    for (int y = 1; y <= (int)height; y++)
                    {
                        for (int x = 1; x <= (int)height; x++)
                        {
                            // Ensure within bounds
                            if (y + row >= 0 && y + row < nodes.GetLength(0) && x + col >= 0 && x + col < nodes.GetLength(1))
                                intersectingNodes.Add(nodes[y + row, x + col]);
                        }
                    }
                }
            }
        }
        return intersectingNodes;
    }

    bool SegmentCellIntersection(float minX, float minY, float maxX, float maxY)
    {
        return LevelHelper.LineRectangleIntersection2d(from, to, minX, minY, maxX, maxY);
    }

    public float ClosestDistanceToPoint(LevelPoint point)
    {
        return ClosestDistanceToPoint(new Vector2(point.col, point.row));
    }

    /// <summary>
    /// Projects p onto the segment, clamped to the endpoints. From (0,0) to (4,0): p (2,3) projects
    /// to (2,0), distance 3; p (-1,1) lies before the start, so it measures to (0,0), about 1.41. A
    /// zero-length segment gives a zero dot product and measures to from.
    /// </summary>
    public float ClosestDistanceToPoint(Vector2 p)
    {
        // Get heading
        var heading = to - from;
        var lhs = p - from;
        Vector2 closestPoint;

        // Do projection from the point but clamp it to the segment's endpoints
        if (Vector2.Dot(heading, lhs) > 0f)
        {
            var rhs = p - to;
            if (Vector2.Dot(heading, rhs) < 0f)
            {
                var direction = heading.normalized;
                closestPoint = from + direction * Vector2.Dot(direction, lhs);
            }
            else
            {
                closestPoint = to;
            }
        }
        else
        {
            closestPoint = from;
        }

        return Vector2.Distance(p, closestPoint);
    }
}
