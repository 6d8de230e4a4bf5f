using UnityEngine;
using System.Collections;

/// <summary>
/// Chase helicopter: once visible it flies in, slows to match the chase speed, waits, fires while
/// hovering, then turns back and leaves the screen.
/// </summary>
public class EnemyCopter : TraversalEnemy {
	public enum CopterState
	{
		Enter,
		Brake,
		AttackDelay,
		BeginFiring,
		Hover,
		BeginExit,
		Exiting,
		Finished
	}
	
	public CopterState copterState;

	// Internal velocity track by this class.
	public Vector3 velocity;


	// Editor tweaks, sound settings
	[SerializeField]
	private string shootAudioEvent = "npc/traversal/enemy/shoots/light";
	[SerializeField]
	private string missileTrailAudioEvent = "npc/traversal/missile/trail";
	
	/// <summary>
	/// Write-only setter so the coroutine can step through states while copterState stays readable
	/// from outside.
	/// </summary>
	public CopterState _CopterState
	{
		set {copterState = value;}
	}
	
	public override void Start () {
		base.Start();
	}
	
	public override void Update () {
		base.Update();
	}
	
	// manage state logic for when this vehicle turns visible. This method gets
	// called after the vehicle state has changed.
	public override void OnStateChange()
	{
		base.OnStateChange();
		switch(state)
		{
		case TraversalEnemyState.Visible:
			StartCoroutine(AttackPlayer());
			break;
		}
	}

	/// <summary>
	/// Runs once per Visible state change; each loop also quits early when the player's car is
	/// gone.
	/// </summary>
	IEnumerator AttackPlayer()
	{
		TraversalController controller = TraversalController.Instance;

		int playerVehicleID = GameController.Instance.PlayerProfile.VehicleID;
		// A profile with no vehicle uses definition 3 for the acceleration.
		if( playerVehicleID == -1 )
		{
			playerVehicleID = 3;
		}
		VehicleDefinition def = VehicleDefinition.vehicleDefinitions[playerVehicleID];
 
		velocity = Vector3.zero;
		float startTime = 0f;

		float hoverDuration = Random.Range( controller.enemyHoverTimeMin, controller.enemyHoverTimeMax );

		// Reaching top speed in 0.5 s; with speed 20 this gives 40 units/s².
		float enemyAcceleration = def.speed[0] / 0.5f; // player gets to full speed in 0.4f, add some time.
		float targetSpeed = controller.vehicleBaseSpeed;
		// From v² = 2ad: speed 20 and acceleration 40 give a braking distance of 5.
		float brakingDistance = (targetSpeed * targetSpeed) / ( 2f * enemyAcceleration );

		// Measured against the camera, so "close" is relative to the moving view and not to the
		// world.
		float startingPosition = this.transform.position.x - controller.traversalCamera.transform.position.x;

		// Enter state, fly until close
		_CopterState = CopterState.Enter;
		// Stays in Enter until it has moved braking distance plus a random 20 to 60 units toward
		// the camera.
		while( this.transform.position.x - controller.traversalCamera.transform.position.x >
			startingPosition - brakingDistance - UnityEngine.Random.Range(20,60) && controller.car != null )
		{
			yield return null;
		}

		_CopterState = CopterState.Brake;
		// Slightly below the chase speed, by up to enemyHoverSpeed, so the copter drifts back
		// during the hover.
		Vector3 targetVelocity = controller.vehicleBaseDirection * (targetSpeed - Random.Range(0f, controller.enemyHoverSpeed));
		// Velocity starts at zero and only grows, so comparing squared magnitudes shows when the
		// target speed is reached.
		while( velocity.sqrMagnitude < targetVelocity.sqrMagnitude && controller.car != null )
		{
			velocity = Vector3.MoveTowards( velocity, targetVelocity, enemyAcceleration * Time.deltaTime );
			this.transform.position += velocity * Time.deltaTime;
			yield return null;
		}

		_CopterState = CopterState.AttackDelay;
		startTime = Time.timeSinceLevelLoad;
		float enemyAttackDelay = Random.Range( controller.enemyAttackDelayMin, controller.enemyAttackDelayMax );
		while ( Time.timeSinceLevelLoad - startTime < enemyAttackDelay && controller.car != null )
		{
			this.transform.position += velocity * Time.deltaTime;
			yield return null;
		}

		_CopterState = CopterState.BeginFiring;

		// Firing runs beside the hover and exit phases and stops on its own once the copter is off
		// screen.
		StartCoroutine( BeginFiring( this.gameObject) );
		
		_CopterState = CopterState.Hover;
		startTime = Time.timeSinceLevelLoad;
		while ( Time.timeSinceLevelLoad - startTime < hoverDuration && controller.car != null )
		{
			this.transform.position += velocity * Time.deltaTime;
			yield return null;
		}

		// exit the plane while firing and let the co routine end based on is visible.
		_CopterState = CopterState.BeginExit;
		// Reverses along the chase direction at base speed so the copter falls behind and leaves.
		targetVelocity = controller.vehicleBaseSpeed * -controller.vehicleBaseDirection;
		// MoveTowards ends exactly on the target, so the squared magnitudes become equal and the
		// loop ends.
		while( Mathf.Abs(velocity.sqrMagnitude - targetVelocity.sqrMagnitude) > 0f )
		{
			velocity = Vector3.MoveTowards( velocity, targetVelocity, enemyAcceleration * Time.deltaTime );
			this.transform.position += velocity * Time.deltaTime;
			yield return null;
		}
		
		_CopterState = CopterState.Exiting;
		while(IsVisible())
		{
			this.transform.position += velocity * Time.deltaTime;
			yield return null;
		}

		_CopterState = CopterState.Finished;
	}

