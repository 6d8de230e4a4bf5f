/// <summary>
/// AIAgent compares states by their order, so the order is a rank. Idle is 0, the default of a
/// fresh agent that AIAgent.Update turns into Patrolling. A sighting, a noise or a beacon call only
/// raises an agent to a higher state; Alert and Combat sit above them, and Scared, Knockout and Dead
/// above those, so none of these raises pulls such an agent back.
/// </summary>
public enum AIAgentState
{
	Idle,
	Patrolling,
	SpottingPlayer,
	Suspicious,
	BeaconCall,
	Alert,
	Combat,
	Scared,
	Knockout,
	Dead
}
