/// <summary>
/// One member per HUD root of InGameGUIController.
/// </summary>
public enum InGameGUIElement
{
	NinjaTeam,
	HealthBar,
	NinjaActions,
	SpinjitzuButton,
	LevelProgress,
	StudsCounter,
	Navigation,
	Mission
}