	// internal helper code to fire by the enemy states.
	IEnumerator BeginFiring ( GameObject go )
	{
		// Waits until the copter is on screen before it fires.
		while(IsVisible() == false)
		{
			yield return null;
		}
		
		TraversalController controller = TraversalController.Instance;
		Vehicle vehicle = go.GetComponent<Vehicle>();

		while(controller.car != null && IsVisible())
		{ 		
			// get a distance. calculate height distance between car y and plane gameobject y
			float heightDif = (gameObject.transform.position.y - controller.car.transform.position.y);
			
			Vector3 carOffset = Vector3.zero;

			// get a vector to the car.
			Vector3 delta = ( ( controller.car.transform.position + carOffset ) - go.transform.position );
			
			// add a possibility for the enemies to commit miss fire.
			var val = Random.value;
			// With a misfire chance of 0.2, a random value above 0.9 turns the shot by +angle,
			// above 0.8 by −angle, and otherwise it is not turned.
			delta = Quaternion.Euler( 0f, 0f, val > 1f - ( controller.enemyMissileMisfireChance / 2f ) ? controller.enemyMissileMisfireAngle : val > 1f - controller.enemyMissileMisfireChance ? - controller.enemyMissileMisfireAngle : 0f ) * delta;
			
			// only fire forward missiles
			if( delta.x < carOffset.x )
			{
				// Fires only when the car lies in the negative x direction from the copter.
				GameObject missile = Instantiate(controller.missile, vehicle.missileSpawnPoint, Quaternion.LookRotation(delta, Vector3.up)) as GameObject;
				missile.SetActive(true);
				TraversalMissile traversalMissile = missile.GetComponent<TraversalMissile>();

				// The missile inherits the copter's velocity so it leaves moving with the copter.
				traversalMissile.baseVelocity = velocity;

				traversalMissile.owner = vehicle;	
				traversalMissile.speed = controller.enemyMissileSpeed;
				traversalMissile.acceleration = 100f;
				traversalMissile.delay = controller.enemyMissileDelay;
				
                AudioPlayer.PlaySound(shootAudioEvent, go);
                AudioPlayer.PlaySound(missileTrailAudioEvent, missile);

                // trigger enemies missile emmitor
                for(int i = 0; i < vehicle.muzzleFlashEmitters.Length; i++)
                {
                    // One muzzle flash is spawned under each emitter, only when a flash prefab is
                    // set.
                    if(vehicle.muzzleFlashParticleSystem)
                    {
                        GameObject particles = (GameObject)Instantiate(vehicle.muzzleFlashParticleSystem);
                        particles.transform.SetParent(vehicle.muzzleFlashEmitters[i], false);
                        particles.transform.localPosition = Vector3.zero;
                    }
                }

				// wait a random time before the next shot.
				yield return new WaitForSeconds( Random.Range(1f,2f) );
			} else {
				// check again next frame
				yield return null;
			}
		}
	}
}
