/*
 * Moves the studs just collected from the StudsCounter into the player's XP bar, levelling up as
 * thresholds are crossed, and then saves the run's results. Awake reads the stud count and the
 * current level from the profile's stored Studs, and renders the character portrait into a
 * RenderTexture that OnDestroy releases. DoCollectStuds slides the panel in, then spawns studs in
 * batches that stop at each level threshold. Each landing stud goes to OnStudReachTarget, which
 * refills the bar, starts LevelUp when it is full and, after the last stud, calls SaveState and
 * OnDoneTransferToXP. The spawn loop waits on the levelingUp flag that DoLevelUp sets and clears,
 * so each level-up animation finishes before the next batch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MissionXPGUI : MonoBehaviour {
	public delegate void OnDoneTransferToXPDelegate();
    public GameObject studPrefab;
    public Image imageUpgradeBarFill;
    public Text textLevel;
    public Text textLevelUp;
    public Image imageFrame;
	public ScreenFlash screenFlash;
	public Text textInstructions;
	public RawImage characterImage;
	public Camera characterCamera;

    /// <summary>
    /// Studs landed so far; added to the profile's stored Studs for the bar fill, since Studs
    /// itself only grows in SaveState.
    /// </summary>
    private int numStudsReachedXPBar;
    private StudsCounter studsCounter;
    private float progression;
    /// <summary>
    /// Studs to transfer, copied from the counter in Awake; stays 0 when no counter exists.
    /// </summary>
    private int studsToRemove;
    private int currentLevel;
    public OnDoneTransferToXPDelegate OnDoneTransferToXP;
    public float studPitchIncrease;

    /// <summary>
    /// Studs start within ±20 of the counter and land within ±80 of the frame.
    /// </summary>
    private float initPosVariance = 20;
    private float endPosVariance = 80;
    private float studDelay = 0.025f;

	private bool levelingUp;

	private void Awake () {
		studsCounter = FindObjectOfType<StudsCounter>();
		screenFlash = FindObjectOfType<ScreenFlash>();
        textInstructions.enabled = false;
		// Unity objects convert to bool, so a missing or destroyed counter skips this block.
		if (studsCounter) {
			studsCounter.isEnabled = true;
			studsCounter.enabledFlag = true;
			studsToRemove = studsCounter.StudsCollected;
		}
        // The level is derived from total studs, which act as XP.
        currentLevel = PlayerProfile.LevelForXP(GameController.Instance.PlayerProfile.Studs);
        int newLevel = currentLevel + 1;
        textLevel.text = currentLevel.ToString();
        textLevelUp.enabled = false;

		// The portrait RenderTexture is sized to the RawImage rect and released in OnDestroy.
		RenderTexture tex = CharacterFullbodyRenderer.Generate(0, (int)characterImage.rectTransform.sizeDelta.x, (int)characterImage.rectTransform.sizeDelta.y);
		characterImage.texture = tex;

        CollectStuds();
	}

	public void OnDestroy() {
		RenderTexture rt = characterImage.texture as RenderTexture;
		if (rt) rt.Release();
	}

    /// <summary>
    /// Fills the bar with progress between the current and next thresholds. With thresholds 100 and
    /// 200, 130 stored studs and 20 landed, the fill is (150−100)/100 = 0.5. It can exceed 1 until
    /// DoLevelUp advances currentLevel.
    /// </summary>
    private void FillBar()
    {
        int xpThreshold = PlayerProfile.xpForLevel(currentLevel);
        int nextxpThreshold = PlayerProfile.xpForLevel(currentLevel + 1);
        int newStuds =  GameController.Instance.PlayerProfile.Studs + numStudsReachedXPBar - xpThreshold ;
		progression = newStuds / ((float)nextxpThreshold - (float)xpThreshold);
        imageUpgradeBarFill.fillAmount = progression;
    }

    public Vector3 GetCenterPosition()
    {
        return imageFrame.transform.position;
    }

    public void CollectStuds()
    {
        StartCoroutine(DoCollectStuds());
    }

    IEnumerator DoCollectStuds()
    {
        FillBar();
        yield return 0;
        float entranceDuration = 0.5f;

        float startTime = Time.time;

        Vector3 targetPos = this.gameObject.transform.position;
        Vector3 fromPos = targetPos + new Vector3(0, 500, 0);
        // The panel slides down from 500 units above over 0.5 s; its entry sound is stopped once
        // it arrives.
        while (Time.time - startTime < entranceDuration)
        {
            AudioPlayer.PlaySound("ui/panel/in");
            float t = (Time.time - startTime) / entranceDuration;
            this.gameObject.transform.position = Vector3.Lerp(fromPos, targetPos, t);
            yield return 0;
        }
        this.gameObject.transform.position = targetPos;
        AudioPlayer.StopSound("ui/panel/in");
        AudioPlayer.PlaySound("ui/panel/impact");

        // With nothing to transfer, saving and the completion callback run immediately.
        if (studsToRemove <= 0)
        {
			Debug.Log("StudsToRemove" + studsToRemove);
            SaveState();
            if (OnDoneTransferToXP != null) OnDoneTransferToXP();
        }
        else if (studsCounter != null)
        {
			int spawnedStuds = 0;
			// Each batch is capped at the studs left before the next threshold. With 80 stored
			// studs, a threshold of 100 and 50 to transfer, the first batch is 20, then the loop
			// waits out the level-up and spawns the next batch.
			while (spawnedStuds < studsToRemove) {
				//How many studs are we at now?
				int studsFrom = GameController.Instance.PlayerProfile.Studs + spawnedStuds;
				//How many studs are we going to?
				int studsTo = PlayerProfile.xpForLevel(currentLevel +1);
				int studsToNextLevel = studsTo - studsFrom;
				//How many studs are we spawning this loop?
				int studsToSpawn = Mathf.Min(studsToNextLevel, studsToRemove - spawnedStuds);
				for (int i = 0; i < studsToSpawn; i++) {
					GameObject studGO = Instantiate(studPrefab) as GameObject;	
					StudsForGUI stud = studGO.GetComponent<StudsForGUI>();
					Vector3 from = studsCounter.GetCenterPosition() + new Vector3(Random.Range(-initPosVariance, initPosVariance), Random.Range(-initPosVariance, initPosVariance), 0);
					Vector3 to = GetCenterPosition() + new Vector3(Random.Range(-endPosVariance, endPosVariance), Random.Range(-endPosVariance, endPosVariance), 0);
					float duration = Random.Range(0.06f, 0.18f);
					stud.Fly(from, to, duration);
					// The counter display drops by one as each stud leaves.
					studsCounter.Remove();
					stud.OnReachTarget += OnStudReachTarget;

					yield return new WaitForSeconds(studDelay);
				}
				spawnedStuds += studsToSpawn;

				// The batch reached the threshold, so the loop waits for the level-up that the
				// landing studs trigger to start and then to finish.
				if (studsToSpawn >= studsToNextLevel) {
					Debug.Log("waiting for level up to start");
					while (!levelingUp) yield return null;
					Debug.Log("waiting for level up to end");
					while (levelingUp) yield return null;
				}
				yield return null;
			}
            textInstructions.enabled = true;
        }
        else
        {
            Debug.LogError("StudsCounter is null - cannot transfer studs to xp");
        }
    }

    /// <summary>
    /// Raises the profile's Level and saves it at once, sets the ninja screen to open on stats,
    /// then runs the animation; currentLevel itself only advances in DoLevelUp.
    /// </summary>
    public void LevelUp()
    {
        int newLevel = currentLevel + 1;
        Debug.Log("DoLevelUp");
        AnalyticsEvents.LogLevelUp(newLevel);
        GameController.Instance.PlayerProfile.Level++;
        GameController.Instance.PlayerProfile.Save();
        NinjaScreenController.OpeningPage = NinjaScreenOpeningPage.NinjaStats;
        StartCoroutine(DoLevelUp());
    }

    IEnumerator DoLevelUp()
	{
		// Set first so OnStudReachTarget cannot start a second LevelUp while the bar stays full,
		// and so the spawn loop sees the level-up begin.
		levelingUp = true;
        float scaleDuration = 1.2f;
        float startTime = Time.time;
        currentLevel++;
        textLevel.text = currentLevel.ToString();
        AudioPlayer.PlaySound("music/level/up");
        textLevelUp.enabled = true;
		Debug.Log("start time: " + startTime + " duration " + scaleDuration);
		screenFlash.FlashAlpha(1.0f, 2.5f, Color.white);
		// Over 1.2 s the level number shrinks from scale 1.8 to 1, while the level-up text grows
		// from 0 to 1.
		while (Time.time - startTime < scaleDuration)
		{
			float t = (Time.time - startTime) / scaleDuration;
            float scaleValue = 1.8f;
			textLevel.transform.localScale = Vector3.Lerp(new Vector3(scaleValue, scaleValue, scaleValue), Vector3.one, t);
            textLevelUp.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, 1 - t);
            yield return 0;
        }

        textLevelUp.enabled = false;
        textLevelUp.transform.localScale = Vector3.one;
        textLevel.transform.localScale = Vector3.one;
		levelingUp = false;
    }

    public void OnStudReachTarget()
    {
        ++numStudsReachedXPBar;
        FillBar();
        // Pitch rises over the whole transfer: with 40 studs the 20th plays at 1.5.
        studPitchIncrease = (float)numStudsReachedXPBar / (float)studsToRemove;
        Fabric.EventManager.Instance.PostEvent("props/stud/pickup", Fabric.EventAction.SetPitch,1.0f + studPitchIncrease);
        AudioPlayer.PlaySound("props/stud/pickup");

        // Checked after FillBar, so the stud that fills the bar starts the level-up.
        if (progression >= 1 && !levelingUp)
        {
            LevelUp();
        }

        // Completion fires when the last stud lands, possibly while a level-up animation is still
        // running.
        if (numStudsReachedXPBar >= studsToRemove)
        {
            SaveState();
            if (OnDoneTransferToXP != null) OnDoneTransferToXP();
        }
    }

    /// <summary>
    /// Adds the transferred studs to the profile and counts the level played. It recomputes each
    /// unlocked ninja's level from its tokens and moves team slots to the IDs for those levels.
    /// Then it passes the earned stars for this level to UnlockAfterPlay.
    /// </summary>
    public void SaveState() {
        PlayerProfile playerProfile = GameController.Instance.PlayerProfile;
        
        // SUPER XP
        playerProfile.Studs += studsToRemove;
		playerProfile.TotalLevelsPlayed ++;

        // NINJA LEVELS
        if (playerProfile.UnlockedNinjaSKUs.Contains(Team.GetID(MinifigType.Kai))) playerProfile.KaiLevel = Team.LevelForShards(playerProfile.KaiTokens);
        if (playerProfile.UnlockedNinjaSKUs.Contains(Team.GetID(MinifigType.Jay))) playerProfile.JayLevel = Team.LevelForShards(playerProfile.JayTokens);
        if (playerProfile.UnlockedNinjaSKUs.Contains(Team.GetID(MinifigType.Cole))) playerProfile.ColeLevel = Team.LevelForShards(playerProfile.ColeTokens);
        if (playerProfile.UnlockedNinjaSKUs.Contains(Team.GetID(MinifigType.Zane))) playerProfile.ZaneLevel = Team.LevelForShards(playerProfile.ZaneTokens);
        if (playerProfile.UnlockedNinjaSKUs.Contains(Team.GetID(MinifigType.Nya))) playerProfile.NyaLevel = Team.LevelForShards(playerProfile.NyaTokens);
        if (playerProfile.UnlockedNinjaSKUs.Contains(Team.GetID(MinifigType.Lloyd))) playerProfile.LloydLevel = Team.LevelForShards(playerProfile.LloydTokens);

        // TEAM SLOT NINJAS
        for (int i = 1; i < playerProfile.NinjaTeamSlotCount; ++i) {
			// Skip the first slot, it is always kai
			int id = playerProfile.GetNinjaInTeam(i);
			// A negative ID marks an empty slot.
			if (id < 0) continue;

			MinifigType type = Team.GetTypeForID(id);
			if (type == MinifigType.Kai) continue;

            int ninjaLevel = playerProfile.GetNinjaLevel(type);
            int[] slotIDs = Team.GetIDsForType(type).ToArray();
            // The ninja's level indexes its type's ID list, so level 0 picks the first ID; any
            // newly used ID is added to the unlocked SKUs.
            int newID = slotIDs[ninjaLevel];
            playerProfile.SetNinjaInTeam(newID, i);
            if (!playerProfile.UnlockedNinjaSKUs.Contains(newID)) {
				playerProfile.UnlockedNinjaSKUs.Add(newID);
			}
        }

		// Each type is checked on its own here, unlike the combined total in MissionStarGUI: 0 of
		// 1 chest with 3 of 2 crystals fails this test.
		bool wonObjects = GameController.Instance.MissionStats.NumChestsToCollect - GameController.Instance.MissionStats.NumChestsCollected <= 0 
			&& GameController.Instance.MissionStats.NumCrystalsToCollect - GameController.Instance.MissionStats.NumCrystalsCollected <= 0;
		bool wonNinjas = GameController.Instance.MissionStats.deadNinjaIDs.Count <= 0;
		
		LevelUnlockData ud = new LevelUnlockData();
		ud.seed = GameController.Instance.CurrentLevel.Seed;
		ud.season = GameController.Instance.PlayerProfile.LastPlayedSeason;
		// The completion star is always recorded after play.
		ud.starCompletion = true;
		ud.starObjects = wonObjects;
		ud.starNinjas = wonNinjas;
		
		GameController.Instance.areaMapMetaLayer.UnlockAfterPlay(ud);		
    }
}

/// <summary>
/// Animator trigger hashes computed once in the static constructor, so callers can pass int IDs
/// instead of strings.
/// </summary>
public static class TeahouseTriggers {
	public static int idle;
	public static int levelUp;
	public static int power;
	public static int attack;
	public static int stillPose;
	public static int reset;

	static TeahouseTriggers() {
		idle = Animator.StringToHash("idle");
		levelUp = Animator.StringToHash("level up");
		power = Animator.StringToHash("power");
		attack = Animator.StringToHash("attack");
		stillPose = Animator.StringToHash("stillpose");
		reset = Animator.StringToHash("reset");
	}
}

/// <summary>
/// Animator parameter hashes computed once, in the same way as the triggers above.
/// </summary>
public static class TeahouseVariables {
	public static int weaponType;
	public static int stillPoses;

	static TeahouseVariables() {
		weaponType = Animator.StringToHash("weapon type");
		stillPoses = Animator.StringToHash("stillposes");
	}
}
