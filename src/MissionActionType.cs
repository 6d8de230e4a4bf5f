using UnityEngine;

/// <summary>
/// Specification for what type of individual accomplishment counts toward mission progress 
/// </summary>
public enum MissionActionType 
{
	/// <summary>
	/// None is 0, so an unset action type counts toward no mission progress.
	/// </summary>
	None,
	Collect,
	Kill,
	StealthKill,
	RangeKill	
}
