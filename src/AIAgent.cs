/*
 * Base component for guard and friend characters. On Awake it builds a child AIController and an
 * AIPerception placed at the character's eyes. Each frame, perception events are turned into a
 * detection meter that raises the agent through AIAgentState. Perception callbacks only record
 * visibility or bump the state. Update finds the player lazily, moves Idle on to Patrolling and
 * calls OnUpdate, which fills or drains the meter. SetState copies per-state speed, vision and
 * hearing values into the character and perception, then calls OnStateChange, where subclasses
 * pick the controller's behaviour; Update also drives the spotting sound, emoticon and debug text
 * from the same meter and state.
 */
using UnityEngine;
using System.Collections;

public abstract class AIAgent : MonoBehaviour 
{
    /// <summary>
    /// Signature for OnAIAgentDead, raised by SetState when the agent enters Dead, passing
    /// GameController's current level.
    /// </summary>
    public delegate void OnAIAgentDeadDelegate(Level level, AIAgent agent);

    private int agentId;

	public TextMesh   textMesh;
	public GameObject characterPrefab;
    public bool       isBoss;
    public bool       isFriend;

    /// <summary>
    /// Gates OnPlayerHeard: when false, noise never raises the agent to Suspicious.
    /// </summary>
    public bool       canHear;

    public float      duellingAutoWinChance;
    public float      combatCounterChance;
    public float      combatDeflectChance;
    public bool       performCounter;

    /// <summary>
    /// Per-state tuning groups. SetState copies the group matching the new state into the
    /// character's Speed and the perception's radius, angle and hearing settings. Idle, Scared and
    /// Dead have no group, so entering them keeps whatever values were last applied.
    /// </summary>
    public float      PatrollingSpeed         = 1;
    public float      SpottingPlayerSpeed     = 0.5f;
    public float      SuspiciousSpeed         = 1.8f;
    public float      AlertSpeed              = 3.1f;
    public float      CombatSpeed             = 2.8f;
    public float      BeaconSpeed             = 2.4f;
    public float      FleeSpeed               = 3.0f;

    public float      PatrollingVisionRadius      = 7;
    public float      SpottingPlayerVisionRadius  = 7.5f;
    public float      SuspiciousVisionRadius      = 8.5f;
    public float      AlertVisionRadius           = 10;
    public float      CombatVisionRadius          = 10;
    public float      BeaconVisionRadius          = 8.5f;

    public float      PatrollingVisionAngle       = 140;
    public float      SpottingPlayerVisionAngle   = 160;
    public float      SuspiciousVisionAngle       = 220;
    public float      AlertVisionAngle            = 220;
    public float      CombatVisionAngle           = 180;
    public float      BeaconVisionAngle           = 200;

    public float      PatrollingHearingRadius     = 2.3f;
    public float      SpottingPlayerHearingRadius = 2.3f;
    public float      SuspiciousHearingRadius     = 2.3f;
    public float      AlertHearingRadius          = 2.3f;
    public float      CombatHearingRadius         = 2.3f;
    public float      BeaconHearingRadius         = 2.3f;

    public float      PatrollingHearingSpeedThreshold     = 3;
    public float      SpottingPlayerHearingSpeedThreshold = 3;
    public float      SuspiciousHearingSpeedThreshold     = 3;
    public float      AlertHearingSpeedThreshold          = 3;
    public float      CombatHearingSpeedThreshold         = 3;
    public float      BeaconHearingSpeedThreshold         = 3;

    public float      duellingStrength            = 0.5f;
    public float      duellingVariance            = 0.2f;
    public float      duellingInterval            = 0.2f;

    public int        health = 100;

    [SerializeField]
    private string    spottingMeterAudioEvent      = "fx/slow/spotting";
    /// <summary>
    /// Range for the low-pass cutoff that Update sets on the spotting sound: cutoff = min + meter *
    /// (max - min). For example, a meter of 0.5 gives 100 + 0.5 * 11900 = 6050.
    /// </summary>
    private float     spottingMeterLowPassMin       = 100f;
    private float     spottingMeterLowPassMax       = 12000f;


