using UnityEngine;

public enum VehicleType
{
	Car,
	Plane,
	Hovercraft
}

public enum TraversalEnemyState
{
	Spawned, // the state a new enemy starts in
	Invisible,
	Visible,
	Dead
}
