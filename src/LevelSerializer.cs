/*
 * Turns a Level into a flat byte stream and back, using BytePacker for sequential writes and
 * reads. The format is positional and untagged: a header with the seed, the row and column counts
 * and the two powers, then every node in row-major order, then chunks, AI agents and finally their
 * paths. DeserializeLevel must read fields in exactly the order SerializeLevel writes them, so a
 * change to one method needs the same change in the other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LevelSerializer
{
	public static byte[] SerializeLevel (Level level)
	{
		BytePacker p = new BytePacker();
		
		p.Write(level.Seed);
		p.Write(level.Nodes.GetLength(0));
		p.Write(level.Nodes.GetLength(1));
		// Powers are stored by enum name, so Enum.Parse on the read side still works if
		// ElementalPower is reordered, but fails if a member is renamed.
		p.Write(level.PrimaryPower.ToString());
		p.Write(level.SecondaryPower.ToString());
		
		for (int row = 0; row < level.Nodes.GetLength(0); row++) {
			for (int col = 0; col < level.Nodes.GetLength(1); col++) {
				LevelNode node = level.Nodes [row, col];
				
				p.Write((int)node.Type);
				p.Write(node.Elevation);
					
				// Writes one edge value for each direction from North up to, but not including,
				// Northeast; the read loop uses the same bounds and must stay in step with it.
				for (LevelDirection direction = LevelDirection.North; direction < LevelDirection.Northeast; ++direction) {
					p.Write((int)node.GetNodeEdgeValue(direction));
				}
				
				p.Write(node.ObjectTypes.Count);
				for (int i = 0; i < node.ObjectTypes.Count; i++) {
					p.Write((int)node.ObjectTypes[i]);				
				}
			}
		}

		p.Write(level.ChunkDB.Chunks.Count);
		foreach (LevelChunk chunk in level.ChunkDB.Chunks) {
			// The chunk type goes ahead of each chunk's own payload, so the reader can register a
			// chunk of the right type before handing it the stream.
			p.Write((int)chunk.ChunkType);
			chunk.Serialize(ref p);
		}

		p.Write(level.ChunkDB.AIAgents.Count);
		foreach (int agentIndex in level.ChunkDB.AIAgents.Keys) {
			p.Write((int)level.ChunkDB.AIAgents[agentIndex].agentType);
			p.Write((int)level.ChunkDB.AIAgents[agentIndex].pathMode);
			p.Write(agentIndex);
		}

		// Paths follow in the same key order as the agents above.
		foreach (int agentIndex in level.ChunkDB.AIAgents.Keys) {
			List<AIWaypoint> path = level.ChunkDB.GetAIAgentPath(agentIndex);
			p.Write(path.Count);

			foreach (AIWaypoint waypoint in path) {
				p.Write(waypoint.levelNode.Row);
				p.Write(waypoint.levelNode.Col);
				p.Write(waypoint.restTime);
			}
		}

		return p.ToArray();
	}

	public static Level DeserializeLevel (byte[] bytes)
	{
		LevelChunkDB chunkDB = new LevelChunkDB();

		BytePacker bp = new BytePacker(bytes);
		
		int seed = bp.ReadInt32();
		int rows = bp.ReadInt32();
		int cols = bp.ReadInt32();
		
		ElementalPower primaryPower = (ElementalPower)Enum.Parse(typeof(ElementalPower), bp.ReadString());
		ElementalPower secondaryPower = (ElementalPower)Enum.Parse(typeof(ElementalPower), bp.ReadString());
		
		LevelNode[,] nodes = new LevelNode[rows, cols];
		for (int row = 0; row < rows; row++) {
			for (int col = 0; col < cols; col++) {
				nodes[row, col] = new LevelNode(0, row, col);
				nodes[row, col].Type = (LevelNodeType)bp.ReadInt32();
				nodes[row, col].Elevation = bp.ReadInt32();
				
				for (LevelDirection direction = LevelDirection.North; direction < LevelDirection.Northeast; ++direction) {	
					nodes[row, col].SetNodeEdgeValue(direction, (LevelNodeEdgeValue)bp.ReadInt32());
				}
				
				int length = bp.ReadInt32();
				for (int i = 0; i < length; i++) {
					nodes[row, col].AddObjectType((LevelNodeObjectType)bp.ReadInt32(), chunkDB);
				}
			}
		}

		Debug.Log("Deserialized " + nodes.GetLength(0) * nodes.GetLength(1) + " tiles");

		// The Level is built before any chunk is read because each chunk's Deserialize receives it
		// by reference.
		Level level = new Level(seed, nodes, chunkDB, primaryPower, secondaryPower);

		int chunkCount = bp.ReadInt32 ();
		for (int i = 0; i < chunkCount; i++) {
			LevelChunk chunk = chunkDB.RegisterNewChunk(rows, cols, (LevelChunkType)bp.ReadInt32());
			chunk.Deserialize(ref bp, ref level);
		}

		Debug.Log ("Deserialized " + chunkCount + " chunks");

		int AIagentCount = bp.ReadInt32();
		// Keys are kept in read order so that the path blocks below, written in the same key
		// order, attach to the right agent.
		int[] agentIds = new int[AIagentCount];
		for (int i = 0; i < AIagentCount; i++) {
			// Read in the order written: type, path mode, key.
			AIAgentType agentType = (AIAgentType)bp.ReadInt32();
			AIPathMode pathMode = (AIPathMode)bp.ReadInt32();
			agentIds[i] = bp.ReadInt32();
			chunkDB.RegisterAIAgent(agentType, agentIds[i], pathMode);
		}

		for (int i = 0; i < AIagentCount; i++) {
			int waypointCount = bp.ReadInt32();
			for (int j = 0; j < waypointCount; j++) {
				// C# evaluates arguments left to right, so the row is read before the column and
				// both before the rest time, which matches the write order.
				chunkDB.RegisterAIPathWaypoint(agentIds[i], nodes[bp.ReadInt32(), bp.ReadInt32()], bp.ReadSingle(), nodes);
			}
		}

		return level;
	}
}
