/*
 * Holds Animator.StringToHash values for the animator's state names, filled by Initialize, plus a
 * dictionary that turns each hash back into a readable label.
 */
using UnityEngine;
using System.Collections.Generic;

public static class StateHash
{
	/// <summary>
	/// Every field stays 0 until Initialize runs, so Initialize must be called before any of them
	/// are read.
	/// </summary>
	public static int idle;
	public static int moving;
	public static int climbing;
	public static int dismantling;
	public static int trapped;
	public static int performSneakAttack;
	public static int preparingSneakAttack;
	public static int hiding;
	public static int preparingCombat;
	public static int dead;
	public static int enemyAlerted;
	public static int tigersprinting;
	public static int combatReady;
	public static int duelling;
	
	/// <summary>
	/// Hashes for the states of an attack exchange between player and enemy: the option, success,
	/// blocked and perfect outcomes.
	/// </summary>
	public static int enemyAttackOption;
	public static int playerAttackOption;
	public static int enemyAttackSuccess; 
	public static int enemyAttackBlocked; 
	public static int enemyAttackBlockedPerfect; 
	public static int playerAttackSuccess; 
	public static int playerAttackBlocked;
	public static int playerAttackPerfect;
	
	public static int missionEnding;
	
	/// <summary>
	/// Hashes for the secondary attack states and the Spinjitzu sequence.
	/// </summary>
	public static int secondaryAttack;
	public static int secondaryAttackHit;
	public static int secondaryAttackBlocked;
	public static int prepareSpinjitzu;
	public static int spintitzu;
	public static int endSpinjitzu;
	public static int enemyScared;
	public static int smoke;
	
	public static int sleep;
	public static int wakingUp;
	
	public static int spectatingCombat;
	
	/// <summary>
	/// Hashes for the swing-hit states: preparation, then success or failure.
	/// </summary>
	public static int preparingSwingHit;
	public static int swingHitSuccess;
	public static int swingHitFailed;
	
	/// <summary>
	/// Hashes for the ranged sneak attack and its anticipation state.
	/// </summary>
	public static int rangedSneakAttack;
	public static int rangedSneakAttackAnticipation;
	
