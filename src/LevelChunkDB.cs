/*
 * Stores a level's chunks by id, builds each chunk as a subclass chosen by its type, and tracks AI
 * agents with their waypoint paths along with counts of placed and picked-up objects.
 * RegisterNewChunk creates a chunk through Factory and stores it. Chunks can then be looked up by
 * id or by exact runtime type, and SetupGameplay and SetupAI pass an engine to every stored chunk.
 * An agent must be registered before any waypoints are added, because registration creates its
 * path list. Each new waypoint marks patrol nodes again along the agent's whole path in the shared
 * node grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelChunkDB
{
	/// <summary>
	/// Keyed by each chunk's own Id, so Add in RegisterNewChunk throws if two chunks report the
	/// same Id.
	/// </summary>
	private Dictionary<int, LevelChunk> levelChunks = new Dictionary<int, LevelChunk>();
	private List<LevelIsland> islands;

	/// <summary>
	/// Agent ids come either from a node's hash or from the caller. aiAgentPathData uses the same
	/// keys, and both dictionaries get their entry together.
	/// </summary>
	private Dictionary<int, AIAgentData> aiAgents = new Dictionary<int, AIAgentData>();
	private Dictionary<int, List<AIWaypoint>> aiAgentPathData = new Dictionary<int, List<AIWaypoint>>();

	private List<LevelPlateau> levelPlateaus = new List<LevelPlateau>();
	/// <summary>
	/// Nothing in this class writes to objectTypeCounter. GetNumObjectsOfType only reads it and
	/// returns 0 for types with no entry.
	/// </summary>
	public Dictionary<LevelNodeObjectType, int> objectTypeCounter = new Dictionary<LevelNodeObjectType, int>();
	public Dictionary<LevelNodeObjectType, int> pickedObjectTypeCounter = new Dictionary<LevelNodeObjectType, int>();

	public List<InterestZoneData> interestZones = new List<InterestZoneData>();

	//=============================================================
	//  PROPERTIES
	//=============================================================
	public Dictionary<int, LevelChunk>.ValueCollection Chunks
	{
		get { return levelChunks.Values; }
	}

	public List<LevelPlateau> LevelPlateaus
	{
		get { return levelPlateaus; }
	}

	public List<LevelIsland> LevelIslands
	{
		get { return islands; }
		set { islands = value; }
	}

	public Dictionary<int, AIAgentData> AIAgents
	{
		get { return aiAgents; }
	}
	//=============================================================
	//  Methods
	//=============================================================
	public LevelChunk RegisterNewChunk(int maxRows, int maxCols, LevelChunkType chunkType)
	{
		LevelChunk chunk = Factory(chunkType, maxRows, maxCols);
		levelChunks.Add(chunk.Id, chunk);
		return chunk;
	}

	public void UnregisterChunk(LevelChunk chunk)
	{
		// Removing an id that is not stored does nothing.
		levelChunks.Remove(chunk.Id);
	}

	public int RegisterAIAgent(AIAgentType type, LevelNode node, LevelNode[,] nodes, AIPathMode pathMode)
	{
		// The agent id comes from the node's position in the grid. A second agent placed on the
		// same node only logs a warning and is not stored, but it still gets the same id back, so
		// any waypoints added with that id go to the first agent.
		int hashCode = node.GetCustomHashCode(nodes);
		AIAgentData aiAgentData = new AIAgentData(type, pathMode);
		if (aiAgents.ContainsKey(hashCode) == false)
		{
			aiAgents.Add(hashCode, aiAgentData);
			aiAgentPathData[hashCode] = new List<AIWaypoint>();
		}
		else
		{
			Debug.LogWarning("AIAgent ID already in dictinary. Is an enemy already placed at same node?");
		}

		return hashCode;
	}

	public void RegisterAIAgent(AIAgentType type, int id, AIPathMode pathMode)
	{
		AIAgentData aiAgentData = new AIAgentData(type, pathMode);
		int hashCode = id;
		// Unlike the node-based overload, this throws if the id is already registered.
		aiAgents.Add(hashCode, aiAgentData);
		aiAgentPathData[hashCode] = new List<AIWaypoint>();
	}

	public bool RegisterAIPathWaypoint(int agentId, AIWaypoint waypoint, LevelNode[,] nodes)
	{
		if (aiAgents.ContainsKey(agentId))
		{
			// The waypoint is appended, then every consecutive pair in the path is scanned again.
			// Earlier segments are re-marked on each call, which has no further effect because the
			// loop only ever sets the flag to true.
			aiAgentPathData[agentId].Add(waypoint);

			// Mark two plateau of nodes between waypoints as patrol nodes.
			//
			for (int p = 0; p < aiAgentPathData[agentId].Count - 1; p++)
			{
				LevelNode waypoint0 = aiAgentPathData[agentId][p].levelNode;
				LevelNode waypoint1 = aiAgentPathData[agentId][p + 1].levelNode;

				// IF here, the waypoints nodes are on the same col.
				//
				if (waypoint0.Row != waypoint1.Row)
				{
					// Two plateau of nodes between waypoints.
					// We do min - 1 and max + 1 to get a two node wide plateau (1,2,3).
					// If we used min and max, we'd get one node wide (2).
					//
					for (int n = Mathf.Min(waypoint0.Row, waypoint1.Row) - 1; n <= Mathf.Max(waypoint0.Row, waypoint1.Row) + 1; n++)
					{
						LevelPoint nodePt = new LevelPoint(n, waypoint0.Col);
						// The bounds check drops the extended ends that fall off the grid, such as
						// row -1 when a waypoint sits on row 0.
						if (LevelHelper.PointInsideBounds(nodePt, nodes))
						{
							nodes[n, waypoint0.Col].IsAIPatrolNode = true;
						}
					}
				}
				else
				{
					// IF here, the waypoints nodes are on the same row.
					//
					for (int n = Mathf.Min(waypoint0.Col, waypoint1.Col) - 1; n <= Mathf.Max(waypoint0.Col, waypoint1.Col) + 1; n++)
					{
						LevelPoint nodePt = new LevelPoint(waypoint0.Row, n);
						if (LevelHelper.PointInsideBounds(nodePt, nodes))
						{
							nodes[waypoint0.Row, n].IsAIPatrolNode = true;
						}
					}
				}
			}
			return true;
		}
		else
		{
			Debug.LogError("AddPathWaypoint - agentId not registered");
			return false;
		}
	}

	public bool RegisterAIPathWaypoint(int agentId, LevelNode node, float restTime, LevelNode[,] nodes)
	{
		AIWaypoint waypoint = new AIWaypoint(node, restTime);
		return RegisterAIPathWaypoint(agentId, waypoint, nodes);
	}

	public List<AIWaypoint> GetAIAgentPath(int agentId)
	{
		// This returns the stored list itself, so any change the caller makes alters the agent's
		// path.
		if (aiAgentPathData.ContainsKey(agentId))
		{
			return aiAgentPathData[agentId];
		}
		else
		{
			Debug.LogError("GetAIAgentPath - don't have agentId '" + agentId + "' registered");
			return null;
		}
	}

	//=============================================================
	//  FACTORY
	//=============================================================
	private static LevelChunk Factory(LevelChunkType chunkType, int maxRows, int maxCols)
	{
		LevelChunk chunk = null;

		switch (chunkType)
		{
			case LevelChunkType.MainPath:
				chunk = new MainPathChunk(maxRows, maxCols);
				break;

			case LevelChunkType.SideQuest:
				chunk = new SideQuestChunk(maxRows, maxCols);
				break;

			case LevelChunkType.RectangleRoom:
				chunk = new RectangleRoomChunk(maxRows, maxCols);
				break;

			case LevelChunkType.EllipseRoom:
				chunk = new EllipseRoomChunk(maxRows, maxCols);
				break;

			case LevelChunkType.EndLevelArea:
				chunk = new EndLevelAreaChunk(maxRows, maxCols);
				break;

			case LevelChunkType.House:
				chunk = new HouseChunk(maxRows, maxCols);
				break;

			default:
				chunk = null;
				break;
		}

		return chunk;
	}

	public void Clear()
	{
		// Only the chunks are emptied. Agents, paths, plateaus, counters and interest zones are
		// kept.
		levelChunks.Clear();
	}

	public LevelChunk GetChunk(int id)
	{
		if (levelChunks.ContainsKey(id))
			return levelChunks[id];
		else
			return null;
	}

	public T GetChunk<T>()
	{
		// Returns the first exact-type match in dictionary enumeration order, or default(T) (null
		// for a class type) when there is none.
		foreach (LevelChunk chunk in levelChunks.Values)
		{
			if (chunk.GetType() == typeof(T))
			{
				return (T)(object)chunk;
			}
		}

		return default(T);
	}

	// Returns all chunks of a certain type.
	// 
	// GetType gets explicit type, so only chunks of the exact type are returned.
	// i.e. a 'MainPath Chunk' would not get returned for 'Chunk' base type.
	//
	public List<T> GetChunks<T>()
	{
		List<T> chunkList = new List<T>();

		foreach (LevelChunk chunk in levelChunks.Values)
		{
			if (chunk.GetType() == typeof(T))
			{
				chunkList.Add((T)(object)(chunk));
			}
		}
		return chunkList;
	}

	public void ResetNode(LevelNode node)
	{
		// A positive ChunkId means the node belongs to a chunk, which removes it itself using this
		// database. If that id has no stored chunk, only a warning is logged and the node is left
		// unchanged.
		if (node.ChunkId > 0)
		{
			LevelChunk chunk = GetChunk(node.ChunkId);
			if (chunk != null)
			{
				chunk.RemoveNode(this, node);
			}
			else
			{
				Debug.LogWarning("Chunk is null!");
			}
		}
		else
		{
			node.Type = LevelNodeType.None;
			node.Elevation = 0;
		}
	}

	public void ResetNodes(LevelNode[] nodes)
	{
		if (nodes != null)
		{
			// Null entries are skipped with a warning, and the remaining nodes are still reset.
			foreach (LevelNode node in nodes)
			{
				if (node != null)
				{
					ResetNode(node);
				}
				else
				{
					Debug.LogWarning("Node is null!");
				}
			}
		}
		else
		{
			Debug.LogWarning("Node array is null!");
		}
	}

	public void SetupGameplay(LevelEngine engine)
	{
		// Chunks are set up in dictionary enumeration order.
		foreach (LevelChunk chunk in levelChunks.Values)
		{
			chunk.SetupGameplay(engine);
		}
	}

	public void SetupAI(LevelEngine engine)
	{
		foreach (LevelChunk chunk in levelChunks.Values)
		{
			chunk.SetupAI(engine);
		}
	}

	public int GetNumObjectsOfType(LevelNodeObjectType type)
	{
		if (objectTypeCounter.ContainsKey(type))
		{
			return objectTypeCounter[type];
		}
		else
		{
			return 0;
		}
	}

	public void PickupLoot(LevelNodeObjectType type)
	{
		if (pickedObjectTypeCounter.ContainsKey(type))
		{
			pickedObjectTypeCounter[type]++;
		}
		else
		{
			// The first pickup of a type starts its count at 1.
			pickedObjectTypeCounter.Add(type, 1);
		}
	}

	public int GetNumObjectOfTypePicked(LevelNodeObjectType type)
	{
		if (pickedObjectTypeCounter.ContainsKey(type))
		{
			return pickedObjectTypeCounter[type];
		}
		else
		{
			return 0;
		}
	}
}
