/*
 * Drives the SDK wrapper components through the harness, checking their effects through logged
 * lines, the active scene and UI state. Some tests start a bare scene and build the components by
 * hand; others reach the tea farm through StartTests.StartTeaFarmAtChapter, so that scene's own
 * WuCru panel and callback handler are used. SDK answers are fed in directly by calling the
 * handler's ...Implementation methods with canned dummy data. The mission tests then follow the
 * one MissionController across loads of the level and tea farm scenes.
 */
using System.Linq;
using System.Text;
using LEGO.CoreSDK;
using Melbevia.LegoSdk.Core;
using Melbevia.LegoSdk.Id;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The LEGO SDK wrappers on the stand-ins: boot gate, legal scene, LEGO ID answers, WuCru missions.
public class SdkTests
{
	[Fact]
	public void KillSwitchKeepsTheBootSceneWithItsWarning()
	{
		Harness.Start(Program.BootScene);
		LEGOSDK.ApplicationConfigurationService.Report(new ApplicationConfiguration { KillSwitch = true });
		// Ten frames give the boot scene time to act on the reported kill switch before the
		// checks.
		Harness.Frames(10);
		LEGOSDK.ApplicationConfigurationService.Report(new ApplicationConfiguration());

		Assert.Equal(Program.BootScene, Harness.ActiveScene);
		Assert.True(Harness.Logged("Kill switch is on, change to main scene aborted"));
	}

	[Fact]
	public void TheSettingsLegalButtonShowsThePoliciesAndReturnsToTheTeaFarm()
	{
		StartTests.StartTeaFarmAtChapter(7);
		Program.Click("buttonQuit");
		Harness.Frames(1);
		Program.Click("legelButton");
		Harness.Frames(2);
		Assert.Equal("LegoSdkLegalPolicy", Harness.ActiveScene);
		Assert.NotNull(Object.FindObjectOfType<LEGO.CoreSDK.Legal.Unity.PolicyBehaviour>());

		// Three more frames pass with no input, and the policy scene has returned to the tea farm
		// on its own.
		Harness.Frames(3);
		Assert.Equal(Scenes.TeaFarm, Harness.ActiveScene);
		Assert.True(Harness.Logged("All policies popup closed"));
	}

	[Fact]
	public void SignInAnswersReachTheTestScreensEvents()
	{
		Harness.Start(Scenes.EmptyLoadScene);
		var go = new GameObject("LegoIdSdk");
		// The object is built inactive, so both components and the wiring from Placeholders.Wire
		// are in place before activation runs their startup.
		go.SetActive(false);
		var wrapper = go.AddComponent<LegoIdSdkWrapper>();
		var popup = go.AddComponent<LegoIdSdkTestPopup>();
		Placeholders.Wire(go);
		go.SetActive(true);
		Harness.Frames(1);
		// Sends the setup again, whatever an earlier test left in the static SDK.
		LegoIdSdk.Instance.CurrentLanguage = "en-us";
		// Each call below ends in a fail or cancel answer; the expected log pairs each answer with
		// the Handle line its event produces.
		wrapper.Login();
		wrapper.Logout();
		popup.Register();
		popup.GetRequest();
		wrapper.GetCookies();

		Assert.True(LegoIdSdk.Instance.Initialized);
		foreach (string line in new[] { "Endpoints setup successful", "Handle SetupEvent SUCCESS", "Login failed", "Handle LoginEvent FAIL",
			"Handle Login FAIL", "Logout cancelled", "Handle Logout CANCEL", "Register cancelled", "Handle RegisterEvent CANCEL",
			"GET request failed", "Handle GET request FAIL", "Get cookies failed", "Handle GetCookiesEvent FAIL", "Handle Cookie FAIL" })
			Assert.True(Harness.Logged(line), line);
		// Every Text under the object must begin with the last answer, the failed GetCookies.
		Assert.All(go.GetComponentsInChildren<Text>(), t => Assert.StartsWith("Get cookies failed", t.text));
	}

	[Fact]
	public void FailedSetupIsSentAgainOnTheNextUse()
	{
		Harness.Start(Scenes.EmptyLoadScene);
		var handler = new GameObject("LegoIdSdk").AddComponent<LegoIdSdkCallbackHandler>();
		// One reported setup failure must log the failure and also lead to a new setup that
		// succeeds, leaving the SDK initialized.
		handler.LEGOIDSetupEndpointFailedImplementation("offline");

		Assert.True(LegoIdSdk.Instance.Initialized);
		Assert.True(Harness.Logged("Endpoints setup failed") && Harness.Logged("Endpoints setup successful"));
	}

