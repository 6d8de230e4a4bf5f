/*
 * Turns a rectangular block of a level's node grid into a Unity GameObject whose mesh has a top
 * quad for each non-void half-cell and stepped wall quads where the ground drops, tinted by
 * per-vertex colours from a LevelStyle. CreateMesh appends each quad's four vertices, normals and
 * two UV sets in lockstep, and stores each face's six triangle indices on its LevelNode through
 * SetTriangles. The shading, edge and debug helpers later read those indices back with
 * GetTriangles, so they only make sense with the vertex list those indices came from.
 * CreateVariance and the list-based floor-noise pass share the caller's vertexMap, which maps
 * position keys from CustomVertexHashCode to jittered positions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class LevelMeshBuilder
{
    /// <summary>
    /// Shader.Find returns null when no loaded or build-included shader has this name, so it has to
    /// match a shader that ships with the project; CreateMesh builds every block's material from
    /// it.
    /// </summary>
    public static string shaderName = "Shader Forge/VertexColor_HalfLambert";
    public static string shaderNameTextured = "Shader Forge/Textured_HalfLambert";

    /// <summary>
    /// Walks the block from rowStart up to rowEnd and columnStart up to columnEnd in 0.5 steps, so
    /// each grid cell yields four half-cell top quads; row maps to world z, column to world x and
    /// elevation to y. Each quad adds exactly four entries to each of vertices, normals, texUvs and
    /// lightMapUvs, which keeps currentIndex equal to vertices.Count and the triangle indices
    /// valid. vertexMap is filled by CreateVariance and left with the caller.
    /// </summary>
    public static GameObject CreateMesh(Level level, LevelStyle style, int rowStart, int rowEnd, int columnStart, int columnEnd, Dictionary<int, Vector3> vertexMap)
    {
        // tri is the half-cell step used both across the grid and for the height of each wall
        // slice; with 0.5, a cell of elevation 2 standing over ground at 0 gets four slices on
        // each exposed side.
        float tri = 0.5f;
        // Walls reach down to this height when there is no neighbour or the lower neighbour has
        // elevation 0.
        int floorBaseElevation = 0;

        var vertices = new List<Vector3>();
        var normals = new List<Vector3>();
        var indices = new List<int>();

        // Create floor coloring

        var maxElevation = LevelHelper.GetMaxElevation(level);
        // One list of top-face indices per whole elevation level: slot k collects tops whose
        // integer elevation is k + 1 and is later tinted with floor colour k + 1. The count comes
        // from the level's maximum elevation, so every elevation from 1 up to that maximum has a
        // slot.
        var floorVertices = new List<List<int>>();
        for (var i = 0; i < maxElevation; i++)
        {
            floorVertices.Add(new List<int>());
        }

        // These gather triangle indices for the colour pass that runs after the geometry is built;
        // they hold six entries per quad, so indices repeat.
        var houseFloorVertices = new List<int>();
        var sideVertices = new List<int>();

        // Both UV channels receive identical coordinates for every vertex.
        var texUvs = new List<Vector2>();
        var lightMapUvs = new List<Vector2>();

        // Index of the next quad's first vertex; it advances by 4 per quad.
        var currentIndex = 0;

        // The float counters step by 0.5, which binary floating point holds exactly, so tests such
        // as row == 0f and the modulo offsets below stay exact.
        for (float row = rowStart; row < rowEnd; row += tri)
        {
            for (float col = columnStart; col < columnEnd; col += tri)
            {
                // The half-step coordinate is floored to the owning cell, then clamped to the
                // block's last row and column; for example row 7.5 with rowEnd 8 reads node row 7.
                var node = level.Nodes[Mathf.Min(Mathf.FloorToInt(row), rowEnd -1), Mathf.Min(Mathf.FloorToInt(col), columnEnd -1)];
                var elevation = (float) node.Elevation;
                // Elevation-0 cells still get a top quad, lifted to 0.1 so it sits just above the
                // y = 0 plane; its integer part stays 0, so that top gets no floor colour later.
                if (elevation == 0)
                {
                    elevation = 0.1f;
                }

                // add vertices

                var sideIndex = 0;
                // Neighbours are looked up for the owning whole cell, so all four half-cells of a
                // cell see the same neighbours. A null neighbour never counts as lower; only the
                // level or block edge tests below can raise a wall there.
                var northNode = LevelHelper.GetNeighbourAt(new LevelPoint(Mathf.FloorToInt(row), Mathf.FloorToInt(col)), LevelDirection.North, level.Nodes, false);
                var southNode = LevelHelper.GetNeighbourAt(new LevelPoint(Mathf.FloorToInt(row), Mathf.FloorToInt(col)), LevelDirection.South, level.Nodes, false);
                var eastNode = LevelHelper.GetNeighbourAt(new LevelPoint(Mathf.FloorToInt(row), Mathf.FloorToInt(col)), LevelDirection.East, level.Nodes, false);
                var westNode = LevelHelper.GetNeighbourAt(new LevelPoint(Mathf.FloorToInt(row), Mathf.FloorToInt(col)), LevelDirection.West, level.Nodes, false);
                var startUvx = 0.0f;
                var startUvz = 0.0f;
                // startUvx and startUvz are the half-cell's offset inside one texture tile of
                // uvMapSize cells, so UVs repeat every uvMapSize cells; with uvMapSize 4, row 5.5
                // gives startUvx 1.5 and a top V range of 1.5/4 to 2/4.
                if (row % style.uvMapSize > 0)
                {
                    startUvx = row % style.uvMapSize;
                }
                if (col % style.uvMapSize > 0)
                {
                    startUvz = col % style.uvMapSize;
                }

                // Void cells produce no geometry at all, top included.
                if (node.Type != LevelNodeType.Void)
                {
                    // South wall: raised where the southern neighbour is lower, or along row 0 of
                    // the whole level rather than of the block.
                    if ((southNode != null && southNode.Elevation < node.Elevation) || row == 0f)
                    {
                        // Only the half-row on the cell's south edge, with fractional row .0,
                        // emits it: row 3.0 and 3.5 both floor to 3, so it passes, while 3.5
                        // against 4.0 does not. Both half-columns of that half-row emit, giving
                        // two 0.5-wide wall columns per exposed cell side.
                        if (Mathf.FloorToInt(row) - Mathf.FloorToInt(row + tri) == 0)
                        {
                            // The wall starts at the neighbour's elevation when that is above
                            // zero, otherwise at floorBaseElevation, so only the exposed height is
                            // covered.
                            float minFloor = floorBaseElevation;
                            if (southNode != null)
                            {
                                if (southNode.Elevation > 0)
                                    minFloor = southNode.Elevation;
                            }
                            // Stacks 0.5-high quads from minFloor upward; a node at elevation 3
                            // over a neighbour at 1 gives s = 1, 1.5, 2 and 2.5, which is four
                            // quads.
                            for (float s = minFloor; s < elevation; s += tri)
                            {
                                // Corners go top-left, top-right, bottom-right, bottom-left as
                                // seen from the side the normal faces; CollectTriangles turns that
                                // into clockwise triangles, the winding Unity renders as
                                // front-facing.
                                vertices.Add(new Vector3(col, s + tri, row));
                                vertices.Add(new Vector3(col + tri, s + tri, row));
                                vertices.Add(new Vector3(col + tri, s, row));
                                vertices.Add(new Vector3(col, s, row));

                                normals.Add(Vector3.back);
                                normals.Add(Vector3.back);
                                normals.Add(Vector3.back);
                                normals.Add(Vector3.back);

                                // Horizontal UV follows the column offset and vertical UV follows
                                // the slice height, both divided by uvMapSize so the walls share
                                // the texture scale of the tops.
                                texUvs.Add(new Vector2((0 + startUvz) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                texUvs.Add(new Vector2((tri + startUvz) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                texUvs.Add(new Vector2((tri + startUvz) / style.uvMapSize, (s) / style.uvMapSize));
                                texUvs.Add(new Vector2((0 + startUvz) / style.uvMapSize, (s) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((0 + startUvz) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((tri + startUvz) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((tri + startUvz) / style.uvMapSize, (s) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((0 + startUvz) / style.uvMapSize, (s) / style.uvMapSize));

                                // The same six indices go to the mesh triangle list, to the node's
                                // Front record and to sideVertices for colouring.
                                CollectTriangles(indices, currentIndex);
                                SetLevelNodeTriangles(ref node, currentIndex, LevelNodeTriangleFace.Front);
                                CollectTriangles(sideVertices, currentIndex);
                                // This step of 4 must match the four vertices added for the quad,
                                // or every later index points at the wrong corner.
                                currentIndex += 4;
                                sideIndex++;
                            }
                        }
                    }
                    // East wall: raised where the eastern neighbour is lower, or when col is
                    // within 1.5 of columnEnd; together with the next test this passes col =
                    // columnEnd - 1.5 and columnEnd - 0.5, for example 8.5 and 9.5 for columnEnd
                    // 10, placing walls at x 9 and x 10.
                    if ((eastNode != null && eastNode.Elevation < node.Elevation) || col >= columnEnd - 1.5f)
                    {
                        // Only the half-column on the cell's east edge, with fractional col .5,
                        // passes, and its quad sits at x = col + 0.5, the cell's east boundary.
                        if (Mathf.FloorToInt(col) - Mathf.FloorToInt(col + tri) != 0)
                        {
                            float minFloor = floorBaseElevation;
                            if (eastNode != null)
                            {
                                if (eastNode.Elevation > 0)
                                    minFloor = eastNode.Elevation;
                            }
                            // Same stacking as the south wall; the quad spans z from row to row +
                            // 0.5 at a fixed x.
                            for (float s = minFloor; s < elevation; s += tri)
                            {
                                vertices.Add(new Vector3(col + tri, s + tri, row));
                                vertices.Add(new Vector3(col + tri, s + tri, row + tri));
                                vertices.Add(new Vector3(col + tri, s, row + tri));
                                vertices.Add(new Vector3(col + tri, s, row));

                                normals.Add(Vector3.right);
                                normals.Add(Vector3.right);
                                normals.Add(Vector3.right);
                                normals.Add(Vector3.right);

                                // Walls facing along x use the row offset for horizontal UV
                                // instead of the column offset.
                                texUvs.Add(new Vector2((0 + startUvx) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                texUvs.Add(new Vector2((tri + startUvx) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                texUvs.Add(new Vector2((tri + startUvx) / style.uvMapSize, (s) / style.uvMapSize));
                                texUvs.Add(new Vector2((0 + startUvx) / style.uvMapSize, (s) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((0 + startUvx) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((tri + startUvx) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((tri + startUvx) / style.uvMapSize, (s) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((0 + startUvx) / style.uvMapSize, (s) / style.uvMapSize));

                                CollectTriangles(indices, currentIndex);
                                SetLevelNodeTriangles(ref node, currentIndex, LevelNodeTriangleFace.Right);
                                CollectTriangles(sideVertices, currentIndex);
                                currentIndex += 4;
                                sideIndex++;
                            }
                        }
                    }
                    // North wall: raised where the northern neighbour is lower, or when row is
                    // within 1.5 of rowEnd; like the east wall it fires only on the .5 half-row
                    // and sits at z = row + 0.5.
                    if ((northNode != null && northNode.Elevation < node.Elevation) || row >= rowEnd - 1.5f)
                    {
                        if (Mathf.FloorToInt(row) - Mathf.FloorToInt(row + tri) != 0)
                        {
                            float minFloor = floorBaseElevation;
                            if (northNode != null)
                            {
                                if (northNode.Elevation > 0)
                                    minFloor = northNode.Elevation;
                            }
                            for (float s = minFloor; s < elevation; s += tri)
                            {
                                vertices.Add(new Vector3(col + tri, s + tri, row + tri));
                                vertices.Add(new Vector3(col, s + tri, row + tri));
                                vertices.Add(new Vector3(col, s, row + tri));
                                vertices.Add(new Vector3(col + tri, s, row + tri));

                                normals.Add(Vector3.forward);
                                normals.Add(Vector3.forward);
                                normals.Add(Vector3.forward);
                                normals.Add(Vector3.forward);

                                texUvs.Add(new Vector2((0 + startUvz) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                texUvs.Add(new Vector2((tri + startUvz) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                texUvs.Add(new Vector2((tri + startUvz) / style.uvMapSize, (s) / style.uvMapSize));
                                texUvs.Add(new Vector2((0 + startUvz) / style.uvMapSize, (s) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((0 + startUvz) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((tri + startUvz) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((tri + startUvz) / style.uvMapSize, (s) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((0 + startUvz) / style.uvMapSize, (s) / style.uvMapSize));

                                CollectTriangles(indices, currentIndex);
                                SetLevelNodeTriangles(ref node, currentIndex, LevelNodeTriangleFace.Back);
                                CollectTriangles(sideVertices, currentIndex);
                                currentIndex += 4;
                                sideIndex++;
                            }
                        }
                    }
                    // West wall: raised where the western neighbour is lower, or at column 0 of
                    // the whole level; it fires only on the .0 half-column and sits at x = col.
                    if ((westNode != null && westNode.Elevation < node.Elevation) || col == 0)
                    {
                        if (Mathf.FloorToInt(col) - Mathf.FloorToInt(col + tri) == 0)
                        {
                            float minFloor = floorBaseElevation;
                            if (westNode != null)
                            {
                                if (westNode.Elevation > 0)
                                    minFloor = westNode.Elevation;
                            }
                            for (float s = minFloor; s < elevation; s += tri)
                            {
                                vertices.Add(new Vector3(col, s + tri, row + tri));
                                vertices.Add(new Vector3(col, s + tri, row));
                                vertices.Add(new Vector3(col, s, row));
                                vertices.Add(new Vector3(col, s, row + tri));

                                normals.Add(Vector3.left);
                                normals.Add(Vector3.left);
                                normals.Add(Vector3.left);
                                normals.Add(Vector3.left);

                                texUvs.Add(new Vector2((0 + startUvx) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                texUvs.Add(new Vector2((tri + startUvx) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                texUvs.Add(new Vector2((tri + startUvx) / style.uvMapSize, (s) / style.uvMapSize));
                                texUvs.Add(new Vector2((0 + startUvx) / style.uvMapSize, (s) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((0 + startUvx) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((tri + startUvx) / style.uvMapSize, (s + tri) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((tri + startUvx) / style.uvMapSize, (s) / style.uvMapSize));
                                lightMapUvs.Add(new Vector2((0 + startUvx) / style.uvMapSize, (s) / style.uvMapSize));

                                CollectTriangles(indices, currentIndex);
                                SetLevelNodeTriangles(ref node, currentIndex, LevelNodeTriangleFace.Left);
                                CollectTriangles(sideVertices, currentIndex);
                                currentIndex += 4;
                                sideIndex++;
                            }
                        }
                    }

                    // add top

                    vertices.Add(new Vector3(col, elevation, row + tri));
                    vertices.Add(new Vector3(col + tri, elevation, row + tri));
                    vertices.Add(new Vector3(col + tri, elevation, row));
                    vertices.Add(new Vector3(col, elevation, row));

                    normals.Add(Vector3.up);
                    normals.Add(Vector3.up);
                    normals.Add(Vector3.up);
                    normals.Add(Vector3.up);

                    // The top quad lies at y = elevation with the same corner order as the walls,
                    // so it faces up; its U comes from the column offset and its V from the row
                    // offset, tiling the floor in squares of uvMapSize cells.
                    texUvs.Add(new Vector2((0 + startUvz) / style.uvMapSize, (tri + startUvx) / style.uvMapSize));
                    texUvs.Add(new Vector2((tri + startUvz) / style.uvMapSize, (tri + startUvx) / style.uvMapSize));
                    texUvs.Add(new Vector2((tri + startUvz) / style.uvMapSize, (0 + startUvx) / style.uvMapSize));
                    texUvs.Add(new Vector2((0 + startUvz) / style.uvMapSize, (0 + startUvx) / style.uvMapSize));
                    lightMapUvs.Add(new Vector2((0 + startUvz) / style.uvMapSize, (tri + startUvx) / style.uvMapSize));
                    lightMapUvs.Add(new Vector2((tri + startUvz) / style.uvMapSize, (tri + startUvx) / style.uvMapSize));
                    lightMapUvs.Add(new Vector2((tri + startUvz) / style.uvMapSize, (0 + startUvx) / style.uvMapSize));
                    lightMapUvs.Add(new Vector2((0 + startUvz) / style.uvMapSize, (0 + startUvx) / style.uvMapSize));

                    // Tops of house-chunk cells are gathered for the house colour; other tops go
                    // to the floor list for the integer part of their elevation, so tops whose
                    // elevation truncates to 0 stay white.
                    CollectTriangles(indices, currentIndex);
                    SetLevelNodeTriangles(ref node, currentIndex, LevelNodeTriangleFace.Top);
                    if (level.ChunkDB.GetChunk(node.ChunkId) is HouseChunk)
                    {
                        CollectTriangles(houseFloorVertices, currentIndex);
                    }
                    else if ((int)elevation > 0)
                    {
                        CollectTriangles(floorVertices[(int)elevation - 1], currentIndex);
                    }
                    currentIndex += 4;
                    sideIndex++;
                }
            }
        }

        // Create mesh

        CreateVariance(vertices, normals, level, style, VarianceAlgorithm.Random, vertexMap);

        // CreateVariance above writes jittered positions only into vertexMap; the vertices list
        // given to this mesh is not changed by it.
        var mesh = new Mesh();
        // Vertices are set before triangles so the indices are in range when Unity checks them;
        // the mesh keeps Unity's default 16-bit index format, so a block has to stay within 65535
        // vertices.
        mesh.vertices = vertices.ToArray();
        mesh.normals = normals.ToArray();
        mesh.triangles = indices.ToArray();
        mesh.uv = texUvs.ToArray();
        mesh.uv2 = lightMapUvs.ToArray();
        // Every vertex starts white; the passes below overwrite only the indices they collected.
        var vertexColor = new List<Color>(vertices.Count);
        for (var i = 0; i < vertices.Count; i++)
        {
            vertexColor.Add(new Color(1, 1, 1, 1));
        }
        // floorIndex starts at 1 because GetElevationFloorColor treats its argument as 1-based, so
        // list 0 gets floorColors[0].
        var floorIndex = 1;
        foreach (var vertArray in floorVertices)
        {
            foreach (var vert in vertArray)
            {
                vertexColor[vert] = GetElevationFloorColor(style, floorIndex);
            }
            floorIndex ++;
        }
        // Repeated indices in these lists just assign the same colour again.
        foreach(var vert in sideVertices)
        {
            vertexColor[vert] = style.sideColor;
        }
        foreach (var vert in houseFloorVertices)
        {
            // House floors get the style colour darkened by a random amount of up to 0.1 per RGB
            // channel, drawn again for each entry, so the last repeat of an index decides its
            // colour.
            vertexColor[vert] = style.houseFloorColor + new Color(UnityEngine.Random.Range(-0.1f, 0.0f), UnityEngine.Random.Range(-0.1f, 0.0f), UnityEngine.Random.Range(-0.1f, 0.0f));
        }

        mesh.colors = vertexColor.ToArray();

        mesh.RecalculateBounds();
        mesh.Optimize();

        // Create game object

        var go = new GameObject();
        // The name records the block bounds, for example "LevelMesh 0-16, 0-16".
        go.name = "LevelMesh " + rowStart + "-" + rowEnd + ", " + columnStart + "-" + columnEnd;
        var meshFilter = go.AddComponent<MeshFilter>();
        // The filter gets its mesh before the MeshCollider is added, which lets the collider take
        // up the same mesh when it is created.
        meshFilter.mesh = mesh;
        var meshRenderer = go.AddComponent<MeshRenderer>();
        // Each block gets its own Material from shaderName; render queue 1990 is just ahead of
        // Unity's opaque Geometry queue at 2000, so level meshes draw before regular opaque
        // objects.
        meshRenderer.material = new Material(Shader.Find(shaderName));
        meshRenderer.material.renderQueue = 1990;
        meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
        meshRenderer.receiveShadows = false;
        // Non-convex and not a trigger, so collisions follow the exact triangle surface and are
        // solid.
        var collider = go.AddComponent<MeshCollider>();
        collider.convex = false;
        collider.isTrigger = false;
        // The tag has to be defined in the project's tag list, or Unity raises an error at this
        // assignment.
        go.tag = "LevelMesh";
        go.isStatic = true;

        return go;
    }

    /// <summary>
    /// Turns one quad starting at triOffset into the two triangles 0-1-2 and 2-3-0, which share the
    /// diagonal from corner 0 to corner 2; offset 8 adds 8, 9, 10, 10, 11, 8.
    /// </summary>
    public static void CollectTriangles(List<int> triangles, int triOffset)
    {
        triangles.Add(triOffset);
        triangles.Add(triOffset + 1);
        triangles.Add(triOffset + 2);

        triangles.Add(triOffset + 2);
        triangles.Add(triOffset + 3);
        triangles.Add(triOffset);
    }

    /// <summary>
    /// Records on the node the same six indices CollectTriangles emits for this face, which later
    /// passes read back through GetTriangles.
    /// </summary>
    static void SetLevelNodeTriangles(ref LevelNode node, int triOffset, LevelNodeTriangleFace face)
    {
        node.SetTriangles(face, new int[]{triOffset, triOffset + 1, triOffset + 2, triOffset + 2, triOffset + 3, triOffset});
    }

    /// <summary>
    /// Multiplies each colour by the strongest light reaching its vertex, with the style's ambient
    /// colour as the lower limit. colors must already hold one entry per vertex, in the same order
    /// as vertices and normals, since entries are overwritten by index.
    /// </summary>
    static void CreateVertexLightAndColor(List<Color> colors, List<Vector3> vertices, List<Vector3> normals, LevelStyle inputData, Level level)
    {
        // Each entry starts at zero, so a vertex no source reaches falls back to ambient below.
        var rawLightValues = new float[vertices.Count];

        // Go through all light sources
        foreach (LightSource lightSource in level.LightSources)
        {
            // The source is shifted half a cell in x and z, to the centre of the cell it stands
            // on.
            var lightSourcePosition = lightSource.transform.position + new Vector3(0.5f, 0, 0.5f);

            // Calculate light values for each vertex
            var c = 0;
            foreach (var vertex in vertices)
            {
                // Check if dot product of vector between source<->vertex and vertex normal is negative
                var vertexLightRay = (vertex - lightSourcePosition).normalized;
                var hitToSurfaceDot = Vector3.Dot(normals[c], vertexLightRay);
                if (hitToSurfaceDot < 0.0f)
                {
                    // Dot product as a check against back hits
                    var distance = Vector3.Distance(vertex, lightSourcePosition);
                    // Add a distance offset to make sure flat vertical surfaces aren't fully black
                    distance = distance + 0.05f;
                    // Linear falloff from full intensity at the source to zero at range: with
                    // range 4 and intensity 1, a measured distance of 1.95 becomes 2 after the
                    // offset and gives (4 - 2) / 4 = 0.5; anything at or beyond range gives 0.
                    var lightValue = (lightSource.range - Mathf.Min(distance, lightSource.range)) / lightSource.range * lightSource.intensity;
                    // Sources do not add up; each vertex keeps only its brightest contribution.
                    if (lightValue > rawLightValues[c])
                    {
                        rawLightValues[c] = lightValue;
                    }
                }
                c++;
            }
        }

        // Apply light values and ambient light
        for (var i = 0; i < vertices.Count; i++)
        {
            var light = new Color(rawLightValues[i], rawLightValues[i], rawLightValues[i]);
            // Ambient acts as a floor: when the light's grayscale is darker than the ambient
            // colour's, the ambient colour replaces it, so ambient can also tint the hue.
            if (light.grayscale < inputData.ambientLight.grayscale)
            {
                light = inputData.ambientLight;
            }
            // Being a multiplication, this pass darkens or tints whatever colour was set before
            // it.
            colors[i] = colors[i] * light;
        }
    }

    // Add in height based vertexColor gradients
    static List<Color> CreateGradients(List<Color> colors, List<Vector3> vertices, List<Vector3> normals, LevelStyle style, Level level, int maxElevation)
    {
        // Scales wall colours by style.heightGradient sampled at y / (maxElevation -
        // minElevation), on the Front, Right and Left faces of nodes whose neighbour on that side
        // is lower or missing; Back faces are not included. With 10 and 0, a vertex at y 5 samples
        // the gradient at 0.5.
        var maxHeight = (float)style.maxElevation - (float)style.minElevation;

        for (var i = 0; i < level.Nodes.GetLength(0); i++)
        {
            for (var j = 0; j < level.Nodes.GetLength(1); j++)
            {
                var node = level.Nodes[i, j];
                var nodeVertices = new List<int>();
                var southNode = LevelHelper.GetNeighbourAt(new LevelPoint(node.Row, node.Col), LevelDirection.South, level.Nodes, true);
                var eastNode = LevelHelper.GetNeighbourAt(new LevelPoint(node.Row, node.Col), LevelDirection.East, level.Nodes, true);
                var westNode = LevelHelper.GetNeighbourAt(new LevelPoint(node.Row, node.Col), LevelDirection.West, level.Nodes, true);

                // A missing neighbour counts as an exposed side here, the same as a lower one.
                if (southNode == null || southNode.Elevation < node.Elevation)
                {
                    nodeVertices.AddRange(node.GetTriangles(LevelNodeTriangleFace.Front));
                }
                if (eastNode == null || eastNode.Elevation < node.Elevation)
                {
                    nodeVertices.AddRange(node.GetTriangles(LevelNodeTriangleFace.Right));
                }
                if (westNode == null || westNode.Elevation < node.Elevation)
                {
                    nodeVertices.AddRange(node.GetTriangles(LevelNodeTriangleFace.Left));
                }

                // Face index lists repeat two corners of every quad, so the HashSet makes each
                // vertex tinted once for this node; a vertex listed by another node as well is
                // tinted again by that node.
                var groupedNodeTriangles = new HashSet<int>(nodeVertices);

                foreach (var triangleIndex in groupedNodeTriangles)
                {
                    var heightFactor = vertices[triangleIndex].y / maxHeight;
                    var gradientColor = style.heightGradient.Evaluate(heightFactor);
                    colors[triangleIndex] = colors[triangleIndex] * gradientColor;
                }
            }
        }

        // The list passed in is modified in place and returned.
        return colors;
    }

    // Make top floor vertices vary in terms of brightness based on vertex height
    static List<Color>  CreateFloorNoiseBasedOnHeight(List<Color> colors, List<Vector3> vertices, List<Vector3> normals, LevelStyle style, Level level, int rowStart, int rowEnd, int columnStart, int columnEnd, Dictionary<int, Vector3> vertexMap)
    {

        // Brightens or darkens the top-face vertices of the given block by how far their height
        // sits from the nearest whole number, using the jittered height from vertexMap when one
        // exists. It relies on the top indices CreateMesh recorded on each node for this same
        // vertex list.
        for (var i = rowStart; i < rowEnd; i++)
        {
            for (var j = columnStart; j < columnEnd; j++)
            {
                var node = level.Nodes[i, j];
                // Cells at elevation 0 or below are skipped, so the lifted 0.1 tops get no noise.
                if (node.Elevation > 0)
                {
                    foreach(var vertexIndex in node.GetTriangles(LevelNodeTriangleFace.Top))
                    { 
                        // Get hash code for vertex (used to look up alternate vertices effected by variance)
                        var hashCode = CustomVertexHashCode(vertices[vertexIndex]);
                        var floorHeight = vertices[vertexIndex].y;
                        // If vertex has an alternate which is effected by variance, use its height for noise calculations instead of the equivalent vertex
                        if (vertexMap.ContainsKey(hashCode) == true)
                        {
                            floorHeight = vertexMap[hashCode].y;
                        }
                        // Calculate the strength of the noise based on how close the vertex is to either its ceiling or floor (consistent decimal values)
                        var noiseStrength = floorHeight - Mathf.Round(floorHeight);

                        // noiseStrength lies between -0.5 and 0.5: a height of 2.1 gives 0.1,
                        // which with floorHeightNoiseFactor 2 scales the colour by 1.2, while 1.95
                        // gives -0.05 and a factor of 0.9. Alpha is scaled along with RGB.
                        colors[vertexIndex] = colors[vertexIndex] * (1 + noiseStrength * style.floorHeightNoiseFactor);
                    }
                }
            }
        }
        return colors;
    }

    // Alternate floor noise function working on vertex arrays; applied to upward-facing vertices only.
    public static  void  CreateFloorNoiseBasedOnHeight(Vector3[] vertices, Color[] colors, Vector3[] normals, LevelStyle style)
    {
        // Same noise as the list overload, but it picks vertices by normal instead of node faces:
        // a dot with up of at least 0.99, within about 8 degrees of vertical, counts as floor.
        // Each vertex is visited once, and normals and colors must be at least as long as
        // vertices.
        for (var i = 0; i < vertices.Length; i++)
        {
            if(Vector3.Dot(normals[i], Vector3.up) >= 0.99f)
            {
                var floorHeight = vertices[i].y;

                // Calculate the strength of the noise based on how close the vertex is to either its ceiling or floor (consistent decimal values)
                var noiseStrength = floorHeight - Mathf.Round(floorHeight);

                colors[i] = colors[i] * (1 + noiseStrength * style.floorHeightNoiseFactor);
            }
        } 
    }

    // Determines whether a vertex is equal or near a second vertex
    static bool CustomVertexEqual(Vector3 a, Vector3 b)
    {
        // Sums the three component differences and compares the absolute value of that sum with
        // 0.01.
        if(Mathf.Abs(((a.x - b.x) + (a.y - b.y) + (a.z - b.z))) < 0.01f)
        {
            return true;
        }
        return false;
    }

    // Calculate a number to represent the position of a vertex (irrespective of normal)
    // The environment mesh is divided into a grid of 0.5-sized steps; each step along X counts up by 1.
    public static int CustomVertexHashCode(Vector3 vertex)
    {
        // Counting up by 0.5, count up X. Each 0.5 step in Z moves on by 100, each 0.5 step in height moves on by 10000.
        int vertexHashCode = Mathf.RoundToInt(vertex.x * 2) + ((Mathf.RoundToInt(vertex.z * 2) * 2) * 50) + ((Mathf.RoundToInt(vertex.y * 2) * 2) * 50 * 2 * 50);
        // Each coordinate is doubled and rounded to a count of half steps, then x counts by 1, z
        // by 100 and y by 10000: (1.5, 2.0, 3.0) gives 3 + 600 + 40000 = 40603. Positions that
        // round to the same half steps share a key, and keys stay distinct only while the x and z
        // step counts lie from 0 to 99.
        return vertexHashCode;
    }

    /// <summary>
    /// Appends each vertex index to the list for its position key, so coincident corners of
    /// different quads end up in one list; the dictionary is added to, not cleared, so reusing it
    /// across calls merges results.
    /// </summary>
    public static void BuildVertexMap(List<Vector3> vertices, Dictionary<int, List<int>> vertexMap)
    {
        for (var i = 0; i < vertices.Count; i++)
        {
            // Get vertex hashcode and keep a reference to it in the vertex map so that alternate vertices can be found in cases such as
            //   if several vertices exist at the same height, but not as individual entities within the mesh.
            var hashCode = CustomVertexHashCode(vertices[i]);
            if(vertexMap.ContainsKey(hashCode) == false)
            {
                vertexMap.Add(hashCode, new List<int>());
            }
            vertexMap[hashCode].Add(i);
        }
    }

    /// <summary>
    /// Computes jittered positions without touching vertices: for each non-house vertex, the
    /// vertexMap entry for its position key is seeded with the vertex's own position on first
    /// sight, then shifted by a random offset along its normal's axis. Corners shared by several
    /// quads get one offset per vertex at that spot, and the offsets add up, also across calls for
    /// other blocks that share the dictionary.
    /// </summary>
    static void CreateVariance(List<Vector3> vertices, List<Vector3> normals, Level level, LevelStyle inputData, VarianceAlgorithm algorithm, Dictionary<int, Vector3> vertexMap)
    {
        var tempVertexMap = new Dictionary<int, List<int>>();

        BuildVertexMap(vertices, tempVertexMap);

        // get list of house triangles to avoid altering colours of house tile side walls
        var houseVertices = new HashSet<int>();
        // Collects the top and four side-face indices recorded on every house chunk node; vertices
        // at these indices get no offset.
        foreach (HouseChunk houseChunk in level.ChunkDB.GetChunks<HouseChunk>())
        {
            foreach (LevelNode houseChunkNode in houseChunk.NodeList)
            {
                foreach (var index in houseChunkNode.GetTriangles(LevelNodeTriangleFace.Top))
                {
                    houseVertices.Add(index);
                }
                foreach (var index in houseChunkNode.GetTriangles(LevelNodeTriangleFace.Front))
                {
                    houseVertices.Add(index);
                }
                foreach (var index in houseChunkNode.GetTriangles(LevelNodeTriangleFace.Right))
                {
                    houseVertices.Add(index);
                }
                foreach (var index in houseChunkNode.GetTriangles(LevelNodeTriangleFace.Back))
                {
                    houseVertices.Add(index);
                }
                foreach (var index in houseChunkNode.GetTriangles(LevelNodeTriangleFace.Left))
                {
                    houseVertices.Add(index);
                }
            }
        }

        if (algorithm == VarianceAlgorithm.Random)
        {
            for (var i = 0; i < vertices.Count; i++)
            {
                var hashCode = CustomVertexHashCode(vertices[i]);

                //continue here to avoid altering colours of house tile side walls
                if (houseVertices.Contains(i))
                {
                    continue;
                }

                // Using the hashcode representing the vertex position, adjust the mapped vertex depending on normal type.
                if (Vector3.Dot(normals[i], Vector3.up) > 0)
                {
                    // Normals are tested in the order up, back, right, forward, left, and only the
                    // first match applies; down-facing normals match none. Floors move in y by up
                    // to floorVariance either way, walls facing z move in z and walls facing x
                    // move in x by up to sideVariance.
                    var yVariance = new Vector3(0, Random.Range(-inputData.floorVariance, inputData.floorVariance), 0);

                    if (vertexMap.ContainsKey(hashCode) == false)
                    {
                        vertexMap[hashCode] = vertices[i];
                    }

                    vertexMap[hashCode] = vertexMap[hashCode] + yVariance;

                }
                else if (Vector3.Dot(normals[i], Vector3.back) > 0)
                {
                    var zVariance = new Vector3(0, 0, Random.Range(-inputData.sideVariance, inputData.sideVariance));

                    if (vertexMap.ContainsKey(hashCode) == false)
                    {
                        vertexMap[hashCode] = vertices[i];
                    }

                    vertexMap[hashCode] = vertexMap[hashCode] + zVariance;
                }
                else if (Vector3.Dot(normals[i], Vector3.right) > 0)
                {
                    var xVariance = new Vector3(Random.Range(-inputData.sideVariance, inputData.sideVariance), 0, 0);

                    if (vertexMap.ContainsKey(hashCode) == false)
                    {
                        vertexMap[hashCode] = vertices[i];
                    }

                    vertexMap[hashCode] = vertexMap[hashCode] + xVariance;
                }
                else if (Vector3.Dot(normals[i], Vector3.forward) > 0)
                {
                    var zVariance = new Vector3(0, 0, Random.Range(-inputData.sideVariance, inputData.sideVariance));

                    if (vertexMap.ContainsKey(hashCode) == false)
                    {
                        vertexMap[hashCode] = vertices[i];
                    }

                    vertexMap[hashCode] = vertexMap[hashCode] + zVariance;
                }
                else if (Vector3.Dot(normals[i], Vector3.left) > 0)
                {
                    var xVariance = new Vector3(Random.Range(-inputData.sideVariance, inputData.sideVariance), 0, 0);

                    if (vertexMap.ContainsKey(hashCode) == false)
                    {
                        vertexMap[hashCode] = vertices[i];
                    }

                    vertexMap[hashCode] = vertexMap[hashCode] + xVariance;
                }
            }
        }
        else if (algorithm == VarianceAlgorithm.PerlinNoise)
        {

        }
    }

    /// <summary>
    /// Returns the distinct top-face vertex positions of every edge node in first-seen order.
    /// Distinctness uses exact Vector3 equality through List.Contains, and each lookup scans the
    /// whole list, so cost grows with the square of the result size.
    /// </summary>
    public static Vector3[] GetFloorEdgeVertices(Level level, List<Vector3> vertices)
    {
        var edgeVertexes = new List<Vector3>();
        var edgeNodes = GetEdgeNodes(level);
        foreach (var node in edgeNodes)
        {
            foreach (var index in node.GetTriangles(LevelNodeTriangleFace.Top)) {
                if (!edgeVertexes.Contains(vertices[index]))
                {
                    edgeVertexes.Add(vertices[index]);
                }
            }
        }

        return edgeVertexes.ToArray();
    }

    /// <summary>
    /// Like GetFloorEdgeVertices but over side faces: the loop runs over every
    /// LevelNodeTriangleFace value numerically from Front to Left, so it depends on those faces
    /// being declared consecutively in that order.
    /// </summary>
    public static Vector3[] GetSideEdgeVertices(Level level, List<Vector3> vertices)
    {
        var edgeVertexes = new List<Vector3>();
        var edgeNodes = GetEdgeNodes(level);
        foreach (var node in edgeNodes)
        {
            for (var i = LevelNodeTriangleFace.Front; i <= LevelNodeTriangleFace.Left; i++)
            {
                foreach (var index in node.GetTriangles(i))
                {
                    if (!edgeVertexes.Contains(vertices[index]))
                    {
                        edgeVertexes.Add(vertices[index]);
                    }
                }
            }
        }

        return edgeVertexes.ToArray();
    }

    /// <summary>
    /// Same again, over every face value numerically from Front through Bottom in the enum's
    /// declared order.
    /// </summary>
    public static Vector3[] GetEdgeVertices(Level level, List<Vector3> vertices)
    {
        var edgeVertexes = new List<Vector3>();
        var edgeNodes = GetEdgeNodes(level);
        foreach (var node in edgeNodes)
        {
            for (var i = LevelNodeTriangleFace.Front; i <= LevelNodeTriangleFace.Bottom; i++)
            {
                foreach (var index in node.GetTriangles(i))
                {
                    if (!edgeVertexes.Contains(vertices[index]))
                    {
                        edgeVertexes.Add(vertices[index]);
                    }
                }
            }
        }

        return edgeVertexes.ToArray();
    }

    /// <summary>
    /// Marks as edge every node with fewer than four neighbours from GetNeighbours, or with at
    /// least one neighbour lower than itself. The else and the break keep each node to one entry,
    /// and nodes come out in row-major order.
    /// </summary>
    public static LevelNode[] GetEdgeNodes(Level level)
    {
        var edgeNodes = new List<LevelNode>();

        for (var i = 0; i < level.Nodes.GetLength(0); i++)
        {
            for (var j = 0; j < level.Nodes.GetLength(1); j++)
            {
                var neighbours = LevelHelper.GetNeighbours(new LevelPoint(i, j), level.Nodes, true);

                var neighboursArray = neighbours.ToArray();
                if (neighboursArray.Length < 4)
                {
                    edgeNodes.Add(level.Nodes[i, j]);
                }
                else
                {
                    foreach (var node in neighboursArray)
                    {
                        if (node.Elevation < level.Nodes[i, j].Elevation)
                        {
                            edgeNodes.Add(level.Nodes[i, j]);
                            break;
                        }
                    }
                }
            }
        }

        return edgeNodes.ToArray();
    }

    /// <summary>
    /// Produces one alpha per node in row-major order, so node (i, j) is at i times the column
    /// count plus j: 0.5 for nodes that meet the GetEdgeNodes test and 1.0 for the rest.
    /// </summary>
    public static float[] GetAlphaValues(Level level, Vector3 vertices)
    {
        var alphaValues = new List<float>();
         for (var i = 0; i < level.Nodes.GetLength(0); i++)
          {
            for (var j = 0; j < level.Nodes.GetLength(1); j++)
            {
                var neighbours = LevelHelper.GetNeighbours(new LevelPoint(i, j), level.Nodes, true);

                var neighboursArray = neighbours.ToArray();
                var addVector = false;
                if (neighboursArray.Length < 4)
                {
                    addVector = true;
                }
                else
                {
                    foreach (var node in neighboursArray) 
                    {
                        if (node.Elevation < level.Nodes[i, j].Elevation)
                        {
                            addVector = true;
                            break;
                        }
                    }
                }

                if (addVector)
                {
                    var alpha = 0.5f;
                    alphaValues.Add(alpha);
                }
                else
                {
                    alphaValues.Add(1.0f);
                }
            }
        }
        return alphaValues.ToArray();
    }

    /////////////////////////////////////// COLORING

    // Creates Ambient Occlusion shading under walls in base colors
    static List<Color>  CreateAmbientOcclusion(List<Color> colors, List<Vector3> vertices, List<Vector3> normals, LevelStyle inputData, Level level)
    {
        // Most branches write only the alpha of aoColor, giving occluded vertices alpha 0.1 while
        // keeping their RGB; the two west branches assign aoColor whole, which makes those
        // vertices black as well.
        Color aoColor = new Color(0, 0, 0, 0.1f);

        for (var i = 0; i < level.Nodes.GetLength(0); i++)
        {
            for (var j = 0; j < level.Nodes.GetLength(1); j++)
            {
                var node = level.Nodes[i, j];
                // Only solid cells above elevation 0 are considered. A higher neighbour shades
                // this node's top vertices along the shared edge, and a lower neighbour shades the
                // base row of this node's wall on that side, matched by y near the neighbour's
                // elevation.
                if(node.Type != LevelNodeType.Void && node.Elevation > 0)
                {
                    // Look at all neighbour nodes
                    var northNode = LevelHelper.GetNeighbourAt(node.Location, LevelDirection.North, level.Nodes, true);
                    var southNode = LevelHelper.GetNeighbourAt(node.Location, LevelDirection.South, level.Nodes, true);
                    var eastNode = LevelHelper.GetNeighbourAt(node.Location, LevelDirection.East, level.Nodes, true);
                    var westNode = LevelHelper.GetNeighbourAt(node.Location, LevelDirection.West, level.Nodes, true);

                    LevelNode northEastNode = null;
                    LevelNode northWestNode = null;
                    if (northNode != null)
                    {
                        northEastNode = LevelHelper.GetNeighbourAt(northNode.Location, LevelDirection.East, level.Nodes, true);
                        northWestNode = LevelHelper.GetNeighbourAt(northNode.Location, LevelDirection.West, level.Nodes, true);
                    }
                    LevelNode southEastNode = null;
                    LevelNode southWestNode = null;
                    if(southNode != null)
                    {
                        southEastNode = LevelHelper.GetNeighbourAt(southNode.Location, LevelDirection.East, level.Nodes, true);
                        southWestNode = LevelHelper.GetNeighbourAt(southNode.Location, LevelDirection.West, level.Nodes, true);
                    }

                    // Check for neighbours with higher/lower elevations
                    if (northNode != null)
                    {
                        if (northNode.Elevation > node.Elevation)
                        {
                            // Set AO on top vertices
                            var indices = node.GetTriangles(LevelNodeTriangleFace.Top);
                            foreach (var index in indices)
                            {
                                // Top vertices on the north edge have z near row + 1; with the
                                // 0.25 tolerance, z 4.0 matches for row 3 while z 3.5 does not.
                                if (AlmostEqual(vertices[index].z, node.Location.row + 1) == true)
                                {
                                    colors[index] = new Color(colors[index].r, colors[index].g, colors[index].b, aoColor.a);
                                }
                            }
                            // Over-edge values
                            if (eastNode != null && eastNode.Elevation == node.Elevation)
                            {
                                // When the east neighbour is level with this node, its top corner
                                // at z = row + 1 and x at its own col, the corner touching this
                                // node, is shaded too, so the shading carries across the cell
                                // boundary.
                                indices = eastNode.GetTriangles(LevelNodeTriangleFace.Top);
                                foreach (var index in indices)
                                {
                                    if (AlmostEqual(vertices[index].z, eastNode.Location.row + 1) == true)
                                    {
                                        if (AlmostEqual(vertices[index].x, eastNode.Location.col) == true)
                                        {
                                            colors[index] = new Color(colors[index].r, colors[index].g, colors[index].b, aoColor.a);
                                        }
                                    }
                                }
                            }
                           
                            if (westNode != null && westNode.Elevation == node.Elevation)
                            {
                                // Same for a level west neighbour, using its corner at x = col +
                                // 1, the side touching this node.
                                indices = westNode.GetTriangles(LevelNodeTriangleFace.Top);
                                foreach (var index in indices)
                                {
                                    if (AlmostEqual(vertices[index].z, westNode.Location.row + 1) == true)
                                    {
                                        if (AlmostEqual(vertices[index].x, westNode.Location.col + 1) == true)
                                        {
                                            colors[index] = new Color(colors[index].r, colors[index].g, colors[index].b, aoColor.a);
                                        }
                                    }
                                }
                            }
                        }
                        // A lower north neighbour means this node has a Back wall; only the
                        // vertices at its base, with y near the neighbour's elevation, are shaded.
                        if (northNode.Elevation < node.Elevation)
                        {
                            // Set AO on back vertices
                            var indices = node.GetTriangles(LevelNodeTriangleFace.Back);
                            foreach (var index in indices)
                            {
                                if (AlmostEqual(vertices[index].y, northNode.Elevation) == true)
                                {
                                    colors[index] = new Color(colors[index].r, colors[index].g, colors[index].b, aoColor.a);
                                }
                            }
                        }
                    }
                    if (southNode != null)
                    {
                        // South mirrors north: the top edge at z = row, the touching corners of
                        // level east and west neighbours, and the base of the Front wall.
                        if (southNode.Elevation > node.Elevation)
                        {
                            // Set AO on top vertices
                            var indices = node.GetTriangles(LevelNodeTriangleFace.Top);
                            foreach (var index in indices)
                            {
                                if (AlmostEqual(vertices[index].z, node.Location.row) == true)
                                {
                                    colors[index] = new Color(colors[index].r, colors[index].g, colors[index].b, aoColor.a);
                                }
                            }
                            // Over-edge values
                            if (eastNode != null && eastNode.Elevation == node.Elevation)
                            {
                                indices = eastNode.GetTriangles(LevelNodeTriangleFace.Top);
                                foreach (var index in indices)
                                {
                                    if (AlmostEqual(vertices[index].z, eastNode.Location.row) == true)
                                    {
                                        if (AlmostEqual(vertices[index].x, eastNode.Location.col) == true)
                                        {
                                            colors[index] = new Color(colors[index].r, colors[index].g, colors[index].b, aoColor.a);
                                        }
                                    }
                                }
                            }
                            if (westNode != null && westNode.Elevation == node.Elevation)
                            {
                                indices = westNode.GetTriangles(LevelNodeTriangleFace.Top);
                                foreach (var index in indices)
                                {
                                    if (AlmostEqual(vertices[index].z, westNode.Location.row) == true)
                                    {
                                        if (AlmostEqual(vertices[index].x, westNode.Location.col + 1) == true)
                                        {
                                            colors[index] = new Color(colors[index].r, colors[index].g, colors[index].b, aoColor.a);
                                        }
                                    }
                                }
                            }
                        }
                        if (southNode.Elevation < node.Elevation)
                        {
                            // Set AO on front vertices
                            var indices = node.GetTriangles(LevelNodeTriangleFace.Front);
                            foreach (var index in indices)
                            {
                                if (AlmostEqual(vertices[index].y, southNode.Elevation) == true)
                                {
                                    colors[index] = new Color(colors[index].r, colors[index].g, colors[index].b, aoColor.a);
                                }
                            }
                        }
                    }
                    if (eastNode != null)
                    {
                        // East and west handle only this node's own top edge and wall base; they
                        // have no step for neighbouring corners.
                        if (eastNode.Elevation > node.Elevation)
                        {
                            // Set AO on top vertices
                            var indices = node.GetTriangles(LevelNodeTriangleFace.Top);
                            foreach (var index in indices)
                            {
                                if (AlmostEqual(vertices[index].x, node.Location.col + 1) == true)
                                {
                                    colors[index] = new Color(colors[index].r, colors[index].g, colors[index].b, aoColor.a);
                                }
                            }
                        }
                        if (eastNode.Elevation < node.Elevation)
                        {
                            // Set AO on right vertices
                            var indices = node.GetTriangles(LevelNodeTriangleFace.Right);
                            foreach (var index in indices)
                            {
                                if (AlmostEqual(vertices[index].y, eastNode.Elevation) == true)
                                {
                                    colors[index] = new Color(colors[index].r, colors[index].g, colors[index].b, aoColor.a);
                                }
                            }
                        }
                    }
                    if (westNode != null)
                    {
                        if (westNode.Elevation > node.Elevation)
                        {
                            // Set AO on top vertices
                            var indices = node.GetTriangles(LevelNodeTriangleFace.Top);
                            foreach (var index in indices)
                            {
                                // Top vertices on the west edge have x near col.
                                if (AlmostEqual(vertices[index].x, node.Location.col) == true)
                                {
                                    colors[index] = aoColor;
                                }
                            }
                        }
                        if (westNode.Elevation < node.Elevation)
                        {
                            // Set AO on left vertices
                            var indices = node.GetTriangles(LevelNodeTriangleFace.Left);
                            foreach (var index in indices)
                            {
                                if (AlmostEqual(vertices[index].y, westNode.Elevation) == true)
                                {
                                    colors[index] = aoColor;
                                }
                            }
                        }
                    }
                }
            }
        }
        return colors;
    }

    // Used for determining if an amount is almost equal to an intended value after subtraction.
    static bool AlmostEqual(float value, float compareValue)
    {
        if (Mathf.Abs(compareValue - value) < 0.25f)
        {
            return true;
        }
        return false;
    }

    // Used to retrieve specific floor colors from an array
    public static Color GetElevationFloorColor(LevelStyle style, int elevation)
    {
        // floorColors is indexed from elevation 1: with three colours, elevation 2 gives
        // floorColors[1], elevation 5 is clamped to the last entry, floorColors[2], and an empty
        // list gives white. The argument is expected to be 1 or more.
        if (style.floorColors.Count == 0)
        {
            return Color.white;
        }
        if (elevation - 1 >= style.floorColors.Count)
        {
            return style.floorColors[style.floorColors.Count - 1];
        }
        else
        {
            return style.floorColors[elevation - 1];
        }
    }

    /// <summary>
    /// Paints the top-face vertices of every node in every level island black, so islands stand out
    /// once the colours reach a mesh. colors has to be indexed like the vertex list whose indices
    /// those nodes hold.
    /// </summary>
    public static void DebugColorIslands(Level level, List<Color> colors)
    {
        foreach (LevelIsland island in level.ChunkDB.LevelIslands)
        {
            foreach (LevelNode node in island.islandNodes)
            {
                foreach (var nodeIndex in node.GetTriangles(LevelNodeTriangleFace.Top))
                {
                    colors[nodeIndex] = Color.black;
                }
            }
        }
    }
}
