/*
 * Friendly Zane agent. It builds Zane's minifig on Start and maps Idle and Patrolling to sleeping
 * and every other listed state to following the player. Beacon calls are ignored, and player
 * spotting falls through to the base agent.
 */
using UnityEngine;

public class ZaneFriend : AIAgent {
	#region constants
	#endregion
	
	#region editor fields
	#endregion
	
	#region private-fields
	#endregion

	#region unity-methods
	#endregion
	
	#region methods
	private void Start() {
		CharacterBuilder.ConfigureMinifig(controller.agent.Character, Team.GetID(MinifigType.Zane, 0) , true);
	}
	#endregion

	#region interface-implementations - AgentAI
	public override void OnStateChange() {
		switch (State) {
		case AIAgentState.Idle: controller.SetBehaviour(new FriendlySleeping()); break;
		// Patrolling sleeps too, so the friend stays put until the player comes close.
		case AIAgentState.Patrolling: controller.SetBehaviour(new FriendlySleeping()); break;
		case AIAgentState.SpottingPlayer: controller.SetBehaviour(new FriendlyFollowPlayer()); break;
		case AIAgentState.Suspicious: controller.SetBehaviour(new FriendlyFollowPlayer()); break;
		case AIAgentState.Alert: controller.SetBehaviour(new FriendlyFollowPlayer()); break;
		case AIAgentState.Combat: controller.SetBehaviour(new FriendlyFollowPlayer()); break;
		case AIAgentState.BeaconCall: controller.SetBehaviour(new FriendlyFollowPlayer()); break;
		case AIAgentState.Scared: controller.SetBehaviour(new FriendlyFollowPlayer()); break;
		// Dead also maps to following, so this agent never enters a death behaviour here.
		case AIAgentState.Dead: controller.SetBehaviour(new FriendlyFollowPlayer()); break;
		}
	}

	public override AIAgentType GetAgentType() {
		return AIAgentType.ZaneFriend;
	}
	
	/// <summary>
	/// Empty override, so this agent does not react to beacon calls.
	/// </summary>
	public override void OnAIBeaconCall() {
	}
	
	public override void OnPlayerSpotted(LevelNode location, bool visible) {
		base.OnPlayerSpotted(location, visible);
	}
	#endregion
}
