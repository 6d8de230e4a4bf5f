/*
 * A spinning stud that is drawn to a nearby player on the same elevation. On pickup it hides,
 * plays its effect and posts a pickup sound whose pitch rises when pickups come quickly one after
 * another. It then notifies the StudsCounter, records the pickup time on GamePlayer, and destroys
 * itself once the effect has stopped.
 */
using UnityEngine;
using System.Collections;

public class Studs : Collectible 
{
	#region Inspector
	public ParticleSystem pickupFX;								// stud pickup FX
    public MeshRenderer studRenderer;

	public float attractionDistance = 1.8f;
	public float rotationSpeed = 42f;
	#endregion Inspector
	
	#region Private Members
	private bool isAttracted; // flag to check whether stud is already attracting or not
	/// <summary>
	/// Divisor that turns the accumulated pitch increase into a pitch offset; an increase of 11
	/// gives 1 + 11/22 = 1.5.
	/// </summary>
	private float studPitchFactor = 22f;

    #region Stud SFX Specific
    public float timeStudPickup;
    public float timeLastStudPickup;
    public float timeSinceLastPickup;
    /// <summary>
    /// A pickup within 0.8 s of the previous one raises the pitch, and any longer gap resets it.
    /// </summary>
    private float applyPitchTime = 0.8f;
    public float studPitchIncrease;
    #endregion Stud SFX Specific

    #region Optimization Members
    private StudsCounter studsCounter;
	#endregion Optimization Members
	#endregion Private Members
	
	#region Unity
	void Start(){
		rotationSpeed += Random.Range(-1f, 1f);
		// The counter lookup is cached here and repeated in DoPickup if it is still null at pickup
		// time.
		studsCounter = FindObjectOfType<StudsCounter>();
	}
	
	public void SetAttracted(){
		isAttracted = true;
	}
	
	void Update()
	{
		// index spin animation
		gameObject.transform.Rotate(Vector3.up, Time.deltaTime * rotationSpeed);

		// attraction check.
		if(GamePlayer.Instance.Player != null && Vector3.Distance(transform.position, GamePlayer.Instance.Player.Character.transform.position) < attractionDistance && isAttracted == false && levelNode.Elevation == GamePlayer.Instance.Player.Character.CurrentPositionNode.Elevation){
			isAttracted = true;
			StartAttract();
		}
	}
	#endregion Unity

	#region Message Handling
    protected override void OnPickup(Character character)
    {
        StartCoroutine(DoPickup());
    }

    IEnumerator DoPickup()
    {
		studRenderer.enabled = false;
		pickupFX.Play();
		
        // Stud FX
        timeStudPickup = Time.realtimeSinceStartup;
        // Real time is used, so the gap between pickups ignores time scaling.
        timeSinceLastPickup = GamePlayer.Instance.GetTimeSinceLastPickup(timeStudPickup);
        
        if (timeSinceLastPickup < applyPitchTime)
        {
            studPitchIncrease = GamePlayer.Instance.StudPitchIncrease();
        } else {
            studPitchIncrease = GamePlayer.Instance.StudPitchReset();
        }

        // The pitch is set before the pickup sound event is posted, so this pickup plays at the
        // new pitch.
        Fabric.EventManager.Instance.PostEvent("props/stud/pickup", Fabric.EventAction.SetPitch, 1.0f + (studPitchIncrease / studPitchFactor));
        Fabric.EventManager.Instance.PostEvent("props/stud/pickup");

        if (studsCounter == null)
        {
            studsCounter = FindObjectOfType<StudsCounter>();
        }
        studsCounter.Pickup();

		// Recorded after the gap is measured, so the next stud measures its own gap from this
		// pickup.
		GamePlayer.Instance.SetPickupTime();
		
		while(!pickupFX.isStopped)
		{
			yield return new WaitForSeconds(.1f);
		}
		
		Destroy(gameObject);
    }
    #endregion Message Handling
	
    #region Attract
    // !!!! Not called by Collectible !!!!
    public override void StartAttract(){
        StartCoroutine(DoAttract());
    }
    
    IEnumerator DoAttract(){
		float startTime = Time.time;
        float t = 0f;

        while(t <= 1f){
        	yield return null;
        	// With the default 1.2 s, t reaches 0.5 after 0.6 s. Each Lerp closes that fraction of
        	// the remaining distance, and the loop stops once the pickup effect is playing.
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
    #endregion Attract
}
