using System.Linq;
using Melbevia.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Combat, spinjitzu and sneak attacks on a small hand-made level (flat, elevation 1, one plateau), set up in the order
// GameControllerStatePlaying.StartLevel uses: GamePlayer, agents from their prefabs, GamePlayer.Reset (the player),
// then the in-game GUI. Enemies find the player by themselves; taps go to the screen point of what is tapped.
public class CombatTests
{
	// Kai (fire, hair and helmet) leads the team, as after unlocking him on the ninja screen.
	static void PlayAsKai()
	{
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		profile.KaiLevel = 1;
		Assert.True(profile.SetNinjaInTeam(Team.GetID(MinifigType.Kai, 1), 0));
	}

	static Character Begin()
	{
		GamePlayer.Instance.Reset();
		Object.Instantiate(Resources.Load("Prefabs/GUI/InGameGUI"));
		Harness.Frames(1);
		return GamePlayer.Instance.Player.Character;
	}

	static CombatManager Combat { get { return GamePlayer.Instance.CombatManager; } }

	// A floating text showing the key (localized through its Localize component, or as given).
	static bool Popup(string key)
	{
		return Object.FindObjectsOfType<Localize>().Any(l => l.key == key) || Object.FindObjectsOfType<Text>().Any(t => t.text == key);
	}

	static void FramesUntil(int max, System.Func<bool> done)
	{
		for (int i = 0; i < max && !done(); i++)
			Harness.Frames(1);
		Assert.True(done());
	}

	// The script taps through the duel, and taps the shown sword icon (the player's to attack, the attacker's to
	// parry) while its window is open, or at any time during the attack tutorial.
	static void TapThroughTheFight(Character player, int frames, System.Func<bool> done)
	{
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		for (int i = 0; i < frames && !done(); i++)
		{
			int state = player.CurrentStateNameHash();
			bool parry = state == StateHash.enemyAttackOption && Combat.CurrentAttacker != null;
			SwordTappingIcon icon = (parry ? Combat.CurrentAttacker.Character : player).GetSwordTappingIcon();
			bool iconShown = state == StateHash.playerAttackOption || parry;
			if (state == StateHash.duelling || (iconShown && (icon.IsInWindow || !profile.HasSeenBriefing(PlayerBriefingType.PlayerAttack))))
				Harness.Tap(Camera.main.WorldToScreenPoint(icon.transform.position));
			else
				Harness.Frames(1);
		}
		Assert.True(done());
	}

	[Fact]
	public void EnemiesThatReachThePlayerTakeTheFourCombatSlotsAndTheFifthSpectates()
	{
		Level level = CharacterTests.World(5, 5, 2, 2);
		AIAgent[] enemies = new[] { (0, 0), (0, 4), (4, 0), (4, 4), (0, 2) }.Select(p => CharacterTests.Spawn(level, AIAgentType.GruntEnemy, p.Item1, p.Item2)).ToArray();
		Character player = Begin();
		Assert.Equal(GamePlayerState.Exploring, GamePlayer.Instance.State);

		FramesUntil(150, () => Combat.NumEnemies == 4 && Combat.NumSpectators == 1);
		Harness.Frames(10);

		Assert.Equal(GamePlayerState.Combat, GamePlayer.Instance.State);
		Assert.True(Harness.Logged("Analytics: StartCombat"));
		Assert.True(Combat.CanGetCombatSlots());
		Assert.Same(level.Nodes[2, 2], Combat.PlayerCombatSlot);
		Assert.Equal(4, Combat.EnemyCombatSlots.Length);
		Assert.Equal(8, Combat.EnemySpectatorSlots.Length);
		Assert.All(enemies, e => Assert.Equal(AIAgentState.Combat, e.State));
		AIAgent spectator = Assert.Single(enemies, e => Combat.GetCombatSlotByAgent(e) == null);
		Assert.Equal(StateHash.spectatingCombat, spectator.Character.CurrentStateNameHash());
		Assert.Contains(Combat.EnemySpectatorSlots, s => s.occupiedBy == spectator.Character && s.levelNode == spectator.Character.CurrentPositionNode);
		Assert.NotNull(Combat.GetCombatSlotByAgent(Combat.CurrentAttacker));
		Assert.Equal(StateHash.duelling, player.CurrentStateNameHash());
		Assert.Equal(StateHash.duelling, Combat.CurrentAttacker.Character.CurrentStateNameHash());
	}

