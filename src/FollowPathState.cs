/// <summary>
/// Path-following states; Idle is 0 and so the default value.
/// </summary>
public enum FollowPathState
{
	Idle,
	SeekingTarget,
	Resting,
	StandingAtTheOnlyWaypoint
}
