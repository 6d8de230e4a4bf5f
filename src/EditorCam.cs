/*
 * Free-fly camera control: each frame WASD moves the main camera along its own forward and right
 * axes, Left Shift multiplies the speed, and holding the right mouse button turns it with yaw
 * unbounded and pitch kept between -60 and 60 degrees.
 */
using UnityEngine;

public class EditorCam : MonoBehaviour {
    public Camera cam;
    public float movementSpeed = 2.5f;
    public float sprintFactor = 5f;
    public float mouseSensitivityX = 3.0f;
    public float mouseSensitivityY = 3.0f;

    private float minY = -60f;
    private float maxY = 60f;

    // Use this for initialization
    void Start () {
        // Replaces any inspector-assigned camera with the main camera.
        cam = Camera.main;
	}
	
	// Update is called once per frame
	void Update () {
        float actualSpeed = movementSpeed;
        if (Input.GetKey(KeyCode.LeftShift))
        {
            actualSpeed *= sprintFactor;
        }

        if (Input.GetKey(KeyCode.W))
        {
            // Scaling by Time.deltaTime makes speed units per second; with sprint the default is
            // 2.5 × 5 = 12.5.
            cam.transform.position += cam.transform.forward * Time.deltaTime * actualSpeed;
        }
        if (Input.GetKey(KeyCode.S))
        {
            cam.transform.position -= cam.transform.forward * Time.deltaTime * actualSpeed;
        }
        if (Input.GetKey(KeyCode.A))
        {
            cam.transform.position -= cam.transform.right * Time.deltaTime * actualSpeed;
        }
        if (Input.GetKey(KeyCode.D))
        {
            cam.transform.position += cam.transform.right * Time.deltaTime * actualSpeed;
        }

        if (Input.GetMouseButton(1))
        {
            float newHorizAngle = cam.transform.localEulerAngles.y + Input.GetAxis("Mouse X") * mouseSensitivityX;
            // Mouse Y is subtracted so pushing the mouse up lowers the x angle and tilts the view
            // up.
            float newVertAngle = cam.transform.localEulerAngles.x - Input.GetAxis("Mouse Y") * mouseSensitivityY;
            // localEulerAngles.x comes back in 0 to 360, so values under 180 are downward pitch
            // capped at maxY, and values over 180 stand for negative pitch. Example: 290 maps to
            // -70, is raised to minY -60, and is stored as 300.
            if (newVertAngle < 180f && newVertAngle > maxY)
            {
                newVertAngle = maxY;
            }
            if (newVertAngle > 180)
            {
                float temp = newVertAngle - 360;
                if (temp < minY)
                {
                    temp = minY;
                }
                newVertAngle = temp + 360;
            }
            // Roll is forced to zero.
            cam.transform.localEulerAngles = new Vector3(newVertAngle, newHorizAngle, 0);
        }
    }
}
