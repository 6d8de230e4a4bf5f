/*
 * Drives the player ninja from keyboard and mouse input. Awake spawns the character under this
 * object and configures it; Update swaps weapons on number keys, and FixedUpdate shows the
 * character's state as debug text. HandlePicking turns the pointer into actions: on the press
 * frame it ray-casts for the nearest enemy, interactable, collectible and walkable surface, then
 * sneak-attacks, picks, or steers toward the pointer while the button is held. The last ground
 * press is kept in fields so that a quick release can walk the character to the tapped node.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour, ICharacterController 
{
  // Components
  private Character character;
  private Camera cam;

  // Public members
	public TextMesh textMesh;
  /// <summary>
  /// Speed multiplier curve, evaluated on the pointer's distance from the character mapped into
  /// 0..1 between the minimum and maximum distances below; the two distances must differ or the
  /// mapping divides by zero.
  /// </summary>
  public AnimationCurve movementSpeed;
  public float movementSpeedMinimumDistance;
  public float movementSpeedMaximumDistance;

  // Private members
  private Character currentEnemy;

  public Character Character { get { return character; } }
  public Character CurrentEnemy { get { return currentEnemy; } }

  public bool CanSeePlayer() {
    return false;
  }

  public List<Bush> BushQueue { get; private set; }

  /// <summary>
  /// GameController.Instance with its GameControllerStatePlaying component and GamePlayer.Instance
  /// with a loaded level must already exist, since they are read without null checks. A TextMesh
  /// must be found among the children, because it is deactivated below when debugging is off.
  /// </summary>
  private void Awake() {
    // The Player controller

    cam = Camera.main;

    // Get components
    var go_character = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Characters/Ninja_Character"));
    character = go_character.GetComponent<Character>();
    // The playing state's component is asked even when another state is current (the level
    // editor plays with the game controller idle).
    CharacterBuilder.ConfigureMinifig(character, GameController.Instance.GetComponent<GameControllerStatePlaying>().CurrentNinjaID, true);
    character.isPlayer = true;
    character.UpdateLevel(GamePlayer.Instance.Level.Nodes);
    go_character.transform.parent = this.transform;

    textMesh = GetComponentInChildren<TextMesh>();



		BushQueue = new List<Bush> ();

    // Disable state debugging if not enabled
    if (EditorStateMachine.Instance == null || !EditorStateMachine.Instance.debugTextOnCharacters)
      textMesh.gameObject.SetActive(false);
  }

  /// <summary>
  /// Press data for tap detection, recorded only when a press lands on walkable ground and compared
  /// on release; times use Time.timeSinceLevelLoad, so tapMaxDuration is in seconds.
  /// </summary>
  float lastMouseDownTime = 0;
  Vector3 lastMouseDownPosition = Vector3.zero;
  float tapMaxDuration = 0.16f;
  MeshCollider lastMouseDownMeshCollider = null;
  Vector3 lastMouseDownWorldPosition = Vector3.zero;

	/// <summary>
	/// Keys 1 to 6 rebuild the weapon model through ChangeWeapon before EquipWeapon(false) and the
	/// icon reset, so those calls see the new swordTransform; keys 0 and 9 only call EquipWeapon.
	/// </summary>
	private void Update() {
		// Handle weapon switcherino
		if (Input.GetKeyDown(KeyCode.Alpha1)) {
			ChangeWeapon(WeaponType.Katana);
			character.EquipWeapon(false);
			character.GetSwordTappingIcon().Initialize();
		}
		if (Input.GetKeyDown(KeyCode.Alpha2)) {
			ChangeWeapon(WeaponType.Shuriken);
			character.EquipWeapon(false);
			character.GetSwordTappingIcon().Initialize();
		}
		if (Input.GetKeyDown(KeyCode.Alpha3)) {
			ChangeWeapon(WeaponType.Nunchuck);
			character.EquipWeapon(false);
			character.GetSwordTappingIcon().Initialize();
		}
		if (Input.GetKeyDown(KeyCode.Alpha4)) {
			ChangeWeapon(WeaponType.Scythe);
			character.EquipWeapon(false);
			character.GetSwordTappingIcon().Initialize();
		}
		if (Input.GetKeyDown(KeyCode.Alpha5)) {
			ChangeWeapon(WeaponType.Axe);
			character.EquipWeapon(false);
			character.GetSwordTappingIcon().Initialize();
		}
		if (Input.GetKeyDown(KeyCode.Alpha6)) {
			ChangeWeapon(WeaponType.Staff);
			character.EquipWeapon(false);
			character.GetSwordTappingIcon().Initialize();
		}
		if (Input.GetKeyDown(KeyCode.Alpha0))
			character.EquipWeapon(true);
		if (Input.GetKeyDown(KeyCode.Alpha9))
			character.EquipWeapon(false);
	}

  private void FixedUpdate() {
    // Set debug text
    if (textMesh != null) {
      if ((EditorStateMachine.Instance != null && EditorStateMachine.Instance.debugTextOnCharacters) || (GameController.Instance != null && GameController.Instance.debugTextOnCharacters)) {
        if (!textMesh.gameObject.activeSelf) 
          textMesh.gameObject.SetActive(true);

        textMesh.transform.rotation = Quaternion.identity;
        textMesh.text = character.CurrentStateName();
      } else {
        textMesh.text = string.Empty;
      }
    }
  }

	// Runtime methods

  public void ToggleHide(bool hidden) {
    if (hidden) {
      character.Animator.SetTrigger(TriggerHash.hide);
    } else {
      character.Animator.SetTrigger(TriggerHash.move);
    }
  }

  public void ToggleTrapped(bool trapped) {
    if (trapped) {
      character.ResetPath();
      character.Animator.SetTrigger(TriggerHash.trapped);
    } else {
      character.Animator.SetTrigger(TriggerHash.untrapped);
    }
  }

  /// <summary>
  /// Casts two rays from the player's eye point, first toward the enemy's eye point and then toward
  /// its transform position; true as soon as either ray's first hit is that enemy.
  /// </summary>
  private bool LineOfSight(Character enemy) {
    Vector3 origin = Character.transform.position + this.Character.GetEyePosition();

    // Check for the player's head first
    Vector3 direction = (enemy.transform.position + enemy.GetEyePosition()) - origin;
    if (LineOfSightRaycast(enemy, origin, direction)) {
      return true;
    }

    // If head cannot be seend, check for feet
    direction = enemy.transform.position - origin;
    if (LineOfSightRaycast(enemy, origin, direction)) {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Physics.Raycast reports only the nearest hit, so any collider in between blocks the view. With
  /// the editor's enemiesCanSee flag off this returns false even on a direct hit, and every false
  /// result logs the warning.
  /// </summary>
  private bool LineOfSightRaycast(Character enemy, Vector3 origin, Vector3 direction) {
    // Raycast
    Ray ray = new Ray(origin, direction);
    RaycastHit hit;
    if (Physics.Raycast(ray, out hit)) {
      if (EditorStateMachine.Instance == null || EditorStateMachine.Instance.enemiesCanSee) {
        Character enemy_in_range = hit.collider.GetComponent<Character>();
        if (enemy_in_range != null && enemy_in_range == enemy) {
          Debug.DrawLine(origin, hit.point, Color.white, 5.0f);
          return true;
        } else {
          Debug.DrawLine(origin, hit.point, Color.red, 5.0f);
        }
      }
    }

    Debug.LogWarning("LineOfSight test didn't hit collider?");
    Debug.DrawLine(origin, origin + Vector3.Normalize(direction) * 10.0f, Color.yellow, 5.0f);
    return false;
  }

  /// <summary>
  /// For any weapon but the shuriken, the enemy must be alive, out of combat, unable to see the
  /// player and not a friend, and a door-inclusive path must reach it on the player's elevation.
  /// The shuriken instead needs line of sight, an agent not in Alert, not a friend and any path.
  /// Success stores currentEnemy and sets the matching trigger. enemy.Controller must be an
  /// AIController or the casts throw.
  /// </summary>
  public void SneakAttack(Character enemy) {
    if (character.GetWeapon().type != WeaponType.Shuriken) {
      // Check validity for an non-ranged weapon
      if (!enemy.IsDead() && !enemy.IsPreparingCombat() && !enemy.IsInCombat()) {
        if (!((AIController)enemy.Controller).CanSeePlayer()) {
          if (!((AIController)enemy.Controller).agent.isFriend) {
            // Check stealth path
            PathFinding.Node[] path = character.PathFinding.GetPathIncludeDoors(
              character.CurrentPathNode == null ? character.CurrentPositionNode : character.CurrentPathNode, 
              enemy.CurrentPositionNode,
              character);
            // The path starts at CurrentPathNode when the character has one, otherwise at its
            // position node; a null path means the enemy is unreachable.
            if (path != null) {
              // Every node on the path must share the player's elevation
              bool sameElevation = true;
              // With the player at elevation 0, one path node at elevation 1 cancels the attack.
              foreach (PathFinding.Node node in path) {
                if (node.levelNode.Elevation != character.CurrentPositionNode.Elevation) {
                  sameElevation = false;
                  break;
                }
              }

              // Check if we can reach enemy
              if (sameElevation) {
                currentEnemy = enemy;
                character.Animator.SetTrigger(TriggerHash.sneakAttack);
              }
            }
          }
        }
      }
    } else {
      // Ranged weapon check

      // Enemy is alive and line of sight is clear
      if (!enemy.IsDead() && LineOfSight(enemy) && !enemy.IsPreparingCombat() && !enemy.IsInCombat()) {
        // Enemy isn't on alert and not friend
        if (((AIController)enemy.Controller).agent.State != AIAgentState.Alert && !((AIController)enemy.Controller).agent.isFriend) {
          // Check pathing
          if (character.PathFinding.GetPathIncludeDoors(character.CurrentPositionNode, enemy.CurrentPositionNode, character) != null) {
            currentEnemy = enemy;
            character.Animator.SetTrigger(TriggerHash.rangedSneakAttack);
          }
        }
      }
    }
  }

  /// <summary>
  /// Loads the prefab listed in CharacterBuilder.weaponModels at the enum's index, copies the old
  /// swordTransform's local pose, destroys the old object, parents the new one in its place and
  /// applies the pose. WeaponType.None is rejected before anything loads.
  /// </summary>
  public void ChangeWeapon(WeaponType type) {
    if (type == WeaponType.None) {
      UnityEngine.Debug.LogError("Unknown weapon type - cannot change weapon");
      return;
    }

    UnityEngine.Debug.LogWarning("Using deprecated ChangeWeapon");
    GameObject new_weapon = (GameObject)Instantiate(Resources.Load(Paths.characterPrefabBasePath + CharacterBuilder.weaponModels[(int)type]), Vector3.zero, Quaternion.identity);
    Transform parent_transform = character.swordTransform.gameObject.transform.parent;

    // Keep local transform of old weapon
    Vector3 local_position = character.swordTransform.localPosition;
    Quaternion local_rotation = character.swordTransform.localRotation;

    // Destroy old parent
    Destroy(character.swordTransform.gameObject);

    // Replace parent and sword transform
    new_weapon.gameObject.transform.parent = parent_transform;
    character.swordTransform = new_weapon.gameObject.transform;

    // Move local transform of old weapon to new weapon
    new_weapon.transform.localPosition = local_position;
    // Applied after reparenting because assigning transform.parent keeps the world pose and
    // rewrites the local values.
    new_weapon.transform.localRotation = local_rotation;

    character.RefreshMeshRenderers();
  }

  public void WalkTo(LevelNode target) {
    this.character.WalkTo(target);
  }

  /// <summary>
  /// Returns at once unless the player is exploring and neither swing-hitting nor sneak attacking.
  /// Targets are picked only on the press frame; on later held frames only steering runs, and only
  /// when the character has no path.
  /// </summary>
  public void HandlePicking() {
    if (GamePlayer.Instance.State != GamePlayerState.Exploring) {
      return;
    }

    if (GamePlayer.Instance.Player.Character.IsSwingHitting()) {
      return;
    }

    if (GamePlayer.Instance.Player.Character.IsSneakAttacking() || GamePlayer.Instance.Player.Character.IsPreparingSneakAttack()) {
      return;
    }

    if (Input.GetMouseButton(0) && !character.IsInCombat() && !character.IsPreparingCombat() && GamePlayer.Instance.State != GamePlayerState.Combat) {
      // On held frames, a selected object that captures input while the pointer is over it keeps
      // the input and no movement is applied.
      if (GamePlayer.Instance.SelectedObject != null && !Input.GetMouseButtonDown(0)) {
        InteractableObject interactableObject = GamePlayer.Instance.SelectedObject.GetComponent<InteractableObject>();
        if (interactableObject != null) {
          if (interactableObject.ShouldCaptureInputWhileMouseOverObject() && interactableObject.IsMouseOverObject()) {
            return;
          }
        }
      }

			MeshCollider lastPick = null;
			Collectible collectible = null;
			InteractableObject interactable = null;
			Character enemy = null;
			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			if (Input.GetMouseButtonDown(0)) {
				RaycastHit[] hits = Physics.RaycastAll(ray);
				if (hits.Length > 0) {
					float rayDistance = Mathf.Infinity;
					float collectibleDistance = Mathf.Infinity;
					float interactableDistance = Mathf.Infinity;
          float enemyDistance = Mathf.Infinity;
					List<InteractableObject> interactableObjects = new List<InteractableObject>();

          // Iterate over ray hits
					foreach (var hit in hits) {
						MeshCollider mc = hit.collider.GetComponent<MeshCollider> ();
						Collectible collect = hit.collider.GetComponent<Collectible> ();
						InteractableObject io = hit.collider.GetComponent<InteractableObject> ();
            Character enemyChar = hit.collider.GetComponent<Character>();

            if (enemyChar != null)
              if (enemyChar.isPlayer || enemyChar.IsDead())
                enemyChar = null;

						// A mesh hit counts as walkable only if its normal is within about 26
						// degrees of straight up (dot above 0.9); the nearest such hit wins.
						if (mc != null && Vector3.Dot(hit.normal, Vector3.up) > 0.9f) {
							if (hit.distance < rayDistance) {
								lastPick = mc;
								rayDistance = hit.distance;
							}
						}

            if (enemyChar != null && !enemyChar.IsDead() && enemyChar.IsInteractable) {
              if (hit.distance < enemyDistance) {
                enemy = enemyChar;
                enemyDistance = hit.distance;
              }
            } else if (io != null && io.IsInteractable) {
							if (hit.distance < interactableDistance) {
								interactable = io;
								interactableDistance = hit.distance;
								// An interactable joins the list only when nearer than every
								// earlier one, so hits returned at distance 5 then 2 add both,
								// while 2 then 5 add only the first.
								interactableObjects.Add (io);
							}
						} else if (collect != null) {
							if (hit.distance < collectibleDistance) {
								collectible = collect;
								collectibleDistance = hit.distance;
							}
						}
					}

          // While in spinjitzu, enemies and interactables are skipped and the press falls through
          // to the ground branch.
          if (enemy != null && !character.IsInSpinjitzu()) {
            SneakAttack(enemy);
            GamePlayer.Instance.SelectedObject = null;
          } else if (interactableObjects.Count > 0 && !character.IsInSpinjitzu()) {
						// Sorting ascending by PickingPriority makes the lowest value win, not the
						// nearest hit.
						interactableObjects.Sort (delegate(InteractableObject a, InteractableObject b) {
							return a.PickingPriority ().CompareTo (b.PickingPriority ());
						});

						interactable = interactableObjects [0];
						interactable.OnPicked (character, Input.GetMouseButtonDown (0));
						GamePlayer.Instance.SelectedObject = interactable.gameObject;
					} else {
						// Raycast for ground
						if (lastPick != null) {
              lastMouseDownMeshCollider = lastPick;
              lastMouseDownPosition = Input.mousePosition;
              lastMouseDownWorldPosition = ray.GetPoint(rayDistance);
              lastMouseDownTime = Time.timeSinceLevelLoad;
						}
					}
				}
			}
        
			// Steering runs when nothing was picked and the character has no path or this is the
			// press frame; a press always replaces the current path.
			if (collectible == null && interactable == null && enemy == null && (!character.HasPath() || Input.GetMouseButtonDown(0))) {
				// Depending on whether the character is following a path or by double clicking,
				// the code below will reset the path and decide if the player clicked on a close to 
				// the player to move towards it or far way to run towards it. Otherwise, the character
				// falls back to its default speed and no input
					character.ResetPath();
					Vector3 position	= character.transform.position;
					Plane playerPlane	= new Plane(Vector3.up, position);

					float hitDist = 0;
					// The pointer ray meets a horizontal plane through the character, so the
					// target stays at the character's height.
					playerPlane.Raycast(ray, out hitDist);

					Vector3 targetPoint = ray.GetPoint(hitDist);
					Vector3 targetVect	= targetPoint - position;
					Vector3 dir			= Vector3.Normalize(targetVect);

					// With minimum 1 and maximum 5, a distance of 3 gives (3 - 1) / 4 = 0.5, while
					// 0.5 clamps to 0 and 9 clamps to 1; the curve value there scales the
					// profile's base speed.
					float value = (Mathf.Clamp (targetVect.magnitude, movementSpeedMinimumDistance, movementSpeedMaximumDistance) - movementSpeedMinimumDistance) / (movementSpeedMaximumDistance - movementSpeedMinimumDistance);
					character.Speed = GameController.Instance.PlayerProfile.MovementSpeed * movementSpeed.Evaluate (value);

					character.MoveTowards (dir, character.Speed, float.MaxValue);
					character.inputVector = targetVect;

					// Debug ray
					Debug.DrawLine(position, targetPoint, Color.red);
          GamePlayer.Instance.SelectedObject = null;
			} else {
				character.Speed = GameController.Instance.PlayerProfile.MovementSpeed;
				character.inputVector = Vector3.zero;
			}
    } else {
			character.Speed = GameController.Instance.PlayerProfile.MovementSpeed;
			character.inputVector = Vector3.zero;
    }

    // Handle if tap
    if (Input.GetMouseButtonUp(0)) {
      // If mouse greater than threshold (so we don't get unintentional movement)
      if (Vector3.Distance(Input.mousePosition, lastMouseDownPosition) < 10.0f) {
        // If less than duration we are tapping
        if (Time.timeSinceLevelLoad - lastMouseDownTime < tapMaxDuration) {
          // Clicked on meshcollider
          if (lastMouseDownMeshCollider != null) {  
					  // A tap is a release within 10 pixels and tapMaxDuration of the last ground
					  // press; the character walks there only if a door-ignoring path with fewer
					  // than 12 nodes exists.
					  LevelNode node = LevelHelper.Vector3ToNode (lastMouseDownWorldPosition, GamePlayer.Instance.Level.Nodes);
						PathFinding.Node[] path = character.PathFinding.GetPathIgnoreDoors (character.CurrentPositionNode, node, character);
					  if (path != null && path.Length < 12) {
              WalkTo(node);
              GamePlayer.Instance.SelectedObject = null;
					  }
          }
        }
      }
    }
	}
}
