/*
 * On entry hides the character, calls the controller's Die and clears the emoticon; no per-tick
 * work.
 */
using UnityEngine;
using TELRINIA.Towerfall.Steering;

public class DeadState : AIBehaviour {

	public override void Initialize(AIController controller) {

		controller.Character.Visible(false);
		
		controller.Die();
		controller.agent.EmoticonGUI.SetEmoticon(EmoticonGUIType.None);
	}
}
