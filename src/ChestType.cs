/// <summary>
/// Set on the chest prefabs. The order follows the chests in LevelNodeObjectType.
/// </summary>
public enum ChestType
{
	Wood,
	Metal,
	Gold
}
