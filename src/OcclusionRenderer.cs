using UnityEngine;

/// <summary>
/// Draws what hides behind level geometry in a flat colour; EnvironmentSetting sets the colour.
/// </summary>
public class OcclusionRenderer : MonoBehaviour
{
	private Color occludedColor;

	public void SetOccludedColor(Color color)
	{
		occludedColor = color;
	}
}
