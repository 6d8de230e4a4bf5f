/// <summary>
/// The order follows the pattern lists of GameplayEngine.
/// </summary>
public enum GameplayPatternType
{
	Minefield,
	HeavyPatrol,
	LockAndKey,
	GuardedChokepoint,
	DistractionWithBushes,
	MiniStronghold,
	TimedGate,
	SimplePatrol,
	MediumPatrol,
	LongPatrol,
	DoublePatrol,
	RescueCole,
	RescueZane,
	RescueKai,
	RescueJay,
	Oroborous,
	ConstrictaiBoss,
	FangpyreBoss,
	HypnobraiBoss,
	VenomariBoss,
	FindTheHoloLog,
	SamuraiXCave,
	HousePattern
}
