using UnityEngine;
using System.Collections;

/// <summary>
/// Runs one spinjitzu move for the player's character: grows the effect, drifts and wobbles the
/// hero for SpinjitzuDuration seconds, then shrinks the effect and removes itself.
/// </summary>
public class Spinjitzu : MonoBehaviour {

	private GameObject spinjitzuGO;
	private float spinjitzuTiltAmount		= 15.0f;
	private Vector3 spinjitzuTiltAxis		= Vector3.up;

	// enable flags used to configure behaviours for new/old levels when needed
	private bool useInstability				= true;
	private bool useDrift					= true;
	private float instabilityFactor			= 1.0f;
	private float driftFactor				= 1.0f;
	private float driftSpeed				= 1.6f;

	/// <summary>
	/// Starts disabled so Unity calls no per-frame messages; all the work happens in the coroutine
	/// started below.
	/// </summary>
	void Awake() { 

		// we will disable this behaviour until player has fully completed the Spinjitzu animation
		// .. see DoSpinjitzu()
		enabled = false;

		// hide prompt icons in auto-play case
		var duelIcon = GamePlayer.Instance.Player.Character.GetComponentInChildren<SwordDuelIcon>();
		var tapIcon = GamePlayer.Instance.Player.Character.GetComponentInChildren<SwordTappingIcon>();
		duelIcon.Show(false);
		tapIcon.Show(false, false);

		StartCoroutine(DoSpinjitzu(GamePlayer.Instance.Player.Character));
	}

