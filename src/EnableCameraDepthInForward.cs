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
        // Sets the camera's depth texture mode to None at start.
        GetComponent<Camera>().depthTextureMode = DepthTextureMode.None;
    }
}
