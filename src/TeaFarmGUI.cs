/*
 * Sets up the home screen. Awake resets the game controller to idle and wires the menu buttons
 * according to whether the EquipCruMember briefing has been seen. It also moves story progress
 * forward, sending the player to StoryViewer whenever a new chapter starts. Otherwise it brings
 * the current objective back in line with the saved chapter cursor and opens unlock popups,
 * chaining newly unlocked ninjas one at a time through their close callback. Start then builds the
 * menu character, shows the selected vehicle if it is unlocked, and turns on one pointer that
 * hints where to go next.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class TeaFarmGUI : MonoBehaviour
{
	public UnityEngine.UI.Button buttonMasterWu;
	public UnityEngine.UI.Button buttonVehicle;
	public UnityEngine.UI.Button buttonMyNinja;
	public UnityEngine.UI.Button buttonMap;

	public MenuCharacter menuCharacter;
	public GameObject vehicleContainer;
	public GameObject vehiclePointerContainer;
	public GameObject ninjaPointer;
	public GameObject mapPointer;
	public GameObject mapRoot;
	public WuCruGUI wuCruGUI;

	private void Awake()
	{
		AnalyticsEvents.LogLoadScene("TeaFarm");
		
		// A null state is left as it is. Any other non-idle state is replaced with a fresh idle
		// one.
		if(GameController.Instance.currentState != null && GameController.Instance.currentState.GetType() != typeof(GameControllerStateIdle))
		    GameController.Instance.SetState(new GameControllerStateIdle());

        if (GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.EquipCruMember))
        {
            this.OnAllButtonsEnabled();
			// TopBar clears its listeners before adding new ones, so calling it again here does
			// not stack handlers. It reads TopBar.sceneName, which TopBar fills in during its own
			// Awake.
			var topBar = FindObjectOfType<TopBar>();
			topBar.EnableTopbarButtons();
        }
        else
        {
            // Before that briefing, only the ninja and Master Wu buttons react and the map is
            // hidden. The vehicle button gets no listener at all.
            this.onNinjaButtonEnabled();
        }
		
		int chapter = GameController.Instance.PlayerProfile.GetChapterCursor(1);
		
		// Any season-1 cursor below 2, including -1, is set to 1. That chapter's objective is
		// started, the profile is saved and StoryViewer loads. The return skips the popups and the
		// AreaMap redirect below.
		if ((chapter < 2) || (chapter == -1))
		{ 
			// Start first chapter
			GameController.Instance.PlayerProfile.SetChapterCursor(1, 1);
			GameController.Instance.ObjectiveController.InitiateObjective(1, 1, false);
			GameController.Instance.PlayerProfile.Save();
			
			SceneManager.LoadScene("StoryViewer");
			return;
		}
		else if (GameController.Instance.ObjectiveController.CurrentObjective != null &&
			GameController.Instance.ObjectiveController.IsCurrentObjectiveCompleted())
		{
			int season = GameController.Instance.PlayerProfile.LastPlayedSeason;
			// Example: last season 2 with cursor 3 and 5 chapters gives nextChapter 4, which fits,
			// so the cursor moves to 4 and StoryViewer loads. With cursor 5, nextChapter 6 exceeds
			// 5, so control falls through to the AreaMap check at the end.
			int nextChapter = GameController.Instance.PlayerProfile.GetChapterCursor(season) + 1;
			if (GameController.Instance.NumChapters(season) >= nextChapter)
			{ 
				GameController.Instance.PlayerProfile.SetChapterCursor(season, nextChapter);
				GameController.Instance.ObjectiveController.InitiateObjective(season, nextChapter, false);
				GameController.Instance.PlayerProfile.Save();
				
				SceneManager.LoadScene("StoryViewer");
				return;
			}
		}
		else
		{
			if(GameController.Instance.ObjectiveController.CurrentObjective != null)
			{
				// Make sure story and objectives are correct.
				int lastSeason = GameController.Instance.PlayerProfile.LastPlayedSeason;
				int storyChapter = GameController.Instance.PlayerProfile.GetChapterCursor(lastSeason);
				if(GameController.Instance.ObjectiveController.CurrentObjective.season != lastSeason || GameController.Instance.ObjectiveController.CurrentObjective.chapter != storyChapter)
				{
					Debug.LogWarning("Story and Objectives out of sync - force updating objective to season: " + lastSeason + ", chapter: " + storyChapter);
					// Complete all current lines, so we can update the objective cleanly.
					foreach(var line in GameController.Instance.ObjectiveController.CurrentObjective.lines)
					{
						line.Completed = true;
					}
				}
				
				// This runs whether or not the objective was out of sync. Any loaded, unfinished
				// objective is therefore re-initiated from the saved season and chapter, and the
				// profile is saved.
				GameController.Instance.ObjectiveController.InitiateObjective(lastSeason, storyChapter, false);
				GameController.Instance.PlayerProfile.Save();
			}
			
			// Show new ninja...
			if(PlayerProfile.newlyUnlockedNinjas.Count > 0)
			{
				// The character is hidden behind the popup. Start turns it back on afterwards.
				menuCharacter.gameObject.SetActive(false);
				NewNinjaUnlockedGUI newNinjaGUI = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/NewNinjaUnlockedGUI"))).GetComponent<NewNinjaUnlockedGUI>();
				// Only the first queued ninja is shown here. The close handler removes it and
				// opens the next one.
				newNinjaGUI.SetNinja(PlayerProfile.newlyUnlockedNinjas[0]);
				newNinjaGUI.OnClose += this.OnNewNinjaUnlockedGUIClose;
			}
			
			// Show spinjitzu unlocked screen...
			var totalLevelsPlayed = GameController.Instance.PlayerProfile.TotalLevelsPlayed;
			if(GameController.Instance.PlayerProfile.ShowSpinjitzuUnlock)
			{
				NewAbilityUnlockedGUI gui = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/NewAbilityUnlockedGUI"))).GetComponent<NewAbilityUnlockedGUI>();
				gui.SetAbility(AbilityType.ABILITY_SPINJITZU);
				gui.OnClose += this.OnNewAbilityUnlockedGUIClose;
				// The flag is cleared and saved as soon as the popup is created, so it shows once
				// even if the scene is left without closing it.
				GameController.Instance.PlayerProfile.ShowSpinjitzuUnlock = false;
				GameController.Instance.PlayerProfile.Save();
			}
		}
		chapter = GameController.Instance.PlayerProfile.GetChapterCursor(1);
		// A season-1 cursor of exactly 2 redirects to AreaMap. This check also runs after any
		// popups above have been created.
		if (chapter == 2)
		{
			SceneManager.LoadScene("AreaMap");
		}
	}

	private void OnNewNinjaUnlockedGUIClose()
	{
		// Removes the entry just shown (index 0), then opens a popup for the next one. Queued
		// ninjas appear one at a time, in list order, until the list is empty.
		PlayerProfile.newlyUnlockedNinjas.Remove(PlayerProfile.newlyUnlockedNinjas[0]);

		if(PlayerProfile.newlyUnlockedNinjas.Count > 0)
		{
			NewNinjaUnlockedGUI newNinjaGUI = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/NewNinjaUnlockedGUI"))).GetComponent<NewNinjaUnlockedGUI>();
			newNinjaGUI.SetNinja(PlayerProfile.newlyUnlockedNinjas[0]);
			newNinjaGUI.OnClose += this.OnNewNinjaUnlockedGUIClose;
		}
	}
	private void OnNewAbilityUnlockedGUIClose()
	{

	}

    private void onNinjaButtonEnabled()
    {
        this.buttonMyNinja.onClick.AddListener(() =>
        {
            AudioPlayer.PlaySound("ui/button/click");
            SceneManager.LoadScene("NinjaScreen");
        });
		mapRoot.SetActive(false);
        this.buttonMasterWu.onClick.AddListener(() =>
        {
            AudioPlayer.PlaySound("ui/button/click");
            SceneManager.LoadScene("StoryViewer");
        });
    }

    private void OnAllButtonsEnabled()
    {
        this.buttonMasterWu.onClick.AddListener(() =>
        {
            AudioPlayer.PlaySound("ui/button/click");
            SceneManager.LoadScene("StoryViewer");
        });
        
        this.buttonVehicle.onClick.AddListener(() =>
        {
            AudioPlayer.PlaySound("ui/button/click");
            SceneManager.LoadScene("Garage");
        });

        this.buttonMyNinja.onClick.AddListener(() =>
        {
            AudioPlayer.PlaySound("ui/button/click");
            SceneManager.LoadScene("NinjaScreen");
        });
		
		mapRoot.SetActive(true);
        this.buttonMap.onClick.AddListener(() =>
        {
            AudioPlayer.PlaySound("ui/button/click");
            // Example: a season-1 cursor of 7 loads WorldMap, while 6 or less loads AreaMap.
            if (GameController.Instance.PlayerProfile.GetChapterCursor(1) > 6)
            {
                Debug.Log("Loading WorldMap (S1 Chapter above 6)");
                SceneManager.LoadScene("WorldMap");
            }
            else
            {
                Debug.Log("Loading AreadMap (S1 Chapter below 7(");
                SceneManager.LoadScene("AreaMap");
            }
        });
    }

    void Start()
    {
        PlayerProfile profile = GameController.Instance.PlayerProfile;
        
        menuCharacter.gameObject.SetActive(true);
        var minifigDef = profile.GetMinifigDefinition();
        // The texture is built first because ConfigureCharacter takes it as an argument.
        Texture2D minifigTex = CharacterBuilder.ConfigureTexture(menuCharacter, minifigDef);
        CharacterBuilder.ConfigureCharacter(menuCharacter, minifigDef, minifigTex);
		
		Weapon weapon = menuCharacter.GetWeapon();
        // A nunchuck weapon gets MyNinjaGUI.NunchuckHack run as a coroutine on this object.
        if (weapon && weapon.type == WeaponType.Nunchuck)
        {
            StartCoroutine(MyNinjaGUI.NunchuckHack(weapon));
        }
        
		int vehicleID = profile.VehicleID;
        // All four conditions must hold. The ContainsKey check keeps the dictionary lookups below
        // from failing on an unknown ID.
        bool vehicleUnlocked = vehicleID != -1 && profile.ShowGarageInTopBar && profile.UnlockedVehicles.Contains(vehicleID) &&
        	VehicleDefinition.vehicleDefinitions.ContainsKey(vehicleID);
		
		if (vehicleUnlocked)
		{
	        GameObject vehicleGO = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Vehicles/" + VehicleDefinition.vehicleDefinitions[vehicleID].model));
	        // Passing false keeps the prefab's local placement relative to the container. The
	        // container is then scaled by that vehicle's teafarmScale.
	        vehicleGO.transform.SetParent(this.vehicleContainer.transform, false);
	        this.vehicleContainer.transform.localScale = Vector3.one * VehicleDefinition.vehicleDefinitions[vehicleID].teafarmScale;
		}
		
		// The container and the vehicle button are shown or hidden together.
		vehicleContainer.SetActive(vehicleUnlocked);
        this.buttonVehicle.gameObject.SetActive(vehicleUnlocked);

        // Exactly one pointer is shown, by priority. New ninjas or the Collection opening page
        // come first, then new vehicles or unused vehicle tokens, and otherwise the map. TopBar's
        // alerts follow the same order.
        if (PlayerProfile.newlyUnlockedNinjas.Count > 0 || NinjaScreenController.OpeningPage == NinjaScreenController.Page.Collection)
        {
            this.ninjaPointer.SetActive(true);
            this.vehiclePointerContainer.SetActive(false);
            this.mapPointer.SetActive(false);
        }
        else if (PlayerProfile.newlyUnlockedVehicles.Count > 0 || profile.HasUnusedVehicleTokens)
        {
            this.ninjaPointer.SetActive(false);
            this.vehiclePointerContainer.SetActive(true);
            this.mapPointer.SetActive(false);
        }
        else
        {
            this.ninjaPointer.SetActive(false);
            this.vehiclePointerContainer.SetActive(false);
            this.mapPointer.SetActive(true);
        }
        
        this.wuCruGUI.Initialize();
    }
}
