using System;
using System.IO;
using System.Linq;
using Melbevia.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The story viewer, chapter objectives, the level-completed sequence and game over, as the game joins them.
public class StoryTests
{
	static readonly Vector3 AnyPoint = new Vector3(100f, 100f, 0f);

	// Taps every few frames, as a player clicking through the screens, until the condition holds.
	static void TapUntil(Func<bool> done)
	{
		for (int i = 0; i < 60 && !done(); i++)
		{
			Harness.Frames(8);
			if (!done())
				Harness.Tap(AnyPoint);
		}
		Assert.True(done());
	}

	// A profile at the chapter, then the area map's start level (seed 1004) played: a tap on it and OK in the dialog.
	static void PlayTheStartLevel(int chapter)
	{
		Harness.Load(Scenes.AreaMap, () => StartTests.AtChapter(chapter), 5);
		Harness.Tap(new Vector3(640f, 360f, 0f));
		Program.Click("buttonOK");
		Harness.Frames(60);
		Assert.Equal((Scenes.LevelPlayer, 1004), (Harness.ActiveScene, GameController.Instance.CurrentLevel.Seed));
	}

	// A level of the last part of the first theme collection, as the area map's nodes play them.
	static Level Generate(int seed)
	{
		LevelThemeCollection collection = GameController.Instance.themeDB.themeCollections.values[0];
		return new LevelEngine().GenerateLevel(collection, collection.themes.values[collection.themes.Count - 1],
			GameController.Instance.styleDB.datasets.values[0], seed, ElementalPower.Fire, ElementalPower.None);
	}

	// The one live instance made from a Resources path (backgrounds and overlays are placeholders named by their path).
	static string Shown(string folder)
	{
		return Object.FindObjectsOfType<Transform>().Select(t => t.name).Single(n => n.StartsWith(folder)).Replace("(Clone)", "");
	}

	[Fact]
	public void TheTeaFarmSendsAFreshProfileToChapterOneWhichPlaysLineByLineThenStartsItsObjectiveAndLoadsTheScene()
	{
		Harness.Start(Scenes.TeaFarm);
		Harness.Frames(1);
		Assert.Equal(Scenes.StoryViewer, Harness.ActiveScene);
		Assert.Equal(1, GameController.Instance.PlayerProfile.GetChapterCursor(1));
		Assert.Equal(1, GameController.Instance.ObjectiveController.CurrentObjective.chapter);
		Assert.True(File.Exists(Paths.saveGameFilename));
		var viewer = Object.FindObjectOfType<StoryViewer>();
		var lines = new[] { (1060, "TeaFarm", "None"), (1062, "TeaFarm", "None"), (1002, "Forest", "HoloPlayer") };
		for (int i = 0; i < lines.Length; i++)
		{
			Harness.Frames(20);
			Assert.Equal(Scenes.StoryViewer, Harness.ActiveScene);
			Assert.Equal(Localization.Instance.Get("STORY_S1C1P" + (i + 1)), viewer.speechBubble.textBubble.text.Trim());
			Assert.Equal(lines[i].Item1, viewer.character.ninjaID);
			Assert.Equal("Story/Backgrounds/" + lines[i].Item2, Shown("Story/Backgrounds/"));
			if (lines[i].Item3 != "None")
				Assert.Equal("Story/Overlays/" + lines[i].Item3, Shown("Story/Overlays/"));
			Debug.ClearLog();
			Harness.Tap(AnyPoint);
		}

		Harness.Frames(1);
		Assert.True(Harness.Logged("Season: 1, Chapter: 1, AreaMap: S1A1"));
		Assert.Equal(Scenes.CharacterCreation, Harness.ActiveScene);
	}

