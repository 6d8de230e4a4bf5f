/*
 * Turns a sprite-lit object toward the main camera every frame.
 */
using UnityEngine;

public class LightSource : MonoBehaviour {

	public SpriteRenderer lightSprite;
	public float range = 7f;
	public float intensity = 1f;
	
	void LateUpdate()
	{
		if (lightSprite != null)
		{
			transform.LookAt(Camera.main.transform.position, Vector3.up);
			// LookAt aims local +Z at the camera, and the 180-degree turn reverses that.
			transform.Rotate(Vector3.up, 180);
		}
	}
}
