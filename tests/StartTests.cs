/*
 * Runs the game's start and menu scenes through the harness. Tests load a scene, click buttons by
 * their object names and advance frames. They then check the active scene, the log, the audio mute
 * flags, the current language and the save file. StartTeaFarmAtChapter and AtChapter set up the
 * profile as the callback that Harness.Load runs for the scene, and SdkTests reuses them.
 * Process-wide values that a test changes, such as the system language or the selected language,
 * are set back in finally blocks.
 */
using System;
using System.IO;
using Melbevia.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The start and the menus: title, tea farm, settings, language, profile, world map and area map, as the host runs them.
public class StartTests
{
	// A profile past the tutorial (crew briefing seen, garage shown) at the given chapter, then the tea farm loaded.
	internal static void StartTeaFarmAtChapter(int chapter)
	{
		Harness.Load(Scenes.TeaFarm, () =>
		{
			AtChapter(chapter);
			GameController.Instance.PlayerProfile.BriefingComplete(PlayerBriefingType.EquipCruMember);
			GameController.Instance.PlayerProfile.ShowGarageInTopBar = true;
		});
	}

	// The profile as the chapters before left it: the chapter and its objective are current.
	internal static void AtChapter(int chapter)
	{
		// The cursor and the objective both use 1 and the chapter, so they agree; for chapter 3
		// that is the OBJECTIVE_S1_C3 text the reminder test expects.
		GameController.Instance.PlayerProfile.SetChapterCursor(1, chapter);
		GameController.Instance.ObjectiveController.InitiateObjective(1, chapter);
	}

	[Fact]
	public void TitleAppliesTheSavedMuteFlagsPicksTheSystemLanguageAndATapLoadsTheTeaFarm()
	{
		Harness.Start(Program.BootScene);
		// The save file holds only the music flag, so sound effects stay on and no language is
		// stored, which leaves the choice to the system language.
		File.WriteAllText(Paths.saveGameFilename, "{\"musicDisabled\":true}\n\n");
		Application.systemLanguage = SystemLanguage.German;
		try
		{
			Harness.Frames(5);
		}
		finally
		{
			// Restored in finally, so a throwing frame does not leave German set for later tests.
			Application.systemLanguage = SystemLanguage.English;
		}

		Assert.Equal(Scenes.Splash, Harness.ActiveScene);
		Assert.True(Harness.Logged("LEGO SDK initialized, switch to scene 'Splash'"));
		Assert.True(GameAudioManager.Instance.MusicMuted);
		Assert.False(GameAudioManager.Instance.FxMuted);
		Assert.Equal("de-DE", Localization.Instance.CurrentLanguage);
		// The language picked from the system is written back into the save file.
		Assert.Contains("\"language\":\"de-DE\"", File.ReadAllText(Paths.saveGameFilename));

		// A tap on the splash starts loading the tea farm, which shows in the log after one frame.
		Harness.Tap(new Vector3(10f, 10f, 0f));
		Harness.Frames(1);
		Assert.True(Harness.Logged("LoadScene sceneName=TeaFarm"));
	}

	[Fact]
	public void TeaFarmSendsAPlayedChapterToTheAreaMap()
	{
		// At chapter 2 the tea farm does not stay active; the load ends on the area map.
		Harness.Load(Scenes.TeaFarm, () => AtChapter(2));

		Assert.Equal(Scenes.AreaMap, Harness.ActiveScene);
	}

	[Fact]
	public void TeaFarmButtonsLeadToTheNinjaScreenTheGarageAndTheWorldMap()
	{
		foreach (var (button, scene) in new[] { ("buttonMyNinja", Scenes.NinjaScreen), ("buttonGarage", Scenes.Garage), ("buttonMap", Scenes.WorldMap) })
		{
			StartTeaFarmAtChapter(7);
			Assert.Equal(Scenes.TeaFarm, Harness.ActiveScene);
			Program.Click(button);
			Harness.Frames(1);
			Assert.Equal(scene, Harness.ActiveScene);
		}
	}

