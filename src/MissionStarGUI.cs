/*
 * Plays the end-of-mission star rewards for stars not already recorded in this level's unlock
 * data. Completion plays when unrecorded, objects only if enough chests and crystals were
 * collected, and ninjas only if no ninja died. Each star shows its headline and image, flashes the
 * screen, and flies a burst of stud sprites from the star into the StudsCounter. CollectStuds runs
 * the stars in order, waiting on isCollecting, which DoCollectStuds sets and OnStudReachTarget
 * clears once every stud has landed. After the last star the instructions appear and
 * OnDoneTransferToCounter fires.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MissionStarGUI : MonoBehaviour {
	public delegate void OnDoneTransferToCounterDelegate();
    public Image imageStar;
	public GameObject studPrefab;
	public Text textHeadline;
	public Text textHeadline2;
	public Text textHeadline3;
	public Text textInstructions;
	public ScreenFlash screenFlash;
	public Image imageCompletion;
	public Image imageObjects;
	public Image imageNinjas;
	public Image imageStarOverlay;
	public GameObject starOverlayParent;

    /// <summary>
    /// Studs landed for the current star; reset to 0 before each star and compared against
    /// numCompletionStuds.
    /// </summary>
    private int numStudsReachedCounter;
    private StudsCounter studsCounter;
    public OnDoneTransferToCounterDelegate OnDoneTransferToCounter;
	private bool isCollecting;
	/// <summary>
	/// Set by a click in Update and cleared before each star, so a click only speeds up the star in
	/// progress.
	/// </summary>
	private bool skipStep;
    public float studPitchIncrease;

    /// <summary>
    /// Random offsets in UI units: studs start within ±80 of the star and land within ±20 of the
    /// counter.
    /// </summary>
    private float initPosVariance = 80;
    private float endPosVariance = 20;
    /// <summary>
    /// Studs per star; also the divisor for the rising pickup pitch.
    /// </summary>
    private int numCompletionStuds = 50;
    private float studDelay = 0.05f;

	private void Awake () {
        imageStar.enabled = false;
		textHeadline.gameObject.SetActive(false);
		imageStarOverlay.gameObject.SetActive(false);
        textInstructions.enabled = false;
        studsCounter = FindObjectOfType<StudsCounter>();
		screenFlash = FindObjectOfType<ScreenFlash>();
        StartCoroutine(CollectStuds());
    }

	private void Update() {
		if (Input.GetMouseButtonDown(0)) {
			skipStep = true;
		}
	}
    
    IEnumerator CollectStuds()
    {
		int numTotalObjects = GameController.Instance.MissionStats.NumCrystalsToCollect + GameController.Instance.MissionStats.NumChestsToCollect;
		// Combined check: collected chests plus crystals must reach the combined target, e.g. 3
		// crystals and 2 chests to collect need at least 5 collected in any mix.
		bool wonObjects = numTotalObjects <= (GameController.Instance.MissionStats.NumChestsCollected + GameController.Instance.MissionStats.NumCrystalsCollected);
		bool wonNinjas = (GameController.Instance.MissionStats.deadNinjaIDs.Count == 0);

		LevelUnlockData ud = null;
		// Unlock data is keyed by the level seed; a level with no entry is checked against a new
		// LevelUnlockData instance instead.
		if (GameController.Instance.PlayerProfile.LevelUnlocked.ContainsKey(GameController.Instance.CurrentLevel.Seed)) {
			ud = GameController.Instance.PlayerProfile.LevelUnlocked[GameController.Instance.CurrentLevel.Seed];
		}
		
		if (ud == null) ud = new LevelUnlockData();
		
		if (!ud.starCompletion) {
            numCompletionStuds = 50;
			numStudsReachedCounter = 0;
			skipStep = false;
			StartCoroutine(DoCollectStuds(MissionRewardType.Completion));
			// Polls each frame so the stars play strictly one after another.
			while (isCollecting) {
				yield return 0;
			}
		}

		if (!ud.starObjects && wonObjects) {
            numCompletionStuds = 50;
			numStudsReachedCounter = 0;
			skipStep = false;
			StartCoroutine(DoCollectStuds(MissionRewardType.Objects));
			while (isCollecting) {
				yield return 0;
			}
		}

		if (!ud.starNinjas && wonNinjas) {
            numCompletionStuds = 50;
			numStudsReachedCounter = 0;
			skipStep = false;
			StartCoroutine(DoCollectStuds(MissionRewardType.Ninjas));
			while (isCollecting) {
				yield return 0;
			}			
		}

        yield return 0;
        textInstructions.enabled = true;
		if (OnDoneTransferToCounter != null) OnDoneTransferToCounter();
    }

    public Vector3 GetCenterPosition()
    {
        return imageStar.transform.position;
    }

	/// <summary>
	/// Sets isCollecting and activates the headline and image for the reward type. It waits 0.5 s
	/// while the overlay's RotateAndScale animation plays, then flashes and sounds. Finally it
	/// spawns numCompletionStuds studs 0.05 s apart.
	/// </summary>
	IEnumerator DoCollectStuds(MissionRewardType rewardType) {
		isCollecting = true;
        imageStar.enabled = true;
		if (rewardType == MissionRewardType.Completion) {
			textHeadline.gameObject.SetActive(true);
			textHeadline2.gameObject.SetActive(false);
			textHeadline3.gameObject.SetActive(false);
			imageCompletion.gameObject.SetActive(true);
			imageObjects.gameObject.SetActive(false);
			imageNinjas.gameObject.SetActive(false);
		} else if (rewardType == MissionRewardType.Objects) {
			textHeadline.gameObject.SetActive(false);
			textHeadline2.gameObject.SetActive(true);
			textHeadline3.gameObject.SetActive(false);
			imageCompletion.gameObject.SetActive(false);
			imageObjects.gameObject.SetActive(true);
			imageNinjas.gameObject.SetActive(false);
		} else if (rewardType == MissionRewardType.Ninjas) {
			textHeadline.gameObject.SetActive(false);
			textHeadline2.gameObject.SetActive(false);
			textHeadline3.gameObject.SetActive(true);
			imageCompletion.gameObject.SetActive(false);
			imageObjects.gameObject.SetActive(false);
			imageNinjas.gameObject.SetActive(true);
		}

        float entranceDuration = 0.5f;

        float startTime = Time.time;

        Vector3 targetPos = this.gameObject.transform.position;
        Vector3 fromPos = targetPos + new Vector3(0, 500, 0);
		imageStarOverlay.gameObject.SetActive(true);
		starOverlayParent.GetComponent<Animator>().SetTrigger("RotateAndScale");
        while (Time.time - startTime < entranceDuration)
        {
            yield return 0;
        }
		screenFlash.FlashAlpha(1.0f, 2.5f, Color.yellow);
        Fabric.EventManager.Instance.PostEvent("ui/button/sword/shing");
        this.gameObject.transform.position = targetPos;

        if (studsCounter != null)
        {
            for (int i = 0; i < numCompletionStuds; i++)
            {
                GameObject studGO = Instantiate(studPrefab) as GameObject;	
                StudsForGUI stud = studGO.GetComponent<StudsForGUI>();
                Vector3 from = GetCenterPosition() + new Vector3(UnityEngine.Random.Range(-initPosVariance, initPosVariance), UnityEngine.Random.Range(-initPosVariance, initPosVariance), 0);
                Vector3 to = studsCounter.GetCenterPosition() + new Vector3(UnityEngine.Random.Range(-endPosVariance, endPosVariance), UnityEngine.Random.Range(-endPosVariance, endPosVariance), 0);
                float duration = UnityEngine.Random.Range(0.08f, 0.28f);
                stud.Fly(@from, to, duration);
                // Each stud reports landing through OnStudReachTarget, which advances the count
                // that ends the star.
                stud.OnReachTarget += OnStudReachTarget;

				// Once skipStep is set, the remaining studs of this star all spawn in the same
				// frame.
				if (!skipStep)
				{
                    yield return new WaitForSeconds(studDelay);
				}
            }

			

            
        }
        else
        {
            Debug.LogError("StudsCounter is null - cannot transfer completion-studs to counter");
        }
        yield return 0;
    }

    /// <summary>
    /// Each landed stud adds one to the counter and raises the pickup pitch linearly: with 50 studs
    /// the 25th plays at pitch 1.5 and the 50th at 2.0. When the last one lands, isCollecting is
    /// cleared and CollectStuds moves on to the next star.
    /// </summary>
    public void OnStudReachTarget()
    {
        studsCounter.Pickup();
		++ numStudsReachedCounter;
		studPitchIncrease = (float)numStudsReachedCounter / (float)numCompletionStuds;
        Fabric.EventManager.Instance.PostEvent("props/stud/pickup", Fabric.EventAction.SetPitch, 1.0f + studPitchIncrease);
        AudioPlayer.PlaySound("props/stud/pickup");

		if (numStudsReachedCounter >= numCompletionStuds) {
			isCollecting = false;
		}
    }
}
