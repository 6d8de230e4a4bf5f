/*
 * A per-scene singleton that runs the gameplay state machine (Idle, Exploring, Combat), owns the
 * CombatManager, the Player component and the camera component, and controls Time.timeScale.
 * SetState hands the new state to InitializeState while the field still holds the old one, so each
 * setup can branch on where it came from. Update blinks the AI beacon in Exploring and Combat,
 * drives combat, and moves Exploring into Combat once the CombatManager counts enemies.
 * Interactables use SelectedObject and SetTimeScale, and GameController alert events switch the
 * music between alerted and exploration outside combat.
 */
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;

public class GamePlayer : MonoBehaviour
{
    private InGameCam ingameCam;
    private PlayCam playCam;
    
    private Player player;
    private Level level;
    private ScreenFlash screenFlash;
    public Player Player{ get { return player; } }
    public Level Level { get { return level; } }
    public GamePlayerState State { get { return state; } }
    public CombatManager CombatManager { get { return combatManager; } }
    public ScreenFlash ScreenFlash { get { return screenFlash; } }
    
    // switch to use old or new camera system
    private bool useNewCamera = true;
    private bool showAIPaths = false;
    public bool ShowAIPaths 
    { 
        get 
        { 
            return showAIPaths; 
        } 
        set 
        { 
            showAIPaths = value;
        }
    }
    
    GamePlayerState state = GamePlayerState.Idle;

    CombatManager combatManager = null;

    float aiBeaconBlinkInterval = 0.1f;
    float aiBeaconBlinkTime = 0.0f;
    
    float timeScaleTarget = 1.0f;
    float timeScaleChangeDuration = 1.5f;
    float timeBlinkDuration = 0.5f;

    static GamePlayer instance;
    public static GamePlayer Instance
    {
        get 
        {
            return instance;
        }
    }
    
    /// <summary>
    /// The setter acts only on a change and captures the object's screen position at that moment;
    /// the position is not refreshed later and is zero while nothing is selected.
    /// </summary>
    public GameObject SelectedObject
    {
        get
        {
            return selectedObject;
        }
        set
        {
            if (value != selectedObject)
            {
                selectedObject = value;
                
                if (value != null)
                {
                    SelectedObjectPosition = Camera.main.WorldToScreenPoint(value.transform.position);
                }
                else
                {
                    SelectedObjectPosition = Vector3.zero;
                }
            }
        }
    }
    
    GameObject selectedObject;
    float timeLastPickup = 0f;
    float studPitch = 0f;
    public Vector3 SelectedObjectPosition;
    
    /// <summary>
    /// Publishes the instance before anything else so other scripts can reach it;
    /// GameController.Instance must already exist because its alert events are subscribed here and
    /// removed in OnDestroy.
    /// </summary>
    void Awake()
    {
        instance = this;
        
        TriggerHash.Initialize();
        StateHash.Initialize();
        VarHash.Initialize();

        combatManager = gameObject.AddComponent<CombatManager>();

        GameController.Instance.OnAlertStateBegin += AlertMusicBegin;
        GameController.Instance.OnAlertStateEnd += AlertMusicEnd;
    }
    
    /// <summary>
    /// Snaps time back to 1 without a tween; SetState has no effect if the state is already
    /// Exploring, and Level must have been set through Initialize.
    /// </summary>
    public void Reset()
    {
        timeScaleTarget = 1.0f;
        Time.timeScale = 1f;

        combatManager.Reset();
        
        SetState(GamePlayerState.Exploring);
        Level.ResetAI();
    }
    
    /// <summary>
    /// Requests are dropped unless the game is in the playing state and no quit confirmation is
    /// open. Each accepted call starts a new coroutine, and older ones end themselves when they see
    /// the target changed.
    /// </summary>
    public void SetTimeScale(float scale, float duration)
    {
        if(GameController.Instance.currentState != null && GameController.Instance.currentState is GameControllerStatePlaying && !((GameController.Instance.currentState as GameControllerStatePlaying).IsConfirmingQuit))
        {
            timeScaleTarget = scale;
            timeScaleChangeDuration = duration;
            
            StartCoroutine(ChangeTimeScale());
        }
    }
    
