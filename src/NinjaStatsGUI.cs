/*
 * Fills the ninja stats panel with a rendered full-body ninja image, the level, stars, crystal
 * shards and skill points, plus an animated level progress bar. Start renders the image, reads the
 * profile and may launch the LevelUp sequence. OnEnable refills the bar and skill points each time
 * the panel is shown. SetLevelProgressBar, called from OnEnable and LevelUp, stops the fill
 * coroutines it has started before starting a new one. LevelUp chains an animation, effects, a
 * screen flash and a coin pop, then waits for its particles to die.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class NinjaStatsGUI : MonoBehaviour {
	public RawImage ninjaImage;	

	public Text levelText;

	public Button levelUpButton;

	public Image levelProgressBar;

	/// <summary>
	/// Seconds a fill from empty to full takes. FillProgressBar advances by its reciprocal per
	/// second, so 0.3 fills the whole bar in 0.3 s.
	/// </summary>
	public float progressBarFillSpeed = 0.3f;

	public GameObject levelUpFX;
	public Image levelUpSkillCoin;

	public ScreenFlash screenFlash;

	public Text starsText;
	public Text shardsText;
	public Text skillPointsText;

	/// <summary>
	/// Indexed in LevelUp by the minifig's elementalPower value minus one.
	/// </summary>
	public GameObject[] elementalPowerEffects;

	private int totalStars = 0;

	private NinjaScreenController ninjaScreenController;
	
	/// <summary>
	/// Holds every fill coroutine started by SetLevelProgressBar, so a new fill can stop the
	/// earlier ones first.
	/// </summary>
	private List<Coroutine> activeCoroutines = new List<Coroutine>();

	private void Start() {
		// Create image for ninja with user settings
		RenderTexture renderTexture = CharacterFullbodyRenderer.Generate(0, (int)ninjaImage.rectTransform.sizeDelta.x, (int)ninjaImage.rectTransform.sizeDelta.y);
		ninjaImage.texture = renderTexture;

		PlayerProfile playerProfile = GameController.Instance.PlayerProfile;
		levelText.text = playerProfile.Level.ToString();
		
		ninjaScreenController = FindObjectOfType<NinjaScreenController>();
		// The level-up sequence only runs when the screen opens on the Overview page. Its
		// coroutine is not tracked, so progress-bar refills leave it running.
		if(NinjaScreenController.OpeningPagePreReset == NinjaScreenController.Page.Overview){
			StartCoroutine(LevelUp());
		}

		// Each unlocked level adds one star per true flag, from 0 to 3. Levels with (true, false,
		// true) and (true, true, true) give 5.
		totalStars = 0;
		foreach(LevelUnlockData levelUnlockData in playerProfile.LevelUnlocked.Values){
			int levelStars = 0;
			levelStars += levelUnlockData.starCompletion ? 1 : 0;
			levelStars += levelUnlockData.starNinjas ? 1 : 0;
			levelStars += levelUnlockData.starObjects ? 1 : 0;
			totalStars += levelStars;
		}
		
		starsText.text = totalStars.ToString();
		shardsText.text = GameController.Instance.MissionStats.NumCrystalsCollected.ToString();
		skillPointsText.text = playerProfile.AvailableSkillPoints.ToString();

		// Copies the material so this bar gets its own instance rather than sharing the asset.
		levelProgressBar.material = new Material(levelProgressBar.material);
	}

	private void OnEnable() {
		Debug.Log("enable");
		SetLevelProgressBar();
		
		SetAvailableSkillPoints();
	}

	public void OnDestroy() {
		// The image holds the RenderTexture made in Start, and releasing it frees its GPU memory.
		RenderTexture oldRenderTexture = ninjaImage.texture as RenderTexture;
		if (oldRenderTexture)	oldRenderTexture.Release();
	}


	private void SetAvailableSkillPoints() {
		PlayerProfile playerProfile = GameController.Instance.PlayerProfile;
		skillPointsText.text = playerProfile.AvailableSkillPoints.ToString();
	}

	private void SetLevelProgressBar() {
		// change levelbar
		PlayerProfile playerProfile = GameController.Instance.PlayerProfile;
		int studs = playerProfile.Studs;

		int currentLevelXp = PlayerProfile.xpForLevel(playerProfile.Level);
		int nextLevelXp = PlayerProfile.xpForLevel(playerProfile.Level + 1);

		// Gives the fraction of the way from this level's XP threshold to the next. Thresholds of
		// 100 and 200 with 150 studs give 0.5, and any value over 1 is capped.
		int xpInLevel = studs - currentLevelXp;
		float value = (float)xpInLevel / (nextLevelXp - currentLevelXp);

		if (value > 1.0f) value = 1.0f;

		foreach (Coroutine co in activeCoroutines) {
			StopCoroutine(co);
		}

		activeCoroutines.Add(StartCoroutine(FillProgressBar(value)));
	}

	private IEnumerator FillProgressBar(float value) {
		// Every call restarts the fill from zero after a 0.3 s delay.
		yield return new WaitForSeconds(0.3f);

		float progression = 0.0f;
		var speed = 1 / progressBarFillSpeed;

		while (progression < value) {
			progression += speed * Time.deltaTime;
			levelProgressBar.fillAmount = progression;
			yield return null;
		}
	}

	IEnumerator LevelUp()
	{
		FindObjectOfType<ScreenFlash>();
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		Animator anim = ninjaScreenController.menuCharacter.GetComponent<Animator>();
		anim.SetTrigger(TeahouseTriggers.power);
		// The power effect attaches to the menu character's left hand and keeps its local
		// transform values.
		GameObject fxGO = (GameObject)Instantiate(elementalPowerEffects[(int)GameController.Instance.PlayerProfile.GetMinifigDefinition().elementalPower - 1]);
		fxGO.transform.SetParent(ninjaScreenController.menuCharacter.leftHandTransform, false);
		
		AudioPlayer.PlaySound("music/level/up");
		yield return new WaitForSeconds(0.5f);
		
		if(screenFlash != null){
			screenFlash.FlashAlpha(1, 2.5f, Color.white);
		}

        GameObject levelupFXGO = Instantiate(levelUpFX, ninjaScreenController.menuCharacter.transform.position, ninjaScreenController.menuCharacter.transform.rotation) as GameObject;
        ParticleSystem[] levelupFXParticles = levelupFXGO.GetComponentsInChildren<ParticleSystem>();
		
		// The level text, bar and skill points are refreshed while the level-up FX plays.
		ninjaScreenController.RefreshLevel();
		SetLevelProgressBar();
		levelText.text = profile.Level.ToString();
		skillPointsText.text = profile.AvailableSkillPoints.ToString();
		// Waits while animator layer 0 is in the levelUp state before showing the coin.
		while (anim.GetCurrentAnimatorStateInfo(0).shortNameHash == TeahouseTriggers.levelUp) {
			yield return null;
		}
		
		levelUpSkillCoin.gameObject.SetActive(true);
		levelUpSkillCoin.enabled = true;
		AudioPlayer.PlaySound("ui/panel/impact");
		yield return new WaitForSeconds(0.5f);
		levelUpSkillCoin.gameObject.SetActive(false);
		levelUpSkillCoin.enabled = false;
		// Destroys only the Image component; its GameObject stays inactive.
		Destroy(levelUpSkillCoin);
		
		// Checks once a frame until no particle system in the level-up FX is alive. With no
		// systems found, the loop ends after one frame.
		bool particlesAlive = true;
		
		while(particlesAlive){
			particlesAlive = false;
			
			for(int i = 0; i < levelupFXParticles.Length; i++){
				particlesAlive |= levelupFXParticles[i].IsAlive();
				
			}
			
			yield return null;
		}
		
		Destroy(levelupFXGO);
		
		yield return null;
	}
}
