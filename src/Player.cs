/*
 * Spawns the PlayerController prefab from Resources on Awake as a separate object, destroys that
 * object along with this one, and exposes the controller's character.
 */
using UnityEngine;

public class Player : MonoBehaviour 
{
  public PlayerController controller;

  private void Awake() {
    // Instantiate player
    var go_controller = (GameObject)Instantiate(Resources.Load("Prefabs/Player/PlayerController"));
    controller = go_controller.GetComponent<PlayerController> ();
  }

  void OnDestroy()
  {
    if (controller != null && controller.gameObject != null)
    {
			Destroy (controller.gameObject);
    }
  }

  public Character Character
  {
    get { return controller.Character; }
  }
}
