using System;

/// <summary>
/// A cell of the level grid, row first. A value type: copies are independent, and points with the
/// same row and column are equal (lists of used points are searched with Contains).
/// </summary>
[Serializable]
public struct LevelPoint : IEquatable<LevelPoint>
{
	public int row;
	public int col;

	public LevelPoint(int row, int col)
	{
		this.row = row;
		this.col = col;
	}

	public LevelPoint(LevelPoint other)
	{
		row = other.row;
		col = other.col;
	}

	public static LevelPoint operator -(LevelPoint a, LevelPoint b)
	{
		return new LevelPoint(a.row - b.row, a.col - b.col);
	}

	public bool Equals(LevelPoint other)
	{
		return row == other.row && col == other.col;
	}

	public override bool Equals(object obj)
	{
		return obj is LevelPoint && Equals((LevelPoint)obj);
	}

	public override int GetHashCode()
	{
		return (row * 397) ^ col;
	}
}
