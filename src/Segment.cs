/// <summary>
/// A wall segment of a LevelPlateau; referenced by type only.
/// </summary>
public class Segment
{
}
