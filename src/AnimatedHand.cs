using UnityEngine;

/// <summary>
/// Marks the animated tutorial hand prefabs.
/// </summary>
public class AnimatedHand : MonoBehaviour
{
}