	// The WuCru panel of the tea farm (a profile past the story's start).
	static WuCruGUI StartWuCru()
	{
		// Chapter 7 gives a tea farm with its WuCru panel; FindObjectOfType returns null if the
		// scene has none.
		StartTests.StartTeaFarmAtChapter(7);
		return Object.FindObjectOfType<WuCruGUI>();
	}

	[Fact]
	public void WuCruShowsTheSignInButtonWhenNobodyIsSignedIn()
	{
		WuCruGUI wuCru = StartWuCru();
		Assert.True(wuCru.wuCruButton.gameObject.activeSelf);
		Assert.Null(LegoIdSdk.Instance.User);

		// With no user signed in, the button starts a sign-in, which is answered with a failure.
		Program.Click("wuCruButton");
		Assert.True(Harness.Logged("Login failed"));
	}

	[Fact]
	public void MissionFromAReplyIsShownCountedAndSynced()
	{
		WuCruGUI wuCru = StartWuCru();
		var handler = wuCru.GetComponent<LegoIdSdkCallbackHandler>();
		// A login answer hides the sign-in button and starts a GET for missions, which fails, so
		// the GET reply is fed in by hand next.
		handler.LEGOIDLogInUpdateImplementation(LegoIdSdkDummyData.LOGIN_RESPONSE);
		Assert.False(wuCru.wuCruButton.gameObject.activeSelf);
		Assert.True(Harness.Logged("GET request failed"));

		handler.LEGOIDGetRequestUpdateImplementation(Encoding.UTF8.GetBytes(LegoIdSdkDummyData.GET_REQUEST_RESPONSE));
		MissionController missions = GameController.Instance.MissionController;
		Assert.Equal(Mission.mission1ID, missions.CurrentMission.MissionID);
		Assert.NotNull(Object.FindObjectOfType<MissionPopupGUI>());

		// The in-game GUI of a level played next tracks it.
		GameController.Instance.seed = 1004;
		UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.LevelPlayer);
		Harness.Frames(3);
		Transform tracker = Object.FindObjectOfType<MissionGUI>().transform;
		// The chests sit on an inactive object and serve only as interaction targets; wood keeps
		// the chestType a new Chest has.
		var chests = new GameObject("Chests");
		chests.SetActive(false);
		var metal = chests.AddComponent<Chest>();
		metal.chestType = ChestType.Metal;
		var wood = chests.AddComponent<Chest>();
		// The wooden chest does not count, so two metal chests give 2/3 and the third shows the
		// checkmark.
		missions.OnInteractableInteract(null, wood);
		for (int i = 0; i < 2; i++)
			missions.OnInteractableInteract(null, metal);
		Assert.Equal("2/3", tracker.transform.Find("textCounter").GetComponent<Text>().text);
		missions.OnInteractableInteract(null, metal);
		Assert.True(tracker.transform.Find("imageCheckmark").gameObject.activeSelf);

		// Back at the tea farm it is sent as completed.
		UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.TeaFarm);
		Harness.Frames(2);
		// The completion is posted, and the post is answered with a failure, yet the current
		// mission is still cleared.
		missions.SyncMissionCompleted(Mission.mission1ID, false);
		Assert.True(Harness.Logged("POST request failed"));
		Assert.Null(missions.CurrentMission);
	}

	[Fact]
	public void CompletedMissionsInTheReplyAreSyncedAndTheNextOneCounts()
	{
		WuCruGUI wuCru = StartWuCru();
		// Mission 1 is already complete in the profile, so the reply's mission 1 is synced by a
		// POST and mission 2 becomes current.
		GameController.Instance.PlayerProfile.CompleteMission(Mission.mission1ID);
		wuCru.GetComponent<LegoIdSdkCallbackHandler>().LEGOIDGetRequestUpdateImplementation(Encoding.UTF8.GetBytes(LegoIdSdkDummyData.GET_REQUEST_RESPONSE));
		MissionController missions = GameController.Instance.MissionController;
		Assert.True(Harness.Logged("POST request failed"));
		Assert.Equal(Mission.mission2ID, missions.CurrentMission.MissionID);

		// Only one of these two deaths counts toward mission 2, as the count of 1 shows.
		missions.OnCharacterDead(null, null, DamageType.Explosion);
		missions.OnCharacterDead(null, null, DamageType.SneakAttack);
		Assert.Equal(1, missions.CurrentMission.CompletionCount);
	}
}
