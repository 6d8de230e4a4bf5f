/*
 * Trigger that tells the main camera's InGameCam when a player character enters or leaves it, so
 * the camera can switch to or from its InterestPoint state.
 */
using UnityEngine;

public class InterestPoint : MonoBehaviour
{
    private InGameCam inGameCam;

    void Awake()
    {
        inGameCam = Camera.main.gameObject.GetComponent<InGameCam>();
    }

    void Update()
    {
        // Fetches again each frame while the component is missing, covering a camera that gains it
        // after this Awake.
        if (inGameCam == null)
        {
            inGameCam = Camera.main.gameObject.GetComponent<InGameCam>();
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        Character c = collider.GetComponent<Character>();
        // Only colliders carrying a Character flagged isPlayer count.
        if (c != null && c.isPlayer)
        {
            inGameCam.OnInterestPointEnter(this);
        }
    }
    void OnTriggerExit(Collider collider)
    {
        Character c = collider.GetComponent<Character>();
        if (c != null && c.isPlayer)
        {
            inGameCam.OnInterestPointExit(this);
        }
    }
}
