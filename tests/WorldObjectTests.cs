using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The world objects of a level played through the LevelPlayer scene, the in-game GUI and the camera.
public class WorldObjectTests
{
	static Character Player { get { return GamePlayer.Instance.Player.Character; } }

	// A level from the seed, played as the area map starts it: the player's ninja has a power and chapter 2's objective
	// is current. The guards are sent away unless a test needs them.
	static Level Play(int seed, Action<PlayerProfile> setup = null)
	{
		Harness.PlayLevel(seed, () =>
		{
			GameController.Instance.PlayerProfile.ElementalPower = ElementalPower.Fire;
			GameController.Instance.PlayerProfile.SetChapterCursor(1, 2);
			GameController.Instance.ObjectiveController.InitiateObjective(1, 2);
			if (setup != null)
				setup(GameController.Instance.PlayerProfile);
		});
		Level level = GameController.Instance.CurrentLevel;
		foreach (AIAgent agent in level.Agents)
			agent.gameObject.SetActive(false);
		return level;
	}

	// A free tile next to the node, on its level and with no wall between.
	static LevelNode Beside(LevelNode n)
	{
		Level level = GameController.Instance.CurrentLevel;
		for (LevelDirection d = LevelDirection.North; d <= LevelDirection.West; d++)
		{
			LevelNode b = n.GetNeighbour(level.Nodes, d);
			if (b != null && n.GetNodeEdgeValue(d) == LevelNodeEdgeValue.Empty && b.Type != LevelNodeType.None && b.Elevation == n.Elevation && b.ObjectTypes.Count == 0)
				return b;
		}
		return null;
	}

	static void Stand(LevelNode n, int frames = 2)
	{
		Player.ForceMove(n.Row, n.Col);
		Harness.Frames(frames);
	}

	[Fact]
	public void ALevelStandsItsObjectsOnTheirNodesUnderTheGameGUI()
	{
		Level level = Play(24);
		Harness.Frames(30);

		var placed = level.Nodes.Cast<LevelNode>().SelectMany(n => n.Objects.Select(o => (n, o))).ToList();
		foreach ((LevelNode node, GameObject obj) in placed)
		{
			var parts = obj.GetComponentsInChildren<InteractableObject>().Select(i => i.levelNode).Concat(obj.GetComponentsInChildren<Collectible>().Select(c => c.levelNode));
			Assert.All(parts, p => Assert.Same(node, p));
		}
		foreach ((LevelNodeObjectType type, ChestType chest) in new[] { (LevelNodeObjectType.WoodChest, ChestType.Wood), (LevelNodeObjectType.MetalChest, ChestType.Metal), (LevelNodeObjectType.GoldChest, ChestType.Gold) })
			Assert.Equal(level.ChunkDB.GetNumObjectsOfType(type), Object.FindObjectsOfType<Chest>().Count(c => c.chestType == chest && c.levelNode.ObjectTypes.Contains(type)));
		foreach (LevelNodeObjectType type in new[] { LevelNodeObjectType.Bush, LevelNodeObjectType.Key, LevelNodeObjectType.DoorTrigger, LevelNodeObjectType.CrystalShard, LevelNodeObjectType.EndFlag, LevelNodeObjectType.Studs })
			Assert.Equal(level.ChunkDB.GetNumObjectsOfType(type), placed.Count(p => p.n.ObjectTypes.Contains(type)
				&& (p.o.GetComponentInChildren<InteractableObject>() != null || p.o.GetComponentInChildren<Collectible>() != null)));
		Assert.Equal(level.ChunkDB.GetNumObjectsOfType(LevelNodeObjectType.LampPost), placed.Count(p => p.o.GetComponentInChildren<LightSource>() != null));
		var doors = Object.FindObjectsOfType<Door>().Select(d => d.doorType).OrderBy(t => t);
		Assert.Equal(new[] { Door.DoorType.KeyDoor, Door.DoorType.TriggeredDoor, Door.DoorType.ElementalDoor }, doors);

		// At profile level 0 the HUD leaves out the spinjitzu button, and the mission panel while no mission runs.
		InGameGUIController gui = InGameGUIController.Instance;
		Assert.Equal(new[] { true, true, true, false, true, true, true, false },
			new[] { gui.ninjaTeamRoot, gui.healthBarRoot, gui.ninjaActionsRoot, gui.spinjitzuRoot, gui.levelProgressRoot, gui.studsCounterRoot, gui.navigationRoot, gui.missionRoot }.Select(r => r.activeSelf));
		gui.ShowGUIElement(InGameGUIElement.SpinjitzuButton, true);
		Assert.False(gui.spinjitzuRoot.activeSelf);
		Assert.DoesNotContain(Debug.Logged, l => l.StartsWith("[Error]"));
	}

