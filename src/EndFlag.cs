/*
 * Ends the level when a character reaches it; the dark-crystal variant must first be broken with a
 * swing meter. A dark crystal starts a hum on its parent and creates a SwingMeter at
 * initialization. Entering hides the exit button and shows the meter. A successful swing explodes
 * the crystal and ends the level, while a miss plays a parry effect and clears HasTriggered. Once
 * exploded, the crystal behaves like a plain flag.
 */
using UnityEngine;

/// <summary>
/// Trigger for end scene, teleports to other scene
/// </summary>
public class EndFlag : InteractableObject {

	public bool isDarkCrystal;
	public ParticleSystem lightParticles;
	private SwingMeter swingMeter;
	private bool hasExploded = false;
	[SerializeField] private ParticleSystem parryParticleSystem;

	[SerializeField]
	[Header("Audio")]
	private string explosionAudioEvent = "props/dark/crystal/explode";
	[SerializeField]
	private string humLoopAudioEvent = "props/crystal/hum";

	public override int PickingPriority()
	{
		// With smaller values ranking higher, as the door values show, this ranks above doors and
		// door triggers.
		return 1;
	}

	protected override void OnInitialize ()
	{
		if (isDarkCrystal) {
			// Volume and pitch are posted before the loop starts, all on the parent object.
			Fabric.EventManager.Instance.PostEvent(humLoopAudioEvent, Fabric.EventAction.SetVolume, 1f, gameObject.transform.parent.gameObject);
			Fabric.EventManager.Instance.PostEvent(humLoopAudioEvent, Fabric.EventAction.SetPitch, 0.8f, gameObject.transform.parent.gameObject);
			AudioPlayer.PlaySound(humLoopAudioEvent, gameObject.transform.parent.gameObject);

			// The meter's click and success-start events drive the explosion and the camera
			// effects.
			swingMeter = ((GameObject)Instantiate(Resources.Load("Prefabs/GUI/SwingMeter"))).GetComponent<SwingMeter>();
			swingMeter.gameObject.transform.parent = transform;
			swingMeter.OnClick += SwingMeterClick;
			swingMeter.OnSuccessHitStart += SwingMeterSuccessHitStart;
		}
	}

	protected override void OnEnter (Character character)
	{
		if (isDarkCrystal && !hasExploded) {

			(GameController.Instance.currentState as GameControllerStatePlaying).InGameGUIController.buttonExit.gameObject.SetActive(false);
			swingMeter.Show(true);

		} else {
			// Plain flags, and exploded crystals, hand the level end to the entering character.
			character.OnCharacterReachEndFlag();
		}
	}

	protected override void OnExit (Character character)
	{
		
	}

	public override void OnPicked (Character character, bool tapDown)
	{
		// Tapping the crystal while standing in its zone reopens the meter; otherwise the
		// character walks to it.
		if (isDarkCrystal && playerIsInTriggerZone && !hasExploded) {
			swingMeter.Show(true);
		} else {
			character.Controller.WalkTo (levelNode);
		}
	}

	public void SwingMeterClick(bool success, float amount) {
		if (success) {
			HasTriggered = true;
			hasExploded = true;
			Explode();
		} else {

			parryParticleSystem.Play();
			AudioPlayer.PlaySound("player/sword/parry", gameObject);
			// Clearing HasTriggered on a miss allows another attempt.
			HasTriggered = false;
		}
	}

	public void SwingMeterSuccessHitStart(){
		InGameCam inGameCam = Camera.main.gameObject.GetComponent<InGameCam>();
		inGameCam.Zoom(8, 2, 1);
		inGameCam.Shake(.16f, 2f);
	}
	
	private void Explode() {
		Camera.main.gameObject.GetComponent<InGameCam>().Shake(0.2f, 0.5f);

		AudioPlayer.PlaySoundDebug(explosionAudioEvent, Fabric.FabricManager.Instance.gameObject);
		
		ExplodingObject explodingObject = gameObject.GetComponentInParent<ExplodingObject>();
		if (explodingObject != null) {
			MeshRenderer[] meshes = explodingObject.explodingObjectRoot.GetComponentsInChildren<MeshRenderer>();
			foreach (MeshRenderer mr in meshes) {

				Rigidbody rb = mr.gameObject.AddComponent<Rigidbody>();
				MeshCollider mCol = mr.gameObject.AddComponent<MeshCollider>();
				// Unity needs convex mesh colliders on non-kinematic rigidbodies, so each fragment
				// gets both to fall freely.
				mCol.convex = true;
			} 
			
			explodingObject.explodingObjectRoot.AddComponent<CollapseEFX>();
			ParticleSystem[] allParticles = transform.parent.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem p in allParticles) {
				// The light particles stop while every other particle system under the parent
				// plays.
				if (p != lightParticles)
					p.Play();
				else
					p.Stop();
			}
		}
		
		// Ends the level for the player's character even when no ExplodingObject is found.
		GamePlayer.Instance.Player.Character.OnCharacterReachEndFlag();
	}

}