	// A fresh profile: both tutorials run.
	[Fact]
	public void AScriptedRunOfTapsFromTheStartWinsTheFight()
	{
		Level level = CharacterTests.World(3, 5, 1, 1);
		AIAgent enemy = CharacterTests.Spawn(level, AIAgentType.GruntEnemy, 1, 3);
		Character player = Begin();
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		Assert.False(profile.HasSeenBriefing(PlayerBriefingType.Duelling));

		TapThroughTheFight(player, 400, () => enemy.State == AIAgentState.Dead);
		Harness.Frames(2);

		Assert.Equal(0, enemy.Character.Health);
		Assert.Equal(100, player.Health);
		Assert.Equal(GamePlayerState.Exploring, GamePlayer.Instance.State);
		Assert.Null(Combat.CurrentAttacker);
		Assert.True(Popup("COMBAT_WON"));
		Assert.True(Harness.Logged("Analytics: EndCombat"));
		Assert.True(profile.HasSeenBriefing(PlayerBriefingType.Duelling));
		Assert.True(profile.HasSeenBriefing(PlayerBriefingType.PlayerAttack));
		// The broken figure of the dying behaviour stands where the enemy fell.
		Assert.Contains(Object.FindObjectsOfType<MenuCharacter>(), m => Vector3.Distance(m.transform.position, enemy.Character.transform.position) < 0.2f);
		Assert.Equal(1f, Time.timeScale, 3);
	}

	// With the tutorials done and no taps, the enemy wins every duel and every attack lands; Kai falls apart, helmet
	// and hair loose, and the fight ends as lost.
	[Fact]
	public void WithoutTapsTheEnemyWinsEveryExchangeAndTheFightIsLost()
	{
		Level level = CharacterTests.World(3, 5, 1, 1);
		AIAgent enemy = CharacterTests.Spawn(level, AIAgentType.GruntEnemy, 1, 3);
		PlayAsKai();
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		profile.BriefingComplete(PlayerBriefingType.Duelling);
		profile.BriefingComplete(PlayerBriefingType.PlayerAttack);
		Character player = Begin();
		HealthBar bar = Object.FindObjectOfType<HealthBar>();

		FramesUntil(120, () => player.CurrentStateNameHash() == StateHash.enemyAttackOption);
		FramesUntil(60, () => player.Health < 100);
		Assert.InRange(player.Health, 100 - 22, 100 - 18);
		Assert.Equal(player.Health / 100f, bar.imageFill.fillAmount, 3);
		FramesUntil(900, () => player.IsDead());
		Harness.Frames(1);

		Assert.Equal(GamePlayerState.Exploring, GamePlayer.Instance.State);
		Assert.Equal(0, Combat.NumEnemies);
		Assert.True(Popup("COMBAT_LOST"));
		Assert.NotEqual(AIAgentState.Combat, enemy.State);
		Assert.False(enemy.Character.IsDead());
		MenuCharacter broken = Assert.Single(Object.FindObjectsOfType<MenuCharacter>());
		Assert.NotNull(broken.helmetGameObject.GetComponent<Rigidbody>());
		Assert.True(broken.helmetGameObject.GetComponentInChildren<Collider>().enabled);
	}

	// From level 3 a second enemy attacks from behind while the player duels (here a tutorial duel with enemies that do
	// not push, so it holds): the first attack from behind.
	static AIAgent AttackFromBehind(out Character player)
	{
		Level level = CharacterTests.World(3, 5, 1, 2);
		foreach (AIAgent enemy in new[] { CharacterTests.Spawn(level, AIAgentType.GruntEnemy, 1, 4), CharacterTests.Spawn(level, AIAgentType.GruntEnemy, 1, 0) })
			enemy.duellingStrength = 0;
		GameController.Instance.PlayerProfile.Level = 13;
		GameController.Instance.PlayerProfile.BriefingComplete(PlayerBriefingType.PlayerAttack);
		player = Begin();
		FramesUntil(400, () => Combat.SecondaryAttacker != null);
		return Combat.SecondaryAttacker;
	}

	// A tap on its icon in time parries it and makes it the attacker. The parry's "Enemy attack" takes it straight into
	// the duel (the table used to send it to a blocked state, which left the player duelling alone for good).
	[Fact]
	public void AParriedAttackFromBehindMakesItsEnemyTheAttacker()
	{
		Character player;
		AIAgent behind = AttackFromBehind(out player);
		Assert.NotSame(behind, Combat.CurrentAttacker);
		Assert.Equal(StateHash.duelling, player.CurrentStateNameHash());
		SwordTappingIcon icon = behind.Character.GetSwordTappingIcon();
		FramesUntil(60, () => icon.IsInWindow);
		int health = player.Health;
		Harness.Tap(Camera.main.WorldToScreenPoint(icon.transform.position));
		FramesUntil(30, () => player.CurrentStateNameHash() == StateHash.duelling && behind.Character.CurrentStateNameHash() == StateHash.duelling);

		Assert.Same(behind, Combat.CurrentAttacker);
		Assert.Null(Combat.SecondaryAttacker);
		Assert.Equal(health, player.Health);
	}

