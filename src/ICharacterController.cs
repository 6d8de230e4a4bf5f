/// <summary>
/// What drives a Character: PlayerController for the hero, AIController for agents.
/// </summary>
public interface ICharacterController
{
	Character CurrentEnemy { get; }

	void ToggleHide(bool hidden);

	void ToggleTrapped(bool trapped);

	void WalkTo(LevelNode target);
}