	// An enter counts only when the player stands on the object's elevation, so the player's box first meets an
	// interactable's zone on its own tile (a door's: on either tile beside it), never on a tile below or above it.
	[Fact]
	public void ThePlayerMeetsAnInteractablesZoneOnlyOnItsOwnTile()
	{
		Level level = Play(24);
		Vector3 reach = Player.GetComponent<BoxCollider>().bounds.extents;
		InteractableObject[] objects = Object.FindObjectsOfType<InteractableObject>().Where(o => !(o is Ladder)).ToArray();
		Assert.Contains(objects, o => o is Door);
		foreach (InteractableObject o in objects)
		{
			Bounds zone = o.GetComponent<Collider>().bounds;
			// The tile across a door's edge; an object standing on its tile mirrors onto that tile.
			LevelNode across = LevelHelper.Vector3ToNode(2 * o.transform.position - LevelHelper.NodeToVector3(o.levelNode), level.Nodes);
			foreach (float x in new[] { zone.min.x - reach.x, zone.max.x + reach.x })
				foreach (float z in new[] { zone.min.z - reach.z, zone.max.z + reach.z })
					Assert.Contains(LevelHelper.Vector3ToNode(new Vector3(x, 0, z), level.Nodes), new[] { o.levelNode, across });
		}
	}

	[Fact]
	public void AChestHeldThroughItsBarOpensAndItsStudsAreCollected()
	{
		Level level = Play(24);
		Chest chest = Object.FindObjectsOfType<Chest>().First(c => c.chestType == ChestType.Wood);

		Stand(Beside(chest.levelNode), 30);
		Harness.HoldUntilInWindow(chest, chest.GetComponentInChildren<PressAndHoldBar>());
		Harness.Frames(150);

		Assert.Equal(Chest.ChestState.Opened, chest.State);
		Assert.InRange(Object.FindObjectOfType<StudsCounter>().StudsCollected, chest.minStuds, chest.maxStuds);
		Assert.Equal(1, level.ChunkDB.GetNumObjectOfTypePicked(LevelNodeObjectType.WoodChest));
		Assert.True(Harness.Logged("Analytics: ChestOpen success=True"));
	}

	[Fact]
	public void AKeyOpensItsDoor()
	{
		Play(24);
		Door door = Object.FindObjectsOfType<Door>().First(d => d.doorType == Door.DoorType.KeyDoor);
		Key key = Object.FindObjectOfType<Key>();
		Vector3 closed = door.transform.localPosition;

		Stand(door.levelNode, 10);
		Assert.Equal(Door.DoorState.Closed, door.State);
		Assert.True(door.lockedIcon.color.a > 0f);

		Stand(key.levelNode, 40);
		Assert.True(Player.HasDoorKey(1));
		Assert.True(key == null);

		Stand(door.levelNode, 30);
		Assert.Equal(Door.DoorState.Open, door.State);
		Assert.Equal(door.openPosition, door.transform.localPosition);
		Assert.NotEqual(closed, door.openPosition);
	}

	[Fact]
	public void ABearTrapIsDismantledByHoldingThroughItsBar()
	{
		Play(11);
		BearTrap trap = Object.FindObjectsOfType<BearTrap>().First(t => Beside(t.levelNode) != null);

		Stand(Beside(trap.levelNode), 30);
		Harness.HoldUntilInWindow(trap, trap.transform.parent.GetComponentInChildren<PressAndHoldBar>());
		Harness.Frames(60);

		Assert.Equal(Player.MaxHealth, Player.Health);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(trap.transform.parent.gameObject.activeSelf);
		Assert.True(Harness.Logged("Analytics: TrapDismantling success=True"));
	}

	[Fact]
	public void ASprungTrapHoldsAndHurtsThePlayerAndTheHealthBarFollows()
	{
		Play(11);
		BearTrap trap = Object.FindObjectsOfType<BearTrap>().First();

		Harness.WalkTo(trap.levelNode, () => CharacterTests.State(Player) == "Trapped");
		Harness.Frames(38);
		Assert.Equal("Trapped", CharacterTests.State(Player));
		Harness.FramesUntil(30, () => CharacterTests.State(Player) == "Idle");
		Harness.Frames(20);

		Assert.InRange(Player.MaxHealth - Player.Health, 22, 28);
		Assert.Equal((float)Player.Health / Player.MaxHealth, Object.FindObjectOfType<HealthBar>().imageFill.fillAmount, 3);
		Assert.False(trap.transform.parent.gameObject.activeSelf);
	}

