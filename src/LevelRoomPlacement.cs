using UnityEngine;

/// <summary>
/// Used to tell how a room is placed, either on main path of off main path
/// </summary>
public enum LevelRoomPlacement
{
	/// <summary>
	/// OnMainPath is 0, so it is the default placement for an unset field.
	/// </summary>
	OnMainPath,
	OffMainPath
}
