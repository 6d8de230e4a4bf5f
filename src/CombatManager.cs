/*
 * Runs close combat between the player and level enemies on a grid of level nodes.
 * InitializeCombat claims up to four neighbouring nodes as combat slots and up to eight nearby
 * nodes as spectator slots, and enemies then claim and free them through the Request and Release
 * methods. UpdateCombat drives a stage machine whose transitions wait on both the player's and the
 * current attacker's animator states. One current attacker duels the player while a separate
 * secondary attacker can interrupt, and a 0–1 duelling status pushed in from outside decides who
 * wins each duel. Consecutive successful player attacks grow a damage multiplier that feeds the
 * player damage formula and the weapon trail alpha, and Reset clears the slots and combo state so
 * the next InitializeCombat starts fresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatManager : MonoBehaviour {
    /// <summary>
    /// Combat slots are the orthogonal neighbours of the player's combat node where an enemy may
    /// stand to fight, and only enemies in these slots can become CurrentAttacker. Entries are
    /// added in InitializeCombat and removed only by Reset, while releasing a slot just clears its
    /// occupant.
    /// </summary>
    private List<EnemyCombatSlot> enemyCombatSlots = new List<EnemyCombatSlot>();
    /// <summary>
    /// Spectator slots are nearby waiting nodes. An occupant here counts toward NumSpectators and
    /// keeps the combat going, but it cannot become CurrentAttacker from this slot.
    /// </summary>
    private List<EnemyCombatSlot> enemySpectatorSlots = new List<EnemyCombatSlot>();
    /// <summary>
    /// Node the player fights from: the player's own node or, when that node is blocked, an open
    /// neighbour chosen by GetPlayerCombatSlot. Every slot position is measured from it, so it must
    /// be set before slots are built or checked.
    /// </summary>
    private LevelNode playerCombatPos;
    private AIAgent currentAttacker;
    private AIAgent secondaryAttacker;

    /// <summary>
    /// Last value passed to ReportResult, used to tell a repeated player hit from a fresh one.
    /// </summary>
    private CombatResult prevResult;
    /// <summary>
    /// Duel balance from 0 to 1, starting at the midpoint. UpdateDuelling gives the duel to the
    /// enemy at 0 and to the player at 1, and it returns to 0.5 whenever the CurrentAttacker
    /// property is assigned or a new attack starts.
    /// </summary>
    private float duellingStatus = 0.5f;
    /// <summary>
    /// Combo multiplier kept between 1.0 and 2.0 by ReportResult and applied in
    /// GetPlayerDamageAmount.
    /// </summary>
    private float damageMultiplier = 1.0f;
    /// <summary>
    /// Refreshed every frame while a secondary attacker exists, so once it clears this holds
    /// roughly the time that attack ended.
    /// </summary>
    private float secondaryAttackTime;

    /// <summary>
    /// Count of successive successful player attacks; it also sets the alpha of the player's weapon
    /// trail.
    /// </summary>
    public int consecutiveHits = 1;
    public int consecutiveEnemyAttackOptions = 0;
    public float combatTimeout = 5f;
    /// <summary>
    /// Set to Time.time in InitializeCombat.
    /// </summary>
    public float combatStartTime;
    private float secondaryAttackGraceDuration = 1.0f;

    private Character playerCharacter;

    private CombatStage stage;

    public LevelNode PlayerCombatSlot {
        get { return playerCombatPos; }
    }

    public float DuellingStatus {
        get { return duellingStatus; }
        // Clamped so callers may add or subtract freely, and UpdateDuelling's checks for <= 0 and
        // >= 1 then meet exactly at the ends.
        set { duellingStatus = Mathf.Clamp01(value); }
    }
    public float TimeSinceLastSecondaryAttack {
        // Stays near zero while a secondary attacker is active, because Update keeps moving the
        // timestamp forward.
        get { return Time.time - this.secondaryAttackTime; }
    }

    public EnemyCombatSlot[] EnemyCombatSlots {
        // Returns a new array on each call, but the slot objects are shared, so changing a slot's
        // occupant through it changes the manager's state.
        get { return enemyCombatSlots.ToArray(); }
    }

    public EnemyCombatSlot[] EnemySpectatorSlots {
        get { return enemySpectatorSlots.ToArray(); }
    }

    public float SecondaryAttackGraceDuration {
        get { return secondaryAttackGraceDuration; }
    }

    public float DamageMultiplier {
        get { return damageMultiplier; }
    }

    /// <summary>
    /// Returns the combat slot whose occupant is the agent's character, or null when the agent
    /// holds none, including when it only holds a spectator slot.
    /// </summary>
    public EnemyCombatSlot GetCombatSlotByAgent(AIAgent agent) {
        foreach(EnemyCombatSlot slot in enemyCombatSlots) {
            if(slot.occupiedBy == agent.Character) {
                return slot;
            }
        }
        return null;
    }

    void Update() {
        // The player character is cached lazily, once both the player and its character exist.
        // GetPlayerCombatSlot, InitializeCombat and UpdateCombat dereference it, so they rely on
        // this having run first.
        if(playerCharacter == null && GamePlayer.Instance.Player != null && GamePlayer.Instance.Player.Character != null) {
            playerCharacter = GamePlayer.Instance.Player.Character;
        }

        if(secondaryAttacker != null)
        {
            secondaryAttackTime = Time.time;
        }

    }

    /// <summary>
    /// Counts occupied combat slots, not living enemies; a dead occupant drops out of this count
    /// only after UpdateCombat frees its slot.
    /// </summary>
    public int NumEnemies {
        get {
            int ret = 0;
            foreach(EnemyCombatSlot slot in enemyCombatSlots) {
                if(slot.IsOccupied) {
                    ret++;
                }
            }
            return ret;
        }
    }

    public int NumSpectators {
        get {
            int ret = 0;
            foreach(EnemyCombatSlot slot in enemySpectatorSlots) {
                if(slot.IsOccupied) {
                    ret++;
                }
            }
            return ret;
        }
    }


    public AIAgent CurrentAttacker {
        get { return currentAttacker; }
        // A non-null attacker must occupy a combat slot, otherwise the value is ignored after an
        // error log. Replacing one attacker with another is still accepted after logging an error.
        // Any accepted assignment, including null, resets the duel to 0.5, and a non-null one
        // starts InitiatePrimaryAttack.
        set {
            if(currentAttacker != null && value != null)
            {
                Debug.LogError("Did have CurrentAttacker before - Previous attacker in UNKNOWN STATE! FIX!");
            }
            if(value != null)
            {
                bool valueInSlot = false;
                foreach(EnemyCombatSlot combatSlot in enemyCombatSlots)
                {
                    if(combatSlot.occupiedBy != null && combatSlot.occupiedBy == value.Character)
                    {
                        valueInSlot = true;
                        break;
                    }
                }

                if(valueInSlot == false)
                {
                    Debug.LogError("Setting CurrentAttacker with enemy that HAS NO ENEMY-COMBAT-SLOT!!! Bailing out");
                    return;
                }
            }
            currentAttacker = value;
            duellingStatus = 0.5f;

            if(currentAttacker != null) {
                StartCoroutine(InitiatePrimaryAttack());
            }
        }
    }

    public AIAgent SecondaryAttacker {
        get { return secondaryAttacker; }
        // The old secondary attacker's emoticon is cleared first. A non-null value restarts the
        // secondary timestamp and fires its initiation trigger through InitiateSecondaryAttack.
        // While it is non-null, UpdateDuelling switches the stage to SecondaryAttack, and the
        // stage returns to CombatReady once it is set back to null.
        set {
            if(secondaryAttacker != null) {
                secondaryAttacker.EmoticonGUI.SetEmoticon( EmoticonGUIType.None );
            }
            secondaryAttacker = value;
            if(secondaryAttacker != null) {
                secondaryAttackTime = Time.time;
                StartCoroutine( InitiateSecondaryAttack() );
            }
        }
    }


    /**
        1. Can only use empty nodes
        
        2. Can not use nodes with no passage
        3. The player may not stand on top of a combat slot
            - The combat slot should be one of: N,E,W,S around the player
            - This allows the player to stand in a corner and block with 2 sides - or on a block wide corridor, and block with 3 sides, etc...
        
        4. No items can be in the node, except for levelNodeObjectTypes:
            - Key
            - Studs
            - StartFlag
            - Enemies (whatever we have of legal enemies)
    */
    public bool CanUseAsCombatOrSpectatorSlot(LevelNode node, LevelDirection dir) {
        // A node qualifies when it exists, has the same elevation as the player's combat node, and
        // the edge between the two is open from both sides: dir leaves the player's node and the
        // opposite direction leaves the candidate. playerCombatPos must already be set, because it
        // is read unconditionally here.
        if(node != null && node.Elevation == playerCombatPos.Elevation 
            && node.GetNodeEdgeValue(LevelHelper.OppositeDirection(dir)) == 0 
                && playerCombatPos.GetNodeEdgeValue(dir) == 0) {
            if(node.ObjectTypes.Count == 0) {
                return true;
            }
            // A node that holds objects passes if at least one listed pickup, start flag or enemy
            // type is among them; the check looks only for the presence of these types.
            if(node.ObjectTypes.Contains(LevelNodeObjectType.Key) 
                || node.ObjectTypes.Contains(LevelNodeObjectType.Studs)
                || node.ObjectTypes.Contains(LevelNodeObjectType.StartFlag)
                || node.ObjectTypes.Contains(LevelNodeObjectType.ConstrictaiBossEnemy)
                || node.ObjectTypes.Contains(LevelNodeObjectType.FangpyreBossEnemy)
                || node.ObjectTypes.Contains(LevelNodeObjectType.GruntEnemy)
                || node.ObjectTypes.Contains(LevelNodeObjectType.HypnobraiBossEnemy)
                || node.ObjectTypes.Contains(LevelNodeObjectType.ScoutEnemy)
                || node.ObjectTypes.Contains(LevelNodeObjectType.SnakeBossEnemy)
                || node.ObjectTypes.Contains(LevelNodeObjectType.VenomariBossEnemy)
                || node.ObjectTypes.Contains(LevelNodeObjectType.WarriorEnemy)
                ) {
                    return true;
                }
        }
        return false;
    }

    public bool CanGetCombatSlots() {
        bool ret = false;
        // Returns true as soon as one of the four directions yields a usable combat slot. As a
        // side effect it stores the player's combat node in playerCombatPos, and it returns false
        // when the player's node is blocked with no open neighbour. The loop relies on North
        // through West being consecutive enum values.
        for(LevelDirection dir = LevelDirection.North; dir <= LevelDirection.West; dir++) {
            playerCombatPos = GetPlayerCombatSlot();
            if(playerCombatPos == null) {
                return false;
            }
            LevelNode slotCandidate = LevelHelper.GetNeighbourAt(new LevelPoint(playerCombatPos.Row, playerCombatPos.Col), dir, GamePlayer.Instance.Level.Nodes, false);
            ret = CanUseAsCombatOrSpectatorSlot(slotCandidate, dir);
            if(ret == true) {
                break;
            }
        }
        return ret;
    }

    //3. The player may not stand on top of a combat slot
    //- The combat slot should be one of: N,E,W,S around the player
    //- This allows the player to stand in a corner and block with 2 sides - or on a block wide corridor, and block with 3 sides, etc..
    private LevelNode GetPlayerCombatSlot() {
        // When the player's own node holds a blocking prop, the combat node becomes the first
        // unblocked neighbour, in enum order from North to West, that is reached through an open
        // edge. Null means no such neighbour exists.
        if(LevelNodeBlockedForPlayerCombat(playerCharacter.CurrentPositionNode)) {
            for(LevelDirection dir = LevelDirection.North; dir <= LevelDirection.West; dir++) {
                LevelNode slotCandidate = LevelHelper.GetNeighbourAt(new LevelPoint(playerCharacter.CurrentPositionNode.Row, playerCharacter.CurrentPositionNode.Col), dir, GamePlayer.Instance.Level.Nodes, false);
                if(slotCandidate != null && !LevelNodeBlockedForPlayerCombat(slotCandidate) && playerCharacter.CurrentPositionNode.GetNodeEdgeValue(dir) == 0) {
                    return slotCandidate;
                }
            }
            return null;
        }
        return playerCharacter.CurrentPositionNode;
    }

    /// <summary>
    /// Bell towers, every crystal shard type, lamp posts and trees block a node; any one of them is
    /// enough.
    /// </summary>
    private bool LevelNodeBlockedForPlayerCombat(LevelNode node) {
        if(node.ObjectTypes.Contains(LevelNodeObjectType.BellTower) 
                || node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard)
                || node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_earth)
                || node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_electricity)
                || node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_energy)
                || node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_fire)
                || node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_ice)
                || node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_water)
                || node.ObjectTypes.Contains(LevelNodeObjectType.LampPost)
                || node.ObjectTypes.Contains(LevelNodeObjectType.Tree)
           ) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds the slot lists around the player. It appends without clearing, so Reset must have run
    /// since the previous combat or the slots would be duplicated. GetPlayerCombatSlot must not
    /// return null here, because the loops below dereference playerCombatPos.
    /// </summary>
    public void InitializeCombat() {
        combatStartTime = Time.time;
        playerCombatPos = GetPlayerCombatSlot();
        damageMultiplier = 1f;
        secondaryAttackTime = Time.time;

        // Combat slots are the orthogonal neighbours that pass CanUseAsCombatOrSpectatorSlot, so
        // there are at most four; walls and closed edges reduce the count.
        for(LevelDirection dir = LevelDirection.North; dir <= LevelDirection.West; dir++) {
            LevelNode slot = LevelHelper.GetNeighbourAt(new LevelPoint(playerCombatPos.Row, playerCombatPos.Col), dir, GamePlayer.Instance.Level.Nodes, false);
            if(CanUseAsCombatOrSpectatorSlot(slot, dir)) {
                enemyCombatSlots.Add(new EnemyCombatSlot(slot));
            }
        }

        // spectator slots
        for(int i = -1; i <= 1; i += 2) {
            for(int j = -1; j <= 1; j += 2) {
                if(LevelHelper.PointInsideBounds(new LevelPoint(
                            playerCombatPos.Row + i, playerCombatPos.Col + j), GamePlayer.Instance.Level.Nodes) &&
                            GamePlayer.Instance.Level.Nodes[
                                    playerCombatPos.Row + i, playerCombatPos.Col + j].Elevation == playerCombatPos.Elevation &&
                                GamePlayer.Instance.Level.Nodes[playerCombatPos.Row + i, playerCombatPos.Col + j].ObjectTypes.Count == 0) {
                    enemySpectatorSlots.Add(
                        new EnemyCombatSlot(GamePlayer.Instance.Level.Nodes[playerCombatPos.Row + i, playerCombatPos.Col + j]));
                }
            }
        }
        for(int i = -2; i <= 2; i += 4) {
            if(LevelHelper.PointInsideBounds(new LevelPoint(
                        playerCombatPos.Row + i, playerCombatPos.Col), GamePlayer.Instance.Level.Nodes) &&
                        GamePlayer.Instance.Level.Nodes[
                                playerCombatPos.Row + i, playerCombatPos.Col].Elevation == playerCombatPos.Elevation &&
                            GamePlayer.Instance.Level.Nodes[playerCombatPos.Row + i, playerCombatPos.Col].ObjectTypes.Count == 0) {
                enemySpectatorSlots.Add(
                    new EnemyCombatSlot(GamePlayer.Instance.Level.Nodes[playerCombatPos.Row + i, playerCombatPos.Col]));
            }
        }
        for(int i = -2; i <= 2; i += 4) {
            if(LevelHelper.PointInsideBounds(new LevelPoint(
                        playerCombatPos.Row, playerCombatPos.Col + i), GamePlayer.Instance.Level.Nodes) &&
                        GamePlayer.Instance.Level.Nodes[
                                playerCombatPos.Row, playerCombatPos.Col + i].Elevation == playerCombatPos.Elevation &&
                            GamePlayer.Instance.Level.Nodes[playerCombatPos.Row, playerCombatPos.Col + i].ObjectTypes.Count == 0) {
                enemySpectatorSlots.Add(
                    new EnemyCombatSlot(GamePlayer.Instance.Level.Nodes[playerCombatPos.Row, playerCombatPos.Col + i]));
            }
        }
        // Sets the field directly rather than through CurrentAttacker, so no duel reset or
        // coroutine happens here.
        currentAttacker = null;

        // The prepare trigger and the cleared paths stop the player moving. Stage Preparing then
        // waits in UpdatePreparing for combat-ready animator states.
        playerCharacter.Animator.SetTrigger(TriggerHash.combatPrepare);
        playerCharacter.ResetPath();
        playerCharacter.PlannedPath.Clear();
        this.stage = CombatStage.Preparing;
    }

    /// <summary>
    /// Exit checks, dead-occupant cleanup, player death and spinjitzu handling all run before the
    /// stage update, so the stage handlers run only after dead occupants have been freed.
    /// </summary>
    public void UpdateCombat() {
        // Combat ends quietly once nothing is engaged or waiting and the player animator is back
        // in idle; Reset then clears all slots.
        if(currentAttacker == null && secondaryAttacker == null && NumEnemies == 0 && NumSpectators == 0 
                && playerCharacter.CurrentStateNameHash() == StateHash.idle) {
            GamePlayer.Instance.SetState(GamePlayerState.Exploring);
            Reset();
            return;
        }
        if(currentAttacker != null && currentAttacker.Character.IsDead())
        {
            ReleaseEnemyCombatSlot(currentAttacker.Character);
        }

        // Releasing inside these loops only clears occupant fields and never changes the lists, so
        // the enumeration stays valid.
        foreach(EnemyCombatSlot combatSlot in enemyCombatSlots)
        {
            if(combatSlot.IsOccupied && combatSlot.occupiedBy.IsDead())
            {
                ReleaseEnemyCombatSlot(combatSlot.occupiedBy);
            }
        }
        foreach(EnemyCombatSlot spectatorSlot in enemySpectatorSlots)
        {
            if(spectatorSlot.IsOccupied && spectatorSlot.occupiedBy.IsDead())
            {
                spectatorSlot.occupiedBy = null;
            }
        }
             

        // On player death each engaged enemy gets a reset trigger and loses its slot before the
        // manager leaves combat and shows the lost event. Spectators are not touched here, but
        // Reset clears their slots anyway.
        if(playerCharacter.IsDead()) {
            foreach(EnemyCombatSlot combatSlot in enemyCombatSlots) {
                if(combatSlot.IsOccupied) {
                    combatSlot.occupiedBy.Animator.SetTrigger(TriggerHash.reset);
                    ReleaseEnemyCombatSlot(combatSlot.levelNode);
                }
            }
            GamePlayer.Instance.SetState(GamePlayerState.Exploring);
            playerCharacter.ShowCombatEventType(CombatSpecialEventType.CombatLost);
            Reset();
            return;
        }
        // Spinjitzu ends combat at once: the current attacker takes 100 spinjitzu damage, engaged
        // enemies are set to Scared and freed, and the game returns to exploring. Each occupant's
        // agent is read through its AIController.
        if(playerCharacter.IsInSpinjitzu()) {
            if(this.CurrentAttacker != null) {
                this.CurrentAttacker.Character.TakeDamage(100, playerCharacter.transform.position, DamageType.Spinjitzu);
            }
            foreach(EnemyCombatSlot combatSlot in enemyCombatSlots) {
                if(combatSlot.IsOccupied) {
                    combatSlot.occupiedBy.Animator.SetTrigger(TriggerHash.combatEnd);
                    ((combatSlot.occupiedBy.Controller as AIController)).agent.SetState(AIAgentState.Scared);
                    ReleaseEnemyCombatSlot(combatSlot.levelNode);
                }
            }
            GamePlayer.Instance.SetState(GamePlayerState.Exploring);
            Reset();
            return;
        }

        // Stages run Preparing to CombatReady to Duelling. Duelling then leads to SecondaryAttack,
        // EnemyAttackOption or PlayerAttackOption, and each of those leads back to CombatReady.
        // Each handler advances only when the animators reach the matching state.
        switch(stage) {
            case CombatStage.Preparing:
                UpdatePreparing();
                break;
            case CombatStage.CombatReady:
                UpdateCombatReady();
                break;
            case CombatStage.Duelling:
                UpdateDuelling();
                break;
            case CombatStage.EnemyAttackOption:
                UpdateEnemyAttackOption();
                break;
            case CombatStage.PlayerAttackOption:
                UpdatePlayerAttackOption();
                break;
            case CombatStage.SecondaryAttack:
                UpdateSecondaryAttack();
                break;
        }

        // This check runs after the stage update, so slots freed this frame end combat with the
        // combat-end trigger and, if the player lives, a win event. Reset then waits for the idle
        // check at the top of UpdateCombat.
        if(NumEnemies == 0 && NumSpectators == 0) {
            GamePlayer.Instance.SetState(GamePlayerState.Exploring);
            playerCharacter.Animator.SetTrigger(TriggerHash.combatEnd);
            if (!playerCharacter.IsDead()) {
                playerCharacter.ShowCombatEventType(CombatSpecialEventType.CombatWon);
            }
        }
    }


    /// <summary>
    /// The stage advances once the player and at least one slotted enemy are combat ready. Until
    /// then the prepare trigger is fired again whenever the player's animator has left both
    /// preparing states and is not mid-transition, so an interrupted prepare animation is retried.
    /// </summary>
    private void UpdatePreparing() {
        if(IsCombatReady()) {
            stage = CombatStage.CombatReady;
        }
        if(playerCharacter.CurrentStateNameHash() != StateHash.preparingCombat
               && playerCharacter.CurrentStateNameHash() != StateHash.combatReady
               && !playerCharacter.Animator.IsInTransition(0)) {
            playerCharacter.Animator.SetTrigger(TriggerHash.combatPrepare);
        }
    }

    /// <summary>
    /// There are three cases. If the animators are already duelling, only the stage catches up. If
    /// an attacker exists, it may start an attack only when both sides are in combat ready. If
    /// there is no attacker, the first combat-ready slot occupant is promoted, and through the
    /// property setter this also starts InitiatePrimaryAttack.
    /// </summary>
    private void UpdateCombatReady() {
        bool validCombatState = false;
        if(IsDuelling()) {
            stage = CombatStage.Duelling;
        }
        else if(CurrentAttacker != null) {
            if(CurrentAttacker.Character.CurrentStateNameHash() == StateHash.combatReady
                 && playerCharacter.CurrentStateNameHash() == StateHash.combatReady) {
                validCombatState = true;
            }
        }
        else {
            AIAgent newCurrentAttacker = SelectNewCurrentAttacker();
            if(newCurrentAttacker != null) {
                CurrentAttacker = newCurrentAttacker;
                validCombatState = true;
            }
        }

        // Starting an attack fires enemyAttack on both animators and restarts the duel at its
        // midpoint.
        if(validCombatState) {
            CurrentAttacker.Character.Animator.SetTrigger(TriggerHash.enemyAttack);
            playerCharacter.Animator.SetTrigger(TriggerHash.enemyAttack);
            duellingStatus = 0.5f;
            stage = CombatStage.Duelling;
        }
        else if(NumEnemies == 0 && NumSpectators == 0) {
            playerCharacter.Animator.SetTrigger(TriggerHash.combatEnd);
            GamePlayer.Instance.SetState(GamePlayerState.Exploring);
        }
    }

    private void UpdateDuelling() {
        if(IsSecondaryAttack()) {
            stage = CombatStage.SecondaryAttack;
        }
        // Duel results are evaluated only while no secondary attack runs and neither animator is
        // mid-transition, so the trigger is not fired twice.
        else if(CurrentAttacker.Character.Animator.IsInTransition(0) || playerCharacter.Animator.IsInTransition(0)) {
        }
        else {
            // An enemy duel win is not resolved while the duelling briefing is unseen: the duel
            // restarts at 0.5 and the game is paused by setting Time.timeScale to 0. The briefing
            // is marked complete only in the player-win branch below.
            if(duellingStatus <= 0.0f) {
                if(GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.Duelling) == false) {
                    this.duellingStatus = 0.5f;
                    Time.timeScale = 0;
                }
                else {
                    CurrentAttacker.Character.Animator.SetTrigger(TriggerHash.duellingWon);
                    playerCharacter.Animator.SetTrigger(TriggerHash.duellingLost);
                    stage = CombatStage.EnemyAttackOption;
                }
            }
            // A player win fires the opposite triggers and moves on to the player attack option.
            // Both checks read the same clamped value, so at most one of them passes in a frame.
            if(duellingStatus >= 1.0f) {
                if(GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.Duelling) == false) {
                    GameController.Instance.PlayerProfile.BriefingComplete(PlayerBriefingType.Duelling);
                }
                CurrentAttacker.Character.Animator.SetTrigger(TriggerHash.duellingLost);
                playerCharacter.Animator.SetTrigger(TriggerHash.duellingWon);
                stage = CombatStage.PlayerAttackOption;
            }
        }
    }

    /// <summary>
    /// Waits for the player and an enemy to return to combat ready before the next attack is
    /// chosen.
    /// </summary>
    private void UpdateEnemyAttackOption() {
        if(IsCombatReady()) {
            stage = CombatStage.CombatReady;
        }
    }

    /// <summary>
    /// Mirrors UpdateEnemyAttackOption.
    /// </summary>
    private void UpdatePlayerAttackOption() {
        if(IsCombatReady()) {
            stage = CombatStage.CombatReady;
        }
    }

    /// <summary>
    /// This stage ends only when SecondaryAttacker is cleared.
    /// </summary>
    private void UpdateSecondaryAttack() {
        if(SecondaryAttacker == null) {
            stage = CombatStage.CombatReady;
        }
    }

    /// <summary>
    /// Picks the first combat-ready occupant in slot order, which is the order combat slots were
    /// added in InitializeCombat, and returns the agent of its AIController.
    /// </summary>
    private AIAgent SelectNewCurrentAttacker() {
        foreach(EnemyCombatSlot slot in enemyCombatSlots) {
            if(slot.occupiedBy != null 
                && slot.occupiedBy.CurrentStateNameHash() == StateHash.combatReady) {
                return (slot.occupiedBy.Controller as AIController).agent;
            }
        }
        return null;
    }

    /// <summary>
    /// True only when the player and at least one combat slot occupant are both in combat ready;
    /// spectators are not considered.
    /// </summary>
    private bool IsCombatReady() {
        bool enemyReady = false;
        foreach(EnemyCombatSlot slot in enemyCombatSlots) {
            if(slot.occupiedBy != null 
                && slot.occupiedBy.CurrentStateNameHash() == StateHash.combatReady) {
                enemyReady = true;
                break;
            }
        }
        if(playerCharacter.CurrentStateNameHash() == StateHash.combatReady 
            && enemyReady) {
            return true;
        }
        return false;
    }

    private bool IsDuelling() {
        if(CurrentAttacker == null) {
            return false;
        }
        if(CurrentAttacker.Character.CurrentStateNameHash() == StateHash.duelling &&
            playerCharacter.CurrentStateNameHash() == StateHash.duelling) {
            return true;
        }
        return false;
    }

    private bool IsEnemyAttackOption() {
        if(CurrentAttacker == null) {
            return false;
        }
        if(CurrentAttacker.Character.CurrentStateNameHash() == StateHash.enemyAttackOption &&
            playerCharacter.CurrentStateNameHash() == StateHash.enemyAttackOption) {
            return true;
        }
        return false;
    }

    private bool IsPlayerAttackOption() {
        if(CurrentAttacker == null) {
            return false;
        }
        if(CurrentAttacker.Character.CurrentStateNameHash() == StateHash.playerAttackOption &&
            playerCharacter.CurrentStateNameHash() == StateHash.playerAttackOption) {
            return true;
        }
        return false;
    }

    private bool IsSecondaryAttack() {
        if(SecondaryAttacker == null) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Turns the player toward the new attacker, makes sure the prepare animation runs, and waits
    /// frame by frame until the player reaches combat ready. The loop also stops if the attacker is
    /// cleared in the meantime, and then no attack trigger is fired.
    /// </summary>
    IEnumerator InitiatePrimaryAttack() {
        playerCharacter.transform.LookAt(currentAttacker.Character.transform.position);
        if(playerCharacter.CurrentStateNameHash() != StateHash.preparingCombat
            && playerCharacter.CurrentStateNameHash() != StateHash.combatReady) {
            playerCharacter.Animator.SetTrigger(TriggerHash.combatPrepare);
        }

        while(playerCharacter.CurrentStateNameHash() != StateHash.combatReady && currentAttacker != null) {
            yield return 0;
        }
        if(currentAttacker != null) {
            currentAttacker.Character.Animator.SetTrigger(TriggerHash.enemyAttack);
            playerCharacter.Animator.SetTrigger(TriggerHash.enemyAttack);
        }
    }

    IEnumerator InitiateSecondaryAttack() {
        // Fires the trigger once, and the coroutine ends after one frame.
        secondaryAttacker.Character.Animator.SetTrigger(TriggerHash.initiateSecondaryAttack);
        yield return 0;
    }

    #region CombatSlots

    /// <summary>
    /// Gives the enemy the nearest free combat slot it has a path to, measured by
    /// LevelHelper.Distance from its current node. Ties keep the earlier slot because the
    /// comparison is strict. Returns null when no slot qualifies, leaving any spectator slot the
    /// enemy holds in place.
    /// </summary>
    public LevelNode RequestEnemyCombatSlot(Character enemy) {
        float minDistance = float.MaxValue;
        EnemyCombatSlot chosenSlot = null;
        foreach(EnemyCombatSlot slot in enemyCombatSlots) {
            float distance = LevelHelper.Distance(new LevelPoint(slot.levelNode.Row, slot.levelNode.Col), 
                                new LevelPoint(enemy.CurrentPositionNode.Row, enemy.CurrentPositionNode.Col));
            if(slot.IsOccupied == false && distance < minDistance && enemy.DoesPathExist(slot.levelNode)) {
                minDistance = distance;
                chosenSlot = slot;
            }
        }
        if(chosenSlot == null) {
            return null;
        }
        // The spectator slot is freed only once a combat slot is secured; if the enemy held no
        // spectator slot, the release logs a warning.
        ReleaseEnemySpectatorSlot(enemy);
        chosenSlot.occupiedBy = enemy;
        return chosenSlot.levelNode;
    }

    /// <summary>
    /// Unlike the combat request, this frees the enemy's current spectator slot up front, so a null
    /// result leaves it without any spectator slot; the freed slot is itself a candidate again. For
    /// example, with free reachable slots at distances 1.0 and 1.4, the enemy gets the 1.0 slot.
    /// </summary>
    public LevelNode RequestEnemySpectatorSlot(Character enemy) {
        ReleaseEnemySpectatorSlot(enemy);
        float minDistance = float.MaxValue;
        EnemyCombatSlot chosenSlot = null;
        foreach(EnemyCombatSlot slot in enemySpectatorSlots) {
            float distance = LevelHelper.Distance(new LevelPoint(slot.levelNode.Row, slot.levelNode.Col),
                                new LevelPoint(enemy.CurrentPositionNode.Row, enemy.CurrentPositionNode.Col));
            if(slot.IsOccupied == false && distance < minDistance && enemy.DoesPathExist(slot.levelNode)) {
                minDistance = distance;
                chosenSlot = slot;
            }
        }
        if(chosenSlot == null) {
            return null;
        }
        chosenSlot.occupiedBy = enemy;
        return chosenSlot.levelNode;
    }

    /// <summary>
    /// Frees the slot at the given node. If its occupant was the current attacker, the attacker is
    /// cleared through the property, which also resets the duel.
    /// </summary>
    public void ReleaseEnemyCombatSlot(LevelNode node) {
        foreach(EnemyCombatSlot slot in enemyCombatSlots) {
            if(slot.levelNode == node) {
                if(CurrentAttacker != null && slot.occupiedBy == CurrentAttacker.Character) {
                    CurrentAttacker = null;
                }
                slot.occupiedBy = null;
                break;
            }
        }
    }

    /// <summary>
    /// Frees whichever combat slot the enemy holds. It also clears the current attacker if that is
    /// the agent of this enemy's AIController, even when the enemy held no combat slot.
    /// </summary>
    public void ReleaseEnemyCombatSlot(Character enemy) {
        foreach(EnemyCombatSlot slot in enemyCombatSlots) {
            if(slot.occupiedBy == enemy) {
                slot.occupiedBy = null;
                break;
            }
        }
        if(CurrentAttacker == (enemy.Controller as AIController).agent) {
            CurrentAttacker = null;
        }
    }

    public void ReleaseEnemySpectatorSlot(LevelNode node) {
        foreach(EnemyCombatSlot slot in enemySpectatorSlots) {
            if(slot.levelNode == node) {
                slot.occupiedBy = null;
                break;
            }
        }
    }

    /// <summary>
    /// Logs a warning when the enemy held no spectator slot; RequestEnemySpectatorSlot and a
    /// successful RequestEnemyCombatSlot both call this unconditionally.
    /// </summary>
    public void ReleaseEnemySpectatorSlot(Character enemy) {
        foreach(EnemyCombatSlot slot in enemySpectatorSlots) {
            if(slot.occupiedBy == enemy) {
                slot.occupiedBy = null;
                return;
            }
        }
        Debug.LogWarning("Could not find spectator slot to release!");
    }

    #endregion


    #region Damages

    /// <summary>
    /// Enemy damage rises linearly from 20 at profile level 0 to 80 at level 10 and above, then
    /// gets up to ±10% random spread, and secondary attacks deal half. At level 5 the factor is 0.5
    /// and the base is 50, so a normal hit deals 45 to 55 and a secondary attack roughly 22 to 28.
    /// </summary>
    public int GetEnemyDamageAmount(DamageType type) {
        int base_player_level = 10;
        float min_val_p_lvl = 20f;
        float max_val_at_p_lvl = 80f;

        float factor = (float) Mathf.Clamp(GameController.Instance.PlayerProfile.Level, 0, base_player_level) / (float)base_player_level;

        int point = Mathf.RoundToInt( min_val_p_lvl + (max_val_at_p_lvl - min_val_p_lvl) * factor);
        point += Mathf.RoundToInt(Random.Range(-point * 0.1f, point * 0.1f));
        if (type == DamageType.SecondaryAttack) {
            return Mathf.RoundToInt(point * 0.5f);
        }
        return point;
    }

    public int GetPlayerDamageAmount(DamageType type) {
        int base_player_level = 10;
        float min_val_p_lvl = 80f;
        float max_val_at_p_lvl = 160f;

        // Player damage base rises from 80 to 160 with level. The profile's DamageMultiplier
        // scales the level factor before the range is applied, so it can push the base beyond 160.
        // At level 10 with a profile multiplier of 1, the base is 160 with a spread of ±16.
        float factor = (float)Mathf.Clamp(GameController.Instance.PlayerProfile.Level, 0, base_player_level) / (float)base_player_level * GameController.Instance.PlayerProfile.DamageMultiplier;

        int point = Mathf.RoundToInt(min_val_p_lvl + (max_val_at_p_lvl - min_val_p_lvl) * factor);
        point += Mathf.RoundToInt(Random.Range(-point * 0.1f, point * 0.1f));

        // The combo multiplier and the weapon's hit point factor scale the result, and the weapon
        // is read from the global player. With base 160, combo 1.5 and weapon factor 1, a hit
        // deals 240, a perfect attack doubles it to 480 and a sneak attack quadruples it to 960.
        int amount = Mathf.RoundToInt(damageMultiplier * point * GamePlayer.Instance.Player.Character.GetWeapon().GetHitPointFactor() );
        if (type == DamageType.PerfectAttack) {
            return amount * 2;
        }
        else if (type == DamageType.SneakAttack)
        {
            return amount * 4;
        }
        return amount;
    }
    #endregion


    /// <summary>
    /// Going through the CurrentAttacker property also resets the duel status. The secondary
    /// attacker, stage and previous result are left as they are, and InitializeCombat sets the
    /// stage again.
    /// </summary>
    public void Reset() {
        this.CurrentAttacker = null;
        playerCombatPos = null;
        this.enemyCombatSlots.Clear();
        this.enemySpectatorSlots.Clear();
        damageMultiplier = 1f;
        consecutiveHits = 0;
        consecutiveEnemyAttackOptions = 0;
    }

    /// <summary>
    /// Only a player success changes the combo. A success right after another success adds 0.25 to
    /// the multiplier, up to 2.0; otherwise the combo restarts at one hit and 1.0. Other results
    /// leave the multiplier alone but break the chain, because the next success sees a different
    /// prevResult. Five successes in a row give 1.0, 1.25, 1.5, 1.75 and 2.0.
    /// </summary>
    public void ReportResult(CombatResult result) {
        if(result == CombatResult.PlayerAttackSuccess) {
            consecutiveEnemyAttackOptions = 0;
            if(prevResult == CombatResult.PlayerAttackSuccess) {
                consecutiveHits++;
                damageMultiplier += 0.25f;
                damageMultiplier = Mathf.Clamp(damageMultiplier, 1.0f, 2.0f);
            }
            else {
                consecutiveHits = 1;
                damageMultiplier = 1.0f;
            }
        }
        prevResult = result;
    }

    /// <summary>
    /// Colours the two ends of a weapon trail. For the player, a perfect attack uses entry 0 of the
    /// elemental colour arrays with primary and secondary swapped. Other player attacks use the
    /// entry for the current elemental power, Earth through Energy at indexes 1 to 6, so the
    /// player's arrays need at least seven entries. Other characters always use entry 0 at alpha
    /// 0.3 and 0.15.
    /// </summary>
    public void SetWeaponTrailColor(Character character, MeleeWeaponTrail trail, DamageType type) {
        if(trail == null) {
            return;
        }
        if(character.isPlayer) {
            if(type == DamageType.PerfectAttack) {
                trail._colors[1] = character.elementalPowerPrimaryColors[0];
                trail._colors[0] = character.elementalPowerSecondaryColors[0];
                trail._colors[0].a = 0.8f;
                trail._colors[1].a = 0.4f;
                return;
            }
            // The combo count is read through GamePlayer.Instance.CombatManager rather than from
            // this instance.
            int hits = GamePlayer.Instance.CombatManager.consecutiveHits;
            float hitCount = hits;
            // Trail strength grows with the combo: two hits give a head alpha of 0.6 and a tail
            // alpha of 0.3. The head alpha is then held between 0.2 and 1, and sneak attacks fix
            // it at 0.8.
            float alpha = hitCount / 5f + .2f;
            float halfAlpha = alpha / 2f;
            if(alpha > 1f) {
                alpha = 1f;
            }
            if(alpha < .2f) {
                alpha = .2f;
            }
            if(type == DamageType.SneakAttack) {
                alpha = .8f;
            }
            if(character.elementalPower == ElementalPower.Earth) {
                trail._colors[0] = character.elementalPowerPrimaryColors[1];
                trail._colors[1] = character.elementalPowerSecondaryColors[1];
                trail._colors[0].a = alpha;
                trail._colors[1].a = halfAlpha;
            }
            else if(character.elementalPower == ElementalPower.Fire) {
                trail._colors[0] = character.elementalPowerPrimaryColors[2];
                trail._colors[1] = character.elementalPowerSecondaryColors[2];
                trail._colors[0].a = alpha;
                trail._colors[1].a = halfAlpha;
            }
            else if(character.elementalPower == ElementalPower.Water) {
                trail._colors[0] = character.elementalPowerPrimaryColors[3];
                trail._colors[1] = character.elementalPowerSecondaryColors[3];
                trail._colors[0].a = alpha;
                trail._colors[1].a = halfAlpha;
            }
            else if(character.elementalPower == ElementalPower.Electricity) {
                trail._colors[0] = character.elementalPowerPrimaryColors[4];
                trail._colors[1] = character.elementalPowerSecondaryColors[4];
                trail._colors[0].a = alpha;
                trail._colors[1].a = halfAlpha;
            }
            else if(character.elementalPower == ElementalPower.Ice) {
                trail._colors[0] = character.elementalPowerPrimaryColors[5];
                trail._colors[1] = character.elementalPowerSecondaryColors[5];
                trail._colors[0].a = alpha;
                trail._colors[1].a = halfAlpha;
            }
            else if(character.elementalPower == ElementalPower.Energy) {
                trail._colors[0] = character.elementalPowerPrimaryColors[6];
                trail._colors[1] = character.elementalPowerSecondaryColors[6];
                trail._colors[0].a = alpha;
                trail._colors[1].a = halfAlpha;
            }
        }
        else {
            float transparency = 0.3f;
            trail._colors[0] = character.elementalPowerPrimaryColors[0];
            trail._colors[1] = character.elementalPowerSecondaryColors[0];
            trail._colors[0].a = transparency;
            trail._colors[1].a = transparency / 2;
        }
    }

    void OnGUI() {
    }
}
