/*
 * Runs the editor's main state: it fills the style and theme dropdowns from the shared databases,
 * wires the toolbar buttons, and generates, saves or loads levels using the current selections.
 * Both the next-seed and the load paths assign EditorStateMachine.Instance.level, replace the
 * shared GamePlayer through NewGamePlayer and ask the visualizer to rebuild. Button listeners
 * exist only while this state is on top, because Pause and End remove them and Begin and Resume
 * add them again. A right-click picks the level node under the cursor and opens a context menu,
 * from which play can start at that node.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class Editing : EditorState
{
    public Button playButton;
    public Button playSequenceButton;
    public Button createLevelButton;
    public Button nextSeedButton;
    public Button saveLevelButton;
    public Button loadLevelButton;
    public Dropdown dropdownStyle;
    public Dropdown dropdownThemeCollection;
    public Dropdown dropdownThemeIndices;
    public Text textEnvironmentSetting;

    public DynamicContextMenu contextMenu;

    public Canvas editorGUI;

    EditorCam editorCam;
    Camera cam;
    /// <summary>
    /// Seed of the current level. NextSeed increments it before generating, and CreateLevel
    /// overwrites it with a typed seed.
    /// </summary>
    public int currentSeed;

    /// <summary>
    /// Node under the cursor when the right button went down. The context menu opens only if the
    /// release picks the same node, and PlayFromHere passes this node on to Playing.
    /// </summary>
    LevelNode mouseDownNode;
    Vector3 lastPickingScreenPosition;

    /// <summary>
    /// Folder for saved levels. Each file is named after its level's seed, so seed 42 is stored as
    /// 42.lvl.
    /// </summary>
    string filePath = "C:/NinjagoLevels";

    public override void Begin()
    {
        editorGUI.enabled = true;

        cam = Camera.main;
        // Each Begin adds a fresh EditorCam to the main camera and End destroys it, so only one is
        // attached while editing.
        editorCam = cam.gameObject.AddComponent<EditorCam>();

        EnableGUI();

        // add dropdown entries
        if (!dropDownInitialized)
        {
            // The flag keeps the options and the theme-collection listener from being added a
            // second time when Begin runs again on this reused component.
            dropdownStyle.options.Clear();
            foreach (string key in EditorStateMachine.Instance.styleDB.datasets.Keys)
            {
                dropdownStyle.options.Add(new Dropdown.OptionData(key));
            }
            // The caption is written directly from the first key. An empty style or theme database
            // makes keys[0] throw here.
            dropdownStyle.captionText.text = EditorStateMachine.Instance.styleDB.datasets.keys[0];

            dropdownThemeCollection.options.Clear();
            foreach (string key in EditorStateMachine.Instance.themeDB.themeCollections.Keys)
            {
                dropdownThemeCollection.options.Add(new Dropdown.OptionData(key));
            }
            dropdownThemeCollection.captionText.text = EditorStateMachine.Instance.themeDB.themeCollections.keys[0];
            dropdownThemeCollection.onValueChanged.AddListener(OnThemeCollectionSelection);

            dropdownThemeIndices.options.Clear();
            // Theme options depend on the selected collection, so OnThemeCollectionSelection
            // rebuilds them whenever that selection changes.
            foreach (string key in EditorStateMachine.Instance.themeDB.themeCollections.values[dropdownThemeCollection.value].themes.keys)
            {
                dropdownThemeIndices.options.Add(new Dropdown.OptionData(key));
            }
            dropdownThemeIndices.captionText.text = EditorStateMachine.Instance.themeDB.themeCollections.values[dropdownThemeCollection.value].themes.keys[0];

            dropDownInitialized = true;
        }
        
        // The label shows whichever environment the visualizer last built.
        textEnvironmentSetting.text = EditorStateMachine.Instance.levelVisualizer.environmentName;
    }

    /// <summary>
    /// Reads dropdownThemeCollection.value rather than index; the dropdown sets its value before
    /// raising the event, so both hold the new selection.
    /// </summary>
    public void OnThemeCollectionSelection(int index)
    {
        dropdownThemeIndices.options.Clear();
        foreach (string key in EditorStateMachine.Instance.themeDB.themeCollections.values[dropdownThemeCollection.value].themes.keys)
        {
            dropdownThemeIndices.options.Add(new Dropdown.OptionData(key));
        }
        // Resetting to zero keeps the theme index inside the new, possibly shorter, list. Choosing
        // theme 3 in a collection of five and then switching to a collection of two would
        // otherwise leave the index past the end.
        dropdownThemeIndices.value = 0;
        dropdownThemeIndices.captionText.text = EditorStateMachine.Instance.themeDB.themeCollections.values[dropdownThemeCollection.value].themes.keys[0];
    }

    public override void End()
    {
        editorGUI.enabled = false;
        Destroy(editorCam);
        DisableGUI();
    }

    public override void Pause()
    {
        // Only the button listeners are removed; the GUI canvas stays enabled under a pushed
        // dialog.
        DisableGUI();
    }

    public override void Resume()
    {
        EnableGUI();
        // The pushed state may have rebuilt the level, as CreateLevel does, so the environment
        // label is refreshed.
        textEnvironmentSetting.text = EditorStateMachine.Instance.levelVisualizer.environmentName;
    }

    public override void Update()
    {
        if (Input.GetMouseButtonDown(1))
        {
            mouseDownNode = GetPickingLevelNode(true);
        }
        
        if (Input.GetMouseButtonUp(1))
        {
            LevelNode levelNode = GetPickingLevelNode(true);
            
            // Press and release must both pick the same non-null node, so a drag that ends on
            // another node opens nothing.
            if ((levelNode != null) && (mouseDownNode == levelNode))
            {
                // The release pick just set lastPickingScreenPosition, so the menu appears near
                // the picked node.
                contextMenu.screenPosition = lastPickingScreenPosition;
                contextMenu.AddMenuItem("PlayFromHere", PlayFromHere);
                contextMenu.AddMenuItem("Add Object", AddObject);
            }
        }

        if (Input.GetKeyDown(KeyCode.N))
        {
            NextSeed();
        }
    }

    void PlayFromHere()
    {
        Playing playing = GetComponent<Playing>();
        // Playing reads the picked node and the override flag. SetState then ends Editing and
        // clears the stack before Playing begins.
        playing.mouseDownNode = mouseDownNode;
        playing.overrideStartPosition = true;

        EditorStateMachine.Instance.SetState(GetComponent<Playing>());
    }

    void AddObject()
    {
        Debug.Log("Add Object....should open new context menu with types?");
    }

    /// <summary>
    /// Called from Begin and Resume and undone by DisableGUI in Pause and End, so a Resume after a
    /// dialog never stacks duplicate handlers.
    /// </summary>
    void EnableGUI()
    {
        playButton.onClick.AddListener(() =>
        {
            // Play with no level first generates one from the next seed, so Playing has a level to
            // use.
            if (EditorStateMachine.Instance.level == null)
            {
                NextSeed();
            }

            EditorStateMachine.Instance.SetState(GetComponent<Playing>());
        });

        playSequenceButton.onClick.AddListener(() =>
        {
            if (EditorStateMachine.Instance.level == null)
            {
                NextSeed();
            }

            EditorStateMachine.Instance.SetState(GetComponent<PlayingSequence>());
            (EditorStateMachine.Instance.CurrentState as PlayingSequence).styleIndex = dropdownStyle.value;
            (EditorStateMachine.Instance.CurrentState as PlayingSequence).themeCollectionIndex = dropdownThemeCollection.value;
        });

        createLevelButton.onClick.AddListener(() =>
        {
            ShowCreateLevel();
        });

        nextSeedButton.onClick.AddListener(() =>
        {
            NextSeed();
        });

        saveLevelButton.onClick.AddListener(() =>
        {
            SaveLevel();
        });

        loadLevelButton.onClick.AddListener(() =>
        {
            LoadLevel();
        });
    }

    /// <summary>
    /// Generates at the incremented seed using the dropdown selections, replaces the GamePlayer,
    /// rebuilds the visuals and refreshes the debug and environment labels. For example,
    /// currentSeed 7 produces the level for seed 8.
    /// </summary>
    void NextSeed()
    {
        currentSeed++;

        LevelEngine levelEngine = new LevelEngine();

        LevelThemeCollection themeCollection = EditorStateMachine.Instance.themeDB.themeCollections.values[dropdownThemeCollection.value];
        LevelTheme theme = themeCollection.themes.values[dropdownThemeIndices.value];

        EditorStateMachine.Instance.level = levelEngine.GenerateLevel(
            themeCollection, 
            theme,
            EditorStateMachine.Instance.styleDB.datasets.values[dropdownStyle.value],
            currentSeed, 
            ElementalPower.None, 
            ElementalPower.None
        );

        // Must come after the level is assigned, because NewGamePlayer hands that level to the new
        // GamePlayer and to GameController.
        NewGamePlayer();

        EditorStateMachine.Instance.levelVisualizer.BuildLevel(
            EditorStateMachine.Instance.level, 
            dropdownStyle.value,
            -1,
            true);

        string styleKey = dropdownStyle.captionText.text;

        EditorStateMachine.Instance.debugGUI.SetLevelInfo(currentSeed, styleKey, themeCollection.collectionName, theme.themeName);

        textEnvironmentSetting.text = EditorStateMachine.Instance.levelVisualizer.environmentName;
    }

    // A new GamePlayer holds the editor's level: the agents take their paths from it.
    void NewGamePlayer()
    {
        // The GamePlayer object lives in CreateLevel's field, so this path and the create dialog
        // replace the same object.
        CreateLevel createLevel = EditorStateMachine.Instance.GetComponent<CreateLevel>();

        // Destroy old player if exist
        if (createLevel.gamePlayerGO != null)
        {
            Destroy(createLevel.gamePlayerGO);
        }

        createLevel.gamePlayerGO = new GameObject();
        createLevel.gamePlayerGO.name = "GamePlayer";
        GamePlayer gamePlayer = createLevel.gamePlayerGO.AddComponent<GamePlayer>();
        gamePlayer.Initialize(EditorStateMachine.Instance.level);
        GameController.Instance.CurrentLevel = EditorStateMachine.Instance.level;
    }

    /// <summary>
    /// RemoveAllListeners removes the listeners added from script, which covers everything
    /// EnableGUI adds.
    /// </summary>
    void DisableGUI()
    {
        playButton.onClick.RemoveAllListeners();
        playSequenceButton.onClick.RemoveAllListeners();
        createLevelButton.onClick.RemoveAllListeners();
        nextSeedButton.onClick.RemoveAllListeners();
        saveLevelButton.onClick.RemoveAllListeners();
        loadLevelButton.onClick.RemoveAllListeners();
    }

    void ShowCreateLevel()
    {
        // PushState runs CreateLevel.Begin first. The indices written just after still reach the
        // OK handler, because it reads the fields only when it is clicked. Pause has meanwhile
        // removed this state's button listeners.
        EditorStateMachine.Instance.PushState(this.gameObject.GetComponent<CreateLevel>());
        (EditorStateMachine.Instance.CurrentState as CreateLevel).styleIndex = dropdownStyle.value;
        (EditorStateMachine.Instance.CurrentState as CreateLevel).themeCollectionIndex = dropdownThemeCollection.value;
        (EditorStateMachine.Instance.CurrentState as CreateLevel).themeIndicesIndex = dropdownThemeIndices.value;
    }

    void SaveLevel()
    {
        // A level with no nodes counts as no level: a message state is pushed over Editing and
        // nothing is written.
        if (EditorStateMachine.Instance.level == null ||
            EditorStateMachine.Instance.level.Nodes == null ||
            EditorStateMachine.Instance.level.Nodes.Length == 0)
        {
            Debug.Log("Level Visualizer is null");
            Message msgState = GetComponent<Message>();
            msgState.msg = "No level in memory!";
            EditorStateMachine.Instance.PushState(msgState);
            return;
        }

        byte[] serializedLevel = LevelSerializer.SerializeLevel(EditorStateMachine.Instance.level);
        string path = filePath + "/" + EditorStateMachine.Instance.level.Seed + ".lvl";
        if (!Directory.Exists(filePath))
        {
            Directory.CreateDirectory(filePath);
        }

        // OpenWrite does not truncate, so an existing file is emptied first. Otherwise writing 900
        // bytes over a 1000-byte file would keep the last 100 old bytes.
        if (File.Exists(path))
        {
            File.Create(path).Dispose();
        }

        using (FileStream file = File.OpenWrite(path))
        {
            file.Write(serializedLevel, 0, serializedLevel.Length);
        }

        Message msg = GetComponent<Message>();
        msg.msg = "Successfully saved file";
        EditorStateMachine.Instance.PushState(msg);
    }

    void LoadLevel()
    {
        // The dialog is not an editor state. Its OnClose event calls back with a seed, and
        // LoadLevelResponse does the rest.
        GameObject loadGo = (GameObject)Instantiate(Resources.Load("Prefabs/Dialogs/LoadLevelDialog"));
        LoadLevelDialog loadLevelDialog = loadGo.GetComponent<LoadLevelDialog>();

        // Add event listener
        loadLevelDialog.OnClose += this.LoadLevelResponse;

    }

    void LoadLevelResponse(int loadSeed)
    {
        string path = filePath + "/" + loadSeed + ".lvl";
        // A missing file pushes a message and leaves the current level untouched.
        if (!File.Exists(path))
        {
            Message msgState = GetComponent<Message>();
            msgState.msg = "No file exists for seed " + loadSeed;
            EditorStateMachine.Instance.PushState(msgState);
            return;
        }
        byte[] SerializedLevel = File.ReadAllBytes(path);
        EditorStateMachine.Instance.level = LevelSerializer.DeserializeLevel(SerializedLevel);
        // The file holds no style or theme: the ones chosen in the editor are used, so they must
        // be those the level was saved with.
        LevelThemeCollection themeCollection = EditorStateMachine.Instance.themeDB.themeCollections.values[dropdownThemeCollection.value];
        EditorStateMachine.Instance.level.LevelThemeCollection = themeCollection;
        EditorStateMachine.Instance.level.LevelTheme = themeCollection.themes.values[dropdownThemeIndices.value];
        EditorStateMachine.Instance.level.LevelStyle = EditorStateMachine.Instance.styleDB.datasets.values[dropdownStyle.value];
        // NewGamePlayer sets GameController.Instance.CurrentLevel, which the environment pick
        // below reads, so it must run first.
        NewGamePlayer();

        // Seeded as in CreateLevel, so the same played-level count gives the same environment for
        // a style.
        Random.seed = GameController.Instance.PlayerProfile.TotalLevelsPlayed;
        int environmentIndex = Random.Range(0, GameController.Instance.CurrentLevel.LevelStyle.environmentSettings.Count);
        EditorStateMachine.Instance.levelVisualizer.BuildLevel(EditorStateMachine.Instance.level, dropdownStyle.value, environmentIndex, true);
        Debug.Log("Loaded level with " + EditorStateMachine.Instance.level.ChunkDB.Chunks.Count + " chunks");
    }

    /// <summary>
    /// Casts one ray through the cursor and, over all hits, keeps the nearest one that maps to a
    /// node. With onlyUpwardsFaces, hits whose normal is more than about 26 degrees from straight
    /// up are skipped, because the dot product must exceed 0.90. Returns null if no hit qualifies.
    /// </summary>
    LevelNode GetPickingLevelNode(bool onlyUpwardsFaces)
    {
        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hits = Physics.RaycastAll(ray);
        if (hits.Length > 0)
        {
            LevelNode closestLevelNode = null;
            float closestDistance = float.PositiveInfinity;
            foreach (RaycastHit hit in hits)
            {
                LevelNodeCollider levelNodeCollider = hit.collider.GetComponent<LevelNodeCollider>();
                // The terrain mesh has no LevelNodeCollider: one mesh collider covers a block of
                // tiles, so the tile is the one under the hit point.
                LevelNode levelNode = levelNodeCollider != null ? levelNodeCollider.levelNode
                    : hit.collider.gameObject.tag == "LevelMesh" ? LevelHelper.Vector3ToNode(hit.point, EditorStateMachine.Instance.level.Nodes) : null;
                if (levelNode != null)
                {
                    // Set for each hit that maps to a node, before the facing and distance tests.
                    lastPickingScreenPosition = cam.WorldToScreenPoint(hit.point);

                    if (!onlyUpwardsFaces || (Vector3.Dot(hit.normal, Vector3.up) > 0.90f))
                    {
                        if (hit.distance < closestDistance)
                        {
                            closestLevelNode = levelNode;
                            closestDistance = hit.distance;
                        }
                    }
                }
            }

            if (closestLevelNode != null)
            {
                return closestLevelNode;
            }
        }

        return null;
    }

    /// <summary>
    /// Keeps its value across End and Begin because the component is reused; it is false only until
    /// the first Begin.
    /// </summary>
    bool dropDownInitialized;
}
