using UnityEngine;

/// <summary>
/// Marks a tile collider with the level node it belongs to, for picking in the editor.
/// </summary>
public class LevelNodeCollider : MonoBehaviour
{
	public LevelNode levelNode;
}
