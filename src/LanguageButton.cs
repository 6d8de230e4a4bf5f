/*
 * A flag button that, on click, maps its serialized Language value to a culture tag, selects it in
 * the localization singleton, stores and saves it in the player profile, then loads a scene. The
 * scene is the static LanguageSelectionGUI.ReturnToSceneName when one is set, and a fixed default
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using Melbevia.Localization;
using UnityEngine.SceneManagement;

public class LanguageButton : MonoBehaviour 
{
	private Button buttonFlag;
	
	[SerializeField]
	private Language language;
	
	void Awake() 
	{
		buttonFlag = GetComponent<Button>();
		
		buttonFlag.onClick.AddListener(() =>
			{
				AudioPlayer.PlaySound("ui/button/click");
				
				SetLanguage(language);
			});
	}
	
	private void SetLanguage(Language lang)
	{
		string language = string.Empty;
		
		// Enum names don't always match the tag's language: UK gives uk-UA, AR gives es-AR and AE
		// gives ar-AE.
		switch(lang)
		{
		case Language.US: language = "en-US";
			break;
		case Language.GB: language = "en-GB";
			break;
		case Language.DE: language = "de-DE";
			break;
		case Language.JP: language = "ja-JP";
			break;
		case Language.NL: language = "nl-NL";
			break;
		case Language.KR: language = "ko-KR";
			break;
		case Language.DK: language = "da-DK";
			break;
		case Language.FI: language = "fi-FI";
			break;
		case Language.SE: language = "sv-SE";
			break;
		case Language.NO: language = "nb-NO";
			break;
		case Language.FR: language = "fr-FR";
			break;
		case Language.PL: language = "pl-PL";
			break;
		case Language.IT: language = "it-IT";
			break;
		case Language.CZ: language = "cs-CZ";
			break;
		case Language.HU: language = "hu-HU";
			break;
		case Language.ES: language = "es-ES";
			break;
		case Language.AR: language = "es-AR";
			break;
		case Language.CN: language = "zh-CN";
			break;
		case Language.RU: language = "ru-RU";
			break;
		case Language.UK: language = "uk-UA";
			break;
		case Language.RO: language = "ro-RO";
			break;
		case Language.TR: language = "tr-TR";
			break;
		case Language.AE: language = "ar-AE";
			break;
		case Language.HR: language = "hr-HR";
			break;
		}
		
		// The profile is saved before the scene load so the choice persists.
		Localization.Instance.SelectLanguage(language);
		GameController.Instance.PlayerProfile.Language = language;
		GameController.Instance.PlayerProfile.Save();
		
		if (LanguageSelectionGUI.ReturnToSceneName.Length > 0) 
		{
			string returnToSceneName = LanguageSelectionGUI.ReturnToSceneName;
			// Cleared before loading so a later pick with nothing set goes to the default scene.
			LanguageSelectionGUI.ReturnToSceneName = string.Empty;
			SceneManager.LoadScene(returnToSceneName);
			
		} else {
			SceneManager.LoadScene("TeaFarm");
		}
	}
}
