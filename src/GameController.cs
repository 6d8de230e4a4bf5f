/*
 * Acts as the game's persistent hub. It survives scene loads, attaches the mission, objective,
 * alert and level-visualizer components to its own object, loads the player profile, and destroys
 * any other GameController that is not the one returned by Instance. At startup it counts seasons
 * from the story files and reads each season's highest chapter, so storyDB must be assigned before
 * Awake runs. Each frame it runs the current GameControllerState, raises alert begin and end
 * events when the alert manager's count changes, and watches debug inputs for the cheat menu,
 * language switching and the settings screen.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

using UnityEngine.SceneManagement;
using Melbevia.Localization;

public class GameController : MonoBehaviour
{
    public delegate void OnAlertStateBeginDelegate();
    public delegate void OnAlertStateEndDelegate();
    
    public delegate void OnEndLevelDelegate(Level level);
    public delegate void OnReachFlagDelegate(Level level);
    
    public OnReachFlagDelegate OnReachFlag;
    public OnEndLevelDelegate OnEndLevel;
    
    bool isAlertState;
    public OnAlertStateBeginDelegate OnAlertStateBegin;
    public OnAlertStateEndDelegate OnAlertStateEnd;
    
    // Presets
    public LevelStyleDB styleDB;
    public LevelThemeDB themeDB;
    public AreaMapDB areaMapDB;
    public StoryDB storyDB;
    public CamSettingsDB camSettingsDB;
    
    public AreaMapMetaLayer areaMapMetaLayer;   
    
    public bool diagonalUnlock = false;
    
    // Current Preset
    public int styleIndex = 0;
    public int themeCollectionIndex = 0;
    public int seed = 0;

    // DEBUG
    public bool debugTextOnCharacters = false;
    
    float triggerCheatMenuDuration = 5f;
    Vector2 triggerCheatMenuMaxPos = new Vector2(50f, 50f);
    float triggerCheatMenuStartTime;
    
    private static GameController instance = null;
    
    LevelVisualizer levelVisualizer;
    
    Level currentLevel;
    public Level CurrentLevel {
        get { 
            return currentLevel; 
        } set {
            currentLevel = value;
        }
    }
    
    public LevelVisualizer LevelVisualizer {
        get {
            return levelVisualizer;
        }
    }
    
    public LevelStyleDB StyleDB {
        get { return styleDB; }
    }
    
    public LevelThemeDB ThemeDB {
        get { return themeDB; }
    }
    
    public int StyleIndex {
        get { return styleIndex; }
    }
    
    public int ThemeCollectionIndex {
        get { return themeCollectionIndex; }
    }
    
    public int Seed {
        get { return seed; }
    }
    

    int numSeasons;
    int[] numChapters;

    // Use this for initialization
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        missionStats = gameObject.AddComponent<MissionStats>();
        objectiveController = gameObject.AddComponent<ObjectiveController>();
        missionController = gameObject.AddComponent<MissionController>();
        
        // Init Player Profile
        playerProfile = new PlayerProfile();
        playerProfile.LoadLocal();
        
        // Init AlertManager
        alertManager = gameObject.AddComponent<AIAlertManager>();
        
        levelVisualizer = gameObject.AddComponent<LevelVisualizer>();
        levelVisualizer.useLevelMeshBuilder = true;
        
        //Clean up Game Controllers
        var allGameControllers = FindObjectsOfType(typeof(GameController));
        // Instance may resolve to a different controller than this one, in which case this
        // object's own GameObject is destroyed here.
        foreach(GameController gameController in allGameControllers)
        {
            if (gameController != Instance)
            {
                Debug.LogWarning("DESTROYING EXISTING GameController");
                Destroy(gameController.gameObject);
            }
        }

        numSeasons = GetLastSeason();

        // Seasons are 1-based in the story data, so slot i holds season i + 1; with 3 story files,
        // numChapters[0] to numChapters[2] hold seasons 1 to 3.
        numChapters = new int[numSeasons];

        for (int i = 0; i < numSeasons; i++)
        {
            numChapters[i] = GetLastChapter(i + 1);
        }

        // Starts in the idle state component found on this object; SetState calls BeginState on
        // it.
        SetState(GetComponent<GameControllerStateIdle>());

    }
    
    /// <summary>
    /// Unlike Awake, the new profile is not filled by LoadLocal.
    /// </summary>
    public void ResetPlayerProfile() {
        playerProfile = new PlayerProfile();
    }
    
    //===Missions===
    private MissionStats missionStats;
    public MissionStats MissionStats {
        get {
            return missionStats;
        }
    }
    
    PlayerProfile playerProfile;
    public PlayerProfile PlayerProfile {
        get {
            return playerProfile;
        }
    }
    
    ObjectiveController objectiveController;
    public ObjectiveController ObjectiveController {
        get {
            return objectiveController;
        }
    }

    MissionController missionController;
    public MissionController MissionController {
        get {
            return missionController;
        }
    }
    
    public int NumSeasons {
        get { 
            return numSeasons; 
        }
    }

    /// <summary>
    /// Takes a 1-based season. With 3 seasons, NumChapters(2) reads numChapters[1] and
    /// NumChapters(4) returns 0.
    /// </summary>
    public int NumChapters(int season)
    {
        if (numChapters.Length < season)
        {
            return 0;
        }

        return numChapters[season - 1];
    }
    
    AIAlertManager alertManager;
    
    public int AlertCount {
        get {
            return alertManager.AlertCount;
        }
    }
    
    public int SuspiciousCount {
        get {
            return alertManager.SuspiciousCount;
        }
    }

    //=================================

    public static GameController Instance
    {
        get
        {
            if (instance == null)
            {
                // Finds an existing controller in the scene on first use, or instantiates the
                // prefab from Resources when none exists.
                instance = (GameController)FindObjectOfType(typeof(GameController));
                if (instance == null)
                    instance = ((GameObject)Instantiate(Resources.Load("Prefabs/GameController/GameController"))).GetComponent<GameController>();
            }
            return instance;
        }
    }
    
    public GameControllerState currentState;

    /// <summary>
    /// The old state's EndState always runs before the new state's BeginState; newState must not be
    /// null because BeginState is called on it.
    /// </summary>
    public void SetState(GameControllerState newState)
    {
        if (currentState != null)
        {
            currentState.EndState();
        }
        currentState = newState;
        currentState.BeginState();
    }
    // Update is called once per frame
    void Update()
    {
        // Update the state
        if (currentState != null)
        {
            currentState.UpdateState();
        }
        
        // OnAlertStateBegin fires once when the alert count rises above zero, and OnAlertStateEnd
        // fires once when it falls back to zero or below, not on every frame.
        if (!isAlertState && alertManager.AlertCount > 0) {
            isAlertState = true;
            if (OnAlertStateBegin != null) {
                OnAlertStateBegin();
            }
        }
        
        if (isAlertState && alertManager.AlertCount <= 0) {
            isAlertState = false;
            if (OnAlertStateEnd != null) {
                OnAlertStateEnd();
            }
        }
        
        if (Input.GetMouseButtonDown(0))
        {
            // Input.mousePosition is measured in pixels from the bottom-left, so this is the
            // lower-left 50 by 50 pixel square.
            if (Input.mousePosition.x <= triggerCheatMenuMaxPos.x)
            {
                if (Input.mousePosition.y <= triggerCheatMenuMaxPos.y)
                {
                    triggerCheatMenuStartTime = Time.time;
                }
            }
        }
        // Opens the cheat menu once that press has been held in the corner for triggerCheatMenuDuration.
        if (!Input.GetMouseButton(0) || Input.mousePosition.x > triggerCheatMenuMaxPos.x || Input.mousePosition.y > triggerCheatMenuMaxPos.y)
            triggerCheatMenuStartTime = float.MaxValue;
        else if (Time.time - triggerCheatMenuStartTime >= triggerCheatMenuDuration)
        {
            // float.MaxValue makes Time.time minus the start negative, so the timer stays off
            // until a new press in the corner. For example, a press at 10s held to 15s opens the
            // menu once.
            triggerCheatMenuStartTime = float.MaxValue;
            if (FindObjectOfType<CheatMenu>() == null)
                Object.Instantiate(Resources.Load(Prefabs.CheatMenu));
        }
        
        // DEBUG SHORTCUT -- LOCALIZATION
        if (Input.GetKeyDown("k"))
        {
            Localization.Instance.SelectPreviousLanguage();
        }
        if (Input.GetKeyDown("l"))
        {
            Localization.Instance.SelectNextLanguage();
        }
        // DEBUG SHORTCUT -- SETTINGS
        if (Input.GetKeyDown("s")) {
            // Only one SettingsGUI is created; pressing s again while one exists does nothing.
            Object objectDoesExist = FindObjectOfType(typeof(SettingsGUI));
            if (objectDoesExist == null)
            {
                Object.Instantiate(Resources.Load("Prefabs/GUI/SettingsGUI"));
            }
        }
      
    }

    /// <summary>
    /// Scans the season's story file as tab-separated rows, where column 0 is the season and column
    /// 1 is the chapter number. It returns the largest chapter found, or 0 when no row matches. For
    /// rows 2\t1, 2\t3 and 2\t2 with season 2, the result is 3.
    /// </summary>
    public int GetLastChapter(int season)
    {
        int _lastChapter = 0;

        TextAsset _data = storyDB.GetStoryFile(season);

        using (StringReader reader = new StringReader(_data.text))
        {
            string _line = reader.ReadLine();
            while (_line!= null)
            {
                string[] _res = _line.Split('\t');

                
                // Compares text, so a row whose season is written as 02 does not match season 2.
                if (_res[0] == season.ToString())
                {
                    // Convert.ToInt32 throws on a matching row whose second column is not an
                    // integer.
                    int _chapterNum = System.Convert.ToInt32(_res[1]);

                    if (_chapterNum > _lastChapter)
                    {
                        _lastChapter = _chapterNum;
                    }
                }

                

                _line = reader.ReadLine();
            }

           
        }

        return _lastChapter;
    }

    /// <summary>
    /// The season count equals the number of story files, so seasons are numbered 1 to Count.
    /// </summary>
    public int GetLastSeason()
    {
        return storyDB.storyFiles.Count;
    }

    bool ShouldOpenSdkTestPopup()
    {
        return false;
    }
}
