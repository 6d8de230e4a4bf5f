/// <summary>
/// The plateau a MiniStronghold builds on; referenced by type only.
/// </summary>
public class GpPlateau
{
}
