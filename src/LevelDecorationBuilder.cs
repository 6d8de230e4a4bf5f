using UnityEngine;
using System.Collections.Generic;
using System;
using Misc;

public class LevelDecorationBuilder : MonoBehaviour
{

	enum ColorMode
	{
		GroundColor,
		WallColor,
		UnColored,
		Textured
	};  
	
	int maxElevation;			// The level's maximum elevation

	bool useDebugColors = false;	// Use colors for easy debugging of the insert evaluation

	int depthLevel = 10;			// The lowest y-coordinate of the decorations
	List<LevelPoint> usedList = new List<LevelPoint>(); // List that keeps track where we already decorated

    int groundOffset = 20;		// The amount of nodes we add to the ground mesh on each side

	float groundHeightVariation = 0.3f;	// The variation of y-coordinates in the ground mesh in order to 'create' hills

	/// <summary>
	/// Main function that is called to decorate the given level mesh.
	/// </summary>
	/// <param name="level">The level meta data.</param>
	/// <param name="style">The level style that was used for generating the level meta data.</param>
	/// <param name="levelRoot">The root game object of the level. We parent all level helper objects under this game object in th editor.</param>
	/// <param name="levelMeshGO">A list of game objects containing the meshes for the level. This is in most cases just one - but if a level is really big, we cut the mesh into chunks.</param>
	/// <param name="vertexMap">A vertex map used for recognizing very close vertices. This map represents the indices of the vertices list in level mesh.</param>
	public void DecorateLevel(Level level, LevelStyle style, GameObject levelRoot, List<GameObject> levelMeshGO, Dictionary<int, Vector3> vertexMap)
	{
		// The used list must be cleared first, since it carries the points decorated by the
		// previous level and hangouts are rejected against it.
		usedList.Clear();

		maxElevation = LevelHelper.GetMaxElevation(level);

		bool NoDecorations = false;

		//This decorates around the edges of the level with various insert decorations
		if (style.decorationInserts.Count > 0 && style.decorationInsertsFree.Count > 0 && !NoDecorations)
		{
			// Inserts run before hangouts because both record or check the used list; reversing
			// the order would let hangouts and inserts share a wall.
			DecorateWithInserts(level, style, levelMeshGO);
		}

		//This decorates the topside of the level with addon decorations
		if (style.decorationAddOns.Count > 0 && !NoDecorations)
		{
			DecorateWithAddOns(level, style, levelMeshGO, ColorMode.GroundColor, style.decorationAddOns);
		}

		if (style.decorationAddOnsColored.Count > 0 && !NoDecorations)
		{
			DecorateWithAddOns(level, style, levelMeshGO, ColorMode.UnColored, style.decorationAddOnsColored);
		}

		if (style.decorationAddOnsWallColor.Count > 0 && !NoDecorations)
		{
			DecorateWithAddOns(level, style, levelMeshGO, ColorMode.WallColor, style.decorationAddOnsWallColor);
		}

		//This decorates the level walls with hangout objects
		if (style.decorationHangouts.Count > 0)
		{
			// Hangouts remove entries from the vertex map, so this must run while the map still
			// matches the level mesh vertices.
			DecorateWithHangouts(level, levelMeshGO, vertexMap);
		}

		//Decorates the outside of the level with free inserts
		if (style.decorationInserts.Count > 0 && style.decorationInsertsFree.Count > 0)
		{
			DecorateOutsideLevel(level, levelRoot);
		}

		//Decorates the background behind the level with huge inserts
		if (style.backDecorationInsertsHuge.Count > 0)
		{
			DecorateBackgroundHuge(level, style, levelRoot);
		}

		if (style.decorationForeground.Count > 0)
		{
			DecorateForeground(level, style, levelRoot);
		}
		
		// The ground is always built, whatever the style lists contain, so every level ends with
		// some ground type.
		DecorateGround(level, style, levelRoot);
	}

