/*
 * Warrior enemy agent with no setup of its own, mapping AI states to the same behaviours as the
 * Venomari boss.
 */
using UnityEngine;

public class WarriorEnemy : AIAgent {
	#region constants
	#endregion
	
	#region editor fields
	#endregion
	
	#region private-fields
	#endregion

	#region unity-methods
	#endregion
	
	#region methods
	#endregion

	#region interface-implementations - AgentAI
	public override void OnStateChange() {
		// A new behaviour is created on every change. States without a case, such as Idle, keep
		// the previous behaviour.
		switch (State) {
		case AIAgentState.Patrolling: controller.SetBehaviour(new FollowPath()); break;
		case AIAgentState.SpottingPlayer: controller.SetBehaviour(new SoftSpottingPlayer()); break;
		case AIAgentState.Suspicious: controller.SetBehaviour(new SearchForPlayer()); break;
		case AIAgentState.Alert: controller.SetBehaviour(new HuntPlayer()); break;
		case AIAgentState.Combat: controller.SetBehaviour(new CombatPlayer()); break;
		case AIAgentState.BeaconCall: controller.SetBehaviour(new BeaconCall()); break;
		case AIAgentState.Scared: controller.SetBehaviour(new FleePlayer()); break;
		case AIAgentState.Dead: controller.SetBehaviour(new DeadState()); break;			
		}
	}

	public override AIAgentType GetAgentType() {
		return AIAgentType.WarriorEnemy;
	}
	#endregion
}
