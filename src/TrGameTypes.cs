using UnityEngine;

public enum VehicleType
{
	Car,
	Plane
}

public enum TraversalEnemyState
{
	Invisible,
	Visible,
	Dead
}
