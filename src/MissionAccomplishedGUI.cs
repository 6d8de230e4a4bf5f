/*
 * Plays the end-of-mission results panel as a chain of coroutines: panel slide-in and completion
 * line, then a row of collected objects, then the team portraits, each stage ending by awarding
 * one of three stars. Awake hides everything and starts DoGiveCompletion, which awards star 1;
 * Update polls the star flags to start ListObjects after star 1 and ListNinjas after star 2, and
 * after star 3 shows the OK button and fires OnDone once. A left click sets skipStep, after which
 * waits and animations are dropped and the remaining stages appear at once. Star 2 needs every
 * object collected and star 3 needs no dead ninja.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MissionAccomplishedGUI : MonoBehaviour
{
    public CompletionStarContainerGUI star1;
    public CompletionStarContainerGUI star2;
    public CompletionStarContainerGUI star3;

    public Text textCompletion;
    public Text textObjects;
    public Text textNinjas;
    public Image imageCompletion;

    public Image objectContainerImage1;
    public Image objectContainerImage2;

    public Image bgField1;
    public Image bgField2;
    public Image bgField3;

    public Button buttonOK;
    public Text textInstructions;

    public NinjaPortrait[] portraits;

    /// <summary>
    /// Set at the end of DoGiveStar and read by Update to decide which stage runs next.
    /// </summary>
    private bool star1Given = false;
    private bool star2Given = false;
    private bool star3Given = false;

    /// <summary>
    /// The listing flags stop Update from starting the same coroutine again on later frames while
    /// it runs; the listed flags keep it from restarting once finished.
    /// </summary>
    private bool listingObjects = false;
    private bool objectsListed = false;
    private bool ninjasListed = false;
    private bool listingNinjas = false;

    /// <summary>
    /// Keeps the OK button activation and OnDone to a single time, since star3Given stays true on
    /// every later frame.
    /// </summary>
    private bool onDoneFired;

    public OnDoneDelegate OnDone;
    public delegate void OnDoneDelegate();

    /// <summary>
    /// A copy of imageCompletion's material tinted to 30% alpha, given to the image of each star
    /// that was not earned.
    /// </summary>
    private Material failedMaterial;

    /// <summary>
    /// Once set by a click it stays true; only Awake clears it.
    /// </summary>
    private bool skipStep = false;

    /// <summary>
    /// Seconds waited between sections (minor) and between single icons or portraits (micro).
    /// </summary>
    private float minorStepDelay = 0.32f;
    private float microStepDelay = 0.08f;

    private void Awake()
    {
        // Copying the material means the alpha change does not alter the material imageCompletion
        // itself uses.
        failedMaterial = new Material(imageCompletion.material);
        failedMaterial.color = new Color(1f, 1f, 1f, 0.3f);

        objectContainerImage1.enabled = false;
        objectContainerImage2.enabled = false;

        textCompletion.gameObject.SetActive(false);

        textObjects.gameObject.SetActive(false);

        textNinjas.gameObject.SetActive(false);

        bgField1.gameObject.SetActive(false);
        bgField2.gameObject.SetActive(false);
        bgField3.gameObject.SetActive(false);

        imageCompletion.enabled = false;

        buttonOK.gameObject.SetActive(false);
        textInstructions.enabled = false;

        // Portraits stay hidden until DoListNinjas configures the filled team slots.
        for(int i = 0; i < portraits.Length; i++)
        {
            portraits[i].gameObject.SetActive(false);
        }

        skipStep = false;
        // The sequence starts as soon as the panel wakes; no outside call is needed.
        GiveCompletion();
    }

    private void Update()
    {
        // Runs only between star 1 and star 2, and only while the object list has neither started
        // nor finished.
        if(star1Given && (listingObjects == false) && (objectsListed == false) && (star2Given == false) && (star3Given == false))
        {
            ListObjects();
        }

        // Same guard for the ninja stage, which sits between star 2 and star 3.
        if (star2Given == true && star3Given == false && (ninjasListed == false && listingNinjas == false))
        {
            ListNinjas();
        }
        
        if (star3Given == true && onDoneFired == false)
        {
            buttonOK.gameObject.SetActive(true);
            textInstructions.enabled = true;
            onDoneFired = true;
            if (OnDone != null) { OnDone(); }
        }

        // Any left press sets the flag; only waits that have not yet begun are skipped.
        if(Input.GetMouseButtonDown(0))
        {
            skipStep = true;
        }
    }

    public void GiveStar(int num, bool completed)
    {
        // num 1 to 3 selects the star; any other value only logs an error and sets no star flag.
        StartCoroutine(DoGiveStar(num, completed));
    }

    public void GiveCompletion()
    {
        StartCoroutine(DoGiveCompletion());
    }

    public void ListObjects()
    {
        StartCoroutine(DoListObjects());
    }

    public void ListNinjas()
    {
        StartCoroutine(DoListNinjas());
    }

    IEnumerator DoGiveStar(int num, bool completed)
    {
        CompletionStarContainerGUI element = null;

        if(num == 1)
            element = star1;
        else if (num == 2)
            element = star2;
        else if (num == 3)
            element = star3;
        else
            Debug.LogError("Index out of bounds - cannot give unknown star to player/level");

        if(element != null)
        {
            // targetPos and startPos hold the same value, so the position written back after the
            // wait is the one the star started with.
            Vector3 targetPos = element.root.transform.localPosition;
            Vector3 startPos = targetPos;
            float startTime = Time.time;
            float duration = 0.2f;

            // The star is given before any animation; a failed star also receives the faded
            // material.
            element.GiveStar(completed);
            if(!completed)
                element.imageStar.material = failedMaterial;

            // Unless skipping, an earned star fires the Animator's RotateAndScale trigger and the
            // coroutine waits 0.2 seconds of game time, one frame per yield.
            if (!skipStep)
            {
                float rot = 0f;

                if (completed)
                    element.root.GetComponentInChildren<Animator>().SetTrigger("RotateAndScale");

                while (Time.time - startTime < duration)
                {
                    float t = (Time.time - startTime) / duration;

                    yield return 0;
                }
            }

            element.root.transform.localPosition = targetPos;

            // An earned star plays the sword shing; a failed one posts the fail event on the
            // player character's GameObject.
            if(completed)
                Fabric.EventManager.Instance.PostEvent("ui/button/sword/shing");
            else
                Fabric.EventManager.Instance.PostEvent("player/attack/fail", GamePlayer.Instance.Player.Character.gameObject);
        }
        else
        {
            Debug.LogError("DoGiveStar...element was null!");
        }

        // The flag is set even when the star element was missing, so Update still advances the
        // chain.
        if(num == 1)
            star1Given = true;

        if (num == 2)
            star2Given = true;

        if (num == 3)
            star3Given = true;

        yield return 0;
    }

    IEnumerator DoGiveCompletion()
    {
        // Slides the panel down from 700 world units above its resting position over 0.5 seconds;
        // at 0.25 seconds t is 0.5 and the panel is 350 units above.
        float entranceDuration = 0.5f;

        float startTime = Time.time;
        Vector3 targetPos = gameObject.transform.position;
        Vector3 fromPos = targetPos + new Vector3(0f, 700f, 0f);

        if (!skipStep)
        {
            AudioPlayer.PlaySound("ui/panel/in");

            while (Time.time - startTime < entranceDuration)
            {
                float t = (Time.time - startTime) / entranceDuration;
                
                gameObject.transform.position = Vector3.Lerp(fromPos, targetPos, t);

                yield return 0;
            }
        }
        // Runs even when the slide was skipped; the impact sound plays in both cases.
        AudioPlayer.StopSound("ui/panel/in");
        AudioPlayer.PlaySound("ui/panel/impact");
        // Snaps to the target because the last interpolated frame usually ends with t below 1.
        gameObject.transform.position = targetPos;

        if (!skipStep)
        {
            yield return new WaitForSeconds(minorStepDelay);
        }

        textCompletion.gameObject.SetActive(true);
        bgField1.gameObject.SetActive(true);
        AudioPlayer.PlaySound("fx/story/text/appears");

        if (!skipStep)
        {
            yield return new WaitForSeconds(minorStepDelay);
        }

        imageCompletion.enabled = true;
        AudioPlayer.PlaySound("fx/story/text/appears");

        if (!skipStep)
        {
            yield return new WaitForSeconds(minorStepDelay);
        }
        // Star 1 is always awarded as earned.
        GiveStar(1, true);
        yield return 0;
    }

    IEnumerator DoListObjects()
    {
        // Set first so Update does not start a second listing on the next frame.
        listingObjects = true;

        // Totals over three chest kinds and seven crystal kinds, used for icon spacing and the
        // star 2 test.
        int numTotalChests = GameController.Instance.MissionStats.NumChestsWoodToCollect;
        numTotalChests += GameController.Instance.MissionStats.NumChestsSilverToCollect;
        numTotalChests += GameController.Instance.MissionStats.NumChestsGoldToCollect;

        int numTotalCrystals = GameController.Instance.MissionStats.NumCrystalsToCollect;
        numTotalCrystals += GameController.Instance.MissionStats.NumCrystalsEarthToCollect;
        numTotalCrystals += GameController.Instance.MissionStats.NumCrystalsFireToCollect;
        numTotalCrystals += GameController.Instance.MissionStats.NumCrystalsIceToCollect;
        numTotalCrystals += GameController.Instance.MissionStats.NumCrystalsElectricityToCollect;
        numTotalCrystals += GameController.Instance.MissionStats.NumCrystalsEnergyToCollect;
        numTotalCrystals += GameController.Instance.MissionStats.NumCrystalsWaterToCollect;

        int numTotalObjects = numTotalCrystals + numTotalChests;

        // startX is the first container's x minus half its width; icons are spread across that
        // width, so a width of 300 with 6 crystals gives a spacing of 50 and icons at startX, +50,
        // … +250. With zero crystals no crystal loop runs, so the infinite float spacing is never
        // used.
        float startX = objectContainerImage1.transform.localPosition.x - (objectContainerImage1.rectTransform.sizeDelta.x / 2f);
        float startY = objectContainerImage1.transform.localPosition.y;
        float offset = objectContainerImage1.rectTransform.sizeDelta.x / numTotalCrystals;

        int offsetAmount = 0;

        if (!skipStep)
        {
            yield return new WaitForSeconds(minorStepDelay);
        }

        bgField2.gameObject.SetActive(true);
        textObjects.gameObject.SetActive(true);

        if (!skipStep)
        {
            yield return new WaitForSeconds(minorStepDelay);
        }

        // One icon per plain crystal to collect; the first NumCrystalsCollected icons are marked
        // completed, so 4 to collect with 2 collected marks icons 0 and 1.
        for (int i = 0; i < GameController.Instance.MissionStats.NumCrystalsToCollect; i++)
        {
            GameObject completionObjectGO = Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;
            CompletionObjectContainerGUI cog = completionObjectGO.GetComponent<CompletionObjectContainerGUI>();

            // The position is set before parenting; the parenting keeps it as the local position
            // in the panel.
            cog.root.transform.localPosition = new Vector3(startX + (offset * i), startY, 0);
            cog.root.transform.SetParent(gameObject.transform, false);

            if (i + 1 <= GameController.Instance.MissionStats.NumCrystalsCollected)
            {
                cog.SetCompleted(CompletionObjectType.Crystal, true);
            }
            else
            {
                cog.SetCompleted(CompletionObjectType.Crystal, false);
            }

            AudioPlayer.PlaySound("fx/story/text/appears");

            if (!skipStep)
            {
                yield return new WaitForSeconds(microStepDelay);
            }
        }

        // offsetAmount accumulates the counts so each crystal type continues the row where the
        // last ended: with 3 plain crystals, the earth icons start at slot 3.
        offsetAmount += GameController.Instance.MissionStats.NumCrystalsToCollect;

        // The same pattern repeats for earth, fire, ice, electricity, energy and water crystals,
        // in that order.
        for (int i = 0; i < GameController.Instance.MissionStats.NumCrystalsEarthToCollect; i++)
        {
            GameObject completionObjectGO = Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;
            CompletionObjectContainerGUI cog = completionObjectGO.GetComponent<CompletionObjectContainerGUI>();

            cog.root.transform.localPosition = new Vector3(startX + (offset * (i + offsetAmount)), startY, 0);
            cog.root.transform.SetParent(gameObject.transform, false);

            if (i + 1 <= GameController.Instance.MissionStats.NumCrystalsEarthCollected)
            {
                cog.SetCompleted(CompletionObjectType.CrystalEarth, true);
            }
            else
            {
                cog.SetCompleted(CompletionObjectType.CrystalEarth, false);
            }

            AudioPlayer.PlaySound("fx/story/text/appears");

            if (!skipStep)
            {
                yield return new WaitForSeconds(microStepDelay);
            }
        }

        offsetAmount += GameController.Instance.MissionStats.NumCrystalsEarthToCollect;

        for (int i = 0; i < GameController.Instance.MissionStats.NumCrystalsFireToCollect; i++)
        {
            GameObject completionObjectGO = Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;
            CompletionObjectContainerGUI cog = completionObjectGO.GetComponent<CompletionObjectContainerGUI>();

            cog.root.transform.localPosition = new Vector3(startX + (offset * (i + offsetAmount)), startY, 0);
            cog.root.transform.SetParent(gameObject.transform, false);

            if (i + 1 <= GameController.Instance.MissionStats.NumCrystalsFireCollected)
            {
                cog.SetCompleted(CompletionObjectType.CrystalFire, true);
            }
            else
            {
                cog.SetCompleted(CompletionObjectType.CrystalFire, false);
            }

            AudioPlayer.PlaySound("fx/story/text/appears");

            if (!skipStep)
            {
                yield return new WaitForSeconds(microStepDelay);
            }
        }

        offsetAmount += GameController.Instance.MissionStats.NumCrystalsFireToCollect;

        for (int i = 0; i < GameController.Instance.MissionStats.NumCrystalsIceToCollect; i++)
        {
            GameObject completionObjectGO = Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;
            CompletionObjectContainerGUI cog = completionObjectGO.GetComponent<CompletionObjectContainerGUI>();

            cog.root.transform.localPosition = new Vector3(startX + (offset * (i + offsetAmount)), startY, 0);
            cog.root.transform.SetParent(gameObject.transform, false);

            if (i + 1 <= GameController.Instance.MissionStats.NumCrystalsIceCollected)
            {
                cog.SetCompleted(CompletionObjectType.CrystalIce, true);
            }
            else
            {
                cog.SetCompleted(CompletionObjectType.CrystalIce, false);
            }

            AudioPlayer.PlaySound("fx/story/text/appears");

            if (!skipStep)
            {
                yield return new WaitForSeconds(microStepDelay);
            }
        }

        offsetAmount += GameController.Instance.MissionStats.NumCrystalsIceToCollect;

        for (int i = 0; i < GameController.Instance.MissionStats.NumCrystalsElectricityToCollect; i++)
        {
            GameObject completionObjectGO = Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;
            CompletionObjectContainerGUI cog = completionObjectGO.GetComponent<CompletionObjectContainerGUI>();

            cog.root.transform.localPosition = new Vector3(startX + (offset * (i + offsetAmount)), startY, 0);
            cog.root.transform.SetParent(gameObject.transform, false);

            if (i + 1 <= GameController.Instance.MissionStats.NumCrystalsElectricityCollected)
            {
                cog.SetCompleted(CompletionObjectType.CrystalElectricity, true);
            }
            else
            {
                cog.SetCompleted(CompletionObjectType.CrystalElectricity, false);
            }

            AudioPlayer.PlaySound("fx/story/text/appears");

            if (!skipStep)
            {
                yield return new WaitForSeconds(microStepDelay);
            }
        }

        offsetAmount += GameController.Instance.MissionStats.NumCrystalsElectricityToCollect;

        for (int i = 0; i < GameController.Instance.MissionStats.NumCrystalsEnergyToCollect; i++)
        {
            GameObject completionObjectGO = Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;
            CompletionObjectContainerGUI cog = completionObjectGO.GetComponent<CompletionObjectContainerGUI>();

            cog.root.transform.localPosition = new Vector3(startX + (offset * (i + offsetAmount)), startY, 0);
            cog.root.transform.SetParent(gameObject.transform, false);

            if (i + 1 <= GameController.Instance.MissionStats.NumCrystalsEnergyCollected)
            {
                cog.SetCompleted(CompletionObjectType.CrystalEnergy, true);
            }
            else
            {
                cog.SetCompleted(CompletionObjectType.CrystalEnergy, false);
            }

            AudioPlayer.PlaySound("fx/story/text/appears");

            if (!skipStep)
            {
                yield return new WaitForSeconds(microStepDelay);
            }
        }

        offsetAmount += GameController.Instance.MissionStats.NumCrystalsEnergyToCollect;

        for (int i = 0; i < GameController.Instance.MissionStats.NumCrystalsWaterToCollect; i++)
        {
            GameObject completionObjectGO = Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;
            CompletionObjectContainerGUI cog = completionObjectGO.GetComponent<CompletionObjectContainerGUI>();

            cog.root.transform.localPosition = new Vector3(startX + (offset * (i + offsetAmount)), startY, 0);
            cog.root.transform.SetParent(gameObject.transform, false);

            if (i + 1 <= GameController.Instance.MissionStats.NumCrystalsWaterCollected)
            {
                cog.SetCompleted(CompletionObjectType.CrystalWater, true);
            }
            else
            {
                cog.SetCompleted(CompletionObjectType.CrystalWater, false);
            }

            AudioPlayer.PlaySound("fx/story/text/appears");

            if (!skipStep)
            {
                yield return new WaitForSeconds(microStepDelay);
            }
        }
        
        // Chests use the second container, spaced by its width over the total chest count.
        startX = objectContainerImage2.transform.localPosition.x - (objectContainerImage2.rectTransform.sizeDelta.x / 2f);
        startY = objectContainerImage2.transform.localPosition.y;
        offset = objectContainerImage2.rectTransform.sizeDelta.x / numTotalChests;

        int numChestsWood = GameController.Instance.MissionStats.NumChestsWoodToCollect;
        int numChestsSilver = GameController.Instance.MissionStats.NumChestsSilverToCollect;
        int numChestsGold = GameController.Instance.MissionStats.NumChestsGoldToCollect;

        for (int i = 0; i < numChestsWood; i++)
        {
            GameObject completionObjectGO = Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;
            CompletionObjectContainerGUI cog = completionObjectGO.GetComponent<CompletionObjectContainerGUI>();

            cog.root.transform.localPosition = new Vector3(startX + (offset * i), startY, 0);
            cog.root.transform.SetParent(gameObject.transform, false);

            if (i + 1 <= GameController.Instance.MissionStats.NumChestsWoodCollected)
            {
                cog.SetCompleted(CompletionObjectType.ChestWood, true);
            }
            else
            {
                cog.SetCompleted(CompletionObjectType.ChestWood, false);
            }

            AudioPlayer.PlaySound("fx/story/text/appears");

            if (!skipStep)
            {
                yield return new WaitForSeconds(microStepDelay);
            }
        }

        for (int i = 0; i < numChestsSilver; i++)
        {
            GameObject completionObjectGO = Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;
            CompletionObjectContainerGUI cog = completionObjectGO.GetComponent<CompletionObjectContainerGUI>();

            // Silver chests follow the wood slots; with 2 wood chests the first silver icon takes
            // slot 2.
            cog.root.transform.localPosition = new Vector3(startX + (offset * (i + numChestsWood)), startY, 0);
            cog.root.transform.SetParent(gameObject.transform, false);

            if (i + 1 <= GameController.Instance.MissionStats.NumChestsSilverCollected)
            {
                cog.SetCompleted(CompletionObjectType.ChestSilver, true);
            }
            else
            {
                cog.SetCompleted(CompletionObjectType.ChestSilver, false);
            }

            AudioPlayer.PlaySound("fx/story/text/appears");

            if (!skipStep)
            {
                yield return new WaitForSeconds(microStepDelay);
            }
        }

        for (int i = 0; i < numChestsGold; i++)
        {
            GameObject completionObjectGO = Instantiate(Resources.Load("Prefabs/GUI/CompletionObjectContainer")) as GameObject;
            CompletionObjectContainerGUI cog = completionObjectGO.GetComponent<CompletionObjectContainerGUI>();

            // Gold chests follow wood and silver; with 2 wood and 1 silver the first gold icon
            // takes slot 3.
            cog.root.transform.localPosition = new Vector3(startX + (offset * (i + numChestsWood + numChestsSilver)), startY, 0);
            cog.root.transform.SetParent(gameObject.transform, false);

            if (i + 1 <= GameController.Instance.MissionStats.NumChestsGoldCollected)
            {
                cog.SetCompleted(CompletionObjectType.ChestGold, true);
            }
            else
            {
                cog.SetCompleted(CompletionObjectType.ChestGold, false);
            }

            AudioPlayer.PlaySound("fx/story/text/appears");

            if (!skipStep)
            {
                yield return new WaitForSeconds(microStepDelay);
            }
        }

        // The listed flag is set before the delay and star 2, so Update stops considering this
        // stage as soon as the icons are done.
        yield return 0;
        objectsListed = true;
        listingObjects = false;

        if (!skipStep)
        {
            yield return new WaitForSeconds(minorStepDelay);
        }
        // Star 2 is earned when collected chests plus crystals of every type reach the total to
        // collect; 9 collected out of 10 gives a failed star.
        GiveStar(2, (numTotalObjects <= GameController.Instance.MissionStats.NumChestsCollected + GameController.Instance.MissionStats.NumCrystalsCollectedAllTypes));
    }

    IEnumerator DoListNinjas()
    {
        listingNinjas = true;

        if (!skipStep)
        {
            yield return new WaitForSeconds(minorStepDelay);
        }

        bgField3.gameObject.SetActive(true);
        textNinjas.gameObject.SetActive(true);

        if (!skipStep)
        {
            yield return new WaitForSeconds(minorStepDelay);
        }

        // One render texture per team member at twice the portrait's size, so a 64 by 64 portrait
        // gets 128 by 128; each is read by team slot index.
        RenderTexture[] textures = CharacterPreviewRenderer.Generate(GameController.Instance.PlayerProfile.NinjaTeam, (int)portraits[0].portrait.rectTransform.sizeDelta.x * 2, (int)portraits[0].portrait.rectTransform.sizeDelta.y * 2);

        for (int i = 0; i < portraits.Length; i++)
        {
            int ninjaID = GameController.Instance.PlayerProfile.GetNinjaInTeam(i);

            // A negative ID from the profile hides that portrait instead of configuring it.
            if(ninjaID >= 0)
            {
                NinjaPortraitState state = NinjaPortraitState.Active;

                // A ninja listed in deadNinjaIDs gets the Disabled portrait state, all others
                // Active.
                if (!GameController.Instance.MissionStats.deadNinjaIDs.Contains(ninjaID))
                {
                    state = NinjaPortraitState.Active;
                }
                else
                {
                    state = NinjaPortraitState.Disabled;
                }

                portraits[i].Configure(ninjaID, textures[i], state);
                portraits[i].gameObject.SetActive(true);
            }
            else
            {
                portraits[i].gameObject.SetActive(false);
            }

            // The wait runs for every slot, hidden ones included, unless skipping.
            if (!skipStep)
            {
                yield return new WaitForSeconds(minorStepDelay);
            }
        }

        // Star 3 is earned only when no ninja died during the mission.
        GiveStar(3, (GameController.Instance.MissionStats.deadNinjaIDs.Count == 0));

        ninjasListed = true;
        listingNinjas = false;
        yield return 0;
    }

    public void OnDestroy()
    {
        // Releases each portrait's render texture; a texture that is not a RenderTexture gives
        // null from the cast and is skipped.
        for (int i = 0; i < portraits.Length; i++)
        {
            RenderTexture rt = portraits[i].portrait.texture as RenderTexture;

            if (rt) { rt.Release(); }
        }
    }
}
