/*
 * Makes the camera follow a target at a fixed offset. `SetTarget` records the camera-to-target
 * offset at that moment, and `LateUpdate` keeps that offset plus the extra `offset` field every
 * frame.
 */
using UnityEngine;


public class TraversalCamera : MonoBehaviour
{
    public GameObject target;
    public Vector3 offset;

    private Vector3 baseOffset;

    //--------------------------------------------------------------

    public Transform[] planeSpawnPoints;

    //--------------------------------------------------------------

    public void SetTarget(GameObject go)
    {
        target = go;
        // For example, a camera at (0,5,-10) with the target at the origin stores (0,5,-10). If
        // the target then moves to (3,0,0) and `offset` is zero, the camera goes to (3,5,-10).
        baseOffset = transform.position - target.transform.position;
    }

    //--------------------------------------------------------------

    void Awake()
	{	
	}
	
	/// <summary>
	/// `LateUpdate` runs after the target's own `Update` movement, so the camera uses the target's
	/// final position for the frame.
	/// </summary>
	void LateUpdate()
	{
        if (target)
        {
            transform.localPosition = baseOffset + target.transform.localPosition + offset;
        }        
    }
}
