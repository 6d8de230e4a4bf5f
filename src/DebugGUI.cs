/*
 * Fills a debug text label with a level's seed, style and theme names through SetLevelInfo, while
 * Awake disables the component so its Update does not run until it is enabled again.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugGUI : MonoBehaviour {
    public Canvas debugCanvas;
    public Text levelInfo;
	// Use this for initialization
	void Awake () {
        enabled = false;
	}

	public void SetLevelInfo(int seed, string styleName, string themeCollectionName, string themeSequenceName) {
		levelInfo.text = "Seed: " + seed + 
						 ", Style: " + styleName +
						 ", ThemeCollection: " + themeCollectionName +
						 ", Theme Sequence: " + themeSequenceName;

	}
	
	// Update is called once per frame
	void Update () {
	}
}
