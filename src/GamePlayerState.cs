/// <summary>
/// Player states Idle, Exploring and Combat; Idle is 0, the default.
/// </summary>
public enum GamePlayerState
{
	Idle,
	Exploring,
	Combat
}
