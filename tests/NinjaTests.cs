using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Character creation, the team table, the ninja screen, the garage and the traversal game, as the host runs them.
public class NinjaTests
{
	// A fresh profile with a created ninja, changed by setup, then the scene loaded.
	static PlayerProfile Load(string scene, System.Action<PlayerProfile> setup = null)
	{
		Harness.Load(scene, () =>
		{
			// Static lists that outlive a profile: unlocks of earlier tests.
			PlayerProfile.newlyUnlockedVehicles.Clear();
			PlayerProfile profile = GameController.Instance.PlayerProfile;
			profile.Weapon = WeaponType.Katana;
			profile.ElementalPower = ElementalPower.Fire;
			setup?.Invoke(profile);
		});
		return GameController.Instance.PlayerProfile;
	}

	static void Click(string button)
	{
		Program.Click(button);
		Harness.Frames(1);
	}

	static string Saved()
	{
		return File.ReadAllText(Paths.saveGameFilename);
	}

	static Button Find(string name)
	{
		return Object.FindObjectsOfType<Button>().Single(b => b.name == name);
	}

	[Fact]
	public void CharacterCreationButtonsChangeTheFigureAndAcceptSavesItAndGoesOnWithTheStory()
	{
		PlayerProfile profile = Load(Scenes.CharacterCreation, p => p.SetChapterCursor(1, 1));
		var menuCharacter = Object.FindObjectOfType<MyNinjaGUI>().menuCharacter;
		foreach (string button in new[] { "buttonFaceNext", "buttonHairNext", "buttonHelmetNext", "buttonSuitNext", "buttonColorNext",
			"buttonHairColorNext", "buttonHelmetColorNext", "buttonWeaponNext", "buttonPowerNext" })
			Click(button);
		Weapon weapon = menuCharacter.GetWeapon();
		// CharacterBuilder is internal: its texture cache holds the decal painted for the figure (id 0).
		var decal = ((Dictionary<int, Texture2D>)typeof(MyNinjaGUI).Assembly.GetType("CharacterBuilder").GetField("menuCharacterTextures").GetValue(null))[0];
		Color32 suit = Find("buttonColorNext").image.color;
		Click("buttonAccept");

		Assert.Equal(Scenes.StoryViewer, Harness.ActiveScene);
		Assert.Equal(2, profile.GetChapterCursor(1));
		Assert.Equal(profile.Weapon, weapon.type);
		Assert.Equal(suit, profile.TorsoColor);
		Assert.True(profile.CharacterPowerLocked);
		string saved = Saved();
		Assert.Contains("\"faceTexture\":\"" + profile.FaceTexture + "\"", saved);
		Assert.Contains("\"hairModel\":\"" + profile.HairModel + "\"", saved);
		Assert.StartsWith("face_player_", profile.FaceTexture);
		// The 512x512 decal: transparent red where no part texture lands, the suit colour in swatch 2.
		Assert.Equal(512, decal.width);
		Assert.Equal(new Color32(255, 0, 0, 0), (Color32)decal.GetPixel(0, 511));
		Assert.Equal(suit, (Color32)decal.GetPixel(355 + 2 * 19 + 7, 47 + 7));
	}

