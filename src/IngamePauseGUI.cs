/*
 * Builds the in-game pause window when it wakes: it fills a row of crystal markers and a row of
 * chest markers from mission stats, shows team portraits rendered to textures, and wires the OK
 * and cancel buttons. Each marker is a prefab instance placed along the width of one of two guide
 * images, and both guides are hidden at the end so only the spawned markers show. Both buttons
 * destroy the window, and OK first opens a quit confirmation whose callbacks go to the current
 * playing state. OnDestroy releases the portrait textures and the localization subscription made
 * in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class IngamePauseGUI : MonoBehaviour 
{
	public Canvas windowCanvas;
	public Canvas backdropCanvas;
	
	public Image objectContainerImage1;
	public Image objectContainerImage2;
	
	public Text studsCounterText;
	public Image studsCounterImage;
	
	public Button buttonOK;
	public Button buttonCancel;
	
	public NinjaPortrait[] portraits;
	
	private bool objectsListed = false;
	
	public Action onOKAction = null;
	/// <summary>
	/// Invoked by the cancel button just before the window destroys itself.
	/// </summary>
	public Action onCancelAction = null;
	
	void Awake() 
	{
		// A higher sorting order draws on top, so the window (2000) renders over its backdrop
		// (1000).
		windowCanvas.sortingOrder = 2000;
		backdropCanvas.sortingOrder = 1000;
		
		OnLocalize();
		// Subscribed on the localization singleton; OnDestroy removes it again so the singleton
		// stops calling into this destroyed component.
		Melbevia.Localization.Localization.Instance.LocalizationChanged += OnLocalize;
		
		buttonOK.onClick.AddListener(() =>
			{
				AudioPlayer.PlaySound("ui/button/sword/shing");
				
				// The confirmation dialog is loaded from Resources and given the current state's
				// quit handlers; the casts require GameController's current state to be a
				// GameControllerStatePlaying, or they throw InvalidCastException.
				GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/GUI/ConfirmQuitGUI")) as GameObject;
				ConfirmQuitGUI gui = go.GetComponent<ConfirmQuitGUI>();
				gui.onOKAction = ((GameControllerStatePlaying)GameController.Instance.currentState).ConfirmQuit;
				gui.onCancelAction = ((GameControllerStatePlaying)GameController.Instance.currentState).CancelQuit;
				
				// The pause window removes itself once the confirmation exists, so only one of the
				// two is shown.
				Destroy(gameObject);
			});
		
		buttonCancel.onClick.AddListener(() =>
			{
				AudioPlayer.PlaySound("ui/button/back/click");
				onCancelAction();
				Destroy(gameObject);
			});
		
		StudsCounter studsCounter = FindObjectOfType<StudsCounter>();
		if (studsCounter != null) {
			// Copies the HUD counter's current text if a StudsCounter exists in the scene;
			// otherwise the prefab's own text stays.
			studsCounterText.text = studsCounter.textYellow.text;
		}
		
		// Every portrait starts hidden; the loop near the end re-enables only the slots that hold
		// a team member.
		for (int i = 0; i < portraits.Length; i++) {
			portraits[i].gameObject.SetActive(false);
		}
		
		// populate the objects of interest
		GameController.Instance.MissionStats.CalcProgressionStats();
		
		// CalcProgressionStats is called just above so every ToCollect and SoFar count read below
		// is current.
		int numChests = 	GameController.Instance.MissionStats.NumChestsWoodToCollect;
		numChests += 		GameController.Instance.MissionStats.NumChestsSilverToCollect;
		numChests += 		GameController.Instance.MissionStats.NumChestsGoldToCollect;
		
		// Minus one so the spacing divides the width into gaps rather than slots: with 4 chests
		// and a 300-wide guide, delta is 300 / 3 = 100 and the markers sit at offsets 0, 100, 200
		// and 300, the last on the right edge. With exactly one, delta is the full width and the
		// single marker sits on the left edge.
		if (numChests > 1) numChests--;
		
		int numCrystals = 	GameController.Instance.MissionStats.NumCrystalsToCollect;
		numCrystals += 		GameController.Instance.MissionStats.NumCrystalsEarthToCollect;
		numCrystals += 		GameController.Instance.MissionStats.NumCrystalsFireToCollect;
		numCrystals += 		GameController.Instance.MissionStats.NumCrystalsIceToCollect;
		numCrystals += 		GameController.Instance.MissionStats.NumCrystalsElectricityToCollect;
		numCrystals += 		GameController.Instance.MissionStats.NumCrystalsEnergyToCollect;
		numCrystals += 		GameController.Instance.MissionStats.NumCrystalsWaterToCollect;
		
		// Treats the guide's localPosition as its centre, so this is its left edge when the pivot
		// is centred.
		float startPosX =  	objectContainerImage1.transform.localPosition.x - 
							objectContainerImage1.rectTransform.sizeDelta.x / 2.0f;
		
		float yPos = 		objectContainerImage1.transform.localPosition.y;
		
		// Same edge-to-edge spacing rule as the chest total above.
		if (numCrystals > 1) numCrystals--;
		
		// When a total is zero, float division gives infinity, but none of the matching loops then
		// runs, so delta is never used.
		float delta = 		objectContainerImage1.rectTransform.sizeDelta.x / (float)numCrystals;
		
		// Running slot offset: each crystal kind's loop places its markers after all earlier
		// kinds, so 2 plain and 3 earth crystals put the earth markers at slots 2, 3 and 4.
		int counter = 0;
		
		for (int i = 0; i < GameController.Instance.MissionStats.NumCrystalsToCollect; i++) 
		{
			GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;	
			CompletionObjectContainerGUI container = (CompletionObjectContainerGUI)go.GetComponent("CompletionObjectContainerGUI");
			
			// Position is assigned before SetParent, whose default keeps the world position;
			// swapping these two lines changes which space the coordinates are read in.
			container.root.transform.localPosition = new Vector3(startPosX + delta * (float)i, yPos, 0.0f);
			container.root.transform.SetParent(gameObject.transform);
			
			// The first SoFar markers of a kind show as completed: with 5 to collect and 2 so far,
			// slots 0 and 1 are completed and 2 to 4 are not.
			if (i + 1 <= GameController.Instance.MissionStats.NumCrystalsSoFar) {
				container.SetCompleted(CompletionObjectType.Crystal, true);
			} else {
				container.SetCompleted(CompletionObjectType.Crystal, false);
			}
		}
		
		// Advanced after each kind so the next kind continues the same row.
		counter += GameController.Instance.MissionStats.NumCrystalsToCollect;
		
		for (int i = 0; i < GameController.Instance.MissionStats.NumCrystalsEarthToCollect; i++) 
		{
			GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;	
			CompletionObjectContainerGUI container = (CompletionObjectContainerGUI)go.GetComponent("CompletionObjectContainerGUI");
			
			// The slot index is i plus the count of every crystal kind placed before this one.
			container.root.transform.localPosition = new Vector3(startPosX + delta * (float)(i + counter), yPos, 0.0f);
			container.root.transform.SetParent(gameObject.transform);
			
			if (i + 1 <= GameController.Instance.MissionStats.NumCrystalsEarthSoFar) {
				container.SetCompleted(CompletionObjectType.CrystalEarth, true);
			} else {
				container.SetCompleted(CompletionObjectType.CrystalEarth, false);
			}
		}
		
		counter += GameController.Instance.MissionStats.NumCrystalsEarthToCollect;
		
		for (int i = 0; i < GameController.Instance.MissionStats.NumCrystalsFireToCollect; i++) 
		{
			GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;	
			CompletionObjectContainerGUI container = (CompletionObjectContainerGUI)go.GetComponent("CompletionObjectContainerGUI");
			
			container.root.transform.localPosition = new Vector3(startPosX + delta * (float)(i + counter), yPos, 0.0f);
			container.root.transform.SetParent(gameObject.transform);
			
			if (i + 1 <= GameController.Instance.MissionStats.NumCrystalsFireSoFar) {
				container.SetCompleted(CompletionObjectType.CrystalFire, true);
			} else {
				container.SetCompleted(CompletionObjectType.CrystalFire, false);
			}
		}
		
		counter += GameController.Instance.MissionStats.NumCrystalsFireToCollect;
		
		for (int i = 0; i < GameController.Instance.MissionStats.NumCrystalsIceToCollect; i++) 
		{
			GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;	
			CompletionObjectContainerGUI container = (CompletionObjectContainerGUI)go.GetComponent("CompletionObjectContainerGUI");
			
			container.root.transform.localPosition = new Vector3(startPosX + delta * (float)(i + counter), yPos, 0.0f);
			container.root.transform.SetParent(gameObject.transform);
			
			if (i + 1 <= GameController.Instance.MissionStats.NumCrystalsIceSoFar) {
				container.SetCompleted(CompletionObjectType.CrystalIce, true);
			} else {
				container.SetCompleted(CompletionObjectType.CrystalIce, false);
			}
		}
		
		counter += GameController.Instance.MissionStats.NumCrystalsIceToCollect;
		
		for (int i = 0; i < GameController.Instance.MissionStats.NumCrystalsElectricityToCollect; i++) 
		{
			GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;	
			CompletionObjectContainerGUI container = (CompletionObjectContainerGUI)go.GetComponent("CompletionObjectContainerGUI");
			
			container.root.transform.localPosition = new Vector3(startPosX + delta * (float)(i + counter), yPos, 0.0f);
			container.root.transform.SetParent(gameObject.transform);
			
			if (i + 1 <= GameController.Instance.MissionStats.NumCrystalsElectricitySoFar) {
				container.SetCompleted(CompletionObjectType.CrystalElectricity, true);
			} else {
				container.SetCompleted(CompletionObjectType.CrystalElectricity, false);
			}
		}
		
		counter += GameController.Instance.MissionStats.NumCrystalsElectricityToCollect;
		
		for (int i = 0; i < GameController.Instance.MissionStats.NumCrystalsEnergyToCollect; i++) 
		{
			GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;	
			CompletionObjectContainerGUI container = (CompletionObjectContainerGUI)go.GetComponent("CompletionObjectContainerGUI");
			
			container.root.transform.localPosition = new Vector3(startPosX + delta * (float)(i + counter), yPos, 0.0f);
			container.root.transform.SetParent(gameObject.transform);
			
			if (i + 1 <= GameController.Instance.MissionStats.NumCrystalsEnergySoFar) {
				container.SetCompleted(CompletionObjectType.CrystalEnergy, true);
			} else {
				container.SetCompleted(CompletionObjectType.CrystalEnergy, false);
			}
		}
		
		counter += GameController.Instance.MissionStats.NumCrystalsEnergyToCollect;
		
		for (int i = 0; i < GameController.Instance.MissionStats.NumCrystalsWaterToCollect; i++) 
		{
			GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;	
			CompletionObjectContainerGUI container = (CompletionObjectContainerGUI)go.GetComponent("CompletionObjectContainerGUI");
			
			container.root.transform.localPosition = new Vector3(startPosX + delta * (float)(i + counter), yPos, 0.0f);
			container.root.transform.SetParent(gameObject.transform);
			
			if (i + 1 <= GameController.Instance.MissionStats.NumCrystalsWaterSoFar) {
				container.SetCompleted(CompletionObjectType.CrystalWater, true);
			} else {
				container.SetCompleted(CompletionObjectType.CrystalWater, false);
			}
		}
		
		// Chests
		
		startPosX = objectContainerImage2.transform.localPosition.x - objectContainerImage2.rectTransform.sizeDelta.x / 2.0f;
		// The chest row uses the second guide image's left edge, height and width, with spacing
		// from the reduced chest total.
		yPos = objectContainerImage2.transform.localPosition.y;
		
		delta = objectContainerImage2.rectTransform.sizeDelta.x / (float)numChests;
		
		// Chests are laid out wood, then silver, then gold, each kind offset by the counts before
		// it.
		int numWood = GameController.Instance.MissionStats.NumChestsWoodToCollect;
		int numSilver = GameController.Instance.MissionStats.NumChestsSilverToCollect;
		int numGold = GameController.Instance.MissionStats.NumChestsGoldToCollect;
		
		for (int i = 0; i < numWood; i++) 
		{
			GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;	
			CompletionObjectContainerGUI container = (CompletionObjectContainerGUI)go.GetComponent("CompletionObjectContainerGUI");
			
			container.root.transform.localPosition = new Vector3(startPosX + delta * (float)i, yPos, 0.0f);
			container.root.transform.SetParent(gameObject.transform);
			
			if (i + 1 <= GameController.Instance.MissionStats.NumChestsWoodSoFar) {
				container.SetCompleted(CompletionObjectType.ChestWood, true);
			} else {
				container.SetCompleted(CompletionObjectType.ChestWood, false);
			}
		}
		
		for (int i = 0; i < numSilver; i++) 
		{
			GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;	
			CompletionObjectContainerGUI container = (CompletionObjectContainerGUI)go.GetComponent("CompletionObjectContainerGUI");
			
			// Silver slots follow all wood slots.
			container.root.transform.localPosition = new Vector3(startPosX + delta * (float)(numWood + i), yPos, 0.0f);
			container.root.transform.SetParent(gameObject.transform);
			
			if (i + 1 <= GameController.Instance.MissionStats.NumChestsSilverSoFar) {
				container.SetCompleted(CompletionObjectType.ChestSilver, true);
			} else {
				container.SetCompleted(CompletionObjectType.ChestSilver, false);
			}
		}
		
		for (int i = 0; i < numGold; i++) {
			GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;	
			CompletionObjectContainerGUI container = (CompletionObjectContainerGUI)go.GetComponent("CompletionObjectContainerGUI");
			
			// Gold slots follow wood and silver: with 2 wood and 1 silver, the first gold marker
			// is slot 3.
			container.root.transform.localPosition = new Vector3(startPosX + delta * (float)(numWood + numSilver + i), yPos, 0.0f);
			container.root.transform.SetParent(gameObject.transform);
			
			if (i + 1 <= GameController.Instance.MissionStats.NumChestsGoldSoFar) {
				container.SetCompleted(CompletionObjectType.ChestGold, true);
			} else {
				container.SetCompleted(CompletionObjectType.ChestGold, false);
			}
		}
		
		// Previews are rendered at twice the first portrait's size and used for every slot;
		// teamPreviews is indexed by slot, so it needs an entry for each slot that holds a team
		// member.
		RenderTexture[] teamPreviews = CharacterPreviewRenderer.Generate(
			GameController.Instance.PlayerProfile.NinjaTeam,
			(int)portraits[0].portrait.rectTransform.sizeDelta.x * 2,
			(int)portraits[0].portrait.rectTransform.sizeDelta.y * 2,
			false);
		
		for (int i = 0; i < portraits.Length; i++) 
		{
			// A negative ID marks an empty slot, whose portrait stays hidden.
			int ninjaID = GameController.Instance.PlayerProfile.GetNinjaInTeam(i);
			
			if (ninjaID >= 0) 
			{
				NinjaPortraitState state = NinjaPortraitState.Active;
				
				// Team members listed among the mission's dead are shown Disabled, the rest
				// Active.
				if (GameController.Instance.MissionStats.deadNinjaIDs.Contains(ninjaID) == false) {
					state = NinjaPortraitState.Active;
				} else {
					state = NinjaPortraitState.Disabled;
				}
				
				portraits[i].Configure(
					ninjaID, 
					teamPreviews[i],
					state);
				
				portraits[i].gameObject.SetActive(true);
				
			} else {
				portraits[i].gameObject.SetActive(false);
			}
		}
		
		// The guide images only supplied layout positions and sizes, so they are hidden once every
		// marker is placed.
		objectContainerImage1.enabled = false;
		objectContainerImage2.enabled = false;
	}
	
	void OnDestroy()
	{
		Melbevia.Localization.Localization.Instance.LocalizationChanged -= OnLocalize;
		
		// Releases the render textures handed to the portraits; only slots with a team member were
		// given one, and the as-cast skips any portrait whose texture is not a RenderTexture.
		for (int i = 0; i < portraits.Length; i++) 
		{
			int ninjaID = GameController.Instance.PlayerProfile.GetNinjaInTeam(i);
			
			if (ninjaID >= 0) 
			{
				RenderTexture renderTexture = portraits[i].portrait.texture as RenderTexture;
				
				if (renderTexture != null) {
					renderTexture.Release();
				}
			}
		}
	}
	
	public void OnLocalize()
	{
	}
}
