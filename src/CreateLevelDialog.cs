/*
 * Fills the seed field with "1" when the editor has no level, or else with the editor's current
 * seed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Melbevia.Localization;

public class CreateLevelDialog : MonoBehaviour
{
	public InputField inputFieldSeed;
	public Button buttonOK;

	void Start()
	{
		if(EditorStateMachine.Instance.level == null)
		{
			inputFieldSeed.text = "1";
		}
		else
		{
			inputFieldSeed.text = EditorStateMachine.Instance.GetComponent<Editing>().currentSeed.ToString();
		}
	}
}