	[Fact]
	public void ObjectiveLinesSetTheMapAndTheLevelGoalsCountPickupsAndLevelEndsAndFireTheirEvents()
	{
		Harness.Start(Scenes.EmptyLoadScene);
		GameController gc = GameController.Instance;
		PlayerProfile profile = gc.PlayerProfile;
		profile.SetChapterCursor(1, 2);
		gc.ObjectiveController.InitiateObjective(1, 2);
		Assert.Same(gc.areaMapDB.areaMaps["S1A1"], gc.areaMapMetaLayer);
		gc.OnEndLevel(Generate(1003));
		Assert.False(gc.ObjectiveController.IsCurrentObjectiveCompleted());
		gc.OnEndLevel(Generate(1004));
		Assert.True(profile.ShowSpinjitzuUnlock);

		// The tea farm moves the finished chapter on and shows the next story.
		SceneManager.LoadScene(Scenes.TeaFarm);
		Harness.Frames(2);
		Assert.Equal((Scenes.StoryViewer, 3), (Harness.ActiveScene, profile.GetChapterCursor(1)));

		// Chapter 3: rescue Cole on level 1001 (a goal of that level) and gather three summon stones on any level.
		Level level = Generate(1001);
		gc.CurrentLevel = level;
		var goals = gc.gameObject.AddComponent<LevelCompletionManager>();
		Harness.Frames(1);
		gc.OnReachFlag(level);
		Assert.False(goals.HasCompleted());
		goals.ReportRescueFriend(Team.GetID(MinifigType.Cole, 0));
		Assert.True(goals.HasCompleted());
		Assert.Contains(Team.GetID(MinifigType.Cole, 0), profile.UnlockedNinjaSKUs);

		var stone = new GameObject("SummonStone").AddComponent<SummonStone>();
		for (int i = 0; i < 3; i++)
			stone.OnPickupTrigger(level, stone);
		Assert.True(profile.ShowWorldMapInTopBar);
		Assert.False(gc.ObjectiveController.IsCurrentObjectiveCompleted());
		gc.OnEndLevel(level);
		Assert.True(gc.ObjectiveController.IsCurrentObjectiveCompleted());
		Assert.True(profile.ShowGarageInTopBar);
		Assert.Contains(Team.GetID(MinifigType.Nya, 0), profile.UnlockedNinjaSKUs);
	}

	// After chapter 3 each chapter's story leads to its goal on the area map: a level to finish, or in chapter 5 the node
	// locked until chapter 7 (row 0, column 2: seed 1006) to find. Once found it stays locked, a tap on it opening
	// nothing, until chapter 7, whose story opens the world map.
	[Fact]
	public void ChaptersFourToSevenLeadThroughTheLockedNodeToTheWorldMap()
	{
		Harness.Start(Scenes.EmptyLoadScene);
		GameController gc = GameController.Instance;
		PlayerProfile profile = gc.PlayerProfile;
		Vector3 lockedNode = new Vector3(1068f, 120f, 0f);
		StartTests.AtChapter(4);
		gc.OnEndLevel(Generate(1007));

		SceneManager.LoadScene(Scenes.TeaFarm);
		Harness.Frames(2);
		Assert.Equal((Scenes.StoryViewer, 5), (Harness.ActiveScene, profile.GetChapterCursor(1)));
		TapUntil(() => Harness.ActiveScene == Scenes.AreaMap);
		Harness.Frames(5);
		Harness.Tap(lockedNode);
		Harness.Frames(2);
		Assert.True(profile.IsLevelDiscovered(1006));
		Assert.Equal((Scenes.StoryViewer, 6), (Harness.ActiveScene, profile.GetChapterCursor(1)));

		TapUntil(() => Harness.ActiveScene == Scenes.AreaMap);
		Harness.Frames(5);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Locked(Clone)");
		Harness.Tap(lockedNode);
		Harness.Frames(2);
		Assert.Null(Object.FindObjectOfType<ConfirmPlayGUI>());

		gc.OnEndLevel(Generate(1003));
		SceneManager.LoadScene(Scenes.TeaFarm);
		Harness.Frames(2);
		Assert.Equal(7, profile.GetChapterCursor(1));
		TapUntil(() => Harness.ActiveScene == Scenes.WorldMap);
	}

