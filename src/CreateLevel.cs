/*
 * Shows the create-level dialog as a pushed editor state and, when OK is clicked, generates a
 * level from the typed seed and from the style and theme indices that Editing writes into the
 * public fields after pushing. The OK handler replaces the shared GamePlayer object, rebuilds the
 * visuals and pops itself so Editing resumes. Only after that does it hand the level to
 * GameController. End destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateLevel : EditorState
{
    public int styleIndex;
    public int themeCollectionIndex;
    public int themeIndicesIndex;

    GameObject createLevelDialogGO;
    CreateLevelDialog createLevelDialog;

    /// <summary>
    /// Holds the GamePlayer object, which Editing.NewGamePlayer also replaces through this field;
    /// both paths destroy the old one before creating a new one.
    /// </summary>
    public GameObject gamePlayerGO;

    public override void Begin()
    {
        createLevelDialogGO = (GameObject)Instantiate(Resources.Load("Prefabs/Dialogs/CreateLevelDialog"));
        createLevelDialog = createLevelDialogGO.GetComponent<CreateLevelDialog>();

        createLevelDialog.buttonOK.onClick.AddListener(() =>
        {
            // Non-numeric or empty text makes Convert throw here, before any state has changed, so
            // the dialog stays open and nothing is generated.
            int seed = System.Convert.ToInt32(createLevelDialog.inputFieldSeed.text);
            // Editing continues from this seed: entering 41 makes its next-seed step generate seed
            // 42.
            EditorStateMachine.Instance.GetComponent<Editing>().currentSeed = seed;

            LevelEngine levelEngine = new LevelEngine();

            LevelThemeCollection themeCollection = EditorStateMachine.Instance.themeDB.themeCollections.values[themeCollectionIndex];
            LevelTheme theme = themeCollection.themes.values[themeIndicesIndex];

            EditorStateMachine.Instance.level = levelEngine.GenerateLevel(
                themeCollection, 
                theme, 
                EditorStateMachine.Instance.styleDB.datasets.values[styleIndex],
                seed, 
                ElementalPower.None, 
                ElementalPower.None
            );

            // Destroy old player if exist
            if (gamePlayerGO != null)
            {
                Destroy(gamePlayerGO);
            }

            gamePlayerGO = new GameObject();
            gamePlayerGO.name = "GamePlayer";
            GamePlayer gamePlayer = gamePlayerGO.AddComponent<GamePlayer>();
            gamePlayer.Initialize(EditorStateMachine.Instance.level);

            // Seeding from the played-level count makes the environment pick repeat for the same
            // count and style. Range excludes its upper bound, so the index lies from 0 to
            // Count-1.
            Random.seed = GameController.Instance.PlayerProfile.TotalLevelsPlayed;
            int environmentIndex = Random.Range(0, EditorStateMachine.Instance.level.LevelStyle.environmentSettings.Count);

            EditorStateMachine.Instance.levelVisualizer.BuildLevel(
                EditorStateMachine.Instance.level,
                styleIndex,
                environmentIndex,
                true);

            string styleKey = EditorStateMachine.Instance.GetComponent<Editing>().dropdownStyle.captionText.text;

            EditorStateMachine.Instance.debugGUI.SetLevelInfo(seed, styleKey, themeCollection.collectionName, theme.themeName);

            EditorStateMachine.Instance.PopState();

			GameController.Instance.CurrentLevel = EditorStateMachine.Instance.level;

        });
    }

    public override void End()
    {
        Destroy(createLevelDialogGO);
    }
}
