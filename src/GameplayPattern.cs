/*
 * Shared base for gameplay patterns that pick a plateau rect and fill it with objects.
 * FindBestRect walks every plateau rect, skips used ones and keeps the one whose subclass
 * CalcRectScore is highest; most scoring helpers return the fraction of a rect's nodes, or of its
 * chokepoint nodes, passing a test, times a scale. GetPatrolPathWaypoints builds enemy patrol
 * routes with the private AIPathSegment: a first segment along one rect edge, then alternating
 * perpendicular segments that must not cross earlier ones. Enemy helpers choose an enemy type from
 * the player profile level and map it to a node object type.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class GameplayPattern
{
	public abstract GameplayPatternType PatternType {get;}

	public abstract int Setup(LevelPlateauRect rect, Level level);

	public abstract int CalcRectScore(LevelPlateauRect rect, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects, List<LevelNode> houseNodes, Level level, bool isEndLevel);

	/// <summary>
	/// The gap between value and matchValue is clamped to 0..matchValue, subtracted from
	/// matchValue, divided by value and scaled to 100. With matchValue 10: value 8 gives 8/8 → 100,
	/// value 12 gives 8/12 → 67, value 30 clamps the gap to 10 and gives 0.
	/// </summary>
	public int CalcScoreFromValueMatch(int matchValue, int value)
	{
		float tmp = matchValue - Mathf.Clamp(Mathf.Abs((float)matchValue - (float)value), 0f, (float)matchValue);
		return Mathf.RoundToInt((tmp/value)*100f);
	}

	/// <summary>
	/// Rewards low overlap with used rects and distance from their plateaus: 100 × (1 − mean
	/// overlap factor) plus 50 × (used rects on another plateau) / (distinct plateaus among used
	/// rects). Two used rects with overlaps 0.2 and 0, one on another plateau, two distinct
	/// plateaus: 90 + 25 = 115.
	/// </summary>
	protected int CalcUsageScore(LevelPlateauRect rect, List<LevelPlateauRect> usedRects)
	{
		int score = 0;
		float overLapping = 0f;
		int numPlateauJump = 0;
        List<LevelPlateau> takenPlateaus = new List<LevelPlateau>();

        foreach (LevelPlateauRect r in usedRects)
        {
            if (!takenPlateaus.Contains(r.plateau))
            {
                takenPlateaus.Add(r.plateau);
            }

			overLapping += rect.GetOverlappingFactor(r);

			if (rect.plateau != r.plateau)
			{
				numPlateauJump++;
			}
        }

		score += Mathf.RoundToInt((1f - (overLapping / usedRects.Count))*100f);

		score += Mathf.RoundToInt(((float)numPlateauJump / (float)takenPlateaus.Count) * 50f);

		return score;
	}

	/// <summary>
	/// Walks numNodes chokepoint nodes from startPoint, along rows for North and along columns for
	/// East, counting nodes whose elevation equals the neighbour at col + 1 (North) or row + 1
	/// (East). Returns the count's fraction times scale, e.g. 2 of 4 with scale 50 gives 25; other
	/// directions match neither branch and score 0.
	/// </summary>
	protected int CalcChokepointElevationScore(Level level, LevelPlateauRect rect, float scale = 50f)
	{
		int heightScore = 0;

		for (int i = 0 ; i < rect.chokePoint.numNodes ; i++)
		{
			if (rect.chokePoint.dir == LevelDirection.North)
			{
				if (level.Nodes[rect.chokePoint.startPoint.row + i, rect.chokePoint.startPoint.col].Elevation
					==  level.Nodes[rect.chokePoint.startPoint.row + i, rect.chokePoint.startPoint.col + 1].Elevation)
				{
					heightScore++;
				}
			}
			if (rect.chokePoint.dir == LevelDirection.East)
			{
				if (level.Nodes[rect.chokePoint.startPoint.row, rect.chokePoint.startPoint.col + i].Elevation
				    == level.Nodes[rect.chokePoint.startPoint.row + 1, rect.chokePoint.startPoint.col + i].Elevation)
				{
					heightScore++;
				}
			}
		}

		return Mathf.RoundToInt(((float)heightScore / (float)rect.chokePoint.numNodes) * scale);
	}

	/// <summary>
	/// Same walk, counting chokepoint nodes without objects; a rect without a chokepoint scores 0.
	/// </summary>
	protected int CalcChokepointObjectDensityScore(Level level, LevelPlateauRect rect, float scale = 20f)
	{
		if (rect.chokePoint == null)
		{
			return 0;
		}

		int objectScore = 0;

		for (int i = 0 ; i < rect.chokePoint.numNodes ; i++)
		{
			if (rect.chokePoint.dir == LevelDirection.North)
			{
				if (level.Nodes[rect.chokePoint.startPoint.row + i, rect.chokePoint.startPoint.col].ObjectTypes.Count == 0)
				{
                    objectScore++;
                }
			}
			if (rect.chokePoint.dir == LevelDirection.East)
			{
				if (level.Nodes[rect.chokePoint.startPoint.row, rect.chokePoint.startPoint.col + i].ObjectTypes.Count == 0)
				{
					objectScore++;
				}
			}
		}

		return Mathf.RoundToInt(((float)objectScore / (float) rect.chokePoint.numNodes) * scale);
	}

	/// <summary>
	/// Fraction of the rect's nodes holding no object, times scale; 8 empty of 10 with scale 25
	/// gives 20.
	/// </summary>
	protected int CalcRectObjectDensityScore(Level level, LevelPlateauRect rect, float scale = 20f)
	{
		int objScore = 0;
		for (int i = 0 ; i < rect.nodes.Count ; i++)
		{
			if (rect.nodes[i].ObjectTypes.Count == 0)
			{
				objScore++;
			}
		}

		return Mathf.RoundToInt(((float)objScore / (float)rect.nodes.Count) * scale);
	}

	/// <summary>
	/// Fraction of chokepoint nodes whose chunk, looked up in ChunkDB, has a type other than
	/// chunkType, times scale.
	/// </summary>
	protected int CalcChokepointNotChunkTypeScore(Level level, LevelPlateauRect rect, LevelChunkType chunkType, float scale)
	{
		int notCtScore = 0;

		for (int i = 0 ; i < rect.chokePoint.numNodes ; i++)
		{
			if (rect.chokePoint.dir == LevelDirection.North)
			{
				// This tests against the chunkType argument.
				if (level.ChunkDB.GetChunk(level.Nodes[rect.chokePoint.startPoint.row + i, rect.chokePoint.startPoint.col].ChunkId).ChunkType != chunkType)
				{
					notCtScore++;
				}
			}
			if (rect.chokePoint.dir == LevelDirection.East)
			{
				// The East branch reads column col+i on each pass.
				if (level.ChunkDB.GetChunk(level.Nodes[rect.chokePoint.startPoint.row, rect.chokePoint.startPoint.col + i].ChunkId).ChunkType != chunkType)
				{
					notCtScore++;
				}
			}
		}

		return Mathf.RoundToInt(((float)notCtScore / (float)rect.chokePoint.numNodes) * scale);
	}

	/// <summary>
	/// Fraction of the rect's nodes lying in a chunk of type chunkType, times scale;
	/// CalcNotChunkTypeScore below counts the complement, so the two add up to about scale.
	/// </summary>
	protected int CalcIsChunkTypeScore(Level level, LevelPlateauRect rect, LevelChunkType chunkType, float scale)
	{
		int ctScore = 0;
		foreach (LevelNode n in rect.nodes)
		{
			if (level.ChunkDB.GetChunk(n.ChunkId).ChunkType == chunkType)
			{
				ctScore++;
			}
		}

		return Mathf.RoundToInt(((float)ctScore / (float)rect.nodes.Count) * scale);
	}

	protected int CalcNotChunkTypeScore(Level level, LevelPlateauRect rect, LevelChunkType chunkType, float scale)
	{
		int ctScore = 0;
		foreach (LevelNode n in rect.nodes)
		{
			if (level.ChunkDB.GetChunk(n.ChunkId).ChunkType != chunkType)
			{
				ctScore++;
			}
		}

		return Mathf.RoundToInt(((float)ctScore / (float)rect.nodes.Count) * scale);
	}

	/// <summary>
	/// Subtracts the rect's left column, as a fraction of the grid width, from the column count and
	/// scales it: 40 columns, min.col 10 and scale 20 give (40 − 0.25) × 20 = 795, so rects further
	/// left score slightly higher.
	/// </summary>
	public int CalcRectStartOfLevelScore(LevelPlateauRect rect, Level level, float scale)
	{
		return Mathf.RoundToInt((level.Nodes.GetLength(1) - ((float)rect.min.col/(float)level.Nodes.GetLength(1))) * scale);
	}

	/// <summary>
	/// Scores every rect of every plateau in ChunkDB through the subclass, skipping null rects
	/// (logged), rects flagged isUsed and rects already in usedRects. Only a strictly higher score
	/// replaces the best, so rects scoring 0 are never chosen, ties keep the first rect met, and
	/// null is returned when nothing scores above 0.
	/// </summary>
	public LevelPlateauRect FindBestRect(Level level, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects, List<LevelNode> houseNodes, bool isEndLevel)
	{
		int bestScore = 0;
		LevelPlateauRect bestRect = null;
		foreach (LevelPlateau plateau in level.ChunkDB.LevelPlateaus)
		{
			foreach (LevelPlateauRect r in plateau.rects)
			{
				if (r == null)
				{
					Debug.LogError("Rect is null!");
					continue;
				}
				if (r.isUsed || usedRects.Contains(r))
				{
					continue;
				}

				int score = CalcRectScore(r, usedRects, houseRects, houseNodes, level, isEndLevel);
				
				if (score > bestScore)
				{
					bestScore = score;
					bestRect = r;
				}
			}
		}

		return bestRect;
	}

	/// <summary>
	/// Scans the whole node grid for nodes holding a chest, key or crystal shard; a node carrying
	/// several of these types is added once per matching type.
	/// </summary>
	protected List<LevelNode> CollectPickups(Level level)
	{
		List<LevelNode> freePickupSpots = new List<LevelNode>();

		for (int row = 0 ; row < level.Nodes.GetLength(0) ; row++)
		{
			for (int col = 0 ; col < level.Nodes.GetLength(1) ; col++)
			{
				if (level.Nodes[row, col].ObjectTypes.Count > 0)
				{
					foreach (LevelNodeObjectType ltype in level.Nodes[row, col].ObjectTypes)
					{
						if (ltype == LevelNodeObjectType.GoldChest  ||
						    ltype == LevelNodeObjectType.Key		||
						    ltype == LevelNodeObjectType.MetalChest ||
						    ltype == LevelNodeObjectType.WoodChest ||
						    ltype == LevelNodeObjectType.CrystalShard)
						{
							freePickupSpots.Add(level.Nodes[row, col]);
						}
					}
				}
			}
		}

		return freePickupSpots;
	}

	/// <summary>
	/// Below profile level 2 only scouts; at 2 to 3 an even scout/grunt split; above 3 roughly
	/// thirds of scout, grunt and warrior.
	/// </summary>
	protected AIAgentType GetRandomEnemyType()
	{
		AIAgentType ai = AIAgentType.ScoutEnemy;
		if (GameController.Instance.PlayerProfile.Level < 2)
		{
			//Always Scout
			return AIAgentType.ScoutEnemy;
		}
		else if (GameController.Instance.PlayerProfile.Level >= 2 && GameController.Instance.PlayerProfile.Level <= 3)
		{
			//50% Scout, 50% Grunt
			float rand = UnityEngine.Random.value;
			if (rand < 0.5f)
			{
				ai = AIAgentType.ScoutEnemy;
			}
			else
			{
				ai = AIAgentType.GruntEnemy;
			}
		}
		else
		{
			//33% Scout, 33% Grunt, 33% Warrior
			float rand = UnityEngine.Random.value;
			// Values below 0.33 keep the scout set at the top.
			if (rand < 0.33f)
			{
				//Scout
			}
			else if (rand < 0.66f)
			{
				ai = AIAgentType.GruntEnemy;
			}
			else
			{
				ai = AIAgentType.WarriorEnemy;
			}
		}	
		
		return ai;
	}

	/// <summary>
	/// Any agent type other than the three enemies maps to None.
	/// </summary>
	protected LevelNodeObjectType GetLevelNodeTypeForEnemy(AIAgentType agentType)
	{
		switch (agentType)
		{
		case AIAgentType.ScoutEnemy:
			return LevelNodeObjectType.ScoutEnemy;
		case AIAgentType.GruntEnemy:
			return LevelNodeObjectType.GruntEnemy;
		case AIAgentType.WarriorEnemy:
			return LevelNodeObjectType.WarriorEnemy;
		default:
			return LevelNodeObjectType.None;
		}
	}

	/// <summary>
	/// Axis-aligned run between two grid points used to build patrol paths; it counts as horizontal
	/// when both ends share a row and is otherwise handled as vertical.
	/// </summary>
	private class AIPathSegment
	{
		public LevelPoint from;
		public LevelPoint to;

		public AIPathSegment() {}
		public AIPathSegment(LevelPoint from, LevelPoint to)
		{
			this.from = from;
			this.to = to;
		}

		/// <summary>
		/// True only when both ends sit at row 0, column 0, which is how GetPatrolPathWaypoints
		/// tells that no first segment was chosen.
		/// </summary>
		public bool IsNull { get { return from.row == 0 && from.col == 0 && to.row == 0 && to.col == 0; } }
		/// <summary>
		/// Steps between the ends along the segment's axis, e.g. (2,3)→(2,8) gives 5; a
		/// single-point segment gives 0.
		/// </summary>
		public int Length
		{
			get 
			{
				return from.row == to.row ? Mathf.Max(from.col, to.col) - Mathf.Min(from.col, to.col) 
					: Mathf.Max(from.row, to.row) - Mathf.Min(from.row, to.row);
			}
		}

		/// <summary>
		/// A single-point segment has equal rows and equal columns, so the horizontal branch judges
		/// it first.
		/// </summary>
		public bool DoesCross(AIPathSegment other)
		{
			// Two parallel segments count as crossing only when they lie on the same row or
			// column and their spans overlap.
			if (from.row == to.row                  //next is horizontal
			    && other.from.row == other.to.row)  //other is horizontal
			{
				if (from.row == other.from.row
				    && Mathf.Max(Mathf.Min(from.col, to.col), Mathf.Min(other.from.col, other.to.col))
				       <= Mathf.Min(Mathf.Max(from.col, to.col), Mathf.Max(other.from.col, other.to.col)))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			if (from.col == to.col                  //next is vertical
			    && other.from.col == other.to.col)  //other is vertical
			{
				if (from.col == other.from.col
				    && Mathf.Max(Mathf.Min(from.row, to.row), Mathf.Min(other.from.row, other.to.row))
				       <= Mathf.Min(Mathf.Max(from.row, to.row), Mathf.Max(other.from.row, other.to.row)))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			//next is vertical
			if (from.col == to.col
			    //other is horizontal, in same col span as segment min and max col
			    && Mathf.Min(other.from.col, other.to.col) <= from.col 
				&& Mathf.Max(other.from.col, other.to.col) >= from.col
				//is row in bounds of other
				&& Mathf.Min(from.row, to.row) <= other.from.row
				&& Mathf.Max(from.row, to.row) >= other.from.row)
			{
				return true;
			}
			//next is horizontal
			if (from.row == to.row 
			    //other is vertical, in same row span as segment min and max row
			    && Mathf.Min(other.from.row, other.to.row) <= from.row
                && Mathf.Max(other.from.row, other.to.row) >= from.row
                //is col in bounds of other
                && Mathf.Min(from.col, to.col) <= other.from.col 
                && Mathf.Max(from.col, to.col) >= other.from.col)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Scans the rect edge given as segment from its lower to its higher index and starts at
		/// the first node that is not a patrol node or next to one, holds no object, has no wall on
		/// either side along the scan axis and matches the elevation of segment.from's node. The
		/// run then grows while following nodes pass the same tests; if no node qualifies, the
		/// returned segment keeps its initial coordinates.
		/// </summary>
		public static AIPathSegment GetFirstSegment(AIPathSegment segment, Level level, int maxLength)
		{
			AIPathSegment nextSegment = new AIPathSegment();

			int elevation = level.Nodes[segment.from.row, segment.from.col].Elevation;
			bool hasFoundStart = false;
			bool isReversed = false;

			if (segment.from.row == segment.to.row)         //horizontal
			{
				// When the edge runs from a higher to a lower column, from and to are filled
				// swapped so the result points the same way as the input.
				if (segment.from.col > segment.to.col)
				{
					isReversed = true;
				}

				for (int i = Mathf.Min(segment.from.col, segment.to.col) ; i <= Mathf.Max(segment.from.col, segment.to.col) ; i++)
				{
					if (!level.Nodes[segment.from.row, i].IsAIPatrolNode &&
						!level.Nodes[segment.from.row, i].IsNeighbourToAIPatrolNode(level.Nodes)	&&
						level.Nodes[segment.from.row, i].ObjectTypes.Count == 0 &&
						!hasFoundStart &&
					    !level.Nodes[segment.from.row, i].HasWallAnyType(LevelDirection.East) &&
					    !level.Nodes[segment.from.row, i].HasWallAnyType(LevelDirection.West) &&
					    level.Nodes[segment.from.row, i].Elevation == elevation) //New segment starts here
					{
						hasFoundStart = true;

						if (!isReversed)
						{
							nextSegment.from.row = segment.from.row;
							nextSegment.from.col = i;
							nextSegment.to.row = segment.from.row;
							nextSegment.to.col = i;
						}
						else
						{
							nextSegment.to.row = segment.to.row;
							nextSegment.to.col = i;

							nextSegment.from.row = segment.to.row;
							nextSegment.from.col = i;
						}
					}

					if (!hasFoundStart)
					{
						continue;
					}

					// Each node after the start extends the run only while it stays free, keeps
					// the start elevation and lies fewer than maxLength columns past the start;
					// start column 3 with maxLength 5 stops before column 8. The first failing
					// node ends the scan.
					if (!level.Nodes[segment.from.row, i].IsAIPatrolNode &&
					    !level.Nodes[segment.from.row, i].IsNeighbourToAIPatrolNode(level.Nodes) &&
					    level.Nodes[segment.from.row, i].ObjectTypes.Count == 0 &&
					    !level.Nodes[segment.from.row, i].HasWallAnyType(LevelDirection.East) &&
					    !level.Nodes[segment.from.row, i].HasWallAnyType(LevelDirection.West))
					{
						//It is an available node. Is it close enough to start to be a path?
						if ((isReversed ? nextSegment.to.col : nextSegment.from.col) + maxLength > i &&
							level.Nodes[segment.from.row, i].Elevation == elevation)
						{
							if (!isReversed)
							{
								nextSegment.to.col = i;
							}
							else
							{
								nextSegment.from.col = i;
							}
						}
						else
						{
							//Now we end this path.
							break;
						}
					}
					else
					{
						//Now we end this path.
						break;
					}
				}
			}
			else
			{
				if(segment.from.row > segment.to.row)
				{
					isReversed = true;
				}

				// The vertical scan uses the same tests with North and South walls, but grows
				// until a node fails them or the edge ends; maxLength is not consulted here.
				for (int i = Mathf.Min(segment.from.row, segment.to.row) ; i <= Mathf.Max(segment.from.row, segment.to.row) ; i++)
				{
					if (!hasFoundStart &&
					    !level.Nodes[i, segment.from.col].IsAIPatrolNode &&
					    !level.Nodes[i, segment.from.col].IsNeighbourToAIPatrolNode(level.Nodes)	&&
					    level.Nodes[i, segment.from.col].ObjectTypes.Count == 0 &&
					    !level.Nodes[i, segment.from.col].HasWallAnyType(LevelDirection.North) &&
					    !level.Nodes[i, segment.from.col].HasWallAnyType(LevelDirection.South) &&
					    level.Nodes[i, segment.from.col].Elevation == elevation) //New segment starts here
					{
						hasFoundStart = true;

						if (!isReversed)
						{
							nextSegment.from.row = i;
							nextSegment.from.col = segment.from.col;

							nextSegment.to.col = segment.from.col;
							nextSegment.to.row = i;
						}
						else
						{
							nextSegment.to.row = i;
							nextSegment.to.col = segment.to.col;

							nextSegment.from.col = segment.to.col;
							nextSegment.from.row = i;
						}
					}

					if (!hasFoundStart)
						continue;

					if (!level.Nodes[i, segment.from.col].IsAIPatrolNode &&
					    !level.Nodes[i, segment.from.col].IsNeighbourToAIPatrolNode(level.Nodes) &&
					    level.Nodes[i, segment.from.col].ObjectTypes.Count == 0 &&
					    !level.Nodes[i, segment.from.col].HasWallAnyType(LevelDirection.North) &&
					    !level.Nodes[i, segment.from.col].HasWallAnyType(LevelDirection.South) &&
					    level.Nodes[i, segment.from.col].Elevation == elevation)
					{
						//It is an available node.
						if (!isReversed)
						{
							nextSegment.to.row = i;
						}
						else
						{
							nextSegment.from.row = i;
						}
					}
					else
					{
						//Now we end this path.
						break;
					}
				}
			}

			return nextSegment;
		}

		/// <summary>
		/// Continues from segment.to at a right angle: after a horizontal segment it probes rows up
		/// and down, after a vertical one columns right and left, each at most maxSegmentLength − 1
		/// steps. The longer reach wins and ties go up or right; up reaching 3 and down 2 picks up.
		/// If both probes stall at the start, the result has length 0, which ends the path.
		/// </summary>
		public static AIPathSegment GetNextSegment(AIPathSegment segment, Level level, List<AIPathSegment> segmentList, int maxSegmentLength)
		{
			AIPathSegment nextSegment = new AIPathSegment();
			nextSegment.from = segment.to;
			nextSegment.to = segment.to;

			if (segment.from.row == segment.to.row)			//Horizontal segment - so next segment should be vertical
			{
				//Up
				int up = segment.to.row;
				// A node extends the reach if it is inside the grid, has elevation at least 1
				// equal to the start node's, is not a patrol node or next to one, holds no object
				// and has no North or South wall. The start node is tested first, so a blocked
				// start leaves up at the start row.
				for (int i = segment.to.row ; i < segment.to.row + maxSegmentLength ; i++)
				{
					if (LevelHelper.PointInsideBounds(new LevelPoint(i, segment.to.col), level.Nodes) 
					    && level.Nodes[i, segment.to.col].Elevation >= 1
					    && level.Nodes[i, segment.to.col].Elevation == level.Nodes[segment.to.row, segment.to.col].Elevation
						&& !level.Nodes[i, segment.to.col].IsAIPatrolNode 
						&& !level.Nodes[i, segment.to.col].IsNeighbourToAIPatrolNode(level.Nodes) 
						&& level.Nodes[i, segment.to.col].ObjectTypes.Count == 0
					    && !level.Nodes[i, segment.to.col].HasWallAnyType(LevelDirection.South)
					    && !level.Nodes[i, segment.to.col].HasWallAnyType(LevelDirection.North))	//Free node found -> Check for crosses with self
					{
						bool doesCross = false;
						if (i > segment.to.row)
						{
							AIPathSegment newSegment = new AIPathSegment(new LevelPoint(segment.to.row, segment.to.col), new LevelPoint(i, segment.to.col));
							
							// The run from the start to this row must not cross an earlier
							// segment; the last list entry, which the caller keeps as the segment
							// being continued, is left out since it always touches the candidate
							// at the start.
							for (int k = 0 ; k < segmentList.Count-1 ; k++)
							{
								if (segmentList[k].DoesCross(newSegment))
								{
									doesCross = true;
								}
							}
						}

						if (!doesCross)
						{
							up = i;
						}
						else
						{
							break;
						}
					}
					else
					{
						break;
					}
				}

				//Down
				int down = segment.to.row;
				// The downward probe mirrors the upward one with decreasing rows.
				for (int i = segment.to.row ; i > segment.to.row - maxSegmentLength ; i--)
				{
					if (LevelHelper.PointInsideBounds(new LevelPoint(i, segment.to.col), level.Nodes) 
					    && level.Nodes[i, segment.to.col].Elevation >= 1
						&& level.Nodes[i, segment.to.col].Elevation == level.Nodes[segment.to.row, segment.to.col].Elevation
						&& !level.Nodes[i, segment.to.col].IsAIPatrolNode 
						&& !level.Nodes[i, segment.to.col].IsNeighbourToAIPatrolNode(level.Nodes) 
						&& level.Nodes[i, segment.to.col].ObjectTypes.Count == 0
					    && !level.Nodes[i, segment.to.col].HasWallAnyType(LevelDirection.North)
					    && !level.Nodes[i, segment.to.col].HasWallAnyType(LevelDirection.South))	//Free node found -> Check for crosses with self
					{
						bool doesCross = false;
						if (i < segment.to.row)
						{
							AIPathSegment newSegment = new AIPathSegment(new LevelPoint(segment.to.row, segment.to.col), new LevelPoint(i, segment.to.col));
							
							for (int k = 0 ; k < segmentList.Count-1 ; k++)
							{
								if (segmentList[k].DoesCross(newSegment))
								{
									doesCross = true;
								}
							}
						}
						
						if (!doesCross)
						{
							down = i;
						}
						else
						{
							break;
						}
					}
					else
					{
						break;
					}
				}

				//Evaluate the strongest direction for next segment
				if (up-segment.to.row >= segment.to.row-down)
				{
					//Use upward
					nextSegment.to.row = up;
				}
				else
				{
					//Use downward
					nextSegment.to.row = down;
				}
			}
			else															//Vertical segment - so next segment should be horizontal
			{
				//Right
				int right = segment.to.col;
				// Right and left probes repeat these tests along the start row with East and West
				// walls.
				for (int i = segment.to.col ; i < segment.to.col + maxSegmentLength ; i++)
				{
					if (LevelHelper.PointInsideBounds(new LevelPoint(segment.to.row, i), level.Nodes) 
					    && level.Nodes[segment.to.row, i].Elevation >= 1
					    && level.Nodes[segment.to.row, i].Elevation == level.Nodes[segment.to.row, segment.to.col].Elevation
						&& !level.Nodes[segment.to.row, i].IsAIPatrolNode 
						&& !level.Nodes[segment.to.row, i].IsNeighbourToAIPatrolNode(level.Nodes) 
						&& level.Nodes[segment.to.row, i].ObjectTypes.Count == 0
					    && !level.Nodes[segment.to.row, i].HasWallAnyType(LevelDirection.West)
					    && !level.Nodes[segment.to.row, i].HasWallAnyType(LevelDirection.East))	//Free node found -> Check for crosses with self
					{
						bool doesCross = false;
						if (i > segment.to.col)
						{
							AIPathSegment newSegment = new AIPathSegment(new LevelPoint(segment.to.row, segment.to.col), new LevelPoint(segment.to.row, i));
							
							for (int k = 0 ; k < segmentList.Count-1 ; k++)
							{
								if (segmentList[k].DoesCross(newSegment))
								{
									doesCross = true;
								}
							}
						}
						
						if (!doesCross)
						{
							right = i;
						}
						else
						{
							break;
						}
					}
					else
					{
						break;
					}
				}
				
				//Left
				int left = segment.to.col;
				for (int i = segment.to.col ; i > segment.to.col - maxSegmentLength ; i--)
				{
					if (LevelHelper.PointInsideBounds(new LevelPoint(segment.to.row, i), level.Nodes) 
					    && level.Nodes[segment.to.row, i].Elevation >= 1
						&& level.Nodes[segment.to.row, i].Elevation == level.Nodes[segment.to.row, segment.to.col].Elevation
						&& !level.Nodes[segment.to.row, i].IsAIPatrolNode 
						&& !level.Nodes[segment.to.row, i].IsNeighbourToAIPatrolNode(level.Nodes) 
						&& level.Nodes[segment.to.row, i].ObjectTypes.Count == 0
					    && !level.Nodes[segment.to.row, i].HasWallAnyType(LevelDirection.East)
					    && !level.Nodes[segment.to.row, i].HasWallAnyType(LevelDirection.West))	//Free node found -> Check for crosses with self
					{
						bool doesCross = false;
						if (i < segment.to.col)
						{
							AIPathSegment newSegment = new AIPathSegment(new LevelPoint(segment.to.row, segment.to.col), new LevelPoint(segment.to.row, i));
							
							for (int k = 0 ; k < segmentList.Count-1 ; k++)
							{
								if (segmentList[k].DoesCross(newSegment))
								{
									doesCross = true;
								}
							}
						}
						
						if (!doesCross)
						{
							left = i;
						}
						else
						{
							break;
						}
					}
					else
					{
						break;
					}
				}
				
				//Evaluate the strongest direction for next segment
				if (right-segment.to.col >= segment.to.col-left)
				{
					//Use right
					nextSegment.to.col = right;
				}
				else
				{
					//Use left
					nextSegment.to.col = left;
				}
			}

			return nextSegment;
		}
	}

	/// <summary>
	/// Tries a first segment along each of the rect's four edges, grows each into a path of up to
	/// maxSegments segments and keeps the edge with the largest summed length. The winning path is
	/// rebuilt from its first segment, and its start plus each segment end become the returned
	/// nodes; null is returned when no edge gave a positive length.
	/// </summary>
	protected LevelNode[] GetPatrolPathWaypoints(LevelPlateauRect rect, Level level, int maxSegments, int maxFirstSegmentLength, int maxNextSegmentLength)
	{
		int maxlength = 0;
		AIPathSegment bestFirstSegment = new AIPathSegment();
		int bestPathLength = 0;
		
		//Try all four directions for the first segment and create paths
		foreach (LevelDirection dir in System.Enum.GetValues(typeof(LevelDirection)))
		{
			AIPathSegment init = new AIPathSegment();
			List<AIPathSegment> segments = new List<AIPathSegment>();
			
			// North runs along column min.col from min.row to max.row, South along max.col from
			// max.row to min.row, East along row max.row and West along row min.row, both from
			// min.col to max.col.
			if (dir == LevelDirection.North)
			{
				init = new AIPathSegment(new LevelPoint(rect.min.row, rect.min.col), new LevelPoint(rect.max.row, rect.min.col));
			}
			if (dir == LevelDirection.South)
			{
				init = new AIPathSegment(new LevelPoint(rect.max.row, rect.max.col), new LevelPoint(rect.min.row, rect.max.col));
			}
			if (dir == LevelDirection.East)
			{
				init = new AIPathSegment(new LevelPoint(rect.max.row, rect.min.col), new LevelPoint(rect.max.row, rect.max.col));
			}
			if (dir == LevelDirection.West)
			{
				init = new AIPathSegment(new LevelPoint(rect.min.row, rect.min.col), new LevelPoint(rect.min.row, rect.max.col));
			}
			
			AIPathSegment nextSegment = AIPathSegment.GetFirstSegment(init, level, maxFirstSegmentLength);
			int length = nextSegment.Length;
			int numSegments = 1;

			// A zero-length first segment or maxSegments of 1 leaves the path at the first
			// segment. Each segment is added to segments before the next call so later crossings
			// are tested against it.
			if (nextSegment.Length > 0 && maxSegments > 1)
			{
				segments.Add(nextSegment);

				AIPathSegment previousSegment = nextSegment;
				//Get the rest of the segments in the path
				for (int i = 1 ; i < maxSegments ; i++)
				{
					previousSegment = AIPathSegment.GetNextSegment(previousSegment, level, segments, maxNextSegmentLength);
					if (previousSegment.Length > 0)
					{
						segments.Add(previousSegment);
						length += previousSegment.Length;
						numSegments++;
					}
					else
					{
						break;
					}
				}
			}
			//One path was created
			if (length > maxlength)
			{
				// Strict comparison keeps the earliest direction on equal lengths, and a total of
				// 0 never replaces the initial empty segment.
				maxlength = length;
				bestFirstSegment = nextSegment;
				bestPathLength = numSegments;
			}
		}

		if (!bestFirstSegment.IsNull && bestFirstSegment.Length > 0)
		{
			List<AIPathSegment> segments = new List<AIPathSegment>();
			// One node per segment end plus the start: three segments give four waypoints, index i
			// holding the end of segment i.
			LevelNode[] waypoints = new LevelNode[bestPathLength+1];
			waypoints[0] = level.Nodes[bestFirstSegment.from.row, bestFirstSegment.from.col];
			waypoints[1] = level.Nodes[bestFirstSegment.to.row, bestFirstSegment.to.col];

			segments.Add(bestFirstSegment);
			
			AIPathSegment previousSegment = bestFirstSegment;
			//Get the rest of the segments in the path
			for (int i = 2 ; i <= bestPathLength ; i++)
			{
				// GetNextSegment uses no randomness and the level is unchanged since the first
				// pass, so this recreates the winning segments in order.
				previousSegment = AIPathSegment.GetNextSegment(previousSegment, level, segments, maxNextSegmentLength);
				segments.Add(previousSegment);
				waypoints[i] = level.Nodes[previousSegment.to.row, previousSegment.to.col];
			}

			//Sanity test
			int elevation = waypoints[0].Elevation;
			foreach (LevelNode n in waypoints)
			{
				if (n.Elevation != elevation)
				{
					Debug.LogWarning("********** AIPatrol Path waypoints have DIFFERENT ELEVATION **********");
					Debug.DrawLine(LevelHelper.NodeToVector3(waypoints[0]), LevelHelper.NodeToVector3(n), Color.yellow, 10);
					Debug.DrawLine(LevelHelper.NodeToVector3(waypoints[0]), LevelHelper.NodeToVector3(waypoints[0]) + Vector3.up, Color.green, 10);
				}
			}

			return waypoints;
		}

		return null;
	}
}