	/// <summary>
	/// Decorates a given level.
	/// </summary>
	/// <param name="level">The level meta data.</param>
	/// <param name="style">The level style.</param>
	/// <param name="levelMeshGO">A list of game objects containing the meshes for the level. This is in most cases just one - but if a level is really big, we cut the mesh into chunks.</param>
	void DecorateWithInserts(Level level, LevelStyle style, List<GameObject> levelMeshGO)
	{
		// Ceiling division of the column count by the 5-node chunk size; 23 columns give 4 + 1 = 5
		// chunks, 20 columns give exactly 4.
		int meshWidthInChunks = level.Nodes.GetLength(1) / LevelVisualizer.LevelSegmentWidth + ((level.Nodes.GetLength(1) % LevelVisualizer.LevelSegmentWidth > 0) ? 1 : 0);

		foreach (LevelPlateau plateau in level.ChunkDB.LevelPlateaus)
		{
			List<LevelNode> perimeter = plateau.GetPerimeterNodes(level);

			foreach (LevelNode node in perimeter)
			{

				LevelNode northNeighbour = node.GetNeighbour(level.Nodes, LevelDirection.North);
				LevelNode southNeighbour = node.GetNeighbour(level.Nodes, LevelDirection.South);
				LevelNode eastNeighbour = node.GetNeighbour(level.Nodes, LevelDirection.East);
				LevelNode westNeighbour = node.GetNeighbour(level.Nodes, LevelDirection.West);

				DecorationEvalResult northEval = EvaluateNodeForInsert(northNeighbour, level.Nodes, LevelDirection.North);
				DecorationEvalResult southEval = EvaluateNodeForInsert(southNeighbour, level.Nodes, LevelDirection.South);
				DecorationEvalResult eastEval = EvaluateNodeForInsert(eastNeighbour, level.Nodes, LevelDirection.East);
				DecorationEvalResult westEval = EvaluateNodeForInsert(westNeighbour, level.Nodes, LevelDirection.West);

				int meshRow = node.Row / LevelVisualizer.LevelSegmentWidth;
				int meshCol = node.Col / LevelVisualizer.LevelSegmentWidth;

				// Mesh chunks are laid out row-major in 5x5 node blocks, so a node at row 12, col
				// 7 in a 23-column level (5 chunks wide) maps to index 1 + 2*5 = 11.
				GameObject go = levelMeshGO[(meshCol + meshRow * meshWidthInChunks)];

				if (northNeighbour == null || northNeighbour.Elevation < node.Elevation)
				{
					// The used point is the cell beyond the wall, not the node itself, so the same
					// wall seen from another perimeter node is decorated only once.
					LevelPoint point = new LevelPoint(node.Row + 1, node.Col);

					if (!usedList.Contains(point))
					{
						// With no neighbour the insert spans the full elevation down to zero;
						// otherwise only the drop, e.g. elevation 4 over a neighbour at 1 gives
						// height 3 starting at y = 1.
						int height = node.Elevation;
						if (northNeighbour != null)
							height = node.Elevation - northNeighbour.Elevation;

						Vector3 scale = new Vector3(1f, height, 1f);
						Vector3 pos = new Vector3(node.Col, node.Elevation - height, node.Row);

						switch (northEval)
						{

							case DecorationEvalResult.Free: // NEW Free Insert
								if (UnityEngine.Random.value <= style.decoBackFreeProbability)
								{
									// Free inserts are sunk by depthLevel and their scale grows by
									// the same amount, so the top stays near the wall height while
									// the base reaches the lowest decoration level.
									pos += new Vector3(0, -depthLevel, style.decoFreeOffset);
									scale += new Vector3(0, 1f + UnityEngine.Random.Range(-style.decoBackFreeScaleVariation, style.decoBackFreeScaleVariation) + depthLevel, 0);
									InstantiateInsertMesh(pos, scale, level, go, node, northEval);
									usedList.Add(point);
								}
								break;

							case DecorationEvalResult.Medium:
								if (UnityEngine.Random.value <= style.decoBackProbability)
								{
									pos += new Vector3(0, 0, style.decoMediumOffset);
									// Medium inserts are made slightly shorter than the drop so
									// they sit below the top edge of the wall.
									scale += new Vector3(0, -.1f + UnityEngine.Random.Range(-style.decoBackMediumScaleVariation, style.decoBackMediumScaleVariation), 0);
									InstantiateInsertMesh(pos, scale, level, go, node, northEval);
									usedList.Add(point);
								}
								break;
							case DecorationEvalResult.Restricted:
								if (UnityEngine.Random.value <= style.decoBackProbability)
								{
									pos += new Vector3(0, 0, style.decoRestrictedOffset);
									scale += new Vector3(0, -0.25f + UnityEngine.Random.Range(-style.decoBackRestrictedScaleVariation, style.decoBackRestrictedScaleVariation), 0);
									InstantiateInsertMesh(pos, scale, level, go, node, northEval);
									usedList.Add(point);
								}
								break;
							case DecorationEvalResult.Rejected:
								break;
						}
					}
				}

				// South, east and west mirror the north case; they use the "other" probabilities
				// and scale variations, and the offsets are negated or moved to x to point away
				// from the wall.
				if (southNeighbour == null || southNeighbour.Elevation < node.Elevation)
				{
					LevelPoint point = new LevelPoint(node.Row - 1, node.Col);

					if (!usedList.Contains(point))
					{

						int height = node.Elevation;
						if (southNeighbour != null)
							height = node.Elevation - southNeighbour.Elevation;

						Vector3 scale = new Vector3(1f, height, 1f);
						Vector3 pos = new Vector3(node.Col, node.Elevation - height, node.Row);

						switch (southEval)
						{

							case DecorationEvalResult.Free: // NEW Free Insert
								if (UnityEngine.Random.value <= style.decoOtherFreeProbability)
								{
									pos += new Vector3(0, -depthLevel, -style.decoFreeOffset);
									scale += new Vector3(0, 0.2f + UnityEngine.Random.Range(-style.decoOtherFreeScaleVariation, style.decoOtherFreeScaleVariation) + depthLevel, 0);
									InstantiateInsertMesh(pos, scale, level, go, node, southEval);
									usedList.Add(point);
								}
								break;

							case DecorationEvalResult.Medium:
								if (UnityEngine.Random.value <= style.decoOtherProbability)
								{
									pos += new Vector3(0, 0, -style.decoMediumOffset);
									scale += new Vector3(0, .1f - 0.25f + UnityEngine.Random.Range(-style.decoOtherMediumScaleVariation, style.decoOtherMediumScaleVariation), 0);
									InstantiateInsertMesh(pos, scale, level, go, node, southEval);
									usedList.Add(point);
								}
								break;
							case DecorationEvalResult.Restricted:
								if (UnityEngine.Random.value <= style.decoOtherProbability)
								{
									pos += new Vector3(0, 0, -style.decoRestrictedOffset);
									scale += new Vector3(0, -.1f - 0.2f + UnityEngine.Random.Range(-style.decoOtherRestrictedScaleVariation, style.decoOtherRestrictedScaleVariation), 0);
									InstantiateInsertMesh(pos, scale, level, go, node, southEval);
									usedList.Add(point);
								}
								break;
							case DecorationEvalResult.Rejected:
								break;
						}
					}
				}

				if (eastNeighbour == null || eastNeighbour.Elevation < node.Elevation)
				{
					LevelPoint point = new LevelPoint(node.Row, node.Col + 1);

					if (!usedList.Contains(point))
					{
						int height = node.Elevation;
						if (eastNeighbour != null)
							height = node.Elevation - eastNeighbour.Elevation;
						Vector3 scale = new Vector3(1f, height, 1f);
						Vector3 pos = new Vector3(node.Col, node.Elevation - height, node.Row);

						switch (eastEval)
						{

							case DecorationEvalResult.Free: // NEW Free Insert
								if (UnityEngine.Random.value <= style.decoOtherFreeProbability)
								{
									pos += new Vector3(style.decoFreeOffset, -depthLevel, 0);
									scale += new Vector3(0, 0.1f + UnityEngine.Random.Range(-style.decoOtherFreeScaleVariation, style.decoOtherFreeScaleVariation) + depthLevel, 0);
									InstantiateInsertMesh(pos, scale, level, go, node, eastEval);
									usedList.Add(point);
								}
								break;

							case DecorationEvalResult.Medium:
								if (UnityEngine.Random.value <= style.decoOtherProbability)
								{
									pos += new Vector3(style.decoMediumOffset, 0, 0);
									scale += new Vector3(0, .1f - 0.25f + UnityEngine.Random.Range(-style.decoOtherMediumScaleVariation, style.decoOtherMediumScaleVariation), 0);
									InstantiateInsertMesh(pos, scale, level, go, node, eastEval);
									usedList.Add(point);
								}
								break;
							case DecorationEvalResult.Restricted:
								if (UnityEngine.Random.value <= style.decoOtherProbability)
								{
									pos += new Vector3(style.decoRestrictedOffset, 0, 0);
									scale += new Vector3(0, -.1f - 0.2f + UnityEngine.Random.Range(-style.decoOtherRestrictedScaleVariation, style.decoOtherRestrictedScaleVariation), 0);
									InstantiateInsertMesh(pos, scale, level, go, node, eastEval);
									usedList.Add(point);
								}
								break;
							case DecorationEvalResult.Rejected:
								break;
						}
					}
				}

				if (westNeighbour == null || westNeighbour.Elevation < node.Elevation)
				{
					LevelPoint point = new LevelPoint(node.Row, node.Col - 1);

					if (!usedList.Contains(point))
					{

						int height = node.Elevation;
						if (westNeighbour != null)
							height = node.Elevation - westNeighbour.Elevation;

						Vector3 scale = new Vector3(1f, height, 1f);
						Vector3 pos = new Vector3(node.Col, node.Elevation - height, node.Row);

						switch (westEval)
						{

							case DecorationEvalResult.Free: // NEW Free Insert
								if (UnityEngine.Random.value <= style.decoOtherFreeProbability)
								{
									pos += new Vector3(-style.decoFreeOffset, -depthLevel, 0);
									scale += new Vector3(0, 0.1f + UnityEngine.Random.Range(-style.decoOtherFreeScaleVariation, style.decoOtherFreeScaleVariation) + depthLevel, 0);
									InstantiateInsertMesh(pos, scale, level, go, node, westEval);
									usedList.Add(point);
								}
								break;

							case DecorationEvalResult.Medium:
								if (UnityEngine.Random.value <= style.decoOtherProbability)
								{
									pos += new Vector3(-style.decoMediumOffset, 0, 0);
									scale += new Vector3(0, .1f - 0.25f + UnityEngine.Random.Range(-style.decoOtherMediumScaleVariation, style.decoOtherMediumScaleVariation), 0);
									InstantiateInsertMesh(pos, scale, level, go, node, westEval);
									usedList.Add(point);
								}
								break;
							case DecorationEvalResult.Restricted:
								if (UnityEngine.Random.value <= style.decoOtherProbability)
								{
									pos += new Vector3(-style.decoRestrictedOffset, 0, 0);
									scale += new Vector3(0, -.1f - 0.2f + UnityEngine.Random.Range(-style.decoOtherRestrictedScaleVariation, style.decoOtherRestrictedScaleVariation), 0);
									InstantiateInsertMesh(pos, scale, level, go, node, westEval);
									usedList.Add(point);
								}
								break;
							case DecorationEvalResult.Rejected:
								break;
						}
					}
				}
			}
		}
	}

    /// <summary>
    /// Evaluates a node for a border decoration based on its direction and neighbourhood
    /// </summary>
    /// <param name="node">The level node to evaluate.</param>
    /// <param name="nodes">All level nodes (only needed for neighbourhood evaluation)</param>
    /// <param name="direction">The direction.</param>
    /// <returns>The evaluation result that decides which kind of insert may be placed.</returns>
    DecorationEvalResult EvaluateNodeForInsert(LevelNode node, LevelNode[,] nodes, LevelDirection direction)
	{
		//NEW New Decoration Placement. We have Three possible Types they are Free, Medium and Restricted
		if (node == null || node.Type == LevelNodeType.None || node.Elevation == 0)
		{
			// A missing, empty or zero-elevation cell is open space, which gives the least
			// constrained insert.
			return DecorationEvalResult.Free;

		}

		//If it has a neighbour in any direction, Rejected as they have too many constrictions on size
		if (!LevelHelper.NodeEdgeIsEmptyAnyDirection(node, nodes))
		{
			// Any neighbouring filled edge rejects the cell, because the insert would clash with
			// adjacent geometry.
			return DecorationEvalResult.Rejected;
		}


		if (node.Type == LevelNodeType.House)
		{
			return DecorationEvalResult.Rejected;
		}


		//Check for objects already placed in the node
		if (node.Objects.Count > 0)
		{
			return DecorationEvalResult.Rejected;
		}

		LevelNode north = node.GetNeighbour(nodes, LevelDirection.North);
		LevelNode south = node.GetNeighbour(nodes, LevelDirection.South);
		LevelNode east = node.GetNeighbour(nodes, LevelDirection.East);
		LevelNode west = node.GetNeighbour(nodes, LevelDirection.West);

		//Check for Ladders facing towards the Node
		if (north != null && north.HasLadderAnySize(LevelDirection.South))
		{
			return DecorationEvalResult.Rejected;
		}

		if (south != null && south.HasLadderAnySize(LevelDirection.North))
		{
			return DecorationEvalResult.Rejected;
		}

		if (east != null && east.HasLadderAnySize(LevelDirection.West))
		{
			return DecorationEvalResult.Rejected;
		}

		if (west != null && west.HasLadderAnySize(LevelDirection.East))
		{
			return DecorationEvalResult.Rejected;
		}

		//Check for Ladders on the side, we only restrict eval for them rather than straight up rejecting
		if (north != null && north.HasLadderAnySizeAnyDirection())
		{
			return DecorationEvalResult.Restricted;
		}

		if (south != null && south.HasLadderAnySizeAnyDirection())
		{
			return DecorationEvalResult.Restricted;
		}

		if (east != null && east.HasLadderAnySizeAnyDirection())
		{
			return DecorationEvalResult.Restricted;
		}

		if (west != null && west.HasLadderAnySizeAnyDirection())
		{
			return DecorationEvalResult.Restricted;
		}

		//Check if the neighbours are empty
		if (direction == LevelDirection.North && LevelHelper.GetLastFilledRowAtCol(nodes, node.Col) < node.Row)
		{
			return DecorationEvalResult.Free;
		}

		if (direction == LevelDirection.South && LevelHelper.GetFirstFilledRowAtCol(nodes, node.Col) > node.Row)
		{
			return DecorationEvalResult.Free;
		}

		if (direction == LevelDirection.East && LevelHelper.GetLastFilledColAtRow(nodes, node.Row) < node.Col)
		{
			return DecorationEvalResult.Free;
		}

		if (direction == LevelDirection.West && LevelHelper.GetFirstFilledColAtRow(nodes, node.Row) > node.Col)
		{
			return DecorationEvalResult.Free;
		}
			
		// Any other case falls back to the medium size.
		return DecorationEvalResult.Medium;
	}

