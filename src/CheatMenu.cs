/*
 * A debug panel whose Awake wires each button to a direct change of game or profile state:
 * completing levels and chapters, unlocking levels, ninjas and a vehicle, editing profile numbers,
 * and changing quality, resolution and frame rate. Most handlers reach that state through
 * GameController.Instance and its PlayerProfile, and several call Save at once. OnEnable refills
 * the input fields and the quality label from current values each time the panel is shown, and the
 * close button destroys the panel's object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class CheatMenu : MonoBehaviour {
	public Canvas canvas;
	public Button buttonResetProgress;
	public Button buttonClose;
	public Button buttonWinLevel;
	public Button buttonNextMap;
	public Button buttonRestartMap;
	public Button buttonLowQuality;
	public Button buttonHighQuality;
	public Button buttonHalfScrenResolution;
	public Button buttonUnlockAllLevels;
	public Button buttonShowDebugText;
	public Button buttonUnlockNya;
	public Button buttonUnlockLloyd;
	public Button buttonUnlockBiteBike;
	public Button buttonToggleAIPaths;
	public Button buttonNextChapter;
    public Button buttonLevelUpCheat;
    public Button buttonSkipTutorial;
	public InputField inputFieldProfileStuds;
	public InputField inputFieldProfileLevel;
	public InputField inputFieldProfileWeaponLevel;
	public InputField inputFieldProfileSpinjitzuLevel;
	public InputField inputFieldBlueprintCount;
	public InputField inputFieldTargetFPS;
	public Button buttonSaveProfile;
	
	void Awake() {
        // Both the stored profile and the controller's loaded copy are reset before the
        // application quits; no Save follows.
        buttonResetProgress.onClick.AddListener(() => {
			PlayerProfile.Reset();
			GameController.Instance.ResetPlayerProfile();
			Application.Quit();
		});
		
		buttonClose.onClick.AddListener(() => {
			Destroy(gameObject);
		});
		
		// In the playing state the completion manager cheat-completes the level. In the traversal
		// state the traversal controller's completion coroutine runs on this menu, so destroying
		// the menu with the close button stops that coroutine.
		buttonWinLevel.onClick.AddListener(() => {
			if (GamePlayer.Instance != null)
				GameController.Instance.gameObject.GetComponent<GameControllerStatePlaying>().CompletionMgr.CheatComplete();
			if(GameController.Instance.currentState is GameControllerStateTraversalGame)
				StartCoroutine(FindObjectOfType<TraversalController>().OnPlayerCompletedLevel(true));
		});
		
		buttonNextMap.onClick.AddListener(() => {
			if (GamePlayer.Instance != null)
				GameController.Instance.gameObject.GetComponent<GameControllerStatePlaying>().OnCharacterReachEndFlag();
		});
		
		buttonRestartMap.onClick.AddListener(() => {
			if (GamePlayer.Instance != null)
				GamePlayer.Instance.Player.Character.Respawn();
		});
		
		buttonLowQuality.onClick.AddListener(() => {
			QualitySettings.SetQualityLevel(0);
			// The level is read back, so the label shows what QualitySettings actually holds.
			buttonLowQuality.GetComponentInChildren<Text>().text = "Quality level: "+QualitySettings.GetQualityLevel();
		});
		
		buttonHighQuality.onClick.AddListener(() => {
		});
		
		// Unlocks every map node that is not blocked and whose lockUntilChapter is at or below the
		// chapter cursor for the map's season. For example, with cursor 3 a node locked until
		// chapter 3 is unlocked and one locked until chapter 4 is not.
		buttonUnlockAllLevels.onClick.AddListener(() => {
			GameController gameController = GameController.Instance;
			if (gameController != null) {
				for (int i = 0; i < gameController.areaMapMetaLayer.rowArray.Length; i++) {
					// The column count comes from row 0, so every row is taken to have that many
					// columns.
					for (int j = 0; j < gameController.areaMapMetaLayer.rowArray[0].colArray.Length; j++) {
						if (!gameController.areaMapMetaLayer.IsBlocked(i, j) && gameController.areaMapMetaLayer.GetNodeAt(i, j).lockUntilChapter <= gameController.PlayerProfile.GetChapterCursor(gameController.areaMapMetaLayer.season))
						{
							int seed = gameController.areaMapMetaLayer.GetSeedFromPosition(i, j);
							// Existing entries are kept as they are. New ones are stamped with the
							// last played season rather than the map's season.
							if (!gameController.PlayerProfile.LevelUnlocked.ContainsKey(seed)) {
								LevelUnlockData levelUnlockData = new LevelUnlockData();
								levelUnlockData.season = gameController.PlayerProfile.LastPlayedSeason;
								levelUnlockData.seed = seed;
								gameController.PlayerProfile.LevelUnlocked.Add(seed, levelUnlockData);
							}
						}
					}
				}
			}
		});
		
		buttonHalfScrenResolution.onClick.AddListener(()=>{
			Screen.SetResolution(960, 600, true);
		});
		
		buttonSaveProfile.onClick.AddListener(() => {
			// An empty field leaves its profile value unchanged. Non-empty text must parse as an
			// int, because int.Parse throws otherwise and the handler then stops before Save.
			if (inputFieldProfileStuds.text.Length > 0)
			{
				int newStudCount = int.Parse(inputFieldProfileStuds.text);
				GameController.Instance.PlayerProfile.Studs = newStudCount;
			}
			
			if (inputFieldProfileLevel.text.Length > 0)
			{
				int newLevel = int.Parse(inputFieldProfileLevel.text);
				GameController.Instance.PlayerProfile.Level = newLevel;
			}
			
			if (inputFieldProfileWeaponLevel.text.Length > 0)
			{
				int newWeaponLevel = int.Parse(inputFieldProfileWeaponLevel.text);
				GameController.Instance.PlayerProfile.WeaponLevel = newWeaponLevel;
			}
			
			if (inputFieldProfileSpinjitzuLevel.text.Length > 0)
			{
				int newSpinjitzuLevel = int.Parse(inputFieldProfileSpinjitzuLevel.text);
				GameController.Instance.PlayerProfile.SpinjitzuLevel = newSpinjitzuLevel;
			}
			
			if (inputFieldBlueprintCount.text.Length > 0)
			{
				int newBlueprintCount = int.Parse(inputFieldBlueprintCount.text);
				GameController.Instance.PlayerProfile.BlueprintCount = newBlueprintCount;
			}
			
			GameController.Instance.PlayerProfile.Save();
		});
		
		buttonShowDebugText.onClick.AddListener(() => {
			GameController.Instance.debugTextOnCharacters = !GameController.Instance.debugTextOnCharacters;
		});
		
		buttonUnlockNya.onClick.AddListener(() => {
			int nyaNinjaId = Team.GetID(MinifigType.Nya, 0);
			// The id is added to the unlocked list only once, but the ninja is put in the team on
			// every click.
			if(!GameController.Instance.PlayerProfile.UnlockedNinjaSKUs.Contains(nyaNinjaId))
				GameController.Instance.PlayerProfile.UnlockedNinjaSKUs.Add(nyaNinjaId);
			GameController.Instance.PlayerProfile.SetNinjaInTeam(nyaNinjaId);
		});
		
		buttonUnlockLloyd.onClick.AddListener(() => {
			int lloydNinjaId = Team.GetID(MinifigType.Lloyd, 0);
			if(!GameController.Instance.PlayerProfile.UnlockedNinjaSKUs.Contains(lloydNinjaId))
				GameController.Instance.PlayerProfile.UnlockedNinjaSKUs.Add(lloydNinjaId);
			GameController.Instance.PlayerProfile.SetNinjaInTeam(lloydNinjaId);
		});
		
		buttonUnlockBiteBike.onClick.AddListener(() => {
			// Unlocks the vehicle under the first key that Keys enumerates, so at least one
			// vehicle definition must exist. The Garage scene is reloaded only when it is the
			// scene currently loaded.
			int[] availableVehicleTypes = new int[VehicleDefinition.vehicleDefinitions.Keys.Count];
			VehicleDefinition.vehicleDefinitions.Keys.CopyTo(availableVehicleTypes,0);
			GameController.Instance.PlayerProfile.UnlockVehicle(availableVehicleTypes[0]);
			if(Application.loadedLevelName=="Garage")
				Application.LoadLevel("Garage");
		});
		
		buttonToggleAIPaths.onClick.AddListener(() => {
			GamePlayer.Instance.ShowAIPaths = !GamePlayer.Instance.ShowAIPaths;
            
            // The flipped flag is applied to each object tagged AIPath that the tag search
            // returns.
            GameObject[] aiPaths = GameObject.FindGameObjectsWithTag("AIPath");
            foreach (GameObject aiPath in aiPaths)
                aiPath.SetActive(GamePlayer.Instance.ShowAIPaths);
		});
		
		buttonNextChapter.onClick.AddListener(()=>{
			// Runs only while the last played season's chapter cursor is below its chapter count.
			// For example, cursor 2 of 5 chapters moves to 3, while cursor 5 of 5 does nothing.
			if(GameController.Instance.NumChapters(GameController.Instance.PlayerProfile.LastPlayedSeason)>GameController.Instance.PlayerProfile.GetChapterCursor(GameController.Instance.PlayerProfile.LastPlayedSeason)) {
				//make sure an objective is initiated
				if(GameController.Instance.ObjectiveController.CurrentObjective==null) 
					GameController.Instance.ObjectiveController.InitiateObjective(GameController.Instance.PlayerProfile.LastPlayedSeason,GameController.Instance.PlayerProfile.GetChapterCursor(GameController.Instance.PlayerProfile.LastPlayedSeason),true);
				
				//fake complete the full objective
				LevelCompletionManager completion = this.gameObject.AddComponent<LevelCompletionManager>();
				// A temporary completion manager is added to this menu and initialized before
				// CheatComplete. It is destroyed only after the profile is saved.
				completion.Initialize();
				completion.CheatComplete();
				
				//advance chapter num
				GameController.Instance.PlayerProfile.SetChapterCursor(GameController.Instance.PlayerProfile.LastPlayedSeason,GameController.Instance.PlayerProfile.GetChapterCursor(GameController.Instance.PlayerProfile.LastPlayedSeason)+1);
				buttonNextChapter.gameObject.GetComponentInChildren<Text>().text="Next Chapter (current: "+GameController.Instance.PlayerProfile.GetChapterCursor(GameController.Instance.PlayerProfile.LastPlayedSeason)+")";
                GameController.Instance.PlayerProfile.Save();
                Destroy(completion);	//this gets saved and shouldn't continue to save
			
				//reload the game with the new objective
				GameController.Instance.ObjectiveController.InitiateObjective(GameController.Instance.PlayerProfile.LastPlayedSeason,GameController.Instance.PlayerProfile.GetChapterCursor(GameController.Instance.PlayerProfile.LastPlayedSeason),true);
				// Reloads whichever scene is loaded now, after the objective for the advanced
				// cursor has been initiated.
				UnityEngine.SceneManagement.SceneManager.LoadScene(Application.loadedLevelName);
			}
		});
        
        buttonLevelUpCheat.onClick.AddListener(() =>
        {
            // The ninja screen is set to open on its stats page. The level goes up by one and
            // Studs becomes xpForLevel of the new level, so level 4 becomes 5 with xpForLevel(5).
            NinjaScreenController.OpeningPage = NinjaScreenOpeningPage.NinjaStats;
            GameController.Instance.PlayerProfile.Level += 1;
            
            // Since we are giving experience, get the minimum amount of experience for
            // the new level
            GameController.Instance.PlayerProfile.Studs = PlayerProfile.xpForLevel(GameController.Instance.PlayerProfile.Level);
            
            GameController.Instance.PlayerProfile.Save();
        });

        buttonSkipTutorial.onClick.AddListener(() =>
        {
            // Marks four briefings complete and counts one more level played, then saves.
            GameController.Instance.PlayerProfile.BriefingComplete(PlayerBriefingType.EquipCruMember);
            GameController.Instance.PlayerProfile.BriefingComplete(PlayerBriefingType.UseSkillPoint);
            GameController.Instance.PlayerProfile.BriefingComplete(PlayerBriefingType.Duelling);
            GameController.Instance.PlayerProfile.BriefingComplete(PlayerBriefingType.PlayerAttack);
            
            GameController.Instance.PlayerProfile.TotalLevelsPlayed++;
            
            GameController.Instance.PlayerProfile.Save();
        });
		
		// Set at startup so the label shows the cursor before any click; the next-chapter handler
		// rewrites it after each advance.
		buttonNextChapter.gameObject.GetComponentInChildren<Text>().text="Next Chapter (current: "+GameController.Instance.PlayerProfile.GetChapterCursor(GameController.Instance.PlayerProfile.LastPlayedSeason)+")";
		
		// Only a positive target frame rate is written into the field; otherwise the field keeps
		// its text.
		if(Application.targetFrameRate>0) {
			inputFieldTargetFPS.text = Application.targetFrameRate.ToString();
		}
		
		inputFieldTargetFPS.onEndEdit.AddListener((string stringValue)=>{
			int intValue;
			// Text that is not an int clears the field and sets the target frame rate to 0.
			if(!int.TryParse(stringValue, out intValue)) {
				intValue = 0;
				inputFieldTargetFPS.text = string.Empty;
			}
			Application.targetFrameRate = intValue;
		});
	}
	
	/// <summary>
	/// Runs each time the panel is enabled, so values typed but not saved are replaced by the
	/// profile's current ones.
	/// </summary>
	void OnEnable() {
		buttonLowQuality.GetComponentInChildren<Text>().text = "Quality level: "+QualitySettings.GetQualityLevel();

		PlayerController holdPlayerController = FindObjectOfType<PlayerController>();

		inputFieldProfileStuds.text = GameController.Instance.PlayerProfile.Studs.ToString();
		inputFieldProfileLevel.text = GameController.Instance.PlayerProfile.Level.ToString();
		inputFieldProfileWeaponLevel.text = GameController.Instance.PlayerProfile.WeaponLevel.ToString();
		inputFieldProfileSpinjitzuLevel.text = GameController.Instance.PlayerProfile.SpinjitzuLevel.ToString();
		inputFieldBlueprintCount.text = GameController.Instance.PlayerProfile.BlueprintCount.ToString();
	}
}