    [SerializeField]
    private string    spottingMeterStartAudioEvent = "fx/soft/spot/start";
    /// <summary>
    /// Minimum seconds between two starts of the spotting sound, measured against lastSpottedSound
    /// with Time.time.
    /// </summary>
    private float     spottedSoundCooldown         = 5.0f;
    private bool      spottingSoundStarted;
    private float     lastSpottedSound;

    [Header("Audio")]
    [SerializeField]
    private string    deathAudioEvent;

    protected AIController   controller;
    protected AIPerception   perception;
    private   AIAgentState   state;

    protected Character      playerCharacter;
    protected Player         player;

    protected AIPathMode     pathMode;
    private   Vector3        startPosition;


    private float            aiBeaconResponseThreshold = 0.1f;

    private EmoticonGUI      emoticonGUI;


    /// <summary>
    /// Meter fill rate per second, lerped by how close the player is: 0.1 at the edge of the vision
    /// radius and 1.6 at zero distance. Decay drains 1.0 per second while the player is unseen, so
    /// a full meter empties in one second.
    /// </summary>
    private float            spottetPlayerMeterAccelerationMin = 0.1f;
    private float            spottetPlayerMeterAccelerationMax = 1.6f;
    private float            spottetPlayerMeterDecay           = 1.0f;
    private float            spottetPlayerStartTime;
    /// <summary>
    /// Detection level, clamped to 0..1. Crossing 0.2 moves the agent to SpottingPlayer, and
    /// reaching 1 moves it to Alert. IsPlayerVisible also requires the meter to be full.
    /// </summary>
    private float            spottetPlayerMeter;

    private float            spottetStateShiftThreshold = 0.2f;
    /// <summary>
    /// Last visibility reported by perception. OnUpdate fills the meter while this is true and
    /// drains it while it is false.
    /// </summary>
    private bool             isSpottingPlayer;

    /// <summary>
    /// Fires once per entry into Dead, because SetState ignores a repeated state and, while dead,
    /// blocks every state except Idle.
    /// </summary>
    public OnAIAgentDeadDelegate OnAIAgentDead;


    public abstract AIAgentType GetAgentType();

    public int AgentId
    {
        set { agentId = value; }
        get { return agentId; }
    }

    public Character Character
    {
        get { return controller.Character; }
    }

    public AIAgentState State
    {
        get { return state; }
    }

    public LevelNode LastKnownPlayerLocation
    {
        get { return perception.LastKnownPlayerLocation; }
    }

    public bool IsPlayerVisible
    {
        // A sighting reported by perception does not count as visible until the meter has
        // completed detection.
        get { return perception.IsPlayerVisible && spottetPlayerMeter >= 1f; }
    }

    public AIPerception Perception
    {
        get { return perception; }
    }

    public Character PlayerCharacter
    {
        get { return playerCharacter; }
    }

    public Player Player
    {
        get { return player; }
    }

    public AIPathMode PathMode
    {
        get { return pathMode; }
        set { pathMode = value; }
    }

    public float AIBeaconResponseThreshold
    {
        get { return aiBeaconResponseThreshold; }
    }

    public bool IsAlerted
    {
        // Alert only counts while the player is not in combat, so the alerted emoticon is not
        // shown during a fight. A woken friend is in Alert to follow the player; it never counts.
        get { return !isFriend && state == AIAgentState.Alert && GamePlayer.Instance.State != GamePlayerState.Combat; }
    }

    public bool IsSuspisious
    {
        // BeaconCall also counts as suspicious. Like IsAlerted, this is false while the player is
        // in combat.
        get { return (state == AIAgentState.Suspicious || state == AIAgentState.BeaconCall) && GamePlayer.Instance.State != GamePlayerState.Combat; }
    }

    public float SpottetPlayerMeter
    {
        get { return spottetPlayerMeter; }
    }