    /// <summary>
    /// Instantiates and inserts a provided mesh to the game object tree and level mesh.
    /// </summary>
    /// <param name="pos">The position to put the inserted mesh.</param>
    /// <param name="scale">The scale of the mesh.</param>
    /// <param name="level">The level meta data.</param>
    /// <param name="levelRoot">The root game object of the level.</param>
	void InstantiateInsertMeshOutsideLevel(Vector3 pos, Vector3 scale, Level level, GameObject levelRoot, bool Back)
	{

		// Search radius in nodes, taken from the larger horizontal scale; 2.3 rounds up to 3, so a
		// 7x7 block of cells is checked.
		int scaleInt = (int)Math.Ceiling(Mathf.Max(scale.x, scale.z));

		int row = Mathf.RoundToInt(pos.z);
		int col = Mathf.RoundToInt(pos.x);

		LevelNode node = null;
		for(int i = row - (1 * scaleInt); i <= row + (1 * scaleInt); i++)
		{
			for (int j = col - (1 * scaleInt); j <= col + (1 * scaleInt); j++)
            {

				if (LevelHelper.PointInsideBounds(new LevelPoint(i, j), level.Nodes))
                {
					node = level.Nodes[i, j];
				
					// If any filled cell lies within the radius, the insert either gets skipped
					// (when its own cell is filled) or is shrunk to unit width so it does not grow
					// into the level.
					if (node != null && node.Elevation > 0)
					{

						if (LevelHelper.PointInsideBounds(new LevelPoint(row, col), level.Nodes))
                        {
							node = level.Nodes[row, col];

							if(node != null && node.Elevation > 0)
                            {
								return;
							}

                            else
                            {
								scale = new Vector3(1f, scale.y, 1f);
							}

						}

						else
                        {
							scale = new Vector3(1f, scale.y, 1f);
						}
					}
				}
			}
		}


		GameObject InstantiateList;

        // Back placements use the back list only when it has entries, otherwise the general free
        // list.
        if (Back && level.LevelStyle.backDecorationInsertsFree.Count > 0)
        {
            //Random Back decoration Insert
            InstantiateList = level.LevelStyle.backDecorationInsertsFree[UnityEngine.Random.Range(0, level.LevelStyle.backDecorationInsertsFree.Count)];
        }

        else
        {
            //Random Decoration Insert
            InstantiateList = level.LevelStyle.decorationInsertsFree[UnityEngine.Random.Range(0, level.LevelStyle.decorationInsertsFree.Count)];
        }

        float rot = 0;
        float randRot = UnityEngine.Random.value;

        // The value picks one of four quarter turns in equal ranges: below 0.25 stays at 0, then
        // 90, 180 and -90.
        if (randRot >= 0.25 && randRot < 0.5f)
        {
            rot = 90f;
        }
        if (randRot >= 0.5f && randRot < 0.75f)
        {
            rot = 180f;
        }
        if (randRot >= 0.75f)
        {
            rot = -90f;
        }

        //NEW Vertical squash the Mesh to look nicer.
        GameObject obj = (GameObject)Instantiate(InstantiateList, pos, Quaternion.Euler(0, rot + UnityEngine.Random.Range(- 5f, 5f), 0));
        // The prefab is authored tall, so the height is divided by ten; a scale.y of 14 becomes
        // 1.4.
        scale = new Vector3(scale.x, scale.y/10, scale.z);
		obj.transform.localScale = scale;
		obj.transform.parent = levelRoot.transform;
		obj.SetLayerRecursivly("Occluder");
		obj.tag = "LevelMesh";

		MeshFilter filter = obj.GetComponentInChildren<MeshFilter>();
		MeshRenderer renderer = obj.GetComponentInChildren<MeshRenderer>();

		// Every vertex gets the style side color, which overwrites any color in the prefab mesh.
		Color[] colors = new Color[filter.mesh.vertices.Length];
		for (int i = 0; i < colors.Length; i++)
		{
            colors[i] = level.LevelStyle.sideColor;
		}
		filter.mesh.colors = colors;
		renderer.material = new Material(Shader.Find(LevelMeshBuilder.shaderName));
		renderer.receiveShadows = false;
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
	}

    void InstantiateInsertMesh(Vector3 pos, Vector3 scale, Level level, GameObject levelRoot, LevelNode node, DecorationEvalResult evalResult)
	{
		// The side color is the default; debug colors replace it only when useDebugColors is on,
		// and rejected results never reach here.
		Color color = GetColorFromNode(node, level, true);

		if (useDebugColors)
		{
			switch (evalResult)
			{
				case DecorationEvalResult.Free:
					color = Color.green;
					break;
				case DecorationEvalResult.Medium:
					color = Color.yellow;
					break;
				case DecorationEvalResult.Restricted:
					color = Color.red;
					break;
			}
		}

		float rot = 0;
		float randRot = UnityEngine.Random.value;

		if (randRot >= 0.25 && randRot < 0.5f)
		{
			rot = 90f;
		}
		if (randRot >= 0.5f && randRot < 0.75f)
		{
			rot = 180f;
		}
		if (randRot >= 0.75f)
		{
			rot = -90f;
		}

		GameObject obj = null;


		//NEW  Free decoration insert special placement
		if (evalResult == DecorationEvalResult.Free)
        {
			// Free inserts use the same ten-times vertical squash as the outside inserts, since
			// their height includes depthLevel.
			scale = new Vector3(scale.x, scale.y/10, scale.z);
			int randInt = UnityEngine.Random.Range(0, level.LevelStyle.decorationInsertsFree.Count);

			obj = (GameObject)Instantiate(level.LevelStyle.decorationInsertsFree[randInt], pos, Quaternion.Euler(0, rot + UnityEngine.Random.Range(-10f, 10f), 0));
		}

        else
        {
			//NEW Randomized type 
			int randInt = UnityEngine.Random.Range(0, level.LevelStyle.decorationInserts.Count);

			obj = (GameObject)Instantiate(level.LevelStyle.decorationInserts[randInt], pos, Quaternion.Euler(0, rot + UnityEngine.Random.Range(-(5f), 5f), 0));
		}

		obj.transform.localScale = scale;
		obj.transform.parent = levelRoot.transform;
		obj.SetLayerRecursivly("Occluder");
		obj.tag = "LevelMesh";

		MeshFilter filter = obj.GetComponentInChildren<MeshFilter>();
		MeshRenderer renderer = obj.GetComponentInChildren<MeshRenderer>();

		Color[] colors = new Color[filter.mesh.vertices.Length];
		for (int i = 0; i < colors.Length; i++)
		{
			colors[i] = color;
		}
		filter.mesh.colors = colors;
		renderer.material = new Material(Shader.Find(LevelMeshBuilder.shaderName));
		renderer.receiveShadows = false;
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
	}

    /// <summary>
    /// Instantiates and inserts a provided mesh to the game object tree and level mesh.
    /// </summary>
    /// <param name="pos">The position to put the inserted mesh.</param>
    /// <param name="scale">The scale of the mesh.</param>
    /// <param name="level">The level meta data.</param>
    /// <param name="levelRoot">The root game object of the level.</param>
    /// <param name="node">The node to set up the decoration for.</param>
    /// <param name="colorMode">The coloring method used on the added mesh</param>
    void InstantiateAddOnMesh(Vector3 pos, Vector3 scale, Level level, GameObject levelRoot, LevelNode node, ColorMode colorMode, List<GameObject> InstantiateList)
	{
		Color color = Color.white;

		// Uncolored and textured modes keep white and never write vertex colors.
		if (colorMode == ColorMode.GroundColor)
		{
			color = GetColorFromNode(node, level, false);
		}

		if (colorMode == ColorMode.WallColor)
		{
			color = GetColorFromNode(node, level, true);
		}

		GameObject obj = null;
		if (colorMode == ColorMode.UnColored)
		{
			int randAddon = UnityEngine.Random.Range(0, InstantiateList.Count);

			obj = (GameObject)Instantiate(InstantiateList[randAddon], pos, Quaternion.Euler(0, UnityEngine.Random.Range(-45f, 45f), 0));
		}

        else
        {
			//NEW Randomized Addons, one component only so no need to append anything.
			int randAddon = UnityEngine.Random.Range(0, InstantiateList.Count);
			obj = (GameObject)Instantiate(InstantiateList[randAddon], pos, Quaternion.Euler(0, UnityEngine.Random.Range(-45f, 45f), 0));
		}

		obj.transform.localScale = scale;
		obj.transform.parent = levelRoot.transform;

		obj.isStatic = true;

		MeshFilter filter = obj.GetComponentInChildren<MeshFilter>();
		MeshRenderer renderer = obj.GetComponentInChildren<MeshRenderer>();

		//We actually recolor only the gameobjects, that do not use a Default Texture

		if (colorMode == ColorMode.GroundColor || colorMode == ColorMode.WallColor)
		{

			Color[] colors = new Color[filter.mesh.vertices.Length];
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = color;
			}
			filter.mesh.colors = colors;
		}

