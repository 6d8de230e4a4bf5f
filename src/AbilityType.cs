/// <summary>
/// Abilities announced by NewAbilityUnlockedGUI. The member name is used as the localisation key,
/// so it keeps its spelling.
/// </summary>
public enum AbilityType
{
	ABILITY_SPINJITZU
}