    IEnumerator ChangeTimeScale()
    {
        // When the scale already equals the target the coroutine just yields once, so no sound
        // event is posted.
        if(Time.timeScale != timeScaleTarget)
        {
            if(timeScaleTarget > Time.timeScale) 
            {
                Fabric.EventManager.Instance.PostEvent("player/combat/speedup");
            } 
            else if(timeScaleTarget < Time.timeScale) 
            {
                Fabric.EventManager.Instance.PostEvent("player/combat/slowdown");
            }
            
            float localTarget = timeScaleTarget;
            // Real time is used because Time.time itself slows with the scale; e.g. going from 1
            // to 0.2 over 0.1 s gives 0.6 after 0.05 s, and Mathf.Lerp clamps t at 1 once the
            // duration has passed.
            float startTime = Time.realtimeSinceStartup;
            float crntTimeScale = Time.timeScale;
            
            while (startTime + timeScaleChangeDuration > Time.realtimeSinceStartup)
            {           
                yield return new WaitForEndOfFrame(); 
                
                // A newer SetTimeScale call changed the target, or the quit dialog paused the game
                // (time stays stopped until it closes), so this run stops and leaves the scale where
                // it is.
                if(timeScaleTarget != localTarget || (GameController.Instance.currentState as GameControllerStatePlaying)?.IsConfirmingQuit == true) 
                {
                    break;
                }
            
                float t = (Time.realtimeSinceStartup - startTime) / timeScaleChangeDuration;
                Time.timeScale = Mathf.Lerp(crntTimeScale, timeScaleTarget, t);
            }
        }
        else
        {
            yield return 0;
        }
    }
    
    public void TimeBlink(float duration)
    {
        timeBlinkDuration = duration;
        StartCoroutine(PerformTimeBlink());
    }
    
    /// <summary>
    /// Freezes the game for timeBlinkDuration of real time, then sets the scale to 1 whatever it
    /// was before; it runs apart from ChangeTimeScale's target.
    /// </summary>
    IEnumerator PerformTimeBlink()
    {
        float startTime = Time.realtimeSinceStartup;
        Time.timeScale = 0;
        
        while (startTime + timeBlinkDuration > Time.realtimeSinceStartup)
        {
            yield return null;
        }
        
        Time.timeScale = 1;
    }
    
    public void SetPickupTime()
    {
        timeLastPickup = Time.realtimeSinceStartup;
    }
    
    /// <summary>
    /// currentTime must come from Time.realtimeSinceStartup, the clock SetPickupTime stores.
    /// </summary>
    public float GetTimeSinceLastPickup(float currentTime)
    {
        return currentTime - timeLastPickup;
    }
    
    public float StudPitchIncrease()
    {
        // Successive calls return 1, 2 and so on up to 10, then stay at 10 until StudPitchReset.
        studPitch += 1f;
        
        if(studPitch > 10f) studPitch = 10f;
        
        return studPitch;
    }
    
    public float StudPitchReset()
    {
        studPitch = 0f;
        
        return studPitch;
    }

    public void Initialize(Level level)
    {
        this.level = level;
    }
    
    public void SetState(GamePlayerState newState)
    {
        if(newState != state)
        {
            InitializeState(newState);
            state = newState;
        }
    }

