/// <summary>
/// Set on the dummy points of the character prefabs.
/// </summary>
public enum DummyPointType
{
	Hand,
	LeftHand,
	Back,
	Ninja
}
