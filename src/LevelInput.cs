/*
 * Plain parameter containers for level generation: LevelInput holds the seed, grid size, start and
 * end points, elevation ranges and a list of chunk descriptions, and each LevelChunkInput subclass
 * reports its kind through ChunkType next to its own size settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelInput {

	public int seed;

	public int rows;
	public int cols;

	public LevelPoint startPoint;
	public LevelPoint endPoint;

	public int minElevation = 0;
	public int maxElevation = 0;

	public int minElevationHills = 0;
	public int maxElevationHills = 0;

	public int minElevationPlateauRows = 0;
	public int maxElevationPlateauRows = 0;

	public int minElevationPlateuaCols = 0;
	public int maxElevationPlateuaCols = 0;

	/// <summary>
	/// Starts as an empty list rather than null, so chunks can be added straight after
	/// construction.
	/// </summary>
	public List<LevelChunkInput> chunks = new List<LevelChunkInput>();
}

public abstract class LevelChunkInput {
	/// <summary>
	/// Each subclass returns a fixed LevelChunkType constant, so the kind can be read without type
	/// checks.
	/// </summary>
	public abstract LevelChunkType ChunkType { get;}
}

public class MainPathInput : LevelChunkInput {

	public override LevelChunkType ChunkType {
		get {return LevelChunkType.MainPath;}
	}

	public int minWidth;
	public int maxWidth;
	public float segmentLength;
	public float varianceFactor;
}

public class SideQuestInput : LevelChunkInput {

	public override LevelChunkType ChunkType {
		get {return LevelChunkType.SideQuest;}
	}
	
	public int minWidth;
	public int maxWidth;
	public float segmentLength;
	public float varianceFactor;
}

public class RectangleRoomInput : LevelChunkInput {

	public override LevelChunkType ChunkType {
		get {return LevelChunkType.RectangleRoom;}
	}

	public LevelPoint extent;
	public int elevationVariance;
}

public class EllipseRoomInput : LevelChunkInput {

	public override LevelChunkType ChunkType {
		get {return LevelChunkType.EllipseRoom;}
	}

	public LevelPoint extent;
	public int elevationVariance;

}