	/// <summary>
	/// Each wait loop also ends when the character dies, so a death mid-move still reaches the
	/// cleanup that destroys the effect and this component.
	/// </summary>
	private IEnumerator DoSpinjitzu(Character character) { 
		
		// if game time is modified, restore to normal
		if(Time.timeScale != 1.0f) { 
			GamePlayer.Instance.SetTimeScale(1.0f, 0.2f);
		} 
		
		// initial axis for tilting is straight up
		spinjitzuTiltAxis = Vector3.up;

		// wait for stricter condition so that we know that we are well and truly in spinjitzu state
		float startTime = Time.time;
		// Waits without a timeout: if the character never reaches spinjitzu, the coroutine stays
		// here and no effect is created.
		while(!character.IsInSpinjitzu()) { 
			yield return 0;
		}

		// create spinjitzu visual effect
		
		spinjitzuGO = (GameObject) Instantiate(Resources.Load(SpinjitzuPrefabName(character)));
		spinjitzuGO.transform.parent = this.gameObject.transform;
		spinjitzuGO.transform.localPosition = Vector3.zero;
		// Starts at zero scale so the grow-in loop below can lerp it up to full size.
		spinjitzuGO.transform.localScale = Vector3.zero;
		
		// animate spinjitzu effect into view
		startTime = Time.time;
		float duration = 0.625f;

		// ...play spinjitzu sound
		string spinjitzuAudioEvent = spinjitzuGO.GetComponent<SpinjitzuAudio>().SpinjitzuAudioEvent;
		AudioPlayer.PlaySound(spinjitzuAudioEvent, spinjitzuGO);

		// If the loop ends before t reaches 1, the effect keeps its last scale, for example 0.96
		// rather than 1.0.
		while(startTime + duration > Time.time && !character.IsDead()) {
			float t = (Time.time - startTime) / duration;
			spinjitzuGO.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
			yield return 0;
		}

		// hide character for a moment

		character.Visible(false);

		// Polled by name hash every frame; the hero stays hidden until the animator reaches the
		// spin state.
		while(character.CurrentStateNameHash() != StateHash.spintitzu && !character.IsDead()) { 
			yield return 0;
		}

		// start targets

		startTime = Time.time;

		// configure instability instigator step increments and ranges
		float hCurrent = 0.0f;
		float vCurrent = 0.0f;

		float hStep = -0.38f;
		float vStep = 0.45f;
	
		float rangeMin = 0.02f;
		float rangeMax = 0.16f;
		
		// Bounds are picked at random per axis: with factor 1, min lies in [-0.16, -0.02] and max
		// in [0.02, 0.16].
		float vMin = Random.Range(-rangeMax * instabilityFactor, -rangeMin * instabilityFactor);
		float vMax = Random.Range(rangeMin * instabilityFactor, rangeMax * instabilityFactor);
		
		float hMin = Random.Range(-rangeMax * instabilityFactor, -rangeMin * instabilityFactor);
		float hMax = Random.Range(rangeMin * instabilityFactor, rangeMax * instabilityFactor);

		// initial nudge direction for character drift
		float driftAngle = Random.Range(0.0f, 360.0f);
		// Degrees per second, scaled each frame by a random 0.5 to 4, so the drift turns at 30 to
		// 240 degrees per second.
		float driftAngleStep = 60.0f;

		// play spinjitzu for the required amount of time (taken from game profile)

		while (startTime + character.SpinjitzuDuration > Time.time && !character.IsDead()) {

			// if no clicked, ninja slides around a little during spinjitzu

			if(useDrift && !Input.GetMouseButton(0)) { 

				// Drift only happens while the left mouse button is up; holding it lets the player
				// steer instead.
				driftAngle += driftAngleStep * Time.deltaTime * Random.Range(0.5f, 4f);

				// change direction randomly?
				if(Random.value <= 0.02f) { 
					driftAngleStep = -driftAngleStep;
				}
				
				// wrap
				driftAngle %= 360.0f;

				// drift in random dir
				Quaternion rot = Quaternion.AngleAxis(driftAngle, Vector3.up);
				Vector3 driftDir = rot * Vector3.forward;
				// AngleAxis about up already gives a flat vector; zeroing y keeps the move on the
				// ground plane.
				driftDir.y = 0f;
				
				character.MoveTowards(driftDir, driftSpeed * driftFactor, float.MaxValue);
			}

			// always do this
			Vector3 tiltAxis = Vector3.Cross(Vector3.up, character.Velocity);
			// A zero velocity would make the cross product zero, and Slerp toward a zero axis
			// gives no usable tilt.
			if(character.Velocity.magnitude == 0f) { 
				tiltAxis = Vector3.up;
			}

			// interpolate to new tilt angle
			spinjitzuTiltAxis = Vector3.Slerp(spinjitzuTiltAxis, tiltAxis, 2.5f * Time.deltaTime);

			// rotate the tilt around it's relative axis (remember, it's rotated around this's position, not itself)
			spinjitzuGO.transform.rotation = Quaternion.AngleAxis(-spinjitzuTiltAmount, spinjitzuTiltAxis);

			// continue to handle orientation while spinning
			(character.Controller as PlayerController).HandlePicking();

			// handle virtual joystick input
			if(EditorStateMachine.Instance != null && !EditorStateMachine.Instance.useVirtualJoystickInput) {
				character.MoveStep();
			}

			// report spinjitzu progress
			character.SpinjitzuProgression = Mathf.Clamp01((Time.time - startTime) / character.SpinjitzuDuration);

			// instability config update
			if(useInstability) { 
			
				// Each axis swings between its min and max; on reaching one end it reverses and
				// picks a new random value for the other end, so the wobble never repeats exactly.
				hCurrent += hStep * Time.deltaTime;
				
				if(hStep > 0 && hCurrent >= hMax) {
					hStep = -hStep;
					hMin = Random.Range(-rangeMax * instabilityFactor, -rangeMin * instabilityFactor);
				}
				if(hStep < 0 && hCurrent <= hMin) {
					hStep = -hStep;
					hMax = Random.Range(rangeMin * instabilityFactor, rangeMax * instabilityFactor);
				}
				
				vCurrent += vStep * Time.deltaTime;
				
				if(vStep > 0 && vCurrent >= vMax) {
					vStep = -vStep;
					vMin = Random.Range(-rangeMax * instabilityFactor, -rangeMin * instabilityFactor);
				}
				if(vStep < 0 && vCurrent <= vMin) {
					vStep = -vStep;
					vMax = Random.Range(rangeMin * instabilityFactor, rangeMax * instabilityFactor);
				}
				
				// Horizontal offset only; y stays 0, and the height is snapped back to the node
				// elevation after the loop.
				character.positionOffset = new Vector3(hCurrent, 0, vCurrent);

			}

			yield return 0;
		}

		// reset instability offset and ensure y-offset is set to the ground
		character.positionOffset = Vector3.zero;
		// Snaps y to the current node's elevation so any drift in height is not kept once the spin
		// ends.
		character.transform.position = new Vector3(character.transform.position.x, character.CurrentPositionNode.Elevation, character.transform.position.z);

		// end spinning
		character.animator.SetTrigger(TriggerHash.stopSpinjitzu);

		// stop the spinjitzu loop sound event
		AudioPlayer.StopSound(spinjitzuAudioEvent, spinjitzuGO);

		// animate spinjitzu effect out of view
		startTime = Time.time;
		duration = 0.5f;

		// make character visible again

		character.Visible(true);

		// animate spinjitzu visual effect out of view
		while(startTime + duration > Time.time && !character.IsDead()) {
			float t = (Time.time - startTime) / duration;
			// Mirror of the grow-in: scales 1 down to 0 over 0.5 s, then the object is destroyed
			// regardless of final scale.
			spinjitzuGO.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t);
			yield return 0;
		}
		Destroy(spinjitzuGO);
		spinjitzuGO = null;

		// all done, clear flags

		character.SpinjitzuProgression = 0.0f;
		character.SpinjitzuInProgress = false;

		// bye, bye
		
		Destroy(this);
	}

	/// <summary>
	/// Builds the Resources path from the character's root plus a per-element suffix; unknown
	/// elements log an error and use the Fire prefab.
	/// </summary>
	private string SpinjitzuPrefabName(Character character) { 

		switch (character.elementalPower) {

			case ElementalPower.Earth:
			    return character.spinjitzuPrefabNameRoot + "Spinjitzu_Cole";

			case ElementalPower.Fire:
			    return character.spinjitzuPrefabNameRoot + "Spinjitzu_Kai";
				
			case ElementalPower.Ice:
			    return character.spinjitzuPrefabNameRoot + "Spinjitzu_Zane";
				
			case ElementalPower.Electricity:
			    return character.spinjitzuPrefabNameRoot + "Spinjitzu_Jay";
				
			case ElementalPower.Energy:
			    return character.spinjitzuPrefabNameRoot + "Spinjitzu_Lloyd";
				
			case ElementalPower.Water:
			    return character.spinjitzuPrefabNameRoot + "Spinjitzu_Nya";

			default:
			    Debug.LogError("Unknown elemental power in Spinjitzu!");
				return character.spinjitzuPrefabNameRoot + "Spinjitzu_Kai";
		}
	}
}
