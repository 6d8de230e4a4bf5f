using System;
using System.Linq;
using Melbevia.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Combat, spinjitzu and sneak attacks in the area map's start level (seed 1004) played through the LevelPlayer scene: the
// player walks by taps toward the guards until they engage; taps go to the screen point of what is tapped.
public class CombatTests
{
	static Character Player { get { return GamePlayer.Instance.Player.Character; } }
	static CombatManager Combat { get { return GamePlayer.Instance.CombatManager; } }
	static bool InCombat { get { return GamePlayer.Instance.State == GamePlayerState.Combat; } }

	// The profile as setup leaves it (the briefings of the combat tutorial seen, a level), then a walk toward the tile
	// until guards engage.
	static void Engage(int row, int col, int level, bool tutorial = false, Action<PlayerProfile> setup = null)
	{
		Harness.PlayLevel(1004, () =>
		{
			PlayerProfile profile = GameController.Instance.PlayerProfile;
			profile.Level = level;
			if (!tutorial)
			{
				profile.BriefingComplete(PlayerBriefingType.Duelling);
				profile.BriefingComplete(PlayerBriefingType.PlayerAttack);
			}
			if (setup != null)
				setup(profile);
		});
		Harness.WalkTo(GamePlayer.Instance.Level.Nodes[row, col], () => InCombat);
		Harness.FramesUntil(300, () => InCombat);
	}

	// Kai (fire, hair and helmet) leads the team, as after unlocking him on the ninja screen.
	static void PlayAsKai(PlayerProfile profile)
	{
		profile.KaiLevel = 1;
		Assert.True(profile.SetNinjaInTeam(Team.GetID(MinifigType.Kai, 1), 0));
	}

	static AIAgent[] Fighters
	{
		get { return GamePlayer.Instance.Level.Agents.Where(a => a.State == AIAgentState.Combat).ToArray(); }
	}

	// A floating text showing the key (localized through its Localize component, or as given).
	static bool Popup(string key)
	{
		return Object.FindObjectsOfType<Localize>().Any(l => l.key == key) || Object.FindObjectsOfType<Text>().Any(t => t.text == key);
	}

	// The player stands on a crystal shard at the grid's north edge (level 298; the two scouts met on the way beaten
	// first), where no fight can be centred, so the next fight is centred on the first open side; the side off the grid
	// is not tested as a node, and the enemy starts the fight.
	[Fact]
	public void APlayerOnACrystalShardAtTheEdgeFightsFromTheFirstOpenSide()
	{
		Harness.PlayLevel(298);
		LevelNode[,] nodes = GamePlayer.Instance.Level.Nodes;
		for (int i = 0; i < 3 && Player.CurrentPositionNode != nodes[0, 9]; i++)
		{
			Harness.WalkTo(nodes[0, 9], () => InCombat);
			Harness.TapThroughTheFight(3000, () => !InCombat);
		}
		Assert.Contains(LevelNodeObjectType.CrystalShard_ice, nodes[0, 9].ObjectTypes);
		Harness.FramesUntil(300, () => InCombat);
		AIAgent enemy = Assert.Single(Fighters);

		Harness.FramesUntil(150, () => Player.CurrentStateNameHash() == StateHash.duelling);
		Assert.Same(nodes[1, 9], Combat.PlayerCombatSlot);
		Assert.Same(nodes[1, 9], Player.CurrentPositionNode);
		Assert.Same(enemy, Combat.CurrentAttacker);
		Assert.NotSame(nodes[0, 9], Combat.GetCombatSlotByAgent(enemy).levelNode);
	}

	// Holds the fight: taps the duel only while it leans the enemy's way, and parries every attack in its window; an
	// attack from behind is let be.
	static void Hold(int frames, Func<bool> done)
	{
		for (int i = 0; i < frames && !done(); i++)
		{
			AIAgent attacker = Player.CurrentStateNameHash() == StateHash.enemyAttackOption ? Combat.CurrentAttacker : null;
			SwordTappingIcon icon = attacker == null ? null : attacker.Character.GetSwordTappingIcon();
			if (icon != null && icon.IsInWindow)
				Harness.TapOn(icon);
			else if (Player.CurrentStateNameHash() == StateHash.duelling && Combat.DuellingStatus < 0.8f && Combat.SecondaryAttacker == null)
				Harness.TapOn(Player.GetSwordTappingIcon());
			else
				Harness.Frames(1);
		}
		Assert.True(done());
	}

