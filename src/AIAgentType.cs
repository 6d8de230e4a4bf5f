/// <summary>
/// Stored as an int in saved levels (LevelSerializer), so members keep their place. The order is
/// the one the same agents have in LevelNodeObjectType.
/// </summary>
public enum AIAgentType
{
	ScoutEnemy,
	GruntEnemy,
	WarriorEnemy,
	SnakeBossEnemy,
	ColeFriend,
	ZaneFriend,
	KaiFriend,
	JayFriend,
	FangpyreBossEnemy,
	VenomariBossEnemy,
	HypnobraiBossEnemy,
	ConstrictaiBossEnemy
}
