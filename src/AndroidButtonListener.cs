/*
 * Opens the in-game quit dialog whenever the Menu key or Escape (the Android back button) is
 * pressed.
 */
using UnityEngine;

public class AndroidButtonListener : MonoBehaviour {

    [SerializeField] private InGameGUIController _guiController;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Escape))
        {
            _guiController.ShowQuitDialog();
        }
    }

}
