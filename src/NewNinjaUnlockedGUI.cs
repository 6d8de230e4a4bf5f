/*
 * Shows a popup for a newly unlocked ninja with its localized name and a full-body render; OK
 * destroys it and then calls OnClose if one is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Melbevia.Localization;

public class NewNinjaUnlockedGUI : MonoBehaviour 
{
	public RawImage imageNinja;
	public Text textNinjaName;
	public Button ButtonOK;
	public OnCloseDelegate OnClose;
	public Camera ninjaCamera;
	public delegate void OnCloseDelegate();

	void Start()
	{
		ButtonOK.onClick.AddListener(
		() =>
		{
			Destroy(gameObject);
			if (OnClose != null) {
				OnClose();
			}
		});
	}

	public void SetNinja(int ninjaID)
	{
		Localize ls = textNinjaName.GetComponent<Localize>();
		if (ls != null) {
			ls.UpdateKey(CharacterBuilder.minifigDefinitions[ninjaID].TypeLocalizationKey);
		} else {
			Debug.LogWarning("Localization key update failed: No Localize component attached to the Text object");
		}

		// The render size follows the image's rect, truncated to whole pixels.
		RenderTexture renderTexture = CharacterFullbodyRenderer.Generate(ninjaID,
			(int)imageNinja.rectTransform.sizeDelta.x,
			(int)imageNinja.rectTransform.sizeDelta.y, true);

		imageNinja.texture = renderTexture;
	}

	/// <summary>
	/// Releases the render texture that SetNinja created once the popup is destroyed.
	/// </summary>
	public void OnDestroy()
	{        
	    RenderTexture texture = imageNinja.texture as RenderTexture;
		if (texture) {
			texture.Release();
		}
	}
}
