/*
 * Builds a pre-level confirmation popup in Awake from the game controller's current state: on the
 * area map it reads the chosen node and seed, and while playing it reads the current level. It
 * sets the preview image and fills up to three stars from the stored star count. It wires OK and
 * Cancel to a sound, the caller's action and destruction of the popup. When the team has more than
 * one slot, it renders portraits of the team into render textures. OnLocalize writes the level
 * name and runs again on each language change until OnDestroy unsubscribes it; OnDestroy also
 * releases the render textures and destroys the portrait objects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using VacuumShaders.MeshMaterializer;
using Melbevia.Localization;

public class ConfirmPlayGUI : MonoBehaviour
{
	public Image imageMapBG;
    public Image wuCruLogo;
	public Image imageLevel;
	
	public Image imageStar1;
	public Image imageStar2;
	public Image imageStar3;
	
	public Button buttonOK;
	public Button buttonCancel;

	/// <summary>
	/// Run by the OK listener before the popup destroys itself; both actions must be assigned
	/// before a button is clicked.
	/// </summary>
	public Action onOKAction;
	public Action onCancelAction;

    public Text textLevelName;

    public NinjaPortrait[] portraits;

    /// <summary>
    /// Placeholder assets that SetMissing puts into team slots with no ninja.
    /// </summary>
    public Texture missingTexture;
    public Sprite missingFrameTexture;
    public Sprite missingBackgroundTexture;
    /// <summary>
    /// Here only its length and the first element's size are read: the length bounds the portrait
    /// loops and the size sets the render resolution.
    /// </summary>
    public RawImage[] imageNinjas;


	void Awake()
	{
		// Runs once right away so the name is set before any language-change event.
		OnLocalize();
		Melbevia.Localization.Localization.Instance.LocalizationChanged += OnLocalize;
		
		// Null when not on the area map; the playing state is then handled by the else branch.
		GameControllerStateAreaMap controller = GameController.Instance.currentState as GameControllerStateAreaMap;
		if(controller != null)
			imageLevel.sprite = GameController.Instance.styleDB.datasets.values[controller.AreaMapNodeToPlay.styleIndex].previewImage;
        else if(GameController.Instance.currentState is GameControllerStatePlaying)
            imageLevel.sprite = GameController.Instance.CurrentLevel.LevelStyle.previewImage;

		// Seed of the chosen area map node, or else of the current level; it keys the star lookup.
		int seed = controller != null ? controller.AreaMapSeedToPlay : GameController.Instance.CurrentLevel.Seed;

        string starFull = Paths.areaMapStarIconFull;
        string starEmpty = Paths.areaMapStarIconEmpty;

        imageStar1.sprite = UnityEngine.Resources.Load<Sprite>(starEmpty);
        imageStar2.sprite = UnityEngine.Resources.Load<Sprite>(starEmpty);
        imageStar3.sprite = UnityEngine.Resources.Load<Sprite>(starEmpty);
        // Color is a struct, so these are copies; changes only show once they are assigned back
        // below.
        Color star1Color = imageStar1.color;
        Color star2Color = imageStar2.color;
        Color star3Color = imageStar3.color;
        // Empty stars are drawn at 70% alpha and filled ones at full alpha.
        star1Color.a = 0.7f;
        star2Color.a = 0.7f;
        star3Color.a = 0.7f;

		// Stars fill from the left, e.g. 2 fills star1 and star2 and leaves star3 empty at 0.7
		// alpha; any count other than 1 to 3 leaves all three empty.
		int numStars = GameController.Instance.areaMapMetaLayer.GetNumStars(seed);
		if(numStars == 3)
        {
            imageStar3.sprite = UnityEngine.Resources.Load<Sprite>(starFull);
            imageStar2.sprite = UnityEngine.Resources.Load<Sprite>(starFull);
            imageStar1.sprite = UnityEngine.Resources.Load<Sprite>(starFull);
            star3Color.a = 1.0f;
            star2Color.a = 1.0f;
            star1Color.a = 1.0f;
        }
        else if(numStars == 2)
        {
            imageStar2.sprite = UnityEngine.Resources.Load<Sprite>(starFull);
            imageStar1.sprite = UnityEngine.Resources.Load<Sprite>(starFull);
            star2Color.a = 1.0f;
            star1Color.a = 1.0f;
        }
        else if (numStars == 1)
        {
            imageStar1.sprite = UnityEngine.Resources.Load<Sprite>(starFull);
            star1Color.a = 1.0f;
        }
        imageStar1.color = star1Color;
        imageStar2.color = star2Color;
        imageStar3.color = star3Color;

		// Destroying the popup after the action triggers OnDestroy, which unsubscribes and frees
		// the render textures.
		buttonOK.onClick.AddListener(() => {
            AudioPlayer.PlaySound("ui/button/sword/shing");
			onOKAction();
			Destroy(this.gameObject);
		});
		
		buttonCancel.onClick.AddListener(() => {
            AudioPlayer.PlaySound("ui/button/back/click");
            onCancelAction();
			Destroy(this.gameObject);
		});

        PlayerProfile playerProfile = GameController.Instance.PlayerProfile;
		// Portraits appear only with more than one team slot; otherwise all of them and the logo
		// are hidden.
		if(playerProfile.NinjaTeamSlotCount > 1)
		{
		    wuCruLogo.gameObject.SetActive(true);
            // Renders at twice the first image's rect size, e.g. 128x128 for a 64x64 rect; the
            // results are indexed by slot i below.
            RenderTexture[] renderTexture = CharacterPreviewRenderer.Generate(playerProfile.NinjaTeam,
                                                                              (int)imageNinjas[0].rectTransform.sizeDelta.x * 2,
                                                                              (int)imageNinjas[0].rectTransform.sizeDelta.y * 2,
                                                                              false);

            for (int i = 0; i < imageNinjas.Length; ++i)
            {
                // Slots beyond the team slot count are hidden.
                if (i < GameController.Instance.PlayerProfile.NinjaTeamSlotCount)
                {
                    int ninjaTeamValue = playerProfile.GetNinjaInTeam(i);
                    // A negative value marks an empty slot, which gets the placeholder look.
                    if (ninjaTeamValue >= 0)
                    {
                        portraits[i].Configure(ninjaTeamValue, renderTexture[i], NinjaPortraitState.Active);

                    }
                    else if (i < playerProfile.NinjaTeamSlotCount)
                    {
                        SetMissing(portraits[i]);

                    }
                    else
                    {
                        SetMissing(portraits[i]);

                    }

                    // Every shown portrait, filled or empty, opens the ninja screen on its crew
                    // stats page.
                    portraits[i].button.onClick.AddListener(() =>
                        {
                            NinjaScreenController.OpeningPage = NinjaScreenOpeningPage.CruStats;
                            SceneManager.LoadScene("NinjaScreen");
                        }
                    );

                }
                else
                {
                    portraits[i].gameObject.SetActive(false);
                }
            }
		}
		else
		{
			for (int i = 0; i < imageNinjas.Length; i++)
			{
			    portraits[i].gameObject.SetActive(false);
			}
            this.wuCruLogo.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Gives an empty slot the placeholder look: halves the portrait scale and centres it
    /// vertically, hides power and weapon, uses the active frame state with the disabled background
    /// colour, and swaps in the placeholder frame and background with the first frame fully filled.
    /// </summary>
    void SetMissing(NinjaPortrait portrait)
    {
        NinjaPortraitData portraitData = GameController.Instance.GetComponent<NinjaPortraitData>();

        portrait.portrait.texture = missingTexture;
        portrait.portrait.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        Vector3 currentForPos = portrait.portrait.transform.localPosition;
        currentForPos.y = 0.0f;
        portrait.portrait.transform.localPosition = currentForPos;

        portrait.power.enabled = false;
        portrait.weapon.enabled = false;
        portrait.SetFrameState(NinjaPortraitState.Active);
        portrait.background.color = portraitData.FrameColor(NinjaPortraitState.Disabled);
        portrait.frame[0].sprite = missingFrameTexture;
        portrait.frame[0].fillAmount = 1.0f;
        portrait.frame[1].enabled = false;

        portrait.background.sprite = missingBackgroundTexture;
    }


	/// <summary>
	/// Unsubscribes from language changes, then, for each slot within the team count, takes the
	/// texture off the portrait, releases and destroys it if it is a RenderTexture, and destroys
	/// the portrait object; a texture of another type casts to null and is kept.
	/// </summary>
	void OnDestroy()
	{
		Melbevia.Localization.Localization.Instance.LocalizationChanged -= OnLocalize;
        for (int i = 0; i < imageNinjas.Length; ++i)
        {
            if (i < GameController.Instance.PlayerProfile.NinjaTeamSlotCount)
            {
                RenderTexture rt = portraits[i].portrait.texture as RenderTexture;

                portraits[i].portrait.texture = null;
                imageNinjas[i] = null;

                if (rt)
                {
                    rt.Release();
                    DestroyImmediate(rt);
                }

                DestroyImmediate(portraits[i].gameObject);
            }
        }
	}

	/// <summary>
	/// Uses the node's own name when it has one, otherwise style and theme names joined by a space.
	/// While playing, the node is the area map's current one, the level being played.
	/// </summary>
	public void OnLocalize()
	{
		GameControllerStateAreaMap controller = GameController.Instance.currentState as GameControllerStateAreaMap;
		AreaMapMetaLayer areaMap = GameController.Instance.areaMapMetaLayer;
		AreaMapNode node = controller != null ? controller.AreaMapNodeToPlay : areaMap.GetNodeAt(areaMap.currentRow, areaMap.currentCol);
		string levelName = node.levelName;
		if(string.IsNullOrEmpty(levelName))
		{
			// The node's indices choose the entries in the style and theme databases.
			string style = GameController.Instance.styleDB.datasets.values[node.styleIndex].styleName;
			string theme = GameController.Instance.themeDB.themeCollections.values[node.themeCollectionIndex].collectionName;
			textLevelName.text = Localization.Instance.Get(style) + " " + Localization.Instance.Get(theme);
		}
		else
		{
			textLevelName.text = Localization.Instance.Get(levelName);
		}
	}
}
