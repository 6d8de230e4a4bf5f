/*
 * Drives the in-mission team bar, where portraits[0] shows the selected ninja and portraits[1..5]
 * show team slots, with slot i+1 standing for team index i. Awake renders one portrait texture per
 * team member, keyed by ninja id in characterTextureDict, wires the slot buttons to SwapNinja and
 * dims empty or missing slots. SwapNinja checks the character's state and hands off to the
 * DoSwapNinja coroutine, which updates portraits, spawns a power-coloured effect, rebuilds the
 * player character and restores its stored health. isSwapping blocks overlapping swaps, and
 * OnPlayerDead, HideSlotWithNinjaID and HighlightPowers change slot states in response to outside
 * events.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class NinjaTeamGUI : MonoBehaviour {
	public NinjaPortrait[] portraits;
	public NinjaPortrait activeNinjaPortrait;
	public RawImage imageActiveNinja;

	/// <summary>
	/// Buttons of the filled team slots; DoCruBlink pulses only these.
	/// </summary>
	private List<Button> buttons;

	/// <summary>
	/// A copy of the slot portrait material at 30% alpha, used to dim empty, missing or hidden
	/// slots.
	/// </summary>
	private Material hiddenMaterial;

	/// <summary>
	/// Holds one portrait texture per ninja id, filled in Awake. DoSwapNinja and OnPlayerDead look
	/// ids up here, so an id not registered in Awake throws.
	/// </summary>
	public Dictionary<int, RenderTexture> characterTextureDict = new Dictionary<int, RenderTexture>();

	private float swapTime = 0.5f;

	private GameObject fxGO;

	/// <summary>
	/// True from the start to the end of DoSwapNinja; SwapNinja refuses a new swap while it is set.
	/// </summary>
	private bool isSwapping = false;

  void Awake () {
		GamePlayer.Instance.Player.Character.onPlayerDead += this.OnPlayerDead;

		hiddenMaterial = new Material(portraits[1].portrait.material);
		hiddenMaterial.color = new Color(1,1,1,0.3f);

		buttons = new List<Button>();

		CanvasScaler canvasScaler = GetComponentInParent<CanvasScaler>();

		// The texture size in pixels is twice the portrait's share of the reference width times
		// the screen width. A 100x150 portrait on a 1000-wide reference and a 1920-pixel screen
		// gives 384 by 576.
		float portraitWidthRelativeToScreenWidth = portraits[1].portrait.rectTransform.sizeDelta.x / canvasScaler.referenceResolution.x;
		float portraitHeightRelativeToPortraitWidth = portraits[1].portrait.rectTransform.sizeDelta.y / portraits[1].portrait.rectTransform.sizeDelta.x;

		float portraitWidthInPixels = 2 * Screen.width * portraitWidthRelativeToScreenWidth;
		float portraitHeightInPixels = 2 * Screen.width * portraitWidthRelativeToScreenWidth * portraitHeightRelativeToPortraitWidth;

		RenderTexture[] textureArray = CharacterPreviewRenderer.Generate(GameController.Instance.PlayerProfile.NinjaTeam, (int)portraitWidthInPixels, (int)portraitHeightInPixels);

		// The large portrait starts on team index 0 with that index's texture.
		portraits[0].Configure(GameController.Instance.PlayerProfile.GetNinjaInTeam(0), textureArray[0], NinjaPortraitState.Selected);
		for(int i = 0; i < GameController.Instance.PlayerProfile.NinjaTeam.Length && i < (portraits.Length - 1); i++){
			int ninjaID = GameController.Instance.PlayerProfile.GetNinjaInTeam(i);
			// A slot holding -1 is empty and gets no button, texture or dictionary entry. Team
			// index 0 starts Active and the rest start Ready.
			if (ninjaID > -1) {
				buttons.Add(portraits[i + 1].button);
				portraits[i + 1].Configure(ninjaID, textureArray[i], i == 0 ? NinjaPortraitState.Active : NinjaPortraitState.Ready);
				characterTextureDict[ninjaID] = textureArray[i];
			}
		}

		// Slot 1 always swaps to ninja id 0, the player character, without a team lookup.
		portraits[1].button.onClick.AddListener(() => {
			if (!GamePlayer.Instance.Player.Character.IsInSpinjitzu()) {
				AudioPlayer.PlaySound("ui/button/spinner");
				SwapNinja(0, portraits[1].button);
			}
		});

		portraits[2].button.onClick.AddListener(() => {
			if (!GamePlayer.Instance.Player.Character.IsInSpinjitzu()) {
				AudioPlayer.PlaySound("ui/button/spinner");
				int ninjaID = GameController.Instance.PlayerProfile.GetNinjaInTeam(1);
				// The other slots swap only for ids above 0, so empty slots (-1) are ignored.
				if (ninjaID > 0) SwapNinja(ninjaID, portraits[2].button);
			}
		});

		portraits[3].button.onClick.AddListener(() => {
			if (!GamePlayer.Instance.Player.Character.IsInSpinjitzu()) {
				AudioPlayer.PlaySound("ui/button/spinner");
				int ninjaID = GameController.Instance.PlayerProfile.GetNinjaInTeam(2);
				if (ninjaID > 0) SwapNinja(ninjaID, portraits[3].button);
			}
		});

		portraits[4].button.onClick.AddListener(() => {
			if (!GamePlayer.Instance.Player.Character.IsInSpinjitzu()) {
				AudioPlayer.PlaySound("ui/button/spinner");
				int ninjaID = GameController.Instance.PlayerProfile.GetNinjaInTeam(3);
				if (ninjaID > 0) SwapNinja(ninjaID, portraits[4].button);
			}
		});

		portraits[5].button.onClick.AddListener(() => {
			if (!GamePlayer.Instance.Player.Character.IsInSpinjitzu()) {
				AudioPlayer.PlaySound("ui/button/spinner");
				int ninjaID = GameController.Instance.PlayerProfile.GetNinjaInTeam(4);
				if (ninjaID > 0) SwapNinja(ninjaID, portraits[5].button);
			}
		});

		// If less desired characters exist than allocated slots in team
		// show not existing characters with the hidden material
		int buttonNo = 0;
		// buttonNo is the team index, so an empty index i dims slot i+1.
		foreach (int ninjaID in GameController.Instance.PlayerProfile.NinjaTeam) {
			if (ninjaID == -1 && buttonNo < portraits.Length - 1) {
				portraits[buttonNo + 1].button.GetComponentInChildren<RawImage>().material = hiddenMaterial;
			}
			buttonNo++;
		}

		// hide unavailable portraits
		for (int i = 0; i < portraits.Length; i++) {
			// A team of length n hides the health displays of slots n+1 to 5; for example, length
			// 3 hides slots 4 and 5.
			if (GameController.Instance.PlayerProfile.NinjaTeam.Length <= i) {
				if (i == 1)	portraits[2].health.gameObject.SetActive(false);
				if (i == 2)	portraits[3].health.gameObject.SetActive(false);
				if (i == 3)	portraits[4].health.gameObject.SetActive(false);
				if (i == 4)	portraits[5].health.gameObject.SetActive(false);
			}
		}

		// With one ninja or fewer, the parent object of slot 1 is hidden.
		if (GameController.Instance.PlayerProfile.NinjaTeam.Length <= 1) {
			portraits[1].transform.parent.gameObject.SetActive(false);
		}

		// The blink runs once per profile because the flag is cleared straight away.
		if (GameController.Instance.PlayerProfile.NinjaTeam.Length > 1 && GameController.Instance.PlayerProfile.FirstTimeCruShow) {
			StartCoroutine(DoCruBlink());
			GameController.Instance.PlayerProfile.FirstTimeCruShow = false;
		}
	}

	public void OnDestroy() {
		for(int i = 0; i < portraits.Length; i++){
			RenderTexture oldRenderTexture = portraits[i].portrait.texture as RenderTexture;
			if (oldRenderTexture)	oldRenderTexture.Release();
		}
	}

	private IEnumerator DoCruBlink(){
		float startTime = Time.time;
		float duration = 4.0f;
		float interval = 0.05f;

		// Over 4 s, t runs from 0 to 1 and the sine argument from 0 to 20, about three pulses,
		// scaling each button between 0.5 and 1. Scale is reset to 1 afterwards.
		while (Time.time - startTime <= duration) {
			float t = (Time.time - startTime) / duration;

			foreach (Button go in buttons) {
				float val = (1 + Mathf.Sin(t * (1 / interval))) / 2;
				go.transform.localScale = new Vector3(0.5f + (val/2),0.5f + (val/2),0.5f + (val/2));
			}
			yield return 0;
		}

		foreach (Button go in buttons) {
			go.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Refuses a swap, with a warning, when the target is the active ninja or a dead one, during
	/// combat, sneak attacks or climbing, or while a swap is running.
	/// </summary>
	public void SwapNinja(int ninjaID, Button button) {

		if(GamePlayer.Instance.Player.Character.NinjaID == ninjaID){
			Debug.LogWarning("Cannot swap ninja, as NinjaID '"+ninjaID+"' is already active");
			return;
		}

		if(GameController.Instance.MissionStats.deadNinjaIDs.Contains(ninjaID)){
			Debug.LogWarning("Cannot swap ninja, as NinjaID '"+ninjaID+"' is dead!");
			return;
		}

		if (GamePlayer.Instance.Player.Character.IsPreparingCombat() ||
			GamePlayer.Instance.Player.Character.IsInCombat() ||
			GamePlayer.Instance.Player.Character.IsPreparingSneakAttack() ||
			GamePlayer.Instance.Player.Character.IsSneakAttacking()||
			GamePlayer.Instance.Player.Character.IsClimbing()) {

			Debug.LogWarning("Cannot swap ninja, as Character is performing action preventing swap...design?");
			return;
		}

		if(isSwapping) {
			Debug.LogWarning("Cannot swap ninja, as swapping is already in progress");
			return;
		}

		StartCoroutine(DoSwapNinja(ninjaID, button));
	}



	/// <summary>
	/// isSwapping is set first so that clicks during the two waits below are refused, and it is
	/// cleared only at the end.
	/// </summary>
	private IEnumerator DoSwapNinja(int ninjaID, Button button) {
		// Swaps the character.

		isSwapping = true;

		//Update portrait pictures
		int lastNinjaID = GamePlayer.Instance.Player.Character.NinjaID;
		// Finds the team index of the outgoing ninja; the last match wins, and 0 is used if none
		// matches. That slot goes back to Active, or to Disabled if the ninja has died.
		int portraitToChange = 0;
		for(int i = 0; i < GameController.Instance.PlayerProfile.NinjaTeam.Length; i++){
			if(GameController.Instance.PlayerProfile.GetNinjaInTeam(i) == lastNinjaID){
				portraitToChange = i;
			}
		}
		if (!GameController.Instance.MissionStats.deadNinjaIDs.Contains(lastNinjaID)) {
			portraits[portraitToChange + 1].Configure(lastNinjaID, characterTextureDict[lastNinjaID], NinjaPortraitState.Active);
		}
		else {
			portraits[portraitToChange+1].Configure(lastNinjaID, characterTextureDict[lastNinjaID], NinjaPortraitState.Disabled);
		}

		portraitToChange = 0;
		for(int i = 0; i < GameController.Instance.PlayerProfile.NinjaTeam.Length; i++){
			if(GameController.Instance.PlayerProfile.GetNinjaInTeam(i) == ninjaID){
				portraitToChange = i;
			}
		}
		// The incoming ninja's slot and the large portrait both show Selected.
		portraits[portraitToChange + 1].Configure(ninjaID, characterTextureDict[ninjaID], NinjaPortraitState.Selected);
		// 0 Is always the selected Ninja
		portraits[0].Configure(ninjaID, characterTextureDict[ninjaID], NinjaPortraitState.Selected);

		GamePlayer.Instance.Player.Character.Animator.SetTrigger(TriggerHash.switchNinja);

		// Slot 1 swaps to id 0, the player, whose power is the profile's.
		ElementalPower toPower = ninjaID == 0 ? GameController.Instance.PlayerProfile.ElementalPower : CharacterBuilder.minifigDefinitions[ninjaID].elementalPower;


		// Removes the previous swap effect, so only one exists at a time.
		if (fxGO != null) Destroy(fxGO);
		// Instantiate effect corresponding to power
		switch (toPower){
		case ElementalPower.Earth:
			fxGO = (GameObject)
					Instantiate(Resources.Load("Prefabs/Characters/FX/CFX2_WWExplosion Brown"));
			break;
		case ElementalPower.Electricity:
			fxGO = (GameObject)
					Instantiate(Resources.Load("Prefabs/Characters/FX/CFX2_WWExplosion Blue"));
			break;
		case ElementalPower.Energy:
			fxGO = (GameObject)
					Instantiate(Resources.Load("Prefabs/Characters/FX/CFX2_WWExplosion Green"));
 			break;
		case ElementalPower.Fire:
			fxGO = (GameObject)
					Instantiate(Resources.Load("Prefabs/Characters/FX/CFX2_WWExplosion Red"));
			break;
		case ElementalPower.Ice:
			fxGO = (GameObject)
					Instantiate(Resources.Load("Prefabs/Characters/FX/CFX2_WWExplosion White"));
			break;
		case ElementalPower.Water:
			fxGO = (GameObject)
					Instantiate(Resources.Load("Prefabs/Characters/FX/CFX2_WWExplosion Dark Blue"));
			break;
		default:
			fxGO = (GameObject)
					Instantiate(Resources.Load("Prefabs/Characters/FX/SwapNinjaFX"));
			break;
		}

		fxGO.transform.position = GamePlayer.Instance.Player.Character.transform.position;
		SwapNinjaFX fx = fxGO.GetComponent<SwapNinjaFX>();

		// Update GUI Health

		if (GameController.Instance.currentState != null && GameController.Instance.currentState.GetType() == typeof(GameControllerStatePlaying)) {
			HealthBar healthBar = FindObjectOfType<HealthBar>();
			if(healthBar != null)
				healthBar.UpdateHealth(Mathf.RoundToInt(((GameControllerStatePlaying) GameController.Instance.currentState).GetNinjaHealthFactor(ninjaID) * GamePlayer.Instance.Player.Character.MaxHealth), true);
		}

		// Rebuilding starts 0.6 s in, after the switch animation and effect have begun.
		yield return new WaitForSeconds(0.6f);

		CharacterBuilder.ConfigureMinifig(GamePlayer.Instance.Player.Character, ninjaID, true);

		// The level is looked up by the type for this id and passed to Team.Configure. The state
		// cast below assumes the playing state.
		int ninjaLevel = GameController.Instance.PlayerProfile.GetNinjaLevel(Team.GetTypeForID(ninjaID));
		Team.Configure(GamePlayer.Instance.Player.Character, ninjaID,ninjaLevel);


		((GameControllerStatePlaying) GameController.Instance.currentState).CurrentNinjaID = ninjaID;

		// change spinjitzu visualisation
		NinjaActionGUI actionGUI = FindObjectOfType<NinjaActionGUI>();
		if(actionGUI){
			actionGUI.ApplySpinjitzuImage(GamePlayer.Instance.Player.Character.elementalPower);
		}else {
			Debug.LogWarning("Could not change Spinjitzu image to new elemental power...");
		}

		// Waits swapTime before resetting the animator and restoring health.
		yield return new WaitForSeconds(swapTime);

		GamePlayer.Instance.Player.Character.Animator.SetTrigger(TriggerHash.reset);

		// MaxHealth is read again after the reconfiguration above, then scaled by the ninja's
		// stored health factor.
		GamePlayer.Instance.Player.Character.Health = Mathf.RoundToInt(((GameControllerStatePlaying) GameController.Instance.currentState).GetNinjaHealthFactor(ninjaID) * GamePlayer.Instance.Player.Character.MaxHealth);

		isSwapping = false;
	}

	public void HideSlotWithNinjaID(int ninjaID) {
		// Id 0 maps to slot 1, and other ids are matched against team indices 1 to 4 in order. The
		// first match wins, and an unmatched id changes nothing.
		if (ninjaID == 0) {
			portraits[1].portrait.material = hiddenMaterial;
		}
		else if (ninjaID == GameController.Instance.PlayerProfile.GetNinjaInTeam(1)) {
			portraits[2].portrait.material = hiddenMaterial;
		}
		else if (ninjaID == GameController.Instance.PlayerProfile.GetNinjaInTeam(2)) {
			portraits[3].portrait.material = hiddenMaterial;
		}
		else if (ninjaID == GameController.Instance.PlayerProfile.GetNinjaInTeam(3)) {
			portraits[4].portrait.material = hiddenMaterial;
		}
		else if (ninjaID == GameController.Instance.PlayerProfile.GetNinjaInTeam(4)) {
			portraits[5].portrait.material = hiddenMaterial;
		}
	}

	public void OnPlayerDead() {
		// Marks the current ninja's slot Disabled and leaves the large portrait as it is.
		for(int i = 0; i < GameController.Instance.PlayerProfile.NinjaTeam.Length; i++){
			if(GameController.Instance.PlayerProfile.GetNinjaInTeam(i) == GamePlayer.Instance.Player.Character.NinjaID){
				portraits[i+1].Configure(GamePlayer.Instance.Player.Character.NinjaID, characterTextureDict[GamePlayer.Instance.Player.Character.NinjaID], NinjaPortraitState.Disabled);
			}
		}
	}

	public void HighlightPowers(ElementalPower power) {
		// highlight current ninja first
		if (GamePlayer.Instance.Player.Character.elementalPower != power && power != ElementalPower.None) {
			activeNinjaPortrait.BlinkPowerIcon();
			AudioPlayer.PlaySound("props/generic/fail");
		}

		// highlighting of all other ninjas
		for (int i= 0; i < GameController.Instance.PlayerProfile.NinjaTeam.Length && (i < portraits.Length - 1); i++) {
			int ninjaID = GameController.Instance.PlayerProfile.GetNinjaInTeam(i);

			// Each living team member other than the current one whose power matches blinks its
			// slot. Index 0 uses the profile's power, and the others use their minifig definition.
			if (!GameController.Instance.MissionStats.deadNinjaIDs.Contains(ninjaID)) {
				// by default ninja team array holds index of played character
				if (i == 0) {
					 ElementalPower firstNinjaPower = GameController.Instance.PlayerProfile.ElementalPower;
					  if (firstNinjaPower == power && GamePlayer.Instance.Player.Character.NinjaID != ninjaID) {
					 	 portraits[1].BlinkPowerIcon();
					  }

				}
				else {
					if (ninjaID > -1) { //Only if the slot is not empty
						ElementalPower specialNinjaPower = CharacterBuilder.minifigDefinitions[ninjaID].elementalPower;
						if (specialNinjaPower == power && GamePlayer.Instance.Player.Character.NinjaID != ninjaID) {
							portraits[i + 1].BlinkPowerIcon();
						}
					}
				}
			}

		}
	}
}
