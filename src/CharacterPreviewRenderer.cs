/*
 * Renders one portrait texture per character id by loading a character prefab and a
 * camera-and-light rig prefab, reconfiguring the single character clone for each id and rendering
 * the rig's camera into a new texture. Fog and every scene point light except the rig's own light
 * are off while rendering and are put back afterwards, then both clones are destroyed.
 */
using UnityEngine;

public class CharacterPreviewRenderer : MonoBehaviour {
	public Camera characterCamera;
	public Light characterLight;

	/// <summary>
	/// Returns an array as long as ids. Entries for negative ids stay null, id 0 uses the player's
	/// own definition and other ids index CharacterBuilder.minifigDefinitions. The caller receives
	/// textures created here, which this method does not release.
	/// </summary>
	public static RenderTexture[] Generate(int[] ids, int textureWidth, int textureHeight, bool useHelmet = false) {
		RenderTexture[] renderTextures = new RenderTexture[ids.Length];
		GameObject menuCharacterClone = Instantiate(Resources.Load<GameObject>("Prefabs/GUI/CharacterCreation/MenuCharacter"));
		MenuCharacter menuCharacter = menuCharacterClone.GetComponent<MenuCharacter>();
        GameObject previewRenderer = Instantiate(Resources.Load<GameObject>("Prefabs/GUI/CharacterCreation/CharacterPreviewRenderer"));
		CharacterPreviewRenderer characterPreviewRenderer = previewRenderer.GetComponent<CharacterPreviewRenderer>();
		
		//deactivate all point lights but the characterLight
		Light[] allLights = GameObject.FindObjectsOfType<Light>();
		// Earlier enabled states are recorded only for the lights turned off, and the restore loop
		// uses the same test, so it puts back exactly those.
		bool[] allLightEnabled = new bool[allLights.Length];
		for(int i = 0; i < allLights.Length; ++i) {
			if(allLights[i].type == LightType.Point && allLights[i] != characterPreviewRenderer.characterLight) {
				allLightEnabled[i] = allLights[i].enabled;
				allLights[i].enabled = false;
			}
		}
		bool wasFogEnabled = RenderSettings.fog;
		RenderSettings.fog = false;
		
		for(int i = 0; i < ids.Length; ++i) {
			if(ids[i] >= 0) {
				renderTextures[i] = new RenderTexture(textureWidth, textureHeight, 24, RenderTextureFormat.ARGB32);
				renderTextures[i].antiAliasing = 4;
				Texture2D cloneTexture;

				// The one clone is reused for every id, so hair and helmet are hidden before each
				// configuration.
				if(menuCharacter.hairGameObject) {
					menuCharacter.hairGameObject.SetActive(false);
				}
				if(menuCharacter.helmetGameObject) {
					menuCharacter.helmetGameObject.SetActive(false);
				}

				MinifigDefinition md = null;
				if (ids[ i ] == 0) {
					md = GameController.Instance.PlayerProfile.GetMinifigDefinition();
				} else {
					md = CharacterBuilder.minifigDefinitions[ids[i]];
				}

				//Texture
				cloneTexture = CharacterBuilder.ConfigureTexture(menuCharacter, md);
				CharacterBuilder.ConfigureCharacter(menuCharacter, md, cloneTexture, useHelmet);

				characterPreviewRenderer.characterCamera.targetTexture = renderTextures[i];
				characterPreviewRenderer.characterCamera.Render();
				// Detaching the texture keeps the camera from drawing into the last portrait
				// afterwards.
				characterPreviewRenderer.characterCamera.targetTexture = null;
			}
		}
		
		RenderSettings.fog = wasFogEnabled;
		for(int i = 0; i < allLights.Length; ++i) {
			if(allLights[i].type == LightType.Point && allLights[i] != characterPreviewRenderer.characterLight) {
				allLights[i].enabled = allLightEnabled[i];
			}
		}
		
		DestroyImmediate(menuCharacterClone);
		DestroyImmediate(previewRenderer);
		
		return renderTextures;
	}
}
