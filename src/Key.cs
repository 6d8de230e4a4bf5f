using UnityEngine;
using System.Collections;

/// <summary>
/// Door key: hands its keyID to the collecting character, then plays effects, a screen flash and a
/// sound before it is removed.
/// </summary>
public class Key : Collectible
{
    #region Private Members
    private MeshRenderer[] renderers;
    #endregion Private Members
	
	#region Inspector
	public ParticleSystem idleFX;							// stud ambiant FX
    public ParticleSystem pickupFX;							// stud pickup FX

    public MeshRenderer studRenderer;

    public int keyID;
    private float rotationSpeed = 42;
    
    [Header("Audio")]
    public string KeyPickupAudioEvent;
	#endregion Inspector
    #region Unity
    // Use this for initialization
    void Start () 
    {
        // Every mesh renderer under this key, collected once at start.
        renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
    }
	
	// Update is called once per frame
	void Update ()
	{
		// index spin animation
		gameObject.transform.Rotate(Vector3.up, Time.deltaTime * rotationSpeed);

	}
	#endregion Unity

	#region Message Handling
    protected override void OnPickup(Character character)
    {
        // The key is given at once, before the effect and the Destroy, so it is not lost if the
        // object goes away early.
        character.AddDoorKey(keyID);
        StartCoroutine(DoPickup());
    }

    IEnumerator DoPickup()
    {
		// hide "idle" stars/diamond particle FX
		// blow out "BOOM"
		
        studRenderer.enabled = false;
        idleFX.Stop();

        // The pickup effect object may be inactive in the prefab, so it is switched on before
        // playing.
        pickupFX.gameObject.SetActive(true);
        pickupFX.Play();
		
		// flash screen white
		
		GamePlayer.Instance.ScreenFlash.FlashAlpha(0.3f, 2.0f, Color.white);
		
        // play event
        
        Fabric.EventManager.Instance.PostEvent(KeyPickupAudioEvent);

		// Checks every frame, so the key is destroyed as soon as the effect ends.
		while (pickupFX.isStopped == false)
		{
			yield return null;
		}

		Destroy(gameObject);
    }
    #endregion Message Handling
}
