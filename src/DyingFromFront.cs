using UnityEngine;

/// <summary>
/// Same as DyingFromBehind: hides the character and spawns a breaking figure with physics on its
/// parts.
/// </summary>
public class DyingFromFront : StateMachineBehaviour {
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Hide the Minifigure mesh
		Character character = animator.transform.parent.GetComponent<Character>();
		
		if(character)
		{
			character.Visible(false);
		}
		
		// Spawn a Broken minifigure
		GameObject brokenMinifigPrefab = Resources.Load<GameObject>( character.isPlayer ? "Prefabs/Characters/Stnd_Nindroid_Death" : "Prefabs/Characters/Stnd_Nindroid_Death");
		
		// character is used unchecked from here on, so a missing Character throws despite the
		// check above.
		GameObject brokenMinifig = (GameObject)GameObject.Instantiate(brokenMinifigPrefab);
		brokenMinifig.transform.position = character.transform.position + Vector3.up * 0.1f;
		brokenMinifig.transform.rotation = character.transform.rotation;
		
		MenuCharacter brokenMinifigComponent = brokenMinifig.GetComponent<MenuCharacter>();
		
		CharacterBuilder.ConfigureMinifig(brokenMinifigComponent, character.NinjaID);
		
		// Add the rigidbodies to the broken parts of the Minifig for awesome effect
		
		if(brokenMinifigComponent.hairGameObject)
		{
			// Rigidbody plus enabled collider lets the part fall and rest on the ground.
			brokenMinifigComponent.hairGameObject.AddComponent<Rigidbody>();
			brokenMinifigComponent.hairGameObject.GetComponentInChildren<Collider>().enabled = true;
		}
		
		if(brokenMinifigComponent.helmetGameObject)
		{
			brokenMinifigComponent.helmetGameObject.AddComponent<Rigidbody>();
			brokenMinifigComponent.helmetGameObject.GetComponentInChildren<Collider>().enabled = true;
			
			// Remove particle system for powered helmets
			ParticleSystem[] particleSystems = brokenMinifigComponent.helmetGameObject.GetComponentsInChildren<ParticleSystem>();
			
			// Particle objects are destroyed so a powered helmet stops emitting while it falls.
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
