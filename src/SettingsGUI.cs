/*
 * Wires the settings box: the close, credits, language selection and legal buttons, a language
 * dropdown, and the music and sound-effect toggles. Awake adds the button handlers. Start fills
 * the dropdown and sets the toggles from the player profile before attaching their listeners, so
 * the initial values neither save nor play sounds. Changing the language or a toggle saves the
 * profile at once.
 */
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;
using Melbevia.Localization;


public class SettingsGUI : MonoBehaviour {
    [SerializeField] Dropdown _languageDropdown;
    [SerializeField] Button _closeButton;
    [SerializeField] Button _creditsButton;
    [SerializeField] Toggle musicToggle;
    [SerializeField] Toggle soundFXToggle;
    [SerializeField] Button languageSelectionButton;
    [SerializeField] Button legelButton;

    private void Awake() {
        // Destroy takes effect at the end of the frame, so the rest of each handler still runs.
        _closeButton.onClick.AddListener(() => {
            AudioPlayer.PlaySound("ui/button/click");
            Destroy(this.gameObject);
            TopBar topbar = FindObjectOfType<TopBar>();
            topbar.isSettingsBoxActive = false;
            
        });
        _creditsButton.onClick.AddListener(() => {
            AudioPlayer.PlaySound("ui/button/click");
            Destroy(this.gameObject);
            // Moves the game controller to its idle state before leaving the scene, unless it is
            // already idle.
            if (GameController.Instance.currentState.GetType() != typeof(GameControllerStateIdle)) {
                GameController.Instance.SetState(GameController.Instance.gameObject.GetComponent<GameControllerStateIdle>());
            }
            SceneManager.LoadScene("Credits");    
        });
        languageSelectionButton.onClick.AddListener(() => {
            AudioPlayer.PlaySound("ui/button/click");
            Destroy(this.gameObject);
            if (GameController.Instance.currentState.GetType() != typeof(GameControllerStateIdle)) {
                GameController.Instance.SetState(GameController.Instance.gameObject.GetComponent<GameControllerStateIdle>());
            }
            // Remembers the current scene so that language selection can return to it.
            LanguageSelectionGUI.ReturnToSceneName = SceneManager.GetActiveScene().name;
            SceneManager.LoadScene("LanguageSelection");    
        });
        legelButton.onClick.AddListener(() => {
            // Only sets the idle state and loads no scene.
            if (GameController.Instance.currentState.GetType() != typeof(GameControllerStateIdle)) {
                GameController.Instance.SetState(GameController.Instance.gameObject.GetComponent<GameControllerStateIdle>());
            }
        });
    }

    // Use this for initialization
    void Start() {

        _languageDropdown.options.Clear();



        // The options come from the localized LANGUAGE entries. Their order must match
        // LanguageListShort and AvailableLanguages, since the dropdown index is used to look up
        // both.
        var languageDropdownValues = new System.Collections.Generic.List<string>(Localization.Instance.GetAll("LANGUAGE"));
        _languageDropdown.AddOptions(languageDropdownValues);

        int initializeOption = 0;

        // The option is the profile language's position in LanguageListShort; an empty or unknown
        // language leaves option 0.
        if (GameController.Instance.PlayerProfile.Language.Length > 0) {
            int counter = 0;
            foreach(string s in Localization.Instance.LanguageListShort){
                if (s == GameController.Instance.PlayerProfile.Language) {
                    initializeOption = counter;
                    break;
                }
                counter++;
            }
        }
        else {

        }

        _languageDropdown.value = initializeOption;

        _languageDropdown.onValueChanged.AddListener(delegate (int value) {
            AudioPlayer.PlaySound("ui/button/click");
            LanguageSelected(_languageDropdown);
        });


        if (GameController.Instance.PlayerProfile.MusicDisabled) {
            musicToggle.isOn = false;
        }
        else {
            musicToggle.isOn = true;
        }
        musicToggle.onValueChanged.AddListener((enabled) => {
            // A flag equal to the new toggle value means the stored setting differs. Turning music
            // on while it is disabled sets MusicDisabled to false, saves and unmutes. The click
            // sound plays either way.
            if (GameController.Instance.PlayerProfile.MusicDisabled == enabled) {
                GameController.Instance.PlayerProfile.MusicDisabled = !enabled;
                GameController.Instance.PlayerProfile.Save();
                GameAudioManager.Instance.MusicMuted = !enabled;
            }
            AudioPlayer.PlaySound("ui/button/click");
        });

        if (GameController.Instance.PlayerProfile.SoundFXDisabled) {
            soundFXToggle.isOn = false;
        }
        else {
            soundFXToggle.isOn = true;
        }
        soundFXToggle.onValueChanged.AddListener((enabled) => {
            if (GameController.Instance.PlayerProfile.SoundFXDisabled == enabled) {
                GameController.Instance.PlayerProfile.SoundFXDisabled = !enabled;
                GameController.Instance.PlayerProfile.Save();
                GameAudioManager.Instance.FxMuted = !enabled;
            }
            AudioPlayer.PlaySound("ui/button/click");
        });
    }

    private void LanguageSelected(Dropdown target) {
        // Selects the language at the chosen index and stores it in the profile.
        string language = Localization.Instance.AvailableLanguages[target.value];
        Localization.Instance.SelectLanguage(language);
        GameController.Instance.PlayerProfile.Language =  Localization.Instance.AvailableLanguages[target.value];
        GameController.Instance.PlayerProfile.Save();
    }


}