	// The shard's loot (here Kai's orb, for a shard of his power smashed by him) lands on the shard's node, so it can be
	// attracted and collected.
	[Fact]
	public void ACrystalShardSmashedThroughTheSwingMeterDropsItsLoot()
	{
		Level level = Play(11, p => { p.KaiLevel = 1; p.SetNinjaInTeam(Team.GetID(MinifigType.Kai, 1), 0); });
		CrystalShard shard = Object.FindObjectsOfType<CrystalShard>().First(s => s.elementalPower == ElementalPower.Fire);
		LevelNodeObjectType type = shard.levelNode.ObjectTypes[0];
		Stand(shard.levelNode, 30);

		Harness.TapOn(shard);
		Harness.Swing(shard.GetComponentInChildren<SwingMeter>(true));
		Harness.Frames(120);

		Assert.True(shard == null);
		Assert.Equal(1, level.ChunkDB.GetNumObjectOfTypePicked(type));
		Assert.Equal(1, GameController.Instance.PlayerProfile.KaiTokens);
		Assert.Null(Object.FindObjectOfType<NinjaOrb>());
		Assert.True(Harness.Logged("Analytics: CrystalSmash success=True"));
		Assert.DoesNotContain(Debug.Logged, l => l.StartsWith("[Error]"));
	}

	// A fight that starts while the player prepares a swing hit at a crystal closes the meter and takes the player into
	// the fight.
	[Fact]
	public void AFightStartingAtTheSwingMeterTakesThePlayerIntoIt()
	{
		Level level = Play(11);
		CrystalShard shard = Object.FindObjectOfType<CrystalShard>();
		Stand(shard.levelNode, 30);
		Harness.TapOn(shard);
		Assert.Equal(StateHash.preparingSwingHit, Player.CurrentStateNameHash());

		AIAgent guard = level.Agents[0];
		guard.gameObject.SetActive(true);
		LevelNode beside = Beside(shard.levelNode);
		guard.Character.ForceMove(beside.Row, beside.Col);
		Harness.FramesUntil(300, () => Player.CurrentStateNameHash() != StateHash.preparingSwingHit);

		Assert.False(shard.GetComponentInChildren<SwingMeter>(true).Visible);
		Assert.Contains(Player.CurrentStateNameHash(), new[] { StateHash.preparingCombat, StateHash.combatReady, StateHash.duelling });
	}

	// An alarm (a bell, a campfire) that calls a guard while it climbs a ladder drops its way; at the top the guard stands
	// on the node reached (it stood on no node, so it found no way to a combat slot and a fight it started ended and
	// started again every frame).
	[Fact]
	public void AGuardCalledWhileItClimbsStandsOnTheNodeItReached()
	{
		Level level = Play(24);
		LevelNode lower = level.Nodes.Cast<LevelNode>().First(n => n.Type != LevelNodeType.None && n.HasLadderAnySize(LevelDirection.North));
		LevelNode upper = lower.GetNeighbour(level.Nodes, LevelDirection.North);
		AIAgent guard = level.Agents[0];
		guard.gameObject.SetActive(true);
		guard.Character.ForceMove(lower.Row, lower.Col);
		guard.GetComponentInChildren<AIController>().WalkTo(upper);
		Harness.FramesUntil(60, () => guard.Character.IsClimbing());

		AIBeacon.Instance.ReportEvent(null, upper, LevelHelper.NodeToVector3(upper), 8f, 1f);
		Harness.FramesUntil(120, () => !guard.Character.IsClimbing());

		Assert.Same(upper, guard.Character.CurrentPositionNode);
		Assert.Same(upper, guard.Character.CurrentPathNode);
	}

	[Fact]
	public void StudsNearThePlayerAreDrawnInAndCounted()
	{
		Level level = Play(24);
		LevelNode node = level.Nodes.Cast<LevelNode>().First(n => n.ObjectTypes.SequenceEqual(new[] { LevelNodeObjectType.Studs }) && Beside(n) != null);
		GameObject stud = node.Objects[0];

		Stand(Beside(node), 60);

		Assert.True(stud == null);
		Assert.True(Object.FindObjectOfType<StudsCounter>().StudsCollected >= 1);
	}

