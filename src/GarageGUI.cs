/*
 * Runs a garage screen where the player browses vehicle definitions, previews a spinnable 3D
 * model, spends blueprints to unlock a vehicle, levels up unlocked ones and chooses one to drive.
 * Awake records the blueprint icon positions, picks the starting vehicle, raises the quality level
 * and wires the buttons. SelectVehicle then rebuilds the model and every status widget for
 * currentVehicleID and is called again after each change. Unlock and LevelUp are coroutines that
 * write to the shared PlayerProfile, save it, redraw through SelectVehicle and then wait for a
 * particle effect to end before destroying it. Update turns arrow keys and mouse drags into
 * browsing and spinning with inertia, while upgradeInProgress holds off browsing and unlocking
 * during an unlock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VacuumShaders.MeshMaterializer;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Melbevia.Localization;

public class GarageGUI : MonoBehaviour
{
    /// <summary>
    /// Its Localize component, not the text itself, is updated by SelectVehicle with a key built
    /// from the definition id.
    /// </summary>
    public Text vehicleLabel;   
    
    public GameObject vehicleContainer;
    public Camera vehicleCamera;

    public Button nextVehicleButton;
    public Button previousVehicleButton;
    public Button unlockVehicleButton;
    public Button upgradeVehicleButton;
    public Button selectVehicleButton;

    public Image lockedImage;
    
    public GameObject blueprints;
    public GameObject progress;
    /// <summary>
    /// The icons double as the unlock animation: Unlock flies them away and SelectVehicle restores
    /// them to bluePrintPositions.
    /// </summary>
    public Image[] blueprintImages;
    /// <summary>
    /// Replaced in Awake by the icons' starting world positions, so any inspector values are
    /// overwritten.
    /// </summary>
    public Vector3[] bluePrintPositions;
 	
 	public Image speedSprite;
 	public Image healthSprite;
 	public Image damageSprite;
 	
 	public Text blueprintLabel;
 	public Image driveVehicleImage;
 	public Button driveVehicleButton;

 	public Image levelProgressSprite;
 	public Text vehicleLevelLabel;
 	
 	public GameObject levelUpFX;

 	public Material lockedVehicleMaterial;

    /// <summary>
    /// Sign of the coasting spin, +1 or -1, taken from the last drag direction.
    /// </summary>
    private int i_direction = 1;
    /// <summary>
    /// Holds the negated "Mouse X" axis value from the previous drag frame and is compared against
    /// the current value.
    /// </summary>
    private float f_lastX;
    /// <summary>
    /// Spin speed; multiplied by f_spinfactor it gives degrees per frame. It is set by drags and by
    /// Unlock, then damped while the mouse is up.
    /// </summary>
    private float f_difX = 0;
    
    /// <summary>
    /// Per-frame decay while coasting: Unlock's kick of 3.6 falls below f_min (0.03) after about
    /// 118 frames, since 0.96^118 is about 0.008.
    /// </summary>
    private float f_damp = 0.96f;

	private float f_min = .03f;
    private float f_spinfactor = 5f;

    /// <summary>
    /// Set by Unlock and LevelUp while they change the profile; the browse and unlock handlers
    /// ignore clicks while it is true.
    /// </summary>
    private bool upgradeInProgress;
    private GameObject vehicle;
   	private TopBar topBar;	
	private int currentVehicleID;

	// ease of movement & tap chord detection properties 
	private Vector3 mouseDownPosition = Vector3.zero; 
	private Vector3 vehicleEuler = Vector3.zero;
	/// <summary>
	/// A 40 degree yaw that SelectVehicle applies to the container after every rebuild.
	/// </summary>
	private Vector3 defaultVehicleRotation = new Vector3(0, 40f, 0); 
    private bool mouseDownOnVehicle;
	private float mouseDownTime;
	/// <summary>
	/// A release within 0.2 s of pressing on the vehicle counts as a tap and replays the vehicle
	/// animation.
	/// </summary>
	private float mouseClickTimeThreshold = .2f;
	
	private TraversalTeaserGUI traversalTeaserGUI;
	
	/// <summary>
	/// Saved in Awake before the garage raises the quality level, and restored in OnDestroy.
	/// </summary>
	private int oldQualityLevel;
	  
	void Awake()
	{
        AnalyticsEvents.LogLoadScene("Garage");

		topBar = GameObject.FindObjectOfType<TopBar>();
		
        int counter = 0;
		// The array is sized to match blueprintImages so that index i always lines up with icon i.
		bluePrintPositions = new Vector3[blueprintImages.Length];
		foreach(Image image in blueprintImages)
		{
		    Vector3 position = image.gameObject.transform.position;
		    bluePrintPositions[counter] = position;
		    counter++;
		}
		
		// Starts on the profile's chosen vehicle, with a negative id clamped to 0.
		currentVehicleID = GameController.Instance.PlayerProfile.VehicleID;
		if(currentVehicleID < 0)
		{
		    currentVehicleID = 0;
		}
		// A pending newly unlocked vehicle takes priority, and its entry is removed from the
		// shared static list after use.
		if(PlayerProfile.newlyUnlockedVehicles.Count > 0)
		{
		    currentVehicleID = PlayerProfile.newlyUnlockedVehicles[0];
		    PlayerProfile.newlyUnlockedVehicles.Remove(PlayerProfile.newlyUnlockedVehicles[0]);
		}
		
		oldQualityLevel = QualitySettings.GetQualityLevel();
		// The quality index is looked up by name. The previous level is kept first so that leaving
		// the garage undoes the change.
		int qualityLevel = Array.IndexOf(QualitySettings.names, "Beautiful");
		QualitySettings.SetQualityLevel(qualityLevel, true);
		
		// Builds the first model and widgets before any button can be pressed.
		SelectVehicle();		
		
		previousVehicleButton.onClick.AddListener(() =>
        {
            if (!upgradeInProgress)
            {
                // MyNinjaGUI steps the id with the definition count as its bound, and the new id
                // is redrawn at once.
                MyNinjaGUI.Decrement(ref currentVehicleID, VehicleDefinition.vehicleDefinitions.Count, false);
                SelectVehicle();
            }
        });
        nextVehicleButton.onClick.AddListener(() =>
        {
            if (!upgradeInProgress)
            {
                MyNinjaGUI.Increment(ref currentVehicleID, VehicleDefinition.vehicleDefinitions.Count, false);
                SelectVehicle();
            }
        });
        
        unlockVehicleButton.onClick.AddListener(() =>
        {
            if (!upgradeInProgress)
            {
                StartCoroutine(Unlock());
            }
        });
        upgradeVehicleButton.onClick.AddListener(() =>
        {
            StartCoroutine(LevelUp());
        });
        
        // Saving the id makes profile.VehicleID equal to currentVehicleID, so the redraw hides the
        // select button again.
        selectVehicleButton.onClick.AddListener(() => { 
            GameController.Instance.PlayerProfile.VehicleID = this.currentVehicleID;
            GameController.Instance.PlayerProfile.Save();
            SelectVehicle();
        });
	}
	
	public void OnDestroy()
	{
	    QualitySettings.SetQualityLevel(oldQualityLevel, true);
	}
    
    IEnumerator Unlock()
    {	        
        upgradeInProgress = true;

        PlayerProfile profile = GameController.Instance.PlayerProfile;
        VehicleDefinition def = VehicleDefinition.vehicleDefinitions[currentVehicleID];
        // Each visible icon flies to the lock image over 1.2 s, launched 0.1 s apart. For 3 icons
        // the last launches at 0.2 s and lands at 1.4 s, which is when the 0.3 s of loop waits
        // plus the 1.1 s wait below run out.
        foreach (Image image in blueprintImages)
        {
            if (image.enabled)
            {
                Vector3 targetPos = lockedImage.gameObject.transform.position;
                Vector3 fromPos = image.gameObject.transform.position;

                FlyBluePrint(fromPos, targetPos, 1.2f, image.gameObject);
                yield return new WaitForSeconds(0.1f);
            }
        }
        yield return new WaitForSeconds(1.1f);

        // Only the definition's requirement is taken from BlueprintCount, so any extra blueprints
        // stay banked. The profile is saved before the redraw.
        profile.UnlockVehicle(currentVehicleID);
        profile.BlueprintCount -= def.blueprints;
        profile.Save();
        
        // Rebuilding here replaces the locked-material model with a normally shaded one before the
        // celebration starts.
        SelectVehicle();
        
        i_direction = 1;
        // The kick gives 3.6 × 5 = 18 degrees on the first frame, and Update damps it while the
        // mouse is up.
        f_difX = 3.6f;
        vehicle.GetComponent<Vehicle>().Animate(5f);
        AudioPlayer.PlaySound("ui/button/shing");
        AudioPlayer.PlaySound("music/level/up");
        GameObject levelupFXGO = Instantiate(this.levelUpFX, vehicle.transform.position, vehicle.transform.rotation) as GameObject;
        ParticleSystem[] levelupFXParticles = levelupFXGO.GetComponentsInChildren<ParticleSystem>();
        
        // Cleared before the particle wait so browsing resumes while the effect is still playing.
        upgradeInProgress = false;
        
        // Polls once per frame until no particle system in the effect reports IsAlive, then
        // destroys the instance. With no particle systems the loop exits after one frame.
        bool particlesAlive = true;
        while (particlesAlive)
        {
            particlesAlive = false;
            for (int i = 0; i < levelupFXParticles.Length; i++)
            {
                particlesAlive |= levelupFXParticles[i].IsAlive();
            }
            yield return null;
        }
        Destroy(levelupFXGO);
    }

    public void FlyBluePrint(Vector3 from, Vector3 to, float duration, GameObject go)
    {
        StartCoroutine(DoFly(from, to, duration, go));
    }

    /// <summary>
    /// Moves linearly by the elapsed fraction of duration. The object is never snapped to exactly
    /// `to`; it is deactivated instead, and SelectVehicle reactivates and repositions it.
    /// </summary>
    private IEnumerator DoFly(Vector3 from, Vector3 to, float duration, GameObject go)
    {
        AudioPlayer.PlaySound("fx/stud/eject");
		float startTime = Time.time;
		go.transform.position = from;
        while (Time.time - startTime < duration)
        {
            float t = (Time.time - startTime) / duration;
            go.transform.position = Vector3.Lerp(from, to, t);
            yield return 0;
        }
        AudioPlayer.PlaySound("props/stud/pickup");
        go.SetActive(false);
    }
    
    /// <summary>
    /// Raises the level by one and saves it immediately. There is no blueprint or token deduction
    /// in this method.
    /// </summary>
    IEnumerator LevelUp()
    {
        upgradeInProgress = true;
        PlayerProfile profile = GameController.Instance.PlayerProfile;
        profile.VehicleLevels[currentVehicleID]++;
        profile.Save();

        // The effect is spawned at the current model's transform before SelectVehicle destroys
        // that model and builds a fresh one.
        GameObject levelupFXGO = Instantiate(this.levelUpFX, vehicle.transform.position, vehicle.transform.rotation) as GameObject;
        ParticleSystem[] levelupFXParticles = levelupFXGO.GetComponentsInChildren<ParticleSystem>();
        
        SelectVehicle();
        
        upgradeInProgress = false;
        
        bool particlesAlive = true;
        while (particlesAlive)
        {
            particlesAlive = false;
            for (int i = 0; i < levelupFXParticles.Length; i++)
            {
                particlesAlive |= levelupFXParticles[i].IsAlive();
            }
            yield return null;
        }
        Destroy(levelupFXGO);
    }

    void Update()
    {
    	// handle keyboard events
    	if(Input.GetKeyDown(KeyCode.LeftArrow)){previousVehicleButton.onClick.Invoke();}
    	if(Input.GetKeyDown(KeyCode.RightArrow)){nextVehicleButton.onClick.Invoke();}
    	    	
    	// Dragging and coasting only happen for unlocked vehicles.
    	if (GameController.Instance.PlayerProfile.UnlockedVehicles.Contains(currentVehicleID))
    	{
    	    if (Input.GetMouseButton(0) && topBar.isSettingsBoxActive == false)
    	    {
	    	    RaycastHit hit;
		        // The raycast runs each held frame until it hits any collider carrying a Vehicle
		        // component. The animation then plays on the displayed model this.vehicle, not on
		        // the hit object.
		        if (!mouseDownOnVehicle && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
		        {
		            Vehicle vehicle = hit.collider.GetComponent<Vehicle>();
		            if (vehicle != null)
		            {
		            	Debug.Log("MouseDownOnVehicle");
		            	mouseDownOnVehicle = true;
		            	mouseDownTime  = Time.time;
			            this.vehicle.GetComponent<Vehicle>().Animate(2.5f);
		            	
		            	// prepare for possible rotate initializer
		            	mouseDownPosition = Input.mousePosition;
		            	vehicleEuler = vehicleContainer.transform.eulerAngles;
		            }
		        }
    	    	// The press frame resets the speed, so a new touch stops any coasting.
    	    	if(Input.GetMouseButtonDown(0)){	
    	    		f_difX = 0f;	
    	    	}else if(mouseDownOnVehicle)
    	    	{
    	    		// f_lastX is stored negated. For example, an axis of 0.4 on two frames gives
    	    		// |-0.4 - 0.4| = 0.8 and a turn of -4 degrees with direction -1.
    	    		f_difX = Mathf.Abs(f_lastX - Input.GetAxis("Mouse X"));
	    	    	Debug.Log("F_difX:" + f_difX.ToString());
	    	    	if(f_lastX < Input.GetAxis("Mouse X"))
			        {
			            i_direction = -1;
			            vehicleContainer.transform.Rotate(Vector3.up, -f_difX * f_spinfactor);
			        }
	    	    	if(f_lastX > Input.GetAxis("Mouse X"))
			        {
			            i_direction = 1;
			            vehicleContainer.transform.Rotate(Vector3.up, f_difX * f_spinfactor);
			        }
			        f_lastX = -(Input.GetAxis("Mouse X"));
    	    	}
    	    }else if(mouseDownOnVehicle){
    	    	if(Time.time - mouseDownTime < mouseClickTimeThreshold){
		            this.vehicle.GetComponent<Vehicle>().Animate(2.5f);
    	    	}
    	    	mouseDownOnVehicle = false;
    	    }
    	    else 
	        {
	            // Coasting decays geometrically until the speed drops under f_min, then stops at
	            // zero.
	            if (f_difX > f_min)
	            {
	                f_difX *= f_damp;
	            }
	            else
	            {
	                f_difX = 0f;
	            }
    
	            vehicleContainer.transform.Rotate(Vector3.up, f_difX * i_direction * f_spinfactor);
	        }
    	}
    }

    
    void SelectVehicle()
    {
        // Any previous model is destroyed first so that only one vehicle sits in the container.
        if (vehicle)
        {
            Destroy(vehicle);
            vehicle = null;
        }

        // Both action buttons start hidden and are re-enabled below only when their conditions
        // hold.
        unlockVehicleButton.gameObject.SetActive(false);
        upgradeVehicleButton.gameObject.SetActive(false);
        
        int id = currentVehicleID;

        VehicleDefinition def = VehicleDefinition.vehicleDefinitions[id];
        vehicle = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Vehicles/" + def.model));
        vehicle.transform.SetParent(vehicleContainer.transform, false);
        vehicle.transform.localScale = Vector3.one;
        // Per-vehicle sizing goes on the container while the model itself stays at unit scale.
        vehicleContainer.transform.localScale = Vector3.one * def.garageScale;
        
        Localize localized = vehicleLabel.GetComponent<Localize>();
        // The key is 1-based: a definition id of 0 gives "VEHICLE_1".
        string locKey = "VEHICLE_" + (def.id + 1);
        localized.UpdateKey(locKey);
        
        PlayerProfile profile = GameController.Instance.PlayerProfile;

        int bp = 0;
        int blueprintsRequired = def.blueprints;
        if (profile.UnlockedVehicles.Contains(id))
        {
            selectVehicleButton.gameObject.SetActive(profile.VehicleID != currentVehicleID);
                        
            bp = blueprintsRequired;

            blueprints.SetActive(false);
            progress.SetActive(true);
            
            
            lockedImage.gameObject.SetActive(false);
            
            driveVehicleImage.sprite = Resources.Load<Sprite>(Paths.vehicleIcon + id);
            driveVehicleButton.onClick.AddListener(() => { 
		    	if(traversalTeaserGUI == null)
		    	{
					traversalTeaserGUI = ((GameObject) GameObject.Instantiate(Resources.Load("Prefabs/GUI/TraversalTeaserGUI"))).GetComponent<TraversalTeaserGUI>();
					// Closing the teaser drives the vehicle: the traversal state loads its scene.
					traversalTeaserGUI.OnClose = () => GameController.Instance.SetState(GameController.Instance.GetComponent<GameControllerStateTraversalGame>());
				}				
            });
            
			// The level bar fills in steps of twentieths: 10 tokens gives 0.5, and a vehicle with
			// no token entry shows 0.
			float tokens = GameController.Instance.PlayerProfile.VehicleTokens.ContainsKey(currentVehicleID) ? GameController.Instance.PlayerProfile.VehicleTokens[currentVehicleID] : 0;
			levelProgressSprite.fillAmount = tokens / 20f;
			vehicleLevelLabel.text = profile.VehicleLevels[id].ToString();
			
			
			// Upgrade is offered only when both dictionaries hold the id and the stored level is
			// below the level PlayerProfile.VehicleLevelForTokens derives from the token count.
			if(profile.VehicleLevels.ContainsKey(id) && profile.VehicleTokens.ContainsKey(id)
				&& profile.VehicleLevels[id] < PlayerProfile.VehicleLevelForTokens(profile.VehicleTokens[id]))
			{
				upgradeVehicleButton.gameObject.SetActive(true);
			}
			

        }
        else
        {
            selectVehicleButton.gameObject.SetActive(false);
            // Only the profile's next vehicle shows collected blueprints. Other locked vehicles
            // keep bp at 0 and show every icon dark.
            if (profile.NextVehicleID == id)
            {
                bp = profile.BlueprintCount;
                if (bp >= def.blueprints)
                {
                    unlockVehicleButton.gameObject.SetActive(true);
                }
            }
            
            blueprints.SetActive(true);
            int bpCounter = 0;
            // Undoes DoFly, which moved the icons and deactivated them.
            foreach (Image image in blueprintImages)
            {
                Vector3 position = bluePrintPositions[bpCounter];
                image.gameObject.transform.position = position;
                image.gameObject.SetActive(true);
                bpCounter++;
            }
            
            
                        
            
            progress.SetActive(false);
            
            lockedImage.gameObject.SetActive(true);
            // With 4 required and 2 collected, icons 0 and 1 are white, icons 2 and 3 are black at
            // alpha 150/255, and the rest are hidden. A count above the requirement just leaves
            // all required icons white.
            for (int i = 0; i < blueprintsRequired; i++)
            {
                blueprintImages[i].enabled = true;
                blueprintImages[i].color = i < bp ? Color.white : (Color) new Color32(0, 0, 0, 150);
            }
            for (int i = blueprintsRequired; i < blueprintImages.Length; i++)
            {
                blueprintImages[i].enabled = false;
            }

            // Every mesh of a locked model is given lockedVehicleMaterial.
            MeshRenderer[] renderers = vehicle.GetComponentsInChildren<MeshRenderer>();
	        foreach(MeshRenderer renderer in renderers)
	        {
	        	renderer.material = lockedVehicleMaterial;
	        }
        }

        
        // Stats are indexed by level, with 0 when the vehicle has no level entry, and read as
        // percentages: a speed of 75 fills 0.75.
        int level = profile.VehicleLevels.ContainsKey(id) ? profile.VehicleLevels[id] : 0;
		speedSprite.fillAmount = def.speed[level] / 100f;
		healthSprite.fillAmount = def.health[level] / 100f;
		damageSprite.fillAmount = def.damage[level] / 100f;
		
		vehicleContainer.transform.eulerAngles = defaultVehicleRotation;
    }
}
