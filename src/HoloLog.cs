/*
 * When a character enters, notifies OnInteract subscribers with the current level and this object,
 * then hides itself.
 */
using UnityEngine;

public class HoloLog : InteractableObject {

	public HoloLog(){
	}

	protected override void OnInitialize ()
	{
		
	}
	
	protected override void OnEnter (Character character)
	{
		Debug.Log("HoloLog on enter");
		if(OnInteract != null)
			OnInteract(GameController.Instance.CurrentLevel, this);
		else
			Debug.LogWarning("No subscribers!");

		// Deactivating the object keeps it from firing again unless something reactivates it.
		gameObject.SetActive(false);
	}
	
	protected override void OnExit (Character character)
	{
	}

	public override void OnPicked (Character character, bool tapDown)
	{
	}

	protected override void OnUpdate ()
	{
	}
}
