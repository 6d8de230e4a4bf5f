using UnityEngine;

/// <summary>
/// The member spelled Hynobrai is used as written. Renaming it changes every reference to it.
/// </summary>
public enum MinifigType
{
	None,
	Friendly,
	Constrictai,
	Fangpyre,
	Hynobrai, // Hypnobrai
	Venomari,
	Kai,
	Jay,
	Cole,
	Zane,
	Nya,
	Lloyd,
	Wu,
	NUM // count of the members above
}
