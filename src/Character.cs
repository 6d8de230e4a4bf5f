/*
 * Drives one game character, either the player ninja or an AI enemy, on a grid level where each
 * node is one world unit wide, with rows on z and columns on x. WalkTo plans a path into
 * plannedPath, and MoveStep pulls targets from it and hands them to MoveTowards, which moves in
 * 1/30 s sub-steps after checking walls and colliders. TakeDamage lowers health, updates the GUI
 * and floating numbers, and calls OnCharacterDie at zero, which raises the player or enemy death
 * callbacks. Update applies positionOffset, the damage-blink and outline shader flags, and enemy
 * proximity and spinjitzu contact damage. Awake caches renderers; Start reads the parent's
 * controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// One instance per character object. Start fetches the controller from the parent transform, so a
/// character must be a child of the object that holds its ICharacterController.
/// </summary>
public class Character : MonoBehaviour
{
    /// <summary>
    /// World units per second. Nodes sit one unit apart, so this is about four tiles per second
    /// before ladder or step limits.
    /// </summary>
    public const float DEFAULT_CHARACTER_SPEED = 4f;
    /// <summary>
    /// Posted by EquipWeapon(true) on this character's object when the weapon is drawn into the
    /// hand.
    /// </summary>
    public const string SwordDrawAudioEvent = "player/combat/sword/draw";

    const bool useSimpleVisionCone = true;

    /// <summary>
    /// Selects the player branches in Start, TakeDamage, OnCharacterDie and Update. When false, the
    /// code casts the controller to AIController and its agent to AIAgent, so enemies must have
    /// both.
    /// </summary>
    public bool isPlayer;
    public Transform headTransform;
    public Transform handTransform;
    public Transform leftHandTransform;
    public Transform backTransform;
    /// <summary>
    /// Root of the carried weapon. EquipWeapon re-parents it between handTransform and
    /// backTransform, and GetWeapon searches below it.
    /// </summary>
    public Transform swordTransform;
    public Transform rootTransform;

    public GameObject[] bodyparts;

    public GameObject hairGameObject;
public GameObject helmetGameObject;
public GameObject weaponGameObject;
         
    /// <summary>
    /// True while a non-friendly enemy is within interactDistance of the player on the same
    /// elevation; Update turns it on and off, and it drives the outline flashing.
    /// </summary>
    private bool isInteractable;
    /// <summary>
    /// Null until Start, which reads it from the parent object.
    /// </summary>
    private ICharacterController controller;
    private PathFinding pathFinding;
    /// <summary>
    /// Public, but for the player Start replaces it with the in-game GUI's HealthBar and Respawn
    /// replaces it again with the first HealthBar found in the scene.
    /// </summary>
    public HealthBar healthBar;
    /// <summary>
    /// The node last passed to WalkTo; cleared when the route finishes or ResetPath runs.
    /// </summary>
    private LevelNode currentDestination;

    [SerializeField]
    public Animator animator;

    /// <summary>
    /// Smoothed path from the last WalkTo. Its first element is the start node and is not queued.
    /// </summary>
    private PathFinding.Node[] path;
    /// <summary>
    /// Node the character last arrived at (its standing node). UpdateLevel, ForceMove, MoveStep
    /// arrival and ResetPathAfterClimbing set it.
    /// </summary>
    private PathFinding.Node currentPathNode;
    /// <summary>
    /// Node currently being walked towards; null between legs.
    /// </summary>
    private PathFinding.Node currentPathTarget;
    /// <summary>
    /// Nodes still to visit after currentPathTarget, in order.
    /// </summary>
    private Queue<PathFinding.Node> plannedPath = new Queue<PathFinding.Node>();

    // performance optimization, to not use GetComponentsInChildren all the time
    private SkinnedMeshRenderer[] skinnedMeshRenderers;
    /// <summary>
    /// Filled by RefreshMeshRenderers; entries can become destroyed later, which is why the loops
    /// over these arrays check each element for null.
    /// </summary>
    private MeshRenderer[] meshRenderers;

    /// <summary>
    /// Real time of the last accepted spinjitzu hit; starts at 0, so the first hit after startup
    /// passes the interval test.
    /// </summary>
    private float lastSpinjitzuDamageTime;
    /// <summary>
    /// Time.time of the last non-lethal hit; float.MinValue keeps the blink window closed.
    /// </summary>
    private float lastDamageTime;
    /// <summary>
    /// Last value written to _BlinkSwitch, so Update touches materials only when the value changes.
    /// </summary>
    private float damageBlinkValue;
    private float spinjitzuProgression;
    /// <summary>
    /// Keeps IsInSpinjitzu true even before the animator has entered a spinjitzu state.
    /// </summary>
    private bool spinjitzuInProgress;
    private int ninjaID;

    /// <summary>
    /// Cached in Awake; disabled when the character dies.
    /// </summary>
    private Projector blobShadow;
    public Vector3 inputVector { get; set; }
    /// <summary>
    /// Visual displacement that does not accumulate: each Update removes the previous offset and
    /// adds this one. Setting (0, 0.5, 0) lifts the character half a unit, and setting it back to
    /// zero drops it back on the next frame.
    /// </summary>
    public Vector3 positionOffset = Vector3.zero;
    private Vector3 prevPositionOffset = Vector3.zero;
    /// <summary>
    /// Total displacement applied by the last MoveTowards call.
    /// </summary>
    private Vector3 delta = Vector3.zero;

    // this is not to be confused with the TakeDamage function
    int health = 100; 
    /// <summary>
    /// Upper bound for the Health setter and the denominator of the ninja health ratio reported
    /// from TakeDamage.
    /// </summary>
    int maxHealth = 100;
    /// <summary>
    /// Clamps only the upper end: with maxHealth 100, setting 130 stores 100, while a negative
    /// value stays negative and does not trigger OnCharacterDie. Start, TakeDamage and Respawn
    /// write the field directly and skip this setter.
    /// </summary>
    public int Health
    {
        get { return health; }
        set 
        { 
            health = value;
            if(health > maxHealth)
            {
                health = maxHealth;
            }
            if(isPlayer && healthBar != null)
            {
                healthBar.UpdateHealth(health, true);
            }
        }
    }

    public ICharacterController Controller
    {
        get { return controller; }
    }

    /// <summary>
    /// Base speed used by MoveStep and the spinjitzu ladder glide.
    /// </summary>
    float speed = DEFAULT_CHARACTER_SPEED;

    /// <summary>
    /// Null before UpdateLevel or ForceMove gives the character a standing node.
    /// </summary>
    public LevelNode CurrentPathNode
    {
        get 
        {
            if (currentPathNode == null)
            {
                return null;
            }

            return currentPathNode.levelNode;
        }
    }

    public float Speed
    {
        get { return speed; }
        set { speed = value; }
    }

    /// <summary>
    /// Applied when the next path target differs in height from the standing node by more than 0.5.
    /// </summary>
    private float ladderSpeedRatio = 0.85f;

    public float LadderSpeedRatio
    { 
        get { return ladderSpeedRatio; }
    }

    public Animator Animator
    {
        get { return animator; }
    }

    public PathFinding PathFinding
    {
        get { return pathFinding; }
    }

    public LevelNode CurrentDestination
    {
        get { return currentDestination; }
    }

    public PathFinding.Node CurrentPathTarget
    {
        get { return currentPathTarget; }
    }

    public int NumPlannedPathNodes
    {
        get { return plannedPath.Count; }
    }

    /// <summary>
    /// Set by MoveTowards to speed times direction before any collision or early return, so it
    /// reflects the requested motion rather than the distance actually covered.
    /// </summary>
    public Vector3 Velocity { get; private set; }
    public Transform SwordTransform { get { return swordTransform; } }
    /// <summary>
    /// Index into the elemental color arrays; also passed to ApplySpinjitzuImage for the player.
    /// </summary>
    public ElementalPower elementalPower = ElementalPower.Earth;

    /// <summary>
    /// Exposes the live queue, so callers that change it change the character's route.
    /// </summary>
    public Queue<PathFinding.Node> PlannedPath
    {
        get { return plannedPath; }
    }

    //Reference to whether character is active in click-mode
    public bool IsInteractable
    {
        get { return isInteractable; }
    }

    /// <summary>
    /// Compared with Vector3.Distance, so height difference counts toward the range.
    /// </summary>
    public float interactDistance = 5f;

    public int NinjaID
    {
        get 
        {
            return ninjaID;
        }
        set
        {
            ninjaID = value;
        }
    }

    /// <summary>
    /// Reads as 0 unless this is the player and IsInSpinjitzu holds. The setter looks up
    /// NinjaActionGUI on every write, enables its progress image and sets the fill to the new
    /// value.
    /// </summary>
    public float SpinjitzuProgression 
    {
        get 
        {
            return isPlayer && IsInSpinjitzu() ? this.spinjitzuProgression : 0f; 
        }
        set
        {
            spinjitzuProgression = value;
            NinjaActionGUI gui = FindObjectOfType<NinjaActionGUI>();
            if(gui)
            {
                gui.spinjitzuProgress.enabled = true;
                gui.spinjitzuProgress.fillAmount = spinjitzuProgression;
            }
        }
    }

    /// <summary>
    /// The setter also shows or hides the GUI progress image. StartSpinjitzu writes the field
    /// directly, so starting spinjitzu does not touch the image.
    /// </summary>
    public bool SpinjitzuInProgress
    {
        get { return spinjitzuInProgress; }
        set
        {
            spinjitzuInProgress = value;
            NinjaActionGUI gui = FindObjectOfType<NinjaActionGUI>();
            if (gui)
            {
                gui.spinjitzuProgress.enabled = spinjitzuInProgress;
            }
        }
    }

    public int MaxHealth
    {
        get { return maxHealth; }
        set { maxHealth = value; }
    }

    float spinjitzuDuration = 8f;     // 8 seconds at full color
    /// <summary>
    /// TakeDamage drops spinjitzu hits that arrive within this many real seconds of the last
    /// accepted one.
    /// </summary>
    float spinjitzuDamageInterval = 0.3f;     // do one tick of spinjitzu damage to any agent that passes through

    public float SpinjitzuDuration
    {
        get { return spinjitzuDuration; }
        set { spinjitzuDuration = value; }
    }

    /// <summary>
    /// Key ids collected by the character; AddDoorKey ignores duplicates.
    /// </summary>
    List<int> doorKeys = new List<int>();

    public void AddDoorKey(int key)
    {
        if (!HasDoorKey(key))
        {
            doorKeys.Add(key);
        }
    }

    public bool HasDoorKey(int key)
    {
        return doorKeys.Contains(key);
    }

    /// <summary>
    /// Maps world position to a grid node by rounding: z gives the row and x the column, each
    /// clamped into the grid. Position (3.6, 0, -0.4) gives row 0 and column 4. Returns null while
    /// GamePlayer has no level.
    /// </summary>
    public LevelNode CurrentPositionNode
    {
        get
        {
            if(GamePlayer.Instance.Level == null)
            {
                return null;
            }

            int currentRow = Mathf.Clamp(Mathf.RoundToInt(transform.position.z) , 0, GamePlayer.Instance.Level.Nodes.GetLength(0) - 1);
            int currentCol = Mathf.Clamp(Mathf.RoundToInt(transform.position.x) , 0, GamePlayer.Instance.Level.Nodes.GetLength(1) - 1);

            return GamePlayer.Instance.Level.Nodes[currentRow, currentCol];
        }
    }

    // ----- Helper functions
    // ninjas and enemies pass around weapons in their hands. this function returns the current instance of the weapon a character is currently holding
    public Weapon GetWeapon()
    {
        // Null when there is no sword transform; otherwise the first Weapon below it, whether it
        // currently hangs in the hand or on the back.
        if(swordTransform == null) { return null; }

        return swordTransform.GetComponentInChildren<Weapon>();
    }

    // some characters, such as snakes, do not have a sword transform.
    public void EquipWeapon(bool inHand)
    {

        // sometimes you want to equip a weapon before initialization, which will fail
        // since the transform is instantiated in start. in which case, we walk until initialization fails
        if (swordTransform == null)
        {
            Debug.LogWarning("Character: swordTransform is null during EquipWeapon. isPlayer = " + isPlayer);
            return;
        }

        // Each of the three guards logs and returns before anything is moved, so an early call
        // leaves the weapon where it was.
        if(GetWeapon() == null)
        {
            Debug.LogWarning("Character: GetWeapon() return null during EquipWeapon. isPlayer = " + isPlayer);
            return;
        }

        if (leftHandTransform == null)
        {
            Debug.LogWarning("Character: leftHandTransform is null during EquipWeapon. isPlayer = " + isPlayer);
            return;

        }

        // note that equipping the weapon, depending on the varient will delink the two weapon instances from eachother

        // if in hand, parent the weapon to the hand
        if (inHand)
        {
            // The local pose is reset first, so if no Hand dummy point exists the weapon sits at
            // the hand's origin.
            swordTransform.parent = handTransform;
            swordTransform.localPosition = Vector3.zero;
            swordTransform.localRotation = Quaternion.identity;
            Fabric.EventManager.Instance.PostEvent(Character.SwordDrawAudioEvent, gameObject);

            Weapon weapon = GetWeapon();
            // The animator receives the weapon type as a float cast from the enum.
            Animator.SetFloat(VarHash.weaponType, (float)weapon.type);

            // The first Hand dummy point in the weapon's own hierarchy supplies the local pose
            // under the hand.
            DummyPoint[] dummyPoints = swordTransform.gameObject.GetComponentsInChildren<DummyPoint>();

            foreach (DummyPoint point in dummyPoints)
            {
                if (point.type == DummyPointType.Hand)
                {
                   swordTransform.localPosition = point.transform.localPosition;
                   swordTransform.localRotation = point.transform.localRotation;
                   break;
                }          
            }

            // Multi-shot shurikens get a copy in the left hand. Any existing left-hand weapon is
            // destroyed first, so repeated equips do not stack copies.
            if(weapon.type == WeaponType.Shuriken && weapon.ProjectileShots > 1)
            {
                Weapon weapon2 = leftHandTransform.gameObject.GetComponentInChildren<Weapon>();
                if(weapon2 != null)
                {
                    GameObject.Destroy(weapon2.gameObject);
                }

                Vector3 weaponPos = weapon.transform.localPosition;
                Quaternion weaponRot = weapon.transform.localRotation;
                Vector3 weaponScale = weapon.transform.localScale;

                // The clone takes the original's local position, rotation and scale, so it sits
                // relative to the left hand as the original sits relative to the sword transform.
                GameObject clone = (GameObject)Instantiate(weapon.gameObject);
                clone.transform.parent = leftHandTransform;
                clone.transform.localPosition = weaponPos;
                clone.transform.localRotation = weaponRot;
                clone.transform.localScale = weaponScale;
            }

            // If the left hand's hierarchy has a LeftHand dummy point, its local pose is written
            // to swordTransform, replacing the pose taken from the Hand point.
            dummyPoints = leftHandTransform.gameObject.GetComponentsInChildren<DummyPoint>();
            foreach (DummyPoint point in dummyPoints)
            {
                if (point.type == DummyPointType.LeftHand)
                {
                    swordTransform.localPosition = point.transform.localPosition;
                    swordTransform.localRotation = point.transform.localRotation;
                    break;
                }
            }

            // Nunchucks play their "start_pos" clip; this needs an Animation component under the
            // weapon.
            if(weapon.type == WeaponType.Nunchuck)
            {
                Animation anim = weapon.GetComponentInChildren<Animation>();
                anim.Play("start_pos");
            }
        }
        // if not in hand, remove the second weapon in the left hand, and parent it to the back
        else
        {
            // Putting the weapon away first removes any left-hand copy made by the in-hand branch.
            Weapon weapon2 = leftHandTransform.gameObject.GetComponentInChildren<Weapon>();
            if (weapon2 != null)
            {
                GameObject.Destroy(weapon2.gameObject);
            }

            swordTransform.parent = backTransform;
            swordTransform.localPosition = Vector3.zero;
            swordTransform.localRotation = Quaternion.identity;

            // Only the player's animator is reset to weapon type 0; enemies keep the last value.
            if (isPlayer)
            {
                Animator.SetFloat(VarHash.weaponType, 0);
            }

            DummyPoint[] dummyPoints = swordTransform.gameObject.GetComponentsInChildren<DummyPoint>();
            foreach (DummyPoint point in dummyPoints)
            {
                if (point.type == DummyPointType.Back)
                {
                    swordTransform.localPosition = point.transform.localPosition;
                    swordTransform.localRotation = point.transform.localRotation;
                    break;
                }
            }

            // This is non-null because the earlier GetWeapon guard passed and the weapon is still
            // below swordTransform.
            Weapon weapon = swordTransform.GetComponentInChildren<Weapon>();
            if(weapon.type == WeaponType.Nunchuck)
            {
                Animation anim = weapon.GetComponentInChildren<Animation>();
                anim.Play("folded");
            }
        }
    }

    // ----- Component start functions

    void Awake()
    {
        // Caches renderers before any Start or Update, because Update's blink loops iterate these
        // arrays without checking the arrays themselves for null.
        RefreshMeshRenderers();
        // cache the blob shadow projector variable
        blobShadow = GetComponentInChildren<Projector>();
    }


    /// <summary>
    /// Call this after renderers under the character are added or replaced; the cached arrays do
    /// not refresh on their own, so blink, outline and Visible would miss the new ones.
    /// </summary>
    public void RefreshMeshRenderers()
    {
        skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        meshRenderers = GetComponentsInChildren<MeshRenderer>();
    }

    /// <summary>
    /// Runs in this order: fill the color tables, configure player or enemy, reset the outline
    /// through ToggleInteractable, clear the blink state, and for enemies subscribe the mission
    /// death listener.
    /// </summary>
    void Start()
    {
        // Needs a parent transform; the controller stays null if the parent has no
        // ICharacterController.
        controller = transform.parent.gameObject.GetComponent<ICharacterController>();

        // initialize elemental power color dictionaries
        // NONE
        elementalPowerPrimaryColors[(int)ElementalPower.None] = new Color32 (255, 255, 255, 255); // white
        // Both color tables are indexed by the ElementalPower value cast to int and hold seven
        // entries, so the seven powers set here must map to 0 through 6.
        elementalPowerSecondaryColors[(int)ElementalPower.None] = new Color32 (255, 255, 255, 255); // white

        // EARTH
        elementalPowerPrimaryColors[(int)ElementalPower.Earth] = new Color32 (83, 53, 17, 255); // brown
        elementalPowerSecondaryColors[(int)ElementalPower.Earth] = new Color32 (231, 176, 109, 255); // tan

        // FIRE
        elementalPowerPrimaryColors[(int)ElementalPower.Fire] = new Color32 (255, 48, 0, 255);  // red
        elementalPowerSecondaryColors[(int)ElementalPower.Fire] = new Color32 (255, 234, 3, 255);  // yellow

        // ICE
        elementalPowerPrimaryColors[(int)ElementalPower.Ice] = new Color32 (17, 2, 230, 255); // blue
        elementalPowerSecondaryColors[(int)ElementalPower.Ice] = new Color32 (175, 202, 252, 255); // light blue

        // ENERGY
        elementalPowerPrimaryColors[(int)ElementalPower.Energy] = new Color32 (2, 188, 230, 255);       // aqua
        elementalPowerSecondaryColors[(int)ElementalPower.Energy] = new Color32 (202, 250, 252, 255);       // very light aqua

        // SMOKE
        elementalPowerPrimaryColors[(int)ElementalPower.Smoke] = new Color32 (255, 255, 255, 255);      // white
        elementalPowerSecondaryColors[(int)ElementalPower.Smoke] = new Color32 (175, 234, 255, 255);      // very light blue

        // LIGHTING 
        elementalPowerPrimaryColors[(int)ElementalPower.Lightning] = new Color32 (2, 255, 6, 255);      // bright green
        elementalPowerSecondaryColors[(int)ElementalPower.Lightning] = new Color32 (247, 255, 94, 255);     // light yellow green

        // Player setup chooses the ninja, builds its minifig, applies team stats, restores GUI
        // state, fills health and raises onPlayerStart.
        if (isPlayer)
        {
            PlayerProfile profile = GameController.Instance.PlayerProfile;
            int id = 0;
            // Keeps an assigned, living ninjaID; otherwise takes the first living member of the
            // team. With ninjaID 0 and team [3, 5] where 3 is dead, id becomes 5. If every member
            // is dead, id stays 0.
            if (ninjaID != 0 && !GameController.Instance.MissionStats.deadNinjaIDs.Contains(ninjaID))
            {
                id = ninjaID;
            }
            else
            {
                foreach (int ninjaId in profile.NinjaTeam)
                {
                    if (!GameController.Instance.MissionStats.deadNinjaIDs.Contains(ninjaId))
                    {
                        id = ninjaId;
                        break;
                    }
                }
            }
            CharacterBuilder.ConfigureMinifig(this, id, true);
            // Max health comes from the profile; current health is filled to it further down.
            MaxHealth = profile.MaxHealth;
            int level = profile.GetNinjaLevel(Team.GetTypeForID(id));
            Team.Configure(this, id, level);

            // The true argument includes inactive GUI objects in the search.
            NinjaTeamGUI ninjaTeamGUI = InGameGUIController.Instance.GetComponentInChildren<NinjaTeamGUI>(true);
            if (ninjaTeamGUI)
            {
                if(ninjaTeamGUI.characterTextureDict.Count > 0)
                {
                    // Portrait 0 shows the active ninja, and team slot i maps to portraits[i + 1].
                    // characterTextureDict must contain the chosen id once it has any entries.
                    ninjaTeamGUI.portraits[0].Configure(id, ninjaTeamGUI.characterTextureDict[id], NinjaPortraitState.Selected);
                }

                for (int i = 0; i < profile.NinjaTeam.Length; i++)
                {
                    int ninja = profile.GetNinjaInTeam(i);
                    // Because of the i > 0 test, team slot 0's frame is changed only when it is
                    // the chosen ninja; the other slots are marked dead or active.
                    if (ninja == id)
                    {
                        ninjaTeamGUI.portraits[i + 1].SetFrameState(NinjaPortraitState.Selected);
                    }
                    else if (i > 0)
                    {
                        if (GameController.Instance.MissionStats.deadNinjaIDs.Contains(ninja))
                        {
                            ninjaTeamGUI.portraits[i + 1].SetFrameState(NinjaPortraitState.Disabled);
                        }
                        else
                        {
                            ninjaTeamGUI.portraits[i + 1].SetFrameState(NinjaPortraitState.Active);
                        }
                    }
                }
            }

            NinjaActionGUI ninjaActionGUI = InGameGUIController.Instance.GetComponentInChildren<NinjaActionGUI>(true);
            if(ninjaActionGUI)
            {
                // The playing state's component, also when the level editor plays with the game
                // controller idle.
                ninjaActionGUI.spinjitzuCount.text = GameController.Instance.GetComponent<GameControllerStatePlaying>().SpinjitzuCount.ToString();
                ninjaActionGUI.spinjitzuProgress.enabled = false;
                ninjaActionGUI.spinjitzuProgress.fillAmount = 0f;
            }

            // starting actually has to change depending on the ability level of Agility
            health = maxHealth;

            // Always true inside the player branch; the GUI HealthBar replaces any bar assigned in
            // the inspector.
            if(isPlayer)
            {
                healthBar = InGameGUIController.Instance.GetComponentInChildren<HealthBar>(true);
            }
            if(healthBar)
            {
                healthBar.UpdateHealth(health, false);
                healthBar.UpdateMaxHealth(MaxHealth);
            }

            //BIG HORRIBLE FIX to avoid NULL pointer exception when entering next mission in sequence
            if (onPlayerStart != null)
                onPlayerStart();
            //X-BIG HORRIBLE FIX

            if (GameController.Instance != null)
            {
                // Mission stats record the player's start once setup is complete.
                GameController.Instance.MissionStats.ReportPlayerStart();
            }

            //Display correct ninja spinjitzu GUI
            if (ninjaActionGUI)
            {
                ninjaActionGUI.ApplySpinjitzuImage(this.elementalPower);
            }

            // The player spawns turned 90 degrees about the vertical axis.
            transform.Rotate(new Vector3(0, 90, 0));
        }
        else
        {
            // Enemy health comes from its AIAgent, so the controller must be an AIController whose
            // agent is an AIAgent.
            MaxHealth = ((controller as AIController).agent as AIAgent).health;
            health = maxHealth;

            // Enemies begin with the weapon on the back.
            EquipWeapon(false);
        }

        // isInteractable is still false here, so this zeroes _OutlineSwitch on all enabled
        // renderers.
        ToggleInteractable();

        // With float.MinValue, Time.time minus this is huge, so the 0.3 s blink window starts
        // closed.
        lastDamageTime = float.MinValue;
        damageBlinkValue = 0f;

        // Only enemies report deaths to the MissionController; this needs GameController.Instance
        // and its MissionController to exist when an enemy starts.
        if (!isPlayer)
        {
          
            // We can safely add character.OnCharacterDead listeners only after the characters have been created, so we
            // do it here in the Start() phase.
            this.OnCharacterDead += GameController.Instance.MissionController.OnCharacterDead;

        }
    }

  

    /// <summary>
    /// Toggles the cached renderers. Particle renderers are looked up afresh on each call and
    /// changed only for enemies.
    /// </summary>
    public void Visible(bool visible)
    {
        foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
        {
            if (skinnedMeshRenderer != null)
            {
                skinnedMeshRenderer.enabled = visible;
            }
        }
        foreach (MeshRenderer meshRenderer in meshRenderers)
        {
            if (meshRenderer != null)
            {
                meshRenderer.enabled = visible;
            }
        }
        // Particle systems need to have renderers disabled as well.
        // Only enemies are handled here because GamePlayer turns the Character's visibility
        // off in states like PrepareForMissionEnd, to visually hide the characters.
        // Particle systems are a part of the player characters (shadow clones currently use
        // a particle system).
       
        if (!isPlayer)
        {
            // Each particle system must carry a Renderer on the same object.
            foreach (ParticleSystem particleSystem in GetComponentsInChildren<ParticleSystem>())
            {
                particleSystem.GetComponent<Renderer>().enabled = visible;
            }
        }
    }

    // ----- State changing functions
    public int CurrentStateNameHash()
    {
        // Reads the short name hash of the current state on animator layer 0.
        if (Animator != null)
            return Animator.GetCurrentAnimatorStateInfo(0).shortNameHash;

        // Without an animator the character reports idle, so every Is* check below treats it as
        // idle.
        return StateHash.idle;
    }

    public string CurrentStateName()
    {
        // Looks up the readable name for the current state hash, logging an error and returning an
        // empty string for states missing from the table.
        if (StateHash.hashToName.ContainsKey(CurrentStateNameHash()))
        {
            return StateHash.hashToName[CurrentStateNameHash()];
        }
        else
        {
            Debug.LogError("State name hash value not in dictionary");
            return string.Empty;
        }
    }

    /// <summary>
    /// The single-state predicates below compare the current layer-0 hash with one StateHash
    /// constant each.
    /// </summary>
    public bool IsClimbing()
    {
        int currentStateHash = CurrentStateNameHash();

        if (currentStateHash == StateHash.climbing)
        {
            return true;
        }

        return false;
    }

    public bool IsRunning()
    {
        int currentStateHash = CurrentStateNameHash();

        if (currentStateHash == StateHash.moving)
        {
            return true;
        }

        return false;
    }

    public bool IsIdle()
    {
        int currentStateHash = CurrentStateNameHash();

        if (currentStateHash == StateHash.idle)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Spectating a combat counts as preparing for it.
    /// </summary>
    public bool IsPreparingCombat()
    {
        int currentStateHash = CurrentStateNameHash();

        if (currentStateHash == StateHash.preparingCombat)
        {
            return true;
        }

        if (currentStateHash == StateHash.spectatingCombat)
        {
            return true;
        }

        return false;
    }

    public bool IsInCombat()
    {
        int currentStateHash = CurrentStateNameHash();

        // rather than csomething like checking if the name hash starts with "Combat" or contains duelling, we manually check each state
        // to be precise about what we count as in combat, this has the benefit of allowing ninjas to travel to adjacent tiles during preparation, without loosing their staunch.
        if (currentStateHash == StateHash.combatReady)
        {
            return true;
        }

        if (currentStateHash == StateHash.duelling)
        {
            return true;
        }

        if (currentStateHash == StateHash.playerAttackOption)
        {
            return true;
        }

        if (currentStateHash == StateHash.enemyAttackOption)
        {
            return true;
        }

        if (currentStateHash == StateHash.playerAttackSuccess)
        {
            return true;
        }

        if (currentStateHash == StateHash.playerAttackBlocked)
        {
            return true;
        }

        if (currentStateHash == StateHash.enemyAttackSuccess)
        {
            return true;
        }

        if (currentStateHash == StateHash.enemyAttackBlocked)
        {
            return true;
        }

        if (currentStateHash == StateHash.secondaryAttack)
        {
            return true;
        }

        if (currentStateHash == StateHash.secondaryAttackHit)
        {
            return true;
        }

        return false;
    }

    public bool IsHiding()
    {
        int currentStateHash = CurrentStateNameHash();

        if (currentStateHash == StateHash.hiding)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Dead when the animator is in the dead state, when an enemy's AIAgent is already marked Dead
    /// (OnCharacterDie sets this before the animation changes state), or when the player is in the
    /// mission-ending state, which also makes TakeDamage ignore further hits.
    /// </summary>
    public bool IsDead()
    {
        int currentStateHash = CurrentStateNameHash();

        if (currentStateHash == StateHash.dead)
        {
            return true;
        }

        // another easy way to tell if an agent is dead is to check if their AIAgent state is set to dead
        if (!isPlayer && Controller != null && (Controller as AIController).agent as AIAgent != null && ((Controller as AIController).agent as AIAgent).State == AIAgentState.Dead)
        {
            return true;
        }

        // If player was caught, return true so they receive no damage
        if (isPlayer && currentStateHash == StateHash.missionEnding)
        {
            return true;
        }

        return false;
    }

    public bool IsTrapped()
    {
        int currentStateHash = CurrentStateNameHash();

        if (currentStateHash == StateHash.trapped)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Covers the melee sneak attack and both stages of the ranged one.
    /// </summary>
    public bool IsSneakAttacking()
    {
        int currentStateHash = CurrentStateNameHash();

        if (currentStateHash == StateHash.performSneakAttack)
        {
            return true;
        }

        if (currentStateHash == StateHash.rangedSneakAttack)
        {
            return true;
        }

        if (currentStateHash == StateHash.rangedSneakAttackAnticipation)
        {
            return true;
        }

        return false;
    }

    public bool IsPreparingSneakAttack()
    {
        int currentStateHash = CurrentStateNameHash();

        if (currentStateHash == StateHash.preparingSneakAttack)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True for the three spinjitzu animator states, or while the spinjitzuInProgress flag is set,
    /// which StartSpinjitzu raises before the animator changes state.
    /// </summary>
    public bool IsInSpinjitzu()
    {
        int currentStateHash = CurrentStateNameHash();

        if (currentStateHash == StateHash.prepareSpinjitzu)
        {
            return true;
        }
        if (currentStateHash == StateHash.spintitzu)
        {
            return true;
        }
        if (currentStateHash == StateHash.endSpinjitzu)
        {
            return true;
        }
        // The flag keeps movement and collision in spinjitzu mode while the animator is still
        // catching up.
        if(spinjitzuInProgress)
        {
            return true;
        }

        return false;
    }

    public bool IsSwingHitting()
    {
        int currentStateHash = CurrentStateNameHash();

        if (currentStateHash == StateHash.preparingSwingHit)
        {
            return true;
        }
        if (currentStateHash == StateHash.swingHitSuccess)
        {
            return true;
        }
        if (currentStateHash == StateHash.swingHitFailed)
        {
            return true;
        }

        return false;
    }

    // --- method used to identify whether or not the current agent is a boss or not
    public bool IsSnakeBoss()
    {
        // Players and characters without a controller are never bosses. For the five listed boss
        // types, WalkTo stops at ladder edges and spinjitzu contact damage is quartered.
        if (isPlayer)
        {
            return false;
        }
        else if (Controller == null)
        {
            return false;
        }
        else
        {
            // Assumes the controller is an AIController.
            AIAgentType agentType = (Controller as AIController).agent.GetAgentType();

            switch (agentType)
            {
                case AIAgentType.SnakeBossEnemy:
                case AIAgentType.ConstrictaiBossEnemy:
                case AIAgentType.FangpyreBossEnemy:
                case AIAgentType.HypnobraiBossEnemy:
                case AIAgentType.VenomariBossEnemy:
                    return true;
                default:
                    return false;
            }
        }
    }

    // ----- Accessor functions

    // Find the sword tapping icon located in the sword's children
    public SwordTappingIcon GetSwordTappingIcon()
    {
        // Requires swordTransform; searches only the weapon's hierarchy.
        return swordTransform.gameObject.GetComponentInChildren<SwordTappingIcon>();
    }

    /// <summary>
    /// Searches the whole character hierarchy, including inactive-free children only as
    /// GetComponentInChildren allows.
    /// </summary>
    public SwordDuelIcon GetSwordDuelIcon()
    {
        return this.gameObject.GetComponentInChildren<SwordDuelIcon>();
    }

    /// <summary>
    /// Spinjitzu hits are throttled, then ignored if the character is already dead. A player may
    /// dodge with chance AgilityLevel/20, taking no damage. Otherwise health drops, the screen
    /// flashes red, and health at or below zero is clamped to 0 and triggers OnCharacterDie; a
    /// non-lethal hit starts the blink.
    /// </summary>
    public void TakeDamage(int amount, Vector3 fromPosition, DamageType damageType)
    {
        if(damageType == DamageType.Spinjitzu)
        {
            // Real time is used, so the throttle does not depend on Time.timeScale. With a 0.3 s
            // interval and hits at 1.0 and 1.2, the second is dropped and a hit at 1.35 is
            // accepted.
            float now = Time.realtimeSinceStartup;
            if(now > lastSpinjitzuDamageTime + spinjitzuDamageInterval)
            {
                lastSpinjitzuDamageTime = Time.realtimeSinceStartup;
            }
            else
            {
                return;
            }
        }
   

        if (!IsDead())
        {
            PlayerProfile profile = GameController.Instance.PlayerProfile;

            // AgilityLevel 4 gives a 20% dodge chance; a level of 20 or more makes the comparison
            // true for every Random.value below 1.
            if (isPlayer && profile.AgilityLevel > 0 && Random.value < profile.AgilityLevel / 20f)
            {
                ShowCombatEventType(CombatSpecialEventType.Dodge);
                GamePlayer.Instance.ScreenFlash.FlashAlpha(0.5f, 2.5f, Color.white);
            }
            else
            {
                // Health is written directly, so the setter's clamp and bar update do not run; the
                // bar is updated a few lines below.
                health -= amount;
                GamePlayer.Instance.ScreenFlash.FlashAlpha(0.5f, 2.5f, Color.red);

                // The killing hit does not set lastDamageTime, so a dying character does not
                // blink.
                if (health <= 0)
                {
                    health = 0;
                    OnCharacterDie(fromPosition, damageType);
                }
                else
                {
                    lastDamageTime = Time.time;
                }


                if (isPlayer && healthBar != null)
                {
                    healthBar.UpdateHealth(health, true);
                }
                else if (isPlayer)
                {
                    Debug.LogWarning("HealthBar is null");
                }


                // An exact type match is required, so a subclass of GameControllerStatePlaying
                // does not receive the ratio. With health 45 and max 100, it reports 0.45.
                if (isPlayer && GameController.Instance.currentState != null && GameController.Instance.currentState.GetType() == typeof(GameControllerStatePlaying))
                {
                    (GameController.Instance.currentState as GameControllerStatePlaying).SetNinjaHealth(ninjaID, (float)health / (float)maxHealth);
                }

                // The floating number is shown for the killing hit as well.
                ShowDamageNumber(amount, damageType);
            }

        }
    }

    /// <summary>
    /// Spawns two floating texts above the character: the amount, sized and colored by how large it
    /// is, and a label for the damage type or hit streak. It also shakes the main camera.
    /// </summary>
    void ShowDamageNumber(int amount, DamageType damageType)
    {
        // combat fx
        GameObject combatFx = (GameObject)Instantiate(Resources.Load("Prefabs/FXs/AnimatedNumberCharacterFX"));
        AnimatedNumberFX animatedNumberFXDamage = combatFx.GetComponent<AnimatedNumberFX>();
        Text damageNumberText = animatedNumberFXDamage.GetComponentInChildren<Text>();
        int fontSize = 36;
        Color32 damageTextColor = (Color32)new Color32(255, 0, 0, 255);
        Color32 damageTextOutlineColor = (Color32)new Color32(115, 15, 15, 255);

        // The tiers test strictly greater than, from the top down. An amount of 130 falls in the
        // >125 tier (size 38, color 212,0,0), while exactly 50 falls through to the last branch
        // with size 28.
        if (amount > 800)
        {
            fontSize = 78;
            damageTextColor = (Color32)new Color32(255, 255, 255, 255);
        }
        else if (amount > 700)
        {
            fontSize = 72;
            damageTextColor = (Color32)new Color32(255, 120, 120, 255);
        }
        else if (amount > 600)
        {
            fontSize = 64;
            damageTextColor = (Color32)new Color32(255, 120, 120, 255);
        }
        else if (amount > 500)
        {
            fontSize = 58;
            damageTextColor = (Color32)new Color32(255, 77, 77, 255);
        }
        else if (amount > 400)
        {
            fontSize = 52;
            damageTextColor = (Color32)new Color32(255, 77, 77, 255);
        }
        else if (amount > 300)
        {
            fontSize = 48;
            damageTextColor = (Color32)new Color32(255, 0, 0, 255);
        }
        else if (amount > 200)
        {
            fontSize = 44;
            damageTextColor = (Color32)new Color32(255, 0, 0, 255);
        }
        else if (amount > 150)
        {
            fontSize = 40;
            damageTextColor = (Color32)new Color32(255, 0, 0, 255);
        }
        else if (amount > 125)
        {
            fontSize = 38;
            damageTextColor = (Color32)new Color32(212, 0, 0, 255);
        }
        else if (amount > 100)
        {
            fontSize = 36;
            damageTextColor = (Color32)new Color32(212, 0, 0, 255);
        }
        else if (amount > 80)
        {
            fontSize = 34;
            damageTextColor = (Color32)new Color32(212, 0, 0, 255);
        }
        else if (amount > 60)
        {
            fontSize = 32;
            damageTextColor = (Color32)new Color32(194, 2, 2, 255);
        }
        else if (amount > 50)
        {
            fontSize = 30;
            damageTextColor = (Color32)new Color32(194, 2, 2, 255);
        }
        else
        {
            fontSize = 28;
            damageTextColor = (Color32)new Color32(194, 2, 2, 255);
        }

        // The tier's font size is applied before the text is set.
        damageNumberText.fontSize = fontSize;
        animatedNumberFXDamage.SetText(transform, amount.ToString(), false);

        // Perfect attacks override the tier color with white after the size has been chosen.
        if (damageType == DamageType.PerfectAttack)
        {
            damageTextColor = (Color32)new Color32(255, 255, 255, 255);
        }

        // The tier color goes into colorFrom and the fixed dark red into colorTo.
        animatedNumberFXDamage.typefaceAnimator.colorTo = damageTextOutlineColor;
        animatedNumberFXDamage.typefaceAnimator.colorFrom = damageTextColor;

        GameObject combatDamTypeFx = (GameObject)Instantiate(Resources.Load("Prefabs/FXs/AnimatedNumberCharacterDamTypeFX"));
        AnimatedNumberFX animatedNumberFXDamageType = combatDamTypeFx.GetComponent<AnimatedNumberFX>();
        Text damageTypeText = animatedNumberFXDamageType.GetComponentInChildren<Text>();

        int fontSizeDamageType = 32;

        // The current hit streak from the combat manager drives both the shake strength and the
        // "x" label.
        int combatConsecutiveHit = GamePlayer.Instance.CombatManager.consecutiveHits;

        //Shake main camera as typefaces animate up - slightly different amount for each type
        if (isPlayer)
        {
            // The player being hit gives a fixed shake. For enemies, the first argument grows with
            // the streak: 1 hit gives 0.2, 2 gives 0.6, 3 gives 0.8, and 4 or more give 1.2.
            Camera.main.gameObject.GetComponent<InGameCam>().Shake(0.7f, 0.5f);
        }
        else
        {
            if (combatConsecutiveHit > 3)
            {
                Camera.main.gameObject.GetComponent<InGameCam>().Shake(1.2f, 0.5f);
            }
            else if (combatConsecutiveHit > 2)
            {
                Camera.main.gameObject.GetComponent<InGameCam>().Shake(0.8f, 0.5f);
            }
            else if (combatConsecutiveHit > 1)
            {
                Camera.main.gameObject.GetComponent<InGameCam>().Shake(0.6f, 0.5f);
            }
            else
            {
                Camera.main.gameObject.GetComponent<InGameCam>().Shake(0.2f, 0.5f);
            }
        }

        //Add on special combat typefaces - perfect, backstab, stealth, consecutive combat hits, etc
        if (damageType == DamageType.EnemyAttack || damageType == DamageType.PerfectAttack)
        {
            // A streak above 1 shows e.g. "x3" and grows the label font by 4 per hit: 32 + 3 × 4 =
            // 44. Otherwise the label is a single space.
            if (combatConsecutiveHit > 1)
            {
                animatedNumberFXDamageType.SetText(transform, "x" + combatConsecutiveHit, false);
                fontSizeDamageType = fontSizeDamageType + (combatConsecutiveHit * 4);
            }
            else
            {
                animatedNumberFXDamageType.SetText(transform, " ", false);
            }
        }
        else if (damageType == DamageType.SneakAttack)
        {
            animatedNumberFXDamageType.SetText(transform, "DAMTYPE_STEALTH", true);
        }
        else if (damageType == DamageType.SecondaryAttack)
        {
            animatedNumberFXDamageType.SetText(transform, "DAMTYPE_BACKSTAB", true);
        }
        else if (damageType == DamageType.PerfectAttack)
        {
            animatedNumberFXDamageType.SetText(transform, "COMBAT_PERFECT", true);
            fontSizeDamageType = fontSizeDamageType + 12;
        }
        else if (damageType == DamageType.Trap)
        {
            animatedNumberFXDamageType.SetText(transform, "DAMTYPE_TRAP", true);
        }
        else if (damageType == DamageType.Spinjitzu)
        {
            animatedNumberFXDamageType.SetText(transform, "ABILITY_SPINJITZU", true);
        }
        else if (damageType == DamageType.Explosion)
        {
            animatedNumberFXDamageType.SetText(transform, "DAMTYPE_EXPLOSION", true);
        }

        // Damage types with no branch above leave the label text unset but still get the size.
        damageTypeText.fontSize = fontSizeDamageType;
    }

    /// <summary>
    /// Shows a floating label for a combat event. PerfectAttack, None and SecondaryAttack produce
    /// nothing. CombatWon is suppressed while alerts are active or while any living agent stands
    /// within 5 units.
    /// </summary>
    public void ShowCombatEventType(CombatSpecialEventType eventType)
    {
        if (eventType == CombatSpecialEventType.PerfectAttack || eventType == CombatSpecialEventType.None || eventType == CombatSpecialEventType.SecondaryAttack)
        {
            return;
        }

        // AlertCount above zero means combat is not yet considered won.
        if(eventType == CombatSpecialEventType.CombatWon && GameController.Instance.AlertCount > 0)
        {
            return;
        }

        if (eventType == CombatSpecialEventType.CombatWon)
        {
            foreach(AIAgent enemy in GameController.Instance.CurrentLevel.Agents)
            {
                if(enemy.Character.IsDead()) { continue; }

                // The distance check is in full 3D, so enemies on other elevations within 5 units
                // also suppress the label.
                if(Vector3.Distance(enemy.Character.transform.position, transform.position) <= 5f)
                {
                    return;
                }
            }
        }
        // fade in and out of combat fx
        GameObject combatEventTypeFx = (GameObject)Instantiate(Resources.Load("Prefabs/FXs/AnimatedNumberCharacterEventTypeFx"));
        AnimatedNumberFX animatedNumberFX = combatEventTypeFx.GetComponent<AnimatedNumberFX>();
        Text damageNumberText = animatedNumberFX.GetComponentInChildren<Text>();

        int fontSize = 32;

        if (eventType == CombatSpecialEventType.CounterAttack)
        {
            animatedNumberFX.SetText(transform, "COMBAT_COUNTER", true);
        }
        else if (eventType == CombatSpecialEventType.Dodge)
        {
            animatedNumberFX.SetText(transform, "ABILITY_DODGE", true);
        }
        else if (eventType == CombatSpecialEventType.Deflection)
        {
            animatedNumberFX.SetText(transform, "COMBAT_DEFLECT", true);
        }
        else if (eventType == CombatSpecialEventType.SurpriseAttack)
        {
            animatedNumberFX.SetText(transform, "COMBAT_SURPRISE", true);
        }
        else if (eventType == CombatSpecialEventType.CombatWon)
        {
            //BIG HACK to fix frozen typing indicator when combat_won typeface is queued right after another typeface
            animatedNumberFX.typefaceAnimator.Stop(); //make sure the typing indicator is not currently playing, before...
            //X-BIG HACK to fix frozen typing indicator when combat_won typeface is queued right after another typeface
            animatedNumberFX.SetText(transform, "COMBAT_WON", true);
            // Delay and duration are set after SetText and before Play, so the won or lost label
            // waits 1.3 s and then animates for 1.3 s.
            animatedNumberFX.typefaceAnimator.delay = 1.3f;
            animatedNumberFX.typefaceAnimator.duration = 1.3f;
            animatedNumberFX.typefaceAnimator.Play();
        }
        else if (eventType == CombatSpecialEventType.CombatLost)
        {
            //BIG HACK to fix frozen typing indicator when combat_won typeface is queued right after another typeface
            animatedNumberFX.typefaceAnimator.Stop();
            //X-BIG HACK
            animatedNumberFX.SetText(transform, "COMBAT_LOST", true);
            animatedNumberFX.typefaceAnimator.delay = 1.3f;
            animatedNumberFX.typefaceAnimator.duration = 1.3f;
            animatedNumberFX.typefaceAnimator.Play();
        }

        // Every event label uses the same size of 32.
        damageNumberText.fontSize = fontSize;
    }

    // ----- Game state functions

    void OnCharacterDie(Vector3 fromPosition, DamageType damageType)
    {
        // Play animation of player dying
        Animator.SetTrigger(TriggerHash.die);

        // The animator's die trigger is set before anything else, so the animation starts even if
        // a callback below fails.
        if (blobShadow)
            blobShadow.enabled = false;

        // The player just died. Cascade a mission restart.
        if (isPlayer)
        {
            // A present editor state machine means editor playback. Death then waits in a
            // coroutine and ends in a restart message, and onPlayerDead is not raised.
            if (EditorStateMachine.Instance != null)
            {
                // We are in Mission Editor, and the currently playing mission will restart...
                // Delay the player's death a bit to make it feel more real.
                StartCoroutine(DelayedPlayerDeadMsg());
            }
            else if(onPlayerDead != null)
            {
                onPlayerDead();
            }
        }

        // An enemy just died. Record it and notify listeners.
        else if (!isPlayer)
        {
            // The enemy is first made non-interactable and its agent marked Dead, so IsDead is
            // already true for the statistics and the OnCharacterDead listeners that follow.
            isInteractable = false;
            (controller as AIController).agent.SetState(AIAgentState.Dead);

            if (GameController.Instance != null)
            {
                GameController.Instance.MissionStats.ReportEnemyDead();
            }

            if (OnCharacterDead != null)
            {
                OnCharacterDead(GameController.Instance.CurrentLevel, this, damageType);
            }
            
            // If an enemy is dead turn off its collider. This is a optimization for when
            // this enemy is passed by other living enemies.
            BoxCollider collider = gameObject.GetComponent<BoxCollider>();
            // Requires a BoxCollider on the character's object.
            collider.enabled = false;

        }
    }

    /// <summary>
    /// Waits 2 seconds of scaled time, then pushes a message state whose close action calls Respawn
    /// on this character.
    /// </summary>
    IEnumerator DelayedPlayerDeadMsg()
    {
        // Let the death animation play out for a bit...
        yield return new WaitForSeconds(2);

        // Player died but it's Mission Editor... Let's restart the mission playback after a bit.
        // Make sure the user knows something interesting just happened
        Message msg = EditorStateMachine.Instance.GetComponent<Message>();
        msg.msg = "Player has died...";
        msg.OnCloseAction = Respawn;
        EditorStateMachine.Instance.PushState(msg);
    }

 
    /// <summary>
    /// Only a living player completes the mission. With an onMissionAccomplished listener, that
    /// listener takes over. Without one, the editor shows a message: after the last theme it
    /// returns to editing, and otherwise it asks whether to load the next theme.
    /// </summary>
    public void OnCharacterReachEndFlag()
    {
        if (isPlayer && !IsDead())
        {
            if (GameController.Instance != null)
            {
                GameController.Instance.MissionStats.ReportLevelCompleted();
            }

            // The theme index is zero-based; at index 1 of 3 themes the text reads "Mission 2 of
            // 3".
            int currentThemeIndex = GamePlayer.Instance.Level.LevelTheme.index;
            int totalThemeCount = GamePlayer.Instance.Level.LevelThemeCollection.themes.Count;
            // The editor fallback needs EditorStateMachine.Instance with Message and MessageYesNo
            // components.
            if (onMissionAccomplished == null)
            {
                // If we just reached the last index in a sequence of theme collection, return to editor
                if (GamePlayer.Instance.Level.LevelTheme.index == (GamePlayer.Instance.Level.LevelThemeCollection.themes.Count - 1))
                {
                    Message msg = EditorStateMachine.Instance.GetComponent<Message>();
                    msg.msg = "Mission " + (currentThemeIndex + 1) + " of " + totalThemeCount + " Accomplished!\nReturning to Editor";
                    msg.OnCloseAction = StopPlaying;
                    EditorStateMachine.Instance.PushState(msg);
                }

                // If we still have themes in current  theme collection, try to load up the most recent
                else
                {
                    MessageYesNo msgYesNo = EditorStateMachine.Instance.GetComponent<MessageYesNo>();
                    msgYesNo.msg = "Mission " + (currentThemeIndex + 1) + " of " + totalThemeCount + " Accomplished!\nLoading next mission...";
                    msgYesNo.OnOkAction = LoadNextSequence;
                    msgYesNo.OnCancelAction = StopPlaying;
                    EditorStateMachine.Instance.PushState(msgYesNo);
                }
            }
            else
            {
                onMissionAccomplished();
                return;
            }
        }
    }

    /// <summary>
    /// Generates a level for the next theme with the same collection, style and seed, replaces the
    /// GamePlayer object, builds the visuals, starts exploring and updates the debug GUI with the
    /// new level's details.
    /// </summary>
    void LoadNextSequence()
    {
        if (EditorStateMachine.Instance != null)
        {
            // Still have levels to play in current theme collection, let's attempt to generate one.
            LevelEngine generator = new LevelEngine();
            LevelThemeCollection themeCollection = GamePlayer.Instance.Level.LevelThemeCollection;
            // Takes index + 1; OnCharacterReachEndFlag offers this only when the current theme is
            // not the last one.
            LevelTheme theme = themeCollection.themes.values[GamePlayer.Instance.Level.LevelTheme.index + 1];
            LevelStyle style = GamePlayer.Instance.Level.LevelStyle;

            // Generate and use the new level
            EditorStateMachine.Instance.level = generator.GenerateLevel(themeCollection, theme, style, GamePlayer.Instance.Level.Seed, ElementalPower.None, ElementalPower.None);

            // The old GamePlayer object is destroyed and a new one created and initialized before
            // the level is built and the new Player is read.
            GameObject levelHolder = FindObjectOfType<GamePlayer>().gameObject;
            if(levelHolder != null)
            {
                Destroy(levelHolder);
            }
            levelHolder = new GameObject();
            levelHolder.name = "GamePlayer";
            GamePlayer gamerPlayer = levelHolder.AddComponent<GamePlayer>();
            gamerPlayer.Initialize(EditorStateMachine.Instance.level);

            EditorStateMachine.Instance.levelVisualizer.BuildLevel(EditorStateMachine.Instance.level, EditorStateMachine.Instance.level.LevelStyle, -1, true);
            GamePlayer.Instance.SetState(GamePlayerState.Exploring);
            // Hooks this character's end-flag handler onto the new player's character, so reaching
            // the flag again continues through the same sequence flow.
            GamePlayer.Instance.Player.Character.onMissionAccomplished += OnCharacterReachEndFlag;

            string nameStyle = style.styleName;

            ((EditorStateMachine.Instance.debugGUI as DebugGUI)).SetLevelInfo(GamePlayer.Instance.Level.Seed, nameStyle, themeCollection.collectionName, theme.themeName);
        }
    }

    // ----- Game play functions
    public void Respawn()
    {
        // Restores full health, moves to the start node, clears the route, refreshes the health
        // bar and AI, resets animator state, puts the weapon away, returns to exploring, makes the
        // character visible, rebuilds it as the first living ninja and restores the team GUI.
        PlayerProfile profile = GameController.Instance.PlayerProfile;
        health = MaxHealth;
        // UpdateLevel builds a new PathFinding, so any earlier path nodes no longer belong to the
        // current pathfinder.
        UpdateLevel(GamePlayer.Instance.Level.Nodes); // Teleports back to a player start node
        ResetPath();

        healthBar = FindObjectOfType<HealthBar>();
        if (healthBar != null)
        {
            healthBar.UpdateHealth(health, true);
        }

        GamePlayer.Instance.Level.ResetAI();
        // Pending triggers are cleared first, so the reset trigger set below is the only one left
        // queued.
        TriggerHash.ResetTriggers(Animator);
        EquipWeapon(false);

        Animator.SetBool(VarHash.isMoving, false);

        GamePlayer.Instance.SetState(GamePlayerState.Exploring);
        Animator.SetTrigger(TriggerHash.reset);

        Visible(true);
        lastDamageTime = float.MinValue;

        // need to reconfigure in case we went back to a new player
        int id = 0;
        // Unlike Start, this ignores ninjaID and takes the first living team member; if all are
        // dead, id stays 0.
        foreach (int ninjaId in profile.NinjaTeam)
        {
            if (!GameController.Instance.MissionStats.deadNinjaIDs.Contains(ninjaId))
            {
                id = ninjaId;
                break;
            }
        }
        CharacterBuilder.ConfigureMinifig(this, id, true);
        int level = profile.GetNinjaLevel(Team.GetTypeForID(id));
        Team.Configure(this, id, level);

        // Restore Ninja Team Portraits and States for new character
        NinjaTeamGUI ninjaTeamGUI = FindObjectOfType<NinjaTeamGUI>();
        if (ninjaTeamGUI)
        {
            if (ninjaTeamGUI.characterTextureDict.Count > 0)
            {
                ninjaTeamGUI.portraits[0].Configure(id, ninjaTeamGUI.characterTextureDict[id], NinjaPortraitState.Selected);
            }

            for (int i = 0; i < profile.NinjaTeam.Length; i++)
            {
                int ninja = profile.GetNinjaInTeam(i);
                if (ninja == id)
                {
                    ninjaTeamGUI.portraits[i + 1].SetFrameState(NinjaPortraitState.Selected);
                }
                else if (i > 0)
                {
                    if (GameController.Instance.MissionStats.deadNinjaIDs.Contains(ninja))
                    {
                        ninjaTeamGUI.portraits[i + 1].SetFrameState(NinjaPortraitState.Disabled);
                    }
                    else
                    {
                        ninjaTeamGUI.portraits[i + 1].SetFrameState(NinjaPortraitState.Active);
                    }
                }
            }

            NinjaActionGUI ninjaActionGUI = FindObjectOfType<NinjaActionGUI>();
            if (ninjaActionGUI)
            {
                ninjaActionGUI.ApplySpinjitzuImage(GamePlayer.Instance.Player.Character.elementalPower);
            }
            else
            {
                Debug.LogWarning("Could not change Spinjitzu image to new elemental power...");
            }
        }

        // Both icons must exist under the character.
        GetSwordDuelIcon().Show(false);
        GetSwordTappingIcon().Show(false, false);

        Spinjitzu spinjitzu = GetComponentInChildren<Spinjitzu>();
        if(spinjitzu != null)
        {
            GameObject.Destroy(spinjitzu.gameObject);
        }
    }

    /// <summary>
    /// Returns GamePlayer to idle and the editor to its Editing state; used as a close or cancel
    /// action of the end-of-mission messages.
    /// </summary>
    void StopPlaying()
    {
        GamePlayer.Instance.SetState(GamePlayerState.Idle);
        EditorStateMachine.Instance.SetState(EditorStateMachine.Instance.gameObject.GetComponent<Editing>());
    }

    /// <summary>
    /// False without a standing node or target. Otherwise it asks the door-ignoring pathfinder,
    /// from the standing node and with no character argument, whether any path exists.
    /// </summary>
    public bool DoesPathExist(LevelNode toNode)
    {
        if(currentPathNode == null || toNode == null)
        {
            return false;
        }
        PathFinding.Node[] path = pathFinding.GetPathIgnoreDoors(CurrentPathNode, toNode, null);
        if (path == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns a fixed offset 0.8 units up, not a world position; callers add it to a position
    /// themselves.
    /// </summary>
    public Vector3 GetEyePosition()
    {
        return new Vector3(0, 0.8f, 0);
    }

    /// <summary>
    /// Must run before WalkTo or MoveStep can move the character (WalkTo returns while pathFinding
    /// is null). It rebuilds the pathfinder over the grid and teleports the character to the
    /// pathfinder's start node.
    /// </summary>
    public void UpdateLevel(LevelNode[,] nodes)
    {
        pathFinding = new PathFinding(nodes);
        currentPathNode = pathFinding.StartNode;
        transform.position = currentPathNode.Position;
    }

    /// <summary>
    /// Drops the target, the queue and the destination but keeps the standing node.
    /// </summary>
    public void ResetPath()
    {
        currentPathTarget = null;
        plannedPath.Clear();
        currentDestination = null;
    }

    /// <summary>
    /// A character still on a leg with an empty queue counts as having a path.
    /// </summary>
    public bool HasPath()
    {
        return CurrentPathTarget != null || plannedPath.Count > 0;
    }

    /// <summary>
    /// Called once a climb ends to settle the route. For the player it drops queue heads that equal
    /// the standing node and then the climb target, so these nodes are not walked again. The climb
    /// target, or the node under the character when there is none, becomes the standing node.
    /// </summary>
    public void ResetPathAfterClimbing()
    {
        if (isPlayer)
        {
            // With a queue [A, B], standing node A and target B, both heads are dropped in turn.
            if (plannedPath.Count > 0 && plannedPath.Peek() == currentPathNode)
            {
                plannedPath.Dequeue();
            }

            if (plannedPath.Count > 0 && plannedPath.Peek() == CurrentPathTarget)
            {
                plannedPath.Dequeue();
            }
        }

        // The climb target becomes the new standing node (the node reached, when the path was reset
        // during the climb).
        currentPathNode = currentPathTarget != null ? currentPathTarget : pathFinding.Nodes[CurrentPositionNode.Row, CurrentPositionNode.Col];
        // The next MoveStep takes its target from what remains of the queue.
        currentPathTarget = null;
    }

    /// <summary>
    /// Converts by flooring, not rounding as CurrentPositionNode does: (2.7, 0, 3.2) goes to row 3,
    /// column 2, whereas CurrentPositionNode would give column 3.
    /// </summary>
    public void ForceMove(Vector3 position)
    {
        ForceMove(Mathf.FloorToInt(position.z), Mathf.FloorToInt(position.x));
    }

    /// <summary>
    /// Teleports to the node's integer coordinates and elevation and clears the route; the indices
    /// must lie inside the grid.
    /// </summary>
    public void ForceMove(int row, int col)
    {
        currentPathNode = pathFinding.Nodes[row, col];
        transform.position = new Vector3(col, currentPathNode.levelNode.Elevation, row);
        ResetPath();
    }

    /// <summary>
    /// Draws the circle as chords between points at angle 2π·i/segments, so 32 segments give 11.25
    /// degrees each.
    /// </summary>
    void DebugDrawCircle(Vector3 position, float radius, Color color, int segments = 32, float duration = 0)
    {
        for (int i = 0; i < segments; i++)
        {
            Debug.DrawLine(position + radius * LevelHelper.VectorForAngle( 6.28318530f * i / segments ),
                position + radius * LevelHelper.VectorForAngle( 6.28318530f * (i + 1) / segments),
                color,
                duration);
        }
    }

    void DebugDrawLine(Vector3 start, Vector3 end, Color color, float duration = 0)
    {
        Debug.DrawLine(start, end, color, duration);
    }


    /// <summary>
    /// Corrects one sub-step's movement against node edges. It finds the quadrant of the current
    /// node the character is in, measures how far its collider circle would cross the two nearest
    /// edges after moving, and cuts the movement back where an edge is blocked. It also handles
    /// corners formed only by neighbouring walls and, during spinjitzu, elevation changes. It
    /// returns the current node and the three neighbours it used.
    /// </summary>
    void CheckWallIntersection(float deltaTime, ref Vector3 localDelta, out LevelNode currentNode, out LevelNode horizontalNeighbor, out LevelNode verticalNeighbor, out LevelNode diagonalNeighbor, CharacterCollider thisCharacterCollider)
    {
        LevelNode[,] nodes = GamePlayer.Instance.Level.Nodes;


        currentNode = CurrentPositionNode;
        Vector3 center = LevelHelper.NodeToVector3(currentNode);
        Vector3 awayFromCenter = transform.position - center;
        Vector3 characterPosition = transform.position;
        float halfNodeWidth = 0.5f;
        float characterRadius = thisCharacterCollider.radius;

        // xa and za point from the node center toward the nearest x and z edges.
        float xa = awayFromCenter.x < 0 ? -halfNodeWidth : halfNodeWidth;
        float za = awayFromCenter.z < 0 ? -halfNodeWidth : halfNodeWidth;

        float dxa = characterPosition.x - (center.x + xa);
        float dza = characterPosition.z - (center.z + za);

        float xSign = Mathf.Sign(awayFromCenter.x);
        // Intrusion is how far the collider would pass that edge after this step. With center x 3,
        // position 3.3, radius 0.25 and delta.x 0.1: 0.1 + 0.25 − (3.5 − 3.3) = 0.15.
        float xIntrusion = xSign * localDelta.x + characterRadius - xSign * (center.x + xa - characterPosition.x);
        float zSign = Mathf.Sign(awayFromCenter.z);
        float zIntrusion = zSign * localDelta.z + characterRadius - zSign * (center.z + za - characterPosition.z);

        // The edge directions match the quadrant: east or west for x, north or south for z.
        LevelDirection dx = awayFromCenter.x > 0 ? LevelDirection.East : LevelDirection.West;
        LevelDirection dz = awayFromCenter.z > 0 ? LevelDirection.North : LevelDirection.South;

        horizontalNeighbor = currentNode.GetNeighbour(nodes, dx);
        verticalNeighbor = currentNode.GetNeighbour(nodes, dz);
        diagonalNeighbor = null;
        // The diagonal neighbour is reached through the horizontal neighbour, or through the
        // vertical one when the horizontal one is missing.
        if(horizontalNeighbor != null)
        {
            diagonalNeighbor = horizontalNeighbor.GetNeighbour(nodes, dz);
        }
        else if(verticalNeighbor != null)
        {
            diagonalNeighbor = verticalNeighbor.GetNeighbour(nodes, dx);
        }

        // REGULAR (NON SPINJITZU) COLLIDERS (WALLS)

        if(!IsInSpinjitzu())
        {
            // A wall without an open door blocks the x edge. Subtracting the intrusion leaves the
            // collider just touching it: in the example, delta.x becomes −0.05 and 3.25 + 0.25 =
            // 3.5.
            if(LevelHelper.NodeHasBoundary(currentNode, nodes, dx) && !LevelHelper.NodeHasOpenDoor(currentNode, nodes, dx))
            {
                if(xIntrusion > 0f)
                {
                    localDelta.x -= xIntrusion * xSign;
                }
            }

            if(LevelHelper.NodeHasBoundary(currentNode, nodes, dz) && !LevelHelper.NodeHasOpenDoor(currentNode, nodes, dz))
            {
                if(zIntrusion > 0f)
                {
                    localDelta.z -= zIntrusion * zSign;
                }
            }
        }

        // SPINJITZU COLLIDERS (WALLS)

        else
        {
            // During spinjitzu a separate boundary test decides which edges block, still letting
            // open doors through.
            if(LevelHelper.NodeHasSpinjitzuBoundry(currentNode, nodes, dx) && !LevelHelper.NodeHasOpenDoor(currentNode, nodes, dx))
            {
                if(xIntrusion > 0f)
                {
                    localDelta.x -= xIntrusion * xSign;
                }
            }

            if (LevelHelper.NodeHasSpinjitzuBoundry(currentNode, nodes, dz) && !LevelHelper.NodeHasOpenDoor(currentNode, nodes, dz))
            {
                if (zIntrusion > 0f)
                {
                    localDelta.z -= zIntrusion * zSign;
                }
            }

            // Performing Elevation Checks
            float newdxa = characterPosition.x + xSign * characterRadius - (center.x + xa);
            // Together these give the distance by which the leading side of the collider lies past
            // the quadrant's edges; the probe point below is offset by these amounts to find the
            // node being entered.
            float newdza = characterPosition.z + zSign * characterRadius - (center.z + za);

            LevelNode newNode = LevelHelper.Vector3ToNode(transform.position
 + new Vector3(newdxa * xSign, 0, newdza * zSign), nodes);
            // Only elevated probe nodes are compared; a probe node at elevation 0 leaves height
            // unchanged.
            if (newNode != null && newNode.Elevation > 0)
            {
                float distance = newNode.Elevation - transform.position.y;

                // Going down more than 0.1, the descent per step is at least 4·dt (−0.5 is raised
                // to −1) and horizontal motion is cut to 40%. Going up more than 0.1, the rise is
                // capped at 4·dt with 20% horizontal motion. Within 0.1, y snaps to the node's
                // elevation.
                if (distance < -0.1f)
                {
                    localDelta.y = Mathf.Min(distance, -1f) * 4f * deltaTime;
                    localDelta.x *= 0.4f;
                    localDelta.z *= 0.4f;
                }
                else if (distance > 0.1f)
                {
                    localDelta.y = Mathf.Min(distance, 1f) * 4f * deltaTime;
                    localDelta.x *= 0.2f;
                    localDelta.z *= 0.2f;
                }
                else
                    transform.position = new Vector3(transform.position.x, newNode.Elevation, transform.position.z);
            }
        }


		// A corner post: neither edge of the current node is a wall, but the two neighbours have
		// walls that meet at the shared corner, which the per-edge checks above cannot see.
		if(horizontalNeighbor != null &&
			!LevelHelper.NodeHasBoundary(currentNode, nodes, dx) &&
			LevelHelper.NodeHasBoundary(horizontalNeighbor, nodes, dz) &&
            !LevelHelper.NodeHasOpenDoor(horizontalNeighbor, nodes, dz) &&
            verticalNeighbor != null &&
            !LevelHelper.NodeHasBoundary(currentNode, nodes, dz) &&
            LevelHelper.NodeHasBoundary(verticalNeighbor, nodes, dx) &&
            !LevelHelper.NodeHasOpenDoor(verticalNeighbor, nodes, dx)
            )
		{
			// DiagonalBlockedCornerFix
			if(xIntrusion > 0f && zIntrusion > 0f)
			{
				// When both axes intrude, only the smaller intrusion is removed, so the character
				// slides along the other axis.
				if(xIntrusion > zIntrusion)
                {
                    localDelta.z -= zIntrusion * zSign;
				}
				else
                {
                    localDelta.x -= xIntrusion * xSign;
				}
			}

			// The corner point is treated as a round obstacle; if the collider would end closer to
			// it than its radius, the movement is pushed away by the overlap. A distance of 0.15
			// with radius 0.25 pushes 0.1 away.
			Vector3 wallCenter = center + new Vector3(xa, 0f, za);
			Vector3 centerToWall = wallCenter - (characterPosition + localDelta);
			centerToWall.y = 0f;
			float distanceToWallCenter = centerToWall.magnitude;

			float deflection = characterRadius - distanceToWallCenter;
			if(deflection > 0f)
			{
				localDelta = localDelta - deflection * centerToWall.normalized;
			}
		}
    }

    /// <summary>
    /// Pushes one sub-step's movement away from nearby round colliders. It collects
    /// CharacterColliders on objects in the current and neighbouring nodes, except ones on a
    /// Character, plus every living agent other than this one, plus the player when this is an
    /// enemy. The movement is then bent away from each.
    /// </summary>
    void CheckObjectCollisions(float deltaTime, ref Vector3 localDelta, LevelNode currentNode, LevelNode horizontalNeighbor, LevelNode verticalNeighbor, LevelNode diagonalNeighbor, CharacterCollider thisCharacterCollider)
    {
        // Factor in collisions against objects
        List<GameObject> currentNeighborObjs = new List<GameObject>(currentNode.Objects);
        if(horizontalNeighbor != null)
        {
            currentNeighborObjs.AddRange(horizontalNeighbor.Objects);
        }
        if(verticalNeighbor != null)
        {
            currentNeighborObjs.AddRange(verticalNeighbor.Objects);
        }
        if(diagonalNeighbor != null)
        {
            currentNeighborObjs.AddRange(diagonalNeighbor.Objects);
        }

        // The player's own collider is added only for enemies, so the player collides with enemies
        // solely through the agent list.
        List<CharacterCollider> otherColliders = new List<CharacterCollider>();
        foreach(GameObject obj in currentNeighborObjs)
        {
            if(obj == null)
            {
                continue;
            }

            CharacterCollider[] colliders = obj.GetComponentsInChildren<CharacterCollider>();
            foreach (CharacterCollider collider in colliders)
            {
                // colliders that belong to a Character are skipped here
                Character character = collider.GetComponent<Character>();
                if (character == null)
                {
                    otherColliders.Add(collider);
                }
            }
        }

        // Agents are checked by their own collider, whatever node they stand on.
        foreach (AIAgent agent in GamePlayer.Instance.Level.Agents)
        {
            if (agent.Character != this && !agent.Character.IsDead())
            {
                CharacterCollider collider = agent.Character.gameObject.GetComponent<CharacterCollider>();
                if (collider != null)
                {
                    otherColliders.Add(collider);
                }
            }
        }

        if (!isPlayer && GamePlayer.Instance.Player != null)
        {
            otherColliders.Add(GamePlayer.Instance.Player.Character.gameObject.GetComponent<CharacterCollider>());
        }

        Vector3 characterPosition = transform.position;

        foreach (CharacterCollider otherCharacterCollider in otherColliders)
        {
            if (otherCharacterCollider == null)
            {
                continue;
            }

            // The other collider's center is shifted along its right axis by its offset.
            Vector3 offset = otherCharacterCollider.transform.position + otherCharacterCollider.transform.right * otherCharacterCollider.offset;

            Vector3 awayFromCenter = offset - characterPosition;
            awayFromCenter.y = 0f;

            float distanceToOtherColliderCenter = awayFromCenter.magnitude;

            // The step length is added to both radii as a safety margin. With radii 0.3 and 0.3, a
            // step of 0.1 and a center distance of 0.65, the overlap is 0.05 and the movement
            // shifts 0.05 away along the center line.
            float deflection = thisCharacterCollider.radius + localDelta.magnitude + otherCharacterCollider.radius - distanceToOtherColliderCenter;
            if (deflection > 0f)
            {
                localDelta = localDelta - deflection * awayFromCenter.normalized;
            }
        }
    }

    /// <summary>
    /// Handle to the running DoCenterOnPositionTile; MoveTowards, WalkTo and MoveStep stop it, so
    /// centering does not pull against new movement.
    /// </summary>
    Coroutine centerOnTileCoroutine;
    /// <summary>
    /// Moves toward a direction for at most maxStep this frame. In combat it moves straight without
    /// collision checks. Otherwise it splits the frame into sub-steps of at most 1/30 s, runs wall,
    /// object and wall checks on each, and refuses steps that would leave the starting elevation.
    /// It then faces the direction and sets isMoving.
    /// </summary>
    public void MoveTowards(Vector3 direction, float speed, float maxStep)
    {
        // Captured once, so no single call can change elevation; height changes between nodes go
        // through MoveStep's ladder handling.
        float currentElevation = CurrentPositionNode.Elevation;

        // cancel any centering coroutine
        if(centerOnTileCoroutine != null)
        {
            StopCoroutine(centerOnTileCoroutine);
            centerOnTileCoroutine = null;
        }

        // Velocity is recorded before any early return below.
        Velocity = speed * direction;

        // if in combat, don't worry about collision detection as we travel within our own tile
        if (IsPreparingCombat() || IsInCombat() || (!isPlayer && (controller as AIController).CurrentBehaviour.GetType() == typeof(CombatPlayer)))
        {
            // Enemies running the CombatPlayer behaviour take the same direct path; this needs an
            // AIController with a current behaviour.
            float stepLength = speed * Time.deltaTime;

            if(stepLength > maxStep)
            {
                stepLength = maxStep;
            }

            delta = direction * stepLength;
            transform.position = transform.position + delta;

            return;
        }

        // Dead or trapped characters stay put, as do players on a ladder.
        if (IsDead() || IsTrapped())
        {
            return;
        }

        if (isPlayer && IsClimbing())
        {
            return;
        }

        // Moving out of hiding sets the move trigger.
        if (CurrentStateNameHash() == StateHash.hiding)
        {
            Animator.SetTrigger(TriggerHash.move);
        }

        // With a frame time of 0.05 and speed 4, the sub-steps are 0.0333 s and 0.0167 s, moving
        // 0.133 and 0.067 units unless maxStep runs out first.
        float timeRemaining = Time.deltaTime;
        delta = Vector3.zero;
        while(timeRemaining > 0f && maxStep > 0f)
        {
            float timeStep = Mathf.Min(timeRemaining, 0.0333333f);    // fixed time step of 1/30 s regardless of frame rate
            timeRemaining -= timeStep;
            float stepLength = speed * timeStep;

            if(stepLength > maxStep)
            {
                stepLength = maxStep;
            }
            // maxStep shrinks with each sub-step, so the total never exceeds it and the loop ends
            // as soon as it reaches 0.
            maxStep -= stepLength;
            Vector3 localDelta = direction * stepLength;

            CharacterCollider thisCharacterCollider = gameObject.GetComponent<CharacterCollider>();

            // This is a geometric check for the edges of walls on the nodes. It
            // boils down to checking where in the node you are in order to detect the
            // intersection with the transient walls.
            LevelNode currentNode, horizontalNeighbor, verticalNeighbor, diagonalNeighbor;
            // Walls are checked before the collider push, and again after it, so being pushed off
            // another collider cannot move the character through a wall.
            CheckWallIntersection(timeStep, ref localDelta, out currentNode, out horizontalNeighbor, out verticalNeighbor, out diagonalNeighbor, thisCharacterCollider);

            // This is a broad-phase collision check with objects in neighboring nodes.
            // Because of the grid setup for level data, the broad phase is so tight that very little narrow
            // phase work is done.
            if (!IsInCombat() && !IsPreparingCombat())
            {
                CheckObjectCollisions(timeStep, ref localDelta, currentNode, horizontalNeighbor, verticalNeighbor, diagonalNeighbor, thisCharacterCollider);
            }

            // if after evaluating the box collider another collision occurs with the wall it should be caught and prevented
            CheckWallIntersection(timeStep, ref localDelta, out currentNode, out horizontalNeighbor, out verticalNeighbor, out diagonalNeighbor, thisCharacterCollider);

            // The node under the proposed position decides whether the step is allowed.
            LevelNode nextNode = LevelHelper.Vector3ToNode(transform.position + localDelta, GameController.Instance.CurrentLevel.Nodes);

            // We would walk into a hole or onto another elevation: skip this step without updating the position.
            if(nextNode == null || nextNode.Elevation != currentElevation)
            {
                // The blocked step is skipped but the loop goes on, so the remaining time can
                // still be used.
                continue;
            }

            // finally, after all checks are done, we actually update the world position of the character
            transform.position = transform.position + localDelta;
			delta += localDelta;
        }

        // The direction is flattened so the character stays upright when facing it.
        direction.y = 0;
        transform.LookAt(transform.position + direction);

        // isMoving is set only when not already set, and not during combat or climbing.
        if (!IsInCombat() && !IsClimbing() && !Animator.GetBool(VarHash.isMoving))
        {
            Animator.SetBool(VarHash.isMoving, true);
        }
    }

    /// <summary>
    /// Only a living player who is not already in spinjitzu, and who is idle, running or in or near
    /// combat, can start it, and only while the playing state's count is above zero. useCharge
    /// false starts it without spending a charge.
    /// </summary>
    public void StartSpinjitzu(bool useCharge = true)
    {
        if(!IsInSpinjitzu() && isPlayer && !IsDead())
        {
            if(IsIdle() || IsRunning() || IsPreparingCombat() || IsInCombat())
            {
                // Assumes the current game state is GameControllerStatePlaying.
                if((GameController.Instance.currentState as GameControllerStatePlaying).SpinjitzuCount > 0)
                {
                    if(useCharge)
                    {
                        (GameController.Instance.currentState as GameControllerStatePlaying).SpinjitzuCount--;
                    }

                    NinjaActionGUI gui = FindObjectOfType<NinjaActionGUI>();
                    if (gui)
                    {
                        gui.spinjitzuCount.text = (GameController.Instance.currentState as GameControllerStatePlaying).SpinjitzuCount.ToString();
                    }

                    // Fields are written directly, so the property setters' GUI changes do not run
                    // here.
                    spinjitzuInProgress = true;
                    spinjitzuProgression = 0f;
                    animator.SetTrigger(TriggerHash.startSpinjitzu);

                    Spinjitzu spinjitzu = gameObject.AddComponent<Spinjitzu>();
                }
            }
        }
    }


    /// <summary>
    /// Plans a route to a destination. It ignores calls while there is no pathfinder, while dead or
    /// trapped, while already there, while a player is climbing, or while a player is already
    /// walking to the same destination. The door-ignoring path is cut at the first closed door, or
    /// ladder for bosses, then smoothed and queued.
    /// </summary>
    public void WalkTo(LevelNode destination)
    {
        // cancel any centering coroutine
        if(centerOnTileCoroutine != null)
        {
            StopCoroutine(centerOnTileCoroutine);
            centerOnTileCoroutine = null;
        }

        if (pathFinding == null)
        {
            return;
        }

        if (IsDead() || IsTrapped())
        {
            return;
        }

        // Repeating the current destination does not restart a player's walk.
        if (isPlayer && currentDestination == destination && currentPathTarget != null && !IsClimbing())
        {
            return;
        }

        // Compares the node under the character, not the standing node.
        if (CurrentPositionNode == destination)
        {
            return;
        }

        if (isPlayer && IsClimbing())
        {
            return;
        }

        if (CurrentStateNameHash() == StateHash.hiding)
        {
            Animator.SetTrigger(TriggerHash.move);
        }

        LevelNode from = CurrentPositionNode;
        if (currentPathTarget != null)
        {
            from = currentPathTarget.levelNode;
        }

        // The search starts from the node under the character.
        PathFinding.Node[] currentPath = pathFinding.GetPathIgnoreDoors(CurrentPositionNode, destination, this);
        LevelNode[,] nodes = GamePlayer.Instance.Level.Nodes;
        if(currentPath != null && currentPath.Length > 1)
        {
            for(int i = 0; i < currentPath.Length - 1; i++)
            {
                // Assumes each pair of consecutive path nodes are neighbours.
                LevelDirection dir = LevelHelper.GetDirectionForNeighbor(currentPath[i].levelNode, currentPath[i+1].levelNode).Value;
                if(LevelHelper.NodeHasClosedDoor(currentPath[i].levelNode, nodes, dir) ||
                    (IsSnakeBoss() && LevelHelper.NodeHasLadder(currentPath[i].levelNode, nodes, dir)))
                {
                    // The path keeps nodes up to and including i. For [A, B, C, D] with a closed
                    // door between B and C, i is 1 and the path becomes [A, B].
                    PathFinding.Node[] partialPath = new PathFinding.Node[i+1];
                    System.Array.Copy(currentPath, partialPath, i+1);
                    currentPath = partialPath;
                    break;
                }
            }
        }

        // A null result leaves the previous route and destination untouched.
        path = pathFinding.GetSmoothPath(currentPath);

        if (path == null)
        {
            return;
        }

        currentDestination = destination;
        // The queue is replaced only when the path goes beyond its start node; a one-node path
        // keeps the old queue while currentDestination is still updated.
        if (path.Length > 1)
        {
            plannedPath.Clear();
            for (int i = 1; i < path.Length; i++)
            {
                plannedPath.Enqueue(path[i]);
            }
        }

        // Elevation is compared with the node under the character, not with the target node.
        float eDelta = destination.Elevation - CurrentPositionNode.Elevation;

        // If we dont need to climb anywhere...
        if (eDelta == 0 && IsRunning())
        {
            // On flat ground while already running, the current leg is dropped so the next
            // MoveStep takes the new queue at once.
            currentPathTarget = null;
        }

        if (!IsInCombat() && !IsClimbing() && !Animator.GetBool(VarHash.isMoving))
        {
            Animator.SetBool(VarHash.isMoving, true);
        }
    }

    /// <summary>
    /// Advances along the planned route by one call's worth of movement. It does nothing while
    /// climbing, picks the next target when needed, handles arrival within 0.1 units, starts climbs
    /// for large height changes, and otherwise calls MoveTowards.
    /// </summary>
    public void MoveStep()
    {
        // cancel any centering coroutine
        if(centerOnTileCoroutine != null)
        {
            StopCoroutine(centerOnTileCoroutine);
            centerOnTileCoroutine = null;
        }

        if (!IsClimbing())
        {
            // Determine what node we should transition to next.
            if (currentPathTarget == null)
            {
                // A character with no target and an empty queue stops here; only enemies clear
                // isMoving and the destination in this case.
                if (plannedPath.Count > 0)
                {
                    currentPathTarget = plannedPath.Dequeue();
                }
                else if (IsRunning() || IsPreparingCombat())
                {
                    if (!isPlayer)
                    {
                        Animator.SetBool(VarHash.isMoving, false);
                        currentDestination = null;
                    }
                }
            }

            // Move to next node
            if (currentPathTarget != null)
            {
                // A missing standing node is rebuilt from the node under the character.
                if(currentPathNode == null)
                {
                    Debug.LogWarning("CurrentPathNode was null!");
                    currentPathNode = pathFinding.Nodes[CurrentPositionNode.Row, CurrentPositionNode.Col];
                }

                Vector3 diff = currentPathTarget.Position - transform.position;

                float distance = diff.magnitude;
                // Within 0.1 units the target becomes the standing node, and the next queued node,
                // if any, becomes the target.
                if (distance < 0.1f)
                {
                    currentPathNode = currentPathTarget;
                    currentPathTarget = null;

                    if (plannedPath.Count == 0)
                    {
                        Animator.SetBool(VarHash.isMoving, false);
                        currentDestination = null;
                    }
                    else
                    {
                        currentPathTarget = plannedPath.Dequeue();

                        // Moving on to the next target ends a climb that is still playing.
                        if (IsClimbing())
                        {
                            Animator.SetTrigger(TriggerHash.stopClimbing);
                        }
                    }
                }

                if (currentPathTarget != null)
                {
                    float speedRatio = 1f;
                    // More than 0.5 units of height between standing node and target counts as a
                    // ladder leg.
                    if (Mathf.Abs(currentPathTarget.Position.y - currentPathNode.Position.y) > 0.5f)
                    {
                        speedRatio = ladderSpeedRatio;

                        // Outside spinjitzu this sets the climb trigger and returns without moving
                        // the character.
                        if (!IsClimbing() && !IsInSpinjitzu())
                        {
                            // Climb Up
                            Animator.SetTrigger(TriggerHash.climb);
                        }else if(IsInSpinjitzu())
                        {
                            // During spinjitzu the character glides straight to the target's
                            // center at Speed per frame, snapping when within 0.1. For example, at
                            // speed 4 and a frame of 0.02 s it moves 0.08 units, or less if that
                            // is all that remains.
                            diff = LevelHelper.NodeToVector3(currentPathTarget.levelNode) - transform.position;
                            distance = diff.magnitude;

                            if (Mathf.Abs(distance) <= 0.1f)
                            {
                                transform.position = LevelHelper.NodeToVector3(currentPathTarget.levelNode);
                            }
                            else
                            {
                                float stepLength = Speed * Time.deltaTime;

                                if (stepLength > distance)
                                {
                                    stepLength = distance;
                                }
                                transform.position = transform.position + diff.normalized * stepLength;
                            }
                        }

                        // A ladder leg never reaches MoveTowards.
                        return;
                    }

                    float movementSpeed = speed * speedRatio;

                    Vector3 startPosition = transform.position;

                    // Passing the remaining distance as maxStep stops this call from carrying the
                    // character past the target.
                    MoveTowards(diff.normalized, movementSpeed, distance);
                }
            }
        }
    }

    /// <summary>
    /// Releases the in-game character texture kept under this ninja id.
    /// </summary>
    private void OnDestroy()
    {
        CharacterBuilder.CleanupInGameCharacterTexture (ninjaID);
    }

    /// <summary>
    /// Each frame: apply positionOffset, update the damage blink, update enemy interactability and
    /// spinjitzu contact damage, animate the outline while interactable, and handle the vision
    /// check.
    /// </summary>
    private void Update()
    {
        // The previous offset is removed before the new one is added, so offsets replace each
        // other instead of adding up.
        transform.position -= prevPositionOffset;
        transform.position += positionOffset;
        prevPositionOffset = positionOffset;

        // Blink is on for 0.3 s after a non-lethal hit: hit at 10.0, on at 10.2, off at 10.35. The
        // condition above 0 keeps a future lastDamageTime from triggering it.
        float remainingBlinkTime = Time.time - lastDamageTime;
        float blinkValue = (remainingBlinkTime > 0f && remainingBlinkTime < 0.3f) ? 1f : 0f;

        if(blinkValue != damageBlinkValue)
        {
            damageBlinkValue = blinkValue;
            foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
            {
                if (skinnedMeshRenderer != null)
                {
                    // Accessing .material gives each renderer its own material instance, so the
                    // flag changes only this character.
                    skinnedMeshRenderer.material.SetFloat("_BlinkSwitch", blinkValue);
                }
                else
                {
                    Debug.LogWarning("SkinnedMeshRenderer is null!");
                }
            }

            foreach (MeshRenderer meshRenderer in meshRenderers)
            {
                if (meshRenderer != null)
                {
                    meshRenderer.material.SetFloat("_BlinkSwitch", blinkValue);
                }
                else
                {
                    Debug.LogWarning("MeshRenderer is null!");
                }
            }
        }

        if(GamePlayer.Instance.Player != null)
        {
            if(!isPlayer)
            {
                // Friendly agents never become interactable and never take spinjitzu contact
                // damage here.
                if(!((Controller as AIController).agent as AIAgent).isFriend)
                {
                    float distance = Vector3.Distance (transform.position, GamePlayer.Instance.Player.Character.transform.position);

                    // Becoming interactable needs both range and the same elevation; either
                    // failing below turns it off again.
                    if (distance <= interactDistance && !isInteractable && CurrentPositionNode.Elevation == GamePlayer.Instance.Player.Character.CurrentPositionNode.Elevation)
                    {
                        isInteractable = true;
                        ToggleInteractable ();
                    }

                    if (distance > interactDistance || CurrentPositionNode.Elevation != GamePlayer.Instance.Player.Character.CurrentPositionNode.Elevation)
                    {
                        if (isInteractable)
                        {
                            isInteractable = false;
                            ToggleInteractable ();
                        }
                    }

                    // Take damage if player is doing spinjitzu
                    if (GamePlayer.Instance.Player.Character.IsInSpinjitzu () && (distance < 1.0f))
                    {
                        // Spinjitzu does base 40 damage plus 0-9, plus 10 per ability level
                        int damage = 40 + UnityEngine.Random.Range (0, 10);
                        // Damage is 40 plus 0 to 9 (the integer Range excludes 10) plus 10 per
                        // spinjitzu level: level 2 gives 60 to 69. Bosses take a quarter, rounded
                        // down, so 15 to 17. TakeDamage accepts at most one such hit per 0.3 s.
                        int abilityLevel = GameController.Instance.PlayerProfile.SpinjitzuLevel;
                        damage += abilityLevel * 10;
                        if(IsSnakeBoss())
                        {
                            damage = damage / 4;
                        }

                        // The hit comes from the center of the player's node.
                        TakeDamage(damage, LevelHelper.NodeToVector3(GamePlayer.Instance.Player.Character.CurrentPositionNode), DamageType.Spinjitzu);
                    }
                }
            }
        }

        //Flash character as per combat/stealth highlight rules
        if(IsInteractable)
        {
            // Time since the character became interactable. The flash curve plays until its last
            // key's time, and the loop curve takes over from there. With a flash ending at 0.5,
            // the loop curve is read at 0.2 when 0.7 s have passed.
            float currentTime = Time.time - outlineTimer;
            float outlineSwitch;

            AnimationCurve flashCurve = GamePlayer.Instance.Level.LevelStyle.interactableFlash;
            AnimationCurve loopCurve = GamePlayer.Instance.Level.LevelStyle.interactableLoop;

            // The flash curve must have at least one key.
            float flashDuration = flashCurve[flashCurve.length - 1].time;

            if (currentTime < flashDuration)
            {
                outlineSwitch = flashCurve.Evaluate(currentTime);
            }
            else
            {
                outlineSwitch = loopCurve.Evaluate(currentTime - flashDuration);
            }

            if (meshRenderers != null)
            {
                foreach (MeshRenderer meshRenderer in meshRenderers)
                {
                    // Disabled renderers keep their last outline value.
                    if (meshRenderer != null && meshRenderer.enabled)
                    {
                        meshRenderer.material.SetFloat("_OutlineSwitch", outlineSwitch);
                    }
                }
            }

            if (skinnedMeshRenderers != null)
            {
                foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
                {
                    if (skinnedMeshRenderer != null && skinnedMeshRenderer.enabled)
                    {
                        skinnedMeshRenderer.material.SetFloat("_OutlineSwitch", outlineSwitch);
                    }
                }
            }
        }

        // The frustum builder is called each frame for living enemies that are not preparing
        // combat; for other characters any existing vision mesh is destroyed.
        bool doVisionCheck = !IsDead() && !IsPreparingCombat() && !isPlayer;
        if(doVisionCheck)
        {
            CreateViewFrustumMesh(gameObject, 60f, 10f);
        }
        else{
            if(mesh != null)
            {
                UnityEngine.Object.Destroy(mesh);
            }
        }
    }

    /// <summary>
    /// Intersection of the infinite lines p1–p2 and p3–p4 in the XZ plane, with y set to 0. For p1
    /// (0,0,0), p2 (2,0,2), p3 (0,0,2) and p4 (2,0,0), uaa is −4 / −8 = 0.5, giving (1, 0, 1).
    /// Parallel lines give a zero denominator.
    /// </summary>
    Vector3 lineIntersection(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
    {
        float uaa = ((p4.x - p3.x) * (p1.z - p3.z) - (p4.z - p3.z) * (p1.x - p3.x)) / ((p4.z - p3.z) * (p2.x - p1.x) - (p4.x - p3.x) * (p2.z - p1.z));
        return new Vector3(p1.x + uaa * (p2.x - p1.x), 0, p1.z + uaa * (p2.z - p1.z));
    }

    public Mesh mesh;
    public Texture2D texture;
    /// <summary>
    /// Both arrays are filled in Start and indexed by ElementalPower cast to int.
    /// </summary>
    public Color[] elementalPowerPrimaryColors = new Color[7];
    public Color[] elementalPowerSecondaryColors = new Color[7];

    public bool visionConeDebug = false;
    void CreateViewFrustumMesh(GameObject character, float visionAngle, float visionRadius)
    {
        return;
    }

    /// <summary>
    /// Sort order for end points: larger angle first, and on equal angles begin points before end
    /// points. For angles 30 and 10, 10.CompareTo(30) is −1, so 30 sorts first.
    /// </summary>
    int EndPointCompare(EndPoint a, EndPoint b)
    {
        int compareRes = b.angle.CompareTo(a.angle);
        if (compareRes == 0)
        {
            // begin points should be before end points
            if (!a.begin && b.begin)
                return 1;
            if (a.begin && !b.begin)
                return -1;
        }

        return compareRes;
    }

    /// <summary>
    /// Time.time when the character last became interactable; the start of the outline curves.
    /// </summary>
    float outlineTimer;

    /// <summary>
    /// Call after changing isInteractable. Turning it on records the outline start time. Turning it
    /// off zeroes _OutlineSwitch on every enabled renderer and logs entries that have been
    /// destroyed.
    /// </summary>
    protected virtual void ToggleInteractable()
    {
        if(isInteractable)
        {
            outlineTimer = Time.time;
        }
        else
        {
            outlineTimer = 0f;
            if (skinnedMeshRenderers != null)
            {
                foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
                {
                    if (skinnedMeshRenderer != null && skinnedMeshRenderer.enabled)
                    {
                        skinnedMeshRenderer.material.SetFloat("_OutlineSwitch", 0f);
                    }
                    else if (skinnedMeshRenderer == null)
                    {
                        Debug.LogError("SkinnedMeshRenderer is null!");
                    }
                }
            }
            if (meshRenderers != null)
            {
                foreach (MeshRenderer meshRenderer in meshRenderers)
                {
                    if (meshRenderer != null && meshRenderer.enabled)
                    {
                        meshRenderer.material.SetFloat("_OutlineSwitch", 0f);
                    }
                    else if (meshRenderer == null)
                    {
                        Debug.LogError("MeshRenderer is null!");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only enemies spawn objects; for the player it logs a warning and does nothing.
    /// </summary>
    public void SpawnObject(string spawnTypePrefabName)
    {
        if (isPlayer)
        {
            Debug.LogWarning("Attampt to spawn an object from player. Only allowed for enemies!");
        }
        else
        {
            StartCoroutine(DoSpawnObject(spawnTypePrefabName));
        }
    }

    /// <summary>
    /// Loads the prefab from Resources, parents it under the level root, and pops it up from one
    /// unit above the character with an upward velocity and spin. Its collider stays off until it
    /// falls back to 0.5 above the character, after which it starts attracting as a Collectible.
    /// </summary>
    IEnumerator DoSpawnObject(string spawnTypePrefabName)
    {
        GameObject spawnedObject = (GameObject)(Instantiate(Resources.Load(spawnTypePrefabName)));
        if (spawnedObject != null)
        {
            // The game's level visualizer root is preferred; when it has none, the editor's
            // visualizer root is used.
            if (GameController.Instance.LevelVisualizer != null)
            {
                if (GameController.Instance.LevelVisualizer.levelRoot != null)
                {
                    spawnedObject.transform.parent = GameController.Instance.LevelVisualizer.levelRoot.transform;
                }
                else
                {
                    spawnedObject.transform.parent = EditorStateMachine.Instance.levelVisualizer.levelRoot.transform;
                }

                spawnedObject.transform.position = gameObject.transform.position + new Vector3(0, 1, 0);
                // The prefab must carry a Collectible and a BoxCollider; the Collectible is given
                // the node under the spawning character.
                spawnedObject.GetComponent<Collectible>().levelNode = CurrentPositionNode;

                bool hasRigidBody = false;
                Rigidbody rigidBody = spawnedObject.GetComponent<Rigidbody>();
                if (rigidBody != null)
                {
                    hasRigidBody = true;
                }

                if (!hasRigidBody)
                {
                    rigidBody = spawnedObject.AddComponent<Rigidbody>();
                }

                // VelocityChange ignores mass and sets an upward speed of 5.5 units per second at
                // once.
                Vector3 forceVector = (Vector3.up * 5.5f);
                rigidBody.AddForce(forceVector, ForceMode.VelocityChange);
                rigidBody.AddTorque(new Vector3(0, 50, 0));
                spawnedObject.GetComponent<BoxCollider>().enabled = false;

                // wait till physics has sufficiently railed the object
                while (spawnedObject.transform.position.y > (transform.position.y + 0.5))
                {
                    yield return null;
                }

                // The loop above yields a frame at a time until the object's y drops to 0.5 above
                // the character, and only then is the collider turned back on.
                spawnedObject.GetComponent<BoxCollider>().enabled = true;

                // layer on some pickup action on it
                if (!hasRigidBody)
                {
                    // Only a Rigidbody added here is removed; one that came with the prefab stays.
                    Destroy(spawnedObject.GetComponent<Rigidbody>());
                }

                spawnedObject.GetComponent<Collectible>().StartAttract();
                // data fragment, player heal, etc..
            }
            else
            {
                Debug.LogError("GameController.Instance.LevelVisualizer is null");
            }
        }
        else
        {
            Debug.LogError("Character could not instantiate object");
        }

        yield return 0;
    }

    /// <summary>
    /// Starts centering and stores its handle so the next movement call can stop it.
    /// </summary>
    public void CenterOnPositionTile(float duration = 0.2f)
    {
        centerOnTileCoroutine = StartCoroutine(DoCenterOnPositionTile(duration));
    }

	/// <summary>
	/// Slides from the current position to the center of the node under the character over the
	/// given duration, then snaps exactly onto it. The target is fixed at the start; with duration
	/// 0.2 the character is halfway after 0.1 s, and a duration of 0 snaps at once.
	/// </summary>
	IEnumerator DoCenterOnPositionTile(float duration)
	{
		Vector3 pos = transform.position;
		Vector3 target = LevelHelper.NodeToVector3(CurrentPositionNode);

		float startTime = Time.time;
		while(Time.time - startTime < duration)
		{
			float t = (Time.time - startTime) / duration;
			if(t > 1f)
			{
				t = 1f;
			}

			transform.position = Vector3.Lerp(pos, target, t);

			yield return null;
		}

		transform.position = target;
	}

    /// <summary>
    /// Raised by OnCharacterDie for enemies with the level, the dead character and the killing
    /// damage type; Start subscribes the MissionController.
    /// </summary>
    public delegate void OnCharacterDeadDelegate(Level level, Character character, DamageType damageType);
    public OnCharacterDeadDelegate OnCharacterDead;

    public delegate void OnMissionAccomplishedDelegate();
    /// <summary>
    /// When set, OnCharacterReachEndFlag calls this instead of showing the editor's mission
    /// messages.
    /// </summary>
    public OnMissionAccomplishedDelegate onMissionAccomplished;

    public delegate void OnPlayerDeadDelegate();
    /// <summary>
    /// Raised when the player dies outside editor playback.
    /// </summary>
    public OnPlayerDeadDelegate onPlayerDead;


    public delegate void OnPlayerStart(); //you cannot set default values for delegates
    /// <summary>
    /// Raised at the end of the player's setup in Start; the null check there allows it to stay
    /// unassigned.
    /// </summary>
    public OnPlayerStart onPlayerStart;



    public string spinjitzuPrefabNameRoot = "Prefabs/Characters/Spinjitzu/";

    public Vector3 blahPoint = new Vector3(0.5f, 0f, 0.5f);
    public Vector3 blahPoint2 = new Vector3(2.5f, 0f, 1f);

}