	[Fact]
	public void TheEndFlagEndsThePartAndTheNextPartLoads()
	{
		Play(11);

		Stand(Object.FindObjectOfType<EndFlag>().levelNode, 120);

		Assert.True(Harness.Logged("BootStrapper: Next sequence"));
		Assert.Equal((Scenes.LevelPlayer, 1), (Harness.ActiveScene, GameController.Instance.CurrentLevel.LevelTheme.index));
	}

	[Fact]
	public void ABellTowerStruckThroughTheSwingMeterCallsTheGuards()
	{
		Play(1);
		BellTower tower = Object.FindObjectOfType<BellTower>();
		Stand(Beside(tower.levelNode), 30);

		Harness.TapOn(tower);
		Harness.Frames(30);
		Harness.Swing(Object.FindObjectsOfType<SwingMeter>().Single(m => m.Visible));
		Harness.Frames(5);

		Assert.True(tower.animator.GetBool("Triggered"));
		RangeSphere sphere = tower.GetComponentInChildren<RangeSphere>();
		Assert.InRange(sphere.transform.localScale.x, 0.1f, 10f);
		Assert.True(Harness.Logged("Analytics: DistractionTriggering success=True"));
	}

	[Fact]
	public void TheExitButtonPausesAndAConfirmedQuitReturnsToTheAreaMap()
	{
		Level level = Play(24);
		Harness.Frames(40);

		Program.Click("ButtonExit");
		Harness.Frames(1);
		IngamePauseGUI pause = Object.FindObjectOfType<IngamePauseGUI>();
		Assert.Equal(0f, Time.timeScale);
		// One slot per chest and crystal shard of the level.
		Assert.Equal(level.ChunkDB.GetNumObjectsOfType(LevelNodeObjectType.WoodChest) + level.ChunkDB.GetNumObjectsOfType(LevelNodeObjectType.CrystalShard),
			pause.GetComponentsInChildren<CompletionObjectContainerGUI>().Length);

		Program.Click("buttonOK");
		Harness.Frames(1);
		Program.Click("buttonOK");
		Harness.Frames(60);

		Assert.Equal((Scenes.AreaMap, 1f), (Harness.ActiveScene, Time.timeScale));
		Assert.Null(GameController.Instance.CurrentLevel);
	}

