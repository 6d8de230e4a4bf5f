/*
 * Marks an object with a reference to the root of its exploding version. It disables itself in
 * Awake, so it carries data and runs no per-frame code.
 */
using UnityEngine;

public class ExplodingObject : MonoBehaviour
{
    public GameObject explodingObjectRoot;

	void Awake()
	{
        enabled = false;
	}
}
