/// <summary>
/// Portrait states with explicit values from 0 to 7; Active is 0 and therefore the default value.
/// </summary>
public enum NinjaPortraitState : int
{
	Active = 0,
	Selected = 1,
	Missing = 2,
	Disabled = 3,
	LockedMenu = 4,
	UnequippedMenu = 5,
	Enabled = 6,
	Ready = 7
}