	[Fact]
	public void AFinishedLevelCountsItsTalliesShowsTheStarsTransfersTheXPUnlocksTheNeighboursAndReturnsToTheMap()
	{
		PlayTheStartLevel(3);
		MissionStats stats = GameController.Instance.MissionStats;
		// Each part: the nearest wooden chest opened, then the end flag reached; the last part ends the level.
		for (int part = 0; part < 3; part++)
		{
			Character player = GamePlayer.Instance.Player.Character;
			Chest chest = Object.FindObjectsOfType<Chest>().Where(c => c.chestType == ChestType.Wood)
				.OrderBy(c => player.PathFinding.GetPathIgnoreDoors(player.CurrentPositionNode, c.levelNode, player)?.Length ?? int.MaxValue).First();
			Harness.PlayTo(chest.levelNode, () => chest.IsInteractable);
			Harness.HoldUntilInWindow(chest, chest.GetComponentInChildren<PressAndHoldBar>());
			Harness.PlayToTheEndFlag();
			Harness.FramesUntil(150, () => GamePlayer.Instance != null && GamePlayer.Instance.Player != null && GamePlayer.Instance.Level.LevelTheme.index > part
				|| GameController.Instance.currentState is GameControllerStateLevelCompleted);
		}
		Assert.IsType<GameControllerStateLevelCompleted>(GameController.Instance.currentState);
		Assert.Equal(3, stats.NumChestsWoodCollected);
		Assert.NotNull(Object.FindObjectOfType<MissionStarGUI>());

		TapUntil(() => Object.FindObjectOfType<MissionAccomplishedGUI>() is MissionAccomplishedGUI p && p.buttonOK.gameObject.activeSelf);
		var panel = Object.FindObjectOfType<MissionAccomplishedGUI>();
		int crystals = stats.NumCrystalsToCollect + stats.NumCrystalsEarthToCollect + stats.NumCrystalsFireToCollect + stats.NumCrystalsIceToCollect
			+ stats.NumCrystalsElectricityToCollect + stats.NumCrystalsEnergyToCollect + stats.NumCrystalsWaterToCollect;
		Assert.Equal(stats.NumChestsToCollect + crystals, Object.FindObjectsOfType<CompletionObjectContainerGUI>().Length);
		bool objects = stats.NumChestsToCollect + crystals <= 3;
		Assert.Equal((true, objects, true), (panel.star1.imageStar.enabled, panel.star2.imageStar.enabled, panel.star3.imageStar.enabled));
		int studs = Object.FindObjectOfType<StudsCounter>().StudsCollected;
		Assert.Equal(stats.NumStudsCollected + (objects ? 150 : 100), studs);

		TapUntil(() => Harness.ActiveScene == Scenes.AreaMap);
		Assert.Single(Debug.Logged, line => line.Contains("Analytics: LevelResult"));
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		Assert.Equal((studs, PlayerProfile.LevelForXP(studs), 1), (profile.Studs, profile.Level, profile.TotalLevelsPlayed));
		Assert.True(profile.LevelUnlocked[1004].starCompletion && profile.LevelUnlocked[1004].starNinjas);
		Assert.All(new[] { 1001, 1003, 1005, 1007 }, seed => Assert.True(profile.LevelUnlocked.ContainsKey(seed)));
		Assert.Contains("\"studs\":" + studs, File.ReadAllText(Paths.saveGameFilename));
	}

	// The XP screen at the end of the levels table: the last level-up happens and the transfer still ends.
	[Fact]
	public void XPPastTheLastLevelUpOfTheTableStillFinishesTheTransfer()
	{
		Harness.Start(Scenes.EmptyLoadScene);
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		int top = PlayerProfile.LevelForXP(int.MaxValue - 1);
		profile.Level = top - 1;
		profile.Studs = PlayerProfile.xpForLevel(top) - 30;
		GameController.Instance.CurrentLevel = Generate(1004);
		Object.Instantiate(Resources.Load("Prefabs/GUI/InGameGUI"));
		Harness.Frames(1);
		Object.FindObjectOfType<StudsCounter>().SetAmount(60);
		bool done = false;
		((GameObject)Object.Instantiate(Resources.Load("Prefabs/GUI/MissionXPGUI"))).GetComponentInChildren<MissionXPGUI>().OnDoneTransferToXP += () => done = true;
		Harness.Frames(150);

		Assert.True(done);
		Assert.Equal((top, PlayerProfile.xpForLevel(top) + 30), (profile.Level, profile.Studs));
		Assert.Equal(top, PlayerProfile.LevelForXP(profile.Studs + 100000));
	}
}
