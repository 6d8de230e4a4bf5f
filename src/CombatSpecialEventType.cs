/// <summary>
/// Special combat events; None is 0 and so the default value.
/// </summary>
public enum CombatSpecialEventType
{
	None,
	PrimaryAttack,
	SecondaryAttack,
	PerfectAttack,
	CounterAttack,
	Deflection,
	Dodge,
	SurpriseAttack,
	CombatWon,
	CombatLost
}
