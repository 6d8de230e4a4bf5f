/*
 * Runs a level door that characters open by entering its node, with rules chosen by DoorType:
 * enemy doors open for non-players, key doors need a matching key or Spinjitzu, triggered doors
 * open from one side or from a DoorTrigger, and elemental doors need a matching power or the back
 * side. Sliding doors move through AnimateDoor. OpenDoor cancels any pending close before it
 * restarts the slide, and CloseDoorTimer waits CloseDoorTimeout and then slides the door back. The
 * slide and icon-fade handles are stopped before being replaced. Elemental doors fire an Animator
 * trigger instead and have no close path here.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Fabric;

/// <summary>
/// A door that can be opened by characters and requires keys to be opened
/// </summary>
public class Door : InteractableObject
{
	/// <summary>
	/// Local units per second; a single door moving 0.9 at 0.1 takes 9 seconds to open.
	/// </summary>
	public float doorSpeed = 0.1f;
	public ElementalPower elementalPower;
	
	/// <summary>
	/// When set, this piece slides opposite to the main door by the same amount each frame.
	/// </summary>
	public Transform otherPiece; // For the single/double door piece
	/// <summary>
	/// Each handle is null while its coroutine is not running, and the coroutine clears it when it
	/// finishes.
	/// </summary>
	private Coroutine animateDoorCoroutine;
	private Coroutine closeDoorTimerCoroutine;
	private Coroutine animateIconCoroutine;
	
	/// <summary>
	/// Alpha per second, so a fade from 0 to 1 at 0.1 takes about 10 seconds.
	/// </summary>
	public float iconFadeSpeed = 0.1f;
	/// <summary>
	/// Deactivated at the start of every slide, opening or closing, and never re-enabled here.
	/// </summary>
	public List<GameObject> lockObjects = new List<GameObject>();
	
	/// <summary>
	/// Only checked when above zero; a KeyDoor with 0 opens for anyone.
	/// </summary>
	public int keyID;
	public DoorType doorType;
	/// <summary>
	/// Both positions are overwritten in OnInitialize, so values set in the inspector do not
	/// survive.
	/// </summary>
	public Vector3 closedPosition;
	public Vector3 openPosition;
	/// <summary>
	/// Set only by EnemyDoor; OnExit starts the close timer when this character leaves.
	/// </summary>
	private Character openingCharacter;
	
	/// <summary>
	/// Changes only when a slide finishes, so the door stays Closed while it is still opening.
	/// </summary>
	public DoorState State;
	
	public string DoorOpenAudioEvent;
	public string DoorCloseAudioEvent;
	public string doorWaitTickAudioEvent;

	/// <summary>
	/// DoorTrigger also holds its handle for this long, so the handle and door return together.
	/// </summary>
	public  const float CloseDoorTimeout = 8f;	// seconds;


	/// <summary>
	/// Shared by KeyDoor and ElementalDoor; TriggeredDoor uses lockedIconTriggeredDoor.
	/// </summary>
	public SpriteRenderer lockedIcon;
	public SpriteRenderer lockedIconTriggeredDoor;

	/// <summary>
	/// Null until one frame after OnInitialize, when InitEmoticon creates it.
	/// </summary>
	private EmoticonGUI emoticonGUI;

	public enum DoorType {
		EnemyDoor,
		KeyDoor,
		TriggeredDoor,
		ElementalDoor
	}
	
	public enum DoorState {
		Open,
		Closed
	}
	
	public override int PickingPriority ()
	{
		// Higher in priority than enemies, but lower than collectibles and walkable lines
		return 15;
	}
	
	protected override void OnInitialize ()
	{
		// Always false here, whatever the type, even though the Type setter makes it true for
		// every type but EnemyDoor.
		onlyPlayer = false;
		
		Transform tranform = transform;
		closedPosition = tranform.localPosition;
		
		// If two door pieces, they each move half the amount,o therwise just the door move individaully
		float moveAmount = 0.9f;
		// Two pieces each move 0.45 in opposite directions, which opens the same 0.9 gap as a
		// single door.
		if (otherPiece != null)
			moveAmount = 0.45f;
		
		openPosition = tranform.localPosition + moveAmount * Vector3.right;
		State = DoorState.Closed;

		StartCoroutine(InitEmoticon());

		isHighlightable = false;
	}

	private IEnumerator InitEmoticon(){
		// Waits one frame before instantiating the emoticon.
		yield return 0;
		GameObject eGO = (GameObject)Instantiate(Resources.Load("Prefabs/Characters/FX/Emoticon"));
		eGO.transform.parent = gameObject.transform;
		eGO.transform.localPosition = Vector3.zero;
		emoticonGUI = eGO.GetComponent<EmoticonGUI>();
		emoticonGUI.owner = gameObject.transform;
	}

	protected override void OnEnter (Character character)
	{
		if (character == null) {
			Debug.LogWarning("Character is null!");
			return;
		}
		if (character.Controller == null) {
			Debug.LogWarning("Character controller is null");
			return;
		}

		// Opens for any non-player even if already open, and restarts the slide from its current
		// position.
		if (doorType == DoorType.EnemyDoor) {
			// Cannot be opened by the player
			if (character.isPlayer)
				return;
			
			openingCharacter = character;
			
			OpenDoor();
		}
		if (doorType == DoorType.KeyDoor) {
			if (keyID > 0) {
				// Refuses every non-player and any player without the key, unless that character
				// is in Spinjitzu.
				if ((!character.isPlayer || ( character.isPlayer && !character.HasDoorKey(keyID))) && !character.IsInSpinjitzu()) {
						ShowLockIcon();
						HasTriggered = false;
					return;
				}
			}
			
			// A player who re-enters mid-slide restarts the slide from where it is, because State
			// is still Closed.
			if (State == DoorState.Closed)
				OpenDoor();
		}
		if (doorType == DoorType.TriggeredDoor) {
			// Opens only when no slide is running and the character is a non-player, in Spinjitzu,
			// or at a greater world x than the door.
			if (animateDoorCoroutine == null && (!character.isPlayer || gameObject.transform.position.x < character.transform.position.x || character.IsInSpinjitzu())) {
					OpenDoor();
					StartCloseDoorTimer();
			}
			else {
				if (animateDoorCoroutine == null)
					ShowLockIcon();
			}
		}
		if (doorType == DoorType.ElementalDoor) {
			// Highlights the needed power in the team GUI on every closed-door entry, whether or
			// not it then opens.
			if(character.isPlayer && State == DoorState.Closed){
				NinjaTeamGUI ninjaTeamGUI = InGameGUIController.Instance.ninjaTeamRoot.GetComponent<NinjaTeamGUI>();
				ninjaTeamGUI.HighlightPowers(elementalPower);
			}

			// The door can only be opened in the forward direction, where elemental power match or player is NinjaWarrior

			if (character.isPlayer && (elementalPower == ElementalPower.None || character.elementalPower == elementalPower) && State == DoorState.Closed) {
					StartCoroutine(OpenElemtalDoor());
			}
			else { // If not accessed in forward direction, player can walk back if the character's location is currently on the back-side
				if (character.isPlayer && IsOnBackSideOfElementalDoor(character) && State == DoorState.Closed) {
					StartCoroutine(OpenElemtalDoor());
				}
				else if (State == DoorState.Closed && character.isPlayer) {
					ShowLockIcon();
				}
			}
		}
	}

	/// <summary>
	/// Picks back and front nodes from the edge the door sits on, then asks whether the level start
	/// can reach the back node. With no such path, rows at or past the back row count as the back
	/// side; with a path, rows at or before the front row do. Example: a door on row 3 with a north
	/// edge gives back row 4; if unreachable, a player on row 5 gets true and one on row 3 gets
	/// false.
	/// </summary>
	private bool IsOnBackSideOfElementalDoor(Character character){
		PathFinding pathFinding = new PathFinding(GameController.Instance.CurrentLevel.Nodes);
		LevelNode startNode = GameController.Instance.CurrentLevel.Nodes[GameController.Instance.CurrentLevel.StartPoint.row, GameController.Instance.CurrentLevel.StartPoint.col];
		LevelNode backNode = null;
		LevelNode frontNode = null;

		if (levelNode.NorthEdgeValue != LevelNodeEdgeValue.None) {
			backNode = GameController.Instance.CurrentLevel.Nodes[levelNode.Row + 1, levelNode.Col];
			frontNode = levelNode;
		}
		else if (levelNode.SouthEdgeValue != LevelNodeEdgeValue.None) {
			backNode = levelNode;
			frontNode = GameController.Instance.CurrentLevel.Nodes[levelNode.Row - 1, levelNode.Col];
		}

		// A door node with neither edge set is treated as always passable from behind.
		if (backNode == null || frontNode == null)
			return true;

		PathFinding.Node[] pathToKeyLocation = pathFinding.GetPathWithKey(startNode, backNode);

		if (pathToKeyLocation == null) {
			if (character.CurrentPositionNode.Row >= backNode.Row)
				return true;
		}
		else {
			if (character.CurrentPositionNode.Row <= frontNode.Row)
				return true;
		}


		return false;
	}

	/// <summary>
	/// State becomes Open one second after the trigger, and nothing here sets it back to Closed.
	/// </summary>
	private IEnumerator OpenElemtalDoor(){
		GetComponentInChildren<Animator>().SetTrigger("open");
		yield return new WaitForSeconds(1f);
		State = DoorState.Open;
		yield return 0;
	}

	/// <summary>
	/// EnemyDoor has no icon, so the call does nothing for it.
	/// </summary>
	public void ShowLockIcon(){
		SpriteRenderer lockedIconLocal = null;

		if (doorType == DoorType.KeyDoor)
			lockedIconLocal = lockedIcon;
		if (doorType == DoorType.TriggeredDoor)
			lockedIconLocal = lockedIconTriggeredDoor;
		if (doorType == DoorType.ElementalDoor)
			lockedIconLocal = lockedIcon;
		
		if (lockedIconLocal) {
			if (animateIconCoroutine != null) {
				Debug.Log ("Stopping animate icon");
				StopCoroutine(animateIconCoroutine);
				animateIconCoroutine = null;
			}

			// Turns the icon toward the main camera before fading it in.
			lockedIconLocal.transform.LookAt(Camera.main.transform, Vector3.up);
			animateIconCoroutine = StartCoroutine(AnimateIcon(new Color(1f, 1f, 1f, 1f)));
		}
	}
	
	public void HideLockIcon(){
		SpriteRenderer lockedIconLocal = null;
		
		if (doorType == DoorType.KeyDoor)
			lockedIconLocal = lockedIcon;
		if (doorType == DoorType.TriggeredDoor)
			lockedIconLocal = lockedIconTriggeredDoor;
		if (doorType == DoorType.ElementalDoor)
			lockedIconLocal = lockedIcon;
		
		if (lockedIconLocal) {
			if (animateIconCoroutine != null) {
				StopCoroutine(animateIconCoroutine);
				animateIconCoroutine = null;
			}
			
			animateIconCoroutine = StartCoroutine(AnimateIcon(new Color(1f, 1f, 1f, 0f)));
		}
	}
	
	/// <summary>
	/// Moves only the alpha toward the target at iconFadeSpeed per second and assigns the full
	/// target colour once less than one step remains.
	/// </summary>
	private IEnumerator AnimateIcon(Color color) {
		SpriteRenderer sprite = null;
		
		if (doorType == DoorType.KeyDoor)
			sprite = lockedIcon;
		if (doorType == DoorType.TriggeredDoor)
			sprite = lockedIconTriggeredDoor;
		if (doorType == DoorType.ElementalDoor)
			sprite = lockedIcon;
		
		while (true) {
			Color currentColor = sprite.color;
			float delta = color.a - currentColor.a;
			float step = Mathf.Sign(delta) * iconFadeSpeed * Time.deltaTime;
			
			if (Mathf.Abs(delta) < Mathf.Abs(step)) {
				sprite.color = color;
				break;
			}
			
			currentColor.a += step;
			sprite.color = currentColor;
			
			yield return null;
		}
		
		animateIconCoroutine = null;
	}
	
	/// <summary>
	/// Stopping the close timer keeps a door that is reopened during its countdown from closing on
	/// the character.
	/// </summary>
	public void OpenDoor() {
		if(closeDoorTimerCoroutine != null) {
			StopCoroutine(closeDoorTimerCoroutine);
			closeDoorTimerCoroutine = null;
		}
		if(animateDoorCoroutine != null) {
			StopCoroutine(animateDoorCoroutine);
			animateDoorCoroutine = null;
		}
		animateDoorCoroutine = StartCoroutine(AnimateDoor(openPosition, DoorState.Open));
	}
	
	/// <summary>
	/// Does not stop an earlier timer; the callers here run OpenDoor first, which does.
	/// </summary>
	public void StartCloseDoorTimer() {
		closeDoorTimerCoroutine = StartCoroutine(CloseDoorTimer(CloseDoorTimeout));
	}

	protected override void OnExit (Character character)
	{
		if (doorType == DoorType.EnemyDoor && character == openingCharacter) {
			// When the opening character leaves, then close the door
			StartCloseDoorTimer();
		}

		// Leaving fades out the lock icon for every type that has one.
		if (doorType == DoorType.KeyDoor || doorType == DoorType.TriggeredDoor || doorType == DoorType.ElementalDoor) {
			HideLockIcon();
		}
	}
	
	/// <summary>
	/// Plays the close or open sound, moves at doorSpeed per second and snaps to the target when
	/// less than one step remains. State is set only after arrival.
	/// </summary>
	private IEnumerator AnimateDoor(Vector3 position, DoorState nextDoorState) {
		AudioPlayer.PlaySound(nextDoorState == DoorState.Closed ? DoorCloseAudioEvent : DoorOpenAudioEvent, gameObject);
		
		foreach (GameObject go in lockObjects)
			go.SetActive(false);
		
		while (true) {
			
			{ // Door part 1
				var currentPosition = transform.localPosition;
				var delta = position - currentPosition;
				
				var step = doorSpeed * Time.deltaTime;
				// Compares squared lengths to avoid a square root.
				bool arrived = delta.sqrMagnitude < step * step;
				transform.localPosition = arrived ? position : currentPosition + Vector3.Normalize(delta) * step;
				
				// Door part 2 slides the other way by as much as part 1 moved, so both pieces
				// reach their ends together.
				if (otherPiece != null)
					otherPiece.localPosition -= transform.localPosition - currentPosition;
				
				if (arrived)
					break;
			}
			
			yield return null;
		}
		
		State = nextDoorState;
		animateDoorCoroutine = null;
	}
	
	/// <summary>
	/// Waits the specified duration
	/// </summary>
	public static IEnumerator Wait(float duration) {
		var startTime = Time.time;
		var endTime = startTime + duration;
		
		while (Time.time < endTime) {
			yield return null;
		}
	}
	
	/// <summary>
	/// Door open timeout process
	/// </summary>
	private IEnumerator CloseDoorTimer(float t) {
		// The door stays open for this time
		emoticonGUI.SetEmoticon(EmoticonGUIType.Door);

		// Truncates the timeout, so 8 seconds gives 8 ticks at 0 to 7 seconds.
		StartCoroutine(PlayDoorWaitAudioTick(1f, (int)t));

		// Waits through a nested coroutine, which StopCoroutine on this timer also interrupts.
		yield return StartCoroutine(Wait(t));

		if(animateDoorCoroutine != null) {
			StopCoroutine(animateDoorCoroutine);
			animateDoorCoroutine = null;
		}
		// Closing goes through the same slide as opening, now targeting the recorded closed
		// position.
		animateDoorCoroutine = StartCoroutine(AnimateDoor(closedPosition, DoorState.Closed));
		closeDoorTimerCoroutine = null;

		emoticonGUI.SetEmoticon(EmoticonGUIType.None);
	}

	public override void OnPicked (Character character, bool tapDown)
	{
	}
	
	public DoorType Type {
		get {
			return doorType;
		}
		
		// Assigning doorType directly skips the onlyPlayer update done here.
		set {
			doorType = value;
			onlyPlayer = (value != DoorType.EnemyDoor);
		}
	}

	/// <summary>
	/// True for the two key-door values, the triggered and enemy door values and the six elemental
	/// door values.
	/// </summary>
	public static bool IsDoorEdgeValue(LevelNodeEdgeValue value) {
		return value == LevelNodeEdgeValue.KeyDoor ||
			value == LevelNodeEdgeValue.AltKeyDoor ||
			value == LevelNodeEdgeValue.TriggeredDoor ||
			value == LevelNodeEdgeValue.EnemyDoor ||
			value == LevelNodeEdgeValue.ElementalDoor_earth ||
			value == LevelNodeEdgeValue.ElementalDoor_electricity ||
			value == LevelNodeEdgeValue.ElementalDoor_energy ||
			value == LevelNodeEdgeValue.ElementalDoor_fire ||
			value == LevelNodeEdgeValue.ElementalDoor_ice ||
			value == LevelNodeEdgeValue.ElementalDoor_water;
	}

	/// <summary>
	/// Plays immediately and then after each interval; times of zero or less play nothing. It is
	/// not tracked in a field, so it keeps ticking even if its timer is stopped.
	/// </summary>
	private IEnumerator PlayDoorWaitAudioTick(float rate, int times){
		int count = 0;

		while(count < times){
			AudioPlayer.PlaySound(doorWaitTickAudioEvent, gameObject);
			count ++;
			yield return new WaitForSeconds(rate);
		}
	}
	
}
