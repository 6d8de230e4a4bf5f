/// <summary>
/// Stored as an int in saved levels (LevelSerializer), so members keep their place.
/// </summary>
public enum LevelChunkType
{
	MainPath,
	SideQuest,
	RectangleRoom,
	EllipseRoom,
	EndLevelArea,
	House
}
