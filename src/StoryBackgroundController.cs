/*
 * Shows one story background at a time. Awake lists the twelve inspector prefabs by
 * StoryBackground integer value, and SetBackground destroys the previous instance before
 * instantiating the chosen one.
 */
using UnityEngine;

public class StoryBackgroundController : MonoBehaviour {
	
	private GameObject bgPrefab;
	
	public GameObject unknownLocation;
	public GameObject teaFarm;
	public GameObject forest;
	public GameObject desert;
	public GameObject mountain;
	public GameObject dungeon;
	public GameObject samuraiXCave;
	public GameObject swamp;
	public GameObject holoPlayer;
	public GameObject hypnobraitomb;
	public GameObject fangpyretomb;
	
	public GameObject constrictaitomb;
	
	GameObject[] gameobjects;
	int numBackgrounds = 12;
	
	void Awake(){
		// Slot order must follow the StoryBackground values; a value of 12 or more is out of
		// range.
		gameobjects = new GameObject[numBackgrounds];
		gameobjects[0] = unknownLocation;
		gameobjects[1] = teaFarm;
		gameobjects[2] = forest;
		gameobjects[3] = desert;
		gameobjects[4] = mountain;
		gameobjects[5] = dungeon;
		gameobjects[6] = samuraiXCave;
		gameobjects[7] = swamp;
		gameobjects[8] = holoPlayer;
		gameobjects[9] = hypnobraitomb;
		gameobjects[10] = fangpyretomb;
		gameobjects[11] = constrictaitomb;
	}
	
	public void SetBackground(StoryBackground bg) {
		
		if (bgPrefab != null) {
			Destroy(bgPrefab);
		}
		
		bgPrefab = (GameObject)GameObject.Instantiate(gameobjects[(int)bg]);
	}
	
}