	/// <summary>
	/// Keyed by hash; the value is a label that usually drops the spaces of the hashed string, e.g.
	/// the hash of "Preparing Combat" maps to "PreparingCombat".
	/// </summary>
	public static Dictionary<int, string> hashToName = new Dictionary<int, string>();
	
	
	/// <summary>
	/// Each state is hashed with Animator.StringToHash, which must receive the state name exactly
	/// as written in the animator, and the hash is registered in hashToName.
	/// </summary>
	public static void Initialize()
	{
		// Clearing first lets Initialize run again: Dictionary.Add throws ArgumentException on a
		// key already present, so re-adding without the clear would fail on the first entry.
		hashToName.Clear();
		
		idle = Animator.StringToHash("Idle");
		hashToName.Add(idle, "Idle");
		
		moving = Animator.StringToHash("Moving");
		hashToName.Add(moving, "Moving");
		
		climbing = Animator.StringToHash("Climbing");
		hashToName.Add(climbing, "Climbing");
		
		dismantling = Animator.StringToHash("Dismantling");
		hashToName.Add(dismantling, "Dismantling");
		
		trapped = Animator.StringToHash("Trapped");
		hashToName.Add(trapped, "Trapped");
		
		// The hashed name and the stored label differ here: "Performing Sneak Attack" is hashed
		// while "PerformingSneakAttack" is the label.
		performSneakAttack = Animator.StringToHash("Performing Sneak Attack");
		hashToName.Add(performSneakAttack, "PerformingSneakAttack");
		
		preparingSneakAttack = Animator.StringToHash("Preparing Sneak Attack");
		hashToName.Add(preparingSneakAttack, "PreparingSneakAttack");
		
		hiding = Animator.StringToHash("Hiding");
		hashToName.Add(hiding, "Hiding");
		
		preparingCombat = Animator.StringToHash("Preparing Combat");
		hashToName.Add(preparingCombat, "PreparingCombat");
		
		dead = Animator.StringToHash("Dead");
		hashToName.Add(dead, "Dead");
		
		enemyAlerted = Animator.StringToHash("Enemy Alerted");
		hashToName.Add(enemyAlerted, "EnemyAlerted");
		
		tigersprinting = Animator.StringToHash("Tigersprinting");
		hashToName.Add(tigersprinting,"Tigersprinting");
		
		// This label keeps its space, unlike most others.
		combatReady = Animator.StringToHash("Combat Ready");
		hashToName.Add(combatReady, "Combat Ready");
		
		duelling = Animator.StringToHash("Duelling");
		hashToName.Add(duelling, "Duelling");
		
		enemyAttackOption = Animator.StringToHash("Enemy Attack Option");
		hashToName.Add(enemyAttackOption, "EnemyAttackOption");
		
		playerAttackOption = Animator.StringToHash("Player Attack Option");
		hashToName.Add(playerAttackOption, "PlayerAttackOption");
		
		enemyAttackSuccess = Animator.StringToHash("Enemy Attack Success");
		hashToName.Add(enemyAttackSuccess, "EnemyAttackSuccess");
		
		enemyAttackBlocked = Animator.StringToHash("Enemy Attack Blocked");
		hashToName.Add(enemyAttackBlocked, "EnemyAttackBlocked");
		
		enemyAttackBlockedPerfect = Animator.StringToHash("Enemy Attack Blocked Perfect");
		hashToName.Add(enemyAttackBlockedPerfect, "EnemyAttackBlockedPerfect");
		
		playerAttackSuccess = Animator.StringToHash("Player Attack Success");
		hashToName.Add(playerAttackSuccess, "PlayerAttackSuccess");
		
		playerAttackBlocked = Animator.StringToHash("Player Attack Blocked");
		hashToName.Add(playerAttackBlocked, "PlayerAttackBlocked");
		
		playerAttackPerfect = Animator.StringToHash("Player Attack Perfect");
		hashToName.Add(playerAttackPerfect, "PlayerAttackPerfect");
		
		missionEnding = Animator.StringToHash("Mission Ending");
		hashToName.Add(missionEnding, "MissionEnding");
		
		secondaryAttack = Animator.StringToHash("Secondary Attack");
		hashToName.Add(secondaryAttack, "SecondaryAttack");
		
		secondaryAttackHit = Animator.StringToHash("Secondary Attack Hit");
		hashToName.Add(secondaryAttackHit, "SecondaryAttackHit");
		
		secondaryAttackBlocked = Animator.StringToHash("Secondary Attack Blocked");
		hashToName.Add(secondaryAttackBlocked, "SecondaryAttackBlocked");
		
		prepareSpinjitzu = Animator.StringToHash("Prepare Spinjitzu");
		hashToName.Add(prepareSpinjitzu, "PrepareSpinjitzu");
		
		// The field is named spintitzu but hashes "Spinjitzu".
		spintitzu = Animator.StringToHash("Spinjitzu");
		hashToName.Add(spintitzu, "Spinjitzu");
		
		endSpinjitzu = Animator.StringToHash("End Spinjitzu");
		hashToName.Add(endSpinjitzu, "EndSpinjitzu");
		
		enemyScared = Animator.StringToHash("Enemy Scared");
		hashToName.Add(enemyScared, "EnemyScared");
		
		smoke = Animator.StringToHash("Smoke");
		hashToName.Add(smoke, "Smoke");
		
		sleep = Animator.StringToHash("Sleep");
		hashToName.Add(sleep, "Sleep");
		
		wakingUp = Animator.StringToHash("Waking up");
		hashToName.Add(wakingUp, "WakingUp");
		
		spectatingCombat = Animator.StringToHash("Spectating Combat");
		hashToName.Add(spectatingCombat, "SpectatingCombat");
		
		preparingSwingHit = Animator.StringToHash("Preparing Swing Hit");
		hashToName.Add(preparingSwingHit, "PreparingSwingHit");
		
		swingHitSuccess = Animator.StringToHash("Swing Hit Success");
		hashToName.Add(swingHitSuccess, "SwingHitSuccess");
		
		// StringToHash is case-sensitive, so "Swing hit Failed", with its lowercase "hit", gives a
		// different value from other spellings and has to match the state's name as written.
		swingHitFailed = Animator.StringToHash("Swing hit Failed");
		hashToName.Add(swingHitFailed, "SwingHitFailed");
		
		rangedSneakAttack = Animator.StringToHash("Ranged Sneak Attack");
		hashToName.Add(rangedSneakAttack, "RangedSneakAttack");
		
		// Because every key goes through Add, two names hashing to the same value would also make
		// Initialize throw.
		rangedSneakAttackAnticipation = Animator.StringToHash("Ranged Sneak Attack Anticipation");
		hashToName.Add(rangedSneakAttackAnticipation, "RangedSneakAttackAnticipation");
	}
}