	// Beside the first ledge five guards come: four take the combat slots and the fifth spectates.
	[Fact]
	public void EnemiesThatReachThePlayerTakeTheFourCombatSlotsAndTheFifthSpectates()
	{
		Engage(15, 6, 1);
		Assert.True(Harness.Logged("Analytics: StartCombat"));
		Hold(300, () => Combat.NumEnemies == 4 && Combat.NumSpectators == 1 && Player.CurrentStateNameHash() == StateHash.duelling);
		AIAgent[] enemies = Fighters;

		Assert.Same(Player.CurrentPositionNode, Combat.PlayerCombatSlot);
		Assert.Equal(4, Combat.EnemyCombatSlots.Length);
		Assert.Equal(5, enemies.Length);
		AIAgent spectator = Assert.Single(enemies, e => Combat.GetCombatSlotByAgent(e) == null);
		Hold(300, () => spectator.Character.CurrentStateNameHash() == StateHash.spectatingCombat);
		Assert.Contains(Combat.EnemySpectatorSlots, s => s.occupiedBy == spectator.Character && s.levelNode == spectator.Character.CurrentPositionNode);
		Assert.NotNull(Combat.GetCombatSlotByAgent(Combat.CurrentAttacker));
		Assert.Equal(StateHash.duelling, Combat.CurrentAttacker.Character.CurrentStateNameHash());
	}

	// A fresh profile: both tutorials run; the hits grow a streak.
	[Fact]
	public void AScriptedRunOfTapsFromTheStartWinsTheFight()
	{
		Engage(15, 6, 0, true);
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		Assert.False(profile.HasSeenBriefing(PlayerBriefingType.Duelling));
		AIAgent[] enemies = Fighters;

		float streak = 1f;
		Harness.TapThroughTheFight(3000, () => { streak = Mathf.Max(streak, Combat.DamageMultiplier); return !InCombat; });
		Harness.Frames(2);

		Assert.All(enemies, e => Assert.Equal(0, e.Character.Health));
		Assert.Equal(100, Player.Health);
		Assert.True(streak > 1f);
		Assert.Null(Combat.CurrentAttacker);
		Assert.True(Popup("COMBAT_WON"));
		Assert.True(Harness.Logged("Analytics: EndCombat"));
		Assert.True(profile.HasSeenBriefing(PlayerBriefingType.Duelling));
		Assert.True(profile.HasSeenBriefing(PlayerBriefingType.PlayerAttack));
		// The broken figure of the dying behaviour stands where each enemy fell.
		Assert.All(enemies, e => Assert.Contains(Object.FindObjectsOfType<MenuCharacter>(), m => Vector3.Distance(m.transform.position, e.Character.transform.position) < 0.2f));
		Assert.Equal(1f, Time.timeScale, 3);
	}

	// With the tutorials done and no taps, the enemy wins every duel and every attack lands; Kai, the whole team, falls
	// apart, helmet and hair loose, and the fight ends as lost; game over returns to the area map once.
	[Fact]
	public void WithoutTapsTheEnemyWinsEveryExchangeTheFightIsLostAndGameOverReturnsToTheAreaMapOnce()
	{
		Engage(15, 6, 0, false, p => { StartTests.AtChapter(2); PlayAsKai(p); });
		HealthBar bar = Object.FindObjectOfType<HealthBar>();
		AIAgent[] enemies = Fighters;

		Harness.FramesUntil(120, () => Player.CurrentStateNameHash() == StateHash.enemyAttackOption);
		Harness.FramesUntil(60, () => Player.Health < 100);
		Assert.InRange(Player.Health, 100 - 22, 100 - 18);
		Assert.Equal(Player.Health / 100f, bar.imageFill.fillAmount, 3);
		Harness.FramesUntil(900, () => Player.IsDead());
		Harness.Frames(1);

		Assert.False(InCombat);
		Assert.Equal(0, Combat.NumEnemies);
		Assert.True(Popup("COMBAT_LOST"));
		Assert.All(enemies, e => Assert.NotEqual(AIAgentState.Combat, e.State));
		Assert.All(enemies, e => Assert.False(e.Character.IsDead()));
		MenuCharacter broken = Assert.Single(Object.FindObjectsOfType<MenuCharacter>());
		Assert.NotNull(broken.helmetGameObject.GetComponent<Rigidbody>());
		Assert.True(broken.helmetGameObject.GetComponentInChildren<Collider>().enabled);

		Harness.FramesUntil(300, () => Object.FindObjectOfType<GameOverGUI>() != null);
		Debug.ClearLog();
		for (int i = 0; i < 3; i++)
			Harness.Tap(new Vector3(100f, 100f, 0f));
		Harness.Frames(5);
		Assert.Equal(Scenes.AreaMap, Harness.ActiveScene);
		Assert.Single(Debug.Logged, l => l.Contains("LoadScene sceneName=AreaMap"));
	}