    /// <summary>
    /// Called by SetState before the state field changes, so state here is still the previous
    /// state.
    /// </summary>
    void InitializeState(GamePlayerState newState)
    {
        if(newState == state)
        {
            Debug.LogError("Cannot change to state '" + newState + "' as this is current state");
            return;
        }
        switch (newState)
        {
            case GamePlayerState.Idle:
                // Leaving play removes the player and camera components and stops the level's
                // ambience and music, which needs level to be set.
                if(player != null) Destroy(player);
                if(playCam != null) Destroy(playCam);
                if(ingameCam != null) Destroy(ingameCam);
                AudioPlayer.StopSound(level.LevelStyle.AmbienceAudioEventName);
                AudioPlayer.StopSound(level.LevelStyle.MusicAudioEventName);

                combatManager.CurrentAttacker = null;
                break;
            case GamePlayerState.Exploring:
                // Starting from Idle builds the player and camera and starts the audio; arriving
                // from Combat only ends the fight and restores normal time.
                if(state == GamePlayerState.Idle)
                {
                    combatManager.Reset();
                    
                    player = (Player)gameObject.AddComponent<Player>();

                    // camera routines
                    if(useNewCamera){
                        // Any InGameCam left on the camera is destroyed first so only the new one
                        // drives it.
                        if(ingameCam != null) Destroy(ingameCam);
                        ingameCam = (InGameCam)Camera.main.gameObject.AddComponent<InGameCam>();
                    } else {
                        playCam = (PlayCam)Camera.main.gameObject.AddComponent<PlayCam>();
                    }
                    // audio 
                    AudioPlayer.PlaySound(level.LevelStyle.AmbienceAudioEventName);
                    AudioPlayer.PlaySound(level.LevelStyle.MusicAudioEventName);
                    AudioPlayer.SetSwitch(level.LevelStyle.MusicAudioEventName, level.LevelStyle.ExplorationMusicComponentName);
                }
                else if(state == GamePlayerState.Combat)
                {
                    AudioPlayer.SetSwitch(level.LevelStyle.MusicAudioEventName, level.LevelStyle.ExplorationMusicComponentName);
                    // The combatEnd trigger is sent only if the character is still fighting or
                    // getting ready to.
                    if(player.Character.IsInCombat() || player.Character.IsPreparingCombat())
                    {
                        player.Character.Animator.SetTrigger(TriggerHash.combatEnd);
                    }

                    combatManager.Reset();
                    SetTimeScale(1f, 0.1f);
                    
                    AnalyticsEvents.LogEndCombat();
                }
                break;
            case GamePlayerState.Combat:
                AudioPlayer.SetSwitch(level.LevelStyle.MusicAudioEventName, level.LevelStyle.CombatMusicComponentName);
                combatManager.InitializeCombat();    
                AnalyticsEvents.LogStartCombat();                          
                break;
        }
    }

    public void Update ()
    {
        if(screenFlash == null)
        {
            screenFlash = FindObjectOfType<ScreenFlash>();
        }

        switch (state)
        {
            case GamePlayerState.Idle:
                break;
            case GamePlayerState.Exploring:
                UpdateAIBeacon();
                break;
            case GamePlayerState.Combat:
                UpdateAIBeacon();
                combatManager.UpdateCombat();
                break;
        }

        // The only automatic transition here: Exploring becomes Combat when enemies exist, and
        // Idle is never left this way.
        if(state != GamePlayerState.Idle && state != GamePlayerState.Combat && this.CombatManager.NumEnemies > 0)
        {
            SetState(GamePlayerState.Combat);
        }
    }

    void UpdateAIBeacon()
    {
        // Throttled by game time: after a blink at 5.0 the next comes on the first frame after
        // 5.1, so slowed time also slows the blinking.
        if (aiBeaconBlinkTime + aiBeaconBlinkInterval < Time.time)
        {
            aiBeaconBlinkTime = Time.time;
            
            if(level != null)
            {
                AIBeacon.Instance.Blink(level.Agents); 
            }
        }
    }
    
    /// <summary>
    /// Needs the Player component that entering Exploring from Idle creates.
    /// </summary>
    public void EditorPlayFromHere(int row, int col)
    {
        player.Character.ForceMove(row, col);
    }

    void OnDestroy()
    {
        if (combatManager != null) Destroy(combatManager);

        if (GameController.Instance.OnAlertStateBegin != null)
        {
            GameController.Instance.OnAlertStateBegin -= AlertMusicBegin;
        }
        if (GameController.Instance.OnAlertStateEnd != null)
        {
            GameController.Instance.OnAlertStateEnd -= AlertMusicEnd;
        }
        
        if(player != null) Destroy(player);
        if(playCam != null) Destroy(playCam);
        if(ingameCam != null) Destroy(ingameCam);
    }

    void AlertMusicBegin()
    {
        // Switches to alerted music only with at least one alert, outside combat, and when that
        // component isn't already playing.
        if (GameController.Instance.AlertCount > 0
            && state != GamePlayerState.Combat
            && !AudioPlayer.IsPlaying(level.LevelStyle.AudioHierarchyPrefix + level.LevelStyle.AlertedMusicComponentName))
        {
            AudioPlayer.SetSwitch(level.LevelStyle.MusicAudioEventName, level.LevelStyle.AlertedMusicComponentName);
        }
    }

    void AlertMusicEnd()
    {
        // Returns to exploration music outside combat unless it is already playing.
        if (state != GamePlayerState.Combat
            && !AudioPlayer.IsPlaying(level.LevelStyle.AudioHierarchyPrefix + level.LevelStyle.ExplorationMusicComponentName))
        {
            AudioPlayer.SetSwitch(level.LevelStyle.MusicAudioEventName, level.LevelStyle.ExplorationMusicComponentName);
        }
    }
}
