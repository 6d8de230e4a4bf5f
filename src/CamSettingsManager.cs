/*
 * Supplies the in-game camera's position offset, look-at offset, distance, interpolation speed and
 * transition-out time, blending each from a snapshot of the previous settings to a new camera
 * state's settings over a set time. Transition stores the old values, the start time and the new
 * state's database entry; each property getter then lerps by elapsed time over duration until the
 * blend is done. While the player is in combat, Update picks a combat offset once per attacker by
 * counting ray hits between candidate camera spots and the combat nodes. In Exploring,
 * EvaluateExplorationCam is called each frame to score the exploration offsets, and an
 * ExplorationCamTransitionManager debounces index changes and supplies the lerp between the
 * previous and chosen offset.
 */
using UnityEngine;

public class CamSettingsManager : MonoBehaviour
{
    /// <summary>
    /// Target settings of the active blend, taken from the database entry of the last state passed
    /// to Transition.
    /// </summary>
    private CamSettings current;
    /// <summary>
    /// Start values of the active blend: either the previous target or a snapshot of the blended
    /// values at the moment Transition was called.
    /// </summary>
    private CamSettings old;
    private float startTime;
    private float duration;
    /// <summary>
    /// Debounces the exploration offset choice; its ShiftLerpValue blends between
    /// explorationIndexPrev and explorationIndex.
    /// </summary>
    private ExplorationCamTransitionManager explorationMgr = new ExplorationCamTransitionManager();
    /// <summary>
    /// True once InitializeCombat has chosen an offset for the current fight; cleared when the
    /// player leaves combat so the next fight picks again.
    /// </summary>
    private bool wasInCombat = false;
    /// <summary>
    /// Index into combatPositionOffsets chosen by InitializeCombat; kept across fights until the
    /// next choice.
    /// </summary>
    private int combatIndex = 0;
    /// <summary>
    /// Attacker the combat offset was chosen for, so a change of attacker triggers a new choice.
    /// </summary>
    private AIAgent currentAttacker = null;

    private int explorationIndex = 0;
    private int explorationIndexPrev = 0;
    /// <summary>
    /// State of the running blend; only the Exploring value changes how PositionOffset is computed.
    /// </summary>
    private InGameCamState state;

    void Awake()
    {
        state = InGameCamState.Starting;

        current = GameController.Instance.camSettingsDB.stateSettings[InGameCamState.Starting];
        old = current;
        startTime = Time.time;
        // A zero duration makes every getter's elapsed-time check true at once, so the Starting
        // settings apply with no blend and the division by duration is never reached.
        duration = 0;
    }

    void Update()
    {
        if (GamePlayer.Instance != null)
        {
            // Enter combat: choose an offset only once an attacker exists and none has been chosen
            // yet.
            if (GamePlayer.Instance.State == GamePlayerState.Combat && GamePlayer.Instance.CombatManager.CurrentAttacker != null && !wasInCombat)
            {
                InitializeCombat();
            }
            // Leaving combat clears the flag so the next fight runs InitializeCombat again.
            if (GamePlayer.Instance.State != GamePlayerState.Combat && wasInCombat)
            {
                wasInCombat = false;
            }
            // A new attacker mid-fight re-runs the occluder test, since the enemy node the rays
            // are cast to has changed.
            if (wasInCombat && GamePlayer.Instance.CombatManager.CurrentAttacker != null && GamePlayer.Instance.CombatManager.CurrentAttacker != currentAttacker)
            {
                InitializeCombat();
            }
        }
    }

    /// <summary>
    /// Scores each exploration offset by how many level-mesh hits lie between the candidate camera
    /// spot and the player, and feeds the lowest-scoring index to the debouncer. Ties keep the
    /// earlier index and a score of zero stops the search, so list order sets preference. If the
    /// offset list is empty, bestIndex stays 0.
    /// </summary>
    public void EvaluateExplorationCam()
    {
        int minOccluders = int.MaxValue;
        int index = 0;
        int bestIndex = 0;
        int numOccluders = 0;
        // For each offset
        foreach (Vector3 offset in GameController.Instance.camSettingsDB.explorationPositionOffsets)
        {
            numOccluders = 0;
            // Rays aim at a point 0.4 above the character's position.
            Vector3 camRayOrigin = GamePlayer.Instance.Player.Character.transform.position + new Vector3(0, .4f, 0);
            // Candidate camera spot: player position plus offset, pulled back along world -z by
            // the Exploring distance, the same formula InGameCam uses for its exploring position
            // without zoom.
            Vector3 camRayTarget = GamePlayer.Instance.Player.Character.transform.position + offset + new Vector3(0, 0, -GameController.Instance.camSettingsDB.stateSettings[InGameCamState.Exploring].dist);

            // Run a few rays (center, left, right)
            float delX = .2f;
            // Steps the lateral shift from -0.2 by 0.2 while it stays at most 0.2, giving center,
            // left and right rays along the character's right vector.
            for (float i = -delX; i <= delX; i += delX)
            {
                Vector3 playerTarget = camRayOrigin + GamePlayer.Instance.Player.Character.transform.right * i;
                Vector3 direction = playerTarget - camRayTarget;
                // RaycastAll reports every collider on the segment, so each mesh crossed counts
                // once per ray; the distance stops the ray at the player point.
                RaycastHit[] hits = Physics.RaycastAll(camRayTarget, direction.normalized, Vector3.Distance(playerTarget, camRayTarget), Physics.AllLayers);
                foreach (RaycastHit hit in hits)
                {
                    // Only colliders tagged LevelMesh count; characters and other objects do not
                    // block.
                    if (hit.collider.gameObject.tag == "LevelMesh")
                    {
                        numOccluders++;
                    }
                }
            }
            if (numOccluders < minOccluders)
            {
                minOccluders = numOccluders;
                bestIndex = index;
            }
            index++;


            // Zero occluders is the best possible score, so later offsets are not tested.
            if (numOccluders == 0)
            {
                break;
            }
        }

        // Worked case: current index 0, best becomes 2 at 5.0s; the debouncer returns false until
        // 2 has been held over 0.5s and the last shift is over 0.75s old, then the indexes move
        // and the 1.1s shift lerp restarts from the old offset.
        if (explorationMgr.EvaluateNewIndex(bestIndex))
        {
            explorationIndexPrev = explorationIndex;
            explorationIndex = bestIndex;
            explorationMgr.SetNewIndex();
        }
    }

