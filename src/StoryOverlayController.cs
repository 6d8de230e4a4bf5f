/*
 * Keeps one story overlay instance at a time, instantiated at the origin from one of three prefabs
 * indexed by StoryOverlay's integer value.
 */
using UnityEngine;

public class StoryOverlayController : MonoBehaviour {

	private GameObject overlayPrefab;
	
	public GameObject none;
	public GameObject holoPlayer;
	public GameObject corrupted;
	
	GameObject[] gameobjects;
	int numBackgrounds = 3;
	
	void Awake(){
		gameobjects = new GameObject[numBackgrounds];
		gameobjects[0] = none;
		gameobjects[1] = holoPlayer;
		gameobjects[2] = corrupted;
	}
	
	public void SetOverlay(StoryOverlay overlay) {
		if (overlayPrefab != null) {
			Destroy(overlayPrefab);
		}
		overlayPrefab = (GameObject)GameObject.Instantiate(gameobjects[(int)overlay],new Vector3(0, 0, 0),Quaternion.identity);
	}
}