		//Change the material of the Model, but only if it is not already using a Texture
		if (renderer.material.shader != Shader.Find(LevelMeshBuilder.shaderNameTextured))
		{
			renderer.material = new Material(Shader.Find(LevelMeshBuilder.shaderName));
		}
			
		renderer.receiveShadows = false;
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
	}

    /// <summary>
    /// Instantiates and inserts a provided mesh to the game object tree and level mesh.
    /// </summary>
    /// <param name="pos">The position to put the hangout decoration.</param>
    /// <param name="level">The level meta data.</param>
    /// <param name="levelRoot">The root game object of the level.</param>
    /// <param name="node">The node to set up the decoration for.</param>
    /// <param name="direction">The direction the hangout should have.</param>
    void InstantiateHangout(Vector3 pos, Level level, GameObject levelRoot, LevelNode node, LevelDirection direction)
	{
		Color sideColor = GetColorFromNode(node, level, true);
		Color topColor = GetColorFromNode(node, level, false);

		// North is the default rotation of 0, and the other directions turn by quarter turns to
		// face their wall.
		float rot = 0;

		if (direction == LevelDirection.East)
			rot = 90;

		if (direction == LevelDirection.South)
			rot = 180;

		if (direction == LevelDirection.West)
			rot = -90;

		int randInt = UnityEngine.Random.Range(0, level.LevelStyle.decorationHangouts.Count);
		GameObject obj = (GameObject)Instantiate(level.LevelStyle.decorationHangouts[randInt], pos, Quaternion.Euler(0, rot, 0));
		obj.transform.parent = levelRoot.transform;
		obj.SetLayerRecursivly("Occluder");

		// The prefab must have a Hangout component with side and top filters, or this throws.
		Hangout hangout = obj.GetComponent<Hangout>();

		Color[] sideColors = new Color[hangout.side.mesh.vertices.Length];
		Color[] topColors = new Color[hangout.top.mesh.vertices.Length];

		for (int i = 0; i < sideColors.Length; i++)
		{
			sideColors[i] = sideColor;
		}

		for (int i = 0; i < topColors.Length; i++)
		{
			topColors[i] = topColor;
		}

		hangout.side.mesh.colors = sideColors;
		hangout.top.mesh.colors = topColors;

		MeshRenderer[] renderers = obj.GetComponentsInChildren<MeshRenderer>();

		foreach (MeshRenderer r in renderers)
		{
			r.material = new Material(Shader.Find(LevelMeshBuilder.shaderName));
			r.receiveShadows = false;
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}
	}

    /// <summary>
    /// Gets the color from node.
    /// </summary>
    /// <returns>The color from node.</returns>
    /// <param name="node">The node the get the color from.</param>
    /// <param name="level">The meta data of the level.</param>
    /// <param name="fromSide">If set to <c>true</c> return the color of the side, otherwise return the top color.</param>
    Color GetColorFromNode(LevelNode node, Level level, bool fromSide)
	{
		if (fromSide)
			return level.LevelStyle.sideColor;
		else
			return LevelMeshBuilder.GetElevationFloorColor(level.LevelStyle, node.Elevation);
	}

    /// <summary>
    /// Decorates a given level with add ons on top of the level.
    /// </summary>
    /// <param name="level">The level metda data.</param>
    /// <param name="style">The level style.</param>
    /// <param name="colorMode">The coloring method used on the added mesh</param>
    /// <param name="levelMeshGO">A list of game objects containing the meshes for the level. This is in most cases just one - but if a level is really big, we cut the mesh into chunks.</param>
    void DecorateWithAddOns(Level level, LevelStyle style, List<GameObject> levelMeshGO, ColorMode colorMode, List<GameObject> InstantiationList)
	{

		int meshWidthInChunks = level.Nodes.GetLength(1) / LevelVisualizer.LevelSegmentWidth + ((level.Nodes.GetLength(1) % LevelVisualizer.LevelSegmentWidth > 0) ? 1 : 0);

		LevelNode node;
		for (int row = 0; row < level.Nodes.GetLength(0); row++)
		{
			for (int col = 0; col < level.Nodes.GetLength(1); col++)
			{
                //NEW Don't add addons to a node with decorations placed in it, looks cluttered
                node = level.Nodes[row, col];
                // Nodes that already hold objects get no add-ons.
                if (node.Objects.Count == 0)
                {

                    int meshRow = node.Row / LevelVisualizer.LevelSegmentWidth;
                    int meshCol = node.Col / LevelVisualizer.LevelSegmentWidth;

                    GameObject go = levelMeshGO[(meshCol + meshRow * meshWidthInChunks)];

                    if (node.Type == LevelNodeType.MainPath)
                    {
                        MainPathChunk chunk = ((MainPathChunk)level.ChunkDB.GetChunk(node.ChunkId));

                        float dist = chunk.Path.ClosestDistanceToPoint(node.Location);
                        // f reaches 1 once the node is at least half the path minimum width from
                        // the path and falls to 0 near its centre, so add-ons stay off the walking
                        // line when f is below the style factor.
                        float f = 1.0f - Mathf.Clamp01(level.LevelTheme.mainPathMinWidth / 2f - dist);

                        if (UnityEngine.Random.value < style.decoAddOnProbability && f > style.decoAddOnDistToPathFactor)
                        {
                            Vector3 decoScaleVariation = Vector3.one +
                                new Vector3(UnityEngine.Random.Range(-style.decoAddOnScaleVariation, style.decoAddOnScaleVariation),
                                            UnityEngine.Random.Range(-style.decoAddOnScaleVariation, style.decoAddOnScaleVariation),
                                            UnityEngine.Random.Range(-style.decoAddOnScaleVariation, style.decoAddOnScaleVariation));

                            InstantiateAddOnMesh(LevelHelper.NodeToVector3(node) + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0, UnityEngine.Random.Range(-0.5f, 0.5f)), decoScaleVariation, level, go, node, colorMode, InstantiationList);
                        }
                    }

                    else if (node.Type == LevelNodeType.SideQuest)
                    {
                        SideQuestChunk chunk = ((SideQuestChunk)level.ChunkDB.GetChunk(node.ChunkId));

                        float dist = chunk.Path.ClosestDistanceToPoint(node.Location);
                        float f = 1.0f - Mathf.Clamp01(level.LevelTheme.sideQuestMinWidth / 2f - dist);

                        if (UnityEngine.Random.value < style.decoAddOnProbability && f > style.decoAddOnDistToPathFactor)
                        {
                            Vector3 decoScaleVariation = Vector3.one +
                                new Vector3(UnityEngine.Random.Range(-style.decoAddOnScaleVariation, style.decoAddOnScaleVariation),
                                            UnityEngine.Random.Range(-style.decoAddOnScaleVariation, style.decoAddOnScaleVariation),
                                            UnityEngine.Random.Range(-style.decoAddOnScaleVariation, style.decoAddOnScaleVariation));

                            InstantiateAddOnMesh(LevelHelper.NodeToVector3(node) + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0, UnityEngine.Random.Range(-0.5f, 0.5f)), decoScaleVariation, level, go, node, colorMode, InstantiationList);
                        }
                    }

                    else if (node.Type == LevelNodeType.Room && UnityEngine.Random.value < style.decoAddOnProbability)
                    {
                        Vector3 decoScaleVariation = Vector3.one +
                            new Vector3(UnityEngine.Random.Range(-style.decoAddOnScaleVariation, style.decoAddOnScaleVariation),
                                        UnityEngine.Random.Range(-style.decoAddOnScaleVariation, style.decoAddOnScaleVariation),
                                        UnityEngine.Random.Range(-style.decoAddOnScaleVariation, style.decoAddOnScaleVariation));

                        InstantiateAddOnMesh(LevelHelper.NodeToVector3(node) + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0, UnityEngine.Random.Range(-0.5f, 0.5f)), decoScaleVariation, level, go, node, colorMode, InstantiationList);
                    }
                }
            }
		}
	}

    /// <summary>
    /// Decorates a given level with hangouts.
    /// </summary>
    /// <param name="level">The level metda data.</param>
    /// <param name="levelMeshGO">A list of game objects containing the meshes for the level. This is in most cases just one - but if a level is really big, we cut the mesh into chunks.</param>
    /// <param name="vertexMap">A vertex map used for recognizing very close vertices. This map represents the indices of the vertices list in level mesh.</param>
    void DecorateWithHangouts(Level level, List<GameObject> levelMeshGO, Dictionary<int, Vector3> vertexMap)
	{

		// Same ceiling division as the width; each mesh chunk covers a 5x5 block, with the last
		// row and column of chunks clamped to the level edge.
		int meshHeightInChunks = level.Nodes.GetLength(0) / LevelVisualizer.LevelSegmentWidth + ((level.Nodes.GetLength(0) % LevelVisualizer.LevelSegmentWidth > 0) ? 1 : 0);
		int meshWidthInChunks = level.Nodes.GetLength(1) / LevelVisualizer.LevelSegmentWidth + ((level.Nodes.GetLength(1) % LevelVisualizer.LevelSegmentWidth > 0) ? 1 : 0);

		for (int meshRow = 0; meshRow < meshHeightInChunks; meshRow++)
		{
			int rowStart = meshRow * LevelVisualizer.LevelSegmentWidth;
			int rowEnd = Mathf.Min(rowStart + LevelVisualizer.LevelSegmentWidth, level.Nodes.GetLength(0));

			for (int meshCol = 0; meshCol < meshWidthInChunks; meshCol++)
			{
				int colStart = meshCol * LevelVisualizer.LevelSegmentWidth;
				int colEnd = Mathf.Min(colStart + LevelVisualizer.LevelSegmentWidth, level.Nodes.GetLength(1));

				GameObject go = levelMeshGO[(meshCol + meshRow * meshWidthInChunks)];
				MeshFilter filter = go.GetComponentInChildren<MeshFilter>();
				// The vertex array is read once per chunk and only used to look up positions for
				// the vertex map.
				Vector3[] vertices = filter.mesh.vertices;

				for (int row = rowStart; row < rowEnd; row++)
				{
					for (int col = colStart; col < colEnd; col++)
					{

						LevelNode node = level.Nodes[row, col];

						LevelNode northNeighbour = LevelHelper.GetNeighbourAt(new LevelPoint(row, col), LevelDirection.North, level.Nodes, false);
						LevelNode southNeighbour = LevelHelper.GetNeighbourAt(new LevelPoint(row, col), LevelDirection.South, level.Nodes, false);
						LevelNode eastNeighbour = LevelHelper.GetNeighbourAt(new LevelPoint(row, col), LevelDirection.East, level.Nodes, false);
						LevelNode westNeighbour = LevelHelper.GetNeighbourAt(new LevelPoint(row, col), LevelDirection.West, level.Nodes, false);

						if (EvaluateNodeAndDirForHangout(level, node, LevelDirection.North) && UnityEngine.Random.value <= level.LevelStyle.decoHangoutProbabilityBack)
						{
							// Vertices are removed from the map before the hangout is placed, so
							// the level mesh side does not overlap the hangout side.
							FixVerticesForHangouts(level, node, LevelDirection.North, vertices, vertexMap);
							InstantiateHangout(LevelHelper.NodeToVector3(node), level, go, node, LevelDirection.North);
						}

						if (EvaluateNodeAndDirForHangout(level, node, LevelDirection.South) && UnityEngine.Random.value <= level.LevelStyle.decoHangoutProbabilityFront)
						{
							FixVerticesForHangouts(level, node, LevelDirection.South, vertices, vertexMap);
							InstantiateHangout(LevelHelper.NodeToVector3(node), level, go, node, LevelDirection.South);
						}

						if (EvaluateNodeAndDirForHangout(level, node, LevelDirection.East) && UnityEngine.Random.value <= level.LevelStyle.decoHangoutProbabilitySide)
						{
							FixVerticesForHangouts(level, node, LevelDirection.East, vertices, vertexMap);
							InstantiateHangout(LevelHelper.NodeToVector3(node), level, go, node, LevelDirection.East);
						}

						if (EvaluateNodeAndDirForHangout(level, node, LevelDirection.West) && UnityEngine.Random.value <= level.LevelStyle.decoHangoutProbabilitySide)
						{
							FixVerticesForHangouts(level, node, LevelDirection.West, vertices, vertexMap);
							InstantiateHangout(LevelHelper.NodeToVector3(node), level, go, node, LevelDirection.West);
						}

					}
				}
			}

		}
	}

    /// <summary>
    /// Evaluates a node and it's wall direction for an decoration hangout.
    /// </summary>
    /// <returns>True if the node and direction is able to support a wall mounted hangout.</returns>
    /// <param name="level">The level meta data.</param>
    /// <param name="node">The node to evaluate.</param>
    /// <param name="dir">The direction of the outer wall.</param>
    bool EvaluateNodeAndDirForHangout(Level level, LevelNode node, LevelDirection dir)
	{
		// if the node is None, or has elevation 0 or the node is already used return false
		if (node.Type == LevelNodeType.None || node.Elevation == 0)
			return false;

		//Hangouts can't be on houses
		if (node.Type == LevelNodeType.House)
			return false;

		// A node already used by an insert cannot also take a hangout.
		if (usedList.Contains(new LevelPoint(node.Row, node.Col)))
			return false;

		// get the neighbour at the desired direction
		LevelNode neighbour = LevelHelper.GetNeighbourAt(new LevelPoint(node.Row, node.Col), dir, level.Nodes, true);

		// if there is a neighbour set up a couple of conditions that need to be met
		if (neighbour != null)
		{
			// if the neighbour has a ladder return false
			if (neighbour.HasLadderAnySizeAnyDirection())
				return false;

			// if the neighbour is not lower in elevation than the node return false
			if (neighbour.Elevation >= node.Elevation)
				return false;
		}

		// get the point that is opposite the direction, since we want to check if that one is already decorated 
		LevelPoint p = new LevelPoint();
		switch (dir)
		{
			case LevelDirection.North:
				p = new LevelPoint(node.Row + 1, node.Col);
				break;

			case LevelDirection.South:
				p = new LevelPoint(node.Row - 1, node.Col);
				break;

			case LevelDirection.East:
				p = new LevelPoint(node.Row, node.Col + 1);
				break;

			case LevelDirection.West:
				p = new LevelPoint(node.Row, node.Col - 1);
				break;

		}

		// The cell across the wall is checked because that is what inserts record for the same
		// wall.
		if (usedList.Contains(p))
			return false;

		return true;
	}

    /// <summary>
    /// Fixes the level mesh vertices at a wall direction of a possible hangout.
    /// This function makes sure that the mesh is not overlapping with the hangout side mesh.
    /// So all vertices that are on the direction are removed from the mesh (based on the provide vertex map).
    /// </summary>
    /// <param name="level">The level meta data.</param>
    /// <param name="node">The node to fix vertices for.</param>
    /// <param name="dir">The direction of the hangout.</param>
    /// <param name="vertices">The vertices of the container game object for the given node.</param>
    /// <param name="vertexMap">A vertex map used for recognizing very close vertices. This map represents the indices of the vertices list in level mesh.</param>
    void FixVerticesForHangouts(Level level, LevelNode node, LevelDirection dir, Vector3[] vertices, Dictionary<int, Vector3> vertexMap)
	{
		Vector3 center = LevelHelper.NodeToVector3(node);

		int[] nodeTriangles = null;

		switch (dir)
		{
			case LevelDirection.North:
				nodeTriangles = node.GetTriangles(LevelNodeTriangleFace.Back);
				break;

			case LevelDirection.South:
				nodeTriangles = node.GetTriangles(LevelNodeTriangleFace.Front);
				break;

			case LevelDirection.East:
				nodeTriangles = node.GetTriangles(LevelNodeTriangleFace.Right);
				break;

			case LevelDirection.West:
				nodeTriangles = node.GetTriangles(LevelNodeTriangleFace.Left);
				break;
		}

		for (int i = 0; i < nodeTriangles.Length; i++)
		{
			int triangleIndex = nodeTriangles[i];

			// Only vertices within 0.25 of the node centre height, at the top edge of that face,
			// are removed from the map.
			if (Mathf.Abs(vertices[triangleIndex].y - center.y) < 0.25f)
			{
				int vertexHash = LevelMeshBuilder.CustomVertexHashCode(vertices[triangleIndex]);
				vertexMap.Remove(vertexHash);
			}
		}

	}

    /// <summary>
    /// Decorates a given level with huge inserts from the outside.
    /// </summary>
    /// <param name="level">The level meta data.</param>
    /// <param name="levelRoot">The root game object of the level.</param>
    public void DecorateOutsideLevel(Level level, GameObject levelRoot)
	{

		for (int col = 0; col < level.Nodes.GetLength(1); col++)
		{
			// A value of -1 means the column is empty and nothing is placed for it.
			int firstFilledRow = LevelHelper.GetFirstFilledRowAtCol(level.Nodes, col);
			int lastFilledRow = LevelHelper.GetLastFilledRowAtCol(level.Nodes, col);

			if (firstFilledRow > -1)
			{
				if (UnityEngine.Random.value < 0.3f)
				{
					Vector3 scale = new Vector3(level.LevelStyle.decoOutsideScale, level.Nodes[firstFilledRow, col].Elevation + depthLevel, level.LevelStyle.decoOutsideScale);
					scale += new Vector3(0, UnityEngine.Random.Range(0f, 0.4f), 0);
					// Front inserts sit 2 to 5 rows in front of the first filled row, since the
					// integer Range excludes its upper bound.
					InstantiateInsertMeshOutsideLevel(new Vector3(col, -depthLevel, firstFilledRow - UnityEngine.Random.Range(2, 6)), scale, level, levelRoot, false);
				}
			}

			if (lastFilledRow > -1)
			{

				if (UnityEngine.Random.value < 0.3f)
				{
					Vector3 scale = new Vector3(level.LevelStyle.decoOutsideScale, level.Nodes[lastFilledRow, col].Elevation + depthLevel, level.LevelStyle.decoOutsideScale);

					// randScale is an integer from 2 to 7 that sets both the distance behind the
					// last row and the growth, e.g. 4 moves it 4 rows back and adds 0.5 to width
					// and depth.
					float randScale = UnityEngine.Random.Range(2, 8);
					scale += new Vector3(randScale / 8, UnityEngine.Random.Range(1f, 3f) + (randScale / 8) * 2, randScale / 8);
					InstantiateInsertMeshOutsideLevel(new Vector3(col, -depthLevel, lastFilledRow + randScale), scale, level, levelRoot, true);
				}

			}
		}

		for (int row = 0; row < level.Nodes.GetLength(0); row++)
		{
			int firstFilledCol = LevelHelper.GetFirstFilledColAtRow(level.Nodes, row);
			int lastFilledCol = LevelHelper.GetLastFilledColAtRow(level.Nodes, row);

			// Positions are computed before the -1 check; they are only used when the row has a
			// filled column.
			Vector3 pos1 = new Vector3(firstFilledCol - UnityEngine.Random.Range(2, 6), -depthLevel, row);
			Vector3 pos2 = new Vector3(lastFilledCol + UnityEngine.Random.Range(2, 6), -depthLevel, row);

			if (firstFilledCol > -1 && OutsideLevelEval(level, pos1) && UnityEngine.Random.value < 0.5f)
			{
				Vector3 scale = new Vector3(level.LevelStyle.decoOutsideScale, level.Nodes[row, firstFilledCol].Elevation + depthLevel, level.LevelStyle.decoOutsideScale);
				scale += new Vector3(0, UnityEngine.Random.Range(0.5f, 1.2f), 0);
				InstantiateInsertMeshOutsideLevel(pos1, scale, level, levelRoot, false);

            }

			if (lastFilledCol > -1 && OutsideLevelEval(level, pos2) && UnityEngine.Random.value < 0.5f)
			{
				Vector3 scale = new Vector3(level.LevelStyle.decoOutsideScale, level.Nodes[row, lastFilledCol].Elevation + depthLevel, level.LevelStyle.decoOutsideScale);
				scale += new Vector3(0, UnityEngine.Random.Range(0.5f, 1.2f), 0);
				InstantiateInsertMeshOutsideLevel(new Vector3(lastFilledCol + UnityEngine.Random.Range(2, 6), -depthLevel, row), scale, level, levelRoot, true);
            }
		}



        //"Mountain" inserts, these are statically created.
        for (int i = 0; i < 20; i++)
        {
            // Mountains may sit up to 15 units beyond either side, so the column used for the row
            // lookup is clamped to the level edge.
            float randx = UnityEngine.Random.Range((-15f), (level.Nodes.GetLength(1) + 15f));

            float row = 0;


			//Conditional statements because of interfering calls with the range previously being outside a level.
            if (randx < 0)
            {
                row = LevelHelper.GetLastFilledRowAtCol(level.Nodes, 0);

                // An empty column falls back to the row count so the mountain sits just behind the
                // level.
                if (row == -1)
                {
                    row = level.Nodes.GetLength(0);
                }
            }

            else if (randx > (level.Nodes.GetLength(1) - 1))
            {
                row = LevelHelper.GetLastFilledRowAtCol(level.Nodes, level.Nodes.GetLength(1) - 1);

                if (row == -1)
                {
                    row = level.Nodes.GetLength(0);
                }
            }

            else
            {

                row = LevelHelper.GetLastFilledRowAtCol(level.Nodes, (int)randx);

                if (row == -1)
                {
                    row = level.Nodes.GetLength(0);
                }
            }

            int randRow = UnityEngine.Random.Range(8, 15);



            int col = LevelHelper.GetFirstFilledColAtRow(level.Nodes, (int)(row + randRow));

            int col2 = LevelHelper.GetLastFilledColAtRow(level.Nodes, (int)(row + randRow));

            float rangeOffset = 0;

            // rangeOffset is the horizontal gap to the level in the target row, and it caps the
            // mountain width; a gap of 3 keeps the base between 2 and 3 times the outside scale.
            if (randx < col && col > -1)
            {
                rangeOffset = col - randx;
            }
            else if (randx > col2 && col2 > -1)
            {
                rangeOffset = randx - col2;
            }

			else
			{ 
                // Inside the filled span, or when the row is empty, the gap defaults to 5.
                rangeOffset = 5;
            }

            float scaleRange = rangeOffset;

            Vector3 Pos1 = new Vector3(randx, -depthLevel, row + randRow);
            Vector3 Scale1 = new Vector3(UnityEngine.Random.Range(Mathf.Min(2f, scaleRange), Mathf.Min(5f, scaleRange)) * level.LevelStyle.decoOutsideScale, depthLevel + UnityEngine.Random.Range(3f, 10f), UnityEngine.Random.Range(Mathf.Min(2f, scaleRange), Mathf.Min(5f, scaleRange)) * level.LevelStyle.decoOutsideScale);

            InstantiateInsertMeshOutsideLevel(Pos1, Scale1, level, levelRoot, true);

        }

    }

    /// <summary>
    /// Decorates a given level with huge inserts from the back.
    /// </summary>
    /// <param name="level">The level meta data.</param>
    /// <param name="levelRoot">The root game object of the level.</param>
    public void DecorateBackgroundHuge(Level level, LevelStyle style, GameObject levelRoot)
	{
		for (int i = 0; i < 20; i++)
		{
			// Huge inserts are spread across the width of the ground, including its margin on both
			// sides, at a style-set distance behind the last row.
			Vector3 pos = new Vector3(UnityEngine.Random.Range(-groundOffset, level.Nodes.GetLength(1) + groundOffset), -5f, UnityEngine.Random.Range(level.Nodes.GetLength(0) + 0.5f + style.decoHugeMinDistToLevelMesh, level.Nodes.GetLength(0) + 0.5f + style.decoHugeMaxDistToLevelmesh));
			Vector3 rot = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);
			InstantiateHugeInsert(pos, rot, style, levelRoot);
		}
	}

    /// <summary>
    /// Decorates a given level with huge inserts from the "foreground" (which is between main camera and level).
    /// Should only be set up some inserts quite seldom.
    /// </summary>
    /// <param name="level">The level meta data.</param>
    /// <param name="style">The level style.</param>
    /// <param name="levelRoot">The root game object of the level.</param>
        public void DecorateForeground(Level level, LevelStyle style, GameObject levelRoot)
	{
		for (int i = 0; i < level.Nodes.GetLength(1); i++)
		{
			if (UnityEngine.Random.value < style.decoForegroundProbability)
			{
				// If a column has no filled row, this still uses -1 as the base row.
				Vector3 pos = new Vector3(i, 0, LevelHelper.GetFirstFilledRowAtCol(level.Nodes, i) - UnityEngine.Random.Range(style.decoForegroundMinDistToLevelMesh, style.decoForegroundMaxDistToLevelmesh));
				Vector3 rot = new Vector3(0, 0, 0);

				rot = new Vector3(rot.x, rot.y + UnityEngine.Random.Range(-5f, 5f), rot.z);

				GameObject o = (GameObject)Instantiate(style.decorationForeground[UnityEngine.Random.Range(0, style.decorationForeground.Count)], pos, Quaternion.Euler(rot));
				o.transform.parent = levelRoot.transform;

			}

		}
	}

    /// <summary>
    /// Instantiates and inserts a huge decoration element into the Unity's game object hierarchy and the level mesh.
    /// </summary>
    /// <param name="pos">The position of the huge insert.</param>
    /// <param name="rot">The rotation of the huge insert.</param>
    /// <param name="style">The level style.</param>
    /// <param name="levelRoot">The root game object of the level.</param>
    /// <returns>The reference to the created game object.</returns>
    GameObject InstantiateHugeInsert(Vector3 pos, Vector3 rot, LevelStyle style, GameObject levelRoot)
	{
		GameObject obj = (GameObject)Instantiate(style.backDecorationInsertsHuge[UnityEngine.Random.Range(0, style.backDecorationInsertsHuge.Count)], pos, Quaternion.Euler(rot));
		obj.transform.parent = levelRoot.transform;
		obj.SetLayerRecursivly("Occluder");

		MeshFilter filter = obj.GetComponentInChildren<MeshFilter>();
		MeshRenderer renderer = obj.GetComponentInChildren<MeshRenderer>();

		Color[] colors = filter.mesh.colors;

		for (int i = 0; i < colors.Length; i++)
		{
			// Prefab colors are tinted by multiplication, so the shading in them is kept.
			colors[i] = colors[i] * style.sideColor;
		}

		filter.mesh.colors = colors;

		renderer.material = new Material(Shader.Find(LevelMeshBuilder.shaderName));
		renderer.receiveShadows = false;
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

		return obj;
	}

    /// <summary>
    /// Evaluates the position of a huge decorartion to see if it's a suitable placement from the outside.
    /// </summary>
    /// <param name="level">The level meta data.</param>
    /// <param name="pos">The position to evaluate for.</param>
    /// <returns>True if it's a suitable place for a huge insert decoration.</returns>
    bool OutsideLevelEval(Level level, Vector3 pos)
	{
		LevelNode node = LevelHelper.Vector3ToNode(pos, level.Nodes);
		if (node != null)
		{
			for (LevelDirection dir = LevelDirection.North; dir <= LevelDirection.West; dir++)
			{
				var neighbour = node.GetNeighbour(level.Nodes, dir);
				// Any raised neighbour of the target cell rejects it; positions outside the grid
				// are always accepted.
				if (neighbour != null && neighbour.Elevation > 0)
				{
					return false;
				}
			}
		}
		else
			return true;

		return true;
	}

    /// <summary>
    /// Builds the skirt for a given level.
    /// A skirt is the 'wall' from the bottom of the level to a height of '0'.
    /// </summary>
    /// <param name="level">The metadata of the level</param>
    /// <param name="levelRoot">The root game object of the level.</param>
	void BuildSkirt(Level level, GameObject levelRoot)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<Vector3> normals = new List<Vector3>();
		List<int> levelmesh_Triangles = new List<int>();
		List<Color> colors = new List<Color>();

		int vertexCount = 0;

		for (int row = 0; row < level.Nodes.GetLength(0); row++)
		{
			for (int col = 0; col < level.Nodes.GetLength(1); col++)
			{
				LevelNode node = level.Nodes[row, col];
				LevelNode northNeighbour = LevelHelper.GetNeighbourAt(new LevelPoint(row, col), LevelDirection.North, level.Nodes, false);
				LevelNode southNeighbour = LevelHelper.GetNeighbourAt(new LevelPoint(row, col), LevelDirection.South, level.Nodes, false);
				LevelNode eastNeighbour = LevelHelper.GetNeighbourAt(new LevelPoint(row, col), LevelDirection.East, level.Nodes, false);
				LevelNode westNeighbour = LevelHelper.GetNeighbourAt(new LevelPoint(row, col), LevelDirection.West, level.Nodes, false);

				if (node.Type != LevelNodeType.None && node.Elevation > 0)
				{
					// A skirt face is added only where the side is on the border or faces a
					// zero-elevation cell, reaching from 0 down to -depthLevel.
					if (southNeighbour == null || southNeighbour.Elevation == 0)
					{
						vertices.Add(new Vector3(col, 0, row));                                 //0
						vertices.Add(new Vector3(col + 1, 0, row));                             //1
						vertices.Add(new Vector3(col + 1, -depthLevel, row));    //2
						vertices.Add(new Vector3(col, -depthLevel, row));        //3

						normals.Add(Vector3.back);
						normals.Add(Vector3.back);
						normals.Add(Vector3.back);
						normals.Add(Vector3.back);
						colors.Add(level.LevelStyle.sideColor);
						colors.Add(level.LevelStyle.sideColor);
						colors.Add(level.LevelStyle.sideColor);
						colors.Add(level.LevelStyle.sideColor);

						// Each face adds four vertices, so the base index moves by 4 for the two
						// triangles of the next quad.
						LevelMeshBuilder.CollectTriangles(levelmesh_Triangles, vertexCount);
						vertexCount += 4;
					}

					if (eastNeighbour == null || eastNeighbour.Elevation == 0)
					{
						vertices.Add(new Vector3(col + 1, 0, row));                             //0
						vertices.Add(new Vector3(col + 1, 0, row + 1));                         //1
						vertices.Add(new Vector3(col + 1, -depthLevel, row + 1));//2
						vertices.Add(new Vector3(col + 1, -depthLevel, row));    //3

						normals.Add(Vector3.right);
						normals.Add(Vector3.right);
						normals.Add(Vector3.right);
						normals.Add(Vector3.right);
						colors.Add(level.LevelStyle.sideColor);
						colors.Add(level.LevelStyle.sideColor);
						colors.Add(level.LevelStyle.sideColor);
						colors.Add(level.LevelStyle.sideColor);

						LevelMeshBuilder.CollectTriangles(levelmesh_Triangles, vertexCount);
						vertexCount += 4;
					}

					if (northNeighbour == null || northNeighbour.Elevation == 0)
					{
						vertices.Add(new Vector3(col + 1, 0, row + 1));                         //0
						vertices.Add(new Vector3(col, 0, row + 1));                             //1
						vertices.Add(new Vector3(col, -depthLevel, row + 1));    //2
						vertices.Add(new Vector3(col + 1, -depthLevel, row + 1));//3

						normals.Add(Vector3.forward);
						normals.Add(Vector3.forward);
						normals.Add(Vector3.forward);
						normals.Add(Vector3.forward);
						colors.Add(level.LevelStyle.sideColor);
						colors.Add(level.LevelStyle.sideColor);
						colors.Add(level.LevelStyle.sideColor);
						colors.Add(level.LevelStyle.sideColor);

						LevelMeshBuilder.CollectTriangles(levelmesh_Triangles, vertexCount);
						vertexCount += 4;
					}

					if (westNeighbour == null || westNeighbour.Elevation == 0)
					{
						vertices.Add(new Vector3(col, 0, row + 1));                             //0
						vertices.Add(new Vector3(col, 0, row));                                 //1
						vertices.Add(new Vector3(col, -depthLevel, row));        //2
						vertices.Add(new Vector3(col, -depthLevel, row + 1));    //3

						normals.Add(Vector3.left);
						normals.Add(Vector3.left);
						normals.Add(Vector3.left);
						normals.Add(Vector3.left);
						colors.Add(level.LevelStyle.sideColor);
						colors.Add(level.LevelStyle.sideColor);
						colors.Add(level.LevelStyle.sideColor);
						colors.Add(level.LevelStyle.sideColor);

						LevelMeshBuilder.CollectTriangles(levelmesh_Triangles, vertexCount);
						vertexCount += 4;
					}
				}
			}
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.normals = normals.ToArray();
		mesh.triangles = levelmesh_Triangles.ToArray();

		mesh.colors = colors.ToArray();

		mesh.RecalculateBounds();
		mesh.RecalculateNormals();

		mesh.Optimize();

		GameObject meshGameObject = new GameObject();
		meshGameObject.name = "LevelSkirtMesh";
		MeshFilter mf = meshGameObject.AddComponent<MeshFilter>();
		mf.mesh = mesh;

		MeshRenderer renderer = meshGameObject.AddComponent<MeshRenderer>();
		renderer.material = new Material(Shader.Find(LevelMeshBuilder.shaderName));
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		renderer.receiveShadows = false;

		MeshCollider mc = meshGameObject.AddComponent<MeshCollider>();
		mc.convex = false;
		mc.isTrigger = false;

		// The offset of half a node lines the skirt up with node edges, since nodes are centred on
		// whole coordinates.
		meshGameObject.transform.localPosition = new Vector3(-0.5f, 0, -0.5f);
		meshGameObject.transform.parent = levelRoot.transform;
		meshGameObject.SetLayerRecursivly("Occluder");
	}

    /// <summary>
    /// Builds the shoreline, that is based on the default ground but has a terrain in a higher elevation
    /// with which the player has interactions.
    /// </summary>
    /// <param name="level">The metadata of the level</param>
    /// <param name="style">The level style.</param>
    /// <param name="levelRoot">The root game object of the level.</param>
    GameObject BuildShorelineGround(Level level, LevelStyle style, GameObject levelRoot, int startRow)
	{

		int level_groundOff = level.Nodes.GetLength(1) + groundOffset + groundOffset;
		// The grid begins at startRow, so it is shortened by startRow to end at the same far row
		// as the plain ground.
		int level_backgroundOf = level.Nodes.GetLength(0) + groundOffset + (groundOffset - startRow);

		List<Vector3> vertices = new List<Vector3>();
		List<int> triangles = new List<int>();
		List<Vector3> normals = new List<Vector3>();
		List<Color> colors = new List<Color>();
		List<Vector2> uvs = new List<Vector2>();

		for (int i = 0; i < level_groundOff; i++)
		{
			for (int j = startRow; j < startRow + level_backgroundOf; j++)
			{
				float height = 0.5f + UnityEngine.Random.Range(0f, groundHeightVariation);

				//start in the back with smaller vertices
				if (j == startRow)
					height = -.5f;

				vertices.Add(new Vector3((float)i - (float)groundOffset, height, (float)j));
				normals.Add(Vector3.up);
				colors.Add(style.groundColor);
			}
		}

		for (int i = 0; i < level_groundOff - 1; i++)
		{
			for (int j = 0; j < level_backgroundOf - 1; j++)
			{
				// Vertices are stored column by column with level_backgroundOf rows each, so each
				// quad joins index j + i*rows to its next row and next column.
				triangles.Add(j + i * level_backgroundOf);
				triangles.Add(j + 1 + i * level_backgroundOf);
				triangles.Add(j + 1 + (i + 1) * level_backgroundOf);

				triangles.Add(j + 1 + (i + 1) * level_backgroundOf);
				triangles.Add(j + (i + 1) * level_backgroundOf);
				triangles.Add(j + i * level_backgroundOf);
			}
		}

		// One UV unit covers eight world units, so textures repeat every 8 nodes.
		float uvXY = 0.125f;
		for (int i = 0; i < vertices.Count; i++)
		{
			uvs.Add(new Vector2(vertices[i].x * uvXY, vertices[i].z * uvXY));
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.normals = normals.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.colors = colors.ToArray();
		mesh.uv = uvs.ToArray();

		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		mesh.Optimize();

		GameObject meshGameObject = new GameObject();
		meshGameObject.name = "ShorelineGroundMesh";
		meshGameObject.transform.parent = levelRoot.transform;
		meshGameObject.SetLayerRecursivly("Occluder");

		MeshFilter mf = meshGameObject.AddComponent<MeshFilter>();
		mf.mesh = mesh;

		MeshRenderer renderer = meshGameObject.AddComponent<MeshRenderer>();
		renderer.material = new Material(Shader.Find(LevelMeshBuilder.shaderName));
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
		renderer.receiveShadows = true;

		MeshCollider mc = meshGameObject.AddComponent<MeshCollider>();
		mc.convex = false;
		mc.isTrigger = false;

		return meshGameObject;
	}

    /// <summary>
    /// Builds the default ground of a given level.
    /// </summary>
    /// <param name="level">The meta data of the level.</param>
    /// <param name="style">The level style.</param>
    /// <param name="levelRoot">The root game object of the level.</param>
    GameObject BuildGround(Level level, LevelStyle style, GameObject levelRoot)
	{
		int level_groundOff = level.Nodes.GetLength(1) + groundOffset + groundOffset;
		int level_backgroundOf = level.Nodes.GetLength(0) + groundOffset + groundOffset;

		List<Vector3> vertices = new List<Vector3>();
		List<int> triangles = new List<int>();
		List<Vector3> normals = new List<Vector3>();
		List<Color> colors = new List<Color>();
		List<Vector2> uvs = new List<Vector2>();

		for (int i = 0; i < level_groundOff; i++)
		{
			for (int j = 0; j < level_backgroundOf; j++)
			{
				// The ground starts a third of groundOffset in front of row 0 and extends the full
				// offset at the sides.
				vertices.Add(new Vector3(i - groundOffset, UnityEngine.Random.Range(0f, groundHeightVariation), j - (groundOffset / 3f)));
				normals.Add(Vector3.up);
				colors.Add(style.groundColor);
			}
		}

		for (int i = 0; i < level_groundOff - 1; i++)
		{
			for (int j = 0; j < level_backgroundOf - 1; j++)
			{
				triangles.Add(j + i * level_backgroundOf);
				triangles.Add(j + 1 + i * level_backgroundOf);
				triangles.Add(j + 1 + (i + 1) * level_backgroundOf);

				triangles.Add(j + 1 + (i + 1) * level_backgroundOf);
				triangles.Add(j + (i + 1) * level_backgroundOf);
				triangles.Add(j + i * level_backgroundOf);
			}
		}

		float uvXY = 0.125f;
		for (int i = 0; i < vertices.Count; i++)
		{
			uvs.Add(new Vector2(vertices[i].x * uvXY, vertices[i].z * uvXY));
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.normals = normals.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.colors = colors.ToArray();
		mesh.uv = uvs.ToArray();

		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		mesh.Optimize();

		GameObject meshGameObject = new GameObject();
		meshGameObject.name = "GroundMesh";
		meshGameObject.transform.parent = levelRoot.transform;
		meshGameObject.SetLayerRecursivly("Occluder");

		MeshFilter mf = meshGameObject.AddComponent<MeshFilter>();
		mf.mesh = mesh;

		MeshRenderer renderer = meshGameObject.AddComponent<MeshRenderer>();
		renderer.material = new Material(Shader.Find(LevelMeshBuilder.shaderName));
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
		renderer.receiveShadows = true;

		MeshCollider mc = meshGameObject.AddComponent<MeshCollider>();
		mc.convex = false;
		mc.isTrigger = false;

		return meshGameObject;
	}

    /// <summary>
    /// Builds a water ground, based on the default ground but with water shader and texture on it.
    /// </summary>
    /// <param name="level">The metadata of the level</param>
    /// <param name="style">The level style.</param>
    /// <param name="levelRoot">The root game object of the level.</param>
    void BuildWater(Level level, LevelStyle style, GameObject levelRoot)
	{
		GameObject mesh = BuildGround(level, style, levelRoot);
		Renderer rend = mesh.GetComponent<Renderer>();

		// The material is copied first so that changing its shader does not alter the shared
		// material.
		rend.material = Instantiate<Material>(rend.material);
		rend.material.shader = Shader.Find("Unlit/WaterShader");
		rend.material.SetTexture("_MainTex", style.WaterTexture);
		rend.material.SetTexture("_WaveTex", style.WaveTexture);
		
		rend.material.SetFloat("_WaveSpeed", style.WaveSpeed);
		rend.material.SetFloat("_WaveHeight", style.WaveHeight);
		
		rend.material.SetColor("_ShoreColor", style.ShorelineCol);
		rend.material.SetFloat("_ShoreWidth", style.ShorelineWidth);
		rend.material.EnableKeyword("Use_Waves");
	}

    /// <summary>
    /// Builds a tiled terrain based ground (e.g. for tutorial purposes).
    /// </summary>
    /// <param name="level">The meta data of the level.</param>
    /// <param name="style">The level style.</param>
    /// <param name="levelRoot">The root game object of the level.</param>
    void BuildTileTerrain(Level level, LevelStyle style, GameObject levelRoot)
	{
		for (int col = -groundOffset; col < level.Nodes.GetLength(1) + (groundOffset); col += 10)
		{
			// Tiles are placed every 10 units, so each tile prefab is expected to cover a 10x10
			// area.
			for (int row = -(groundOffset / 3); row < level.Nodes.GetLength(0) + groundOffset + groundOffset; row += 10)
			{
				GameObject o = Instantiate<GameObject>(style.groundTiles[UnityEngine.Random.Range(0, style.groundTiles.Count)]);
				o.transform.position = new Vector3(col, 0, row);
				o.transform.parent = levelRoot.transform;
			}
		}
	}

    /// <summary>
    /// At the end: Decorates the ground of the level based on the level ground type given.
    /// </summary>
    /// <param name="level">The metadata of the level</param>
    /// <param name="style">The level style.</param>
    /// <param name="levelRoot">The root game object of the level.</param>
    void DecorateGround(Level level, LevelStyle style, GameObject levelRoot)
	{


		LevelStyle.e_LevelGroundType levelGroundType = style.LevelGroundType;
		if (GameController.Instance.areaMapMetaLayer != null)
		{
			// A map override applies only while playing; it replaces the style ground type unless
			// it is set to keep it.
			if (GameController.Instance.currentState.GetType() == typeof(GameControllerStatePlaying))
			{
				AreaMapNode amNode = GameController.Instance.areaMapMetaLayer.GetNodeAt(GameController.Instance.areaMapMetaLayer.currentRow, GameController.Instance.areaMapMetaLayer.currentCol);

				if (amNode.groundTypeOverwrite != LevelStyle.e_LevelGroundType.LEAVE_SO_IT_IS)
				{
					levelGroundType = amNode.groundTypeOverwrite;
				}
			}

		}

		switch (levelGroundType)
		{
			case LevelStyle.e_LevelGroundType.Abys:


				BuildSkirt(level, levelRoot);
				break;

			case LevelStyle.e_LevelGroundType.Ground:

				BuildGround(level, style, levelRoot);
				break;

			case LevelStyle.e_LevelGroundType.Shore:

				BuildWater(level, style, levelRoot);

				// The starting values are replaced by the smallest and largest first filled rows
				// found across the level columns.
				int firstfilledrowBegin = int.MaxValue;
				int firstfilledrowEnd = 0;

				//Looking for the start row
				for (int i = 0; i < level.Nodes.GetLength(1); i++)
				{
					int firstFilledRow = LevelHelper.GetFirstFilledRowAtCol(level.Nodes, i);
					if (firstFilledRow < firstfilledrowBegin)
						firstfilledrowBegin = firstFilledRow;
					if (firstFilledRow > firstfilledrowEnd)
						firstfilledrowEnd = firstFilledRow;

				}

				// The shore starts one row before the middle of the front edge; first rows from 2
				// to 8 give (2 + 8) / 2 - 1 = 4.
				int Middle = (firstfilledrowBegin + firstfilledrowEnd) / 2 - 1;

				BuildShorelineGround(level, style, levelRoot, Middle);
				break;

			case LevelStyle.e_LevelGroundType.Water:
				BuildWater(level, style, levelRoot);
				break;

			case LevelStyle.e_LevelGroundType.TileTerrain:

				BuildTileTerrain(level, style, levelRoot);
				break;
		}
	}
}
