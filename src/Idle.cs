/*
 * Animator state behaviour for idle: on entry it calls EquipWeapon(false) and zeroes the speed
 * parameter; each update forwards an idle player's picking and, once per entry, triggers hiding in
 * the bushes on the player's node.
 */
using UnityEngine;

public class Idle : StateMachineBehaviour {
	
	Character character;
	bool hideInitiated = false;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		character = animator.transform.parent.GetComponent<Character>();

		character.EquipWeapon(false);
		
		hideInitiated = false;
		
		// Reset the speed
		animator.SetFloat(VarHash.movementSpeed, 0.0f);
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(character.isPlayer && character.IsIdle())
		{
			// A null controller is logged only while the character is alive.
			if(character.Controller != null)
				(character.Controller as PlayerController).HandlePicking();
			else if(!character.IsDead())
				Debug.LogWarning("Character.Controller is null: ", character.gameObject);
		}
		
		if(character.isPlayer && !animator.IsInTransition(layerIndex) && character.CurrentPositionNode.ObjectTypes.Contains(LevelNodeObjectType.Bush) && !hideInitiated )
		{
			foreach(GameObject obj in character.CurrentPositionNode.Objects)
			{
				Bush bush = obj.GetComponentInChildren<Bush>();
				
				if(bush!=null)
				{
					// The loop does not stop here, so every bush on the node is picked in this
					// pass; the flag only keeps later updates from picking again.
					hideInitiated = true;
					bush.OnPicked(character, true);
				}
			}
		}
	}
}
