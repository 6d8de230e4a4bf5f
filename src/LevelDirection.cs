/// <summary>
/// North=0, South=1, East=2 and West=3 index the four edge slots of a LevelNode, and loops run from
/// North to West. Northeast follows West, since LevelSerializer stops its edge loop there.
/// </summary>
public enum LevelDirection
{
	North,
	South,
	East,
	West,
	Northeast
}
