/*
 * Drives a level while it is played, as a GameControllerState. A level is a run of sequences, one
 * per theme in its theme collection, and BeginState generates and builds the first. Reaching the
 * end flag on an earlier theme fades out and reloads the LevelPlayer scene through an empty scene.
 * LevelBootstrapper then calls DelayedLoadNextSequence, which builds the next theme with the same
 * seed, style and environment settings. On the last theme the level ends when the completion
 * manager reports done, or sooner when every team ninja is dead, and EndLevel fades out into the
 * level completed state. Team health and the stud count carry across sequences, while the GUI is
 * rebuilt for each.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameControllerStatePlaying : GameControllerState
{
    // in-game GUIs
    private GameObject inGameLoadScreenRoot;
    private GameObject inGameGUI;
    private InGameGUIController inGameGUIController;

    // for level generation
    private GameObject gamePlayerGO;

    /// <summary>
    /// Stops UpdateState from completing the level again. Set in EndLevel and reset in BeginState.
    /// </summary>
    private bool hasEndedLevel = false;
    private LevelCompletionManager completionMgr = null;
    /// <summary>
    /// Chosen once in StartLevel and reused by DoLoadNextSequence, so all sequences of a level
    /// share one environment.
    /// </summary>
    private int environmentSettingsIndex = -1;
    private int spinjitzuCount;
    private bool isConfirmingQuit;
    private int currentNinjaID;
	/// <summary>
	/// Duration passed to every fade this state starts.
	/// </summary>
	float fadeTime = 1.2f;
    public bool IsConfirmingQuit { get { return this.isConfirmingQuit; } }

    /// <summary>
    /// Blocker kept alive across the scene loads between sequences, and destroyed once the next
    /// sequence is ready.
    /// </summary>
    private GameObject blockerGO = null;
    public  LevelCompletionManager CompletionMgr { get { return this.completionMgr; } }

    public int SpinjitzuCount { get { return this.spinjitzuCount; } set { this.spinjitzuCount = value; } }
	public int CurrentNinjaID { get { return this.currentNinjaID; } set { this.currentNinjaID = value; } }
    public InGameGUIController InGameGUIController { get { return inGameGUIController; } }
	/// <summary>
	/// True from the start of a fade until its OnDone handler runs.
	/// </summary>
	public bool FadeInProgress { get; private set; }

    /// <summary>
    /// Health factor per team ninja ID, starting at 1.0 for full health. GetNinjaHealthFactor
    /// returns 0 for IDs not in the team.
    /// </summary>
    private Dictionary<int, float> ninjaTeamHealth = new Dictionary<int, float>();
    private Dictionary<int, HealthBarNinjaTeam> ninjaTeamHealtBars = new Dictionary<int, HealthBarNinjaTeam>();

    public GameControllerStatePlaying ()
    {

    }
    
    public override void BeginState()
    {
		// immediately free not used resources (like unused material variations)
		Resources.UnloadUnusedAssets();
        CharacterBuilder.CleanupInGameCharacterTextures();
        CharacterBuilder.CleanupMenuCharacterTextures();

        inGameLoadScreenRoot = null;
        inGameGUI = null;
        inGameGUIController = null;
        gamePlayerGO = null;
        hasEndedLevel = false;
        isConfirmingQuit = false;
        // Set from the profile at each level start and not reset between sequences.
        this.spinjitzuCount = PlayerProfile.SpinjitzuCountForLevel(GameController.Instance.PlayerProfile.SpinjitzuLevel);
        this.currentNinjaID = 0;
        // StartLevel runs before the GUI setup and creates the GamePlayer, its event hooks and the
        // completion manager that UpdateState reads.
        StartLevel();

        inGameGUI = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/InGameGUI"));
        inGameGUIController = inGameGUI.GetComponent<InGameGUIController>();
        NinjaTeamGUI ninjaTeamGUIRoot = inGameGUIController.ninjaTeamRoot.GetComponent<NinjaTeamGUI>();
        int tmp = 0;
        // Team slot order maps to portraits 1..5; portrait 0 is not used for team bars. Slots
        // holding -1 still advance the index, so later ninjas keep their positions. A new level
        // starts the team at full health, with the bars of its own GUI.
        ninjaTeamHealth.Clear();
        ninjaTeamHealtBars.Clear();
        foreach (int ninjaID in GameController.Instance.PlayerProfile.NinjaTeam)
        {
            if (ninjaID != -1)
            {
                if (!ninjaTeamHealth.ContainsKey(ninjaID))
                    ninjaTeamHealth.Add(ninjaID, 1.0f);
                if (!ninjaTeamHealtBars.ContainsKey(ninjaID))
                {
                    // Example: a team of {7, -1, 3} puts 7 on portraits[1] and 3 on portraits[3].
                    // A sixth or later slot gets no bar.
                    if(tmp == 0)
                        ninjaTeamHealtBars.Add(ninjaID, ninjaTeamGUIRoot.portraits[1].health);
                    if(tmp == 1)
                        ninjaTeamHealtBars.Add(ninjaID, ninjaTeamGUIRoot.portraits[2].health);
                    if(tmp == 2)
                        ninjaTeamHealtBars.Add(ninjaID, ninjaTeamGUIRoot.portraits[3].health);
                    if(tmp == 3)
                        ninjaTeamHealtBars.Add(ninjaID, ninjaTeamGUIRoot.portraits[4].health);
                    if(tmp == 4)
                        ninjaTeamHealtBars.Add(ninjaID, ninjaTeamGUIRoot.portraits[5].health);
                }
            }

            tmp++;
        }

        // Clears the dead list so a new level starts with the whole team alive; the level
        // completed state reads this list later.
        GameController.Instance.MissionStats.deadNinjaIDs.Clear();
    }

    public override void EndState()
    {
        // nothing to do here
    }

    public override void UpdateState()
    {
        // Only the last theme completes through the completion manager; earlier themes end at the
        // end flag. hasEndedLevel stops repeats after EndLevel.
        if ((!hasEndedLevel) && (GamePlayer.Instance.Level.LevelTheme.index == GamePlayer.Instance.Level.LevelThemeCollection.themes.Count - 1) && completionMgr.HasCompleted())
        {
            OnLevelCompleted();
        }
    }

    public void SetNinjaHealth(int ninjaID, float healthFactor)
    {
        // Stores the factor for team members only. A bar is updated only when the team array has
        // more than one slot.
        if (ninjaTeamHealth.ContainsKey(ninjaID))
        {
            ninjaTeamHealth[ninjaID] = healthFactor;
            if (GameController.Instance.PlayerProfile.NinjaTeam.Length > 1)
                ninjaTeamHealtBars[ninjaID].UpdateHealth(healthFactor);
        }
        else
            Debug.LogError("Cannot set ninja health, as ninja is not in team!");
    }
    public float GetNinjaHealthFactor(int ninjaID)
    {
        if (!ninjaTeamHealth.ContainsKey(ninjaID))
            return 0;
        return ninjaTeamHealth[ninjaID];
    }

    public void OnCharacterReachEndFlag()
    {
        // OnReachFlag fires on every sequence, but only an earlier theme ends here; the last theme
        // finishes through UpdateState.
        if (GameController.Instance.OnReachFlag != null)
            GameController.Instance.OnReachFlag(GameController.Instance.CurrentLevel);

        if (GamePlayer.Instance.Level.LevelTheme.index < GamePlayer.Instance.Level.LevelThemeCollection.themes.Count - 1)
        {
            OnLevelCompleted();
        }
    }

    public void OnQuitPlaying()
    {
        this.isConfirmingQuit = true;
        GameObject pauseDialog = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/IngamePauseGUI"));
        IngamePauseGUI dialog = pauseDialog.GetComponent<IngamePauseGUI>();
        dialog.onCancelAction = this.CancelQuit;

        // Freezes scaled time while the dialog is up; CancelQuit and ConfirmQuit both set it back
        // to 1.
        Time.timeScale = 0;

    }
    public void ConfirmQuit()
    {
        Time.timeScale = 1;
        this.currentNinjaID = 0;
        GameController.Instance.PlayerProfile.LoadLocal();

		// instantiate screen fade FX
		ScreenFadeFX screenFadeFX = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/FXs/ScreenFadeFX"))).GetComponent<ScreenFadeFX>();
		FadeInProgress = true;
		// Teardown waits for the fade-out and runs in DoQuit; FadeInProgress stays true until
		// then.
		screenFadeFX.OnDone += DoQuit;
		screenFadeFX.FadeOut(fadeTime);
    }

    private void DoQuit()
    {
		FadeInProgress = false;
        CharacterBuilder.CleanupInGameCharacterTextures();
        CharacterBuilder.CleanupMenuCharacterTextures();
        // cleanup the level visualization
        UnityEngine.Object.Destroy(GameController.Instance.LevelVisualizer.levelRoot);
        UnityEngine.Object.Destroy(GameController.Instance.LevelVisualizer.LevelMeshGO);
        GameController.Instance.CurrentLevel = null;

        // unload all unused assets
        Resources.UnloadUnusedAssets();

        GamePlayer.Instance.SetState(GamePlayerState.Idle);

        GameObject.Instantiate(Resources.Load("Prefabs/FXs/ScreenBlockerFX"));

        // Cleared only after teardown, just before the area map scene replaces the level.
        this.isConfirmingQuit = false;

        //unload fabric audio listener then
        AudioPlayer.MoveFabricAudioListener(GamePlayer.Instance.Player.Character.gameObject, Fabric.FabricManager.Instance.gameObject);
        UnityEngine.SceneManagement.SceneManager.LoadScene("AreaMap");
    }

    public void CancelQuit()
    {
        Time.timeScale = 1;
        this.isConfirmingQuit = false;
    }

    public void OnLevelCompleted()
    {
        GamePlayer.Instance.Player.Character.Animator.SetTrigger(TriggerHash.missionAccomplished);
        // Saved before OnFadeOutDone destroys this GUI; DelayedLoadNextSequence writes it into the
        // new counter.
        GameController.Instance.MissionStats.NumStudsCollected = this.inGameGUIController.GetComponentInChildren<StudsCounter>().StudsCollected;
        // The last theme ends the level; an earlier theme fades out, and OnFadeOutDone reloads the
        // scene for the next sequence.
        if (GamePlayer.Instance.Level.LevelTheme.index == GamePlayer.Instance.Level.LevelThemeCollection.themes.Count - 1)
        {
            AnalyticsEvents.LogEndLevel(true);
            EndLevel();
        }
        else
        {
			// instantiate screen fade FX
			ScreenFadeFX screenFadeFX = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/FXs/ScreenFadeFX"))).GetComponent<ScreenFadeFX>();
			FadeInProgress = true;
			// Assigned with = rather than +=, so OnFadeOutDone is the only handler on this fader.
			screenFadeFX.OnDone = OnFadeOutDone;
			screenFadeFX.FadeOut(fadeTime);
        }
    }

    public void OnPlayerDead()
    {
        GameController.Instance.MissionStats.ReportPlayerDead();
        AnalyticsEvents.LogPlayerDied();
        // Looks in inactive children too, and hides the slot of the ninja whose character just
        // died.
        NinjaTeamGUI ninjaTeamGUI = inGameGUI.GetComponentInChildren<NinjaTeamGUI>(true);
        if (ninjaTeamGUI != null)
            ninjaTeamGUI.HideSlotWithNinjaID(GamePlayer.Instance.Player.Character.NinjaID);

        // check if someone lives
        bool someoneLives = false;
        foreach (int ninjaId in GameController.Instance.PlayerProfile.NinjaTeam)
            if (!GameController.Instance.MissionStats.deadNinjaIDs.Contains(ninjaId))
            {
                someoneLives = true;
                continue;
            }

        // While any team ninja is alive, the character respawns after a delay; otherwise the level
        // ends as failed.
        if (someoneLives)
        {
            StartCoroutine(DelayedPlayerRespawn());
        }
        else
        {
            AnalyticsEvents.LogEndLevel(false);
            EndLevel();
        }
    }

    IEnumerator DelayedPlayerRespawn()
    {
        GamePlayer.Instance.SetTimeScale(1, 0.1f);
        // WaitForSeconds counts scaled time.
        yield return new WaitForSeconds(3.5f);
        
        GamePlayer.Instance.Player.Character.Respawn();
    }


    private void OnFadeOutDone()
    {
		FadeInProgress = false;

        // move audioListener to SoundManager
        AudioPlayer.MoveFabricAudioListener(GamePlayer.Instance.Player.Character.gameObject, Fabric.FabricManager.Instance.gameObject);


        // Marked DontDestroyOnLoad so the screen stays covered through both scene loads until
        // DoDelayedLoadNextSequence destroys it.
        blockerGO = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/FXs/ScreenBlockerFX"));
        GameObject.DontDestroyOnLoad(blockerGO);

        GameObject.Destroy (inGameGUI);

		// start a coroutine to do all the stuff asynchroniously
		StartCoroutine (DoLoadScene());
    }

	/// <summary>
	/// Loads LevelPlayer through EmptyLoadScene, unloading assets and collecting garbage in
	/// between. On the reload, LevelBootstrapper finds this state still current and calls
	/// DelayedLoadNextSequence.
	/// </summary>
	private IEnumerator DoLoadScene()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("EmptyLoadScene");
		yield return null;

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		yield return null;

		UnityEngine.SceneManagement.SceneManager.LoadScene("LevelPlayer");
	}
	
    /// <summary>
    /// Rebuilds the GUI after the scene reload and restores the saved stud count. The GUI stays
    /// hidden until DoDelayedLoadNextSequence finishes.
    /// </summary>
    public void DelayedLoadNextSequence()
    {
        CharacterBuilder.CleanupInGameCharacterTextures();
        CharacterBuilder.CleanupMenuCharacterTextures();
        inGameGUI = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/InGameGUI"));
        inGameGUIController = inGameGUI.GetComponent<InGameGUIController>();
        inGameGUIController.GetComponentInChildren<StudsCounter>().SetAmount(GameController.Instance.MissionStats.NumStudsCollected);
        inGameGUIController.ShowGUI(false);
        NinjaTeamGUI ninjaTeamGUIRoot = inGameGUIController.ninjaTeamRoot.GetComponent<NinjaTeamGUI>();
        int tmp = 0;
        // The health values carry over; the bars are those of the new GUI.
        ninjaTeamHealtBars.Clear();
        foreach (int ninjaID in GameController.Instance.PlayerProfile.NinjaTeam)
        {
            if (ninjaID != -1)
            {
                if (!ninjaTeamHealth.ContainsKey(ninjaID))
                    ninjaTeamHealth.Add(ninjaID, 1.0f);
                if (!ninjaTeamHealtBars.ContainsKey(ninjaID))
                {
                    if (tmp == 0)
                        ninjaTeamHealtBars.Add(ninjaID, ninjaTeamGUIRoot.portraits[1].health);
                    if (tmp == 1)
                        ninjaTeamHealtBars.Add(ninjaID, ninjaTeamGUIRoot.portraits[2].health);
                    if (tmp == 2)
                        ninjaTeamHealtBars.Add(ninjaID, ninjaTeamGUIRoot.portraits[3].health);
                    if (tmp == 3)
                        ninjaTeamHealtBars.Add(ninjaID, ninjaTeamGUIRoot.portraits[4].health);
                    if (tmp == 4)
                        ninjaTeamHealtBars.Add(ninjaID, ninjaTeamGUIRoot.portraits[5].health);
                }
            }

            tmp++;
        }

        StartCoroutine(DoDelayedLoadNextSequence());
    }
    

    private IEnumerator DoDelayedLoadNextSequence()
    {

        inGameLoadScreenRoot = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Dialogs/InGameLoadScreen"));

        // One frame passes so the load screen is shown before the sequence is built.
        yield return null;
        
        // StartCoroutine runs DoLoadNextSequence up to its first yield at once, so the new
        // GamePlayer and character exist when their events are hooked on the next lines.
        LoadNextSequence();
        GamePlayer.Instance.Player.Character.onMissionAccomplished += OnCharacterReachEndFlag;
        GamePlayer.Instance.Player.Character.onPlayerDead += OnPlayerDead;
        // The completion manager made in StartLevel is kept across sequences; it only subscribes
        // to the new level's objects.
        this.completionMgr.SetupLevelObjectSubscribers();

        yield return null;

        UnityEngine.Object.Destroy(inGameLoadScreenRoot);
        inGameLoadScreenRoot = null;

        // Removes the blocker that OnFadeOutDone kept through the scene loads.
        UnityEngine.Object.Destroy(blockerGO);
        
        // Create screen fader
        ScreenFadeFX fadeFX = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/FXs/ScreenFadeFX"))).GetComponent<ScreenFadeFX>();
        fadeFX.OnDone += OnFadeDone;
        this.FadeInProgress = true;
        fadeFX.FadeIn(fadeTime);

        inGameGUIController.ShowGUI(true);
    }
    private void OnFadeDone()
    {
        this.FadeInProgress = false;
    }

    /// <summary>
    /// Generates the first theme of the chosen theme collection, using the chosen style, the seed
    /// and the area-map powers for the current map cell. It then builds the level, hooks the
    /// character's events, replaces the completion manager and logs theme index 0.
    /// </summary>
    private void StartLevel()
    {
        // generate the new level
        LevelEngine engine = new LevelEngine();
        GameController.Instance.CurrentLevel = engine.GenerateLevel(GameController.Instance.ThemeDB.themeCollections.values[GameController.Instance.ThemeCollectionIndex], GameController.Instance.ThemeDB.themeCollections.values[GameController.Instance.ThemeCollectionIndex].themes.values[0], GameController.Instance.StyleDB.datasets.values[GameController.Instance.StyleIndex], GameController.Instance.Seed, 
            GameController.Instance.areaMapMetaLayer.GetPrimaryPowerForPosition(GameController.Instance.areaMapMetaLayer.currentRow,GameController.Instance.areaMapMetaLayer.currentCol),
            GameController.Instance.areaMapMetaLayer.GetSecondaryPowerForPosition(GameController.Instance.areaMapMetaLayer.currentRow,GameController.Instance.areaMapMetaLayer.currentCol));

        // Create screen fader
		ScreenFadeFX fadeFX = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/FXs/ScreenFadeFX"))).GetComponent<ScreenFadeFX>();
        fadeFX.OnDone += OnFadeDone;
		this.FadeInProgress = true;
        fadeFX.FadeIn(fadeTime);

        // destroy everything in the level root object
        if (gamePlayerGO != null) UnityEngine.Object.Destroy(gamePlayerGO);

        // visualize the new level
        gamePlayerGO = new GameObject();
        gamePlayerGO.name = "GamePlayer";
        GamePlayer gamePlayer = gamePlayerGO.AddComponent<GamePlayer>();
        gamePlayer.Initialize(GameController.Instance.CurrentLevel);

        // Seeding from levels played gives each play a fixed environment choice.
        UnityEngine.Random.seed = GameController.Instance.PlayerProfile.TotalLevelsPlayed;
        // Example: with 3 environment settings, Range(0, 3) returns 0, 1 or 2, and the same
        // TotalLevelsPlayed always gives the same value.
        this.environmentSettingsIndex = UnityEngine.Random.Range(0, GameController.Instance.CurrentLevel.LevelStyle.environmentSettings.Count);
        GameController.Instance.LevelVisualizer.BuildLevel(GameController.Instance.CurrentLevel, GameController.Instance.StyleDB.datasets.values[GameController.Instance.StyleIndex], this.environmentSettingsIndex, true);

        // reset the level
        GamePlayer.Instance.Reset();
        GamePlayer.Instance.Player.Character.onMissionAccomplished += OnCharacterReachEndFlag;
        GamePlayer.Instance.Player.Character.onPlayerDead += OnPlayerDead;

        // setup level core progress tracker
        if (this.completionMgr != null) UnityEngine.Object.Destroy(this.completionMgr);
        // Any earlier manager is destroyed above, so only one tracks the level.
        this.completionMgr = this.gameObject.AddComponent(typeof(LevelCompletionManager)) as LevelCompletionManager;

        //unload listener on fabric then
        AudioPlayer.MoveFabricAudioListener(Fabric.FabricManager.Instance.gameObject, GamePlayer.Instance.Player.Character.gameObject);

        AnalyticsEvents.LogStartLevel(0);

    }

    private void LoadNextSequence()
    {
        StartCoroutine(DoLoadNextSequence());
    }

    /// <summary>
    /// Reads the collection, style and seed from the current GamePlayer before it is destroyed
    /// below. The next theme is at index + 1, which is only reached from a theme before the last.
    /// </summary>
    private IEnumerator DoLoadNextSequence()
    {
        
        LevelEngine engine = new LevelEngine();
        LevelThemeCollection themeCollection = GamePlayer.Instance.Level.LevelThemeCollection;
        LevelTheme theme = themeCollection.themes.values[GamePlayer.Instance.Level.LevelTheme.index + 1];
        LevelStyle style = GamePlayer.Instance.Level.LevelStyle;
        GameController.Instance.CurrentLevel = engine.GenerateLevel(themeCollection, theme, style, GamePlayer.Instance.Level.Seed,
            GameController.Instance.areaMapMetaLayer.GetPrimaryPowerForPosition(GameController.Instance.areaMapMetaLayer.currentRow,GameController.Instance.areaMapMetaLayer.currentCol),
            GameController.Instance.areaMapMetaLayer.GetSecondaryPowerForPosition(GameController.Instance.areaMapMetaLayer.currentRow,GameController.Instance.areaMapMetaLayer.currentCol));

        // destroy everything in the level root object
        if (gamePlayerGO != null)  Destroy(gamePlayerGO);

        // visualize the new level
        gamePlayerGO = new GameObject();
        gamePlayerGO.name = "GamePlayer";
        GamePlayer gamePlayer = gamePlayerGO.AddComponent<GamePlayer>();
        gamePlayer.Initialize(GameController.Instance.CurrentLevel);
        // Reuses environmentSettingsIndex, so every sequence keeps the environment picked in
        // StartLevel.
        GameController.Instance.LevelVisualizer.BuildLevel(GameController.Instance.CurrentLevel, GameController.Instance.CurrentLevel.LevelStyle, environmentSettingsIndex, true);

        // reset the level
        GamePlayer.Instance.Reset();
        //unload listener on fabric then
        AudioPlayer.MoveFabricAudioListener(Fabric.FabricManager.Instance.gameObject, GamePlayer.Instance.Player.Character.gameObject);
        AnalyticsEvents.LogStartLevel(GamePlayer.Instance.Level.LevelTheme.index);

        yield return null;
    }
    
    public void EndLevel()
    { 
        // When the current objective is completed, each of its lines is reported as completed.
        if (GameController.Instance.ObjectiveController.CurrentObjective != null && 
            GameController.Instance.ObjectiveController.IsCurrentObjectiveCompleted())
            foreach (ObjectiveLine line in GameController.Instance.ObjectiveController.CurrentObjective.lines)
		    {
			    GameController.Instance.ObjectiveController.OnObjectiveCompleted(line);
		    }

        //unload listener on fabric then
        AudioPlayer.MoveFabricAudioListener(GamePlayer.Instance.Player.Character.gameObject, Fabric.FabricManager.Instance.gameObject);

        // Blocks UpdateState from ending the level again; the completion manager is then removed.
        hasEndedLevel = true;
        GameObject.Destroy(completionMgr);

        // trigger event
        if(GameController.Instance.OnEndLevel != null)
            GameController.Instance.OnEndLevel(GameController.Instance.CurrentLevel);

		ScreenFadeFX fadeFX = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/FXs/ScreenFadeFX"))).GetComponent<ScreenFadeFX>();
        // The state change waits for the fade-out and runs in DelayedEndLevel.
        fadeFX.OnDone += DelayedEndLevel;
		this.FadeInProgress = true;
        fadeFX.FadeOut(fadeTime);
    }

    private void DelayedEndLevel()
    {
		this.FadeInProgress = false;
        // The blocker covers the screen as the level completed state takes over.
        blockerGO = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/FXs/ScreenBlockerFX"));
        GameController.Instance.SetState(GetComponent<GameControllerStateLevelCompleted>());
    }
    
}
