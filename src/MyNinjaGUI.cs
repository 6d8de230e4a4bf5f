/*
 * Drives the character creation screen: it reads the appearance catalogue from the "player" text
 * resource, turns each spinner button into a wrap-around index change, and rebuilds the menu
 * character from the selected values after every change. Awake must run first, because it fills
 * the lists, wires every listener and sets each index, either at random for a first character or
 * from the saved profile. The index fields are the shared state that the Selected properties read,
 * and BuildCharacter, the icon updaters and the accept handler all go through those properties.
 * Accepting copies the selection into the profile, saves it and loads the next scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class MyNinjaGUI : MonoBehaviour 
{
 	const int TORSO = 0;
 	const int PELVIS = 1;
 	const int LEGS = 2;
    /// <summary>
    /// The last two entries of the weapons array are left out of the player's choices, so the
    /// weapon spinners and the random pick both run over weapons.Length minus this count.
    /// </summary>
    const int nonPlayerWeaponCount = 2;
    
    /// <summary>
    /// The running trigger coroutine; SetTrigger stops it before starting a new one, so two pending
    /// waits for Idle never fire their triggers one after the other.
    /// </summary>
    private Coroutine animCoroutine;
    
    //Character Page GUI Variables
    public Button buttonFaceNext;
    public Button buttonFacePrevious;
    public Button buttonHairNext;
    public Button buttonHairPrevious;    
    public Button buttonHairColorNext;
    public Button buttonHelmetNext;
    public Button buttonHelmetPrevious;
    public Button buttonHelmetColorNext;
    public Button buttonSuitNext;
    public Button buttonSuitPrevious;
    public Button buttonColorNext;

    public Button buttonWeaponNext;
    public Button buttonWeaponPrevious;
    public Button buttonPowerNext;
    public Button buttonPowerPrevious;
    public Image imageElementIcon;
    public Image imageWeaponIcon;
    public Button buttonAccept;
    public Button buttonShowHelmet;
    public Button buttonHideHelmet;

    /// <summary>
    /// Fixed colors that BuildCharacter and the accept handler use for the head, hands and quiver;
    /// no button changes them.
    /// </summary>
    public Color32 headColor;
    public Color32 handColor;
    public Color32 quiverColor;

    //Appearance Values needed to create Character
    public Color32[] suitColors;
    /// <summary>
    /// Palettes the color buttons cycle through; suitColors serves both the suit and the helmet, so
    /// both of those indices wrap at its length.
    /// </summary>
    public Color32[] hairColors;
    
    //Dynamic Character
    public GameObject[] elementalPowerEffects;
    /// <summary>
    /// Controls that Awake hides when the profile has CharacterPowerLocked set.
    /// </summary>
    public GameObject[] lockedAttributeGroups;

    /// <summary>
    /// The power effect now attached to the menu character's left hand; oldPower holds the prefab
    /// it came from, so BuildCharacter replaces the effect only when the chosen prefab changes.
    /// </summary>
    public GameObject currentElementalPowerEffect;

    private GameObject oldPower;

	public MenuCharacter menuCharacter; // set in scene to avoid 'Find' call
	private Animator menuCharacterAnimator;

	/// <summary>
	/// Enum values without the lowest one, so index i stands for the enum value one above it; the
	/// profile load and ApplySpinjitzuImage rely on that offset of one.
	/// </summary>
	private WeaponType[] weapons;
	private ElementalPower[] powers;

    private List<string> helmetReplacesHead = new List<string>();
	/// <summary>
	/// Helmet model names whose catalogue row flags them as hiding hair; read both for the preview
	/// and when saving.
	/// </summary>
	private List<string> helmetHidesHair = new List<string>();

	/// <summary>
	/// One suit row of the catalogue: its three texture names and the player level needed to pick
	/// it.
	/// </summary>
	public class DecalDefinition
	{
		public int RequiredLevel;
        public string Torso;
        public string Pelvis;
        public string Legs;

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) {
        	    return false;
            }
        	
            DecalDefinition other = (DecalDefinition) obj;
            // RequiredLevel is part of equality.
            return RequiredLevel == other.RequiredLevel && Torso == other.Torso && Pelvis == other.Pelvis && Legs == other.Legs;
        }

        public override int GetHashCode() 
		{
            // Throws if any texture name is null.
            return RequiredLevel.GetHashCode() ^ Torso.GetHashCode() ^ Pelvis.GetHashCode() ^ Legs.GetHashCode();
        }
	}

	/// <summary>
	/// Catalogue lists filled once in Awake; the index fields at the end of the class point into
	/// these.
	/// </summary>
	private List<DecalDefinition> decals = new List<DecalDefinition>();
	private List<string> helmets = new List<string>();
	private List<string> faces = new List<string>();
	private List<string> hair = new List<string>();
		
	void Awake()
	{
		Debug.Log("MyNinjaGUI awake");
		// The first character is being made when the profile is at season 1 with chapter cursor 1;
		// this flag selects random starting looks and, on accept, the route back to the story.
		bool firstNinja = GameController.Instance.PlayerProfile.LastPlayedSeason == 1 && GameController.Instance.PlayerProfile.GetChapterCursor(1) == 1;

		TopBar topBar = FindObjectOfType<TopBar>();
		if(firstNinja && topBar != null){
			topBar.gameObject.SetActive(false);
		}		

		// Each catalogue line is comma separated: head decal, alternate head decal, hair,
		// alternate hair, helmet, a TRUE flag for helmets that hide hair, required level, then
		// legs, pelvis and torso textures. Empty cells are skipped per column, so the lists can
		// differ in length.
		var playerAppearanceFile = Resources.Load("player") as TextAsset;
		var playerAppearanceReader = new StringReader(playerAppearanceFile.text);
		using (playerAppearanceReader) {
			List<string> headDecals = new List<string>();
			List<string> altHeadDecals = new List<string>();
			List<string> hairTypes = new List<string>();
			List<string> altHairTypes = new List<string>();

			// Skip header line
			playerAppearanceReader.ReadLine();
			string nextLine = playerAppearanceReader.ReadLine();
			while (nextLine != null) {
				string[] splitLine = nextLine.Split(',');
				if (!string.IsNullOrEmpty(splitLine[0])) {
					headDecals.Add(splitLine[0]);
				}
				if (!string.IsNullOrEmpty(splitLine[1])) {
					altHeadDecals.Add(splitLine[1]);
				}
				if (!string.IsNullOrEmpty(splitLine[2])) {
					hairTypes.Add(splitLine[2]);
				}
				if (!string.IsNullOrEmpty(splitLine[3])) {
					altHairTypes.Add(splitLine[3]);
				}
				if (!string.IsNullOrEmpty(splitLine[4])) {
					helmets.Add(splitLine[4]);
				}
				if(!String.IsNullOrEmpty(splitLine[4]) && splitLine[5] == "TRUE") {
					helmetHidesHair.Add(splitLine[4]);
				}
				// Only rows with an integer level define a suit, and those rows need all ten
				// fields. maxSuitCount ends as the count after the last row the player's level
				// reaches: levels 1, 1, 4 at player level 2 give 2, so the spinners never reach
				// the level-4 suit.
				int requiredLevel;
				if (int.TryParse(splitLine[6], out requiredLevel))
				{
					decals.Add(new DecalDefinition {
						RequiredLevel = requiredLevel,
						Legs = splitLine[7],
						Pelvis = splitLine[8],
						Torso = splitLine[9]							
						});
					if (requiredLevel <= GameController.Instance.PlayerProfile.Level) {
						maxSuitCount = decals.Count;
					}
				}

				nextLine = playerAppearanceReader.ReadLine();
			}
			// Alternate faces and hair follow the primary ones in a single list, so one spinner
			// covers both sets.
			faces.AddRange(headDecals);
			faces.AddRange(altHeadDecals);
			hair.AddRange(hairTypes);
			hair.AddRange(altHairTypes);
		}
		
        // Enum.GetValues returns values ordered by their numbers, and the copies start at position
        // 1, dropping the lowest value from each array.
        Array values = Enum.GetValues(typeof(WeaponType));
        this.weapons = new WeaponType[values.Length - 1];
        Array.Copy(values, 1, this.weapons, 0, this.weapons.Length - 2);

        Array powerValues = Enum.GetValues(typeof(ElementalPower));
        this.powers = new ElementalPower[powerValues.Length - 1];
        Array.Copy(powerValues, 1, this.powers, 0, this.powers.Length);

		// Face and hair changes hide the helmet so the changed part is visible; helmet and helmet
		// color changes show it.
		buttonFacePrevious.onClick.AddListener(delegate { Decrement(ref this.faceIndex, this.faces.Count); showHelmet = false; BuildCharacter(); });
        buttonFaceNext.onClick.AddListener(delegate { Increment(ref this.faceIndex, this.faces.Count); showHelmet = false; BuildCharacter(); });

		buttonHairPrevious.onClick.AddListener(delegate { Decrement(ref this.hairIndex, this.hair.Count); showHelmet = false; BuildCharacter(); });
		buttonHairNext.onClick.AddListener(delegate { Increment(ref this.hairIndex, this.hair.Count); showHelmet = false; BuildCharacter(); });

		buttonHelmetPrevious.onClick.AddListener(delegate { Decrement(ref this.helmetIndex, this.helmets.Count); showHelmet = true; BuildCharacter(); });
		buttonHelmetNext.onClick.AddListener(delegate { Increment(ref this.helmetIndex, this.helmets.Count); showHelmet = true; BuildCharacter(); });

		// Color buttons also repaint themselves with the new color through UpdateButtonColors.
		buttonHelmetColorNext.onClick.AddListener(delegate { Increment(ref this.helmetColorIndex, this.suitColors.Length); showHelmet = true; BuildCharacter(); UpdateButtonColors(); });
        buttonColorNext.onClick.AddListener(delegate { Increment(ref this.colorIndex, this.suitColors.Length); BuildCharacter(); UpdateButtonColors(); });
        buttonHairColorNext.onClick.AddListener(delegate { Increment(ref this.hairColorIndex, this.hairColors.Length); showHelmet = false; BuildCharacter(); UpdateButtonColors(); });

        // Suits wrap at maxSuitCount, not decals.Count, so only the suits the player's level
        // unlocks can be chosen.
        buttonSuitPrevious.onClick.AddListener(delegate { Decrement(ref this.suitIndex, maxSuitCount); BuildCharacter(); });
        buttonSuitNext.onClick.AddListener(delegate { Increment(ref this.suitIndex, maxSuitCount); BuildCharacter(); });

        // Changing the weapon also swaps the icon, plays the level-up animation and removes the
        // hand effect.
        buttonWeaponPrevious.onClick.AddListener(delegate { Decrement(ref this.weaponIndex, this.weapons.Length - nonPlayerWeaponCount); BuildCharacter(); UpdateWeaponIcon(); SetTrigger(TeahouseTriggers.levelUp); if (currentElementalPowerEffect) { Destroy(currentElementalPowerEffect);} });
        buttonWeaponNext.onClick.AddListener(delegate { Increment(ref this.weaponIndex, this.weapons.Length - nonPlayerWeaponCount); BuildCharacter(); UpdateWeaponIcon(); SetTrigger(TeahouseTriggers.levelUp); if (currentElementalPowerEffect) { Destroy(currentElementalPowerEffect); } });

		// BuildCharacter swaps the hand effect for the new power before the power animation is
		// triggered.
		buttonPowerPrevious.onClick.AddListener(delegate { Decrement(ref powerIndex, this.powers.Length); BuildCharacter(); UpdateElementIcon(); SetTrigger(TeahouseTriggers.power);});
		buttonPowerNext.onClick.AddListener(delegate { Increment(ref powerIndex, this.powers.Length); BuildCharacter(); UpdateElementIcon(); SetTrigger(TeahouseTriggers.power); });

      	buttonShowHelmet.onClick.AddListener(delegate { showHelmet = true; BuildCharacter(); });
		buttonHideHelmet.onClick.AddListener(delegate { showHelmet = false; BuildCharacter(); });

		// save profile
		buttonAccept.onClick.AddListener(() => {
			// All four suit parts take the one suit color, and the profile is marked power-locked
			// so later visits hide the locked attribute groups.
			PlayerProfile acceptedProfile = GameController.Instance.PlayerProfile;
			acceptedProfile.FaceTexture = SelectedFaceTexture;
			acceptedProfile.HairModel = SelectedHairModel;
			acceptedProfile.HelmetModel = SelectedHelmetModel;
			acceptedProfile.HelmetHidesHair = helmetHidesHair.Contains(SelectedHelmetModel);
			acceptedProfile.TorsoTexture = SelectedTorsoTexture;
			acceptedProfile.PelvisTexture = SelectedPelvisTexture;
			acceptedProfile.LegsTexture = SelectedLegsTexture;
			acceptedProfile.HeadColor = headColor;
			acceptedProfile.HandColor = handColor;
			acceptedProfile.ArmColor = SelectedSuitColor;
			acceptedProfile.LegColor = SelectedSuitColor;
			acceptedProfile.TorsoColor = SelectedSuitColor;
			acceptedProfile.PelvisColor = SelectedSuitColor;
			acceptedProfile.HelmetColor = SelectedHelmetColor;
			acceptedProfile.QuiverColor = quiverColor;
			acceptedProfile.HairColor = SelectedHairColor;
			acceptedProfile.Weapon = SelectedWeapon;
			acceptedProfile.ElementalPower = SelectedPower;
			acceptedProfile.CharacterPowerLocked = true;			
			acceptedProfile.Save();
		
			AnalyticsEvents.LogCharacterCreation();
			// A first character moves the story on: the chapter cursor goes up by one (chapter 1
			// becomes 2), that chapter's objective starts, and the profile is saved again before
			// the story scene loads.
			if (firstNinja)
			{
				Debug.Log("FirstNinja, so go back to StoryViewer");

				int lastSeason = GameController.Instance.PlayerProfile.LastPlayedSeason;
				int lastChapter = GameController.Instance.PlayerProfile.GetChapterCursor(lastSeason);
				
				Debug.Log("Cursor pre next: Season: " + lastSeason + ", chapter: " + lastChapter);
				
				lastChapter += 1;

				GameController.Instance.PlayerProfile.SetChapterCursor(lastSeason, lastChapter);

				GameController.Instance.ObjectiveController.InitiateObjective(lastSeason,lastChapter, false);

				GameController.Instance.PlayerProfile.Save();
				
				Debug.Log("Cursor (saved) pre load scene: Season: " + lastSeason + ", chapter: " + lastChapter);
				
				SceneManager.LoadScene("StoryViewer");

			}
			else
			{
				SceneManager.LoadScene("NinjaScreen");
			}
		});

		// load profile
		PlayerProfile profile = GameController.Instance.PlayerProfile;
		Debug.Log("FirstNinja");
		// Random.Range with int bounds excludes the upper bound, so each pick lands inside its
		// list or array.
		if(firstNinja){
			this.hairIndex = UnityEngine.Random.Range(0, hair.Count);
			this.faceIndex = UnityEngine.Random.Range(0, faces.Count);
			// Like the spinners, this picks only from the suits the player's level allows.
			this.suitIndex = UnityEngine.Random.Range(0, maxSuitCount);
			this.helmetIndex = UnityEngine.Random.Range(0, helmets.Count);
			this.powerIndex = UnityEngine.Random.Range(0, powers.Length);
            this.weaponIndex = UnityEngine.Random.Range(0, weapons.Length - nonPlayerWeaponCount);
            this.helmetColorIndex = UnityEngine.Random.Range(0, suitColors.Length);
			this.colorIndex = UnityEngine.Random.Range(0, suitColors.Length);
		} else {
			// A returning player gets the saved choice back; any saved name or color no longer in
			// the catalogue falls back to the first entry.
			this.faceIndex = this.faces.IndexOf(profile.FaceTexture);
			if (this.faceIndex == -1) { // Ignore the texture from old color scheme and set a valid texture
				this.faceIndex = 0;
			}
			this.hairIndex = this.hair.IndexOf(profile.HairModel);
			if (this.hairIndex == -1) { // Ignore the texture from old color scheme and set a valid texture
				this.hairIndex = 0;
			}
			this.helmetIndex = this.helmets.IndexOf(profile.HelmetModel);
			if (this.helmetIndex == -1) { // Ignore the texture from old color scheme and set a valid texture
				this.helmetIndex = 0;
			}
			// A suit matches only when all three textures match; the required level is not checked
			// here.
			this.suitIndex = this.decals.FindIndex(d => d.Torso == profile.TorsoTexture && d.Pelvis == profile.PelvisTexture && d.Legs == profile.LegsTexture);
	        if (this.suitIndex == -1) { // Ignore the texture from old color scheme and set a valid texture
	            this.suitIndex = 0;
	        }
	        this.colorIndex = Array.IndexOf(this.suitColors, profile.TorsoColor);
			if (this.colorIndex == -1) { // Ignore the texture from old color scheme and set a valid texture
				this.colorIndex = 0;
			}
	        this.hairColorIndex = Array.IndexOf(this.hairColors, profile.HairColor);
			if (this.hairColorIndex == -1) { // Ignore the texture from old color scheme and set a valid texture
	            this.hairColorIndex = 0;
			}
	        this.helmetColorIndex = Array.IndexOf(this.suitColors, profile.HelmetColor);
	        if (this.helmetColorIndex == -1) { // Ignore the texture from old color scheme and set a valid texture
	            this.helmetColorIndex = 0;
	        }
            // Subtracting one undoes the offset made in Awake; a saved value of 0 gives -1 and is
            // treated as the first choice.
            this.weaponIndex = (int) profile.Weapon - 1;
	        if (this.weaponIndex == -1) {
	            this.weaponIndex = 0;
	        }
	        this.powerIndex = (int) profile.ElementalPower - 1;
	        if (this.powerIndex == -1) {
	            this.powerIndex = 0;
	        }
		}
		
		//Hide the lockable attributes as the player doesn't have access to these things yet
		if(profile.CharacterPowerLocked){
			for(int i = 0; i < lockedAttributeGroups.Length; i++) 
			{
				lockedAttributeGroups[i].SetActive(false);				
			}
		}
		
		// The animator must be found before BuildCharacter or any SetTrigger call, since
		// DoSetTrigger reads it.
		menuCharacterAnimator = menuCharacter.GetComponentInChildren<Animator>();
		menuCharacterAnimator.SetTrigger(TeahouseTriggers.power);

        // Draws the starting character and brings the color buttons and both icons in line with
        // the loaded indices.
        BuildCharacter();
        UpdateButtonColors();
        UpdateWeaponIcon();
        UpdateElementIcon();
    }

	/// <summary>
	/// Restarts the trigger sequence so that only the latest request is applied.
	/// </summary>
	void SetTrigger(int trigger)
	{
		if (animCoroutine != null) {
			StopCoroutine(animCoroutine);
		}

		animCoroutine = StartCoroutine(DoSetTrigger(trigger));
	}

	/// <summary>
	/// Sends the character back toward Idle if needed, waits a frame at a time until layer 0
	/// reports Idle, then fires the requested trigger; a nunchuck weapon also gets its own attack
	/// clip.
	/// </summary>
	IEnumerator DoSetTrigger(int trigger)
	{
		if (menuCharacterAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash !=
			Animator.StringToHash("Idle")) {
			menuCharacterAnimator.SetTrigger(TeahouseTriggers.reset);
		}

		while (menuCharacterAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash !=
			Animator.StringToHash("Idle")) {
			yield return 0;
		}

		menuCharacterAnimator.SetTrigger(trigger);
		
		Weapon weapon = menuCharacter.GetWeapon();
		if(weapon.type == WeaponType.Nunchuck) {
			StartCoroutine(PlayNunchuckAnimDuringWeaponSelection());
		}
	}

	/// <summary>
	/// Waits 0.65 seconds, then plays the nunchuck's attack clip only if the character still holds
	/// one, since the weapon may have changed during the wait.
	/// </summary>
	IEnumerator PlayNunchuckAnimDuringWeaponSelection()
	{
		yield return new WaitForSeconds(0.65f);

		Weapon weapon = menuCharacter.GetWeapon();

		if( weapon.type == WeaponType.Nunchuck ) {		
			Animation nunchuckAnim = weapon.GetComponentInChildren<Animation>();
			nunchuckAnim.Play("attack");
		}
	}
	
	/// <summary>
	/// Moves an index forward and plays the spinner sound. With count 3, index 2 goes to 3 and
	/// wraps to 0; with allowNone it wraps to -1 instead, meaning no choice.
	/// </summary>
	public static void Increment(ref int index, int count, bool allowNone = false)
	{
		AudioPlayer.PlaySound ("ui/button/spinner", null);
		index++;
		if (index >= count) {
			index = (allowNone) ? -1 : 0;
		}
	}

	/// <summary>
	/// Moves an index back. With count 3, index 0 becomes -1 and wraps to 2; with allowNone, -1 is
	/// kept and only -2 wraps to 2.
	/// </summary>
	public static void Decrement(ref int index, int count, bool allowNone = false)
	{
		AudioPlayer.PlaySound ("ui/button/spinner", null);
		index--;
		if (index < ((allowNone) ? -1 : 0)) {
			index = count - 1;
		}
	}
	
	/// <summary>
	/// These getters index the lists directly, so every index must be in range before they are
	/// read.
	/// </summary>
	private string SelectedFaceTexture {
		get {
			return this.faces[this.faceIndex];
		}
	}

	private string SelectedTorsoTexture {
		get {
			return this.decals[this.suitIndex].Torso;
		}
	}

	private string SelectedPelvisTexture {
		get {
			return this.decals[this.suitIndex].Pelvis;
		}
	}

	private string SelectedLegsTexture {
		get {
			return this.decals[this.suitIndex].Legs;
		}
	}
	
	private Color32 SelectedSuitColor {
		get {
			return this.suitColors[this.colorIndex];
		}
	}

    private Color32 SelectedHairColor {
        get {
            return this.hairColors[this.hairColorIndex];
        }
    }

	private Color32 SelectedHelmetColor {
		get {
			return this.suitColors[this.helmetColorIndex];
		}
	}

	private string SelectedHairModel {
		get {
			return this.hair[this.hairIndex];
		}
	}

	/// <summary>
	/// An index of -1 yields an empty model name instead of a list lookup.
	/// </summary>
	private string SelectedHelmetModel {
		get {
			return this.helmetIndex > -1 ? this.helmets[this.helmetIndex] : string.Empty;
		}
	}

	private WeaponType SelectedWeapon {
		get {
			return this.weapons[this.weaponIndex];
		}
	}

	private ElementalPower SelectedPower {
		get {
			return this.powers[this.powerIndex];
		}
	}

    /// <summary>
    /// Tints the three color buttons with the colors now selected.
    /// </summary>
    public void UpdateButtonColors()
	{
        buttonHairColorNext.image.color = SelectedHairColor;
		buttonColorNext.image.color = SelectedSuitColor;
		buttonHelmetColorNext.image.color = SelectedHelmetColor;
	}
	
    /// <summary>
    /// Weapon types without a case here keep the previous sprite.
    /// </summary>
    public void UpdateWeaponIcon()
    {
        switch (this.SelectedWeapon) {
            case WeaponType.Katana:
                imageWeaponIcon.sprite = Resources.Load<Sprite>(Paths.weaponSpriteKatana);
                break;
            case WeaponType.Shuriken:
                imageWeaponIcon.sprite = Resources.Load<Sprite>(Paths.weaponSpriteShuriken);
                break;
            case WeaponType.Scythe:
                imageWeaponIcon.sprite = Resources.Load<Sprite>(Paths.weaponSpriteScythe);
                break;
            case WeaponType.Nunchuck:
                imageWeaponIcon.sprite = Resources.Load<Sprite>(Paths.weaponSpriteNunchuk);
                break;
        }
    }

    /// <summary>
    /// Power values without a case here keep the previous sprite.
    /// </summary>
    public void UpdateElementIcon()
    {
		switch (this.SelectedPower) {
			case ElementalPower.Earth:
				imageElementIcon.sprite = Resources.Load<Sprite>(Paths.elementSpriteEarth);
				break;
			case ElementalPower.Electricity:
                imageElementIcon.sprite = Resources.Load<Sprite>(Paths.elementSpriteElectricicy);
				break;
			case ElementalPower.Energy:
                imageElementIcon.sprite = Resources.Load<Sprite>(Paths.elementSpriteEnergy);
				break;
			case ElementalPower.Fire:
                imageElementIcon.sprite = Resources.Load<Sprite>(Paths.elementSpriteFire);
				break;
			case ElementalPower.Ice:
                imageElementIcon.sprite = Resources.Load<Sprite>(Paths.elementSpriteIce);
				break;
			case ElementalPower.Water:
				imageElementIcon.sprite = Resources.Load<Sprite>(Paths.elementSpriteWater);
				break;
        }
    }
    
	/// <summary>
	/// Waits one frame after the weapon is built, then plays the folded clip with every other clip
	/// stopped, so the nunchuck shows folded in the preview.
	/// </summary>
	public static IEnumerator NunchuckHack(Weapon weapon) {
		Animation anim = weapon.GetComponentInChildren<Animation>();

		yield return null;

		anim.Play("folded", PlayMode.StopAll);
	}
	
	/// <summary>
	/// Read by BuildCharacter when configuring the character; set by the helmet buttons and the
	/// spinners, and flipped by clicking the head.
	/// </summary>
	public bool showHelmet = true;

    /// <summary>
    /// Builds a definition from the current selections, applies it to the menu character, then
    /// refreshes the hand effect and the click handlers. It runs after every change, so each step
    /// has to cope with being repeated on the same character.
    /// </summary>
    private void BuildCharacter()
    {
		MinifigDefinition minifigDef = new MinifigDefinition();

		minifigDef.hairModel = this.SelectedHairModel;
		minifigDef.helmetModel = this.SelectedHelmetModel;
		minifigDef.helmetReplacesHead = this.helmetReplacesHead.Contains(this.SelectedHelmetModel);
		minifigDef.helmetHidesHair = this.helmetHidesHair.Contains(this.SelectedHelmetModel);
		minifigDef.weapon = this.SelectedWeapon;
		minifigDef.faceDecal = this.SelectedFaceTexture;
		minifigDef.torsoDecal = this.SelectedTorsoTexture;
		minifigDef.pelvisDecal = this.SelectedPelvisTexture;
		minifigDef.legDecal = this.SelectedLegsTexture;
        minifigDef.colorSlots = null;
		// Color slot order: head, hand, four suit slots, quiver, helmet, hair, then seven black
		// fillers for 16 slots in all.
		minifigDef.colors = new Color32[] { this.headColor, this.handColor, this.SelectedSuitColor, this.SelectedSuitColor, this.SelectedSuitColor,
            this.SelectedSuitColor, this.quiverColor, this.SelectedHelmetColor, this.SelectedHairColor, Color.black, Color.black, Color.black,
			Color.black, Color.black, Color.black, Color.black };

		// The texture is configured first because ConfigureCharacter takes it as input.
		Texture2D characterTexture = CharacterBuilder.ConfigureTexture(this.menuCharacter, minifigDef);
		CharacterBuilder.ConfigureCharacter(this.menuCharacter, minifigDef, characterTexture, this.showHelmet);

		if(this.SelectedWeapon == WeaponType.Nunchuck) {
			StartCoroutine(NunchuckHack(menuCharacter.GetWeapon()));
		}

		// Effects are matched to powers by position; a power index past the end of the array gets
		// no effect, and the current one stays.
		if( this.powerIndex < elementalPowerEffects.Length ) {
			GameObject newPowerEffect = elementalPowerEffects[ this.powerIndex ];

			if(newPowerEffect != oldPower)
            {
				if (currentElementalPowerEffect) {
					Destroy(currentElementalPowerEffect);
                }

				currentElementalPowerEffect = Instantiate(elementalPowerEffects[powerIndex]);
				currentElementalPowerEffect.transform.SetParent(menuCharacter.leftHandTransform, false);

				oldPower = newPowerEffect;
			}
		}
		
		// Adds or reuses a trigger collider on the head so that clicking it can toggle the helmet.
		GameObject _Character = menuCharacter.headTransform.gameObject;
		
		BoxCollider boxCollider = _Character.GetComponent<BoxCollider>();
		if (!boxCollider) {
			boxCollider = _Character.AddComponent<BoxCollider>();
		}
		
		boxCollider.center = new Vector3(-0.15f,0,0);
		boxCollider.size = new Vector3(0.4f,0.3f,0.3f);
		boxCollider.isTrigger = true;
		
		MenuCharacterMouseInteraction eventTrigger = _Character.GetComponent<MenuCharacterMouseInteraction>();
		if (!eventTrigger) {
			eventTrigger = _Character.AddComponent<MenuCharacterMouseInteraction>();
		}

		// A new event each rebuild drops the old listeners, so repeated rebuilds do not stack
		// helmet toggles.
		eventTrigger.onClick = new Button.ButtonClickedEvent();
		eventTrigger.onClick.AddListener(() => { this.showHelmet = !this.showHelmet; BuildCharacter(); });

		// Clicking the body plays the attack; a nunchuck also plays its own attack clip, after a
		// reset if the animator is not in Idle.
		MenuCharacterMouseInteraction ninjaEventTrigger = menuCharacter.GetComponent<MenuCharacterMouseInteraction>();
		if (!ninjaEventTrigger) {
			ninjaEventTrigger = this.menuCharacter.gameObject.AddComponent<MenuCharacterMouseInteraction>();
		}

		ninjaEventTrigger.onClick = new Button.ButtonClickedEvent();
		ninjaEventTrigger.onClick.AddListener(() => {
			this.menuCharacter.GetComponent<Animator>().SetTrigger(TeahouseTriggers.attack);
			Weapon _Weapon = menuCharacter.GetWeapon();
			if(_Weapon.type == WeaponType.Nunchuck) {
				if (menuCharacterAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash !=
					Animator.StringToHash("Idle")) {
					menuCharacterAnimator.SetTrigger(TeahouseTriggers.reset);
				}

				Animation nunchuckAnim = _Weapon.GetComponentInChildren<Animation>();
				nunchuckAnim.Play("attack");
			}
		});
    }

	private int genderIndex = 0;
    private int faceIndex = 0;
    private int hairIndex = 0;
    private int hairColorIndex = 0;
    private int helmetIndex = 0;
    private int helmetColorIndex = 0;
	private int colorIndex = 0;
    /// <summary>
    /// Indices into the catalogue lists and arrays; Awake sets them before the first build.
    /// </summary>
    private int suitIndex = 0;
    private int weaponIndex = 0;
	private int powerIndex = 0;
	
	/// <summary>
	/// Number of suits the spinners may cycle through, set in Awake from the player's level.
	/// </summary>
	private int maxSuitCount;

}
