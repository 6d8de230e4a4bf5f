/// <summary>
/// Character state, Idle or Exploring; Idle is 0 and the default.
/// </summary>
public enum CharacterStateType
{
	Idle,
	Exploring
}
