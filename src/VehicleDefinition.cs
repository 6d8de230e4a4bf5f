using System.Collections.Generic;

/// <summary>
/// The vehicle table. Ids run 0..Count-1 because the garage browses by wrapping over Count.
/// speed, health and damage hold one value per vehicle level (0..3) on a 0-100 scale; speed is
/// also the traversal drive speed in units per second.
/// </summary>
public class VehicleDefinition
{
	public int id;
	/// <summary>
	/// Prefab name under Resources/Prefabs/Vehicles.
	/// </summary>
	public string model;
	public VehicleType type;
	public float[] speed;
	public float[] health;
	public float[] damage;
	/// <summary>
	/// Least time in seconds between two player shots.
	/// </summary>
	public float missilerate;
	public float traversalScale;
	public float garageScale;
	public float teafarmScale;
	/// <summary>
	/// Blueprints spent to unlock the vehicle in the garage.
	/// </summary>
	public int blueprints;

	/// <summary>
	/// 0 is the bike found in a level (FindTheBiteBike), so it needs no blueprints and is the
	/// first one the cheat menu unlocks. 4 is the copter the traversal enemies are built from.
	/// </summary>
	public static Dictionary<int, VehicleDefinition> vehicleDefinitions = new Dictionary<int, VehicleDefinition>
	{
		{ 0, Define(0, "BiteBike", VehicleType.Hovercraft, new float[] { 30, 35, 40, 45 }, new float[] { 40, 50, 60, 70 }, new float[] { 20, 25, 30, 35 }, 0.5f, 0) },
		{ 1, Define(1, "HoverBike", VehicleType.Hovercraft, new float[] { 35, 40, 45, 50 }, new float[] { 50, 60, 70, 80 }, new float[] { 25, 30, 35, 40 }, 0.4f, 3) },
		{ 2, Define(2, "Glider", VehicleType.Plane, new float[] { 40, 45, 50, 55 }, new float[] { 50, 60, 70, 80 }, new float[] { 30, 35, 40, 45 }, 0.4f, 4) },
		{ 3, Define(3, "Jet", VehicleType.Plane, new float[] { 45, 50, 55, 60 }, new float[] { 60, 70, 80, 90 }, new float[] { 35, 40, 45, 50 }, 0.3f, 5) },
		{ 4, Define(4, "Copter", VehicleType.Plane, new float[] { 20, 20, 20, 20 }, new float[] { 10, 10, 10, 10 }, new float[] { 10, 10, 10, 10 }, 1f, 6) },
	};

	/// <summary>
	/// Blueprints needed for the vehicle, or 0 for an id past the table (after the last unlock
	/// NextVehicleID points there).
	/// </summary>
	public static int GetBlueprintsToUnlockID(int vehicleID)
	{
		VehicleDefinition def;
		return vehicleDefinitions.TryGetValue(vehicleID, out def) ? def.blueprints : 0;
	}

	private static VehicleDefinition Define(int id, string model, VehicleType type, float[] speed, float[] health, float[] damage, float missilerate, int blueprints)
	{
		VehicleDefinition def = new VehicleDefinition();
		def.id = id;
		def.model = model;
		def.type = type;
		def.speed = speed;
		def.health = health;
		def.damage = damage;
		def.missilerate = missilerate;
		def.traversalScale = 1f;
		def.garageScale = 1f;
		def.teafarmScale = 1f;
		def.blueprints = blueprints;
		return def;
	}
}
