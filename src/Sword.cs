/*
 * A sword collectible that spins about the vertical axis at 42 degrees per second and is destroyed
 * when the player picks it up.
 */
using UnityEngine;

public class Sword : Collectible
{
    #region Private Members
    private float rotationSpeed = 42;
    #endregion Private Members
    #region Unity
    void Start () {
		
	}

	void Update () {
	// index spin animation
		gameObject.transform.Rotate(Vector3.up, Time.deltaTime * rotationSpeed);

	}
	#endregion Unity

	#region Message Handling
    protected override void OnPickup(Character character)
    {
        Destroy(gameObject);
    }
    #endregion Message Handling
}