	// The exit button stops time in a fight too: the slow-down the enemy's attack begins ran on under the pause dialog
	// (the blow landed on a paused game, and a quit then faded out at a tenth of the speed).
	[Fact]
	public void ThePauseDialogStopsTimeWhileAnAttacksSlowDownRuns()
	{
		Engage(15, 6, 0);
		Harness.FramesUntil(120, () => Player.CurrentStateNameHash() == StateHash.enemyAttackOption);
		Harness.Frames(2);
		int health = Player.Health;
		Program.Click("ButtonExit");
		Harness.Frames(30);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(health, Player.Health);
		Program.Click("buttonCancel");
		Harness.Frames(1);
		Assert.Equal(1f, Time.timeScale);
	}

	// From level 3 a second enemy attacks from behind while the player holds the duel: the first attack from behind.
	static AIAgent AttackFromBehind()
	{
		Engage(19, 10, 4);
		Hold(900, () => Combat.SecondaryAttacker != null);
		return Combat.SecondaryAttacker;
	}

	// A tap on its icon in time parries it and makes it the attacker. The parry's "Enemy attack" takes it straight into
	// the duel, so the player is not left duelling alone.
	[Fact]
	public void AParriedAttackFromBehindMakesItsEnemyTheAttacker()
	{
		AIAgent behind = AttackFromBehind();
		Assert.NotSame(behind, Combat.CurrentAttacker);
		SwordTappingIcon icon = behind.Character.GetSwordTappingIcon();
		Harness.FramesUntil(60, () => icon.IsInWindow);
		int health = Player.Health;
		Harness.TapOn(icon);
		Harness.FramesUntil(30, () => Player.CurrentStateNameHash() == StateHash.duelling && behind.Character.CurrentStateNameHash() == StateHash.duelling);

		Assert.Same(behind, Combat.CurrentAttacker);
		Assert.Null(Combat.SecondaryAttacker);
		Assert.Equal(health, Player.Health);
	}

	// An attack from behind let land hits the player once, for half an enemy hit (its state and the hit state after it
	// both dealt it, as the table put the hit behaviour on that state).
	[Fact]
	public void ALandedAttackFromBehindHitsOnceForHalfAHit()
	{
		AIAgent behind = AttackFromBehind();
		int health = Player.Health;
		Hold(120, () => behind.Character.CurrentStateNameHash() == StateHash.secondaryAttackHit);
		Hold(120, () => behind.Character.CurrentStateNameHash() != StateHash.secondaryAttackHit);

		// Level 4: an enemy hit is 44 ±10 %.
		Assert.InRange(health - Player.Health, 20, 24);
	}

