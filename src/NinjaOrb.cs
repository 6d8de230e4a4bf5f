/*
 * An orb collectible that turns off its box collider and destroys itself when picked up.
 */
using UnityEngine;

public class NinjaOrb : Collectible 
{

	void Start () {
	}

	void Update () {
	}
	
	protected override void OnPickup(Character character)
	{
		GetComponent<BoxCollider>().enabled = false;
	    Destroy(gameObject);
	}
}