	[Fact]
	public void TeamTableGivesEveryNinjaTypeFiveLevelsAndShardsRaiseTheLevelAndUnlockItsId()
	{
		Harness.Start(Scenes.EmptyLoadScene);
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		foreach (MinifigType type in new[] { MinifigType.Kai, MinifigType.Jay, MinifigType.Cole, MinifigType.Zane, MinifigType.Nya, MinifigType.Lloyd })
		{
			for (int level = 0; level < 5; level++)
			{
				int id = Team.GetID(type, level);
				Assert.Equal(type, Team.GetTypeForID(id));
				Assert.Equal(level, Team.team[id].Keys.Single());
			}
			Assert.Equal(-1, Team.GetID(type, 5));
			// The minifig table has a figure for every id: the crew page renders them all.
			Assert.All(CharacterPreviewRenderer.Generate(Team.GetIDsForType(type).ToArray(), 8, 8), Assert.NotNull);
		}
		Assert.Equal(new[] { 0, 10, 25, 45, -1 }, Enumerable.Range(0, 5).Select(Team.ShardsForLevel));
		profile.KaiTokens = 30;
		profile.KaiLevel = Team.LevelForShards(profile.KaiTokens);
		Assert.Equal(2, profile.KaiLevel);
		Assert.Contains(Team.GetID(MinifigType.Kai, 2), profile.UnlockedNinjaSKUs);
		Assert.Equal(new[] { 1, 2, 3, 3, 4, 5 }, new[] { 0, 1, 2, 7, 8, 15 }.Select(l => { profile.Level = l; return profile.NinjaTeamSlotCount; }));
		// At level 15 the fifth slot takes its own ninja.
		int[] ids = new[] { MinifigType.Jay, MinifigType.Cole, MinifigType.Zane, MinifigType.Nya }.Select(type => Team.GetID(type, 0)).ToArray();
		for (int slot = 1; slot <= 4; slot++)
		{
			profile.UnlockNinja(ids[slot - 1]);
			Assert.True(profile.SetNinjaInTeam(ids[slot - 1], slot));
		}
		Assert.Equal(new[] { 0 }.Concat(ids), profile.NinjaTeam);
	}

	[Fact]
	public void NinjaScreenOpensOnTheAskedPageSpendsAndRespecsSkillPointsAndEquipsCrew()
	{
		NinjaScreenController.OpeningPage = NinjaScreenOpeningPage.CruStats;
		PlayerProfile profile = Load(Scenes.NinjaScreen, p =>
		{
			p.Level = 3;
			p.BriefingComplete(PlayerBriefingType.UseSkillPoint);
			p.BriefingComplete(PlayerBriefingType.EquipCruMember);
			p.KaiLevel = 0;
		});
		var screen = Object.FindObjectOfType<NinjaScreenController>();
		Assert.Equal(new[] { false, true, false }, screen.pages.Select(p => p.activeSelf));
		// The smoke of the player's figure has the profile's power (fire).
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name.Contains("WWExplosion Red"));
		// The figure holds the profile's weapon in its hand (the scene's left hand shared its parent with the right, so
		// the clean-up of an old left-hand shuriken destroyed the weapon just built).
		Assert.Equal(WeaponType.Katana, screen.teamCharacters[0].GetWeapon()?.type);
		Assert.Equal(NinjaScreenOpeningPage.Default, NinjaScreenController.OpeningPage);

		Debug.ClearLog();
		Click("CruKai");
		// One click rebuilds the team's figures once.
		Assert.Single(Debug.Logged, line => line.Contains("Build character 0:"));
		Assert.Equal(new[] { 0, Team.GetID(MinifigType.Kai, 0) }, profile.NinjaTeam);
		Assert.True(screen.teamCharacters[1].gameObject.activeSelf);
		Assert.Contains("\"ninjaTeam\":[0,101]", Saved());

		Click("nextPageButton");
		Click("Weapon1");
		Click("acceptButton");
		Assert.Equal(1, profile.WeaponLevel);
		Assert.Equal(2, profile.AvailableSkillPoints);
		Assert.Equal("2", screen.availableSkillPointsText.text);

