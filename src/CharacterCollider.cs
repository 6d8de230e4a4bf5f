using UnityEngine;

/// <summary>
/// A circle obstacle for character movement, centred offset units along the object's right axis.
/// </summary>
public class CharacterCollider : MonoBehaviour
{
	public float offset;
	public float radius;
}
