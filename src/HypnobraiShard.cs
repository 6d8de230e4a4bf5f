/*
 * A shard collectible that begins its pull toward the player 1.2 s after Start and destroys itself
 * on pickup.
 */
using UnityEngine;
using System.Collections;

public class HypnobraiShard : Collectible {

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
