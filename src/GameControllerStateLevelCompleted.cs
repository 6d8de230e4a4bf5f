/*
 * Runs the screens shown after a level ends, as a GameControllerState driven through BeginState,
 * UpdateState and EndState. BeginState picks one of two paths: game over when every team ninja is
 * in the dead list, or the mission path, which may show a mission popup before the star screen.
 * Callbacks from the spawned GUIs set flags that UpdateState polls, and each later screen waits
 * for a mouse click: stars, then mission accomplished, then XP, then leaving. Leaving switches to
 * the idle state and loads the next scene through an empty scene, so memory can be collected in
 * between.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameControllerStateLevelCompleted : GameControllerState
{
    // constants
    private const string areaMapMusic = "music/area/map";

    // in-game GUIs
    GameObject guiRoot;
    /// <summary>
    /// Progress flags set by GUI callbacks or by UpdateState; BeginState resets them all, so
    /// nothing carries over from an earlier level end.
    /// </summary>
    bool missionAccomplishedGUIDone = false;
    bool gameOver = false;
    bool canLeave = false;
    bool doneTransferToCounter = false;
    bool missionAccomplishedGUIShown = false;
    bool xpScreenShown = false;

    MissionAccomplishedGUI missionAccomplishedGUI = null;

    /// <summary>
    /// Counts the stars newly earned this level. One is for all collectables, one for an empty
    /// dead-ninja list and one for completion, which starts true. Any star the profile already
    /// records for this level's seed is removed.
    /// </summary>
    int CountStarsToGive()
    {
        int starCount = 0;
        int numChestsToCollect = GameController.Instance.MissionStats.NumCrystalsToCollect + GameController.Instance.MissionStats.NumChestsToCollect;
        // Chests and crystals are pooled: with 3 chests and 2 crystals to collect, any 5 collected
        // in total, such as 4 chests and 1 crystal, completes treasure.
        bool completeTreasure = numChestsToCollect <= (GameController.Instance.MissionStats.NumChestsCollected + GameController.Instance.MissionStats.NumCrystalsCollected);
        bool completeNinjas = GameController.Instance.MissionStats.deadNinjaIDs.Count == 0;
        bool completeLevelNoDeath = true;

        // Counted before the profile filter below, so analytics gets the full result while the
        // return value counts only new stars.
        int reportedUnlock = (completeTreasure ? 1 : 0) +
                                (completeNinjas ? 1 : 0) +
                            (completeLevelNoDeath ? 1 : 0);
        // double check if this level is an already unlocked one, only give stars per new unlock
        if (GameController.Instance.PlayerProfile.LevelUnlocked.ContainsKey(GameController.Instance.CurrentLevel.Seed))
        {
            // Example: a replay that collects all treasure on a seed whose record already has
            // starObjects set gets no treasure star. If starCompletion is also set, the ninja star
            // is the only one it can earn.
            LevelUnlockData data = GameController.Instance.PlayerProfile.LevelUnlocked[GameController.Instance.CurrentLevel.Seed];
            if (data.starCompletion) completeLevelNoDeath = false;
            if (data.starObjects) completeTreasure = false;
            if (data.starNinjas) completeNinjas = false;
        }

        // only report new unlocks
        if (completeLevelNoDeath)
        {
            starCount++;
        }
        if (completeTreasure)
        {
            starCount++;
        }
        if (completeNinjas)
        {
            starCount++;
        }

        // Called on every CountStarsToGive call, so each call logs the result again.
        AnalyticsEvents.LogLevelResult(
            GameController.Instance.CurrentLevel.Seed,
            GameController.Instance.MissionStats.NumChestsToCollect,
            GameController.Instance.MissionStats.NumChestsCollected,
            GameController.Instance.MissionStats.NumCrystalsToCollect,
            GameController.Instance.MissionStats.NumCrystalsCollected,
            reportedUnlock,
            GameController.Instance.MissionStats.NumEnemies,
            GameController.Instance.MissionStats.NumEnemiesKilled,
            GameController.Instance.MissionStats.NumDeadNinjas
            );

        return starCount;
    }

    public override void BeginState()
    {
        GameObject.Instantiate(Resources.Load("Prefabs/FXs/ScreenBlockerFX"));

        InGameGUIController inGameGUIController = GameObject.FindObjectOfType<InGameGUIController> ();
        if (inGameGUIController != null) {
            // Hides the in-game GUI except the studs counter, which stays visible through the
            // result screens; EndState destroys the counter's parent.
            inGameGUIController.ShowGUI (false);
            inGameGUIController.ShowGUIElement (InGameGUIElement.StudsCounter,true);

        }


        guiRoot = null;
        missionAccomplishedGUIDone = false;
        gameOver = false;
        canLeave = false;
        missionAccomplishedGUI = null;
        doneTransferToCounter = false;
        missionAccomplishedGUIShown = false;
        xpScreenShown = false;

        // check if anyone lives
        bool someoneLives = false;
        // A ninja counts as alive unless its ID is in the mission's dead list.
        foreach (int ninjaId in GameController.Instance.PlayerProfile.NinjaTeam)
            if (!GameController.Instance.MissionStats.deadNinjaIDs.Contains(ninjaId)) {
                someoneLives = true;
            }

        if (someoneLives)
        {
            HandleMission();
        }
        else
        {
            // With no survivor the mission is not handled at all. Only the game over GUI is shown,
            // and gameOver routes the next click in UpdateState.
            InGameGUIController gameOverGUIController = GameObject.FindObjectOfType<InGameGUIController> ();
            gameOverGUIController.ShowGUI (false);

            GameObject.Instantiate(Resources.Load("Prefabs/FXs/ScreenBlockerFX"));
            gameOver = true;
            guiRoot = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/GameOverGUI"));
        }
    }

    void HandleMission()
    {
        // A completed mission shows a popup and defers the star screen until the popup closes.
        // Until then doneTransferToCounter stays false and UpdateState waits.
        if (GameController.Instance.MissionController.CurrentMission != null)
        {
            if (GameController.Instance.MissionController.CurrentMission.IsCompleted())
            {
                // mission complete
                // instantiate mission popup
                GameObject guiObj = (GameObject)Instantiate(Resources.Load("Prefabs/GUI/WuCruMissionUnlockedGUI"));
                MissionPopupGUI missionPopup = guiObj.GetComponent<MissionPopupGUI>();
                missionPopup.SetImage(true);
                missionPopup.OnClose += ShowMissionStarGUI;

                // complete mission and reset mission controller values
                GameController.Instance.PlayerProfile.CompleteMission(GameController.Instance.MissionController.CurrentMission.MissionID);
                GameController.Instance.MissionController.SyncMissionCompleted(GameController.Instance.MissionController.CurrentMission.MissionID, false);
                GameController.Instance.MissionController.SetCurrentMission(null);
            }
            else
            {
                // mission not complete
                // reset mission values
                GameController.Instance.MissionController.ResetMission();
                ShowMissionStarGUI();
            }
        }
        else
            ShowMissionStarGUI();
    }

    void ShowMissionStarGUI()
    {
        // With no new stars, no star GUI is made and the flag is set at once. guiRoot stays null,
        // which lets UpdateState open the mission accomplished screen on the next frame without a
        // click.
        if (CountStarsToGive() > 0)
        {
            guiRoot = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/MissionStarGUI"));
            guiRoot.GetComponentInChildren<MissionStarGUI>().OnDoneTransferToCounter += OnDoneTransferToCounter;
        }
        else
        {
            doneTransferToCounter = true;
        }

    }

    public override void EndState()
    {
        // guiRoot holds whichever result screen is current; earlier screens were destroyed as
        // UpdateState replaced them.
        GameObject.Destroy(guiRoot);

		StudsCounter studsCounter = GameObject.FindObjectOfType<StudsCounter> ();
		if (studsCounter != null) {
			// The counter is destroyed together with its parent object.
			GameObject.Destroy (studsCounter.gameObject.transform.parent.gameObject);
		}
    }

    public override void UpdateState()
    {
        // First step: once the star transfer is done, a click, or the absence of a star GUI,
        // replaces it with the mission accomplished screen. The shown flag keeps this from running
        // twice.
        if (doneTransferToCounter && !missionAccomplishedGUIShown)
        {
            if (Input.GetMouseButtonDown(0) || guiRoot == null)
            {
                GameObject.Destroy(guiRoot);
                guiRoot = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/MissionAccomplishedGUI"));
                missionAccomplishedGUI = guiRoot.GetComponentInChildren<MissionAccomplishedGUI>();
                missionAccomplishedGUI.OnDone += OnMissionAccomplishedGUIDone;
                missionAccomplishedGUIShown = true;
            }
        }

        // After the mission accomplished screen reports done, the first click opens the XP screen.
        // Clicks made before OnDoneTransferToXP match neither branch; once canLeave is set, the
        // next click leaves.
        if (!gameOver && missionAccomplishedGUIDone && Input.GetMouseButtonDown(0) && !canLeave && !xpScreenShown)
        {
            GameObject.Destroy(guiRoot);
            xpScreenShown = true;
            guiRoot = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/MissionXPGUI"));
            MissionXPGUI xpGUI = guiRoot.GetComponentInChildren<MissionXPGUI>();
            xpGUI.OnDoneTransferToXP += OnDoneTransferToXP;
        }
        else if (!gameOver && missionAccomplishedGUIDone && Input.GetMouseButtonDown(0) && canLeave)
        {
            if (!AudioPlayer.IsPlaying("Audio_Music_music_area_map"))
                AudioPlayer.PlaySound(areaMapMusic);

            // Check whether our last level has been completed and respective checkpoint
            int lastPlayedSeason = GameController.Instance.PlayerProfile.LastPlayedSeason;
            // Example: with chapter cursor 2 for the last played season, nextChapter is 3. A
            // finished objective then goes to TeaFarm only if that season has at least 3 chapters;
            // otherwise it goes to AreaMap.
            int nextChapter = GameController.Instance.PlayerProfile.GetChapterCursor(lastPlayedSeason);
            nextChapter++;
            if (GameController.Instance.ObjectiveController.CurrentObjective != null &&
                GameController.Instance.ObjectiveController.IsCurrentObjectiveCompleted() &&
                GameController.Instance.NumChapters(lastPlayedSeason) >= nextChapter)
            {
                GameController.Instance.SetState(GetComponent<GameControllerStateIdle>());
                StartCoroutine(DoLoadScene("TeaFarm"));
            }
            else
            {
                GameController.Instance.SetState(GetComponent<GameControllerStateIdle>());
                StartCoroutine(DoLoadScene("AreaMap"));
            }
        }

        // Game over skips all result screens: any click returns to the area map.
        if (gameOver && Input.GetMouseButtonDown(0))
        {
            if (!AudioPlayer.IsPlaying("Audio_Music_music_area_map"))
                AudioPlayer.PlaySound(areaMapMusic);
            GameController.Instance.SetState(GetComponent<GameControllerStateIdle>());
            StartCoroutine(DoLoadScene("AreaMap"));
        }
    }

    /// <summary>
    /// Goes through EmptyLoadScene so the level's objects are unloaded before the collection runs.
    /// Each yield waits one frame, because LoadScene takes effect on the next frame.
    /// </summary>
    IEnumerator DoLoadScene(string sceneName)
    {
        // cleanup the level visualization
        Object.Destroy(GameController.Instance.LevelVisualizer.levelRoot);

        // force a full garbage collect
        UnityEngine.SceneManagement.SceneManager.LoadScene("EmptyLoadScene");
        yield return null;

        System.GC.Collect();
        yield return null;

        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Raised by the star GUI; lets UpdateState move on to the mission accomplished screen.
    /// </summary>
    public void OnDoneTransferToCounter()
    {
        doneTransferToCounter = true;
    }

    /// <summary>
    /// Raised by the mission accomplished GUI; enables the click that opens the XP screen.
    /// </summary>
    public void OnMissionAccomplishedGUIDone()
    {
        missionAccomplishedGUIDone = true;
    }

    /// <summary>
    /// Raised by the XP GUI; the next click then leaves the level.
    /// </summary>
    public void OnDoneTransferToXP()
    {
        canLeave = true;
    }
}
