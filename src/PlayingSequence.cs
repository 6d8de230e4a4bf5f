/*
 * Editor state that plays every theme of one theme collection in order, generating and building
 * one level per theme with the seed from the Editing state. Begin starts at theme 0 and
 * OnMissionAccomplished advances to the next theme. After the last theme, a Message state is
 * pushed whose close action returns to Editing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayingSequence : EditorState {
	public Canvas inGameGUI;
	public Button stopButton;

	public int styleIndex=0; 
	public int themeCollectionIndex=0;
	private int seed;

	private Vector3 originalCamPos;
	private Quaternion originalCamRot;
	private GameObject gamePlayerGO;

	#region Override

	public override void Update() {}

	private int currentSeq;

	public override void Begin() {
		originalCamPos = Camera.main.gameObject.transform.position;
		originalCamRot = Camera.main.gameObject.transform.rotation;

		// The same seed is reused for every theme in the sequence.
		seed = EditorStateMachine.Instance.GetComponent<Editing>().currentSeed;

		currentSeq = 0;
		CreateMap(currentSeq);
		GamePlayer.Instance.Reset();

		inGameGUI.enabled = true;
		EnableGUI();
	}

	public override void End() {
		Camera.main.gameObject.transform.position = originalCamPos;
		Camera.main.gameObject.transform.rotation = originalCamRot;

		inGameGUI.enabled = false;

		DisableGUI();
	}

	public override void Pause() {
		DisableGUI();
	}

	public override void Resume() {
		EnableGUI();
	}

	#endregion
	#region PresetLogic
	private void CreateMap(int seq) {
		// create a fresh new map
		LevelEngine engine = new LevelEngine();

		LevelThemeCollection themeCol = EditorStateMachine.Instance.themeDB.themeCollections.values[themeCollectionIndex];
		// seq indexes the collection's themes directly, so it must stay below themes.Count;
		// OnMissionAccomplished checks this before calling.
		LevelTheme theme = themeCol.themes.values[seq];

		EditorStateMachine.Instance.level = engine.GenerateLevel(themeCol, theme, EditorStateMachine.Instance.styleDB.datasets.values[styleIndex],
			                                                     seed, ElementalPower.None, ElementalPower.None);
		// Only one GamePlayer object exists at a time; the previous level's player is destroyed
		// before a new one is made.
		if (gamePlayerGO != null) {
			GameObject.Destroy(gamePlayerGO);
		}

		gamePlayerGO = new GameObject();
		gamePlayerGO.name = "GamePlayer";
		GamePlayer gamePlayer = gamePlayerGO.AddComponent<GamePlayer>();
		gamePlayer.Initialize(EditorStateMachine.Instance.level);
		GameController.Instance.CurrentLevel = EditorStateMachine.Instance.level;

		// Reseeding the global generator from the levels-played count makes the environment choice
		// repeat for the same count, and it also fixes every later UnityEngine.Random draw.
		UnityEngine.Random.seed = GameController.Instance.PlayerProfile.TotalLevelsPlayed;
		// Integer Range excludes the max, so with 3 settings the index is 0, 1 or 2.
		int editorEnvironmentIndex = UnityEngine.Random.Range(0, GameController.Instance.CurrentLevel.LevelStyle.environmentSettings.Count);

		//Build new level
		EditorStateMachine.Instance.levelVisualizer.BuildLevel(EditorStateMachine.Instance.level, styleIndex, editorEnvironmentIndex, true);

		// start exploring
		GamePlayer.Instance.SetState(GamePlayerState.Exploring);
		// Each new map subscribes on the new player's character, so completing a level calls back
		// into this state.
		GamePlayer.Instance.Player.Character.onMissionAccomplished += OnMissionAccomplished;

		string styleName = EditorStateMachine.Instance.GetComponent<Editing>().dropdownStyle.captionText.text; 

		// update debug GUI
		EditorStateMachine.Instance.debugGUI.SetLevelInfo(seed, styleName, themeCol.collectionName, theme.themeName);
	}

	public void OnMissionAccomplished() {
		currentSeq += 1;

		LevelThemeCollection themeCol = EditorStateMachine.Instance.themeDB.themeCollections.values[themeCollectionIndex];
		// Example: with 3 themes, finishing the third level makes currentSeq 3 and ends the
		// sequence.
		if(currentSeq >= themeCol.themes.Count) {

			Message messageState = EditorStateMachine.Instance.GetComponent<Message>();
			messageState.msg = "Mission Accomplished!";
			messageState.OnCloseAction = EndSequence;

			EditorStateMachine.Instance.PushState(messageState);

		} else {
			// create a new map
			CreateMap(currentSeq);
		}
	}

	void EndSequence() {
		DisableGUI();
		GamePlayer.Instance.SetState(GamePlayerState.Idle);
		EditorStateMachine.Instance.SetState(GetComponent<Editing>());
	}

	#endregion

	#region UIEvents
	void EnableGUI() {
		stopButton.onClick.AddListener(delegate() {
			GamePlayer.Instance.SetState(GamePlayerState.Idle);
			EditorStateMachine.Instance.SetState(GetComponent<Editing>());

			// Re-enables the main camera's audio listener when leaving by the stop button.
			Camera.main.GetComponent<AudioListener>().enabled = true;
		});
	}

	void DisableGUI() {
		stopButton.onClick.RemoveAllListeners();
	}

	#endregion
}