    /// <summary>
    /// Picks combatIndex by casting rays from each candidate camera spot to the player's and the
    /// attacker's combat nodes and keeping the offset with fewest blocking hits. Player-node hits
    /// count double, so a clear view of the player outweighs one of the enemy; ties keep the
    /// earlier offset. Candidate spots use node grid coordinates, Col as x, Elevation as y and Row
    /// as z, not the characters' transforms.
    /// </summary>
    private void InitializeCombat()
    {
        int minOccluders = int.MaxValue;
        int index = 0;
        currentAttacker = GamePlayer.Instance.CombatManager.CurrentAttacker;
        // Looks up the attacker's slot; its levelNode is the enemy end of the rays.
        EnemyCombatSlot enemyCombatSlot = GamePlayer.Instance.CombatManager.GetCombatSlotByAgent(currentAttacker);
        LevelNode playerCombatNode = GamePlayer.Instance.CombatManager.PlayerCombatSlot;

        // For each offset
        foreach (Vector3 offset in GameController.Instance.camSettingsDB.combatPositionOffsets)
        {
            int curNumOccluders = 0;

            // Cast rays from player and enemy combat nodes towards the target, counting any hits to a mesh

            // Player node
            curNumOccluders += 2 * GetNumCombatOccluders(playerCombatNode, new Vector3(playerCombatNode.Col, playerCombatNode.Elevation, playerCombatNode.Row) + offset + new Vector3(0, 0, -GameController.Instance.camSettingsDB.stateSettings[InGameCamState.Combat].dist));

            // Enemy node
            curNumOccluders += GetNumCombatOccluders(enemyCombatSlot.levelNode, new Vector3(enemyCombatSlot.levelNode.Col, enemyCombatSlot.levelNode.Elevation, enemyCombatSlot.levelNode.Row) + offset + new Vector3(0, 0, -GameController.Instance.camSettingsDB.stateSettings[InGameCamState.Combat].dist));

            // Pick the camera coordinates with the least amount of occluders
            if (curNumOccluders < minOccluders)
            {
                combatIndex = index;
                minOccluders = curNumOccluders;
            }

            index++;
        }
        // Set after the search so Update does not repeat it until combat ends or the attacker
        // changes.
        wasInCombat = true;
    }

    /// <summary>
    /// Counts hits on rays from camPos to the node at heights 0.4 and 0.8 above its elevation (the
    /// next step, 1.2, exceeds 1). Any collider without a Character component counts, so combatants
    /// never block but all other geometry does.
    /// </summary>
    private int GetNumCombatOccluders(LevelNode node, Vector3 camPos)
    {
        int num = 0;
        for (float height = .4f; height <= 1; height += .4f)
        {
            Vector3 target = new Vector3(node.Col, node.Elevation + height, node.Row);
            Vector3 direction = target - camPos;
            RaycastHit[] hits = Physics.RaycastAll(camPos, direction.normalized, Vector3.Distance(target, camPos), Physics.AllLayers);
            foreach (RaycastHit hit in hits)
            {
                Character c = hit.collider.GetComponent<Character>();
                if (c == null)
                {
                    num++;
                }
            }
        }
        return num;
    }

