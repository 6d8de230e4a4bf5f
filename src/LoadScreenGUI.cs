/*
 * Load screen that spins its spinner and, when chapter cursor 1 is not -1, shows a full-body
 * character render in a texture sized to the image, released on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadScreenGUI : MonoBehaviour 
{
	public Image spinner;
	public RawImage ninjaImage;
	
	private RenderTexture renderTexture;
	
	public MenuCharacter menuCharacter;
	
	void Start()
	{
		int chapterCursor = GameController.Instance.PlayerProfile.GetChapterCursor(1);
		
		if (chapterCursor != -1)
		{
			ninjaImage.enabled = true;
			
			renderTexture = CharacterFullbodyRenderer.Generate(
				0, 
				(int)ninjaImage.rectTransform.sizeDelta.x, 
				(int)ninjaImage.rectTransform.sizeDelta.y,
				false);
			
			ninjaImage.texture = renderTexture;
			
		} else {
			
			ninjaImage.enabled = false;
		}
	}
	
	public void OnDestroy()
	{
		if (renderTexture != null) {
			renderTexture.Release();
		}
	}
	
	void Update() 
	{
		// -120 degrees per second around z, which is one full turn every 3 seconds.
		spinner.rectTransform.transform.Rotate(0, 0, -120.0f * Time.deltaTime);
	}
}