	[Fact]
	public void TheBackKeyAfterTheFadeOpensThePauseDialog()
	{
		Play(24);
		Harness.Frames(40);

		Harness.Press(KeyCode.Escape);
		Assert.NotNull(Object.FindObjectOfType<IngamePauseGUI>());
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void AtAKeyDoorTheCameraTurnsToItsInterestPoint()
	{
		Play(24);
		Door door = Object.FindObjectsOfType<Door>().First(d => d.doorType == Door.DoorType.KeyDoor);
		Stand(door.levelNode, 30);

		object state = typeof(InGameCam).GetField("state", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Camera.main.GetComponent<InGameCam>());
		Assert.Equal(InGameCamState.InterestPoint, state);
	}

	[Fact]
	public void TheCameraFollowsThePlayerAndClosesInWhileHeHides()
	{
		Play(24);
		Bush bush = Object.FindObjectsOfType<Bush>().First(b => Beside(b.levelNode) != null);
		Stand(Beside(bush.levelNode), 90);
		Transform cam = Camera.main.transform;
		Vector3 toPlayer = Player.transform.position - cam.position;
		Assert.True(Vector3.Dot(cam.forward, toPlayer.normalized) > 0.99f);
		Assert.True(toPlayer.y < 0f && toPlayer.z > 0f);

		Stand(bush.levelNode, 90);

		Assert.True(Player.IsHiding());
		Assert.Equal("Hiding", CharacterTests.State(Player));
		Assert.True(Vector3.Distance(cam.position, Player.transform.position) < toPlayer.magnitude - 1f);
	}

	// The lever has no Start of its own, so the base one runs: its renderers are gathered and the objective hears of it.
	[Fact]
	public void ALeverOpensTheTriggeredDoorsAndIsSetUpAsAnInteractable()
	{
		Play(24);
		DoorTrigger lever = Object.FindObjectOfType<DoorTrigger>();
		Door door = Object.FindObjectsOfType<Door>().Single(d => d.doorType == Door.DoorType.TriggeredDoor);

		Stand(lever.levelNode, 30);
		Assert.Equal(Door.DoorState.Open, door.State);
		Assert.NotNull(lever.OnInteract);

		Stand(GameController.Instance.CurrentLevel.Nodes[GameController.Instance.CurrentLevel.StartPoint.row, GameController.Instance.CurrentLevel.StartPoint.col]);
		Assert.False(lever.IsInteractable);
		Assert.False(Harness.Logged("No renderers in DoorTrigger"));
	}

	// The arrow's pixel position is taken as a screen point, not a viewport point. The lever opens the
	// timed gate; the player walks on to the left, so the gate closing behind is off the right of the screen.
	[Fact]
	public void TheOffscreenArrowPointsTowardADoorOffTheRightOfTheScreen()
	{
		Play(24);
		Door door = Object.FindObjectsOfType<Door>().Single(d => d.doorType == Door.DoorType.TriggeredDoor);
		Harness.WalkTo(Object.FindObjectOfType<DoorTrigger>().levelNode);
		Harness.FramesUntil(60, () => door.State == Door.DoorState.Open);
		LevelNode here = Player.CurrentPositionNode;
		Harness.WalkTo(GameController.Instance.CurrentLevel.Nodes.Cast<LevelNode>()
			.Where(n => Player.PathFinding.GetPathIgnoreDoors(here, n) is PathFinding.Node[] p && p.Length <= 8).OrderBy(n => n.Col).First());
		Harness.Frames(3);

		Assert.True(Camera.main.WorldToViewportPoint(door.transform.position).x > 1f);
		EmoticonGUI emoticon = door.GetComponentInChildren<EmoticonGUI>();
		Assert.Equal(EmoticonGUIType.Door, emoticon.CurrentType);
		Assert.True(emoticon.offscreenImage.enabled);
		float angle = emoticon.offscreenImage.transform.parent.eulerAngles.z;
		Assert.True(angle < 10f || angle > 350f, "arrow at " + angle);
	}

	// Five ninjas fit a team from profile level 15; the fifth one's health bar was never registered.
	[Fact]
	public void TheFifthNinjaOfATeamHasAHealthBar()
	{
		int fifth = Team.GetID(MinifigType.Zane, 0);
		Play(24, p =>
		{
			p.Level = 15;
			foreach (MinifigType type in new[] { MinifigType.Kai, MinifigType.Jay, MinifigType.Cole, MinifigType.Zane })
			{
				p.UnlockNinja(Team.GetID(type, 0));
				p.SetNinjaInTeam(Team.GetID(type, 0));
			}
		});
		Assert.Equal(fifth, GameController.Instance.PlayerProfile.GetNinjaInTeam(4));

		((GameControllerStatePlaying)GameController.Instance.currentState).SetNinjaHealth(fifth, 0.5f);

		Assert.Equal(0.5f, InGameGUIController.Instance.ninjaTeamRoot.GetComponent<NinjaTeamGUI>().portraits[5].health.imageFill.fillAmount);
	}

	static readonly int Kai = Team.GetID(MinifigType.Kai, 0);

	static void TeamWithKai(PlayerProfile p)
	{
		p.Level = 1;
		p.UnlockNinja(Kai);
		p.SetNinjaInTeam(Kai);
	}

	[Fact]
	public void ATeamPortraitSwapsThePlayerToThatNinjaWithHisHealth()
	{
		Play(24, TeamWithKai);
		var state = (GameControllerStatePlaying)GameController.Instance.currentState;
		state.SetNinjaHealth(Kai, 0.5f);
		Harness.Frames(30);

		Program.Click("Portrait2");
		Harness.Frames(60);

		Assert.Equal((Kai, Kai), (Player.NinjaID, state.CurrentNinjaID));
		Assert.Equal(Mathf.RoundToInt(0.5f * Player.MaxHealth), Player.Health);
	}

	// The team's bars were kept from the first part's GUI, destroyed with it, and the health from the level before.
	[Fact]
	public void TheTeamHealthBarsOfTheNextPartFollowAndANewLevelStartsAtFullHealth()
	{
		Play(11, TeamWithKai);
		var state = (GameControllerStatePlaying)GameController.Instance.currentState;
		state.SetNinjaHealth(Kai, 0.25f);
		Stand(Object.FindObjectOfType<EndFlag>().levelNode, 120);
		Assert.Equal(1, GameController.Instance.CurrentLevel.LevelTheme.index);

		state.SetNinjaHealth(Kai, 0.5f);
		Assert.Equal(0.5f, InGameGUIController.Instance.ninjaTeamRoot.GetComponent<NinjaTeamGUI>().portraits[2].health.imageFill.fillAmount);

		GameController.Instance.SetState(GameController.Instance.GetComponent<GameControllerStateIdle>());
		UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.LevelPlayer);
		Harness.Frames(3);
		Assert.Equal(1f, state.GetNinjaHealthFactor(Kai));
	}
}
