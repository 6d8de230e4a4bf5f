/*
 * Menu button handlers that load the avatar or level demo scene by name, or quit the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoMenu : MonoBehaviour {
	public DemoMenu() {
	}

	public void OnAvatarDemo() {
		Application.LoadLevel ("LevelTest");
	}
		
	public void OnLevelsDemo() {
		Application.LoadLevel ("LevelGenerationOverview");
	}

	public void OnExit () {
		Application.Quit ();
	}
}
