/*
 * Sets the level preview image and, when ninja image slots exist, renders the player's team once
 * and hands each slot's texture to the matching portrait, hiding portraits whose team slot is
 * empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverGUI : MonoBehaviour {
	public Image imageLevel;
	public NinjaPortrait[] portraits;
	public RawImage[] imageNinjas;
	
	// Use this for initialization
	void Awake () 
	{
		imageLevel.sprite = GameController.Instance.CurrentLevel.LevelStyle.previewImage;
		
		if (imageNinjas.Length > 0) 
		{
			PlayerProfile profile = GameController.Instance.PlayerProfile;

			// Calculum the render sizes...
			RenderTexture[] ninjaRenderTex = CharacterPreviewRenderer.Generate(profile.NinjaTeam, 
				(int)imageNinjas[0].rectTransform.sizeDelta.x*2, (int)imageNinjas[0].rectTransform.sizeDelta.y*2, false);
			for(int i=0; i < imageNinjas.Length; i++)
			{
				int ninjaInTeam = profile.GetNinjaInTeam(i);
				// A negative ID from GetNinjaInTeam marks an empty slot; portraits needs at least
				// as many entries as imageNinjas.
				if(ninjaInTeam >= 0)
					portraits[i].Configure(ninjaInTeam, ninjaRenderTex[i], NinjaPortraitState.Disabled);
				else
					portraits[i].gameObject.SetActive(false);
			}
		}
	}
}
