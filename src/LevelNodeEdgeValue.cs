/// <summary>
/// Stored as an int in saved levels (LevelSerializer), so members keep their place. Empty is 0, the
/// value of a fresh edge, and None is another name for it. Ladder, DoubleLadder, DownDrain and Tree
/// climb 1, 2, 3 and 4 levels. The order is the one LevelVisualizer builds the edges in.
/// </summary>
public enum LevelNodeEdgeValue
{
	Empty,
	Ladder,
	DoubleLadder,
	Wall,
	WallWithHidingSpot,
	DownDrain,
	Tree,
	EnemyDoor,
	KeyDoor,
	TriggeredDoor,
	ElementalDoor_earth,
	ElementalDoor_electricity,
	ElementalDoor_energy,
	ElementalDoor_fire,
	ElementalDoor_ice,
	ElementalDoor_water,
	AltWall,
	AltKeyDoor,
	None = Empty
}
