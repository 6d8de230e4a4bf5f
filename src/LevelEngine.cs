using System;

/// <summary>
/// The level generator core: builds a Level's node grid and chunks from a theme, a style and a
/// seed, and answers reachability questions on it. Its logic is the subject of issue #4.
/// </summary>
public class LevelEngine
{
	public LevelChunkDB ChunkDB
	{
		get { throw new NotSupportedException("LevelEngine: issue #4"); }
	}

	/// <summary>
	/// Indexed [row, col].
	/// </summary>
	public LevelNode[,] Nodes
	{
		get { throw new NotSupportedException("LevelEngine: issue #4"); }
	}

	public PathFinding PathFinding
	{
		get { throw new NotSupportedException("LevelEngine: issue #4"); }
	}

	public Level GenerateLevel(LevelThemeCollection themeCollection, LevelTheme theme, LevelStyle style, int seed, ElementalPower primaryPower, ElementalPower secondaryPower)
	{
		throw new NotSupportedException("LevelEngine: issue #4");
	}

	public bool DoesPathExist(LevelPoint from, LevelPoint to, bool includeDoors)
	{
		throw new NotSupportedException("LevelEngine: issue #4");
	}
}
