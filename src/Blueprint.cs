/*
 * A spinning blueprint pickup that slides toward the player once the player is within
 * attractionDistance on the same elevation. On pickup it hides its mesh and plays its effect.
 * After the effect stops, it destroys itself and adds one to the profile's blueprint count.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// <para>Pickup Blueprints</para>
/// </summary>
public class Blueprint : Collectible
{
	#region Inspector
	public ParticleSystem pickupFX;
	public MeshRenderer blueprintRenderer;

	public float attractionDistance = 1.8f;
	public float rotationSpeed = 42f;
	#endregion Inspector
	
	#region Member
	private bool isAttracted;
	#endregion Member
	
	#region Unity
	void Start(){
		// Jitters the spin by up to one degree per second, so the default speed lands between 41
		// and 43 and neighbouring blueprints don't turn in lockstep.
		rotationSpeed += Random.Range(-1f, 1f);
	}
	
	public void SetAttracted(){
		isAttracted = true;
	}
	
	void Update()
	{
		// index spin animation
		gameObject.transform.Rotate(Vector3.up, Time.deltaTime * rotationSpeed);

		// attraction check.
		if(GamePlayer.Instance.Player != null && Vector3.Distance(transform.position, GamePlayer.Instance.Player.Character.transform.position) < attractionDistance && !isAttracted && levelNode.Elevation == GamePlayer.Instance.Player.Character.CurrentPositionNode.Elevation){
			// The flag is set before attraction starts, so later frames, or an earlier
			// SetAttracted call, never start a second attraction.
			isAttracted = true;
			StartAttract();
		}
	}
	#endregion Unity

	#region Old crap
	protected override void OnPickup(Character character)
	{
		StartCoroutine(DoPickup());
	}

    IEnumerator DoPickup()
    {
		blueprintRenderer.enabled = false;
		pickupFX.Play();
		
		// The effect is polled every 0.1 s, and the blueprint is counted only after the effect has
		// finished.
		while(!pickupFX.isStopped)
		{
			yield return new WaitForSeconds(.1f);
		}
		
		Destroy(gameObject);
		// Destroy takes effect at the end of the frame, so the count and analytics lines still
		// run.
		GameController.Instance.PlayerProfile.BlueprintCount++;
		AnalyticsEvents.LogBlueprintCollected();
    }
	
	

    // !!!! Not called by Collectible !!!!
    public override void StartAttract(){
        StartCoroutine(DoAttract());
    }
    
    IEnumerator DoAttract(){
		float startTime = Time.time;
        float t = 0f;

        while(t <= 1f){
        	yield return null;
        	// t is elapsed time over attractionDuration; with 1.2 s, t is 0.5 after 0.6 s, and
        	// each Lerp closes that fraction of the remaining gap. The loop ends once the pickup
        	// effect is playing.
        	t = (Time.time - startTime) / attractionDuration;
        	if(t > 1f){
        		t = 1f;
        	}
        	transform.position = Vector3.Lerp(transform.position, GamePlayer.Instance.Player.Character.transform.position, t);
        	if(pickupFX.isPlaying){
        		break;
        	}
        }
    }
    #endregion Old Crap
}