		Click("changeNinjaButton");
		Click("buttonOK");
		Assert.Equal(0, profile.WeaponLevel);
		Assert.Equal(2, profile.AvailableSkillPoints);
		Assert.Equal(Scenes.CharacterCreation, Harness.ActiveScene);
	}

	[Fact]
	public void NinjaScreenTutorialLeadsToTheSkillsThenToTheCrewAndCompletesBothBriefings()
	{
		PlayerProfile profile = Load(Scenes.NinjaScreen, p => { p.Level = 1; p.UnlockNinja(Team.GetID(MinifigType.Zane, 0)); });
		var screen = Object.FindObjectOfType<NinjaScreenController>();
		Assert.False(screen.changeNinjaButton.gameObject.activeSelf);

		Click("previousPageButton");
		Assert.True(screen.pages[2].activeSelf);
		Click("Spinjitzu1");
		Click("acceptButton");
		Assert.Equal(1, profile.SpinjitzuLevel);
		Assert.True(profile.HasSeenBriefing(PlayerBriefingType.UseSkillPoint));

		Click("previousPageButton");
		Assert.True(screen.pages[1].activeSelf);
		Click("CruZane");
		Assert.True(profile.HasSeenBriefing(PlayerBriefingType.EquipCruMember));
		Assert.True(screen.changeNinjaButton.gameObject.activeSelf);
	}

	[Fact]
	public void GarageUnlocksWithBlueprintsUpgradesWithTokensSelectsAndDrivesToTheTraversalGame()
	{
		// A token won for the next vehicle before it is unlocked.
		PlayerProfile profile = Load(Scenes.Garage, p => { p.UnlockVehicle(0); p.BlueprintCount = 4; p.AddVehicleTokenForID(1); });
		Click("nextVehicleButton");
		Assert.True(Find("unlockVehicleButton").gameObject.activeSelf);
		// A second tap while the blueprints fly unlocks nothing more.
		Click("unlockVehicleButton");
		Click("unlockVehicleButton");
		Harness.Frames(60);
		Assert.Contains(1, profile.UnlockedVehicles);
		Assert.Equal(1, profile.BlueprintCount);

		for (int i = 0; i < 10; i++)
			profile.AddVehicleTokenForID(1);
		Click("previousVehicleButton");
		Click("nextVehicleButton");
		Click("upgradeVehicleButton");
		Assert.Equal(1, profile.VehicleLevels[1]);
		Click("selectVehicleButton");
		Assert.Equal(1, profile.VehicleID);
		Assert.Contains("\"vehicleID\":1", Saved());
		Assert.NotNull(Object.FindObjectOfType<GarageGUI>().vehicleContainer.GetComponentInChildren<Vehicle>());

		// Driving shows the teaser; closing it starts the traversal game.
		Click("driveVehicleButton");
		Click("ButtonOK");
		Harness.Frames(2);
		Assert.Equal(Scenes.Traversal, Harness.ActiveScene);
	}

	// A press at the left of the screen, behind the car.
	static readonly Vector3 BehindTheCar = new Vector3(80, 360, 0);

	[Fact]
	public void TraversalBuildsTheRoadTheCarSteersAndFiresAndTheEndLineLoadsTheLevel()
	{
		Harness.Start(Scenes.Traversal);
		Harness.Frames(20);
		var controller = TraversalController.Instance;
		Assert.NotNull(GameObject.Find("RoadMesh"));
		float lead = controller.car.transform.position.x - controller.carRabbit.transform.position.x;

		// Holding steers the car back toward the finger, off the camera's pace; a short tap fires.
		Harness.Tap(BehindTheCar, 15);
		Assert.True(controller.car.transform.position.x - controller.carRabbit.transform.position.x < lead - 1f);
		Assert.False(Harness.Logged("Player Pew!"));
		Harness.Tap(BehindTheCar);
		Assert.True(Harness.Logged("Player Pew!"));
		Assert.NotNull(Object.FindObjectOfType<TraversalMissile>());
		// Most copters come into view (each leaves Enter only once the camera shows it) before the end line loads the level.
		var copters = Object.FindObjectsOfType<EnemyCopter>();
		Harness.FramesUntil(30 * 50, () => Harness.ActiveScene == Scenes.LevelPlayer);
		Assert.True(copters.Count(c => c.copterState != EnemyCopter.CopterState.Enter) * 2 > copters.Length);
	}

	[Fact]
	public void AnEnemyCopterFiresAtTheDrivingCarAndItsMissileTakesItsDamageOffTheCar()
	{
		Harness.Start(Scenes.Traversal);
		Harness.Frames(20);
		var controller = TraversalController.Instance;
		var player = controller.car.GetComponent<Vehicle>();
		float health = player.health;

		// No input: the copters that come into view fire at the car as it drives past them.
		Harness.FramesUntil(30 * 45, () => player.health < health);
		Assert.Equal(health - controller.missile.GetComponent<TraversalMissile>().damage, player.health);
	}
}
