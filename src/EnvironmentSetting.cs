/*
 * Holds one environment's lighting, fog and effects values and applies them to the scene in Setup.
 * Setup overwrites render and camera settings and replaces existing directional lights with a copy
 * of directionalLight. The new light and the optional level effects go under a fresh root parented
 * to the level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnvironmentSetting : MonoBehaviour
{
	public string environmentName = "Unnamed Environment Setting";
	public Light directionalLight;
	public Vector3 playerFXOffset = new Vector3(0, 5, 0);
	public Color fogColor = Color.white;
	public Color ambientLight = Color.white;
	public float ambientIntensity = 0.2f; 
	public float fogStartDistance = 50;
	public float fogEndDistance = 100;
	public float fogDensity = 0.012f;
	public float fogHeightStart = 1.0f;
	public float fogHeightEnd;
	public Color occlusionColor = Color.black;
	public bool isNight;
	public ParticleSystem levelFX;
	public ParticleSystem playerFX;
    
	GameObject root;

	void Awake()
	{
        // Disabled on wake; the values take effect only when Setup is called.
        this.enabled = false;
	}
	
	public void Setup(GameObject levelRoot, ref string environmentName)
	{	
		// Calling Setup again destroys the previous root, and everything parented to it, before
		// building a new one.
		if (root != null) {
			GameObject.Destroy(root);
		}
		root = new GameObject();
		root.name = "EnvironmentSetting";
		// parent root to levelroot
		if (levelRoot != null) {
			root.transform.parent = levelRoot.transform;
        }

        // Various env settings (mostly render settings)
        Camera.main.clearFlags = CameraClearFlags.SolidColor;
		// The background uses the fog color, so distant geometry fades into the same color.
		Camera.main.backgroundColor = fogColor;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fogStartDistance = fogStartDistance;
		RenderSettings.fogEndDistance = fogEndDistance;
		// With linear fog Unity uses the start and end distances; fogDensity matters only in the
		// exponential modes.
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
		RenderSettings.ambientLight = ambientLight;
		RenderSettings.ambientIntensity = ambientIntensity;
		
		var fogScript = GameObject.FindObjectOfType<NinjagoFog>();
		if (fogScript) {
			fogScript.heightStart = fogHeightStart;
			fogScript.heightEnd = fogHeightEnd;
		}
		
		var occludeRenderer = GameObject.FindObjectOfType<OcclusionRenderer>();
		if (occludeRenderer) {
			occludeRenderer.SetOccludedColor(occlusionColor);
		}

		// Destroy old directional lights
		var oldLights = GameObject.FindObjectsOfType<Light>();
		// Lights are gathered before the new one is instantiated, so the replacement is not
		// destroyed; Destroy takes effect at the end of the frame.
		foreach (var light in oldLights) {
			if (light.type == LightType.Directional) {
				GameObject.Destroy(light.gameObject);
			}
		}
		var lightGO =  (GameObject.Instantiate(directionalLight) as Light).gameObject;
		lightGO.transform.parent = root.transform;

		if (levelFX != null) {
			var levelFXGO = (GameObject.Instantiate(levelFX) as ParticleSystem).gameObject;
			levelFXGO.transform.parent = root.transform;
		}
		
		environmentName = this.environmentName;
		
	}
}