    public EmoticonGUI EmoticonGUI
    {
        get { return emoticonGUI; }
    }

    /// <summary>
    /// Advances the detection meter once per frame. While the player is in spinjitzu the meter is
    /// frozen, neither filling nor draining. Reads player, which Update assigns before calling
    /// this.
    /// </summary>
    public virtual void OnUpdate()
    {
        if (GamePlayer.Instance.Player == null || GamePlayer.Instance.Player.Character.IsInSpinjitzu() == false)
        {

            if (isSpottingPlayer)
            {
                float distance        = Vector3.Distance(player.Character.transform.position, controller.Character.transform.position);
                // distanceNormal is 1 at the agent and 0 at or beyond the current vision radius.
                // Example: distance 3.5 with radius 7 gives 0.5, a rate of lerp(0.1, 1.6, 0.5) =
                // 0.85 per second, so an empty meter fills in about 1.2 seconds.
                float distanceNormal  = Mathf.Clamp01(1.0f - (distance / perception.visionRadius));
                spottetPlayerMeter   += Mathf.Clamp01(Mathf.Lerp(spottetPlayerMeterAccelerationMin, spottetPlayerMeterAccelerationMax, distanceNormal) * Time.deltaTime);
            }
            else
            {
                spottetPlayerMeter -= Mathf.Clamp01(spottetPlayerMeterDecay * Time.deltaTime);
            }

            spottetPlayerMeter = Mathf.Clamp01(spottetPlayerMeter);

            // The < tests compare the enum's underlying values, so they depend on the declaration
            // order of AIAgentState. Agents already at or past the target state are left alone.
            if (spottetPlayerMeter >= 1.0f && state < AIAgentState.Alert)
            {
                SetState(AIAgentState.Alert);
                // Reaching Alert stops the looping spotting sound.
                SetSpottedMeterSoundState(false);
            }

            // The meter only ever raises the state here. Draining it below a threshold does not
            // lower the state.
            if (spottetPlayerMeter >= spottetStateShiftThreshold && state < AIAgentState.SpottingPlayer)
            {
                SetState(AIAgentState.SpottingPlayer);
            }
        }
    }

    /// <summary>
    /// Handler for perception's spotted event. Seeing the player while the player is in spinjitzu
    /// scares the agent at once, whatever the meter holds.
    /// </summary>
    public virtual void OnPlayerSpotted(LevelNode location, bool visible)
    {
        isSpottingPlayer = visible;

        if (visible && playerCharacter.IsInSpinjitzu() && state != AIAgentState.Scared)
        {
            SetState(AIAgentState.Scared);
        }
    }

    /// <summary>
    /// Noise raises only agents that are below Suspicious, not trapped, alive and able to hear. It
    /// is ignored while the player prepares a sneak attack.
    /// </summary>
    public virtual void OnPlayerHeard(LevelNode location, bool heard)
    {
        if (State < AIAgentState.Suspicious && !Character.IsTrapped() && !Character.IsDead() && !playerCharacter.IsPreparingSneakAttack() && canHear)
        {
            SetState(AIAgentState.Suspicious);
        }
    }

    /// <summary>
    /// Hook called after every accepted SetState and again at the end of Reset. Subclasses swap the
    /// controller's behaviour here.
    /// </summary>
    public virtual void OnStateChange()
    {

    }

    /// <summary>
    /// Joins a beacon call only if not trapped, not fighting or about to fight, not scared, and
    /// below BeaconCall in the enum.
    /// </summary>
    public virtual void OnAIBeaconCall()
    {
        if (!Character.IsTrapped() && !Character.IsInCombat() && !Character.IsPreparingCombat() && state < AIAgentState.BeaconCall && state != AIAgentState.Scared)
        {
            SetState(AIAgentState.BeaconCall);
        }
    }

