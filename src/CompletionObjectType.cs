/// <summary>
/// Crystal and chest kinds; Crystal is 0 and the default value.
/// </summary>
public enum CompletionObjectType
{
	Crystal,
	CrystalEarth,
	CrystalFire,
	CrystalIce,
	CrystalElectricity,
	CrystalEnergy,
	CrystalWater,
	ChestWood,
	ChestSilver,
	ChestGold
}
