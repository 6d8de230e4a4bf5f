/*
 * Hides both images at start. GiveStar then shows the star, or hides it and shows the not-earned
 * image.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompletionStarContainerGUI : MonoBehaviour {
	public GameObject root;
	public Image imageStar;
	public Image imageNotEarned;
	
	void Awake() {
		imageStar.enabled = false;
		imageNotEarned.enabled = false;
	}
	
	public void GiveStar(bool completed) {
		if (!completed)
		{
			imageStar.enabled = false;
			imageNotEarned.enabled = true;
		}
		else
		{
			imageStar.enabled = true;
		}
	}
}