    /// <summary>
    /// Order matters here. The controller is created first because Character reads
    /// controller.Character, and the perception setup below needs it to parent itself under the
    /// character.
    /// </summary>
    private void Awake()
    {
        GameObject controllerGO = new GameObject();
        controllerGO.name = "AIController";
        controllerGO.transform.parent = transform;
        controllerGO.transform.localPosition = Vector3.zero;
        controller = controllerGO.AddComponent<AIController>();
        controller.agent = this;
        controller.InitializeFromAgent();

        GameObject perceptionGO = new GameObject();
        perceptionGO.name = "Perception";
     

        perception = perceptionGO.AddComponent<AIPerception>();
        perception.agent = this;
        perception.transform.parent = this.Character.transform;
        perception.transform.localPosition = this.Character.GetEyePosition();

        // Routing the events through the virtual handlers lets subclass overrides receive them.
        perception.OnPlayerSpotted += OnPlayerSpotted;
        perception.OnPlayerHeard += OnPlayerHeard;

        // Captured so that Reset can move the character back here.
        startPosition = transform.position;

        // The coroutine creates the emoticon a frame later. emoticonGUI stays null until then,
        // which Update checks for.
        StartCoroutine(InitEmoticon());

        if (textMesh != null)
        {
            textMesh.transform.parent = gameObject.GetComponentInChildren<Character>().transform;

            // The debug label is hidden when either present manager has debug text switched off.
            // Update shows it again if a flag is turned on later.
            if ((EditorStateMachine.Instance != null && !EditorStateMachine.Instance.debugTextOnCharacters) ||
                 (GameController.Instance != null && !GameController.Instance.debugTextOnCharacters))
            {
                textMesh.gameObject.SetActive(false);
            }
        }
    }

    private IEnumerator InitEmoticon()
    {
        // Waits one frame before loading the emoticon prefab and attaching it to the character.
        yield return 0;

        GameObject eGO = Instantiate(Resources.Load("Prefabs/Characters/FX/Emoticon")) as GameObject;
        eGO.transform.parent = controller.Character.transform;
        eGO.transform.localPosition = Vector3.zero;
        emoticonGUI = eGO.GetComponent<EmoticonGUI>();
        emoticonGUI.owner = this.gameObject.transform;
    }

