/// <summary>
/// Damage sources; PrimaryAttack is 0 and so the default value.
/// </summary>
public enum DamageType
{
	PrimaryAttack,
	SecondaryAttack,
	PerfectAttack,
	SneakAttack,
	Spinjitzu,
	Trap,
	Explosion,
	EnemyAttack
}
