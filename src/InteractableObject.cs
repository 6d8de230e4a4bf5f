/*
 * Runs level objects the player can walk up to and use. Each frame it measures how far the player
 * is from the object's level node and how far apart their elevations are, and it flips an
 * interactable flag when the player crosses the configured limits. While the flag is set, it
 * pulses an outline on the gathered mesh renderers through the _OutlineSwitch shader float. Unity
 * trigger callbacks filter characters by elevation, player-only setting and spinjitzu state, then
 * hand them to the subclass's OnEnter and OnExit. Start hooks OnInteract to the objective and
 * mission controllers. Subclasses provide OnEnter, OnExit and OnPicked and can override
 * OnInitialize and OnUpdate, which run at the end of Start and Update.
 */
using UnityEngine;
using System.Collections;

public abstract class InteractableObject : MonoBehaviour
{
	public LevelNode levelNode;
	public bool onlyPlayer = true;
	public float interactDistance = 5f;
	/// <summary>
	/// Upper bound of the allowed elevation difference, measured as object node elevation minus
	/// player node elevation; with both bounds at 0 the player must stand on the same elevation.
	/// </summary>
	public int interactMaxElevationDif;
	public int interactMinElevationDif;
	/// <summary>
	/// Starts at float.MaxValue so the player counts as out of range until Update first measures
	/// the distance.
	/// </summary>
	protected float distToPlayer = float.MaxValue;
	protected float eDifToPlayer;
	private bool isInteractable = false;
	/// <summary>
	/// True when the object sits under an intermediate parent instead of directly under the level
	/// root; renderers and the distance origin are then taken from that parent.
	/// </summary>
	private bool hasEmptyParent = false;
	private bool hasTriggered;

	private MeshRenderer[] renderers;
	/// <summary>
	/// Resources path of a prefab for SpawnObject, filled in Start only when the objective
	/// controller asks this type to spawn something.
	/// </summary>
	protected string spawnTypePrefabName = string.Empty;
	protected bool isHighlightable = true;
	public delegate void OnInteractDelegate(Level level, InteractableObject instance);
	public OnInteractDelegate OnInteract;
	
	// outline variables
	float outlineTimer;
	/// <summary>
	/// Set and cleared by the trigger callbacks for the player alone, with no elevation or
	/// spinjitzu check.
	/// </summary>
	protected bool playerIsInTriggerZone = false;

	virtual protected void OnUpdate()
	{
	}

	virtual protected void OnInitialize()
	{
	}

	public virtual bool ShouldCaptureInputWhileMouseOverObject()
	{
		return false;
	}

	virtual public int PickingPriority()
	{
		return 0;
	}
	
	public bool HasTriggered
	{
		get
		{
			return hasTriggered;
		}
		set
		{
			hasTriggered = value;
		}
	}

	public bool IsInteractable { get { return isInteractable; } }
	
	/// <summary>
	/// Renderers are gathered before ToggleInteractable runs so the outline can be cleared. The
	/// spawn prefab is chosen before OnInitialize so subclasses can see it. levelNode is resolved
	/// from the world position last, and only when the inspector left it empty.
	/// </summary>
	private void Start()
	{
		hasEmptyParent = HasEmptyParent();

		if (hasEmptyParent)
		{
			renderers = transform.parent.GetComponentsInChildren<MeshRenderer>();
		}
		else
		{
			renderers = transform.GetComponentsInChildren<MeshRenderer>();
		}
		
		// Each pass resets the flag and clears the outline; with no renderers this loop does not
		// run at all.
		foreach (var renderer in renderers)
		{
			isInteractable = false;
            ToggleInteractable();
		}

		OnInteract += GameController.Instance.ObjectiveController.OnInteractableInteract;
		OnInteract += GameController.Instance.MissionController.OnInteractableInteract;

		// The runtime type name is the key the objective controller is asked about.
		if (GameController.Instance.ObjectiveController.ShouldSpawnObject(GetType().ToString()))
		{
			spawnTypePrefabName = GameController.Instance.ObjectiveController.ObjectToSpawn();
		}

		OnInitialize();

		if (levelNode == null)
		{
			levelNode = LevelHelper.Vector3ToNode(transform.position, GameController.Instance.CurrentLevel.Nodes);
		}
	}