	[Fact]
	public void TheTeaFarmsMasterWuRemindsOfTheCurrentObjectiveWithItsProgress()
	{
		Harness.Load(Scenes.TeaFarm, () => AtChapter(3));

		MasterWuReminderGUI reminder = Object.FindObjectOfType<MasterWuReminderGUI>();
		Assert.True(reminder.imageSpeechBubble.enabled);
		// The reminder shows the objective text followed by its progress in parentheses, here 0 of
		// 3.
		Assert.Equal(Localization.Instance.Get("OBJECTIVE_S1_C3") + " (0/3)", reminder.text.text);
	}

	// A language that the text table lacks: the tea farm's texts fall back to the default language.
	[Fact]
	public void ALanguageTheTextTableLacksShowsTheDefaultLanguagesText()
	{
		try
		{
			Harness.Load(Scenes.TeaFarm, () => { AtChapter(3); Localization.Instance.SelectLanguage("pt-BR"); });
			// GetAll returns the text in every language. The expected text is the default
			// language's entry in upper case, followed by the progress.
			string english = Localization.Instance.GetAll("OBJECTIVE_S1_C3")[Localization.Instance.DefaultLanguageIndex].ToUpper();
			Assert.Equal(english + " (0/3)", Object.FindObjectOfType<MasterWuReminderGUI>().text.text);
		}
		finally
		{
			Localization.Instance.SelectLanguage("en-US");
		}
	}

	// The top bar's home button of the area map (chapters up to 6) and of the world map (from chapter 7).
	[Fact]
	public void TheMapsTopBarHomeButtonLeadsBackToTheTeaFarm()
	{
		foreach (var (chapter, map) in new[] { (3, Scenes.AreaMap), (7, Scenes.WorldMap) })
		{
			StartTeaFarmAtChapter(chapter);
			// The log is cleared first, so the next check sees only this click's lines, which must
			// hold exactly one map-loading message.
			Debug.ClearLog();
			Program.Click("buttonWorldMap");
			Harness.Frames(1);
			Assert.Equal(map, Harness.ActiveScene);
			Assert.Single(Debug.Logged, line => line.Contains("Loading WorldMap") || line.Contains("Loading AreadMap"));
			Program.Click("buttonHomeBase");
			Harness.Frames(1);
			Assert.Equal(Scenes.TeaFarm, Harness.ActiveScene);
		}
	}

	[Fact]
	public void SettingsTogglesReachTheAudioAndTheProfileAndTheCreditsEndAtTheSplash()
	{
		StartTeaFarmAtChapter(7);
		Program.Click("buttonQuit");
		Harness.Frames(1);
		var settings = Object.FindObjectOfType<SettingsGUI>();
		Assert.NotNull(settings);

		settings.transform.Find("musicToggle").GetComponent<Toggle>().isOn = false;
		settings.transform.Find("soundFXToggle").GetComponent<Toggle>().isOn = false;
		// Dropdown index 2 is German, as the following check on the current language shows.
		settings.transform.Find("_languageDropdown").GetComponent<Dropdown>().value = 2;
		// The toggles and the dropdown act at once, and the save file already holds all three
		// values with no save call.
		Assert.True(GameAudioManager.Instance.MusicMuted && GameAudioManager.Instance.FxMuted);
		Assert.Equal("de-DE", Localization.Instance.CurrentLanguage);
		string saved = File.ReadAllText(Paths.saveGameFilename);
		Assert.Contains("\"musicDisabled\":true", saved);
		Assert.Contains("\"soundFXDisabled\":true", saved);
		Assert.Contains("\"language\":\"de-DE\"", saved);

		Program.Click("_creditsButton");
		Harness.Frames(1);
		Assert.Equal(Scenes.Credits, Harness.ActiveScene);
		Harness.Frames(1);
		// One frame into the credits, their music event is active.
		Assert.True(Fabric.EventManager.Instance.IsEventActive("music/area/map", null));
		// After 30 * 61 more frames the credits have ended and the splash is active.
		Harness.Frames(30 * 61);
		Assert.Equal(Scenes.Splash, Harness.ActiveScene);
		// The credits asked whether their music plays (by its component's name) and stopped it.
		Assert.False(Fabric.EventManager.Instance.IsEventActive("music/area/map", null));
	}