	// With every duel let go and every attack parried, an attack from behind that began as a duel was lost (on that frame,
	// both fighters still seen duelling; or just before, the lost duel then overriding its stage) was parried during the
	// enemy's attack: its enemy took the attacker's place, the first enemy waited in its attack for good and the fight
	// froze. The fight keeps moving.
	[Fact]
	public void AFightOfLostDuelsAndParriedAttacksKeepsMoving()
	{
		Engage(15, 8, 4);
		int state = 0, since = 0;
		bool behind = false;
		for (int i = 0; i < 1500 && InCombat; i++)
		{
			behind |= Combat.SecondaryAttacker != null;
			AIAgent attacker = Combat.SecondaryAttacker ?? (Player.CurrentStateNameHash() == StateHash.enemyAttackOption ? Combat.CurrentAttacker : null);
			SwordTappingIcon icon = attacker == null ? null : attacker.Character.GetSwordTappingIcon();
			if (icon != null && icon.IsInWindow)
				Harness.TapOn(icon);
			else
				Harness.Frames(1);
			since = Player.CurrentStateNameHash() == state ? since + 1 : 0;
			state = Player.CurrentStateNameHash();
			Assert.True(since < 300, "the fight froze in " + Player.CurrentStateName());
		}
		Assert.True(behind);
	}

	[Fact]
	public void DamageFollowsThePlayerLevelAndTheHitStreakGrowsToDouble()
	{
		Harness.PlayLevel(1004);
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		CombatManager combat = Combat;
		Func<Func<int>, int> seeded = f => { UnityEngine.Random.seed = 7; return f(); };

		// Enemy hits: 20 at level 0 to 80 from level 10 on, ±10 %; a hit from behind does half.
		Assert.All(Enumerable.Range(0, 20), _ => Assert.InRange(combat.GetEnemyDamageAmount(DamageType.PrimaryAttack), 18, 22));
		int atZero = seeded(() => combat.GetEnemyDamageAmount(DamageType.PrimaryAttack));
		Assert.Equal(Mathf.RoundToInt(atZero * 0.5f), seeded(() => combat.GetEnemyDamageAmount(DamageType.SecondaryAttack)));
		profile.Level = 10;
		int atTen = seeded(() => combat.GetEnemyDamageAmount(DamageType.PrimaryAttack));
		Assert.InRange(atTen, 72, 88);
		profile.Level = 15;
		Assert.Equal(atTen, seeded(() => combat.GetEnemyDamageAmount(DamageType.PrimaryAttack)));

		// Player hits: 80 at level 0 to 160 at level 10 (with the profile's multiplier), ±10 %, times the streak; a
		// perfect attack doubles and a sneak attack quadruples.
		profile.Level = 0;
		Assert.All(Enumerable.Range(0, 20), _ => Assert.InRange(combat.GetPlayerDamageAmount(DamageType.PrimaryAttack), 72, 88));
		int primary = seeded(() => combat.GetPlayerDamageAmount(DamageType.PrimaryAttack));
		Assert.Equal(2 * primary, seeded(() => combat.GetPlayerDamageAmount(DamageType.PerfectAttack)));
		Assert.Equal(4 * primary, seeded(() => combat.GetPlayerDamageAmount(DamageType.SneakAttack)));

		// Two successes in a row start the streak: +0.25 each, capped at 2 on the fifth; any other result breaks it.
		var multipliers = new System.Collections.Generic.List<float>();
		for (int i = 0; i < 6; i++)
		{
			combat.ReportResult(CombatResult.PlayerAttackSuccess);
			multipliers.Add(combat.DamageMultiplier);
		}
		Assert.Equal(new[] { 1f, 1.25f, 1.5f, 1.75f, 2f, 2f }, multipliers);
		Assert.Equal(6, combat.consecutiveHits);
		Assert.Equal(Mathf.RoundToInt(2f * primary), seeded(() => combat.GetPlayerDamageAmount(DamageType.PrimaryAttack)));
		combat.ReportResult(CombatResult.EnemyAttackBlocked);
		Assert.Equal(2f, combat.DamageMultiplier);
		combat.ReportResult(CombatResult.PlayerAttackSuccess);
		Assert.Equal(1f, combat.DamageMultiplier);
		Assert.Equal(1, combat.consecutiveHits);
	}

