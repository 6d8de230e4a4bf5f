using UnityEngine;

/// <summary>
/// On entering the state, hides the character and spawns a separate figure whose parts fall apart
/// under physics.
/// </summary>
public class DyingFromBehind : StateMachineBehaviour {
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Hide the Minifigure mesh
		Character character = animator.transform.parent.GetComponent<Character>();
		
		// Unity's overloaded bool test also treats a destroyed component as absent.
		if(character)
		{
			character.Visible(false);
		}
		
		// Spawn a Broken minifigure
		GameObject brokenMinifigPrefab = Resources.Load<GameObject>( character.isPlayer ? "Prefabs/Characters/Stnd_Nindroid_Death" : "Prefabs/Characters/Stnd_Nindroid_Death");
		
		// Everything below reads character without a null check, so a missing Character still
		// throws here.
		GameObject brokenMinifig = (GameObject)GameObject.Instantiate(brokenMinifigPrefab);
		// Spawning 0.1 units above the character keeps the parts from starting inside the ground.
		brokenMinifig.transform.position = character.transform.position + Vector3.up * 0.1f;
		brokenMinifig.transform.rotation = character.transform.rotation;
		
		MenuCharacter brokenMinifigComponent = brokenMinifig.GetComponent<MenuCharacter>();
		
		// The spawned figure is dressed with the same NinjaID so the broken parts match the hidden
		// character.
		CharacterBuilder.ConfigureMinifig(brokenMinifigComponent, character.NinjaID);
		
		// Add the rigidbodies to the broken parts of the Minifig for awesome effect
		
		if(brokenMinifigComponent.hairGameObject)
		{
			// Each part needs both a Rigidbody and an enabled collider, or it falls through the
			// floor.
			brokenMinifigComponent.hairGameObject.AddComponent<Rigidbody>();
			brokenMinifigComponent.hairGameObject.GetComponentInChildren<Collider>().enabled = true;
		}
		
		if(brokenMinifigComponent.helmetGameObject)
		{
			brokenMinifigComponent.helmetGameObject.AddComponent<Rigidbody>();
			brokenMinifigComponent.helmetGameObject.GetComponentInChildren<Collider>().enabled = true;
			
			// Remove particle system for powered helmets
			ParticleSystem[] particleSystems = brokenMinifigComponent.helmetGameObject.GetComponentsInChildren<ParticleSystem>();
			
			// Destroying whole particle objects, not just stopping them, leaves nothing emitting
			// on the falling helmet.
			for(int i = 0; i < particleSystems.Length; i++)
				Destroy(particleSystems[i].gameObject);
		}
		
		if(brokenMinifigComponent.weaponGameObject)
		{
			brokenMinifigComponent.weaponGameObject.AddComponent<Rigidbody>();
			brokenMinifigComponent.weaponGameObject.GetComponentInChildren<Collider>().enabled = true;
		}
	}
}
