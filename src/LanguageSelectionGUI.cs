/*
 * Static scene name that LanguageButton loads after a language pick, then clears.
 */
using UnityEngine;

public class LanguageSelectionGUI : MonoBehaviour
{
	public static string ReturnToSceneName = string.Empty;
}
