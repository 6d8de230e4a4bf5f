/*
 * Builds the crew roster screen. Awake renders one preview texture per ninja at its profile level,
 * fills each button container with its name key, shard progress, level and portrait state, then
 * routes every container's click through RefreshContainers. A click refreshes all containers,
 * rebuilds the ninja screen's characters and saves the profile. The textures live in a static
 * dictionary keyed by ninja ID until OnDestroy releases them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CruStatsGUI : MonoBehaviour {

	/// <summary>
	/// Awake replaces it with a fresh map from ninja ID to preview texture; OnDestroy releases each
	/// texture and sets the field to null.
	/// </summary>
	public static Dictionary<int, RenderTexture> characterTextureDict = new Dictionary<int, RenderTexture>();
	
	public GameObject[] CruContainers;
	public GameObject[] CruButtonContainers;
	/// <summary>
	/// Indexed by the definition's elementalPower cast to int, so its order must follow that enum.
	/// </summary>
	public Sprite[] shardPowerSprites;
	private bool wasVisible;

	// Use this for initialization
	void Awake () {
        PlayerProfile profile = GameController.Instance.PlayerProfile;

		int[] ninjaIDs = {
			Team.GetID(MinifigType.Zane, profile.ZaneLevel),
			Team.GetID(MinifigType.Cole, profile.ColeLevel),
			Team.GetID(MinifigType.Jay, profile.JayLevel),
			Team.GetID(MinifigType.Kai, profile.KaiLevel),
			Team.GetID(MinifigType.Nya, profile.NyaLevel),
			Team.GetID(MinifigType.Lloyd, profile.LloydLevel),
		};

		CanvasScaler canvasScaler = GetComponentInParent<CanvasScaler>();

		// Calculum the render sizes...
		NinjaPortrait np = CruButtonContainers[0].GetComponent<NinjaPortrait>();
		// Scales the portrait's reference-layout width to the real screen: a 200-wide portrait, a
		// 1920 reference width and a 1280-pixel screen give npMultiplier about 0.104 and wX about
		// 133.3; npRatio keeps the portrait's aspect for wY.
		float npMultiplier = np.portrait.rectTransform.sizeDelta.x / canvasScaler.referenceResolution.x; 
		float npRatio = np.portrait.rectTransform.sizeDelta.y / np.portrait.rectTransform.sizeDelta.x; 
		float wX = Screen.width * npMultiplier;
		float wY = Screen.width * npMultiplier * npRatio; 

		// The int cast binds before the doubling, so wX 133.3 and wY 166.7 give a 266 by 332
		// texture, twice the on-screen size.
		RenderTexture[] rts = CharacterPreviewRenderer.Generate(ninjaIDs, (int)wX*2, (int)wY*2, false);
		characterTextureDict = new Dictionary<int, RenderTexture>();
		for( int i = 0; i < ninjaIDs.Length; i ++ )
			characterTextureDict[ninjaIDs[i]] = rts[i];

		// Stops at the shorter array; any extra containers keep their existing ninjaID and labels.
		for (int i = 0; i < CruButtonContainers.Length && i < ninjaIDs.Length; i++) {
			CruButtonContainerGUI cbc = CruButtonContainers[i].GetComponent<CruButtonContainerGUI>();
			cbc.ninjaID = ninjaIDs[i];
			cbc.OnButtonClick = OnButtonClick;
			bool isNinjaInTeam = profile.IsNinjaInTeam(ninjaIDs[i]);
			bool isUnlocked = profile.UnlockedNinjaSKUs.Contains(ninjaIDs[i]);

			Melbevia.Localization.Localize aux = cbc.label.gameObject.GetComponent<Melbevia.Localization.Localize>();
			aux.key = CharacterBuilder.minifigDefinitions[ninjaIDs[i]].TypeLocalizationKey;

			// Cru is unlocked
			if (isUnlocked) {
				MinifigDefinition definition = CharacterBuilder.minifigDefinitions [ninjaIDs[i]];
				cbc.shardImage.sprite = shardPowerSprites[(int)definition.elementalPower];
				MinifigType type = Team.GetTypeForID (ninjaIDs[i]);

                // continue skips the labels, the active-state toggles and the portrait setup for
                // this container.
                if(type == MinifigType.NUM)
                {
                    continue;
                }
				int totalShardsForNextLevel = Team.ShardsForLevel(profile.GetNinjaLevel(type) + 1);

				// A -1 for the next level shows the localized max label; otherwise the label reads
				// tokens over shards needed, such as " 5/10".
				if (totalShardsForNextLevel == -1) {
					cbc.shardLabel.text = " " + Melbevia.Localization.Localization.Instance.Get ("LABEL_MAX");
				} else {
					cbc.shardLabel.text = " " + profile.GetNinjaTokens (Team.GetTypeForID (ninjaIDs[i])).ToString () + "/" + totalShardsForNextLevel.ToString ();
				}

				cbc.levelLabel.text = profile.GetNinjaLevel (Team.GetTypeForID (ninjaIDs[i])).ToString ();
			}

			
			// Activate/deactivate components. Required because of the canvas layout system bug
			cbc.missingLabel.gameObject.SetActive(!isUnlocked);
			cbc.shardImage.gameObject.SetActive (isUnlocked);
			cbc.shardLabel.gameObject.SetActive (isUnlocked);
			cbc.levelImage.gameObject.SetActive (isUnlocked);
			cbc.levelLabel.gameObject.SetActive (isUnlocked);


			NinjaPortrait portrait = cbc.GetComponentInChildren<NinjaPortrait>();
			// In team maps to Enabled, otherwise unlocked to Selected, and locked to Disabled.
			portrait.Configure(ninjaIDs[i], rts[i], isNinjaInTeam ? NinjaPortraitState.Enabled : (isUnlocked ? NinjaPortraitState.Selected : NinjaPortraitState.Disabled));
		}

		// The direct handler assignment above is replaced by the remove-then-add in
		// RefreshContainers, leaving one subscription per container.
		RefreshContainers();
	}

	public void RefreshContainers()
	{
		// Removes the handler before adding it, so each container keeps a single subscription
		// however often this is called.
		for (int i = 0; i < CruContainers.Length; i++) {
			CruContainerGUI cc = CruContainers[i].GetComponent<CruContainerGUI>();
			cc.OnButtonClick -= OnButtonClick;
			cc.OnButtonClick += OnButtonClick;
			cc.Refresh();
		}

		for (int i = 0; i < CruButtonContainers.Length; i++) {
			CruButtonContainerGUI cbc = CruButtonContainers[i].GetComponent<CruButtonContainerGUI>();
			cbc.OnButtonClick -= OnButtonClick;
			cbc.OnButtonClick += OnButtonClick;
			cbc.Refresh();
		}
	}

	void Start()
	{
		for (int i = 0; i < CruButtonContainers.Length; i++) {
			CruButtonContainerGUI cbc = CruButtonContainers[i].GetComponent<CruButtonContainerGUI>();
			Melbevia.Localization.Localize aux = cbc.label.gameObject.GetComponent<Melbevia.Localization.Localize>();
			// Awake only sets the key field; Start passes the same key through UpdateKey for each
			// button container.
			aux.UpdateKey(CharacterBuilder.minifigDefinitions[cbc.ninjaID].TypeLocalizationKey);
		}
	}

	/// <summary>
	/// Both overloads run the same sequence: click sound, refresh of every container, rebuild of
	/// the characters on the first NinjaScreenController found in the scene, then a profile save.
	/// </summary>
	public void OnButtonClick(int ninjaID)
	{
		AudioPlayer.PlaySound("ui/button/click");
		
		foreach (GameObject go in CruContainers) {
			CruContainerGUI cc = go.GetComponent<CruContainerGUI>();
			cc.Refresh();	
		}

		foreach (GameObject go in CruButtonContainers) {
			CruButtonContainerGUI cbc = go.GetComponent<CruButtonContainerGUI>();
			cbc.Refresh();
		}

        NinjaScreenController ns = GameObject.FindObjectOfType<NinjaScreenController>();
        ns.BuildCharacters();
        GameController.Instance.PlayerProfile.Save();
    }
	
	public void OnButtonClick()
	{
		AudioPlayer.PlaySound("ui/button/click");
		
		foreach (GameObject go in CruContainers) {
			CruContainerGUI cc = go.GetComponent<CruContainerGUI>();
			cc.Refresh();	
		}
		
		foreach (GameObject go in CruButtonContainers) {
			CruButtonContainerGUI cbc = go.GetComponent<CruButtonContainerGUI>();
			cbc.Refresh();
		}

		NinjaScreenController ns = GameObject.FindObjectOfType<NinjaScreenController>();
		ns.BuildCharacters();
		GameController.Instance.PlayerProfile.Save();
	}

	public void OnDestroy()
	{
		// Nulling the static field afterwards leaves no dictionary until the next Awake creates
		// one.
		foreach (RenderTexture rt in characterTextureDict.Values)
			rt.Release();
		characterTextureDict = null;
	}

	// Update is called once per frame
	void Update () {
	}
}
