/// <summary>
/// Stored as an int in saved levels (LevelSerializer). Patterns register guards with PingPong, and
/// FollowPath walks BackAndForth paths to the end and back, so BackAndForth is the same mode.
/// </summary>
public enum AIPathMode
{
	PingPong,
	Cycle,
	BackAndForth = PingPong
}
