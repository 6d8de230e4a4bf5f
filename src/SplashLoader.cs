/*
 * Runs the splash screen. On wake it starts an analytics session, applies the saved mute settings
 * and caps the frame rate. On start it selects the saved language, or maps the system language to
 * a culture code and saves that for later launches. A left mouse release then hides the splash,
 * shows a load screen, switches music and loads the first gameplay scene after one frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Melbevia;


public class SplashLoader : MonoBehaviour
{
    public Canvas splashCanvas;

    private const string areaMapMusic = "music/area/map";
    private const string androidID = "YOUR_ANDROID_APP_ID";
    private const string iOSID = "YOUR_IOS_APP_ID";

    void Awake()
	{
        // The session is started before the scene-load event below is logged.
        Melbevia.Analytics.MelbeviaAnalytics.StartSession(androidID, iOSID, iOSID);
        AnalyticsEvents.LogLoadScene("Splash");
        // Muting is only switched on here; if the profile has sound enabled, the audio manager
        // keeps whatever state it already has.
        if (GameController.Instance.PlayerProfile.MusicDisabled)
            GameAudioManager.Instance.MusicMuted = true;
        if (GameController.Instance.PlayerProfile.SoundFXDisabled)
            GameAudioManager.Instance.FxMuted = true;

        // Asks Unity to aim for 60 frames per second.
        Application.targetFrameRate = 60;
    }

    void Start()
    {
        // A non-empty saved language always wins; an empty one means no language has been chosen
        // yet.
        if (GameController.Instance.PlayerProfile.Language.Length > 0)
        {
            Melbevia.Localization.Localization.Instance.SelectLanguage(GameController.Instance.PlayerProfile.Language);
        }
        else
        {
            // choose default language based on locale
            string lang = "en-US";

            // Languages not listed keep the en-US default; all three Chinese variants map to zh-CN
            // and Norwegian maps to nb-NO.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.English:
                case SystemLanguage.Unknown:
                    lang = "en-US";
                    break;
                case SystemLanguage.German:
                    lang = "de-DE";
                    break;
                case SystemLanguage.Japanese:
                    lang = "ja-JP";
                    break;
                case SystemLanguage.Korean:
                    lang = "ko-KR";
                    break;
                case SystemLanguage.Danish:
                    lang = "da-DK";
                    break;
                case SystemLanguage.Finnish:
                    lang = "fi-FI";
                    break;
                case SystemLanguage.Swedish:
                    lang = "sv-SE";
                    break;
                case SystemLanguage.Norwegian:
                    lang = "nb-NO";
                    break;
                case SystemLanguage.French:
                    lang = "fr-FR";
                    break;
                case SystemLanguage.Polish:
                    lang = "pl-PL";
                    break;
                case SystemLanguage.Italian:
                    lang = "it-IT";
                    break;
                case SystemLanguage.Czech:
                    lang = "cs-CZ";
                    break;
                case SystemLanguage.Hungarian:
                    lang = "hu-HU";
                    break;
                case SystemLanguage.Spanish:
                    lang = "es-ES";
                    break;
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    lang = "zh-CN";
                    break;
                case SystemLanguage.Russian:
                    lang = "ru-RU";
                    break;
            }

            // Saving the chosen code means later launches take the saved-language branch and skip
            // this mapping.
            GameController.Instance.PlayerProfile.Language = lang;
            GameController.Instance.PlayerProfile.Save();
            Melbevia.Localization.Localization.Instance.SelectLanguage(GameController.Instance.PlayerProfile.Language);
        }
    }

	void Update()
	{
		// Fires on a left button release anywhere on screen, and each release starts its own
		// DoLoad coroutine.
		if( Input.GetMouseButtonUp(0) )
		{
			AudioPlayer.PlaySound( "ui/button/sword/shing" );

            StartCoroutine(DoLoad());
		}
	}

    System.Collections.IEnumerator DoLoad()
    {
        // Hides the splash so only the instantiated load screen is visible during the transition.
        splashCanvas.enabled = false;
		// load loading screen
		Instantiate( UnityEngine.Resources.Load("Prefabs/Dialogs/InGameLoadScreen") );
        AudioPlayer.StopSound("music/splash/screen");
        AudioPlayer.PlaySound(areaMapMusic);
        // Waits one frame so the new load screen and music change take effect before the
        // synchronous LoadScene call blocks.
        yield return 0;
        SceneManager.LoadScene("TeaFarm");
    }
}