	/// <summary>
	/// The level root comes from the editor state machine first and the game controller second;
	/// when neither provides one, the object counts as parented directly.
	/// </summary>
	private bool HasEmptyParent()
	{
		GameObject levelRoot = null;

		if (EditorStateMachine.Instance != null)
		{
			levelRoot = EditorStateMachine.Instance.levelVisualizer.levelRoot;
		}
		else if (GameController.Instance != null)
		{
			levelRoot = GameController.Instance.LevelVisualizer.levelRoot;
		}

		if (levelRoot != null)
		{
			if (transform.parent.gameObject == levelRoot)
				return false;
			else
				return true;
		}
		else
		{
			return false;
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		Character character = other.gameObject.GetComponent<Character>();
		if (character != null)
		{
			if (character.isPlayer)
			{
				playerIsInTriggerZone = true;
			}
			// Enter passes only when three conditions hold. The character stands on the object's
			// elevation, which ladders skip. It is the player, or the object accepts any
			// character. It is not in spinjitzu, unless the object is a CrystalShard, BearTrap,
			// Chest or BellTower.
			if ((character.CurrentPositionNode.Elevation == levelNode.Elevation || GetType() == typeof(Ladder)) && 
				(character.isPlayer || !onlyPlayer) && 
				(!character.IsInSpinjitzu() ||
				GetType() == typeof(CrystalShard) ||
				GetType() == typeof(BearTrap) ||
				GetType() == typeof(Chest) ||
				GetType() == typeof(BellTower)))
			{
				OnBaseEnter(character);
				hasTriggered = true;
			}
			else if (character.isPlayer &&
				character.IsInSpinjitzu() &&
				GetType() == typeof(Door))
			{
				OnBaseEnter(character);
				hasTriggered = true;
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		Character character = other.gameObject.GetComponent<Character>();
		if (character != null && character.isPlayer)
		{
			playerIsInTriggerZone = false;
		}

		// Exit is filtered only by the player-only setting, so OnExit can run for a character
		// whose enter was rejected.
		if (character != null && (character.isPlayer || !onlyPlayer))
		{
			OnExit(character);
		}
	}

	private void OnBaseEnter(Character character)
	{
		OnEnter(character);
	}
	
	private void Update()
	{
		if (GamePlayer.Instance.Player != null)
		{
			if (levelNode == null)
			{
				// do nothing
			}
			else if (GetType() != typeof(Ladder))
			{
				Vector3 levelNodePosition = Vector3.zero;

				// The object's x and z are paired with the player's own height, so the distance is
				// horizontal only; with an empty parent the parent's full position, height
				// included, is used instead.
				if (!hasEmptyParent)
				{
					levelNodePosition = new Vector3(transform.position.x, GamePlayer.Instance.Player.Character.transform.position.y, transform.position.z);
				}
				else
				{
					levelNodePosition = transform.parent.position;
				}

				distToPlayer = Vector3.Distance(GamePlayer.Instance.Player.Character.transform.position, levelNodePosition);
				// Example: object node at elevation 2 and player at 3 give -1, which passes a
				// window of -1 to 0.
				eDifToPlayer = levelNode.Elevation - GamePlayer.Instance.Player.Character.CurrentPositionNode.Elevation;

				// The flag changes only when a limit is crossed, so ToggleInteractable runs once
				// per transition and the outline flash restarts only then.
				if (distToPlayer <= interactDistance &&
					eDifToPlayer >= interactMinElevationDif &&
					eDifToPlayer <= interactMaxElevationDif &&
					isInteractable == false)
				{				
					isInteractable = true;
					ToggleInteractable();
				}
				else if ((distToPlayer > interactDistance ||
					eDifToPlayer < interactMinElevationDif ||
					eDifToPlayer > interactMaxElevationDif) && 
					isInteractable == true)
				{
					isInteractable = false;
					ToggleInteractable();
				}
			}
			else if (GetType() == typeof(Ladder))
			{
				// A ladder counts as in range when the player is near either its own node or the
				// neighbour on its ladder side, so it can be used from both ends.
				Vector3 ladderPosition = LevelHelper.NodeToVector3(levelNode);

				LevelDirection ladderDir = LevelDirection.North;

				// Sides are checked North through West in enum order and the first one with a
				// ladder wins; with none, North is kept.
				for (LevelDirection ladderCheck = LevelDirection.North; ladderCheck <= LevelDirection.West; ladderCheck++)
				{
					if (levelNode.HasLadderAnySize(ladderCheck))
					{
						ladderDir = ladderCheck;
						break;
					}
				}

				Vector3 neighbourPosition = LevelHelper.NodeToVector3(
					levelNode.GetNeighbour(
						GamePlayer.Instance.Level.Nodes, 
						ladderDir));

				float distance1 = Vector3.Distance(GamePlayer.Instance.Player.Character.transform.position, ladderPosition);
				float distance2 = Vector3.Distance(GamePlayer.Instance.Player.Character.transform.position, neighbourPosition);
				float minDistance = Mathf.Min(distance1, distance2);

				if (minDistance <= interactDistance &&
					isInteractable == false)
				{
					isInteractable = true;
					ToggleInteractable();
				}
				else if (minDistance > interactDistance &&
					isInteractable == true)
				{
					isInteractable = false;
					ToggleInteractable();
				}
			}
		}

		if (IsInteractable && isHighlightable)
		{
			// Seconds since the object last became interactable, stamped by ToggleInteractable.
			float timeDelta = Time.time - outlineTimer;

			float val = 0f;

			AnimationCurve flashCurve = GamePlayer.Instance.Level.LevelStyle.interactableFlash;
			AnimationCurve loopCurve = GamePlayer.Instance.Level.LevelStyle.interactableLoop;

			// The flash lasts until the time of its last key, so the flash curve needs at least
			// one key.
			float flashDuration = flashCurve[flashCurve.length - 1].time;

			// Example: with a 0.5 s flash, at 0.8 s the loop curve is sampled at 0.3 s; any
			// repetition after that comes from the loop curve's own wrap settings.
			if (timeDelta < flashDuration) // Play flash once
			{
				val = flashCurve.Evaluate(timeDelta);
			}
			else // Loop rest of flash
			{
				val = loopCurve.Evaluate(timeDelta - flashDuration);
			}

			if (renderers != null)
			{
				foreach (var renderer in renderers)
				{
					if (renderer != null && renderer.enabled)
					{
						// Unity's Renderer.material gives each renderer its own material instance,
						// so the value is set per renderer.
						renderer.material.SetFloat("_OutlineSwitch", val);
					}
				}
			}
		}

		OnUpdate();
	}

	/// <summary>
	/// Becoming interactable stamps the flash start time. Losing it writes 0 to the outline at
	/// once, because Update stops writing the outline while the flag is off.
	/// </summary>
	protected virtual void ToggleInteractable()
	{
		if (isInteractable)
		{
			outlineTimer = Time.time;
		}
		else
		{
			outlineTimer = 0;

			if (renderers != null)
			{
				foreach (var renderer in renderers)
				{
					if (renderer != null && renderer.enabled)
					{
						renderer.material.SetFloat("_OutlineSwitch", 0);
					}
				}
			}
			else
			{
				Debug.LogWarning("No renderers in " + GetType());
			}
		}
	}

	protected abstract void OnEnter(Character character);
	protected abstract void OnExit(Character character);
	public abstract void OnPicked(Character character, bool tapDown);

	/// <summary>
	/// Only the currently selected object can report true. The hit radius is the on-screen length
	/// of 1.5 world units along the camera's right axis at the object. The mouse counts as over the
	/// object within that radius of its screen position or of the stored selection position.
	/// </summary>
	public bool IsMouseOverObject()
	{
		if (GamePlayer.Instance.SelectedObject != gameObject)
		{
			return false;
		}

		Vector3 mouseCurrPos = GamePlayer.Instance.SelectedObjectPosition;
		// Depth is dropped so the distances below are measured flat on the screen.
		mouseCurrPos.z = 0;

		Vector3 objectViewFrom = Camera.main.WorldToScreenPoint(transform.position);
		objectViewFrom.z = 0;
		Vector3 objectViewTo = Camera.main.WorldToScreenPoint(transform.position + Camera.main.transform.right * 1.5f);
		objectViewTo.z = 0;
		Vector3 mousePos = Input.mousePosition;

		float viewDist = Vector3.Distance(objectViewFrom, objectViewTo);
		float mouseFromDist1 = Vector3.Distance(mousePos, objectViewFrom);
		float mouseFromDist2 = Vector3.Distance(mousePos, mouseCurrPos);

		bool isMouseOver = (mouseFromDist1 < viewDist || mouseFromDist2 < viewDist);

		return isMouseOver;
	}

	/// <summary>
	/// Loads spawnTypePrefabName from Resources and places the result one unit above this object
	/// under the level root. The prefab must carry Collectible and BoxCollider components, because
	/// both are fetched unconditionally. It launches the object upward with its box collider off,
	/// waits until it falls back, then restores the collider and starts the collectible's
	/// attraction.
	/// </summary>
	protected IEnumerator SpawnObject()
	{
		GameObject spawnedObject = (GameObject)Instantiate(Resources.Load(spawnTypePrefabName));

		if (spawnedObject != null)
		{
			if (GameController.Instance.LevelVisualizer != null)
			{
				if (GameController.Instance.LevelVisualizer.levelRoot != null)
				{
					spawnedObject.transform.parent = GameController.Instance.LevelVisualizer.levelRoot.transform;
				}
				else
				{
					// Falls back to the editor visualizer's root when the game visualizer has no
					// root.
					spawnedObject.transform.parent = EditorStateMachine.Instance.levelVisualizer.levelRoot.transform;
				}

				spawnedObject.transform.position = gameObject.transform.position + new Vector3(0, 1, 0);
				spawnedObject.GetComponent<Collectible>().levelNode = levelNode;

				bool hasRigidBody = false;

				Rigidbody body = spawnedObject.GetComponent<Rigidbody>();
				if (body != null)
				{
					hasRigidBody = true;
				}

				// A rigidbody added here only for the launch is destroyed after landing; one the
				// prefab already had is kept.
				if (!hasRigidBody)
				{
					body = spawnedObject.AddComponent<Rigidbody>();
				}
				
				Vector3 forceVector = Vector3.up * 5.5f;

				// VelocityChange sets an upward speed of 5.5 units per second regardless of mass.
				body.AddForce(forceVector, ForceMode.VelocityChange);
				body.AddTorque(new Vector3(0, 50, 0));

				spawnedObject.GetComponent<BoxCollider>().enabled = false;

				// The object starts 1 unit up, so this waits through the rise until it drops below
				// 0.5 units above this object.
				while (spawnedObject.transform.position.y > this.transform.position.y + 0.5f)
				{
					yield return null;
				}

				spawnedObject.GetComponent<BoxCollider>().enabled = true;

				if (!hasRigidBody)
				{
					Destroy(spawnedObject.GetComponent<Rigidbody>());
				}

				spawnedObject.GetComponent<Collectible>().StartAttract();
			}
			else
			{
				Debug.LogError("GameController.Instance.LevelVisualizer is null");
			}
		}
		else
		{
			Debug.LogError("InteractableObject could not instantiate object");
		}

		yield return 0;
	}

	/// <summary>
	/// Slides the player horizontally toward this object at the profile movement speed and stops
	/// within 0.1 units. Each step is capped at the remaining distance so it never overshoots.
	/// Example: speed 6 and deltaTime 0.05 give a 0.3 step, but with 0.2 left the step is cut to
	/// 0.2.
	/// </summary>
	protected IEnumerator CenterCharacter()
	{
		Vector3 delta = Vector3.one;

		while (delta.magnitude > 0.1f)
		{
			Transform playerTransform = GamePlayer.Instance.Player.Character.transform;

			delta = transform.position - playerTransform.position;
			delta.y = 0;

			var deltaMagnitude = delta.magnitude;

			if (deltaMagnitude > 0.1f)
			{
				float step = GameController.Instance.PlayerProfile.MovementSpeed * Time.deltaTime;

				if (step > deltaMagnitude)
				{
					step = deltaMagnitude;
				}

				playerTransform.position = playerTransform.position + delta.normalized * step;
			}

			yield return null;
		}
	}
}
