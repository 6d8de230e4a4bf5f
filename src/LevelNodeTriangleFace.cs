using UnityEngine;

/// <summary>
/// type of face used for the room placement
/// </summary>
public enum LevelNodeTriangleFace
{
	/// <summary>
	/// Six faces in cube order. This enum has no explicit values, so reordering changes the integer
	/// behind each face.
	/// </summary>
	Front,
	Right,
	Back,
	Left,
	Top,
	Bottom
}
