/*
 * Sleeping behaviour that waits until the player is within wakeUpDist, then zooms the main
 * camera's InGameCam and switches the agent to Alert.
 */
using UnityEngine;
using System;
using TELRINIA.Towerfall.Steering;

using Random = UnityEngine.Random;

	
public class FriendlySleeping : AIBehaviour  {

	float wakeUpDist = 2;
	
	public override void Initialize(AIController controller) {
	
	}
	
	public override void Update(AIController controller) {
		float dist = Vector3.Distance(GamePlayer.Instance.Player.Character.transform.position, controller.agent.Character.transform.position);
		if (dist <= wakeUpDist) {
			InGameCam inGameCam = Camera.main.gameObject.GetComponent<InGameCam>();
		
			inGameCam.Zoom(6, 2, 1); 
			// For ZaneFriend, Alert maps to FriendlyFollowPlayer, which plays the wake-up
			// animation.
			controller.agent.SetState(AIAgentState.Alert);
		}
	}
}
