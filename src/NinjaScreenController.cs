/*
 * Runs the ninja menu screen: it builds and animates the team's characters, switches between a set
 * of pages, and shows five skill tracks whose buttons raise levels stored on the player profile. A
 * skill button only responds when it is the next level and the profile allows it; it then opens
 * the shared confirm dialog, and accepting writes the level to the profile, saves, and restarts
 * the button flashes. ActivateButtons reads two tutorial briefing flags and wires the page buttons
 * for one of three stages, and it is run again each time a stage is completed. Update handles
 * arrow keys and blinks the tutorial hand icons on a timer shared by both hand animations. A
 * respec dialog can zero every skill level and leave for the character creation scene.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Xml.Serialization;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using VacuumShaders.MeshMaterializer;

public class NinjaScreenController : MonoBehaviour
{
    /// <summary>
    /// Read once by Start, which opens that page, copies the value into OpeningPagePreReset and
    /// sets this back to Default, so one request affects only the next load of this screen.
    /// </summary>
    public static NinjaScreenOpeningPage OpeningPage =
        NinjaScreenOpeningPage.Default; // The page which should be shows by default

    /// <summary>
    /// Keeps the requested page for the lifetime of the scene after OpeningPage has been cleared;
    /// OnDestroy sets it back to Default.
    /// </summary>
    public static NinjaScreenOpeningPage OpeningPagePreReset =
        NinjaScreenOpeningPage.Default; // The page which should be shows by default and won't be deleted on scene start

    // The pages other screens ask about: Overview is the stats page the level-up show runs on,
    // Collection the crew page newly unlocked ninjas are shown on.
    public static class Page
    {
        public const NinjaScreenOpeningPage Overview = NinjaScreenOpeningPage.NinjaStats, Collection = NinjaScreenOpeningPage.CruStats;
    }

    /// <summary>
    /// Lead character whose Animator gets the levelUp trigger from SetLevel.
    /// </summary>
    public MenuCharacter menuCharacter;
    public MenuCharacter[] teamCharacters;
    private Animator menuCharacterAnimator;

    /// <summary>
    /// Per team slot helmet flag, flipped by clicking a character's head; BuildCharacter indexes it
    /// by slot, so teamCharacters may hold at most five entries.
    /// </summary>
    private bool[] showHelmet = new bool[5];

    int oldNinjaID = -1;
    /// <summary>
    /// The one smoke effect alive at a time; SmokeBomb destroys the previous effect before spawning
    /// the next.
    /// </summary>
    GameObject fxGO;

    /// <summary>
    /// Index into pages of the single active page; it starts at 0 unless Start applies an opening
    /// page.
    /// </summary>
    private int pageIndex;
    public GameObject[] pages;

    public Button nextPageButton;
    public Button previousPageButton;

    public Image alert_PreviousPageButton;
    public Image alert_nextPageButton;

    public Image tapIcon1;
    public Image tapIcon2;

    public Image tapCruIcon1;
    public Image tapCruIcon2;
    private float tappingShowDuration = 0.3f;
    private float tappingPauseDuration = 1f;
    public Text availableSkillPointsText;

    public Button[] weaponButtons;
    public Button[] spinjitzuButtons;
    public Button[] staminaButtons;
    public Button[] agilityButtons;
    public Button[] strengthButtons;
    /// <summary>
    /// All skill buttons of the five tracks in one list, used to copy their materials and to reset
    /// every scale and flash in ResetButtonFlash.
    /// </summary>
    private List<Button> allButtons;

    /// <summary>
    /// Tint for buttons above the current level; the unlocked ones are set to white.
    /// </summary>
    public Color disabledAbilityColor = new Color(1f, 0f, 0f, 0.5f);

    /// <summary>
    /// Cached levels of the five tracks; SetLevel updates one through its ref argument and then
    /// copies all five into the profile.
    /// </summary>
    private int weaponLevel;
    private int spinjitzuLevel;
    private int staminaLevel;
    private int agilityLevel;
    private int strengthLevel;

    /// <summary>
    /// Time.time at which the next hand icon step is due; the skill hand and the crew hand both
    /// read and write this one value.
    /// </summary>
    private float tappingCycleTime;
    private bool tappingStarted = false;
    private bool tappingCruStarted = false;

    // Visuals
    private List<Coroutine> activeCoroutines = new List<Coroutine>();
    /// <summary>
    /// Gives the button scale over time during the level-up pulse.
    /// </summary>
    public AnimationCurve abilityAnimation;
    /// <summary>
    /// Gives the _FlashAmount shader value during the level-up pulse; the pulse lasts until the
    /// later last key of this curve and abilityAnimation.
    /// </summary>
    public AnimationCurve abilityFlash;
    /// <summary>
    /// Sampled with an ever-growing time, so its wrap mode decides whether the next-level flash
    /// repeats.
    /// </summary>
    public AnimationCurve abilityNextLevelFlash;

    public Button changeNinjaButton;
    public ConfirmDialog confirmDialog;
    /// <summary>
    /// Set while a respec dialog exists, which stops the change ninja button from opening a second
    /// one.
    /// </summary>
    private ConfirmRespecNinja confirmRespecNinja;
    private TopBar topBar;

    void Start()
    {
        // Cleanup unwanted garbage that wasn't cleaned up correctly maybe.
        CharacterBuilder.CleanupMenuCharacterTextures();
        // The click handlers below close over this same profile reference and read its current
        // values on every click.
        PlayerProfile profile = GameController.Instance.PlayerProfile;
        // Hand icons stay hidden until a tutorial stage starts them.
        tapIcon1.enabled = false;
        tapIcon2.enabled = false;
        tapCruIcon1.enabled = false;
        tapCruIcon2.enabled = false;

        AnalyticsEvents.LogLoadScene("NinjaScreen");
        
        // If it is the first time the user arrives at that screen, then point the tutorial element to change character settings to the previous page button. 
        ActivateButtons();
        
        // Show the menu character
        menuCharacter.gameObject.SetActive(true);
        // Get the animator
        menuCharacterAnimator = menuCharacter.GetComponentInChildren<Animator>();

        // Each team slot with a ninja is built, and each one built spawns a smoke effect at its
        // position.
        BuildCharacters();

        // Set the opening page if it is not default
        if (OpeningPage != NinjaScreenOpeningPage.Default)
        {
            // The enum values are used directly as page indices, so NinjaStats, CruStats and
            // NinjaSkills must stay in the same order as the pages array.
            pageIndex = (int) OpeningPage;
            // Kept here so the page stays known after OpeningPage is cleared on the next line.
            OpeningPagePreReset = OpeningPage;
            OpeningPage = NinjaScreenOpeningPage.Default;
        }

        // Toggle pages
        for (int i = 0; i < pages.Length; i++)
        {
            // Only the page at pageIndex is shown; the page buttons and the tutorial keep this
            // one-active-page rule by turning off the old page first.
            pages[i].SetActive(i == pageIndex);
        }

        // The cache is filled from the profile before SetLevel, so in the calls below newLevel
        // equals currentLevel: they only paint the buttons and pulse the current top level,
        // without the levelUp trigger, sound or save.
        weaponLevel = profile.WeaponLevel;
        spinjitzuLevel = profile.SpinjitzuLevel;
        staminaLevel = profile.StaminaLevel;
        agilityLevel = profile.AgilityLevel;
        strengthLevel = profile.StrengthLevel;

        // Must be filled before the SetLevel calls, since AnimateSkillButton resets every button
        // in this list.
        allButtons = new List<Button>();
        allButtons.AddRange(weaponButtons);
        allButtons.AddRange(spinjitzuButtons);
        allButtons.AddRange(staminaButtons);
        allButtons.AddRange(agilityButtons);
        allButtons.AddRange(strengthButtons);

        SetLevel(profile.WeaponLevel, ref weaponLevel, weaponButtons);
        SetLevel(profile.SpinjitzuLevel, ref spinjitzuLevel, spinjitzuButtons);
        SetLevel(profile.StaminaLevel, ref staminaLevel, staminaButtons);
        SetLevel(profile.AgilityLevel, ref agilityLevel, agilityButtons);
        SetLevel(profile.StrengthLevel, ref strengthLevel, strengthButtons);

        // Starts an endless flash on the next button of each track that the available points can
        // reach.
        UpdateNextSkillButtons();

        // Duplicate material instances
        for (int i = 0; i < allButtons.Count; i++)
        {
            Image image = allButtons[i].GetComponent<Image>();
            // Each button gets its own material copy so setting _FlashAmount affects only that
            // button; the running coroutines read image.material each frame and so use the copy
            // from the next frame on.
            image.material = new Material(image.material);
        }

        // Shows the profile's available skill points in the label.
        SetAvailableSkillPoints();

        // Register delegates
        for (var i = 0; i < weaponButtons.Length; i++)
        {
            // The for loop variable is one variable shared by all iterations, so each handler
            // captures its own copy of the level index.
            var iCopy = i;
            weaponButtons[i].onClick.AddListener(() =>
            {
                // Only the next level passes, and only if it is within the player level and the
                // available points; e.g. WeaponLevel 1, Level 5, AvailableSkillPoints 2 lets index
                // 2 through, while index 3 or a level 1 click returns silently.
                if (iCopy > profile.Level || iCopy != profile.WeaponLevel + 1 ||
                    iCopy > profile.AvailableSkillPoints) return;
                AudioPlayer.PlaySound("ui/button/click", null);
                confirmDialog.activeSkillType = SkillType.Weapon;
                confirmDialog.iSkillLevel = iCopy;
                ShowConfirmDialog();
                // The accept handler applies the level, hides the dialog, restarts the next-level
                // flashes stopped by SetLevel's pulse, and may finish the skill point tutorial
                // step.
                confirmDialog.acceptButton.onClick.AddListener(() =>
                {
                    SetLevel(iCopy, ref weaponLevel, weaponButtons);
                    HideConfirmDialog();
                    UpdateNextSkillButtons();
                    CompleteSpendSkillPoint();
                    AudioPlayer.PlaySound("ui/button/sword/shing", null);
                });
                // Only plays the back sound; hiding on cancel is done by the single listener added
                // at the end of Start.
                confirmDialog.cancelButton.onClick.AddListener(() =>
                {
                    AudioPlayer.PlaySound("ui/button/back/click", null);
                });
            });
        }

        for (var i = 0; i < spinjitzuButtons.Length; i++)
        {
            var iCopy = i;
            spinjitzuButtons[i].onClick.AddListener(() =>
            {
                if (iCopy > profile.Level || iCopy != profile.SpinjitzuLevel + 1 ||
                    iCopy > profile.AvailableSkillPoints) return;
                AudioPlayer.PlaySound("ui/button/click", null);
                confirmDialog.activeSkillType = SkillType.Spinjitzu;
                confirmDialog.iSkillLevel = iCopy;
                ShowConfirmDialog();
                confirmDialog.UpdateDialogBox();
                confirmDialog.acceptButton.onClick.AddListener(() =>
                {
                    SetLevel(iCopy, ref spinjitzuLevel, spinjitzuButtons);
                    HideConfirmDialog();
                    UpdateNextSkillButtons();
                    CompleteSpendSkillPoint();
                    AudioPlayer.PlaySound("ui/button/sword/shing", null);
                });
                confirmDialog.cancelButton.onClick.AddListener(() =>
                {
                    AudioPlayer.PlaySound("ui/button/back/click", null);
                });
            });
        }

        for (var i = 0; i < staminaButtons.Length; i++)
        {
            var iCopy = i;
            staminaButtons[i].onClick.AddListener(() =>
            {
                if (iCopy > profile.Level || iCopy != profile.StaminaLevel + 1 ||
                    iCopy > profile.AvailableSkillPoints) return;
                AudioPlayer.PlaySound("ui/button/click", null);
                // The stamina track is passed to the dialog as SkillType.Health.
                confirmDialog.activeSkillType = SkillType.Health;
                confirmDialog.iSkillLevel = iCopy;
                ShowConfirmDialog();
                confirmDialog.acceptButton.onClick.AddListener(() =>
                {
                    SetLevel(iCopy, ref staminaLevel, staminaButtons);
                    HideConfirmDialog();
                    UpdateNextSkillButtons();
                    CompleteSpendSkillPoint();
                    AudioPlayer.PlaySound("ui/button/sword/shing", null);
                });
                confirmDialog.cancelButton.onClick.AddListener(() =>
                {
                    AudioPlayer.PlaySound("ui/button/back/click", null);
                });
            });
        }

        for (var i = 0; i < agilityButtons.Length; i++)
        {
            var iCopy = i;
            agilityButtons[i].onClick.AddListener(() =>
            {
                if (iCopy > profile.Level || iCopy != profile.AgilityLevel + 1 ||
                    iCopy > profile.AvailableSkillPoints) return;
                AudioPlayer.PlaySound("ui/button/click", null);
                // The agility track is passed to the dialog as SkillType.Speed.
                confirmDialog.activeSkillType = SkillType.Speed;
                confirmDialog.iSkillLevel = iCopy;
                ShowConfirmDialog();
                confirmDialog.acceptButton.onClick.AddListener(() =>
                {
                    SetLevel(iCopy, ref agilityLevel, agilityButtons);
                    HideConfirmDialog();
                    UpdateNextSkillButtons();
                    CompleteSpendSkillPoint();
                    AudioPlayer.PlaySound("ui/button/sword/shing", null);
                });
                confirmDialog.cancelButton.onClick.AddListener(() =>
                {
                    AudioPlayer.PlaySound("ui/button/back/click", null);
                });
            });
        }

        for (var i = 0; i < strengthButtons.Length; i++)
        {
            var iCopy = i;
            strengthButtons[i].onClick.AddListener(() =>
            {
                if (iCopy > profile.Level || iCopy != profile.StrengthLevel + 1 ||
                    iCopy > profile.AvailableSkillPoints) return;
                AudioPlayer.PlaySound("ui/button/click", null);
                confirmDialog.activeSkillType = SkillType.Strength;
                confirmDialog.iSkillLevel = iCopy;
                ShowConfirmDialog();
                confirmDialog.acceptButton.onClick.AddListener(() =>
                {
                    SetLevel(iCopy, ref strengthLevel, strengthButtons);
                    HideConfirmDialog();
                    UpdateNextSkillButtons();
                    CompleteSpendSkillPoint();
                    AudioPlayer.PlaySound("ui/button/sword/shing", null);
                });
                confirmDialog.cancelButton.onClick.AddListener(() =>
                {
                    AudioPlayer.PlaySound("ui/button/back/click", null);
                });
            });
        }

        // Added once for every cancel, so the dialog hides whichever track opened it.
        confirmDialog.cancelButton.onClick.AddListener(HideConfirmDialog);
    }

    private void OnDestroy()
    {
        // Clears the kept page so a later visit does not report a page from this one.
        OpeningPagePreReset = NinjaScreenOpeningPage.Default;
        CharacterBuilder.CleanupMenuCharacterTextures();
    }

    /// <summary>
    /// Picks one of three stages from the briefing flags: with UseSkillPoint unseen the previous
    /// button leads to the skill page, with only EquipCruMember unseen it leads to the crew page,
    /// and with both seen normal paging and respec are wired. It runs from Start and again after
    /// each tutorial step is completed.
    /// </summary>
    public void ActivateButtons()
    {
        // The top bar is found here and used later to enable its buttons and to check its settings
        // box.
        topBar = GameObject.FindObjectOfType<TopBar>();

        // Sequence of briefings of the tutorial for that screen
        
        // player does not know that ninja skill points = character stats
        if (!GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.UseSkillPoint))
        {
            Debug.Log("Has not seen briefing: UseSkillPoint");

            // Activate button to change character settings
            nextPageButton.onClick.RemoveAllListeners();

            // The first listener jumps to the skill page; the second hides the hand and the alert,
            // dims the button and removes all its listeners, so the jump works once until
            // ActivateButtons wires the next stage.
            previousPageButton.onClick.AddListener(ShowNinjaSkillPage);
            previousPageButton.onClick.AddListener(delegate ()
            {
                HideTappingIcon();
                alert_PreviousPageButton.gameObject.SetActive(false);
                var tempcolor = previousPageButton.image.color;
                tempcolor.a = 0.5f;
                previousPageButton.image.color = tempcolor;
                previousPageButton.onClick.RemoveAllListeners();
            });

            changeNinjaButton.onClick.RemoveAllListeners();

            // Adjusting buttons alpha accordingly
            var color = previousPageButton.image.color;
            // The same colour with alpha 0.5 dims the next and change ninja buttons, then alpha 1
            // keeps the previous button fully visible as the one to press.
            color.a = 0.5f;

            //Set other buttons
            nextPageButton.image.color = color;
            changeNinjaButton.image.color = color;

            color.a = 1f;
            previousPageButton.image.color = color;

            changeNinjaButton.gameObject.SetActive(false);

            alert_nextPageButton.gameObject.SetActive(false);
            alert_PreviousPageButton.gameObject.SetActive(true);

            // The hand is placed on the previous button, the same button the alert marks.
            Vector3 handPosition = previousPageButton.transform.position;
            ShowTappingIcon(handPosition);
        }
        // player has seen the Ninja skill point tutorial
        else if (!GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.EquipCruMember))
        {
            Debug.Log("Has not seen briefing: EquipCruMember");

            //Show the TapHand next to the Cru to click and show the other members buttons
            Vector3 handPosition = previousPageButton.transform.position;

            //Activate the buttons
            nextPageButton.onClick.RemoveAllListeners();

            // In this stage the previous button jumps to the crew page at index 1.
            previousPageButton.onClick.AddListener(ShowCruEquipPage);

            
            previousPageButton.onClick.AddListener(delegate ()
            {
                HideTappingIcon();

                //Adjusting previousPageButton alpha
                var tempcolor = previousPageButton.image.color;
                tempcolor.a = 0.5f;
                previousPageButton.image.color = tempcolor;

                alert_PreviousPageButton.gameObject.SetActive(false);
                previousPageButton.onClick.RemoveAllListeners();

                //Hide and animate hand tutorial
                ShowCruTappingIcon(handPosition);
            });

            changeNinjaButton.onClick.RemoveAllListeners();

            // Adjusting buttons alpha accordingly
            var color = previousPageButton.image.color;
            color.a = 0.5f;

            //Set other buttons
            nextPageButton.image.color = color;
            changeNinjaButton.image.color = color;
            changeNinjaButton.gameObject.SetActive(false);
            color.a = 1f;
            previousPageButton.image.color = color;


            alert_nextPageButton.gameObject.SetActive(false);
            alert_PreviousPageButton.gameObject.SetActive(true);

            ShowTappingIcon(handPosition);
        }
        else if (GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.UseSkillPoint) &&
                 GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.EquipCruMember))
        {
            // Only in the final stage are the top bar buttons enabled here; CompleteEquipCru also
            // enables them.
            topBar.EnableTopbarButtons();
            // Normal wrapping navigation replaces the tutorial jumps.
            previousPageButton.onClick.AddListener(PreviousPage);
            nextPageButton.onClick.AddListener(NextPage);

            // Adjusting buttons alpha accordingly
            var color = previousPageButton.image.color;
            color.a = 1f;

            //Set other buttons
            previousPageButton.image.color = color;
            nextPageButton.image.color = color;
            changeNinjaButton.image.color = color;

            changeNinjaButton.gameObject.SetActive(true);

            //Add listener to change ninja skill points button
            changeNinjaButton.onClick.AddListener(() =>
            {
                // Respec opens only while the profile has available skill points and no respec
                // dialog is already open.
                if (GameController.Instance.PlayerProfile.AvailableSkillPoints <= 0 || confirmRespecNinja != null)
                    return;
                // Instantiate respec confirm dialogue
                GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/GUI/ConfirmRespecNinja"));
                confirmRespecNinja = go.GetComponent<ConfirmRespecNinja>();
                confirmRespecNinja.onOKAction = OnRespecNinjaOK;
                confirmRespecNinja.onCancelAction = OnRespecNinjaCancel;
            });
        }
    }
    /// <summary>
    /// Opens the skill page by fixed index 2; the pages array must keep that page at this position.
    /// </summary>
    private void ShowNinjaSkillPage()
    {
        AudioPlayer.PlaySound("ui/button/back/click", null);

        // Toggle next page
        pages[pageIndex].SetActive(false);
        pageIndex = 2;
        pages[pageIndex].SetActive(true);

        
    }
    /// <summary>
    /// Called after every accepted skill level, but only the first call while UseSkillPoint is
    /// unseen does anything: it marks the briefing, saves, and moves the screen to the crew
    /// tutorial stage.
    /// </summary>
    public void CompleteSpendSkillPoint()
    {

        var profile = GameController.Instance.PlayerProfile;

        // player does not know that ninja skill points = character stats
        if (!profile.HasSeenBriefing(PlayerBriefingType.UseSkillPoint))
        {
            Debug.Log("BriefingComplete UseSkillPoint");
            profile.BriefingComplete(PlayerBriefingType.UseSkillPoint);
            profile.Save();
  
            ActivateButtons();
        }
        
        
    }

    /// <summary>
    /// Stops both hands and enables the top bar on every call; the briefing is marked, saved and
    /// the buttons rewired only the first time.
    /// </summary>
    public void CompleteEquipCru()
    {
        HideTappingIcon();
        topBar.EnableTopbarButtons();

        var profile = GameController.Instance.PlayerProfile;
        // player has not yet equipped a cru member
        if (!profile.HasSeenBriefing(PlayerBriefingType.EquipCruMember))
        {
            Debug.Log("BriefingComplete EquipCruMember");
            profile.BriefingComplete(PlayerBriefingType.EquipCruMember);
            profile.Save();

            ActivateButtons();
        }
    }

    /// <summary>
    /// Opens the crew page by fixed index 1.
    /// </summary>
    private void ShowCruEquipPage()
    {
        AudioPlayer.PlaySound("ui/button/back/click", null);

        // Toggle next page
        pages[pageIndex].SetActive(false);
        pageIndex = 1;
        pages[pageIndex].SetActive(true);



    }

    /// <summary>
    /// Sets all five skill levels to 0 on the profile, counts the reconfiguration and unlocks the
    /// character power before leaving for character creation.
    /// </summary>
    public void OnRespecNinjaOK()
    {
        // Reset the skill points and reconfigure count
        GameController.Instance.PlayerProfile.WeaponLevel = 0;
        GameController.Instance.PlayerProfile.SpinjitzuLevel = 0;
        GameController.Instance.PlayerProfile.StaminaLevel = 0;
        GameController.Instance.PlayerProfile.AgilityLevel = 0;
        GameController.Instance.PlayerProfile.StrengthLevel = 0;
        GameController.Instance.PlayerProfile.ReconfigureCount++;
        GameController.Instance.PlayerProfile.CharacterPowerLocked = false;
        AudioPlayer.PlaySound("ui/button/click", null);
        // Change scene to character creation scene
        SceneManager.LoadScene("CharacterCreation");
    }

    /// <summary>
    /// Cancelling needs no action here.
    /// </summary>
    public void OnRespecNinjaCancel()
    {
    }

    /// <summary>
    /// Arrow keys invoke the same button events as taps, so in a tutorial stage they follow the
    /// tutorial listeners too.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow)) previousPageButton.onClick.Invoke();
        if (Input.GetKeyDown(KeyCode.RightArrow)) nextPageButton.onClick.Invoke();

        // Toggle hand icon
        if (tappingStarted && tappingCycleTime < Time.time)
        {
            // Each cycle goes hidden, then icon 1 for 0.3 s, then icon 2 for 0.8 s, then hidden
            // for 2 s; started at time T the first step is at T+3 and the cycle repeats every 3.1
            // s.
            if (tapIcon1.enabled)
            {
                tapIcon1.enabled = false;
                tapIcon2.enabled = true;
                tappingCycleTime = Time.time + 0.8f;
            }
            else if (tapIcon2.enabled)
            {
                tapIcon1.enabled = false;
                tapIcon2.enabled = false;
                tappingCycleTime = Time.time + 2.0f;
            }
            else
            {
                tapIcon1.enabled = true;
                tapIcon2.enabled = false; 
                tappingCycleTime = Time.time + 0.3f;
            }
        }

        // Toggle cru hand icon
        if (tappingCruStarted && tappingCycleTime < Time.time)
        {
            // Same steps as the skill hand, on the same timer field.
            if (tapCruIcon1.enabled)
            {
                tapCruIcon1.enabled = false;
                tapCruIcon2.enabled = true;
                tappingCycleTime = Time.time + 0.8f;
            }
            else if (tapCruIcon2.enabled)
            {
                tapCruIcon1.enabled = false;
                tapCruIcon2.enabled = false;
                tappingCycleTime = Time.time + 2.0f;
            }
            else
            {
                tapCruIcon1.enabled = true;
                tapCruIcon2.enabled = false;
                tappingCycleTime = Time.time + 0.3f;
            }

        }

        
        
    }

    /// <summary>
    /// Replaces any current effect with an explosion prefab chosen by element, and plays the smoke
    /// bomb sound at the given position.
    /// </summary>
    private void SmokeBomb(Vector3 position, ElementalPower toPower)
    {
        if (fxGO != null) Destroy(fxGO);

        switch (toPower)
        {
            case ElementalPower.Earth:
                fxGO = (GameObject) Instantiate(Resources.Load("Prefabs/Characters/FX/CFX2_WWExplosion Brown"));
                break;
            case ElementalPower.Electricity:
                fxGO = (GameObject) Instantiate(Resources.Load("Prefabs/Characters/FX/CFX2_WWExplosion Blue"));
                break;
            case ElementalPower.Energy:
                fxGO = (GameObject) Instantiate(Resources.Load("Prefabs/Characters/FX/CFX2_WWExplosion Green"));
                break;
            case ElementalPower.Fire:
                fxGO = (GameObject) Instantiate(Resources.Load("Prefabs/Characters/FX/CFX2_WWExplosion Red"));
                break;
            case ElementalPower.Ice:
                fxGO = (GameObject) Instantiate(Resources.Load("Prefabs/Characters/FX/CFX2_WWExplosion White"));
                break;
            case ElementalPower.Water:
                fxGO = (GameObject) Instantiate(Resources.Load("Prefabs/Characters/FX/CFX2_WWExplosion Dark Blue"));
                break;
            // Any element not listed gets the generic swap effect.
            default:
                fxGO = (GameObject) Instantiate(Resources.Load("Prefabs/Characters/FX/SwapNinjaFX"));
                break;
        }

        fxGO.transform.position = position;
        AudioPlayer.PlaySound("player/change/smokebomb", null);
    }

    public void BuildCharacters()
    {
        // Builds every team slot in order; empty slots end up hidden.
        for (int i = 0; i < teamCharacters.Length; i++)
        {
            BuildCharacter(i);
        }
    }

    /// <summary>
    /// Builds team slot i from the ninja id the profile stores for it, where -1 means an empty slot
    /// that is hidden. A filled slot is textured, configured with its helmet flag, given animator
    /// parameters, weapon fixes and click handlers, and a head click rebuilds it through this same
    /// method.
    /// </summary>
    public void BuildCharacter(int i)
    {
        MenuCharacter character = teamCharacters[i];

        int ninjaID = GameController.Instance.PlayerProfile.GetNinjaInTeam(i);
        Debug.Log("Build character " + i + ": " + ninjaID);
        if (ninjaID > -1)
        {
            oldNinjaID = ninjaID;
            // Id 0 is the player, whose power is the profile's.
            MinifigDefinition oldDef = ninjaID == 0 ? GameController.Instance.PlayerProfile.GetMinifigDefinition() : CharacterBuilder.minifigDefinitions[ninjaID];
            Debug.Log("def.weapon: " + oldDef.weapon);
            // Every build of a filled slot spawns the smoke, including rebuilds from a head click.
            SmokeBomb(teamCharacters[i].transform.position, oldDef.elementalPower);
        }

        character.gameObject.SetActive(ninjaID > -1);

        if (ninjaID > -1)
        {
            MinifigDefinition def = ninjaID == 0
                ? GameController.Instance.PlayerProfile.GetMinifigDefinition()
                : CharacterBuilder.minifigDefinitions[ninjaID];

            Debug.Log("def.weapon: " + def.weapon);
            Texture2D customTexture = CharacterBuilder.ConfigureTexture(character, def);
            // The helmet flag of this slot decides whether the helmet is shown.
            CharacterBuilder.ConfigureCharacter(character, def, customTexture, showHelmet[i]);

            Animator animator = character.GetComponent<Animator>();
            // The weapon enum value is passed to the animator as a float to select the weapon's
            // animations.
            animator.SetFloat(TeahouseVariables.weaponType, (float) def.weapon);
            // A random start value and a 50/50 idle choice make the team members move out of step.
            animator.SetFloat("randomStart", UnityEngine.Random.value);
            if (UnityEngine.Random.value > 0.5) animator.SetFloat("idles", 1f);
            else animator.SetFloat("idles", 0f);


            Weapon weapon = character.GetWeapon();
            Debug.Log("Weapon: " + weapon);
            // Verify shuriken doesn't duplicate
            Weapon shuriken = character.leftHandTransform.parent.gameObject.GetComponentInChildren<Weapon>();
            if (shuriken != null) Destroy(shuriken.gameObject);
            if (weapon.type == WeaponType.Shuriken)
            {
                // The shuriken is cloned into the left hand side at a fixed local offset and
                // rotation, so the character holds one in each hand.
                GameObject newShuriken =
                    UnityEngine.Object.Instantiate<GameObject>(weapon.gameObject);
                newShuriken.transform.parent = character.leftHandTransform.parent;
                newShuriken.transform.localPosition = new Vector3(-0.1097006f, 0.001299817f, -0.007000302f);
                newShuriken.transform.localRotation = Quaternion.Euler(300.4969f, 59.11868f, 206.6632f);
                newShuriken.transform.localScale = Vector3.one;
            }

            if (weapon.type == WeaponType.Nunchuck)
            {
                StartCoroutine(MyNinjaGUI.NunchuckHack(weapon));
            }

            // The sword transform takes the pose of the first LeftHand dummy point found; if none
            // exists it keeps its pose.
            DummyPoint[] dummies = character.leftHandTransform.gameObject.GetComponentsInChildren<DummyPoint>();
            foreach (DummyPoint dummy in dummies)
            {
                if (dummy.type == DummyPointType.LeftHand)
                {
                    character.swordTransform.localPosition = dummy.transform.localPosition;
                    character.swordTransform.localRotation = dummy.transform.localRotation;
                    break;
                }
            }

            GameObject head = character.headTransform.gameObject;
            BoxCollider boxCollider = head.GetComponent<BoxCollider>();
            // An existing collider is reused, and its centre, size and trigger flag are set again
            // on every build.
            if (!boxCollider)
                boxCollider = head.AddComponent<BoxCollider>();

            boxCollider.center = new Vector3(-0.15f, 0, 0);
            boxCollider.size = new Vector3(0.4f, 0.3f, 0.3f);
            boxCollider.isTrigger = true;

            MenuCharacterMouseInteraction interaction = head.GetComponent<MenuCharacterMouseInteraction>();
            if (!interaction)
                interaction = head.AddComponent<MenuCharacterMouseInteraction>();
            int iCopy = i;
            // A new event replaces the old one on each build so head click handlers do not pile up
            // across rebuilds.
            interaction.onClick = new Button.ButtonClickedEvent();
            interaction.onClick.AddListener(() =>
            {
                // Flips only this slot's helmet and rebuilds only this slot.
                showHelmet[iCopy] = !showHelmet[iCopy];
                BuildCharacter(iCopy);
            });

            MenuCharacterMouseInteraction body = character.GetComponent<MenuCharacterMouseInteraction>();
            if (!body)
                body = character.gameObject.AddComponent<MenuCharacterMouseInteraction>();
            // The body click handler is replaced on each build in the same way.
            body.onClick = new Button.ButtonClickedEvent();
            body.onClick.AddListener(() =>
            {
                // Attacks are ignored while the top bar settings box is open.
                if (topBar.isSettingsBoxActive) return;
                character.GetComponent<Animator>().SetTrigger(TeahouseTriggers.attack);
                if (weapon.type == WeaponType.Nunchuck)
                {
                    weapon.GetComponentInChildren<Animation>().Play("attack");
                }
            });
        }
    }

    /// <summary>
    /// Hides every team character without changing the profile.
    /// </summary>
    public void HideTeamCharacters()
    {
        for (int i = 0; i < teamCharacters.Length; i++)
        {
            teamCharacters[i].gameObject.SetActive(false);
        }
    }

    // Change the skills
    private void SetLevel(int newLevel, ref int currentLevel, Button[] buttons)
    {
        // Levels 0 to newLevel are unlocked and tinted white with the ring shown; e.g. newLevel 2
        // on five buttons: 0 to 2 white with ring, 3 shows the coin below, 4 stays tinted and
        // blank. newLevel must be less than the button count, and each button needs SkillCoin and
        // UnlockRing children.
        for (int i = 0; i < newLevel + 1; i++)
        {
            buttons[i].GetComponent<Image>().color = Color.white;
            Transform skillPointTransform = buttons[i].transform.FindChild("SkillCoin");
            Transform skillSord = buttons[i].transform.FindChild("UnlockRing");
            GameObject skillPointGO = skillPointTransform.gameObject;
            GameObject skillSwordGO = skillSord.gameObject;
            skillPointGO.SetActive(false);
            skillSwordGO.SetActive(true);
        }

        // Buttons above the level get the disabled tint with coin and ring both hidden.
        for (int i = newLevel + 1; i < buttons.Length; i++)
        {
            buttons[i].GetComponent<Image>().color = disabledAbilityColor;
            Transform skillPointTransform = buttons[i].transform.FindChild("SkillCoin");
            Transform skillSord = buttons[i].transform.FindChild("UnlockRing");
            GameObject skillSwordGO = skillSord.gameObject;
            GameObject skillPointGO = skillPointTransform.gameObject;
            skillPointGO.SetActive(false);
            skillSwordGO.SetActive(false);
        }

        // Only a real change writes through the ref, so the matching cache field already holds the
        // new value when all five are copied into the profile and saved.
        if (newLevel != currentLevel)
        {
            currentLevel = newLevel;
            menuCharacterAnimator.SetTrigger(TeahouseTriggers.levelUp);
            PlayerProfile profile = GameController.Instance.PlayerProfile;
            profile.WeaponLevel = weaponLevel;
            profile.SpinjitzuLevel = spinjitzuLevel;
            profile.StaminaLevel = staminaLevel;
            profile.AgilityLevel = agilityLevel;
            profile.StrengthLevel = strengthLevel;
            profile.Save();





            SetAvailableSkillPoints();
            AudioPlayer.PlaySound("music/level/up", null);
        }

        // Level 0 gets no pulse; a higher level pulses its top button, which also stops every
        // running flash.
        if (newLevel > 0)
        {
            AnimateSkillButton(buttons[newLevel]);
        }

        // Show the skill coin of the next level
        if (newLevel + 1 < buttons.Length)
        {
            Transform skillPointTransform = buttons[newLevel + 1].transform.FindChild("SkillCoin");
            Transform skillSwordTransform = buttons[newLevel + 1].transform.FindChild("UnlockRing");
            GameObject skillPointGO = skillPointTransform.gameObject;
            GameObject skillSwordGO = skillSwordTransform.gameObject;
            skillPointGO.SetActive(true);
            skillSwordGO.SetActive(false);

        }
    }

    /// <summary>
    /// For each track, flashes the next button when it exists and the available points reach its
    /// index; e.g. weapon level 1 with 2 points flashes button 2, with 1 point nothing. Each call
    /// starts new endless coroutines.
    /// </summary>
    private void UpdateNextSkillButtons()
    {
        PlayerProfile profile = GameController.Instance.PlayerProfile;
        if (weaponLevel + 1 <= profile.AvailableSkillPoints && weaponLevel + 1 < weaponButtons.Length)
        {
            FlashNextSkillButton(weaponButtons[weaponLevel + 1]);
        }

        if (spinjitzuLevel + 1 <= profile.AvailableSkillPoints && spinjitzuLevel + 1 < spinjitzuButtons.Length)
        {
            FlashNextSkillButton(spinjitzuButtons[spinjitzuLevel + 1]);
        }

        if (staminaLevel + 1 <= profile.AvailableSkillPoints && staminaLevel + 1 < staminaButtons.Length)
        {
            FlashNextSkillButton(staminaButtons[staminaLevel + 1]);
        }

        if (agilityLevel + 1 <= profile.AvailableSkillPoints && agilityLevel + 1 < agilityButtons.Length)
        {
            FlashNextSkillButton(agilityButtons[agilityLevel + 1]);
        }

        if (strengthLevel + 1 <= profile.AvailableSkillPoints && strengthLevel + 1 < strengthButtons.Length)
        {
            FlashNextSkillButton(strengthButtons[strengthLevel + 1]);
        }
    }

    private void SetAvailableSkillPoints()
    {
        PlayerProfile profile = GameController.Instance.PlayerProfile;
        availableSkillPointsText.text = profile.AvailableSkillPoints.ToString();
    }

    /// <summary>
    /// Refreshes flashes and the points label without repainting the level buttons.
    /// </summary>
    public void RefreshLevel()
    {
        UpdateNextSkillButtons();
        SetAvailableSkillPoints();
    }

    // Confirm dialog
    private void ShowConfirmDialog()
    {
        confirmDialog.Show();
    }

    private void HideConfirmDialog()
    {
        confirmDialog.Hide();
    }

    // Visual stuff
    private void AnimateSkillButton(Button button)
    {
        // Stops every tracked coroutine, including the endless next-level flashes, then resets all
        // buttons so no scale or flash is left half way.
        foreach (Coroutine coroutine in activeCoroutines)
        {
            StopCoroutine(coroutine);
        }

        ResetButtonFlash();

        activeCoroutines.Add(StartCoroutine(AnimateSkillButtonCoroutine(button)));
    }

    /// <summary>
    /// Runs until the later last key time of the two curves; each curve needs at least one key. The
    /// button keeps the scale and flash of the last frame evaluated.
    /// </summary>
    IEnumerator AnimateSkillButtonCoroutine(Button button)
    {
        Image image = button.GetComponent<Image>();
        float animationAndTime = abilityAnimation[abilityAnimation.length - 1].time;
        float flashEndTime = abilityFlash[abilityFlash.length - 1].time;
        float endTime = Mathf.Max(animationAndTime, flashEndTime);

        for (float t = 0f; t < endTime; t += Time.deltaTime)
        {
            float scaleValue = abilityAnimation.Evaluate(t);
            Vector3 scale = new Vector3(scaleValue, scaleValue, scaleValue);
            button.transform.localScale = scale;

            image.material.SetFloat("_FlashAmount", abilityFlash.Evaluate(t));

            yield return null;
        }
    }

    private void FlashNextSkillButton(Button button)
    {
        activeCoroutines.Add(StartCoroutine(FlashNextSkillButtonCoroutine(button)));
    }

    /// <summary>
    /// Starting from the time since level load puts every flashing button at the same curve time,
    /// so they flash in step even when started at different moments. The loop never ends on its
    /// own; AnimateSkillButton or destroying this object stops it.
    /// </summary>
    IEnumerator FlashNextSkillButtonCoroutine(Button button)
    {
        Image image = button.GetComponent<Image>();

        float t = Time.timeSinceLevelLoad;
        while (true)
        {
            float flash = abilityNextLevelFlash.Evaluate(t);
            image.material.SetFloat("_FlashAmount", flash);

            t += Time.deltaTime;

            yield return null;
        }
    }

    /// <summary>
    /// Puts every skill button back to scale 1 and flash 0.
    /// </summary>
    private void ResetButtonFlash()
    {
        for (int i = 0; i < allButtons.Count; i++)
        {
            allButtons[i].transform.localScale = Vector3.one;
            allButtons[i].GetComponent<Image>().material.SetFloat("_FlashAmount", 0f);
        }
    }

    private void NextPage()
    {
        AudioPlayer.PlaySound("ui/button/click", null);

        // Toggle next page
        pages[pageIndex].SetActive(false);
        // Wraps past the last page to 0; e.g. with three pages, index 2 goes to 0.
        pageIndex++;
        if (pageIndex >= pages.Length)
            pageIndex = 0;
        pages[pageIndex].SetActive(true);

        // A page with a CruStatsGUI refreshes its containers each time it is shown.
        var statsGUI = pages[pageIndex].GetComponent<CruStatsGUI>();
        if (statsGUI != null)
        {
            statsGUI.RefreshContainers();
        }
    }

    private void PreviousPage()
    {
        AudioPlayer.PlaySound("ui/button/back/click", null);

        // Toggle previous page
        pages[pageIndex].SetActive(false);
        // Wraps below 0 to the last page; e.g. with three pages, index 0 goes to 2.
        pageIndex--;
        if (pageIndex < 0)
            pageIndex = pages.Length - 1;
        pages[pageIndex].SetActive(true);
        var statsGUI = pages[pageIndex].GetComponent<CruStatsGUI>();
        if (statsGUI != null)
        {
            statsGUI.RefreshContainers();
        }
    }

    private void OnSkillPointUnlockedGUIClose()
    {
    }

    private void ShowTappingIcon(Vector3 position)
    {
        // Does nothing while the hand is running; the images start disabled so Update shows the
        // first icon 3 s later.
        if (!tappingStarted)
        {
            tapIcon1.gameObject.SetActive(true);
            tapIcon2.gameObject.SetActive(true);
            tapIcon1.enabled = false;
            tapIcon2.enabled = false;

            tapIcon1.transform.position = position;
            tapIcon2.transform.position = position;

            tappingStarted = true;
            tappingCycleTime = Time.time + 3.0f;
        }
    }

    private void ShowCruTappingIcon(Vector3 position)
    {
        // Starts the crew hand once until hidden; its first step comes 2 s later.
        if (!tappingCruStarted)
        {
            tapCruIcon1.gameObject.SetActive(true);
            tapCruIcon2.gameObject.SetActive(false);
            tapCruIcon1.enabled = false;
            tapCruIcon2.enabled = false;

            tappingCruStarted = true;
            tappingCycleTime = Time.time + 2.0f;
        }
    }

    /// <summary>
    /// Turns off every hand image and both running flags, which stops Update's blinking; the game
    /// objects stay active.
    /// </summary>
    private void HideTappingIcon()
    {
        tapIcon1.enabled = false;
        tapIcon2.enabled = false;
        tapCruIcon1.enabled = false;
        tapCruIcon2.enabled = false;
        tappingStarted = false;
        tappingCruStarted = false;
    }
}