	// Spinjitzu (the in-game GUI's button, shown from profile level 1 with one skill point in it) in the middle of a duel:
	// one charge, 100 damage to the attacker, every other slotted enemy scared, the fight over; the spin then runs its
	// time and ends.
	[Fact]
	public void SpinjitzuEndsTheFightDamagesTheAttackerAndScaresTheOthers()
	{
		Engage(15, 6, 1, false, p => { PlayAsKai(p); p.SpinjitzuLevel = 1; });
		var playing = (GameControllerStatePlaying)GameController.Instance.currentState;
		int charges = playing.SpinjitzuCount;
		Harness.FramesUntil(200, () => Combat.NumEnemies >= 2 && Player.CurrentStateNameHash() == StateHash.duelling);
		AIAgent attacker = Combat.CurrentAttacker;
		AIAgent[] others = Fighters.Where(e => e != attacker && Combat.GetCombatSlotByAgent(e) != null).ToArray();
		int health = attacker.Character.Health;

		NinjaActionGUI actions = Object.FindObjectOfType<NinjaActionGUI>();
		Program.Click("Spinjitzu");
		Harness.Frames(2);

		Assert.Equal(charges - 1, playing.SpinjitzuCount);
		Assert.Equal((charges - 1).ToString(), actions.spinjitzuCount.text);
		Assert.True(Player.IsInSpinjitzu());
		Assert.Equal(Math.Max(0, health - 100), attacker.Character.Health);
		Assert.All(others, e => Assert.Equal(AIAgentState.Scared, e.State));
		Assert.False(InCombat);
		Assert.Equal(0, Combat.NumEnemies);
		Harness.FramesUntil(30, () => Object.FindObjectsOfType<SpinjitzuAudio>().Length == 1);
		Assert.False(Harness.Logged("Unknown elemental power"));

		Harness.FramesUntil((int)((Player.SpinjitzuDuration + 3) * 30), () => !Player.IsInSpinjitzu() && Player.GetComponent<Spinjitzu>() == null);
		Assert.Empty(Object.FindObjectsOfType<SpinjitzuAudio>());
	}

	// Tapping an enemy that has not seen the player: with the katana the player runs up and strikes; with the
	// shuriken (hot key 2) it throws one, which flies to the enemy. Killed, the enemy stops, vanishes and stays in the
	// level as dead.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ATappedEnemyIsKilledByASneakAttack(bool ranged)
	{
		Harness.PlayLevel(1004, () => GameController.Instance.PlayerProfile.Level = 1);
		Harness.WalkTo(GamePlayer.Instance.Level.Nodes[15, 2]);
		Harness.Frames(10);
		if (ranged)
		{
			Harness.Press(KeyCode.Alpha2);
			Assert.Equal(WeaponType.Shuriken, Player.GetWeapon().type);
		}
		AIAgent enemy = GamePlayer.Instance.Level.Agents.Where(a => a.Character.IsInteractable && a.State == AIAgentState.Patrolling)
			.OrderBy(a => Vector3.Distance(a.Character.transform.position, Player.transform.position)).First();
		Assert.False(enemy.GetComponentInChildren<AIController>().CanSeePlayer());
		Vector3 from = Player.transform.position;

		Harness.Tap(Camera.main.WorldToScreenPoint(enemy.Character.transform.position + Vector3.up * 0.5f));
		Assert.Equal(ranged ? StateHash.rangedSneakAttackAnticipation : StateHash.preparingSneakAttack, Player.CurrentStateNameHash());
		Harness.FramesUntil(90, () => enemy.State == AIAgentState.Dead);
		Harness.Frames(1);

		Assert.Equal(GamePlayerState.Exploring, GamePlayer.Instance.State);
		Assert.Equal(ranged, Harness.Logged("HIT ENEMY"));
		Assert.Equal(ranged ? 1 : 2, Player.GetWeapon().ProjectileShots);
		Assert.Equal(ranged, Vector3.Distance(from, Player.transform.position) < 0.5f);
		Assert.True(Popup("DAMTYPE_STEALTH"));
		Assert.IsType<DeadState>(enemy.GetComponentInChildren<AIController>().CurrentBehaviour);
		Assert.True(enemy.Character.IsDead());
		Assert.False(enemy.Character.HasPath());
		Assert.False(enemy.Character.Animator.GetBool(VarHash.isMoving));
		Assert.All(enemy.Character.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
		Assert.Contains(enemy, GamePlayer.Instance.Level.Agents);
		Assert.True(enemy.Character != null);
	}
}
