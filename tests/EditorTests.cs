using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The makers' tools: the level editor scene, the automated level check, the cheat menu and the debug screens.
public class EditorTests
{
	static EditorStateMachine StartEditor()
	{
		Harness.Start("LevelEditor");
		Harness.Frames(1);
		return EditorStateMachine.Instance;
	}

	// A dialog made this frame gets its Start on the next one; then its seed field is typed and OK clicked.
	static void EnterSeed<T>(string seed, string okButton) where T : MonoBehaviour
	{
		Harness.Frames(1);
		T dialog = Object.FindObjectOfType<T>();
		((InputField)typeof(T).GetField("inputFieldSeed").GetValue(dialog)).text = seed;
		Program.Click(okButton);
		Harness.Frames(1);
	}

	[Fact]
	public void TheEditorBuildsALevelPerSeedAndFromTheDialogSavesItAndLoadsItBack()
	{
		EditorStateMachine editor = StartEditor();
		Program.Click("NextSeed");
		Assert.Equal(1, editor.level.Seed);
		Assert.Same(editor.level, GameController.Instance.CurrentLevel);
		Assert.NotNull(editor.levelVisualizer.LevelMeshGO);
		Assert.Equal("Seed: 1, Style: Forest, ThemeCollection: Forest, Theme Sequence: Forest 1", editor.debugGUI.levelInfo.text);

		Program.Click("CreateLevel");
		EnterSeed<CreateLevelDialog>("7", "CreateLevelOK");
		Assert.Equal(7, editor.level.Seed);
		Assert.IsType<Editing>(editor.CurrentState);
		Assert.Null(Object.FindObjectOfType<CreateLevelDialog>());

		Program.Click("SaveLevel");
		Harness.Frames(1);
		Assert.True(File.Exists("C:/NinjagoLevels/7.lvl"));
		Assert.Equal("Successfully saved file", Object.FindObjectOfType<MessageBox>().textElement.text);
		Program.Click("MessageOK");
		Assert.IsType<Editing>(editor.CurrentState);

		Program.Click("NextSeed");
		GameObject root = editor.levelVisualizer.levelRoot;
		Program.Click("LoadLevel");
		EnterSeed<LoadLevelDialog>("7", "LoadLevelOK");
		Assert.Equal(7, editor.level.Seed);
		Assert.True(Harness.Logged("Loaded level with"));
		Assert.NotEqual(root, editor.levelVisualizer.levelRoot);
		Assert.Same(editor.level, GameController.Instance.CurrentLevel);
		Assert.Same(editor.level, GamePlayer.Instance.Level);
	}

	[Fact]
	public void PlaySequencePlaysEachThemeAndPlayTestPlaysTheLevelAndBothReturnToEditing()
	{
		EditorStateMachine editor = StartEditor();
		Program.Click("NextSeed");

		Program.Click("PlaySequence");
		Assert.IsType<PlayingSequence>(editor.CurrentState);
		for (int part = 0; part < 3; part++)
		{
			Assert.Equal(part, editor.level.LevelTheme.index);
			Assert.Equal(GamePlayerState.Exploring, GamePlayer.Instance.State);
			Harness.Frames(2);
			// The last theme ends at a dark crystal, which the editor cannot strike (its game state is not Playing, so
			// entering the crystal throws and its swing meter takes no tap); that end is reached as a strike reaches it.
			if (part < 2)
				Harness.PlayToTheEndFlag();
			else
				GamePlayer.Instance.Player.Character.OnCharacterReachEndFlag();
		}
		Harness.Frames(1);
		Assert.Equal("Mission Accomplished!", Object.FindObjectOfType<MessageBox>().textElement.text);
		Program.Click("MessageOK");
		Assert.IsType<Editing>(editor.CurrentState);
		Assert.Equal(GamePlayerState.Idle, GamePlayer.Instance.State);

		Harness.Frames(1);
		Vector3 editorView = Camera.main.transform.position;
		Program.Click("Play");
		Assert.IsType<Playing>(editor.CurrentState);
		Harness.Frames(2);
		Assert.Equal(GamePlayerState.Exploring, GamePlayer.Instance.State);
		Assert.NotNull(Camera.main.GetComponent<InGameCam>());
		Assert.NotNull(InGameGUIController.Instance);
		Program.Click("Stop");
		Assert.IsType<Editing>(editor.CurrentState);
		Assert.Equal(editorView, Camera.main.transform.position);
		Harness.Frames(1);
		Assert.True(GamePlayer.Instance.Player == null);
		Assert.Null(Camera.main.GetComponent<InGameCam>());
	}

	[Fact]
	public void TheAutomatedCheckTestsEveryThemeOfEveryOpenCellAndReportsTheFailures()
	{
		Harness.Start("AutomatedTest");
		Harness.Frames(1);
		Program.Click("Begin");
		Harness.Frames(3);
		// The first press disables the button, so a second one does nothing.
		Program.Click("Begin");
		Harness.Frames(30);

		Assert.Single(Debug.Logged, line => line.Contains("TEST IS DONE"));
		Assert.True(Harness.Logged("Tested 27 Levels. 0 failed!"));
	}