	// An attack from behind let land hits the player once, for half an enemy hit (its state and the hit state after it
	// both dealt it, as the table put the hit behaviour on that state).
	[Fact]
	public void ALandedAttackFromBehindHitsOnceForHalfAHit()
	{
		Character player;
		AIAgent behind = AttackFromBehind(out player);
		FramesUntil(120, () => behind.Character.CurrentStateNameHash() == StateHash.secondaryAttackHit);
		FramesUntil(120, () => behind.Character.CurrentStateNameHash() == StateHash.combatReady);

		Assert.InRange(100 - player.Health, 36, 44);
	}

	// With every duel let go and every attack parried, an attack from behind that began as a duel was lost (on that frame,
	// both fighters still seen duelling; or just before, the lost duel then overriding its stage) was parried during the
	// enemy's attack: its enemy took the attacker's place, the first enemy waited in its attack for good and the fight
	// froze. The fight keeps moving (in this run of the random sequence attacks from behind start both ways).
	[Fact]
	public void AFightOfLostDuelsAndParriedAttacksKeepsMoving()
	{
		Level level = CharacterTests.World(3, 5, 1, 2);
		CharacterTests.Spawn(level, AIAgentType.GruntEnemy, 1, 4);
		CharacterTests.Spawn(level, AIAgentType.WarriorEnemy, 1, 0);
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		profile.Level = 13;
		profile.BriefingComplete(PlayerBriefingType.Duelling);
		profile.BriefingComplete(PlayerBriefingType.PlayerAttack);
		Character player = Begin();
		Random.seed = 2;
		FramesUntil(150, () => GamePlayer.Instance.State == GamePlayerState.Combat);

		int state = 0, since = 0;
		for (int i = 0; i < 2400 && GamePlayer.Instance.State == GamePlayerState.Combat; i++)
		{
			AIAgent attacker = Combat.SecondaryAttacker ?? (player.CurrentStateNameHash() == StateHash.enemyAttackOption ? Combat.CurrentAttacker : null);
			SwordTappingIcon icon = attacker == null ? null : attacker.Character.GetSwordTappingIcon();
			if (icon != null && icon.IsInWindow)
				Harness.Tap(Camera.main.WorldToScreenPoint(icon.transform.position));
			else
				Harness.Frames(1);
			since = player.CurrentStateNameHash() == state ? since + 1 : 0;
			state = player.CurrentStateNameHash();
			Assert.True(since < 300, "the fight froze in " + player.CurrentStateName());
		}
	}

