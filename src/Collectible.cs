using UnityEngine;
using System.Collections;

/// <summary>
/// Base for every pickup: it reports the pickup to the objective controller and leaves the pickup's
/// own effect to OnPickup.
/// </summary>
public abstract class Collectible : MonoBehaviour {
	#region Delegates
    public delegate void OnPickupDelegate(Level level, Collectible instance);
    #endregion Delegates
	
	#region Inspector
	public LevelNode levelNode;
	public OnPickupDelegate OnPickupTrigger;
	public float attractionDuration = 1.2f;
	#endregion Inspector

    /// <summary>
    /// Runs on every collectible, so the objective controller hears about each pickup whatever its
    /// subclass.
    /// </summary>
    void Awake()
    {
    	// this is abstract class. all collectables will be subscribed
        OnPickupTrigger += GameController.Instance.ObjectiveController.OnCollectiblePickup;
    }

    void OnTriggerEnter(Collider other)
    {
		Character charInfo = other.gameObject.GetComponent<Character>();
		
        // Only the player character collects; other characters pass through.
        if(charInfo != null && charInfo.isPlayer)
        {
            OnBasePickup(charInfo);
        }
    }
	
	/// <summary>
	/// Listeners are told before the subclass reacts, so they get the object before any Destroy in
	/// OnPickup runs.
	/// </summary>
	void OnBasePickup(Character character)
	{
		if( OnPickupTrigger != null)
		{
			OnPickupTrigger(GameController.Instance.CurrentLevel, this);
		}

        OnPickup(character);
    }

	protected abstract void OnPickup(Character character);

    // attract collactible to character - virtual
    public virtual void StartAttract(){
        StartCoroutine(DoAttractBase());
    }
    /// <summary>
    /// t is elapsed time over attractionDuration, clamped to 1; with 1.2 s, t reaches 0.5 after 0.6
    /// s. The loop ends on the frame t reaches 1.
    /// </summary>
    IEnumerator DoAttractBase(){
        float startTime = Time.time;
        float t = 0f;

        while(t < 1f){
        	yield return null;
        	t = (Time.time - startTime) / attractionDuration;
        	if(t > 1f){
        		t = 1f;
        	}
        	transform.position = Vector3.Lerp(transform.position, GamePlayer.Instance.Player.Character.transform.position, t);
        }
    }
}
