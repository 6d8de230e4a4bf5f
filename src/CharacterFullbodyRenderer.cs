using UnityEngine;
using System; // DateTime

/// <summary>
/// Renders a character in a still pose to a texture, using a separate camera and light, with scene
/// lights and fog turned off for the shot.
/// </summary>
public class CharacterFullbodyRenderer : MonoBehaviour {

	public Camera    characterCamera;
	public Light     characterLight;

	// id 0 is the player, any other id selects a predefined minifig definition
	//create the render texture and returns it
	public static RenderTexture Generate(int id, int textureWidth, int textureHeight, bool useHelmet = true)
	{
		// instantiate the menu character in the scene for a thumbnail
		GameObject characterClone = Instantiate(Resources.Load<GameObject>("Prefabs/GUI/CharacterCreation/MenuCharacter"));
		MenuCharacter mc = characterClone.GetComponent<MenuCharacter>();

		mc.GetComponent<Animator>().SetTrigger(TeahouseTriggers.stillPose);		// select still pose
		// Reseeds Unity's global random from the clock, which also changes every later Random call
		// in the game.
		UnityEngine.Random.seed = DateTime.Now.Millisecond;
		// Int overload: the pose is 0 to 6, and the upper bound is excluded.
		float stillPoseIndex = UnityEngine.Random.Range(0, 7);	// set random still pose by set var
		mc.GetComponent<Animator>().SetFloat(TeahouseVariables.stillPoses, stillPoseIndex);

		// instantiate the render rig
		GameObject renderRigClone = Instantiate(Resources.Load<GameObject>("Prefabs/GUI/CharacterCreation/CharacterFullbodyRenderer"));
		CharacterFullbodyRenderer cfbrClass = renderRigClone.GetComponent<CharacterFullbodyRenderer>();

		Light[] lightArray = FindObjectsOfType<Light>();
		// Saves each light's prior state, so lights that were already off stay off afterwards.
		bool[] enabledArray = new bool[lightArray.Length];

		// disable scene lights
		for(int i = 0; i < lightArray.Length; i++)
		{
			// Only directional lights other than the rig's own are switched off.
			if(lightArray[i].type == LightType.Directional)
			{
				if(lightArray[i] != cfbrClass.characterLight)
				{
					enabledArray[i] = lightArray[i].enabled;
					lightArray[i].enabled = false;
				}
			}
		}

		// disable fog
		bool fogEnabled = RenderSettings.fog;
		RenderSettings.fog = false;

		// create the render texture
		RenderTexture rt = new RenderTexture(textureWidth * 2, textureHeight * 2, 24, RenderTextureFormat.ARGB32);
		rt.antiAliasing = 4;

		MinifigDefinition avatarInfo = (id == 0) ? GameController.Instance.PlayerProfile.GetMinifigDefinition() : CharacterBuilder.minifigDefinitions[id];
		Texture2D        newTexture = CharacterBuilder.ConfigureTexture(mc, avatarInfo);
		CharacterBuilder.ConfigureCharacter(mc, avatarInfo, newTexture, useHelmet);

		Weapon avatarWeapon = mc.GetWeapon();

		if(avatarWeapon)
		{
			if(avatarWeapon.type == WeaponType.Nunchuck)
			{
				Animation avatarAnimation = avatarWeapon.GetComponentInChildren<Animation>();
				// Samples the folded clip just past zero, so the nunchucks render folded in the
				// still image.
				avatarAnimation["folded"].time = 0.001f;
				avatarAnimation["folded"].enabled = true;
				avatarAnimation["folded"].weight = 1;
				avatarAnimation.Sample();
			}
		}

		// actually rnder the texture
		cfbrClass.characterCamera.targetTexture = rt;
		// One Render call draws straight away, so scene lights and fog can be put back right
		// after.
		cfbrClass.characterCamera.Render();
		cfbrClass.characterCamera.targetTexture = null;

		// reenable fog
		RenderSettings.fog = fogEnabled;

		// reenable lights

		for(int i = 0; i < lightArray.Length; i++)
		{
			if(lightArray[i].type == LightType.Directional)
			{
				if(lightArray[i] != cfbrClass.characterLight)
				{
					lightArray[i].enabled = enabledArray[i];
				}
			}
		}

		// destroy gameobject instances
		DestroyImmediate(characterClone);
		// DestroyImmediate removes the clones at once, so they are gone before the next frame
		// renders.
		DestroyImmediate(renderRigClone);

		return rt;
	}
}