    /// <summary>
    /// All getters share one scheme: once Time.time - startTime reaches duration they return the
    /// target, before that they lerp from old by elapsed/duration. Example: a Transition at 10.0s
    /// with duration 0.5 gives a ratio of 0.5 at 10.25s, halfway between old and target.
    /// </summary>
    public Vector3 PositionOffset
    {
        get
        {
            // Use precalculated offset for combat state
            if (GamePlayer.Instance != null && GamePlayer.Instance.State == GamePlayerState.Combat)
            {
                // The combat branch is chosen by the player's game state, not this manager's
                // state, and blends from old toward the chosen combat offset.
                if ((Time.time - startTime) >= duration)
                {
                    return GameController.Instance.camSettingsDB.combatPositionOffsets[combatIndex];
                }
                else
                {
                    float durationRatio = (Time.time - startTime) / duration;
                    return Vector3.Lerp(old.positionOffset, GameController.Instance.camSettingsDB.combatPositionOffsets[combatIndex], durationRatio);
                }
            }
            else if (state == InGameCamState.Exploring)
            {
                // In Exploring the target itself moves: the lerp from the previous to the chosen
                // exploration offset by the shift value, so a settled camera still glides when
                // EvaluateExplorationCam changes index.
                if ((Time.time - startTime) >= duration)
                {
                    return Vector3.Lerp(GameController.Instance.camSettingsDB.explorationPositionOffsets[explorationIndexPrev], GameController.Instance.camSettingsDB.explorationPositionOffsets[explorationIndex], explorationMgr.ShiftLerpValue);
                }
                else
                {
                    float durationRatio = (Time.time - startTime) / duration;
                    return Vector3.Lerp(old.positionOffset, Vector3.Lerp(GameController.Instance.camSettingsDB.explorationPositionOffsets[explorationIndexPrev], GameController.Instance.camSettingsDB.explorationPositionOffsets[explorationIndex], explorationMgr.ShiftLerpValue), durationRatio);
                }
            }
            else
            {
                // Other states use the database offset of the current state.
                if ((Time.time - startTime) >= duration)
                {
                    return current.positionOffset;
                }
                else
                {
                    float durationRatio = (Time.time - startTime) / duration;
                    return Vector3.Lerp(old.positionOffset, current.positionOffset, durationRatio);
                }
            }
        }
    }
    /// <summary>
    /// Same blend as PositionOffset, with no special case for combat or exploring.
    /// </summary>
    public Vector3 LookAtOffset
    {
        get
        {
            if ((Time.time - startTime) >= duration)
            {
                return current.lookAtOffset;
            }
            else
            {
                float durationRatio = (Time.time - startTime) / duration;
                return Vector3.Lerp(old.lookAtOffset, current.lookAtOffset, durationRatio);
            }
        }
    }
    public float Dist
    {
        get
        {
            if ((Time.time - startTime) >= duration)
            {
                return current.dist;
            }
            else
            {
                float durationRatio = (Time.time - startTime) / duration;
                return Mathf.Lerp(old.dist, current.dist, durationRatio);
            }
        }
    }
    /// <summary>
    /// InGameCam uses this as a per-second lerp rate, so during a transition the camera's follow
    /// stiffness also blends.
    /// </summary>
    public float InterpolationSpeed
    {
        get
        {
            if ((Time.time - startTime) >= duration)
            {
                return current.interpolationSpeed;
            }
            else
            {
                float durationRatio = (Time.time - startTime) / duration;
                return Mathf.Lerp(old.interpolationSpeed, current.interpolationSpeed, durationRatio);
            }
        }
    }
    /// <summary>
    /// InGameCam.SetState reads this as the duration of the next Transition, so a state's
    /// transitionOutTime governs the blend out of it.
    /// </summary>
    public float TransitionOutTime
    {
        get
        {
            if ((Time.time - startTime) >= duration)
            {
                return current.transitionOutTime;
            }
            else
            {
                float durationRatio = (Time.time - startTime) / duration;
                return Mathf.Lerp(old.transitionOutTime, current.transitionOutTime, durationRatio);
            }
        }
    }

    /// <summary>
    /// Starts a blend to the given state's database settings. The snapshot must be taken before
    /// startTime, current and this.state are replaced, because the getters it calls read those
    /// fields; assigning this.state last keeps PositionOffset on the outgoing state's branch while
    /// sampling.
    /// </summary>
    public void Transition (InGameCamState state, float duration)
    {
        // Compares against the running blend's duration, so a blend still in progress is
        // snapshotted mid-way rather than treated as finished.
        if ((Time.time - startTime) >= this.duration)
        {
            old = current;
        }
        else
        {
            // Mid-blend, the start values are the blended values at this moment, so a state change
            // during a blend does not jump.
            old = new CamSettings();
            old.positionOffset = PositionOffset;
            old.lookAtOffset = LookAtOffset;
            old.dist = Dist;
            old.interpolationSpeed = InterpolationSpeed;
            old.transitionOutTime = TransitionOutTime;
        }
        
        // A zero duration finishes the blend immediately, as in Awake.
        this.duration = duration;
        startTime = Time.time;
        current = GameController.Instance.camSettingsDB.stateSettings[state];

        this.state = state;
    }

    /// <summary>
    /// Returns the configured out time for a state without starting a transition.
    /// </summary>
    public float GetTransitionTime (InGameCamState state)
    {
        return GameController.Instance.camSettingsDB.stateSettings[state].transitionOutTime;
    }
}
