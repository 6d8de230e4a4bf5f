/*
 * Runs a loot chest that the player opens either by holding the mouse on it and releasing inside
 * the bar's timing window, or at once by entering it in Spinjitzu. OnPicked walks the character to
 * the chest or calls OnEnter, which starts the hold and moves State from Closed to Unlocking.
 * OnUpdate then settles the hold as Opened or back to Closed, and OnExit cancels it. Opening runs
 * the SpawnStuds coroutine, which shows a progress counter, throws studs and may drop a blueprint
 * or heal the player.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Chest : InteractableObject {
    /// <summary>
    /// State only moves forward to Opened; a failed or cancelled hold returns to Closed so the
    /// chest can be tried again.
    /// </summary>
    public enum ChestState {
        Closed,
        Unlocking,
        Opened,
    }

    public string ChestOpenAudioEvent;

    public ChestType chestType;

    public ParticleSystem spawnFx;

    Animator animator;
    PressAndHoldBar pressAndHoldBar;

    public ChestState State;

    /// <summary>
    /// Together with maxStuds, this bounds the stud count rolled in OnInitialize, and both ends are
    /// inclusive.
    /// </summary>
    public int minStuds = 12;

    public int maxStuds = 15;

    /// <summary>
    /// This is the chance a Wood chest drops a blueprint, compared against a uniform roll in [0,1].
    /// </summary>
    public float bluePrintPayoutSilver = 0.15f;

    /// <summary>
    /// This is the chance a Gold chest drops a blueprint; only Wood and Gold chest types are
    /// checked for a drop.
    /// </summary>
    public float bluePrintPayoutGold = 0.35f;

    /// <summary>
    /// Rolled once per chest in OnInitialize and read by SpawnStuds for both the stud count and the
    /// fan angles.
    /// </summary>
    int numberOfStuds = 15;

    public override int PickingPriority() {
        return 11;
    }

    protected override void OnInitialize() {
        State = ChestState.Closed;
        isHighlightable = true;
        animator = GetComponentInChildren<Animator>();
        animator.SetBool("Triggered", false);
        // The integer Random.Range excludes its upper bound, so the +1 makes maxStuds reachable;
        // with 12 and 15 the result is 12 to 15.
        numberOfStuds = UnityEngine.Random.Range(minStuds, maxStuds + 1);

        pressAndHoldBar = GetComponentInChildren<PressAndHoldBar>();
    }

    /// <summary>
    /// Only a hold in progress needs work; while the button stays down and the bar is unfinished,
    /// nothing happens this frame.
    /// </summary>
    protected override void OnUpdate() {
        if (State != ChestState.Unlocking)
            return;

        // A bar that runs to the end without a release counts as a failed attempt and resets the
        // chest to Closed.
        if (pressAndHoldBar.IsDone) {
            pressAndHoldBar.Show(false);
            State = ChestState.Closed;
            animator.SetBool("Triggered", false);
            GamePlayer.Instance.SelectedObject = null;

            AnalyticsEvents.LogChestOpen(false);
            AudioPlayer.StopSound("props/trap/hold", gameObject);
            return;
        }

        // The attempt is judged on the frame the button is released: inside the bar's window it
        // succeeds, otherwise it fails.
        if (!Input.GetMouseButton(0)) { 
            if (pressAndHoldBar.IsInWindow) {
                AudioPlayer.PlaySound("props/trap/deactivate/success", gameObject);
                pressAndHoldBar.Show(false);
                animator.SetBool("Triggered", true);
                State = ChestState.Opened;
                isHighlightable = false;    
                GamePlayer.Instance.SelectedObject = null;

                AudioPlayer.PlaySound(ChestOpenAudioEvent, gameObject);

                if(OnInteract != null)
			    {
				    OnInteract(GameController.Instance.CurrentLevel, this);
			    }   
                // StartCoroutine runs SpawnStuds up to its first yield right away, so its progress
                // counter is read before PickupLoot below records this chest.
                StartCoroutine(SpawnStuds());

                //tell level the number of objects you found
                GamePlayer.Instance.Level.ChunkDB.PickupLoot(levelNode.ObjectTypes[0]);

                AnalyticsEvents.LogChestOpen(true);
            }
            else {
                AudioPlayer.PlaySound("props/generic/fail", gameObject);
                pressAndHoldBar.Show(false);
                State = ChestState.Closed;
                animator.SetBool("Triggered", false);
                GamePlayer.Instance.SelectedObject = null;

                AnalyticsEvents.LogChestOpen(false);
            }
            // Reached by both the success and the failure branch, so the hold loop sound never
            // outlives the attempt.
            AudioPlayer.StopSound("props/trap/hold", gameObject);
            return;
        }
    }

    /// <summary>
    /// Shows "picked/total" over every chest type, waits for the spawn effect, fans the studs out
    /// one by one, and then rolls the blueprint and stamina rewards.
    /// </summary>
    IEnumerator SpawnStuds() {
        
        AnimatedNumberFX an = 
            ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/FXs/AnimatedNumberChestsFX"))).GetComponent<AnimatedNumberFX>();

        int numObjects = GameController.Instance.CurrentLevel.ChunkDB.GetNumObjectsOfType(LevelNodeObjectType.WoodChest);
        numObjects += GameController.Instance.CurrentLevel.ChunkDB.GetNumObjectsOfType(LevelNodeObjectType.MetalChest);
        numObjects += GameController.Instance.CurrentLevel.ChunkDB.GetNumObjectsOfType(LevelNodeObjectType.GoldChest);

        int numPickedObjects = GameController.Instance.CurrentLevel.ChunkDB.GetNumObjectOfTypePicked(LevelNodeObjectType.WoodChest);
        numPickedObjects += GameController.Instance.CurrentLevel.ChunkDB.GetNumObjectOfTypePicked(LevelNodeObjectType.MetalChest);
        numPickedObjects += GameController.Instance.CurrentLevel.ChunkDB.GetNumObjectOfTypePicked(LevelNodeObjectType.GoldChest);
        // This chest is not yet recorded as picked when the count is taken, so it is added here;
        // with 2 of 5 chests already picked the text reads "3/5".
        numPickedObjects += 1;

        an.SetText(
            gameObject.transform,
            numPickedObjects.ToString() + "/" + numObjects.ToString(),
            false
        );

        GameObject studPrefab = Resources.Load<GameObject>("Prefabs/Knob_Pickup");
        Transform parent = GameController.Instance.LevelVisualizer.levelRoot.transform;

        spawnFx.gameObject.SetActive(true);
        // The studs come out only after this delay, which lets spawnFx play first.
        yield return new WaitForSeconds(0.85f);

        if(chestType == ChestType.Gold){
            GamePlayer.Instance.ScreenFlash.FlashAlpha(0.5f, 0.5f, Color.yellow);
        }

        for (int i = 0; i < numberOfStuds; i++) {
            // The value passed with each eject event rises as the studs run out: with 15 studs it
            // is 1 + 1/16 for the first and 1 + 1/2 for the last.
            Fabric.EventManager.Instance.PostEvent("fx/stud/eject", (Fabric.EventAction)32,
                                                            1.0f + (1.0f/((numberOfStuds - i) + 1.0f)));
            AudioPlayer.PlaySound("fx/stud/eject", null);
			// The angles fill the half turn from PI to 2PI, centred in equal slices; with 4 studs,
			// stud 0 lands at 1.125 PI and stud 3 at 1.875 PI.
			float angle = Mathf.PI + ((i + 0.5f) / numberOfStuds) * Mathf.PI;
            StartCoroutine(SpawnStudAtAngle(angle, studPrefab, parent));
            yield return new WaitForSeconds(0.1f);
        }

        var profile = GameController.Instance.PlayerProfile;
        // A blueprint can drop only while another vehicle is left to unlock and the count still
        // needed for the next vehicle has not been reached.
        if(profile.HasRemainingUnlockedVehicles && 
            profile.ShowGarageInTopBar && 
            profile.BlueprintCount < VehicleDefinition.GetBlueprintsToUnlockID(profile.NextVehicleID)){

            float r = UnityEngine.Random.value;
            if(((chestType == ChestType.Wood) && (r <= bluePrintPayoutSilver)) ||
                ((chestType == ChestType.Gold) && (r <= bluePrintPayoutGold))){
                StartCoroutine(SpawnBlueprint(parent));
            }
        }

        int stamLevel = profile.StaminaLevel;
        // The heal chance is StaminaLevel/20, so level 5 gives 25%, and it applies only when the
        // health bar is not already full.
        if(stamLevel > 0 && UnityEngine.Random.value < stamLevel/20.0f && (GamePlayer.Instance.Player.Character.healthBar.imageFill.fillAmount < 1)){
            GamePlayer.Instance.Player.Character.Health += 25;
            GamePlayer.Instance.ScreenFlash.FlashAlpha(0.5f, 0.5f, Color.red);
        }


    }

    /// <summary>
    /// Throws the blueprint straight up and keeps its collider off while it is airborne, then hands
    /// it to its own attraction once it falls back near the chest.
    /// </summary>
    IEnumerator SpawnBlueprint(Transform parent) {
        GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Blueprint"), transform.position + new Vector3(0, 1, 0), Quaternion.identity);
        go.transform.parent = parent;
        go.GetComponentInChildren<Blueprint>().levelNode = levelNode;
        Blueprint blueprint = go.GetComponent<Blueprint>();
        blueprint.SetAttracted();

        Rigidbody rigidbody = go.AddComponent<Rigidbody>();
        Vector3 forceVector = Vector3.up * 6.5f;
        rigidbody.AddForce(forceVector, ForceMode.VelocityChange);
        go.GetComponent<BoxCollider>().enabled = false;

        // The object starts 1 unit above the chest, so this loop lasts through the rise and the
        // fall until it drops below 0.5 above the chest's base.
        while (go.transform.position.y >= (transform.position.y + 0.5f)) {
            yield return null;
        }

        go.GetComponent<BoxCollider>().enabled = true;
        // The temporary Rigidbody is removed once the collider is back on, so physics stops moving
        // the object before StartAttract takes over.
        Destroy(go.GetComponent<Rigidbody>());
        blueprint.StartAttract();
    }

	/// <summary>
	/// Works like SpawnBlueprint, but starts the stud 0.5 units out along the given angle and
	/// throws it outward as well as up.
	/// </summary>
	IEnumerator SpawnStudAtAngle(float angle, GameObject prefab, Transform parent) {
		GameObject go = (GameObject)Instantiate(prefab, transform.position
                    + new Vector3(0, 1, 0) + LevelHelper.VectorForAngle(angle) * 0.5f, Quaternion.identity);
		go.transform.parent = parent;
		go.GetComponentInChildren<Studs>().levelNode = levelNode;
		Studs stud = go.GetComponent<Studs>();
        stud.SetAttracted();

		Rigidbody rigidbody = go.AddComponent<Rigidbody>();
        // Adding up*4 before normalizing keeps the throw mostly vertical, with a speed change of
        // 4.5 in the combined direction.
        Vector3 forceVector = (LevelHelper.VectorForAngle(angle) + Vector3.up * 4).normalized * 4.5f;
		rigidbody.AddForce(forceVector, ForceMode.VelocityChange);
        go.GetComponent<BoxCollider>().enabled = false;

        while (go.transform.position.y >= (transform.position.y + 0.5f)) {
			yield return null;
		}

        go.GetComponent<BoxCollider>().enabled = true;
		Destroy(go.GetComponent<Rigidbody>());
        stud.StartAttract();

	}

    /// <summary>
    /// Entering does nothing unless the chest is Closed, so an open chest or a hold already in
    /// progress is never restarted.
    /// </summary>
    protected override void OnEnter(Character character) {
        if(State != ChestState.Closed) {
            return;
        }

		if(!character.IsInSpinjitzu()) {
		    GamePlayer.Instance.SelectedObject = gameObject;

            // The hold starts only if the button is already down over the chest as the character
            // arrives; otherwise the chest is only selected.
            if(Input.GetMouseButton(0) && IsMouseOverObject()) {
                State = ChestState.Unlocking;
                pressAndHoldBar.Show(true);
			    if(character.Animator.GetBool(VarHash.isMoving))
			    {
				    character.Animator.SetBool(VarHash.isMoving, false);
			    }
                AudioPlayer.PlaySound("props/trap/hold", gameObject);


            }
		}
		else
		{
			// Spinjitzu skips the press-and-hold bar and runs the same opening steps as a
			// successful release in OnUpdate.
			animator.SetBool("Triggered", true);
			State = ChestState.Opened;
			isHighlightable = false;    
			GamePlayer.Instance.SelectedObject = null;

			AudioPlayer.PlaySound(ChestOpenAudioEvent, gameObject);

			if(OnInteract != null)
			{
				OnInteract(GameController.Instance.CurrentLevel, this);
			}   
			StartCoroutine(SpawnStuds());

			//tell level the number of objects you found
			GamePlayer.Instance.Level.ChunkDB.PickupLoot(levelNode.ObjectTypes[0]);
		}
    }

    /// <summary>
    /// Leaving the trigger zone mid-hold cancels the attempt, and the hold sound is stopped
    /// whatever the state.
    /// </summary>
    protected override void OnExit(Character character) {
        if(State == ChestState.Unlocking) {
            pressAndHoldBar.Show(false);
            State = ChestState.Closed;
            animator.SetBool("Triggered", false);
        }
        AudioPlayer.StopSound("props/trap/hold", gameObject);
    }

    /// <summary>
    /// An opened chest only clears the selection; otherwise the character walks over, and the
    /// attempt begins in OnEnter once it arrives in the zone.
    /// </summary>
    public override void OnPicked(Character character, bool tapDown) {
        if(State == ChestState.Opened) {
            GamePlayer.Instance.SelectedObject = null;
            return;
        }

        if(!playerIsInTriggerZone) {
            character.Controller.WalkTo(levelNode);
        }
        else {
            OnEnter(character);
        }
    }

    public override bool ShouldCaptureInputWhileMouseOverObject() {
        return true;
    }
}
