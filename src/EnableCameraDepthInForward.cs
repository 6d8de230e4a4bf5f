using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
	void OnDrawGizmo()
	{
		Set();
	}
	
	void Start()
	{
		Set();
	}

    void Set()
    {
        // Enables the camera's depth texture at start.
        GetComponent<Camera>().depthTextureMode |= DepthTextureMode.Depth;
    }
}
