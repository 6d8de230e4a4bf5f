using UnityEngine;

/// <summary>
/// Animator state that throws a copy of the held weapon as a projectile at the current enemy and
/// spends one shot.
/// </summary>
public class RangedSneakAttack : StateMachineBehaviour
{

	private Character character;
	private Character enemy;

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		character = animator.transform.parent.GetComponent<Character>();
		enemy = character.Controller.CurrentEnemy;
	   
		// The projectile is a clone of the equipped weapon, so it looks like the held weapon but
		// half its scale.
		GameObject shuriken = Object.Instantiate( character.GetWeapon().gameObject ) as GameObject;
		shuriken.gameObject.name = "ShurikenProjectile";
		shuriken.transform.position = character.GetWeapon().gameObject.transform.position;
		shuriken.transform.rotation = character.transform.rotation;
		shuriken.transform.localScale = shuriken.transform.localScale * 0.5f;
		ShurikenProjectile obj = shuriken.AddComponent<ShurikenProjectile>();
		obj.projectileGO = shuriken;
		obj.speed = 10;
		// Aims 0.75 units above the enemy's origin rather than at its feet.
		obj.target = enemy.transform.position + new Vector3(0,0.75f,0);
		character.GetWeapon().ProjectileShots--;

		// With no shots left the player switches back to the katana.
		if (character.GetWeapon().ProjectileShots <= 0)
		{
			((character.Controller as PlayerController) as PlayerController).ChangeWeapon(WeaponType.Katana);
			character.EquipWeapon(false);
		}
	}

	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
	

	// OnStateUpdate is called before OnStateUpdate is called on any state inside this state machine
	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
}
