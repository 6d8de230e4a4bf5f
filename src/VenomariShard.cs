/*
 * A shard pickup that calls StartAttract 1.2 s after Start and destroys itself once collected.
 */
using UnityEngine;
using System.Collections;

public class VenomariShard : Collectible {

	void Start () {
		StartCoroutine(DelayedAttract());
	}

	void Update () {
	}
	
	protected override void OnPickup(Character character)
	{
	    Destroy(gameObject);
	}
	IEnumerator DelayedAttract(){
    	yield return new WaitForSeconds(1.2f);
    	StartAttract();
    }
}
