/*
 * A plain collectible stone that only destroys itself when picked up.
 */
using UnityEngine;

public class SummonStone : Collectible {

	void Start () {
	}

	void Update () {
	}
	
	protected override void OnPickup(Character character)
	{
	    Destroy(gameObject);
	}
}
