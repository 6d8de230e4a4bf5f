/*
 * Marks a point in the editor Scene view with a small sphere coloured by its type: Ninja green,
 * LeftHand red, anything else yellow.
 */
using UnityEngine;

public class DummyPoint : MonoBehaviour {

    public DummyPointType type;
	
	void OnDrawGizmos ()
    {
        if (type == DummyPointType.Ninja)
        {
            Gizmos.color = Color.green;
        }
        else if (type == DummyPointType.LeftHand)
        {
            Gizmos.color = Color.red;
        }
        else
        {
            Gizmos.color = Color.yellow;
        }
        Gizmos.DrawSphere(transform.position, 0.015f);
    }
}