	[Fact]
	public void PickingAFlagSelectsSavesAndShowsTheLanguage()
	{
		Harness.Start(Scenes.LanguageSelection);
		Harness.Frames(1);
		Program.Click("FlagFR");

		Assert.Equal("fr-FR", Localization.Instance.CurrentLanguage);
		Assert.Equal("fr-FR", GameController.Instance.PlayerProfile.Language);
		Assert.Contains("\"language\":\"fr-FR\"", File.ReadAllText(Paths.saveGameFilename));
		// The title shows the chosen code in brackets and upper case; one more frame moves on to
		// the tea farm.
		Assert.Equal("CHOOSE YOUR LANGUAGE [FR-FR]", GameObject.Find("Title").GetComponent<Text>().text);
		Harness.Frames(1);
		Assert.Equal(Scenes.TeaFarm, Harness.ActiveScene);
	}

	[Fact]
	public void ProfileIsSavedLoadedByTheNextStartAndReset()
	{
		Harness.Start(Scenes.EmptyLoadScene);
		// The current folder is noted and set again after the second start, before the profile is
		// read from it.
		string folder = Environment.CurrentDirectory;
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		profile.Level = 3;
		profile.Studs = 450;
		profile.Language = "it-IT";
		profile.SetChapterCursor(1, 4);
		profile.Save();
		Assert.True(File.Exists(Paths.saveGameFilename));

		Harness.Start(Scenes.EmptyLoadScene);
		Environment.CurrentDirectory = folder;
		profile = GameController.Instance.PlayerProfile;
		// Level, studs, language and chapter cursor all survive the save and the next start.
		Assert.Equal((3, 450, "it-IT", 4), (profile.Level, profile.Studs, profile.Language, profile.GetChapterCursor(1)));

		PlayerProfile.Reset();
		Assert.False(File.Exists(Paths.saveGameFilename));
	}

	[Fact]
	public void WorldMapHasAButtonPerUnlockedAreaAndConfirmingLoadsTheAreaMap()
	{
		Harness.Start(Scenes.WorldMap);
		Harness.Frames(1);
		var buttons = Object.FindObjectsOfType<WorldMapButtonAreaMap>();
		// Exactly one area button exists at this point.
		Assert.Single(buttons);

		buttons[0].buttonAreaMap.onClick.Invoke();
		var confirm = Object.FindObjectOfType<WorldMapConfirmGUI>();
		// The dialog shows levels played out of the total, 0 of 9 here, followed by the localized
		// label.
		Assert.Equal("0/9 " + Localization.Instance.Get("LABEL_PLAYED"), confirm.textLevelsPlayed.text);
		Program.Click("buttonOK");
		Harness.Frames(1);
		Assert.Equal(Scenes.AreaMap, Harness.ActiveScene);
	}

	[Fact]
	public void AreaMapUnlocksTheStartNodeAndATapOnItOpensTheConfirmDialog()
	{
		Harness.Load(Scenes.AreaMap, () => AtChapter(2), 5);
		AreaMapMetaLayer area = GameController.Instance.areaMapMetaLayer;
		Assert.True(area.IsUnlocked(1004));
		var fog = (Texture2D)Object.FindObjectOfType<AreaMap>().fowImage.texture;
		// The fog texture is clear (alpha 0) at pixel (1,1) and at alpha 0.6 at (0,0), compared to
		// three decimals.
		Assert.Equal(0f, fog.GetPixel(1, 1).a);
		Assert.Equal(0.6f, fog.GetPixel(0, 0).a, 3);
		Assert.Single(Array.FindAll(Object.FindObjectsOfType<Image>(), i => i.name == "Unlocked(Clone)"));

		// The tap opens the confirm dialog and records the start node's seed, 1004, as the one to
		// play.
		Harness.Tap(new Vector3(640f, 360f, 0f));
		var confirm = Object.FindObjectOfType<ConfirmPlayGUI>();
		Assert.NotNull(confirm);
		Assert.Equal(1004, GameController.Instance.GetComponent<GameControllerStateAreaMap>().AreaMapSeedToPlay);
		// The dialog's first star image has alpha 0.7.
		Assert.Equal(0.7f, confirm.imageStar1.color.a, 3);
	}
}
