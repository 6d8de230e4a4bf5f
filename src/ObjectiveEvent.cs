/// <summary>
/// Objective event values are explicit from 0 to 3; None is 0 and the default.
/// </summary>
public enum ObjectiveEvent : int
{
    None = 0,
    UnlockWorldMapButton = 1,
    UnlockGarageButton = 2,
    UnlockSpinjitzu = 3
}
