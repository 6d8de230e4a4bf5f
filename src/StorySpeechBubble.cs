/*
 * Shows story dialogue in a speech bubble. For left-to-right languages, DisplayText reveals the
 * sentence word by word with a sound per word, and a click during the reveal drops the remaining
 * delays. Right-to-left text appears whole. SetDirection mirrors the bubble and Hide clears and
 * deactivates it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Melbevia.Localization;

public class StorySpeechBubble : MonoBehaviour {

	public Image imageBubble;
	public Text textBubble;
	
	public StorySpeechBubbleDirection direction;
	
	public float displayWordDelay = 0.05f;
	[SerializeField]
    private string wordAppearsAudioEvent = "fx/story/text/appears";
	
	private bool isDisplayingText;
	public bool IsDisplayingText { get { return isDisplayingText; } }
	
	private bool skipWordDelay;
	
	void Awake() {
		textBubble.text = string.Empty;
		SetDirection(direction);
		Hide ();
	}
	
	void Update() {
		if ( isDisplayingText ) {
			if ( Input.GetMouseButtonDown(0) ) {
				skipWordDelay = true;
			}
		}
	}
	
	public void SetDirection(StorySpeechBubbleDirection direction) {
		if ( direction == StorySpeechBubbleDirection.Left ) {
			imageBubble.rectTransform.localScale = new Vector3(1, 1, 1);
		} else if ( direction == StorySpeechBubbleDirection.Right ) {
			// A negative x scale flips the bubble image horizontally; other direction values leave
			// its scale unchanged.
			imageBubble.rectTransform.localScale = new Vector3(-1, 1, 1);
		}
	}
	
	public void DisplayText(string sentence) {
		if( Localization.Instance.Direction == Directionality.RightToLeft )
		{
			if(!imageBubble.gameObject.activeSelf)
				imageBubble.gameObject.SetActive(true);
			textBubble.text = sentence;
		}
		else
		{
			StartCoroutine ( DoDisplayText(sentence) );
		}
	}
	
	public void Hide() {
		textBubble.text = string.Empty;
		if(imageBubble.gameObject.activeSelf)
			imageBubble.gameObject.SetActive(false);
	}
	
	private IEnumerator DoDisplayText(string sentence)
	{
		isDisplayingText = true;
		
		if(!imageBubble.gameObject.activeSelf)
			imageBubble.gameObject.SetActive(true);
		
		textBubble.text = string.Empty;
		
		// Splitting on single spaces means a double space yields an empty word that still adds a
		// space, a sound and a delay.
		string[] words = sentence.Split(' ');
		
		for(int i = 0; i < words.Length; i++)
		{
			AudioPlayer.PlaySound(wordAppearsAudioEvent, null);
			textBubble.text += words[i] + " ";
			
			if ( !skipWordDelay ) {
				yield return new WaitForSeconds(displayWordDelay);
			}
		}
		
		isDisplayingText = false;
		// Clearing the skip flag makes the next sentence reveal with delays again.
		skipWordDelay = false;
	}
	
}
