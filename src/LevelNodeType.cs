using UnityEngine;

/// <summary>
/// Flag associated with a particular level node
/// </summary>
public enum LevelNodeType
{
	/// <summary>
	/// None is first, so it is the default value of an unassigned field of this type.
	/// </summary>
	None,
	MainPath,
	Room,
	SideQuest,
	EndBossArea,
	Fill,
	House,
	// Other names for None, a cell no chunk claims: Void gets no tile, Empty counts as no terrain.
	Void = None,
	Empty = None
}
