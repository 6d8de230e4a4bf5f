/// <summary>
/// Level completion conditions; ReachEndFlag is 0 and so the default.
/// </summary>
public enum LevelCompletionCondition
{
	ReachEndFlag,
	KillBoss,
	RescueFriend,
	CollectItem
}