	[Fact]
	public void DamageFollowsThePlayerLevelAndTheHitStreakGrowsToDouble()
	{
		CharacterTests.World(1, 3, 0, 0);
		Character player = Begin();
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		CombatManager combat = Combat;
		System.Func<System.Func<int>, int> seeded = f => { Random.seed = 7; return f(); };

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

	// Spinjitzu (the in-game GUI's button) in the middle of a duel: one charge, 100 damage to the attacker, every other
	// slotted enemy scared, the fight over; the spin then runs its time and ends.
	[Fact]
	public void SpinjitzuEndsTheFightDamagesTheAttackerAndScaresTheOthers()
	{
		Level level = CharacterTests.World(3, 5, 1, 2);
		AIAgent first = CharacterTests.Spawn(level, AIAgentType.WarriorEnemy, 1, 4);
		AIAgent second = CharacterTests.Spawn(level, AIAgentType.GruntEnemy, 1, 0);
		PlayAsKai();
		Character player = Begin();
		var playing = (GameControllerStatePlaying)GameController.Instance.currentState;
		playing.SpinjitzuCount = 1;
		FramesUntil(150, () => Combat.NumEnemies == 2 && player.CurrentStateNameHash() == StateHash.duelling);
		AIAgent attacker = Combat.CurrentAttacker, other = attacker == first ? second : first;
		int health = attacker.Character.Health;

		NinjaActionGUI actions = Object.FindObjectOfType<NinjaActionGUI>();
		actions.frameButton.onClick.Invoke();
		Harness.Frames(2);

		Assert.Equal(0, playing.SpinjitzuCount);
		Assert.Equal("0", actions.spinjitzuCount.text);
		Assert.True(player.IsInSpinjitzu());
		Assert.Equal(System.Math.Max(0, health - 100), attacker.Character.Health);
		Assert.Equal(AIAgentState.Scared, other.State);
		Assert.Equal(GamePlayerState.Exploring, GamePlayer.Instance.State);
		Assert.Equal(0, Combat.NumEnemies);
		FramesUntil(30, () => Object.FindObjectsOfType<SpinjitzuAudio>().Length == 1);
		Assert.False(Harness.Logged("Unknown elemental power"));

		FramesUntil((int)((player.SpinjitzuDuration + 3) * 30), () => !player.IsInSpinjitzu() && player.GetComponent<Spinjitzu>() == null);
		Assert.Empty(Object.FindObjectsOfType<SpinjitzuAudio>());
		actions.frameButton.onClick.Invoke();
		Harness.Frames(1);
		Assert.False(player.IsInSpinjitzu());
	}

	// Tapping an enemy that has not seen the player: with the katana the player runs up and strikes; with the
	// shuriken (hot key 2) it throws one, which flies to the enemy.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ATappedEnemyIsKilledByASneakAttack(bool ranged)
	{
		Level level = CharacterTests.World(3, 6, 1, 0);
		AIAgent enemy = CharacterTests.Spawn(level, AIAgentType.GruntEnemy, 1, 3);
		Character player = Begin();
		if (ranged)
		{
			Harness.Press(KeyCode.Alpha2);
			Assert.Equal(WeaponType.Shuriken, player.GetWeapon().type);
		}
		Assert.False(enemy.GetComponentInChildren<AIController>().CanSeePlayer());

		Harness.Tap(Camera.main.WorldToScreenPoint(enemy.Character.transform.position + Vector3.up * 0.5f));
		Assert.Equal(ranged ? StateHash.rangedSneakAttackAnticipation : StateHash.preparingSneakAttack, player.CurrentStateNameHash());
		FramesUntil(90, () => enemy.State == AIAgentState.Dead);

		Assert.Equal(GamePlayerState.Exploring, GamePlayer.Instance.State);
		Assert.Equal(ranged, Harness.Logged("HIT ENEMY"));
		Assert.Equal(ranged ? 1 : 2, player.GetWeapon().ProjectileShots);
		Assert.Equal(ranged, player.transform.position.x < 1f);
		Assert.True(Popup("DAMTYPE_STEALTH"));
	}

	// The player stands on a bell tower at the edge of the grid, so the fight is centred on the first open side; the
	// side off the grid used to be tested as a node and threw, so the enemy could never start the fight.
	[Fact]
	public void APlayerOnABellTowerAtTheEdgeFightsFromTheFirstOpenSide()
	{
		Level level = CharacterTests.World(1, 5, 0, 1);
		level.Nodes[0, 1].AddObjectType(LevelNodeObjectType.BellTower, level.ChunkDB);
		AIAgent enemy = CharacterTests.Spawn(level, AIAgentType.GruntEnemy, 0, 4);
		Character player = Begin();

		Assert.True(Combat.CanGetCombatSlots());
		FramesUntil(150, () => player.CurrentStateNameHash() == StateHash.duelling);
		Assert.Same(level.Nodes[0, 2], Combat.PlayerCombatSlot);
		Assert.Same(level.Nodes[0, 2], player.CurrentPositionNode);
		Assert.Same(enemy, Combat.CurrentAttacker);
		Assert.Same(level.Nodes[0, 3], Combat.GetCombatSlotByAgent(enemy).levelNode);
	}

	// A spectator killed on its way to its place (by a trap, say) held that place for good, so once the fighters were
	// beaten the fight could not end.
	[Fact]
	public void ASpectatorKilledOnItsWayNoLongerHoldsTheFightOpen()
	{
		Level level = CharacterTests.World(5, 5, 2, 2);
		AIAgent[] enemies = new[] { (0, 0), (0, 4), (4, 0), (4, 4), (0, 2) }.Select(p => CharacterTests.Spawn(level, AIAgentType.GruntEnemy, p.Item1, p.Item2)).ToArray();
		foreach (AIAgent enemy in enemies)
			enemy.health = 50;
		Character player = Begin();
		FramesUntil(150, () => Combat.NumSpectators == 1);
		AIAgent spectator = enemies.Single(e => Combat.GetCombatSlotByAgent(e) == null);
		Assert.Equal(StateHash.preparingCombat, spectator.Character.CurrentStateNameHash());

		spectator.Character.TakeDamage(1000, spectator.Character.transform.position, DamageType.Trap);
		TapThroughTheFight(player, 900, () => enemies.All(e => e.State == AIAgentState.Dead));
		Harness.Frames(2);

		Assert.Equal(0, Combat.NumSpectators);
		Assert.Equal(GamePlayerState.Exploring, GamePlayer.Instance.State);
	}

	// Every caller colours the trail before testing that there is one (EnemyAttackSuccess_enemy says so): a weapon
	// without a trail threw there, which cut short the result states (a hit then no longer counted in the streak).
	[Fact]
	public void AWeaponWithoutATrailIsLeftUncoloured()
	{
		CharacterTests.World(1, 3, 0, 0);
		Character player = Begin();
		Combat.SetWeaponTrailColor(player, null, DamageType.PerfectAttack);
		Combat.SetWeaponTrailColor(player, null, DamageType.PrimaryAttack);
	}
}
