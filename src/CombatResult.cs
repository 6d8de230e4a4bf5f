/// <summary>
/// CombatManager starts with the default value as its previous result, so PlayerAttackSuccess is not
/// 0: the first hit then starts a streak instead of extending one.
/// </summary>
public enum CombatResult
{
	EnemyAttackSuccess,
	EnemyAttackBlocked,
	PlayerAttackSuccess,
	PlayerAttackBlocked
}
