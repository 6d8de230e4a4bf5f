/// <summary>
/// Combat stages in declared order; Preparing is 0, the default.
/// </summary>
public enum CombatStage
{
	Preparing,
	CombatReady,
	Duelling,
	EnemyAttackOption,
	PlayerAttackOption,
	SecondaryAttack
}