	[Fact]
	public void TheCheatMenuOfPlayChangesTheProfileAsItsLabelsSayAndNextChapterReloadsTheScene()
	{
		EditorStateMachine editor = StartEditor();
		Program.Click("NextSeed");
		Program.Click("Play");
		Program.Click("DebugMenu");
		Harness.Frames(1);
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		profile.LastPlayedSeason = 1;
		profile.SetChapterCursor(1, 1);

		Program.Click("buttonUnlockLloyd");
		Assert.Contains(Team.GetID(MinifigType.Lloyd), profile.UnlockedNinjaSKUs);
		Assert.Contains(Team.GetID(MinifigType.Lloyd), profile.NinjaTeam);
		Assert.DoesNotContain(Team.GetID(MinifigType.Nya), profile.UnlockedNinjaSKUs);

		int level = profile.Level;
		Program.Click("buttonLevelUpCheat");
		Assert.Equal(level + 1, profile.Level);
		Assert.Equal(PlayerProfile.xpForLevel(level + 1), profile.Studs);

		int chapter = profile.GetChapterCursor(profile.LastPlayedSeason);
		Program.Click("buttonNextChapter");
		Harness.Frames(2);
		Assert.Equal(chapter + 1, profile.GetChapterCursor(profile.LastPlayedSeason));
		Assert.Equal("LevelEditor", Harness.ActiveScene);
		Assert.NotSame(editor, EditorStateMachine.Instance);
	}

	[Fact]
	public void HoldingTheBottomLeftCornerInAPlayedLevelOpensTheCheatMenuOnceAndWinLevelFinishesTheLevel()
	{
		Harness.PlayLevel(1234);
		// Ten seconds at 30 frames a second: twice the hold the menu takes.
		Harness.Tap(new Vector3(20f, 20f, 0f), 300);
		Assert.Single(Object.FindObjectsOfType<CheatMenu>());

		Program.Click("buttonWinLevel");
		Harness.Frames(60);
		Assert.IsType<GameControllerStateLevelCompleted>(GameController.Instance.currentState);
	}

	[Fact]
	public void TheDebugScreensShowWhatTheyCompute()
	{
		Harness.Start("DemoMenu");
		Harness.Frames(1);
		FPSCounter fps = Object.FindObjectOfType<FPSCounter>();
		Assert.False(fps.enabled);
		Assert.Equal("", fps.label.text);

		Program.Click("LevelsDemo");
		Harness.Frames(2);
		Assert.Equal("LevelGenerationOverview", Harness.ActiveScene);
		Assert.Equal(9, Object.FindObjectsOfType<RawImage>().Count(image => image.texture is RenderTexture));
		// The seed typed into its field, then Generate.
		InputField seed = GameObject.Find("Seed").GetComponent<InputField>();
		seed.text = "42";
		seed.onEndEdit.Invoke(seed.text);
		Program.Click("Generate");
		Harness.Frames(10);
		Assert.Equal(42, Object.FindObjectOfType<LevelOverview>().seed);
		Assert.Equal(9, Debug.Logged.Count(line => line.Contains("Creating Level Input")));

		SceneManager.LoadScene("MinifigTest");
		Harness.Frames(2);
		// Enemies in the front row, ninjas three behind, the saved player alone at the back.
		var rows = Object.FindObjectsOfType<MenuCharacter>().GroupBy(figure => figure.transform.position.z).ToDictionary(row => row.Key, row => row.Count());
		Assert.Equal(new[] { -6f, -3f, 0f }, rows.Keys.OrderBy(z => z));
		Assert.Equal(1, rows[-6f]);
		Assert.True(rows[0f] > 1 && rows[-3f] > 1);
	}

	// One N press is one seed on; a right click pressed and released on a tile opens the menu that plays from that tile.
	[Fact]
	public void OneKeyPressBuildsOneSeedAndARightClickOnATileOpensTheMenuThatPlaysFromThere()
	{
		EditorStateMachine editor = StartEditor();
		Harness.Press(KeyCode.N);
		Assert.Equal(1, editor.level.Seed);
		Assert.Equal(1, editor.GetComponent<Editing>().currentSeed);

		LevelNode tile = editor.level.Nodes.Cast<LevelNode>().Where(n => n.Type != LevelNodeType.None)
			.OrderBy(n => Mathf.Abs(n.Row - 10) + Mathf.Abs(n.Col - 18)).First();
		Vector3 point = Camera.main.WorldToScreenPoint(new Vector3(tile.Col, tile.Elevation, tile.Row));
		// The mouse goes there first: a right drag turns the editor camera.
		Input.SimulateMouse(1, false, point);
		Harness.Frames(1);
		Input.SimulateMouse(1, true, point);
		Harness.Frames(1);
		Input.SimulateMouse(1, false, point);
		Harness.Frames(1);
		Button[] items = editor.GetComponent<DynamicContextMenu>().root.GetComponentsInChildren<Button>();
		Assert.Equal(new[] { "PlayFromHere", "Add Object" }, items.Select(b => b.GetComponentInChildren<Text>().text));

		items[0].onClick.Invoke();
		Assert.IsType<Playing>(editor.CurrentState);
		Assert.Equal(new Vector3(tile.Col, tile.Elevation, tile.Row), GamePlayer.Instance.Player.Character.transform.position);
	}
}
