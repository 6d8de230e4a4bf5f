/*
 * Runs the navigation bar shared by the menu scenes. Awake records the active scene name, then
 * EnableTopbarButtons wires the buttons for one of three progress tiers: no levels played with the
 * EquipCruMember briefing unseen, levels played with the briefing unseen, and briefing seen.
 * ShowAlertIcons picks at most one alert using the same tiers. A button is dimmed or brightened
 * only through its image alpha; a button does nothing when it has no listener. Navigation buttons
 * close any open settings box, switch the game controller to idle and load their scene unless it
 * is already active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TopBar : MonoBehaviour 
{
	// Buttons
	public Button buttonWorldMap;
	public Button buttonHomeBase;
	public Button buttonNinja;
	public Button buttonGarage;
	public Button buttonBack;
	public Button buttonQuit;
	
	// Alerts
	public Image alert_Garage;
	public Image alert_WorldMap;
    public Image alert_MyNinja;
	public Image alert_TeaFarm;
	
	// Highlight
	public Image hi_WorldMap;
	public Image hi_HomeBase;
	public Image hi_Ninja;
	public Image hi_Garage;

	// SceneName
	public string sceneName;
	/// <summary>
	/// While true, the quit button will not open another settings box. This class only ever sets it
	/// to true.
	/// </summary>
	public bool isSettingsBoxActive;
	public bool disabledByTutorial;
	/// <summary>
	/// The last settings box opened here. Navigation buttons destroy it before leaving the scene.
	/// </summary>
	private GameObject settingsBoxGO;


	// Use this for initialization
	void Awake()
	{
		// Stored before Initialize because the alert and button-tier logic compare against it.
		sceneName = SceneManager.GetActiveScene().name;
		
		// Init alerts
		this.alert_Garage.gameObject.SetActive(false);
		this.alert_WorldMap.gameObject.SetActive(false);
        this.alert_TeaFarm.gameObject.SetActive(false);
        this.alert_MyNinja.gameObject.SetActive(false);

		this.Initialize();
		
		// The back button is hidden here even though Initialize already gave it a listener.
		this.buttonBack.gameObject.SetActive(false);
		
		if (!GameController.Instance.PlayerProfile.ShowGarageInTopBar)
		{
			this.buttonGarage.gameObject.SetActive(false);
		}
		else
		{
			this.buttonGarage.gameObject.SetActive(true);	
		}
	}

	private void Initialize()
	{
		EnableTopbarButtons();
		HighlightCurrentButton();
	}

    /// <summary>
    /// Public so the home screen can call it again once the briefing is seen. Each call clears
    /// earlier listeners before adding new ones.
    /// </summary>
    public void EnableTopbarButtons()
    {
        // Alerts are recomputed on every call, before the listeners are rebuilt.
        ShowAlertIcons();

        this.buttonWorldMap.onClick.RemoveAllListeners();
        this.buttonHomeBase.onClick.RemoveAllListeners();
        this.buttonNinja.onClick.RemoveAllListeners();
        this.buttonGarage.onClick.RemoveAllListeners();
        this.buttonBack.onClick.RemoveAllListeners();
        this.buttonQuit.onClick.RemoveAllListeners();

        // Tier 1: no button navigates. Home and ninja are dimmed to half alpha, and only back
        // (sound only) and quit (settings box) respond. The world map and garage alpha are left
        // untouched.
        if (GameController.Instance.PlayerProfile.TotalLevelsPlayed <= 0 &&
            !GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.EquipCruMember))
        {
            this.buttonWorldMap.onClick.RemoveAllListeners();
            this.buttonHomeBase.onClick.RemoveAllListeners();
            this.buttonNinja.onClick.RemoveAllListeners();
            this.buttonGarage.onClick.RemoveAllListeners();
            
            this.SetButtonColor(buttonHomeBase, 0.5f);
            this.SetButtonColor(buttonNinja, 0.5f);
            
            this.buttonBack.onClick.AddListener(() =>
            {
                AudioPlayer.PlaySound("ui/button/back/click");
            });

            this.buttonQuit.onClick.AddListener(() =>
            {
	            if (!isSettingsBoxActive)
	            {
		            AudioPlayer.PlaySound("ui/button/back/click");
					settingsBoxGO = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/SettingsGUI"));
					isSettingsBoxActive = true;
				}
            });
            
            this.SetButtonColor(buttonBack, 1);
            this.SetButtonColor(buttonQuit, 1);
        }
        else if (!GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.EquipCruMember))
        {
            this.buttonWorldMap.onClick.RemoveAllListeners();
            this.buttonHomeBase.onClick.RemoveAllListeners();
            this.buttonGarage.onClick.RemoveAllListeners();
            
            this.SetButtonColor(buttonWorldMap, 0.5f);
            if (sceneName == Paths.sceneNameTeaFarm)
            {
				this.SetButtonColor(buttonHomeBase, 1);
			}
			else
			{
				this.SetButtonColor(buttonHomeBase, 0.5f);
			}
            
            this.buttonBack.onClick.AddListener(() =>
            {
                AudioPlayer.PlaySound("ui/button/back/click");
            });
            
            this.buttonQuit.onClick.AddListener(() =>
            {
	            if (!isSettingsBoxActive)
	            {
		            AudioPlayer.PlaySound("ui/button/back/click");
					settingsBoxGO = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/SettingsGUI"));
					isSettingsBoxActive = true;
				}
            });
            
            this.buttonNinja.onClick.AddListener(()=> 
            {
	            if (settingsBoxGO != null)
	            {
	            	Destroy(settingsBoxGO);
	            }
	            
            	if (SceneManager.GetActiveScene().name != "NinjaScreen")
            	{
            		if (GameController.Instance.currentState.GetType() != typeof(GameControllerStateIdle))
            		{
                		GameController.Instance.SetState(GameController.Instance.GetComponent<GameControllerStateIdle>());
            		}
            		
            		AudioPlayer.PlaySound("ui/button/click");
            		Debug.Log("Loading NinjaScreen");
            		SceneManager.LoadScene("NinjaScreen");
            	}
            });

            this.SetButtonColor(buttonNinja, 1);
            this.SetButtonColor(buttonBack, 1);
            this.SetButtonColor(buttonQuit, 1);
        }
        else
        {
            // Tier 3: buttons for other scenes go to full alpha. The button for the current scene
            // keeps whatever alpha it already had, whether from the scene setup or an earlier
            // call.
            if (sceneName != Paths.sceneNameNinjaScreen)
            {
	            this.SetButtonColor(buttonNinja, 1);
            }
            
            if (sceneName != Paths.sceneNameWorldMap)
            {
				this.SetButtonColor(buttonWorldMap, 1);
            }
			
			if (sceneName != Paths.sceneNameTeaFarm)
			{
				this.SetButtonColor(buttonHomeBase, 1);
			}
			
			// This checks the Button component's enabled flag, not whether Awake showed its
			// GameObject.
			if (buttonGarage.enabled && sceneName != Paths.sceneNameGarage)
			{
				this.SetButtonColor(buttonGarage, 1);
            }
			
			
			this.buttonWorldMap.onClick.AddListener(() =>
			{
				if (settingsBoxGO != null)
				{
					Destroy(settingsBoxGO);
				}
				
				if (SceneManager.GetActiveScene().name != "WorldMap")
				{
					// The check avoids replacing an idle state. When a switch is needed, it uses
					// the idle state component on the GameController object.
					if (GameController.Instance.currentState.GetType() != typeof(GameControllerStateIdle))
					{
						GameController.Instance.SetState(GameController.Instance.GetComponent<GameControllerStateIdle>());
					}
					
					AudioPlayer.PlaySound("ui/button/click");
					// Same season-1 threshold as the tea farm map button: above 6 loads WorldMap,
					// otherwise AreaMap.
					if (GameController.Instance.PlayerProfile.GetChapterCursor(1) > 6)
					{
						Debug.Log("Loading WorldMap (S1 Chater above 6)");
						SceneManager.LoadScene("WorldMap");
					}
					else
					{
						Debug.Log("Loading AreadMap (S1 Chapter below 7)");
						SceneManager.LoadScene("AreaMap");
					}
				}
			});
			
			this.buttonHomeBase.onClick.AddListener(() =>
			{
				if (settingsBoxGO != null)
				{
					Destroy(settingsBoxGO);
				}
				
				if (SceneManager.GetActiveScene().name != "TeaFarm")
				{
					if (GameController.Instance.currentState.GetType() != typeof(GameControllerStateIdle))
					{
						GameController.Instance.SetState(GameController.Instance.GetComponent<GameControllerStateIdle>());
					}
					
					AudioPlayer.PlaySound("ui/button/click");
					Debug.Log("Loading TeaFarm");
					SceneManager.LoadScene("TeaFarm");
				}
			});

			this.buttonNinja.onClick.AddListener(()=> 
            {
	            if (settingsBoxGO != null)
	            {
	            	Destroy(settingsBoxGO);
	            }
	            
            	if (SceneManager.GetActiveScene().name != "NinjaScreen")
            	{
            		if (GameController.Instance.currentState.GetType() != typeof(GameControllerStateIdle))
            		{
                		GameController.Instance.SetState(GameController.Instance.GetComponent<GameControllerStateIdle>());
            		}
            		
            		AudioPlayer.PlaySound("ui/button/click");
            		Debug.Log("Loading NinjaScreen");
            		SceneManager.LoadScene("NinjaScreen");
            	}
            });
            
			this.buttonGarage.onClick.AddListener(() =>
			{
				if (settingsBoxGO != null)
				{
					Destroy(settingsBoxGO);
				}
				
				if (SceneManager.GetActiveScene().name != "Garage")
				{
					if (GameController.Instance.currentState.GetType() != typeof(GameControllerStateIdle))
					{
						GameController.Instance.SetState(GameController.Instance.GetComponent<GameControllerStateIdle>());
					}
					
					AudioPlayer.PlaySound("ui/button/click");
					Debug.Log("Loading Garage");
					SceneManager.LoadScene("Garage");
	            }
			});
			
			this.buttonBack.onClick.AddListener(() =>
			{
				AudioPlayer.PlaySound("ui/button/back/click");
				Debug.Log("Back button...currently disabled");
			});

			this.buttonQuit.onClick.AddListener(() =>
			{
				// While a settings box is flagged as open, pressing quit does nothing, not even a
				// sound.
				if (!isSettingsBoxActive)
				{
					AudioPlayer.PlaySound("ui/button/back/click");
					Debug.Log("Close button...");
					settingsBoxGO = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/SettingsGUI"));
					isSettingsBoxActive = true;							
				}
			});
        }
    }

    private void ShowAlertIcons()
    {
        // All four alerts are hidden first so that at most one is on afterwards. alert_TeaFarm is
        // only ever hidden here.
        this.alert_WorldMap.gameObject.SetActive(false);
        this.alert_Garage.gameObject.SetActive(false);
        this.alert_MyNinja.gameObject.SetActive(false);
        this.alert_TeaFarm.gameObject.SetActive(false);

        if (GameController.Instance.PlayerProfile.TotalLevelsPlayed <= 0 &&
            !GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.EquipCruMember))
        {
            // The map alert is suppressed on both the WorldMap and AreaMap scenes.
            if (sceneName != Paths.sceneNameWorldMap && sceneName != Paths.sceneNameAreaMap)
            {
                this.alert_WorldMap.gameObject.SetActive(true);
            }
        }
        else if (!GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.EquipCruMember))
        {
            if (sceneName != Paths.sceneNameNinjaScreen)
            {
                this.alert_MyNinja.gameObject.SetActive(true);
            }
        }
        else
        {
            // The ninja alert takes priority over the garage alert, matching TeaFarmGUI's
            // pointers.
            if (PlayerProfile.newlyUnlockedNinjas.Count > 0 || NinjaScreenController.OpeningPage == NinjaScreenController.Page.Collection)
            {
                if (sceneName != Paths.sceneNameNinjaScreen)
                {
					this.alert_MyNinja.gameObject.SetActive(true);
	            }
            }
            else if (PlayerProfile.newlyUnlockedVehicles.Count > 0 || GameController.Instance.PlayerProfile.HasUnusedVehicleTokens)
            {
                if (sceneName != Paths.sceneNameGarage)
                {
					this.alert_Garage.gameObject.SetActive(true);
	            }
            }
        }
    }

    private void HighlightCurrentButton()
    {
		// Reads the active scene again into a local that hides the field. The map highlight covers
		// both WorldMap and AreaMap.
		string sceneName = SceneManager.GetActiveScene().name;
		this.hi_WorldMap.gameObject.SetActive(sceneName == Paths.sceneNameWorldMap || sceneName == Paths.sceneNameAreaMap);
		this.hi_HomeBase.gameObject.SetActive(sceneName == Paths.sceneNameTeaFarm);
		this.hi_Ninja.gameObject.SetActive(sceneName == Paths.sceneNameNinjaScreen);
		this.hi_Garage.gameObject.SetActive(sceneName == Paths.sceneNameGarage);
	}
	
	private void SetButtonColor(Button button, float alpha)
	{
		// Changes only the alpha of the button's image. 0.5 dims it and 1 restores it, without
		// touching interactable or listeners.
		Color col = button.image.color;
		col.a = alpha;
		button.image.color = col;
    }
}
