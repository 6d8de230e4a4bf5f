/*
 * Drives the in-game camera: it picks a camera state from combat, hiding and interest-area
 * triggers, and each frame eases its position and look-at point toward where that state wants
 * them. A CamSettingsManager added at Awake holds the blended per-state offsets, distance and
 * follow speed, and every state change passes through SetState, which starts that manager's blend.
 * Outside combat the camera follows the target at the manager's offset; in combat its spot and
 * look-at depend on attackers and the player's animator state. Shake and Zoom run as coroutines
 * that write offsets Update adds in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InGameCam : MonoBehaviour
{
    /// <summary>
    /// Mirrors the state passed to the manager; GetStatePos and GetStateLookAt branch on it.
    /// </summary>
    private InGameCamState state = InGameCamState.Starting;
    private InGameCamState prevState;
    private Player player;
    private Transform target;
    private CamSettingsManager settingsManager;
    private Vector3 lookAt;
    private bool isInInterestZone;
    /// <summary>
    /// Flags kept by the trigger callbacks so leaving one area or combat can fall back to the other
    /// rather than straight to Exploring.
    /// </summary>
    private bool isAtInterestPoint;
    private InterestPoint currentInterestPoint;
    /// <summary>
    /// Added to the z part of the exploring position, reducing the pull-back by Dist; combat
    /// positions ignore it.
    /// </summary>
    private float zoomAmount;

    // For oscillation
    private Vector3 shakeVector = Vector3.zero;

    // Public vars
    public Transform Target
    {
        get
        {
            return target;
        }
        set
        {
            target = value;
        }
    }

    void Awake()
    {
        Init();

        // On an active object AddComponent runs the new component's Awake at once, so the Starting
        // settings are loaded before GetStatePos reads them.
        settingsManager = gameObject.AddComponent<CamSettingsManager>();

        // Init cam position and lookat
        if (target != null)
        {
            // Snaps straight to the start pose instead of easing from the scene placement.
            lookAt = GetStateLookAt();
            transform.position = GetStatePos();
            transform.LookAt(lookAt);
        }
        if (player != null)
        {
            // Only a scene with a Player moves on to Exploring, one second later and only if
            // nothing changed the state meanwhile.
            StartCoroutine(DelayedExplorationState());
        }
    }

    /// <summary>
    /// Finds the follow target: the player's character if a Player exists, otherwise the
    /// TraversalController's car, logging an error if neither is found.
    /// </summary>
    private void Init ()
    {
        if (player == null)
        {
            player = FindObjectOfType<Player>();
        }

        if (target == null)
        {
            if (player != null)
            {
                target = player.Character.transform;
            }
            else
            {
                var tc = FindObjectOfType<TraversalController>();
                if (tc != null)
                {
                    if (tc.car != null)
                    {
                        target = tc.car.transform;
                    }
                    else
                    {
                        Debug.LogError("InGameCam Could not find car object in TraversalController");
                    }
                }
                else
                {
                    Debug.LogError("InGameCam could not find player or TraversalController object");
                }
            }
        }
    }

    IEnumerator DelayedExplorationState ()
    {
        yield return new WaitForSeconds(1.0f);
        if (state == InGameCamState.Starting)
        {
            SetState(InGameCamState.Exploring);
        }
    }

    void Update()
    {
        // Init runs again every frame while either is missing, so objects spawned after Awake are
        // picked up.
        if (player == null || target == null)
        {
            Init();
        }

        if (player != null)
        {
            // Combat needs an attacker, the same condition CamSettingsManager uses before choosing
            // a combat offset.
            if (GamePlayer.Instance.State == GamePlayerState.Combat && state != InGameCamState.Combat && GamePlayer.Instance.CombatManager.CurrentAttacker != null)
            {
                SetState(InGameCamState.Combat);
            }
            // On leaving combat an interest zone wins over an interest point, then Exploring.
            if (GamePlayer.Instance.State != GamePlayerState.Combat && state == InGameCamState.Combat)
            {
                if (isInInterestZone)
                {
                    SetState(InGameCamState.InterestZone);
                }
                else if (isAtInterestPoint)
                {
                    SetState(InGameCamState.InterestPoint);
                }
                else
                {
                    SetState(InGameCamState.Exploring);
                }
            }

            // Hiding switches to Stealth from any state except InterestZone.
            if (player.Character.IsHiding() && state != InGameCamState.Stealth && state != InGameCamState.InterestZone)
            {
                SetState(InGameCamState.Stealth);
            }
            if (!player.Character.IsHiding() && state == InGameCamState.Stealth)
            {
                SetState(InGameCamState.Exploring);
            }
        }


        if (target != null)
        {
            // Lerp with speed × deltaTime moves a fixed share of the remaining gap each frame:
            // speed 5 at 60 fps gives t ≈ 0.083, about 8 percent; Lerp clamps t, so a product of 1
            // or more snaps. The shake offset lands in transform.position, so the next frame eases
            // from the shaken spot.
            transform.position = shakeVector + Vector3.Lerp(transform.position, GetStatePos(), GetStateLerpValue() * Time.deltaTime);
            // The look-at point is eased the same way, so switching between sword targets in
            // combat glides rather than cuts.
            lookAt = Vector3.Lerp(lookAt, GetStateLookAt(), GetStateLerpValue() * Time.deltaTime);

            transform.LookAt(lookAt);
        }

        // Rescores exploration offsets every frame in Exploring; the debouncer keeps this from
        // flipping the camera each frame.
        if (state == InGameCamState.Exploring)
        {
            settingsManager.EvaluateExplorationCam();
        }

        prevState = state;
    }

    public void Shake(float strength, float duration)
    {
        StartCoroutine(DoShake(strength, duration));
    }

    public void Zoom(float amount, float duration, float transitionDuration)
    {
        StartCoroutine(DoZoom(amount, duration, transitionDuration));
    }

    /// <summary>
    /// Amplitude falls linearly to zero: with strength 0.4 and duration 1, at 0.5 seconds each axis
    /// gets a random value within ±0.2. yield return 0 waits one frame.
    /// </summary>
    IEnumerator DoShake (float strength, float duration)
    {
        float startTime = Time.time;
        while ((Time.time - startTime) <= duration)
        {
            float t = 1 - (Time.time - startTime) / duration;
            shakeVector = new Vector3(Random.Range(-strength * t, strength * t), Random.Range(-strength * t, strength * t), Random.Range(-strength * t, strength * t));
            yield return 0;
        }
        // Cleared after the loop so the camera stops offsetting.
        shakeVector = Vector3.zero;
    }

    /// <summary>
    /// Holds zoomAmount at the full amount for duration, then fades it to zero. Example: amount 2
    /// and transitionDuration 0.5 give t 0.5 and zoom 1 at 0.25 seconds into the fade.
    /// </summary>
    IEnumerator DoZoom (float amount, float duration, float transitionDuration)
    {
        float startTime = Time.time;
        zoomAmount = amount;

        while ((Time.time - startTime) <= duration)
        {
            yield return 0;
        }

        startTime = Time.time;
        while ((Time.time - startTime) <= transitionDuration)
        {
            // Fades over transitionDuration; a zero transition ends the zoom at once.
            float t = transitionDuration > 0.0f ? 1 - (Time.time - startTime) / transitionDuration : 0.0f;
            zoomAmount = Mathf.Lerp(0.0f, amount, t);
            
            yield return 0;
        }
        zoomAmount = 0.0f;
    }

    /// <summary>
    /// Entering a zone does not interrupt Combat or an InterestPoint view; the flag still records
    /// it for later fallbacks.
    /// </summary>
    public void OnInterestZoneEnter (InterestZone zone)
    {
        isInInterestZone = true;
        if (state != InGameCamState.Combat && state != InGameCamState.InterestPoint)
        {
            SetState(InGameCamState.InterestZone);
        }
    }
    /// <summary>
    /// A point still occupied takes over; otherwise Exploring, unless in Combat.
    /// </summary>
    public void OnInterestZoneExit (InterestZone zone)
    {
        isInInterestZone = false;
        if (isAtInterestPoint)
        {
            SetState(InGameCamState.InterestPoint);
        }
        else if (state != InGameCamState.Combat)
        {
            SetState(InGameCamState.Exploring);
        }
    }

    public void OnInterestPointEnter (InterestPoint point)
    {
        isAtInterestPoint = true;
        currentInterestPoint = point;
        if (state != InGameCamState.Combat)
        {
            SetState(InGameCamState.InterestPoint);
        }
    }
    /// <summary>
    /// Mirror of zone exit: fall back to the zone if still inside, otherwise to Exploring unless in
    /// Combat.
    /// </summary>
    public void OnInterestPointExit (InterestPoint point)
    {
        isAtInterestPoint = false;
        currentInterestPoint = null;
        if (isInInterestZone)
        {
            SetState(InGameCamState.InterestZone);
        }
        else if (state != InGameCamState.Combat)
        {
            SetState(InGameCamState.Exploring);
        }
    }

    /// <summary>
    /// Ignores repeats so the blend is not restarted. The blend time is TransitionOutTime read
    /// before Transition replaces the settings, so it is the outgoing state's out time, possibly
    /// mid-blend.
    /// </summary>
    public void SetState (InGameCamState newState)
    {
        if (state == newState)
        {
            return;
        }

        state = newState;
        settingsManager.Transition(newState, settingsManager.TransitionOutTime);
    }

    /// <summary>
    /// Moves the offset zoom units along the line from the camera to zoomTarget, pulling the camera
    /// toward that target.
    /// </summary>
    private Vector3 ZoomOffset (Transform zoomTarget, float zoom)
    {
        Vector3 distance = (zoomTarget.position - transform.position).normalized;
        distance *= zoom;
        Vector3 positionOffset = settingsManager.PositionOffset + distance;
        return positionOffset;
    }

    /// <summary>
    /// Outside combat: target plus offset, pulled back along world -z by Dist less the zoom. In
    /// combat a secondary attacker takes priority, then the player's animator state picks how far
    /// to push toward the player or attacker.
    /// </summary>
    private Vector3 GetStatePos()
    {
        if (state != InGameCamState.Combat)
        {
            return target.position + settingsManager.PositionOffset + new Vector3(0, 0, -settingsManager.Dist + zoomAmount);
        }
        // Combat state
        if (GamePlayer.Instance.CombatManager.SecondaryAttacker != null)
        {
            return GamePlayer.Instance.CombatManager.SecondaryAttacker.Character.transform.position + ZoomOffset(GamePlayer.Instance.CombatManager.SecondaryAttacker.Character.transform, 2) + new Vector3(0, 0, -settingsManager.Dist);
        }

        if (GamePlayer.Instance.CombatManager.CurrentAttacker != null)
        {
            if (player.Character.CurrentStateNameHash() == StateHash.playerAttackOption)
            {
                // Player choosing an attack: push 2.4 units toward the player.
                return player.Character.transform.position + ZoomOffset(player.Character.transform, 2.4f) + new Vector3(0, 0, -settingsManager.Dist);
            }
            else if (player.Character.CurrentStateNameHash() == StateHash.enemyAttackOption)
            {
                // Enemy attack option: push 3 units toward the attacker while still anchored at
                // the player.
                return player.Character.transform.position + ZoomOffset(GamePlayer.Instance.CombatManager.CurrentAttacker.Character.transform, 3) + new Vector3(0, 0, -settingsManager.Dist);
            }
            else
            {
                return player.Character.transform.position + ZoomOffset(player.Character.transform, .5f) + new Vector3(0, 0, -settingsManager.Dist);
            }
        }
        else
        {
            return player.Character.transform.position + settingsManager.PositionOffset + new Vector3(0, 0, -settingsManager.Dist);
        }
    }
    /// <summary>
    /// In combat with an attacker, the view centers on a sword: the attacker's during the enemy
    /// attack option, the player's otherwise.
    /// </summary>
    private Vector3 GetStateLookAt()
    {
        if (state != InGameCamState.Combat)
        {
            return target.position + settingsManager.LookAtOffset;
        }
        // Combat state
        if (GamePlayer.Instance.CombatManager.SecondaryAttacker != null)
        {
            return GamePlayer.Instance.CombatManager.SecondaryAttacker.Character.transform.position + settingsManager.LookAtOffset;
        }

        if (GamePlayer.Instance.CombatManager.CurrentAttacker != null)
        {
            if (player.Character.CurrentStateNameHash() == StateHash.duelling)
            {
                return player.Character.swordTransform.position;
            }
            else if (player.Character.CurrentStateNameHash() == StateHash.playerAttackOption)
            {
                return player.Character.swordTransform.position;
            }
            else if (player.Character.CurrentStateNameHash() == StateHash.enemyAttackOption)
            {
                return GamePlayer.Instance.CombatManager.CurrentAttacker.Character.swordTransform.position;
            }
            else
            {
                return player.Character.swordTransform.position;
            }
        }
        else
        {
            return player.Character.transform.position + settingsManager.LookAtOffset;
        }
    }
    /// <summary>
    /// Blended follow speed, used as a per-second lerp rate in Update.
    /// </summary>
    private float GetStateLerpValue()
    {
        return settingsManager.InterpolationSpeed;
    }
}
