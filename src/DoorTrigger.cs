/*
 * Opens every triggered door in the scene when a character enters, and swings a handle to show
 * this. Each entry scans for doors of type TriggeredDoor, opens each one and starts its close
 * timer, then plays a sound. The handle turns from -rotatedAngle to +rotatedAngle and returns
 * after the door timeout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens all triggered doors, used together with TriggeredDoor
/// </summary>
public class DoorTrigger : InteractableObject
{
	public Transform pivot;
	/// <summary>
	/// Degrees per second; swinging from -30 to 30 at 90 takes about two thirds of a second.
	/// </summary>
	public float rotateSpeed = 90f;
	public float rotatedAngle = 30f;
	private Coroutine animateHandleCoroutine;

	[SerializeField]
	[Header("Audio")]
	private string doorTriggerAudioEvent;
	
	public override int PickingPriority ()
	{
		// Higher in priority than doors (walkable) and enemies
		return 10;
	}
	
	/// <summary>
	/// Starts the handle at the negative angle; RotateHandle then swings it to the positive side.
	/// Run from the base Start, which a Start of its own would hide.
	/// </summary>
	protected override void OnInitialize ()
	{
		Vector3 euler = pivot.localRotation.eulerAngles;
		euler.y = -rotatedAngle;
		pivot.localRotation = Quaternion.Euler(euler);
	}

	protected override void OnEnter (Character character)
	{
		if (character == null) {
			Debug.Log("Character is null!");
			return;
		}
		if (character.Controller == null) {
			Debug.Log("Character controller is null");
			return;
		}

		// Searches the whole scene on every entry and filters through the Type property.
		List<Door> doors = new List<Door>(FindObjectsOfType<Door>());
		doors.RemoveAll(delegate(Door x) {
			return x.Type != Door.DoorType.TriggeredDoor;
		});
		// With no triggered doors, neither the sound nor the handle animation runs.
		if (doors.Count == 0) {
			Debug.LogError("No triggered doors in level");
			return;
		}

		if (doors.Count > 1) {
			Debug.LogWarning("More than 1 triggered door in level");
		}

		for (int i = 0; i < doors.Count; i ++)
		{
			doors[i].OpenDoor();
			doors[i].StartCloseDoorTimer();
		}

		if(animateHandleCoroutine != null) {
			StopCoroutine(animateHandleCoroutine);
			animateHandleCoroutine = null;
		}

		AudioPlayer.PlaySound(doorTriggerAudioEvent, gameObject);

		animateHandleCoroutine = StartCoroutine(AnimateHandle());
	}

	private IEnumerator AnimateHandle() {

		// Not awaited, so the timeout starts counting while the handle is still swinging.
		StartCoroutine(RotateHandle(rotatedAngle));

		yield return StartCoroutine(Door.Wait(Door.CloseDoorTimeout));

		yield return StartCoroutine(RotateHandle(-rotatedAngle));

		animateHandleCoroutine = null;
	}

	private IEnumerator RotateHandle(float angle)
	{
		// Converts to the 0 to 360 range that eulerAngles.y reports, so -30 becomes 330.
		if (angle < 0)
			angle = angle + 360;

		while (true) {
			Vector3 euler = pivot.localRotation.eulerAngles;
			
			float currentAngle = euler.y;
			float delta = angle - currentAngle;
			
			// Wraps the difference into -180 to 180 so the handle takes the short way; from 30 to
			// 330 the raw 300 becomes -60.
			if (delta < -180)
				delta += 360;
			if (delta > 180)
				delta -= 360;
			
			float step = Mathf.Sign(delta) * rotateSpeed * Time.deltaTime;
			
			if (Mathf.Abs(delta) < Mathf.Abs(step)) {
				euler.y = angle;
				pivot.localRotation = Quaternion.Euler(euler);
				break;
			}
			
			euler.y += step;
			pivot.localRotation = Quaternion.Euler(euler);
			
			yield return null;
		}
	}
	
	protected override void OnExit (Character character)
	{
		
	}

	public override void OnPicked (Character character, bool tapDown)
	{
		// Tapping the trigger walks the character to its node.
		character.Controller.WalkTo(levelNode);
	}
}
