/*
 * Runs a timed tap prompt for a character. Show(true) starts a clock, and Update steps through
 * phases by elapsed time: hidden, in the window, an optional perfect sub-window, and the end. Each
 * phase swaps the weapon's material, and the outline property blinks while the window is open.
 * Callers poll IsInWindow, IsInPerfectWindow, IsInGrace and IsDone, and can load timings with
 * Apply. DoInitialize waits a frame, finds the weapon's renderer and caches its material so every
 * phase can restore it. The sprite appears only at profile level zero or below, and LateUpdate
 * turns it toward the camera.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SwordTappingIcon : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public Material defaultSpriteMat;
    public Material enabledSpriteMat;
    public Material perfectSpriteMat;
    public Material inWindowMat;
    public Material outsideWindowMat;
    public Material perfectMat;

    private MeshRenderer meshRendererWeapon;
    private SkinnedMeshRenderer skinnedMeshRendererWeapon;
    /// <summary>
    /// The weapon's starting material, written back when the window closes, on Show(false) and on
    /// Unfreeze.
    /// </summary>
    private Material weaponMaterial;

    /// <summary>
    /// Time.time of the last Show(true); every window below is measured in seconds from it.
    /// </summary>
    private float startTime;
    private bool isInWindow;
    private float blinkStartTime;
    private bool isActive;
    private bool isInPerfectWindow;
    /// <summary>
    /// Set on each Show(true); while false, the perfect sub-window never opens.
    /// </summary>
    private bool enablePerfect;

    public Vector3 originalScale;

    /// <summary>
    /// All timings are seconds after startTime; with these defaults the window runs from 0.5 to 1.2
    /// and the perfect part from 0.9 to 1.0.
    /// </summary>
    public float graceWindow = 0.30f;
    public float beginWindow = 0.50f;
    public float endWindow = 1.20f;
    public float duration = 1.20f;
    public float perfectBeginWindow = 0.90f;
    public float perfectEndWindows = 1.00f;

    /// <summary>
    /// Seconds for one half of the outline blink, so a full fade up and down takes 0.6.
    /// </summary>
    private float blinkInterval = 0.3f;
    private bool blinkUp = true;
    public float targetScaleFactor = 0.75f;
    /// <summary>
    /// Lead time before endWindow at which the weapon and sprite revert early: with endWindow 1.2,
    /// from about 1.15.
    /// </summary>
    public float preShow = 0.05f;
    /// <summary>
    /// Radius in screen units for IsPointInsideIcon.
    /// </summary>
    private float hitRadius = 184.0f;

    public bool IsInWindow { get { return isActive && isInWindow; } }
    public bool IsInPerfectWindow { get { return isActive && isInPerfectWindow; } }
    /// <summary>
    /// Needs both an ended or frozen prompt and the full duration elapsed; before any Show,
    /// startTime is 0, so this is true once Time.time passes duration.
    /// </summary>
    public bool IsDone { get { return !isActive && (startTime + duration < Time.time); } }
    /// <summary>
    /// True for the first graceWindow seconds after Show(true), with the boundary included.
    /// </summary>
    public bool IsInGrace { get { return isActive && startTime + graceWindow >= Time.time; } }


    void Awake()
    {
        spriteRenderer.enabled = false;
        originalScale = transform.localScale;

        // A render queue of -1 makes each material use its shader's own queue.
        inWindowMat.renderQueue = -1;
        outsideWindowMat.renderQueue = -1;
        perfectMat.renderQueue = -1;

        defaultSpriteMat.renderQueue = -1;
        enabledSpriteMat.renderQueue = -1;
        perfectSpriteMat.renderQueue = -1;
     }

    void Start()
    {
        Initialize();
    }
 
    public void Initialize()
    {
        StartCoroutine(DoInitialize());
    }

    IEnumerator DoInitialize()
    {
        // Defers the renderer lookup by one frame.
        yield return 0;

        Character character = gameObject.GetComponentInParent<Character>();

        // For the player, the search goes through the Weapon component under SwordTransform; for
        // others, SwordTransform is searched directly. A MeshRenderer is preferred, and a
        // SkinnedMeshRenderer is used only when none is found. With no character, nothing is
        // cached and every material swap is skipped by the null checks.
        if (character && character.isPlayer)
        {
            // Guard against complicated model setups produced by asset store
            meshRendererWeapon = character.SwordTransform.GetComponentInChildren<Weapon>().GetComponentInChildren<MeshRenderer>();
            if (meshRendererWeapon != null)
            {
                weaponMaterial = meshRendererWeapon.material;
            }
            else 
            {
                skinnedMeshRendererWeapon = character.SwordTransform.GetComponentInChildren<Weapon>().GetComponentInChildren<SkinnedMeshRenderer>();

                if (skinnedMeshRendererWeapon != null)
                {
                    weaponMaterial = skinnedMeshRendererWeapon.material;
                }
                else
                {
                    Debug.LogWarning("No renderer found for weapon");
                }
            }
        }
        else if (character)
        {
            // Guard against complicated model setups produced by asset store
            meshRendererWeapon = character.SwordTransform.GetComponentInChildren<MeshRenderer>();
            if (meshRendererWeapon != null)
            {
                weaponMaterial = meshRendererWeapon.material;
            }
            else
            {
                skinnedMeshRendererWeapon = character.SwordTransform.GetComponentInChildren<SkinnedMeshRenderer>();

                if (skinnedMeshRendererWeapon != null)
                {
                    weaponMaterial = skinnedMeshRendererWeapon.material;
                }
                else
                {
                    Debug.LogWarning("No renderer found for weapon");
                }
            }
        }
    }

    /// <summary>
    /// Show(true) resets the phase flags and the scale but leaves the sprite hidden until Update
    /// opens the window. Show(false) hides the sprite and restores the weapon but leaves isActive
    /// unchanged.
    /// </summary>
    public void Show(bool visible, bool enablePerfect = false)
    {
        if (visible)
        {
            isInWindow = false;
            isInPerfectWindow = false;
            isActive = true;
            startTime = Time.time;

            transform.localScale = originalScale;

            this.enablePerfect = enablePerfect;
        }
        else
        {
            spriteRenderer.enabled = false;
            
            // Skipped when no material was cached, so the renderer never receives null.
            if (meshRendererWeapon != null && weaponMaterial != null)
            {
                meshRendererWeapon.material = weaponMaterial;
            }
            else if (skinnedMeshRendererWeapon != null && weaponMaterial != null)
            {
                skinnedMeshRendererWeapon.material = weaponMaterial;
            }
        }
    }

    public bool IsPointInsideIcon(Vector2 point)
    {
        // Get the icon's position on screen
        Vector2 screenPoint = Camera.main.WorldToScreenPoint(transform.position);

        // Calculate the distance between the point and the icon's position
        float distance = Vector2.Distance(point, screenPoint);

        // If the distance is within the icon's radius, the point is inside the icon
        if (distance <= hitRadius)
        {
            return true;
        }

        // Otherwise, the point is outside the icon
        return false;
    }

    void Update()
    {
        if (isActive)
        {
            // Once the attack briefing is seen, the window both opens and closes. Before that, the
            // else branch opens it and never closes it.
            if (GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.PlayerAttack))
            {
                var currentTime = Time.time - startTime;

                // The branches are chained, so at most one phase change happens per frame. Because
                // the comparisons are strict, a frame landing exactly on beginWindow changes
                // nothing.
                if (currentTime < beginWindow)
                {
                    spriteRenderer.enabled = false;
                }
                else if (currentTime > beginWindow && currentTime < endWindow && !isInWindow)
                {
                    isInWindow = true;
                    blinkStartTime = Time.time;

                    if (GameController.Instance.PlayerProfile.Level <= 0)
                    {
                        spriteRenderer.enabled = true;
                        spriteRenderer.material = enabledSpriteMat;
                    }

                    if (meshRendererWeapon != null)
                    {
                        meshRendererWeapon.material = inWindowMat;
                    }
                    else if (skinnedMeshRendererWeapon != null)
                    {
                        skinnedMeshRendererWeapon.material = inWindowMat;
                    }
                }
                else if (currentTime > perfectBeginWindow && currentTime < perfectEndWindows && !isInPerfectWindow && enablePerfect)
                {
                    isInPerfectWindow = true;

                    if (GameController.Instance.PlayerProfile.Level <= 0)
                    {
                        spriteRenderer.material = perfectSpriteMat;
                    }

                    if (meshRendererWeapon != null)
                    {
                        meshRendererWeapon.material = perfectMat;
                    }
                    else if (skinnedMeshRendererWeapon != null)
                    {
                        skinnedMeshRendererWeapon.material = perfectMat;
                    }
                }
                else if (currentTime > perfectEndWindows && isInPerfectWindow)
                {
                    isInPerfectWindow = false;

                    if (GameController.Instance.PlayerProfile.Level <= 0)
                    {
                        spriteRenderer.material = enabledSpriteMat;
                    }

                    if (meshRendererWeapon != null)
                    {
                        meshRendererWeapon.material = inWindowMat;
                    }
                    else if (skinnedMeshRendererWeapon != null)
                    {
                        skinnedMeshRendererWeapon.material = inWindowMat;
                    }
                }
                else if (currentTime > endWindow && isInWindow)
                {
                    isInWindow = false;
                    isActive = false;
                    if (GameController.Instance.PlayerProfile.Level <= 0)
                    {
                        spriteRenderer.material = defaultSpriteMat;
                    }

                    if (meshRendererWeapon != null)
                    {
                        meshRendererWeapon.material = weaponMaterial;
                    }
                    else if (skinnedMeshRendererWeapon != null)
                    {
                        skinnedMeshRendererWeapon.material = weaponMaterial;
                    }
                }
                else if (currentTime + preShow > endWindow && isInWindow && spriteRenderer.material != defaultSpriteMat)
                {
                    if (GameController.Instance.PlayerProfile.Level <= 0)
                    {
                        spriteRenderer.material = defaultSpriteMat;
                    }

                    if (meshRendererWeapon != null)
                    {
                        meshRendererWeapon.material = weaponMaterial;
                    }
                    else if (skinnedMeshRendererWeapon != null)
                    {
                        skinnedMeshRendererWeapon.material = weaponMaterial;
                    }
                }

                // Shrinks the icon linearly over the duration: with duration 1.2 and factor 0.75,
                // at 0.6 seconds the scale is 0.875 of the original. Vector3.Lerp clamps t, so the
                // scale stops at 0.75.
                transform.localScale = Vector3.Lerp(originalScale, originalScale * targetScaleFactor, currentTime / duration);

                if (isInWindow)
                {
                    float lerp = 0.0f;
                    // Goes from 0 to 1 over one blinkInterval. Mathf.Lerp clamps, so the outline
                    // ramps fully up, then the direction flips and it ramps down. blinkUp carries
                    // over between Shows, so a new window may start by fading down.
                    var currentBlinkTime = (Time.time - blinkStartTime) / blinkInterval;

                    if (blinkUp)
                    {
                        lerp = Mathf.Lerp(0, 1, currentBlinkTime);
                    }
                    else
                    {
                        lerp = Mathf.Lerp(1, 0, currentBlinkTime);
                    }

                    if (currentBlinkTime >= 1.0f)
                    {
                        blinkUp = !blinkUp;
                        blinkStartTime = Time.time;
                    }

                    if (meshRendererWeapon != null)
                    {
                        // Sets the value on whichever material is current, in-window or perfect.
                        meshRendererWeapon.material.SetFloat("_OutlineSwitch", lerp);
                    }
                    else if (skinnedMeshRendererWeapon != null)
                    {
                        skinnedMeshRendererWeapon.material.SetFloat("_OutlineSwitch", lerp);
                    }
                }
                else
                {
                    // Outside the window the outline is held off.
                    if (meshRendererWeapon != null)
                    {
                        meshRendererWeapon.material.SetFloat("_OutlineSwitch", 0);
                    }
                    else if (skinnedMeshRendererWeapon != null)
                    {
                        skinnedMeshRendererWeapon.material.SetFloat("_OutlineSwitch", 0);
                    }
                }
            }
            else
            {
                // Before the briefing is seen, only the opening step runs, so the prompt stays lit
                // until Freeze.
                var currentTime = Time.time - startTime;

                if (currentTime < beginWindow)
                {
                    spriteRenderer.enabled = false;
                }
                else if (currentTime > beginWindow && !isInWindow)
                {
                    isInWindow = true;
                    blinkStartTime = Time.time;

                    if (GameController.Instance.PlayerProfile.Level <= 0)
                    {
                        spriteRenderer.enabled = true;
                        spriteRenderer.material = enabledSpriteMat;
                    }

                    if (meshRendererWeapon != null)
                    {
                        meshRendererWeapon.material = inWindowMat;
                    }
                    else if (skinnedMeshRendererWeapon != null)
                    {
                        skinnedMeshRendererWeapon.material = inWindowMat;
                    }
                }
            }
        }
    }

    void LateUpdate()
    {
        // LookAt points the forward axis at the camera, and the 180-degree turn about world up
        // points it away.
        if (spriteRenderer.enabled)
        {
            transform.LookAt(Camera.main.transform.position, Vector3.up);
            transform.Rotate(Vector3.up, 180.0f);
        }
    }

    /// <summary>
    /// Stops phase changes and leaves the current materials in place; Unfreeze restores the
    /// weapon's material but does not restart the clock.
    /// </summary>
    public void Freeze()
    {
        isActive = false;
    }

    public void Unfreeze()
    {
        if (meshRendererWeapon != null)
        {
            meshRendererWeapon.material = weaponMaterial;
        }
        else if (skinnedMeshRendererWeapon != null)
        {
            skinnedMeshRendererWeapon.material = weaponMaterial;
        }
    }

    /// <summary>
    /// Copies every timing, graceWindow included; Update reads these fields each frame, so they act
    /// right away.
    /// </summary>
    public void Apply(SwordTappingSettings settings)
    {
        graceWindow = settings.graceWindow;
        beginWindow = settings.beginWindow;
        endWindow = settings.endWindow;
        duration = settings.duration;
        perfectBeginWindow = settings.perfectBeginWindow;
        perfectEndWindows = settings.perfectEndWindows;
    }

}
