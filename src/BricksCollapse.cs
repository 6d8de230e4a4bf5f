/*
 * Lets a destructable object absorb a set number of hits and then replaces it with a spawned
 * debris prefab plus up to two optional effects. It subscribes to the `Destructable` hit event in
 * `Start`, and each raised hit counts down the remaining life.
 */
using UnityEngine;

[RequireComponent(typeof(Destructable))]
public class BricksCollapse : MonoBehaviour
{


	[SerializeField] Transform BricksToSpawn;
	[SerializeField] Transform EffectToSpawn;
	[SerializeField] Transform Effect2ToSpawn;
	[SerializeField] bool spawnReward;
	/// <summary>
	/// With the default of 1, the first hit collapses the object.
	/// </summary>
	[SerializeField] int AmountLife = 1;

	void Start () 
	{
		Destructable d = GetComponent<Destructable> ();
		if (d)
		{
			d.OnHit += OnHit;
		}
	}
	
	void OnHit()
	{
		AmountLife--;
		if (AmountLife <= 0) {
			// `BricksToSpawn` is instantiated without a check, so it must be assigned; the two
			// effect prefabs are optional.
			Transform t = Instantiate (BricksToSpawn);
			
			if (EffectToSpawn) {
				
				Transform tt = Instantiate (EffectToSpawn);
				tt.position = transform.position;
				
			}
			
			if (Effect2ToSpawn) {
				
				Transform tt = Instantiate (Effect2ToSpawn);
				tt.position = transform.position;
				
			}
			t.position = transform.position;
			
			Destroy (gameObject);
		}
	}
}