    /// <summary>
    /// Per-frame driver. For a dead agent, it only stops the spotting sound. Otherwise, unless the
    /// player is in spinjitzu, it updates audio and emoticon from the meter, resolves the player,
    /// then runs the state logic.
    /// </summary>
    private void Update()
    {
        if (controller.Character.IsDead() && spottingSoundStarted)
        {
            SetSpottedMeterSoundState(false);
        }
        if (this.Character.IsDead() == false)
        {
            if (GamePlayer.Instance.Player == null || GamePlayer.Instance.Player.Character.IsInSpinjitzu() == false)
            {

                if (!isFriend &&  spottetPlayerMeter > 0 ) {


                    // While the meter is above zero and the agent is not a friend, the sound opens
                    // up and its parameter rises from 1 to 1.5 as the meter fills.
                    Fabric.EventManager.Instance.SetDSPParameter (
                            spottingMeterAudioEvent, Fabric.DSPType.LowPass, "CutoffFrequency", 
                                    spottingMeterLowPassMin + spottetPlayerMeter * (spottingMeterLowPassMax - spottingMeterLowPassMin), 0f, 0.5f, this.Character.gameObject);
                    Fabric.EventManager.Instance.PostEvent (spottingMeterAudioEvent, Fabric.EventAction.SetParameter, 1f + spottetPlayerMeter * 0.5f, this.Character.gameObject);


                    // Starts the spotting loop at most once per cooldown, and only from calm
                    // states, so an agent that is already alerted or fighting does not restart it.
                    if (!spottingSoundStarted) {
                        if (Time.time > lastSpottedSound + spottedSoundCooldown) {
                            if (state == AIAgentState.Idle || state == AIAgentState.Patrolling || state == AIAgentState.Suspicious || state == AIAgentState.BeaconCall) {
                                AudioPlayer.PlaySound (spottingMeterStartAudioEvent, this.Character.gameObject);
                                SetSpottedMeterSoundState (true);
                                lastSpottedSound = Time.time;
                            }
                        }
                    }
                }

                if (emoticonGUI != null)
                {
                    if (!isFriend) {
                            // Alerted is shown only while the meter is non-zero. It is cleared
                            // once the meter has drained and the agent is neither alerted nor
                            // suspicious, and clearing it also stops the spotting sound.
                            if (IsAlerted && spottetPlayerMeter > 0 && emoticonGUI.CurrentType != EmoticonGUIType.Alerted)
                            {
                                emoticonGUI.SetEmoticon(EmoticonGUIType.Alerted);
                            }
                            if (IsSuspisious && emoticonGUI.CurrentType != EmoticonGUIType.Suspicious)
                            {
                                emoticonGUI.SetEmoticon(EmoticonGUIType.Suspicious);
                            }

                            if (spottetPlayerMeter <= 0 && emoticonGUI.CurrentType == EmoticonGUIType.Alerted && IsAlerted == false && IsSuspisious == false)
                            {
                                emoticonGUI.SetEmoticon(EmoticonGUIType.None);
                                SetSpottedMeterSoundState (false);
                            }

                            if (emoticonGUI.CurrentType == EmoticonGUIType.Suspicious && IsSuspisious == false && IsAlerted == false)
                            {
                                emoticonGUI.SetEmoticon(EmoticonGUIType.None);
                                SetSpottedMeterSoundState (false);
                            }
                    }
                }

                // The player may not exist yet when agents wake, so the lookup repeats each frame
                // until it succeeds.
                if (playerCharacter == null || player == null)
                {
                    if (GamePlayer.Instance != null && GamePlayer.Instance.Player != null)
                    {
                        player = GamePlayer.Instance.Player;
                        playerCharacter = player.Character;
                    }
                }

                // Initialize the agent.
                if (state == AIAgentState.Idle)
                {
                    SetState(AIAgentState.Patrolling);
                }

                OnUpdate();

                if ((EditorStateMachine.Instance != null && EditorStateMachine.Instance.debugTextOnCharacters) ||
                    (GameController.Instance != null && GameController.Instance.debugTextOnCharacters))
                {
                    if (textMesh != null && textMesh.gameObject.activeSelf == false)
                    {
                        textMesh.gameObject.SetActive(true);
                    }

                    // Rotation is reset every frame so the label stays world-aligned while the
                    // character turns.
                    if (textMesh != null)  textMesh.transform.rotation = Quaternion.identity;
                    if (textMesh != null)
                    {
                        if (this.Character.IsDead())
                        {
                            textMesh.text = string.Empty;
                        }
                        else
                        {
                            // The label shows the agent id, the controller's current behaviour and
                            // the character's state name.
                            textMesh.text = agentId + ":" + controller.CurrentBehaviour + "/" + controller.Character.CurrentStateName();
                        }
                    }
                }
                else if (textMesh != null)
                {
                    textMesh.text = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Returns the agent to its spawn point with a clean slate: no known player location, no
    /// behaviour, Idle state and an empty meter. Idle is accepted even from Dead, so this also
    /// revives a dead agent, and the next Update moves it on to Patrolling.
    /// </summary>
    public void Reset()
    {
        this.Character.ForceMove(startPosition);
        if (this.Character.GetSwordTappingIcon() != null)
        {
            this.Character.GetSwordTappingIcon().Show(false, false);
        }

        perception.SetLastKnownPlayerLocation(null);
        controller.SetBehaviour(null);

        SetState(AIAgentState.Idle);

        this.Character.Animator.SetTrigger("Reset");

        
        spottetPlayerMeter = 0;

        OnStateChange();
    }

    /// <summary>
    /// Dead is sticky: only Idle leaves it. Repeating the current state is ignored, except for
    /// Idle, which always re-runs OnStateChange.
    /// </summary>
    public void SetState(AIAgentState state)
    {
        if (this.state == AIAgentState.Dead && state != AIAgentState.Idle)
        {
            return;
        }

        if (this.state == state && state != AIAgentState.Idle)
        {
            return;
        }

        this.state = state;
        
        switch (state)
        {
	    case AIAgentState.Patrolling:
	        controller.Character.Speed = PatrollingSpeed;
	        perception.SetVisionRadius(PatrollingVisionRadius);
	        perception.SetVisionAngle(PatrollingVisionAngle);

            perception.SetHearingRadius(PatrollingHearingRadius);
            perception.SetHearingSpeedThreashold(PatrollingHearingSpeedThreshold);
	        break;
	    case AIAgentState.SpottingPlayer:
	        controller.Character.Speed = SpottingPlayerSpeed;
	        perception.SetVisionRadius(SpottingPlayerVisionRadius);
	        perception.SetVisionAngle(SpottingPlayerVisionAngle);

            perception.SetHearingRadius(SpottingPlayerHearingRadius);
            perception.SetHearingSpeedThreashold(SpottingPlayerHearingSpeedThreshold);
	        break;
	    case AIAgentState.Suspicious:
	        controller.Character.Speed = SuspiciousSpeed;
	        perception.SetVisionRadius(SuspiciousVisionRadius);
	        perception.SetVisionAngle(SuspiciousVisionAngle);

            perception.SetHearingRadius(SuspiciousHearingRadius);
            perception.SetHearingSpeedThreashold(SuspiciousHearingSpeedThreshold);
	        break;
	    case AIAgentState.Alert:
	        controller.Character.Speed = AlertSpeed;
	        perception.SetVisionRadius(AlertVisionRadius);
	        perception.SetVisionAngle(AlertVisionAngle);

            perception.SetHearingRadius(AlertHearingRadius);
            perception.SetHearingSpeedThreashold(AlertHearingSpeedThreshold);
	        break;
	    case AIAgentState.Combat:
	        controller.Character.Speed = CombatSpeed;
	        perception.SetVisionRadius(CombatVisionRadius);
	        perception.SetVisionAngle(CombatVisionAngle);

            perception.SetHearingRadius(CombatHearingRadius);
            perception.SetHearingSpeedThreashold(CombatHearingSpeedThreshold);
	        break;
	    case AIAgentState.BeaconCall:
	        controller.Character.Speed = BeaconSpeed;
	        perception.SetVisionRadius(BeaconVisionRadius);
	        perception.SetVisionAngle(BeaconVisionAngle);

            perception.SetHearingRadius(BeaconHearingRadius);
            perception.SetHearingSpeedThreashold(BeaconHearingSpeedThreshold);
	        break;
        // Dead plays the death sound and notifies listeners. Speed and perception settings keep
        // their previous values.
        case AIAgentState.Dead:
                AudioPlayer.PlaySound(deathAudioEvent, this.gameObject);

                if (OnAIAgentDead != null)
                {
                    OnAIAgentDead(GameController.Instance.CurrentLevel, this);
                }

            break;
        }

        OnStateChange();
    }

    /// <summary>
    /// Removes the two helper objects built in Awake. The perception object is parented under the
    /// character rather than under this agent.
    /// </summary>
    private void OnDestroy()
    {
        if (controller != null)
        {
            if (controller.gameObject != null)
            {
                GameObject.Destroy(controller.gameObject);
            }
        }

        if (perception != null)
        {
            if (perception.gameObject != null)
            {
                GameObject.Destroy(perception.gameObject);
            }
        }
    }


    /// <summary>
    /// Plays or stops the spotting loop on the character and records which, so Update starts it
    /// only once and the death check knows to stop it.
    /// </summary>
    private void SetSpottedMeterSoundState(bool on = false)
    {
        if (on)
        {
            AudioPlayer.PlaySound(spottingMeterAudioEvent, this.Character.gameObject);
        }
        else
        {

            AudioPlayer.StopSound(spottingMeterAudioEvent, this.Character.gameObject);
        }
        spottingSoundStarted = on;
    }


}
