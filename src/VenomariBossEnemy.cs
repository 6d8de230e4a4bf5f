/*
 * AI agent for the Venomari boss. Start builds its minifig from the Venomari General enemy entry
 * and attaches a snake body instance to it. OnStateChange gives each handled state a new behaviour
 * object, so behaviour fields start fresh on every state change.
 */
using UnityEngine;

public class VenomariBossEnemy : AIAgent {
	#region constants
	#endregion
	
	#region editor fields
	public GameObject snakeBodyPrefab;
	#endregion
	
	#region private-fields
	public GameObject snakeBody;
	#endregion

	#region unity-methods
	#endregion
	
	#region methods
	private void Start() {
		CharacterBuilder.ConfigureMinifig(controller.agent.Character, CharacterBuilder.enemies[MinifigType.Venomari][MinifigClass.General], true);
		
		snakeBody = Instantiate(snakeBodyPrefab) as GameObject;
		// worldPositionStays false keeps the prefab's local offsets relative to the character.
		snakeBody.transform.SetParent(controller.agent.Character.transform, false);

		// Refreshes the renderer set so the added snake body is included.
		controller.agent.Character.RefreshMeshRenderers();
	}
	#endregion

	#region interface-implementations - AgentAI
	public override void OnStateChange() {
		// States not listed here, such as Idle, leave the current behaviour in place.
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
		return AIAgentType.VenomariBossEnemy;
	}
	#endregion
}
